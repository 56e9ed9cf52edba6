/*
 * Describes one yes/no question for a venue, stored in Realm, with flags for which answer needs
 * notes or a photo and a removal marker.
 */
using Realms;
using MongoDB.Bson;
using PropertyChanged;
using System;

namespace SAM_Mini.Data
{
    public class FacilitatorQuestion : RealmObject
    {
        [PrimaryKey]
        [DoNotNotify]
        public int Id { get; set; }

        [DoNotNotify]
        public int VenueId { get; set; }

        [DoNotNotify]
        public string QuestionText { get; set; }

        /// <summary>
        /// The four flags are independent; for example, YesRequiresPhoto true with NoRequiresPhoto
        /// false asks for a photo only after a yes.
        /// </summary>
        [DoNotNotify]
        public bool YesRequiresNotes { get; set; }

        [DoNotNotify]
        public bool YesRequiresPhoto { get; set; }

        [DoNotNotify]
        public bool NoRequiresNotes { get; set; }

        [DoNotNotify]
        public bool NoRequiresPhoto { get; set; }

        [DoNotNotify]
        public bool IsRemoved { get; set; }

        /// <summary>
        /// The property is non-nullable, so it holds a value even while IsRemoved is false.
        /// </summary>
        [DoNotNotify]
        public DateTimeOffset RemovedDate { get; set; }
    }
}
