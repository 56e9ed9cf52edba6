/*
 * Realm-stored token record holding the access token, token type, optional expiry and refresh
 * token, with every property marked to skip change notification.
 */
using System;
using Realms;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace SAM_Mini.Data
{
    internal class Token : RealmObject
    {
        /// <summary>
        /// Id is left out of JSON reading and writing.
        /// </summary>
        [JsonIgnore]
        [PrimaryKey]
        [PropertyChanged.DoNotNotify]
		public int Id { get; set; }

		[PropertyChanged.DoNotNotify]
		public string TokenType { get; set; }

		[PropertyChanged.DoNotNotify]
		public string AccessToken { get; set; }

		[PropertyChanged.DoNotNotify]
		public int? ExpiresIn { get; set; }

		[PropertyChanged.DoNotNotify]
		public string RefreshToken { get; set; }
	}
}
