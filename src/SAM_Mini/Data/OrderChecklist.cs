using PropertyChanged;
using Realms;
namespace SAM_Mini.Data
{
    public class OrderChecklist : RealmObject
    {
        //Properties
        [PrimaryKey]
        [DoNotNotify]
        public int Id { get; set; }

        /// <summary>
        /// Stored as a string, while ELSAVO_Venues_Suites.Id is an int, so matching the two needs a
        /// conversion.
        /// </summary>
        [DoNotNotify]
        public string SuiteID { get; set; } = "";

        [DoNotNotify]
        public int EventID { get; set; }

        [DoNotNotify]
        public int OrderID { get; set; }

        [DoNotNotify]
        public string ItemName { get; set; } = "";

        [DoNotNotify]
        public string Status { get; set; } = "";

        /// <summary>
        /// A float, so quantities can be fractional.
        /// </summary>
        [DoNotNotify]
        public float Quantity { get; set; }

        /// <summary>
        /// MinValue marks no date recorded, because the field is not nullable. This applies to both
        /// dates.
        /// </summary>
        [DoNotNotify]
        public DateTimeOffset DateReceived { get; set; } = DateTimeOffset.MinValue;

        [DoNotNotify]
        public DateTimeOffset DateNotReceived { get; set; } = DateTimeOffset.MinValue;
    }
}
