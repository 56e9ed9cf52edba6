/*
 * Sends facilitator questionnaire responses, venues and photos to a backend over HTTP, and keeps
 * responses and venues in a local Realm database. Saving answers reads every stored
 * CompleteResponse once and works out the next free Id once. It then builds one record per answer,
 * with a status set by connectivity and the POST result, and writes them all in a single Realm
 * transaction. Venues come from the server when the device reports internet access and are cached
 * into Realm; otherwise the cached set is returned. All requests share one HttpClient instance.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using SAM_Mini.Data;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Maui.Networking;
using Realms;

namespace SAM_Mini.Services;
class ResponseService
{
    [Inject]
    NavigationManager navigationManager { get; set; }
    
    internal string getResponsesURL = ApiAddress.Of("https://backend.example/api/FacilitatorResponse/GetAllResponses");
    internal string saveResponseURL = ApiAddress.Of("https://backend.example/api/FacilitatorResponse/SaveResponse");
    internal string saveResponseListURL = ApiAddress.Of("https://backend.example/api/FacilitatorResponse/SaveResponsesList");
    internal string postUploadPhotoURL = ApiAddress.Of("https://backend.example/api/FacilitatorResponse/UploadPhoto");
    internal string getVenuesURL = ApiAddress.Of("https://backend.example/api/Venue/GetAllVenues");
    private readonly HttpClient _httpClient = new HttpClient();



    /// <summary>
    /// Reads straight from the server with no Realm fallback; GetFromJsonAsync throws on a
    /// non-success status and yields null only when the body is JSON null.
    /// </summary>
    internal async Task<List<FacilitatorQuestionnaireResponse>?> GetAllResponses()
    {
        return await _httpClient.GetFromJsonAsync<List<FacilitatorQuestionnaireResponse>>(getResponsesURL);
    }

    /// <summary>
    /// Upserts answers keyed by question: a question already stored keeps its record Id, a new one
    /// gets the next free Id. Status is "Synced" when the server took the list while online, else
    /// "Unsynced".
    /// </summary>
    internal async void SaveResponses(List<FacilitatorQuestionnaireResponse> responses)
    {
        List<CompleteResponse> newResponses = new List<CompleteResponse>();
        Realm realm = Realm.GetInstance();  
        // This snapshot is taken before the loop, so matches only see records stored before this
        // call; two answers for the same new question in one list each get a fresh Id.
        List<CompleteResponse> existingResponses = realm.All<CompleteResponse>().ToList();
        
        // Example: stored Ids 1 to 5 give 6, so unseen questions get 6, 7 and so on, while known
        // questions keep their stored Id.
        var responseID = GetNextResponseId();

        // Connectivity is read once, and that single reading picks the branch for the whole list.
        if(Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            var content = new StringContent(JsonSerializer.Serialize(responses), Encoding.UTF8, "application/json");
            // The whole list goes in one request, and it is awaited before anything is written
            // locally. A list the server did not take, or could not be sent, is stored "Unsynced".
            string syncStatus = "Unsynced";
            try
            {
                HttpResponseMessage sent = await _httpClient.PostAsync(saveResponseListURL, content);
                if (sent.IsSuccessStatusCode) syncStatus = "Synced";
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException) { }

            foreach(FacilitatorQuestionnaireResponse response in responses) 
            {
                if(checkResponseExists(existingResponses, response.QuestionID))
                {
                    newResponses.Add(new CompleteResponse
                    {
                        Id = GetResponseIDByQuestionID(existingResponses, response.QuestionID),
                        Response = response,
                        status = syncStatus
                    });
                }
                else
                {
                    newResponses.Add(new CompleteResponse
                    {
                        Id = responseID,
                        Response = response,
                        status = syncStatus
                    });
                    // The counter moves only when a fresh Id was used, so new records stay
                    // consecutive.
                    responseID++;
                }
            }
            
            realm.Write(() =>
            {
                // With update set to true, an object whose primary key matches a stored one
                // replaces it rather than being added twice.
                realm.Add(newResponses, true);
            });
        }
        else
        {
            // No request is made here; matching is the same as above but every record is stored
            // Unsynced.
            foreach(FacilitatorQuestionnaireResponse response in responses) 
            {
                if(checkResponseExists(existingResponses, response.QuestionID))
                {
                    newResponses.Add(new CompleteResponse
                    {
                        Id = GetResponseIDByQuestionID(existingResponses, response.QuestionID),
                        Response = response,
                        status = "Unsynced"
                    });
                }
                else
                {
                    newResponses.Add(new CompleteResponse
                    {
                        Id = responseID,
                        Response = response,
                        status = "Unsynced"
                    });
                    responseID++;
                }
            }

            realm.Write(() =>
            {
                realm.Add(newResponses, true);
            });
        }
    }

    /// <summary>
    /// Online, the server list is returned even when caching is skipped for a null result; offline,
    /// every cached Venue is returned.
    /// </summary>
    internal async Task<List<Venue>?> GetAllVenues()
    {
        Realm realm = Realm.GetInstance();
        List<Venue>? responses;
        
        if(Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            responses = await _httpClient.GetFromJsonAsync<List<Venue>>(getVenuesURL);

            if(responses != null)
            {   
                realm.Write(() =>
                {
                    // This is an upsert only, so cached venues that the server no longer lists
                    // stay in Realm.
                    realm.Add(responses, true);
                });
            }

            return responses;
        }
        else
        {
            return realm.All<Venue>().ToList();
        }
    }


    /// <summary>
    /// Buffers the whole browser file in memory; OpenReadStream is called with no size argument, so
    /// the library's default maximum applies.
    /// </summary>
    private async Task<byte[]> ReadFileAsync(IBrowserFile file)
    {
        await using (var stream = file.OpenReadStream())
        using (var ms = new MemoryStream())
        {
            await stream.CopyToAsync(ms);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Streams the file at imagePath as one multipart part and returns the response body as text
    /// whatever the status code; FileMode.Open throws if the file is missing.
    /// </summary>
    internal async Task<string?> SavePhoto(string imagePath)
    {
        using (FileStream stream = new FileStream(imagePath, FileMode.Open))
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            StreamContent streamContent = new StreamContent(stream);
            // The field name and file name carry literal quotes, so the header sends quoted
            // values.
            streamContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"file\"",  // Form field name
                FileName = $"\"{Path.GetFileName(imagePath)}\""  // File name
            };

            content.Add(streamContent);

            var response = await _httpClient.PostAsync(postUploadPhotoURL, content);

            return await response.Content.ReadAsStringAsync();
        }
    }

    /// <summary>
    /// Opens its own Realm instance and returns the highest stored Id plus one, or 1 when none are
    /// stored.
    /// </summary>
    internal int GetNextResponseId()
    {
        Realm realm = Realm.GetInstance();
        var latestResponse = realm.All<CompleteResponse>().OrderByDescending(r => r.Id).FirstOrDefault();

        if(latestResponse != null)
        {
            return latestResponse.Id + 1;
        }

        return 1;
    }

    /// <summary>
    /// Only the passed list is searched, not Realm, so its result depends on how fresh the caller's
    /// snapshot is.
    /// </summary>
    internal bool checkResponseExists(List<CompleteResponse> inResponses, int inQuestionID)
    {
        var responseExists = inResponses.FirstOrDefault(r => r.Response.QuestionID == inQuestionID);
        if(responseExists != null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the first match's Id, or 0 when none matches, which is why SaveResponses checks
    /// existence first.
    /// </summary>
    internal int GetResponseIDByQuestionID(List<CompleteResponse> inResponses, int inQuestionID)
    {
        var response = inResponses.FirstOrDefault(r => r.Response.QuestionID == inQuestionID);
        if(response != null)
        {
            return response.Id;
        }
        else
        {
            return 0;
        }
    }

}
