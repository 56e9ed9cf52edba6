/*
 * Describes a dated event at a venue, with an optional venue link and a soft-removal flag and
 * time.
 */
namespace SAM_Mini.Data
{
    public class ELSAVO_Venues_Events
    {
        public int Id { get; set; }   
        public int? VenuesId { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        public string? Category { get; set; }
        public DateTimeOffset EventDate { get; set; }
        /// <summary>
        /// Nullable but starts false, so it is null only if set so.
        /// </summary>
        public bool? IsRemoved { get; set; } = false;
        public DateTimeOffset? RemovedDate { get; set; }
    }
}
