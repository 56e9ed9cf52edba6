/*
 * Checks email and password strings against regular expressions and logs in by posting the login
 * details as JSON to a fixed auth URL. A successful response is read as a Token; any failure
 * returns an empty Token instead of throwing. On 401, the body is read as an ApiErrorResponse and
 * its Detail is inspected on the main thread.
 */
using System;
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SAM_Mini.Components.Pages;
using SAM_Mini.Data;
using LORRITRO.Data.Authentication;

namespace SAM_Mini.Services
{
    class AuthenticationService
    {
        internal string loginURL = ApiAddress.Of("https://auth.example/api/auth/login");
        internal static bool IsEmailValid(string email)
        {

            if (String.IsNullOrEmpty(email))
                return false;
            var regex = @"^([\w\.\+\-]+)@([\w\-]+)((\.(\w){2,})+)$";
            var match = Regex.Match(email, regex);

            return match.Success;
        }

        internal static bool IsPasswordValid(string password)
        {

            if (String.IsNullOrEmpty(password))
                return false;

            // Regex to check if password contains a number, special character, and is alphanumeric with at least 6 characters
            var regex = @"^(?=.*[0-9])(?=.*[!@#$%^&*])[a-zA-Z0-9!@#$%^&*]{6,}$";
            // Only letters, digits and !@#$%^&* are allowed, so "abc12!" passes while "abc123" (no
            // special character) and "ab 12!" (space) fail.
            var match = Regex.Match(password, regex);

            return match.Success;
        }


        internal async Task<Token> Login(LoginDetails loginDetails)
        {

            using HttpClient _httpClient = new HttpClient();
            HttpResponseMessage response = await _httpClient.PostAsJsonAsync(loginURL, loginDetails);

            await response.Content.ReadAsStringAsync();
            HttpStatusCode statusCode = response.StatusCode;


            if (response.IsSuccessStatusCode == true)
            {
                // A success status returns whatever the JSON body deserializes to.
                return await response.Content.ReadFromJsonAsync<Token>();
                
            }
            else
            {

                if(statusCode == HttpStatusCode.Unauthorized)
                {
                    ApiErrorResponse error =  await response.Content.ReadFromJsonAsync<ApiErrorResponse>();

                    if(error != null)
                    {

                        // The queued work runs later on the main thread, so Login may already have
                        // returned by the time Detail is compared.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {

                            if(error.Detail == "LockedOut")
                            {

                            }
                            else if(error.Detail == "Failed")
                            {

                            }
                            else if(error.Detail == "NotAllowed")
                            {

                            }

                        });
                        
                    }
                }


                // Every failure ends here, so callers must tell failure apart from success by the
                // Token's contents.
                return new Token();
            }
        }
    }
}
