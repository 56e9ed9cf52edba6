/*
 * Calls the sub-user web API for facilitators and caterers, and keeps a small Realm store for the
 * current user ID and assigned suites. Each network method builds its own HttpClient, which is
 * disposed on return. It sends either a GET or a JSON POST carrying one username or userID
 * property, then deserializes the reply. SaveUserID must run before GetUserID, which reads back
 * the newest saved ID. GetAssignedSuites alone answers offline, from suites cached by its earlier
 * online calls.
 */
using Realms;
using SAM_Mini.Data;
using System.Net.Http.Json;

namespace SAM_Mini.Services
{
    class SubUserService
    {
        /// <summary>
        /// These are public instance fields, so a caller can change an endpoint on an instance
        /// before calling the matching method.
        /// </summary>
        public string getFacilitatorSubUsersURL = ApiAddress.Of("https://api.portal.example/api/FacilitatorSubUser/GetFacilitatorSubUsers");
        public string checkFacilitatorAccessURL = ApiAddress.Of("https://api.portal.example/api/SubUser/CheckFacilitatorSubUserAccess");
        public string getCatererSubUsersURL = ApiAddress.Of("https://api.portal.example/api/SubUser/GetCatererSubUsers");
        public string checkCatererAccessURL = ApiAddress.Of("https://api.portal.example/api/SubUser/CheckCatererSubUserAccess");
        public string getAssignedSuitesURL = ApiAddress.Of("https://api.portal.example/api/SubUser/GetAssignedSuites");
        public string getAssignedVenuesURL = ApiAddress.Of("https://api.portal.example/api/SubUser/GetAssignedVenues");
        public string checkRoleURL = ApiAddress.Of("https://api.portal.example/api/SubUser/CheckSubUserRole");

        public async Task<string> GetUserRole(string username)
        {
            using var _httpClient = new HttpClient();

            var request = new { username = username };
            var response = await _httpClient.PostAsJsonAsync(checkRoleURL, request);

            // The response body is returned as raw text, without parsing.
            return await response.Content.ReadAsStringAsync();
        }

        public async Task<FacilitatorSubuser?> CheckFacilitatorAccess(string username)
        {
            using var _httpClient = new HttpClient();

            var request = new { username = username };
            var response = await _httpClient.PostAsJsonAsync(checkFacilitatorAccessURL, request);
            return await response.Content.ReadFromJsonAsync<FacilitatorSubuser>();
        }

        public async Task<CatererSubUser?> CheckCatererAccess(string username)
        {
            using var _httpClient = new HttpClient();

            var request = new { username = username };
            var response = await _httpClient.PostAsJsonAsync(checkCatererAccessURL, request);
            return await response.Content.ReadFromJsonAsync<CatererSubUser>();
        }

        public async Task<string> GetUserID()
        {
            var realm = Realm.GetInstance();
            // The highest Id is the entry SaveUserID wrote most recently; at least one entry must
            // already exist, because the result is read directly.
            var userID = realm.All<LocalUserID>().OrderByDescending(u => u.Id).FirstOrDefault();

            return userID.UserID;
        }

        public async void SaveUserID(string userID)
        {
            var realm = Realm.GetInstance();
            var userIDs = realm.All<LocalUserID>().OrderByDescending(u => u.Id).FirstOrDefault();

            // Each call adds a new row instead of overwriting the old one. If the stored Ids run 1
            // to 4, the new row gets 5; an empty store starts at 1.
            int nextId = userIDs == null ? 1 : userIDs.Id + 1;
            var newSettings = new LocalUserID
            {
                Id = nextId,
                UserID = userID
            };

            realm.Write(() =>
            {
                realm.Add(newSettings, update: true);
            });
        }

        public async Task<List<FacilitatorSubuser>?> GetSubUsers()
        {
            using var _httpClient = new HttpClient();

            // GetFromJsonAsync throws HttpRequestException when the status is not a success code.
            return await _httpClient.GetFromJsonAsync<List<FacilitatorSubuser>>(getFacilitatorSubUsersURL);

        }

        public async Task<List<CatererSubUser>?> GetCatererSubUsers()
        {
            using var _httpClient = new HttpClient();

            return await _httpClient.GetFromJsonAsync<List<CatererSubUser>>(getCatererSubUsersURL);

        }

        public async Task<FacilitatorSubuser?> GetSubUserByUserID(string userID)
        {
            using var _httpClient = new HttpClient();

            // The whole list is downloaded and then matched on the client by exact UserID; the
            // result is null when nothing matches.
            var users = await _httpClient.GetFromJsonAsync<List<FacilitatorSubuser>>(getFacilitatorSubUsersURL);
            return users.Where(s => s.UserID == userID).FirstOrDefault();
        }

        public async Task<CatererSubUser?> GetCatererSubUserByUserID(string userID)
        {
            using var _httpClient = new HttpClient();

            var users = await _httpClient.GetFromJsonAsync<List<CatererSubUser>>(getCatererSubUsersURL);
            return users.Where(s => s.UserID == userID).FirstOrDefault();
        }


        public async Task<List<SubUserAssignedSuite>?> GetAssignedSuites(string userID)
        {
            Realm realm = Realm.GetInstance();

            // Offline, every cached suite not flagged isDeleted is returned, with no filter on
            // userID.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                return realm.All<SubUserAssignedSuite>().Where(s => s.isDeleted == false).ToList();
            }

            using var _httpClient = new HttpClient();

            var request = new { userID = userID };
            var response = await _httpClient.PostAsJsonAsync(getAssignedSuitesURL, request);
            var suites = await response.Content.ReadFromJsonAsync<List<SubUserAssignedSuite>>();

            // A null JSON body becomes an empty list, so neither the Realm write nor the caller
            // sees null.
            if (suites == null)
                suites = new List<SubUserAssignedSuite>();

            // Rows are upserted by primary key; suites cached earlier but missing from this reply
            // stay in the store.
            realm.Write(() =>
            {
                realm.Add(suites, update: true);
            });

            return suites;
        }

        public async Task<List<ELSAVO_Venues>?> GetAssignedVenues(string userID)
        {
            using var _httpClient = new HttpClient();

            var request = new { userID = userID };
            var response = await _httpClient.PostAsJsonAsync(getAssignedVenuesURL, request);
            // Venues are fetched online only and are never cached in Realm.
            return await response.Content.ReadFromJsonAsync<List<ELSAVO_Venues>>();
        }
    }
}
