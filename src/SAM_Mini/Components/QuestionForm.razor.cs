/*
 * Renders a yes/no questionnaire form, built by hand with RenderTreeBuilder: a suite picker, one
 * card per supplied question, and Save and Cancel buttons. Each card has an answer select, a notes
 * input and a photo upload button, and the notes and photo parts are shown only when the chosen
 * answer needs them. On initialization each incoming question is wrapped in a Questionnaire
 * record, and the user's suites for the first question's venue are loaded. A photo goes from
 * HandleUploadClick, which toggles an UploadOptionsDropdown sheet, to handleOptionSelected, which
 * starts UploadPicture for the chosen card. SaveResponse checks every record, builds one response
 * per question, and either hands the list to ResponseService and raises OnSave or shows a timed
 * error alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using SAM_Mini.Data;
using SAM_Mini.Services;

namespace SAM_Mini.Components 
{
    /// <summary>
    /// The parent supplies the questions and the two callbacks; all answers live in Questionnaire
    /// records until a save builds FacilitatorQuestionnaireResponse objects from them.
    /// </summary>
    public class QuestionForm : ComponentBase
    {
        /// <summary>
        /// Raised by Cancel with no arguments; the parent decides what closing means.
        /// </summary>
        [Parameter]
        public EventCallback OnClose { set; get; }

        /// <summary>
        /// Raised only after a save passes every check and the responses have been passed to
        /// ResponseService.
        /// </summary>
        [Parameter]
        public EventCallback OnSave { set; get; }

        /// <summary>
        /// Read in OnInitializedAsync to build Questionnaires and to pick the venue for suite
        /// filtering; later changes to this parameter are not copied into Questionnaires.
        /// </summary>
        [Parameter]
        public List<FacilitatorQuestion> inQuestions { set; get; } = new List<FacilitatorQuestion>();

        /// <summary>
        /// Each failed check overwrites this, so the last failure found wins: a missing suite plus
        /// an unanswered question shows "Please answer all of the questions."
        /// </summary>
        private string errorMessage = "";
        private bool showErrorAlert = false;
        /// <summary>
        /// Recomputed for each card while rendering; after a render only the last card's value
        /// remains.
        /// </summary>
        private bool showNotes = false;
        private bool showPhoto = false;
        private string Path = string.Empty;
        private string currentImage = string.Empty;
        private bool yesSelected;
        private bool noSelected;
        private List<SubUserAssignedSuite> Suites = new List<SubUserAssignedSuite>();
        private string SelectedSuite = "";
        private IBrowserFile file;
        private string UserID = "";
        private int Index;
        /// <summary>
        /// Set true when an upload option is picked and set false at the end of every UploadPicture
        /// path; while true, the Upload and Save buttons are disabled and show "Loading...".
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Holds the upload options dropdown while it is open and is null while it is hidden; it is
        /// rendered at the end of the questions container.
        /// </summary>
        private RenderFragment? sheet;

        /// <summary>
        /// The MAUI dispatcher, used to run the camera capture inside Dispatch.
        /// </summary>
        [Inject]
        private IDispatcher Dispatcher { get; set; }

        /// <summary>
        /// Supplies the current user ID and that user's assigned suites.
        /// </summary>
        [Inject]
        private SubUserService _subUserService { set; get; }

        /// <summary>
        /// Stores uploaded photos through SavePhoto and submitted answers through SaveResponses.
        /// </summary>
        [Inject]
        private ResponseService ResponseService { set; get; }

        //Class for a questionnaire record, manages the questions and their responses
        class Questionnaire
        {
            public FacilitatorQuestion Question = new FacilitatorQuestion();
            /// <summary>
            /// An empty string means unanswered; otherwise the value is "Yes" or "No", taken from
            /// the answers list through the select binder.
            /// </summary>
            public string Response = "";
            public string Notes = "";
            /// <summary>
            /// Holds the string returned by SavePhoto, or "/" when the photo was taken offline; an
            /// empty string counts as no photo during checks.
            /// </summary>
            public string Photo = "";
        }

        //List of all questionnaires
        private List<Questionnaire> Questionnaires = new List<Questionnaire>();
        //List of deliverable questionnaire responses that are sent to the database
        private List<FacilitatorQuestionnaireResponse> QuestionResponses = new List<FacilitatorQuestionnaireResponse>();

        //The possible answers to a question (yes/no)
        private List<string> answers = new List<string>
        {
            "Yes", "No"
        };

        //Upload options for photos
        private List<string> uploadOptions = new List<string>
        {
            "Camera", "Gallery"
        };

        //Styling for the question form
        private const string Styles = "<style>\r\n\t.questions {\r\n\t\theight: 90vh;\r\n\t\toverflow-y: scroll;\r\n\t}\r\n\r\n\t.questionnaire {\r\n\t\tmargin-bottom: 50px;\r\n\t\tpadding-left: 20px;\r\n\t\tcolor: black;\r\n\t\tborder-radius: 15px;\r\n\t\tmargin-left: 0px !important;\r\n\t\tmargin-right: 0px !important;\r\n\t\tmargin-top: 30px;\r\n\t\tmargin-bottom: 30px;\r\n\t\tpadding-top: 20px !important;\r\n\t\tpadding-bottom: 20px !important;\r\n\t}\r\n\r\n\t.questionnaireElement {\r\n\t\tdisplay: flex;\r\n\t\tflex-direction: column;\r\n\t\tjustify-content: left;\r\n\t\talign-items: flex-start;\r\n\t\tmargin-top: 15px;\r\n\t\tmargin-bottom: 15px;\r\n\t}\r\n\r\n\th2 {\r\n\t\tfont-weight: normal;\r\n\t\tmargin-bottom: 20px;\r\n\t\tfont-size: 19pt;\r\n\t}\r\n\r\n\tlabel {\r\n\t\tmargin-bottom: 5px;\r\n\t}\r\n\r\n\tinput {\r\n\t\twidth: 280px;\r\n\t\tpadding-top: 8px;\r\n\t\tpadding-bottom: 8px;\r\n\t\tpadding-left: 8px;\r\n\t\tborder-radius: 8px;\r\n\t}\r\n\r\n\t.inputSelect{\r\n\t\twidth: 280px;\r\n\t\tmargin-top: 0px;\r\n\t\tmargin-left: 0px;\r\n\t\tpadding-top: 8px;\r\n\t\tpadding-bottom: 8px;\r\n\t\tpadding-left: 2px;\r\n\t\tpadding-right: 20px;\r\n\t\tborder-radius: 8px;\r\n\t}\r\n\r\n\t.errorAlertContainer {\r\n\t\tposition: fixed;\r\n\t\ttop: 60px;\r\n\t\tleft: 50%;\r\n\t\tbackground-color: red;\r\n\t\ttransform: translateX(-50%);\r\n\t\tz-index: 1000;\r\n\t\theight: 100px;\r\n\t\twidth: 80%;\r\n\t\tcolor: white;\r\n\t\tborder-radius: 10px;\r\n\t\tpadding-top: 20px !important;\r\n\t\tpadding-left: 15px;\r\n\t\tpadding-right: 10px;\r\n\t}\r\n\r\n\t.errorAlert {\r\n\t\tdisplay: flex;\r\n\t\talign-items: center;\r\n\t\tjustify-content: space-between;\r\n\t\theight: 75px;\r\n\t}\r\n\r\n\t.close {\r\n\t\tbackground: transparent;\r\n\t\tborder: none;\r\n\t\tfont-size: 2rem;\r\n\t\tcursor: pointer;\r\n\t\tmargin-left: 1rem;\r\n\t\tmargin-top: -20px;\r\n\t}\r\n</style>";

        //Builds the question form layout
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Root container; the error alert, the suite picker, the cards, the buttons and the
            // sheet all sit inside it, and Styles is added after it closes.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "questions");
            builder.AddAttribute(2, "style", "width: 100%;");

            //Error alert, shown when the form is invalid
            if (showErrorAlert)
            {
                // Built only while showErrorAlert is true; it goes away through the × button or
                // the 3-second timer in formInvalid.
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "errorAlertContainer");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "errorAlert");
                builder.AddAttribute(7, "role", "alert");
                builder.OpenElement(8, "p");
                builder.AddContent(9, errorMessage);
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n\t\t\t\t");
                builder.OpenElement(11, "button");
                builder.AddAttribute(12, "type", "button");
                builder.AddAttribute(13, "class", "close");
                // Blazor re-renders after this event callback, so clearing the flag in
                // dismissAlert is enough to remove the alert.
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, dismissAlert));
                builder.AddMarkupContent(15, "×");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            //Suite selector
            builder.OpenElement(16, "div");
            builder.AddMarkupContent(17, "<label>Suite</label>\r\n\t\t");
            builder.OpenElement(18, "select");
            // SelectedSuite holds the chosen option's SuiteID as text. It starts at the first suite,
            // changes through onchange, and save parses it as an int.
            builder.AddAttribute(19, "value", BindConverter.FormatValue(SelectedSuite));
            // The binder writes the chosen option's value string, a SuiteID, back into
            // SelectedSuite.
            builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, value => SelectedSuite = value, SelectedSuite));
            // Marks the value attribute as the one onchange updates, so the renderer keeps the DOM
            // value and SelectedSuite in step.
            builder.SetUpdatesAttributeName("value");
            // With no suites there are no options, SelectedSuite stays empty and a save fails with
            // "Please select a suite."
            foreach (SubUserAssignedSuite suite in Suites)
            {
                builder.OpenElement(21, "option");
                builder.AddAttribute(22, "value", suite.SuiteID.ToString());
                builder.AddContent(23, suite.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            //One card per question
            for (int i = 0; i < Questionnaires.Count; i++)
            {
                // The per-card record is captured by the binders below, so each select and input
                // writes into its own question's record.
                Questionnaire questionnaire = Questionnaires[i];
                // A copy of the loop variable, so each Upload button's lambda keeps its own card
                // number; capturing i would give every button the final count (3 with three
                // cards).
                int index = i;

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "questionnaire card");
                builder.OpenElement(26, "h2");
                builder.AddContent(27, questionnaire.Question.QuestionText);
                builder.CloseElement();
                builder.AddMarkupContent(28, "\r\n\t\t\t");
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "d-flex flex-column justify-content-center");

                //Answer selector
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "questionnaireElement");
                builder.AddMarkupContent(33, "<label>Answer:</label>\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                builder.OpenElement(34, "select");
                builder.AddAttribute(35, "class", "inputSelect");
                builder.AddAttribute(36, "value", BindConverter.FormatValue(questionnaire.Response));
                // Writes the chosen answer string into this card's record; the placeholder option
                // leaves it empty, which a save treats as unanswered.
                builder.AddAttribute(37, "onchange", EventCallback.Factory.CreateBinder(this, value => questionnaire.Response = value, questionnaire.Response));
                builder.SetUpdatesAttributeName("value");
                // Placeholder option shown while Response is still empty.
                builder.OpenElement(38, "option");
                builder.AddAttribute(39, "value");
                builder.AddContent(40, "Select an answer");
                builder.CloseElement();
                foreach (string answer in answers)
                {
                    builder.OpenElement(41, "option");
                    builder.AddAttribute(42, "value", answer);
                    builder.AddContent(43, answer);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                //Notes input, only shown when the answer requires notes
                showNotes = (questionnaire.Question.YesRequiresNotes && questionnaire.Response == "Yes") || (questionnaire.Question.NoRequiresNotes && questionnaire.Response == "No");
                // The notes block is always rendered but hidden with display:none when the answer
                // needs no notes. For example, with YesRequiresNotes set and the answer "No", it
                // stays hidden, and text already typed is kept until a save clears it.
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "questionnaireElement");
                builder.AddAttribute(46, "style", "display: " + (showNotes ? "block" : "none"));
                builder.AddMarkupContent(47, "<label>Notes:</label>\r\n\t\t\t\t\t");
                builder.OpenElement(48, "input");
                builder.AddAttribute(49, "type", "text");
                builder.AddAttribute(50, "style", "border: 1px solid black;");
                builder.AddAttribute(51, "value", BindConverter.FormatValue(questionnaire.Notes));
                // onchange commits the notes when the input changes and loses focus, not on every
                // keystroke.
                builder.AddAttribute(52, "onchange", EventCallback.Factory.CreateBinder(this, value => questionnaire.Notes = value, questionnaire.Notes));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                //Photo upload, only shown when the answer requires a photo
                showPhoto = (questionnaire.Question.YesRequiresPhoto && questionnaire.Response == "Yes") || (questionnaire.Question.NoRequiresPhoto && questionnaire.Response == "No");
                // Same show/hide rule as notes, using YesRequiresPhoto and NoRequiresPhoto against
                // the current answer.
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "questionnaireElement");
                builder.AddAttribute(55, "style", "display: " + (showPhoto ? "block" : "none"));
                builder.AddMarkupContent(56, "<label>Photo:</label>\r\n\t\t\t\t\t");
                builder.OpenElement(57, "button");
                builder.AddAttribute(58, "class", "btn");
                // Disabled while any photo is being handled, so only one upload runs at a time.
                builder.AddAttribute(59, "disabled", isLoading);
                builder.AddAttribute(60, "style", "background-color: #2b455c; color: white; border: none;");
                // Passes this card's captured index, so the option later picked in the sheet
                // stores its photo on this card.
                builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => HandleUploadClick(index)));
                builder.AddContent(62, isLoading ? "Loading..." : "Upload Picture");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            //Save and cancel buttons
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "d-flex flex-column justify-content-center");
            builder.OpenElement(65, "button");
            builder.AddAttribute(66, "class", "btn btn-primary w-100");
            builder.AddAttribute(67, "style", "background-color: #2b455c; font-weight: bold; border: none; border-radius: 8px;");
            // Save is disabled while isLoading is true, so it cannot run while a photo for a card
            // is still being stored.
            builder.AddAttribute(68, "disabled", isLoading);
            builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveResponse));
            builder.AddContent(70, isLoading ? "Loading..." : "Save");
            builder.CloseElement();
            builder.AddMarkupContent(71, "\r\n\t\t");
            builder.OpenElement(72, "button");
            builder.AddAttribute(73, "class", "btn w-100");
            builder.AddAttribute(74, "style", "background-color: red; color: white; font-weight: bold; margin-top: 15px; border-radius: 8px;");
            // Cancel only raises OnClose; answers typed so far are left in Questionnaires.
            builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddContent(76, "Cancel");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(77, "\r\n\t");
            // A null sheet renders nothing; otherwise the upload options dropdown appears here.
            builder.AddContent(78, sheet);
            builder.CloseElement();

            builder.AddMarkupContent(79, "\r\n\r\n\r\n\r\n\r\n");
            // The style block is written as raw markup after the root element on every render.
            builder.AddMarkupContent(80, Styles);
        }

        /// <summary>
        /// Questions are wrapped before GetSuites is awaited, so the first render, which Blazor
        /// runs when the task first yields, already shows the cards while suites are still loading.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //Adds all the questions to the questionnaire list with a blank response
            foreach (FacilitatorQuestion question in inQuestions)
            {
                Questionnaires.Add(new Questionnaire
                {
                    Question = question,
                    Response = ""
                });
            }
            // Loads UserID and the suites before any save can use them.
            await GetSuites();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Sets UserID, which every response record carries, then narrows and preselects the
        /// suites.
        /// </summary>
        public async Task GetSuites()
        {
            //Fetches the list of suites that belong to the user, then selects them based
            //on if they are where the questionnaire is taking place

            UserID = await _subUserService.GetUserID();
            Suites = await _subUserService.GetAssignedSuites(UserID);

            // Keeps only suites whose VenuesId equals the first question's VenueId; this needs at
            // least one question, and it treats that question's venue as the venue for the whole
            // form.
            Suites = Suites.Where(s => s.VenuesId == inQuestions[0].VenueId).ToList();
            // The select shows the first suite until another is picked, so that one is chosen.
            SelectedSuite = Suites.FirstOrDefault()?.SuiteID.ToString() ?? "";
        }

        //Closes the question form
        private void Cancel()
        {
            // The callback is started and not awaited; the parent decides what closing means.
            OnClose.InvokeAsync();
        }

        //Saves the questionnaire responses
        private async Task SaveResponse()
        {
            //Clears the deliverable responses
            QuestionResponses.Clear();

            // Checks do not stop at the first failure: every question is checked and still turned
            // into a response record, and this flag alone decides whether anything is saved.
            bool isFormInvalid = false;

            //Validates that the user has selected a suite
            if (!int.TryParse(SelectedSuite, out int venueId))
            {
                // When parsing fails, venueId is 0; records are still built with that value but
                // are not saved, because the form is marked invalid. When parsing succeeds, the
                // suite ID is what goes into each record's VenueID.
                errorMessage = "Please select a suite.";
                isFormInvalid = true;
            }

            //Goes through each questionnaire in the list
            foreach(Questionnaire questionnaire in Questionnaires)
            {
                //Ensures the user has selected an answer for each question
                if (string.IsNullOrEmpty(questionnaire.Response))
                {
                    // An empty Response means the placeholder is still selected.
                    isFormInvalid = true;
                    errorMessage = "Please answer all of the questions.";
                }
                //Validates if notes are required for a specified answer
                if (questionnaire.Response == "Yes" && questionnaire.Question.YesRequiresNotes && string.IsNullOrEmpty(questionnaire.Notes))
                {
                    // Notes are required only for the answer the question flags; whitespace-only
                    // notes pass this check.
                    isFormInvalid = true;
                    errorMessage = "Please add notes for all questions where prompted.";
                }
                if (questionnaire.Response == "No" && questionnaire.Question.NoRequiresNotes && string.IsNullOrEmpty(questionnaire.Notes))
                {
                    isFormInvalid = true;
                    errorMessage = "Please add notes for all questions where prompted.";
                }

                //Validates if a photo is required for a specified answer
                if (questionnaire.Response == "Yes" && questionnaire.Question.YesRequiresPhoto && string.IsNullOrEmpty(questionnaire.Photo))
                {
                    // A photo counts as present when any non-empty string is stored, including the
                    // offline "/" value.
                    isFormInvalid = true;
                    errorMessage = "Please add a photo for all questions where prompted.";
                }
                if (questionnaire.Response == "No" && questionnaire.Question.NoRequiresPhoto && string.IsNullOrEmpty(questionnaire.Photo))
                {
                    isFormInvalid = true;
                    errorMessage = "Please add a photo for all questions where prompted.";
                }

                //Ensures that there isn't notes added if the question wasn't meant to have any
                if ((questionnaire.Response == "No" && !questionnaire.Question.NoRequiresNotes) || (questionnaire.Response == "Yes" && !questionnaire.Question.YesRequiresNotes))
                {
                    // Notes typed under one answer are dropped once the answer changes to one that
                    // needs none. For example, notes typed after "Yes", then the answer switched
                    // to "No" with NoRequiresNotes false, end up "". Unanswered questions and
                    // photos are left as they are.
                    questionnaire.Notes = "";
                }

                //Creates a response record to send
                FacilitatorQuestionnaireResponse CurrentResponse = new FacilitatorQuestionnaireResponse
                {
                    UserID = UserID,
                    VenueID = venueId,
                    QuestionID = questionnaire.Question.Id,
                    Answer = questionnaire.Response,
                    Notes = questionnaire.Notes,
                    PhotoURL = questionnaire.Photo,
                    CreatedOn = DateTime.Now
                };
                //Adds the response to the deliverable list
                QuestionResponses.Add(CurrentResponse);
            }


            //If the form is valid, save the responses
            if (!isFormInvalid)
            {
                // Passes the shared list that the next save clears and rebuilds.
                ResponseService.SaveResponses(QuestionResponses);
                // OnSave is raised right after the hand-off, without waiting on the service call.
                OnSave.InvokeAsync();
            }
            //Otherwise, state that the form is invalid
            else
            {
                // Starts the timed alert; the re-render after this event handler shows it.
                formInvalid();
            }

        }

        //Shows the error alert for a few seconds
        private async void formInvalid()
        {
            // Shown at once on the re-render that follows the Save click's event handler.
            showErrorAlert = true;
            // Waits 3000 ms, then hides the alert through InvokeAsync so the change runs on the
            // component's dispatcher. Each failed save starts its own timer, so an earlier timer
            // can hide an alert from a later save in under 3 s.
            await Task.Delay(3000).ContinueWith(_ => InvokeAsync(() =>
            {
                showErrorAlert = false;
                // Needed because this runs outside an event handler, so Blazor would not re-render
                // on its own.
                StateHasChanged();
            }));
        }

        private void dismissAlert()
        {
            // Blazor re-renders after this click handler, which removes the alert.
            showErrorAlert = false;
        }

        /// <summary>
        /// Toggles the dropdown: a click on any card's button opens it for that card, and the next
        /// click on any button closes it, even from another card.
        /// </summary>
        private void HandleUploadClick(int index)
        {
            if (sheet == null)
            {
                sheet = builder =>
                {
                    builder.OpenComponent<UploadOptionsDropdown>(0);
                    builder.AddAttribute(1, "inSelector", uploadOptions);
                    // The card index goes into the dropdown so its OptionSelected callback can
                    // return it with the chosen option.
                    builder.AddAttribute(1, "inIndex", index);
                    // The callback receives (option, index), for example ("Camera", 2) for the
                    // third card.
                    builder.AddAttribute(2, "OptionSelected",
                    EventCallback.Factory.Create<(string, int)>(this, handleOptionSelected));
                    builder.CloseComponent();
                };
            }
            else
            {
                sheet = null;
            }
        }

        /// <summary>
        /// Runs as a Blazor event callback, so the re-render after it shows "Loading..." and
        /// removes the sheet.
        /// </summary>
        private void handleOptionSelected((string, int) values)
        {
            isLoading = true;
            sheet = null;
            // Started without being awaited; UploadPicture clears isLoading and calls
            // StateHasChanged itself when it finishes.
            UploadPicture(values.Item1, values.Item2);
        }

        //Manages uploading a photo
        private async void UploadPicture(string uploadMethod, int index)
        {

            // Any option other than "Gallery" or "Camera" leaves isLoading set, because neither
            // branch runs.
            if (uploadMethod == "Gallery")
            {
                //Selects a photo
                try
                {
                    // Returns null when no photo is picked; the code then goes straight to
                    // clearing isLoading.
                    var image = await MediaPicker.Default.PickPhotoAsync();

                    if (image != null)
                    {
                        Path = image.FullPath;

                        // Copies the photo into app data under its own file name. A file of the
                        // same name is deleted first, because File.Copy without overwrite throws
                        // when the destination exists.
                        var localFilePath = System.IO.Path.Combine(FileSystem.AppDataDirectory, image.FileName);

                        if (File.Exists(localFilePath))
                        {
                            File.Delete(localFilePath);
                        }


                        File.Copy(image.FullPath, localFilePath);

                        if (image != null)
                        {
                            // Online, the stored value is whatever SavePhoto returns for the local
                            // copy; offline, the card gets "/" so the photo check still passes.
                            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                            {
                                currentImage = await ResponseService.SavePhoto(localFilePath);
                                Questionnaires[index].Photo = currentImage;
                            }
                            else
                            {
                                //Selects the default image for offline mode
                                Questionnaires[index].Photo = "/";
                            }
                        }
                    }
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException or HttpRequestException or TaskCanceledException)
                {
                    // A copy or upload that fails leaves the question without a photo and the
                    // form usable.
                }

                // Reached after success, no pick, or one of the caught exception types, so the
                // button unlocks in each of those cases.
                isLoading = false;
                StateHasChanged();
            }
            else if (uploadMethod == "Camera")
            {
                //Fetches camera permission
                // The user is only asked for permission when it is not already granted. Any result
                // other than Granted leaves the camera unused.
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                // Permission is requested only when the status is not already Granted.
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                bool CameraPermission = status == PermissionStatus.Granted;

                //Dispatches taking a photo to stop a crash from occuring
                Dispatcher.Dispatch(async () =>
                {
                    // Runs inside the dispatched work; a refused permission only unlocks the
                    // buttons.
                    if (CameraPermission == false)
                    {
                        isLoading = false;
                        StateHasChanged();
                        return;
                    }

                    // Take the photo
                    var image = await MediaPicker.Default.CapturePhotoAsync();
                    // A null result means the capture was cancelled; the buttons unlock and no
                    // photo is stored.
                    if (image == null)
                    {
                        isLoading = false;
                        StateHasChanged();
                        return;
                    }
                    try
                    {
                        // Writes into the cache directory; File.Create replaces any file of the
                        // same name.
                        string localFilePath = System.IO.Path.Combine(FileSystem.CacheDirectory, image.FileName);

                        // Save the file
                        using (var sourceStream = await image.OpenReadAsync())
                        using (var destinationStream = File.Create(localFilePath))
                        {
                            // The using blocks close both streams before SavePhoto reads the local
                            // file.
                            await sourceStream.CopyToAsync(destinationStream);
                        }

                        Path = image.FullPath;

                        if (image != null)
                        {
                            // Same online/offline rule as the gallery branch.
                            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                            {
                                currentImage = await ResponseService.SavePhoto(localFilePath);
                                Questionnaires[index].Photo = currentImage;
                            }
                            else
                            {
                                Questionnaires[index].Photo = "/";
                            }

                            await Task.Delay(500);
                        }
                    }
                    catch (Exception e) when (e is IOException or UnauthorizedAccessException or HttpRequestException or TaskCanceledException)
                    {
                        // A copy or upload that fails leaves the question without a photo and the
                        // form usable.
                    }

                    // Unlocks the buttons after a stored photo, an offline placeholder or a caught
                    // failure.
                    isLoading = false;
                    StateHasChanged();
                });
            }
        }

    }

}
