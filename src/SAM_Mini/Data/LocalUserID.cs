/*
 * Persists a user ID and role in the local Realm, keyed by Id so each Id holds at most one record.
 */
using PropertyChanged;
using Realms;
namespace SAM_Mini.Data
{
    internal class LocalUserID : RealmObject
    {
        //Properties
        [PrimaryKey]
        [DoNotNotify]
        public int Id { get; set; }

        [DoNotNotify]
        public string UserID { get; set; } = "";

        [DoNotNotify]
        public string Role { get; set; } = "";
    }
}
