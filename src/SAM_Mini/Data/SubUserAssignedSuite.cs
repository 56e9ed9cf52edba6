using Realms;

namespace SAM_Mini.Data
{
    /// <summary>
    /// Stored by Realm. Id is the primary key, so adding another record with the same Id fails
    /// unless it is written as an update. Name and Caterer start null but UserID starts empty.
    /// Capacity may be null.
    /// </summary>
    public class SubUserAssignedSuite : RealmObject
    {
        /// <summary>
        /// Gets or sets the value of the id property.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the value of the UserID property.
        /// </summary>
        public string UserID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the value of the SuiteID property.
        /// </summary>
        public int SuiteID { get; set; }

        /// <summary>
        /// Gets or sets the value of the VenuesId property.
        /// </summary>
        public int VenuesId { get; set; }

        /// <summary>
        /// Gets or sets the value of the Name property.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the Caterer property.
        /// </summary>
        public string Caterer { get; set; }

        /// <summary>
        /// Gets or sets the value of the Capacity property.
        /// </summary>
        public int? Capacity { get; set; }

        /// <summary>
        /// Gets or sets the value of the isDeleted property.
        /// </summary>
        public bool isDeleted { get; set; }
    }
}
