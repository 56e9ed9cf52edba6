/*
 * Stores one user's answer, notes and photo URL for one question at one venue as a Realm object
 * stamped with its creation time.
 */
using PropertyChanged;
using Realms;
namespace SAM_Mini.Data
{
    internal class FacilitatorQuestionnaireResponse : RealmObject
    {
        //Properties
        [DoNotNotify]
        public int Id { get; set; }

        [DoNotNotify]
        public string UserID { get; set; } = "";

        [DoNotNotify]
        public int VenueID { get; set; }

        [DoNotNotify]
        public int QuestionID { get; set; }

        [DoNotNotify]
        public string Answer { get; set; } = "";

        [DoNotNotify]
        public string Notes { get; set; } = "";

        [DoNotNotify]
        public string PhotoURL { get; set; } = "";

        [DoNotNotify]
        public DateTimeOffset CreatedOn { get; set; } = DateTime.Now;
    }
}
