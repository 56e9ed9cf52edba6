/*
 * Dashboard page that lets a user pick a suite and answer its questions. On first render it starts
 * uploading any stored "Unsynced" responses. It then loads the user ID, the questions (from the
 * API when online, otherwise from Realm) and the venues assigned to that user. The select button
 * toggles a DropdownSelector sheet of venues. Picking a venue filters the questions to that venue,
 * and when any remain, a QuestionForm replaces the button. Closing or saving the form clears the
 * selection and brings the button back. Saving also shows a success banner for three seconds. All
 * UI state lives in fields that BuildRenderTree reads: the two RenderFragments are null when
 * hidden.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SAM_Mini.Data;
using SAM_Mini.Pages;
using SAM_Mini.Services;
using Microsoft.JSInterop;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Graphics;
using System.Net.Http.Json;
using Realms;
using Newtonsoft.Json;

namespace SAM_Mini.Components
{
    /// <summary>
    /// Reached at /Dashboard. The three injected services supply the user ID, the assigned venues
    /// and the response upload.
    /// </summary>
    [Route("/Dashboard")]
    public class SuiteSelection : ComponentBase
    {
        [Inject]
        private SubUserService _subUserService { get; set; }
        [Inject]
        private ResponseService ResponseService { get; set; }
        [Inject]
        private BottomSheetService BottomSheetService { get; set; }

        private List<SuiteOption> SuiteOptions = new();
        /// <summary>
        /// Starts as an empty venue, so reading Name or Id before any pick does not hit a null
        /// reference.
        /// </summary>
        private ELSAVO_Venues SelectedVenue = new();
        /// <summary>
        /// An empty string means "no suite chosen". The button label, the prompt text and both
        /// reset handlers all test against "".
        /// </summary>
        private string SelectedVenueText = "";
        private bool ShowSelect = false;
        /// <summary>
        /// Set to false by assignQuestions while a form is open, which hides the button, the sheet
        /// and the message block.
        /// </summary>
        private bool ShowContent = true;
        private List<FacilitatorQuestion> Questions = new List<FacilitatorQuestion>();
        /// <summary>
        /// Holds the questions for the current venue. This same list instance is passed to
        /// QuestionForm, so clearing it in place also empties the form's input.
        /// </summary>
        private List<FacilitatorQuestion> FilteredQuestions = new List<FacilitatorQuestion>();
        private List<ELSAVO_Venues> Venues = new List<ELSAVO_Venues>();
        /// <summary>
        /// Null means the venue sheet is closed. showSelect toggles it between null and a
        /// DropdownSelector fragment.
        /// </summary>
        private RenderFragment sheet;
        private RenderFragment form;
        private string UserID = "";
        /// <summary>
        /// True only while OnInitializedAsync runs. It disables the button so the sheet cannot open
        /// before Venues is loaded.
        /// </summary>
        private bool isLoading = false;
        private bool showAlert = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"headerContainer\"><h1>Dashboard</h1>\r\n\t<img src=\"/images/SAM_Logo_White_Transparent.png\"></div>\r\n\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container w-100 d-flex flex-column justify-content-center align-items-center selectButtonDiv");
            // The question form renders above everything else. A null fragment adds nothing here.
            builder.AddContent(3, form);

            if (showAlert)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "alert-container");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "alert");
                builder.AddAttribute(8, "role", "alert");
                builder.AddMarkupContent(9, "<p>Response has been saved successfully.</p>\r\n\t\t\t\t");
                builder.OpenElement(10, "button");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "class", "close");
                // Closes the banner early. The timed hide in handleFormSave still runs later and
                // just sets the flag to false again.
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, dismissAlert));
                builder.AddMarkupContent(14, "×");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (ShowContent)
            {
                builder.OpenElement(15, "button");
                builder.AddAttribute(16, "class", "col-12 selectButton");
                builder.AddAttribute(17, "disabled", isLoading);
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, showSelect));
                // With no suite chosen, the label reads "Loading..." during start-up and "Select a
                // suite" after. A chosen suite's name shows only while ShowContent is still true,
                // which happens when that suite has no questions.
                if (SelectedVenueText == "")
                {
                    builder.AddContent(19, isLoading ? "Loading..." : "Select a suite");
                }
                else
                {
                    builder.AddContent(20, SelectedVenue.Name);
                }
                builder.CloseElement();

                builder.AddContent(21, sheet);

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "style", "margin-top: 40px; text-align: center;");
                // A message appears only for an empty list. For example, before any pick it shows
                // "Please select a suite", and after picking a suite with no matching questions it
                // shows "No Questions available for this suite."
                if (FilteredQuestions != null && FilteredQuestions.Count == 0)
                {
                    if (SelectedVenueText == "")
                    {
                        builder.AddMarkupContent(24, "<div><p>Please select a suite.</p></div>");
                    }
                    else
                    {
                        builder.AddMarkupContent(25, "<div><p>No Questions available for this suite.</p></div>");
                    }
                }
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n\r\n\r\n");
            // The style element sits in the page body, so its bare element rules such as button
            // and img apply to every such element on the page while this component is shown.
            builder.AddMarkupContent(27, "<style>\r\n\t.headerContainer {\r\n\t\tposition: absolute;\r\n\t\ttop: 0px;\r\n\t\tleft: 0px;\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\twidth: 100%;\r\n\t\tmargin: 0px;\r\n\t\tmargin-bottom: 30px;\r\n\t\tpadding: 20px;\r\n\t\tpadding-bottom: 10px;\r\n\t\tbackground-color: #2b455c;\r\n\t}\r\n\r\n\th1 {\r\n\t\tfont-size: 25pt;\r\n\t\tfont-weight: bold;\r\n\t}\r\n\r\n\timg {\r\n\t\tposition: absolute;\r\n\t\ttop: 23px;\r\n\t\tright: 0px;\r\n\t\tmax-height: 120px;\r\n\t\tmax-width: 150px;\r\n\t\tmargin-left: 50px;\r\n\t\tmargin-top: -17px;\r\n\t}\r\n\r\n\t.selectButtonDiv {\r\n\t\theight: 70vh;\r\n\t}\r\n\r\n\t.selectButton {\r\n\t\tpadding-left: 20px;\r\n\t\ttext-align: left;\r\n\t\tbackground-color: #ddd;\r\n\t\tcolor: black;\r\n\t}\r\n\r\n\tbutton {\r\n\t\theight: 60px;\r\n\t\tborder-radius: 8px;\r\n\t\tbackground-color: #2b455c;\r\n\t\tborder: 0px;\r\n\t\tcolor: #ddd;\r\n\t}\r\n\r\n\t.popup {\r\n\t\tposition: fixed;\r\n\t\tbottom: 0px;\r\n\t\twidth: 101%;\r\n\t\tz-index: 2;\r\n\t\tmargin: 0px;\r\n\t\tmargin-left: -25px;\r\n\t\tbackground-color: #ddd;\r\n\t\tcolor: black;\r\n\t}\r\n\r\n\t.popup div {\r\n\t\tmargin-top: 10px;\r\n\t\tmargin-bottom: 10px;\r\n\t\tpadding: 5px 0px 5px 20px;\r\n\t}\r\n\r\n\t.alert-container {\r\n\t\tposition: fixed;\r\n\t\ttop: 60px;\r\n\t\tleft: 50%;\r\n\t\tbackground-color: green;\r\n\t\ttransform: translateX(-50%);\r\n\t\tz-index: 1000;\r\n\t\theight: 100px;\r\n\t\twidth: 80%;\r\n\t\tcolor: white;\r\n\t\tborder-radius: 10px;\r\n\t\tpadding-top: 20px !important;\r\n\t}\r\n\r\n\t.alert {\r\n\t\tdisplay: flex;\r\n\t\talign-items: center;\r\n\t\tjustify-content: space-between;\r\n\t\theight: 75px;\r\n\t}\r\n\r\n\t.close {\r\n\t\tbackground: transparent;\r\n\t\tborder: none;\r\n\t\tfont-size: 2rem;\r\n\t\tcursor: pointer;\r\n\t\tmargin-left: 1rem;\r\n\t\tmargin-top: -20px;\r\n\t}\r\n</style>");
            builder.AddMarkupContent(28, "<a class=\"pageLink\" href=\"/Summary\">Summary</a>");
        }

        protected override async Task OnInitializedAsync()
        {
            isLoading = true;
            try
            {
                // SyncResponses contains no await, so its Realm read finishes here before GetData
                // begins. Only the SaveResponses call it starts is left running.
                SyncResponses();
                await GetData();
            }
            finally
            {
                // The finally block re-enables the button even if GetData throws. Blazor
                // re-renders once this method completes.
                isLoading = false;
            }
        }

        /// <summary>
        /// The calls run one after another. UserID has to be set before GetAssignedVenues can use
        /// it.
        /// </summary>
        private async Task GetData()
        {
            UserID = await _subUserService.GetUserID();
            Questions = await FetchQuestions();
            Venues = await _subUserService.GetAssignedVenues(UserID);
        }

        /// <summary>
        /// When online, the questions come from the API and are upserted into Realm, so the app can
        /// fall back to the Realm copy offline or when the fetch fails. Then the Realm copy is
        /// returned as it is, which may be empty on first run.
        /// </summary>
        private async Task<List<FacilitatorQuestion>> FetchQuestions()
        {
            List<FacilitatorQuestion> questions = new List<FacilitatorQuestion>();

            // The same Realm instance serves the upsert on success and the full read on fallback.
            Realm realm = Realm.GetInstance();

            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    // A non-success HTTP status makes GetFromJsonAsync throw. That lands in the
                    // catch, so the method falls back to the stored questions.
                    questions = await new HttpClient().GetFromJsonAsync<List<FacilitatorQuestion>>(ApiAddress.Of("https://questions-api.example/api/Facilitator/GetAllQuestions"));
                    // A JSON body of null deserialises to null. Turning it into an exception sends
                    // it down the same fallback path.
                    if (questions == null) throw new Exception("Failed to fetch questions");
                    realm.Write(() =>
                    {
                        // update: true replaces stored questions that have the same primary key
                        // instead of failing on duplicates. Questions the API no longer returns
                        // stay in Realm.
                        realm.Add(questions, update: true);
                    });
                    // Returns the API list itself, not a fresh Realm query.
                    return questions;
                }
                catch (Exception e)
                {
                    // A failed fetch falls back to the stored questions below.
                }
            }

            // Reached offline or after a failed fetch. It includes questions marked IsRemoved,
            // which assignQuestions filters out later.
            return realm.All<FacilitatorQuestion>().ToList();
        }

        /// <summary>
        /// Wraps the list in a QuestionForm fragment that renders at the top of the page. Its
        /// OnClose and OnSave callbacks come back to the two reset handlers below.
        /// </summary>
        private void showForm(List<FacilitatorQuestion> filteredQuestions)
        {
            form = null;
            form = builder =>
            {
                builder.OpenComponent<QuestionForm>(0);
                builder.AddAttribute(1, "inQuestions", filteredQuestions);
                builder.AddAttribute(2, "OnClose", EventCallback.Factory.Create(this, handleFormClose));
                builder.AddAttribute(3, "OnSave", EventCallback.Factory.Create(this, handleFormSave));
                builder.CloseComponent();
            };

        }

        /// <summary>
        /// The first click creates the sheet and the next click removes it. The fragment reads the
        /// Venues field each time it renders, so it shows the list GetData loaded.
        /// </summary>
        private void showSelect()
        {
            if (sheet == null)
            {
                sheet = builder =>
                {
                    builder.OpenComponent<DropdownSelector>(0);
                    builder.AddAttribute(1, "inSelector", Venues);
                    builder.AddAttribute(2, "OnOptionSelected", EventCallback.Factory.Create<ELSAVO_Venues>(this, handleOnOptionSelected));
                    builder.CloseComponent();
                };
            }
            else
                sheet = null;

        }

        /// <summary>
        /// Stores the pick, runs assignQuestions (which may open the form and hide the button),
        /// then closes the sheet. A venue whose Name is "" still filters by its Id, but the UI then
        /// treats the selection as empty.
        /// </summary>
        private async void handleOnOptionSelected(ELSAVO_Venues selectedVenue)
        {
            SelectedVenue = selectedVenue;
            SelectedVenueText = SelectedVenue.Name;
            assignQuestions();
            if (SelectedVenue.Name == "")
            {
                SelectedVenueText = "";
            }

            sheet = null;
        }


        /// <summary>
        /// Resets the page the same way handleFormClose does, then raises the success banner.
        /// </summary>
        private async Task handleFormSave()
        {
            form = null;
            SelectedVenueText = "";
            FilteredQuestions?.Clear();
            ShowContent = true;
            showAlert = true;

            // The returned task stays pending for about 3000 ms, so Blazor renders the banner
            // right away. The continuation runs off the renderer's context, so InvokeAsync brings
            // the hide and StateHasChanged back onto it.
            await Task.Delay(3000).ContinueWith(_ =>
            {
                    InvokeAsync(() =>
                    {
                         showAlert = false;
                         StateHasChanged();
                    });
            });
        }

        /// <summary>
        /// After this reset, FilteredQuestions is empty and SelectedVenueText is "", so the page
        /// shows "Select a suite" and "Please select a suite". SelectedVenue itself keeps the last
        /// pick.
        /// </summary>
        private void handleFormClose()
        {
            form = null;
            SelectedVenueText = "";
            FilteredQuestions?.Clear();
            ShowContent = true;
        }

        /// <summary>
        /// Keeps only non-removed questions whose VenueId equals the chosen venue's Id. For
        /// example, with 5 questions of which 2 belong to venue 7 and 1 of those is removed, 1
        /// question remains and the form opens. With 0 left, the form is cleared and the message
        /// block shows.
        /// </summary>
        private void assignQuestions()
        {
            FilteredQuestions = Questions.Where(x => x.IsRemoved == false && x.VenueId == SelectedVenue.Id).ToList();

            if (FilteredQuestions.Count > 0)
            {
                showForm(FilteredQuestions);
                ShowContent = false;
            }
            else
            {
                form = null;
            }
           
        }

        private void dismissAlert()
        {
            showAlert = false;
        }

        /// <summary>
        /// The unsynced responses are handed to SaveResponses, which is not awaited here; it marks
        /// them "Synced" only once the server has taken them, so a failed upload is retried later.
        /// </summary>
        private async void SyncResponses()
        {
            // When there is no internet access, nothing is sent. The responses keep their
            // "Unsynced" status until the page initialises again online.
            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {
                Realm realm = Realm.GetInstance();
                List<CompleteResponse> realmResponses = realm.All<CompleteResponse>().ToList();
                // The match is an exact, case-sensitive string comparison against "Unsynced".
                realmResponses = realmResponses.Where(x => x.status == "Unsynced").ToList();
                if (realmResponses.Count > 0)
                {
                    List<FacilitatorQuestionnaireResponse> responses = new List<FacilitatorQuestionnaireResponse>();
                    foreach (CompleteResponse unsyncedResponse in realmResponses)
                    {
                        // Only each record's inner Response is uploaded. The status field stays in
                        // Realm.
                        responses.Add(unsyncedResponse.Response);
                    }
                    ResponseService.SaveResponses(responses);

                }
            }       
        }
    }
}
