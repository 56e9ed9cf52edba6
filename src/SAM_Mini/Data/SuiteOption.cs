/*
 * Plain holder pairing a numeric id with a display name.
 */
namespace SAM_Mini.Data
{
    public class SuiteOption
    {
        public int id { get; set; }
        /// <summary>
        /// Starts empty, not null, so an unset name reads as blank.
        /// </summary>
        public string name { get; set; } = "";
    }
}
