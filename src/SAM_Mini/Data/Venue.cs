/*
 * Realm-stored venue record keyed by Id, with every property marked to skip change notification.
 */
using Realms;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace SAM_Mini.Data
{
    public class Venue : RealmObject
    {
        [PrimaryKey]
        [PropertyChanged.DoNotNotify]
		public int Id { get; set; }

		/// <summary>
		/// Name starts as an empty string rather than null.
		/// </summary>
		[PropertyChanged.DoNotNotify]
		public string Name { get; set; } = string.Empty;

		[PropertyChanged.DoNotNotify]
		public bool isDeleted { get; set; }
	}
}
