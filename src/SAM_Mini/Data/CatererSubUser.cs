/*
 * A plain caterer sub-user shape, not a Realm object, filled from JSON by SubUserService.
 */
namespace SAM_Mini.Data
{
    class CatererSubUser
    {
        public int Id { get; set; }
        public int CatererID { get; set; }
        public string UserID { get; set; } = "";
        public bool HasSAMMiniAccess { get; set; } = false;
    }
}
