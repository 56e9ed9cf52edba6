/*
 * Links a user to a facilitator, flags SAM Mini access, and lists the venues and suites assigned
 * to that user, both starting empty.
 */
namespace SAM_Mini.Data
{
    public class FacilitatorSubuser
    {
        public int Id { get; set; }
        public string UserID { get; set; } = "";
        public int FacilitatorID { get; set; }
        public bool HasSAMMiniAccess { get; set; }
        public List<ELSAVO_Venues> AssignedVenues { get; set; } = new List<ELSAVO_Venues>();
        public List<ELSAVO_Venues_Suites> AssignedSuites { get; set; } = new List<ELSAVO_Venues_Suites>();
    }
}
