/*
 * Fetches order checklists and caterer links from a remote API when online and keeps copies in the
 * local Realm database for offline use. With internet access, a checklist order that already has
 * stored rows is served from storage, and only a new order's rows are stored, with ids taken from
 * GetNextChecklistId. Offline, rows are matched to a suite through the stored, non-deleted suite
 * assignments. Saving and marking items upserts them locally, and saving or reporting also posts
 * them to the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using SAM_Mini.Data;
using Realms;

namespace SAM_Mini.Services
{
    internal class ChecklistService
    {

        public string getChecklistURL = ApiAddress.Of("https://checklist.example/api/OrderChecklist/GetChecklist");
        public string getLinksURL = ApiAddress.Of("https://checklist.example/api/OrderChecklist/GetCatererLinks");
        public string sendNotReceivedURL = ApiAddress.Of("https://checklist.example/api/OrderChecklist/SendNotReceived");

        public string addChecklistURL = ApiAddress.Of("https://checklist.example/api/OrderChecklist/SaveChecklist");

        public async Task<List<OrderChecklist>?> GenerateCheckList(string suite)
        {



            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {
                using HttpClient _httpClient = new HttpClient();

                StringRequest s = new StringRequest
                {
                    Value = suite
                };

                HttpResponseMessage response = await _httpClient.PostAsJsonAsync(getChecklistURL, s);

                Realm realm = Realm.GetInstance();

                List<OrderChecklist>? checklist = await response.Content.ReadFromJsonAsync<List<OrderChecklist>>();

                // Rows without an ItemName are dropped before the order ID is read, so the ID
                // comes from the first named row, or 0 when none remain.
                checklist = checklist.Where(c => c.ItemName != null).ToList();

                int orderID = checklist?.FirstOrDefault()?.OrderID ?? 0;

                List<OrderChecklist>? storedChecklist = realm.All<OrderChecklist>().ToList();
                storedChecklist = storedChecklist.Where(c => c.OrderID == orderID).ToList();

                // Stored rows for the same order take precedence over the fresh server response.
                if (storedChecklist.Count > 0)
                {


                    // The JSON round trip returns new, unmanaged copies instead of the live Realm
                    // objects.
                    return JsonSerializer.Deserialize<List<OrderChecklist>>(JsonSerializer.Serialize(storedChecklist));
                }
              
                if (checklist != null)
                {

                    // Ids run consecutively from one past the highest stored Id: with 41 as the
                    // highest, three items get 42, 43 and 44.
                    int NewId = GetNextChecklistId();

                    foreach (var item in checklist)
                    {
                        realm.Write(() =>
                        {
                            item.Id = NewId;
                        });
                        NewId++;
                    }

                    realm.Write(() =>
                    {
                        realm.Add(checklist);
                    });
                }
                else
                {
                    checklist = new();
                }

                return checklist;

            }
            else
            {

                Realm realm = Realm.GetInstance();

                List<OrderChecklist>? checklist = realm.All<OrderChecklist>().ToList();

                List<SubUserAssignedSuite> connectedSuites = realm.All<SubUserAssignedSuite>().Where(s => s.isDeleted == false).ToList();

                SubUserAssignedSuite ConnectedSuite = connectedSuites.FirstOrDefault(s => s.Name == suite);

                 // A name with no match among the stored, non-deleted assignments leaves
                 // ConnectedSuite null, and then no row matches.
                 checklist = checklist.Where(c => c.SuiteID == ConnectedSuite?.SuiteID.ToString()).ToList();


                return checklist;
            }
        }

        /// <summary>
        /// Returns the highest stored OrderChecklist Id plus one, or 1 when the table is empty.
        /// </summary>
        internal int GetNextChecklistId()
        {
            var lastSuiteItem = Realm.GetInstance().All<OrderChecklist>()
                                .OrderByDescending(o => o.Id)
                                .FirstOrDefault();

            if (lastSuiteItem != null)
            {
                return lastSuiteItem.Id + 1;
            }

            return 1; // Return 1 if no items are found
        }

        public async Task<List<CatererLinks>> GetCatererLinks(int catererId)
        {

            List<CatererLinks>? links;
            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {
                using HttpClient _httpClient = new HttpClient();
                
                // The body is a JSON object with a single value property, not a bare number.
                IntRequest i = new IntRequest { Value = catererId };

                HttpResponseMessage response = await _httpClient.PostAsJsonAsync(getLinksURL, i);

                 
                links = await response.Content.ReadFromJsonAsync<List<CatererLinks>>();

                // Stored for the offline branch below.
                Realm realm = Realm.GetInstance();
                realm.Write(() =>
                {
                    // The update flag upserts, so fetching again replaces stored links that have
                    // the same primary key.
                    realm.Add(links, update: true);
                });
            }
            else
            {
                Realm realm = Realm.GetInstance();

                // Offline, every stored link is returned, whatever catererId is.
                links = realm.All<CatererLinks>().ToList();
            }
            return links;
        }

        /// <summary>
        /// The local upsert runs before the first await, so it completes before the method returns
        /// to its caller; being async void, the network post cannot be awaited by callers.
        /// </summary>
        public async void AddChecklist(List<OrderChecklist> checklist)
        {

            Realm realm = Realm.GetInstance();

            realm.Write(() =>
            {
                realm.Add(checklist, true);
            });

            // The post happens only with internet access; offline, the local copy is the only one
            // written.
            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {

                using HttpClient _httpClient = new HttpClient();

                try
                {
                    await _httpClient.PostAsJsonAsync(addChecklistURL, checklist);
                }
                catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
                {
                    // A failed send leaves the local copy saved above.
                }

            }
        }

        /// <summary>
        /// The report is posted first, then the item is upserted locally; there is no connectivity
        /// check here, and a report that can't be sent still leaves the item saved.
        /// </summary>
        public async void SendNotReceivedEmail(OrderChecklist checklist)
        {
            using HttpClient _httpClient = new HttpClient();

            try
            {
                await _httpClient.PostAsJsonAsync(sendNotReceivedURL, checklist);
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                // The item is still saved below.
            }

            Realm realm = Realm.GetInstance();

            realm.Write(() =>
            {
                realm.Add(checklist, true);
            });
        }

        /// <summary>
        /// No network call is made here; the upsert runs synchronously because there is no await.
        /// </summary>
        public async void ItemReceived(OrderChecklist checklist)
        {

            Realm realm = Realm.GetInstance();

            realm.Write(() =>
            {
                realm.Add(checklist, update: true);
            });
        }
        /// <summary>
        /// Wraps the suite name so it is posted as a JSON object with one value property.
        /// </summary>
        internal class StringRequest
        {
            public string Value { get; set; } = "";

        }

        public class IntRequest
        {
            public int Value { get; set; } = 0;
        }
    }
}
