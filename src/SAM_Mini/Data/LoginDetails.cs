/*
 * Carries an email and password, both defaulting to empty strings.
 */
namespace SAM_Mini.Data
{
    internal class LoginDetails
    {
        public string Email { get; set; } = "";
        public string Password { get; set; } = "";
    }
}
