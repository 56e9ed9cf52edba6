/*
 * Stores a venue's suite as a Realm object keyed by a unique Id, with caterer, optional capacity
 * and soft-delete flag; DoNotNotify suppresses PropertyChanged events.
 */
using PropertyChanged;
using Realms;
namespace SAM_Mini.Data
{
    public class ELSAVO_Venues_Suites : RealmObject
    {
        //Properties
        [PrimaryKey]
        [DoNotNotify]
        public int Id { get; set; }

        [DoNotNotify]
        public int VenuesId { get; set; }

        [DoNotNotify]
        public string Name { get; set; }

        [DoNotNotify]
        public string Caterer { get; set; }

        [DoNotNotify]
        public int? Capacity { get; set; }

        [DoNotNotify]
        public bool isDeleted { get; set; }
    }
}
