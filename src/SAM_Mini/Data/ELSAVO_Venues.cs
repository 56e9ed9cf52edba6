/*
 * Describes a venue with its type, map image, linked category and soft-delete flag, and holds its
 * events and suites in lists that start empty rather than null.
 */
namespace SAM_Mini.Data
{
    public class ELSAVO_Venues
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public bool isDeleted { get; set; }
        public string MapImage { get; set; } = string.Empty;
        public string LinkedCategory { get; set; } = string.Empty;
        /// <summary>
        /// Set on its own; nothing here ties it to whether Suites has entries.
        /// </summary>
        public bool HasSuites { get; set; }
        public virtual List<ELSAVO_Venues_Events> Events { get; set; } = new List<ELSAVO_Venues_Events>();
        public virtual List<ELSAVO_Venues_Suites> Suites { get; set; } = new List<ELSAVO_Venues_Suites>();
    }
}
