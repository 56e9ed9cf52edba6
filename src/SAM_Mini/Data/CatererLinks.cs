/*
 * A locally stored Realm record that ties an optional menu number to category, venue, suite,
 * event, caterer and menu values, all held as nullable strings.
 */
using Realms;
using MongoDB.Bson;
using PropertyChanged;

namespace SAM_Mini.Data
{
    public class CatererLinks : RealmObject
    {
        /// <summary>
        /// Every property carries DoNotNotify, so PropertyChanged weaving raises no change events
        /// for any of them.
        /// </summary>
        [PrimaryKey]
        [DoNotNotify]
        public int Id { get; set; }

        [DoNotNotify]
        public int? MenuId { get; set; }

        [DoNotNotify]
        public string? LinkedCategory { get; set; }

        [DoNotNotify]
        public string? LinkedVenue { get; set; }

        [DoNotNotify]
        public string? LinkedSuites { get; set; }

        [DoNotNotify]
        public string? LinkedEvent { get; set; }

        [DoNotNotify]
        public string? LinkedCaterer { get; set; }

        [DoNotNotify]
        public string? LinkedMenu { get; set; }
    }
}
