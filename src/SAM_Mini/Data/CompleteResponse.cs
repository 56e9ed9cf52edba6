/*
 * Keeps one facilitator questionnaire response in Realm, together with an image path and a status
 * text, keyed by an integer Id.
 */
using Realms;
using MongoDB.Bson;
using PropertyChanged;

namespace SAM_Mini.Data
{
    class CompleteResponse : RealmObject
    {
        [PrimaryKey]
        [DoNotNotify]
        internal int Id { get; set; }

        /// <summary>
        /// Starts as a new response object, so Response is non-null on a fresh instance.
        /// </summary>
        [DoNotNotify]
        internal FacilitatorQuestionnaireResponse Response { get; set; } = new FacilitatorQuestionnaireResponse();

        [DoNotNotify]
        internal string ImagePath { get; set; } = "";

        [DoNotNotify]
        internal string status { get; set; } = "";
    }
}
