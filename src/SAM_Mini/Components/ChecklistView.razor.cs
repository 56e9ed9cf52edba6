/*
 * Razor component code for a caterer sub-user who picks a venue, then a suite, and then works
 * through that suite's order checklist, marking items received or not received, editing quantities
 * and saving. On start it loads the user's caterer links and fills the venue list. Choosing a
 * venue splits that link's comma-separated suite list. Choosing a suite loads the checklist from
 * the server when online, using any locally stored rows for the same order in its place, or from
 * the local Realm store when offline. Row edits are written through Realm transactions, and Save
 * either posts the missing items and keeps the list open, or posts and stores the full checklist
 * and closes it.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Realms;
using SAM_Mini.Data;
using SAM_Mini.Services;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace SAM_Mini.Components
{
    /// <summary>
    /// The page is served at the /CatererChecklist path and takes no route parameters.
    /// </summary>
    [Route("/CatererChecklist")]
    public class ChecklistView : ComponentBase
    {
        /// <summary>
        /// Supplies the current user id and the caterer sub-user record, both read once in
        /// OnInitializedAsync.
        /// </summary>
        [Inject]
        private SubUserService _subUserService { get; set; }
        /// <summary>
        /// Supplies the caterer links that fill the venue and suite choices.
        /// </summary>
        [Inject]
        private ChecklistService _checklistService { get; set; }

        /// <summary>
        /// Endpoint addresses are computed when the component is created. getChecklistURL is posted
        /// in selectSuite, and sendNotReceivedURL and addChecklistURL are posted in Save.
        /// </summary>
        public string getChecklistURL = ApiAddress.Of("https://checklist-api.example/api/OrderChecklist/GetChecklist");
        public string getLinksURL = ApiAddress.Of("https://checklist-api.example/api/OrderChecklist/GetCatererLinks");
        public string sendNotReceivedURL = ApiAddress.Of("https://checklist-api.example/api/OrderChecklist/SendNotReceived");
        public string addChecklistURL = ApiAddress.Of("https://checklist-api.example/api/OrderChecklist/SaveChecklist");
        
        /// <summary>
        /// Rows currently shown. Depending on how they were loaded, these are live Realm objects or
        /// plain copies detached from the store. Received, NotReceived and Save add them with
        /// update set, so both kinds reach the store.
        /// </summary>
        private List<OrderChecklist> Checklist { get; set; } = new List<OrderChecklist>();

        /// <summary>
        /// Built by splitting the selected link's LinkedSuites on commas, without trimming. For
        /// example, "101, 102" gives "101" and " 102".
        /// </summary>
        private List<string> Suites { get; set; } = new List<string>();

        /// <summary>
        /// One entry per caterer link, in link order, with duplicates kept. It is filled once
        /// during initialisation.
        /// </summary>
        private List<string> Venues { get; set; } =new List<string>();
        /// <summary>
        /// Bound two-way to the suite select. The placeholder option sets it to the empty string.
        /// </summary>
        private string SelectedSuiteName = "";
        /// <summary>
        /// Bound two-way to the venue select. Only selectVenue acts on it, so changing the dropdown
        /// alone loads nothing.
        /// </summary>
        private string SelectedVenueName = "";
        private string UserID = "";
        /// <summary>
        /// Becomes true once selectVenue finds a matching link, and it is never reset to false
        /// afterwards.
        /// </summary>
        private bool showSuites { get; set; } = false;
        /// <summary>
        /// Set after a suite is loaded. It is cleared when a new venue is chosen and after a
        /// successful save.
        /// </summary>
        private bool showChecklist { get; set; }
        private bool IsLoading = false;
        /// <summary>
        /// Caterer links loaded at start. selectVenue looks a link up here by LinkedVenue.
        /// </summary>
        private List<CatererLinks> Links { get; set; } = new List<CatererLinks>();

        private bool showErrorAlert { get; set; } = false;
        /// <summary>
        /// Chooses the red "error" or green "success" style for the alert box.
        /// </summary>
        private bool isAlertError { get; set; } = false;
        private string errorMessage { get; set; } = "";
        /// <summary>
        /// Realm instance taken when the component is constructed. Every local read and write uses
        /// it, except the offline branch of selectSuite, which opens its own instance.
        /// </summary>
        private Realm realm = Realm.GetInstance();

        /// <summary>
        /// Builds the page markup by hand. Sequence numbers must stay fixed for each call site so
        /// the renderer can match frames between renders. Inside a foreach the same numbers repeat
        /// on every pass, which is allowed because they belong to the same call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex flex-column align-items-center mt-5");
            __builder.AddMarkupContent(2, "<br>");
            // The overlay uses a fixed, full-screen position and a high z-index, so it covers the
            // page while a load or save runs.
            if (IsLoading == true)
            {
                __builder.AddMarkupContent(3, "<div class=\"loading-overlay\"><div class=\"loading-spinner\"></div>\r\n\t\t\t<div class=\"loading-text\">Loading...</div></div>");
            }
            if (showErrorAlert == true)
            {
                __builder.OpenElement(4, "div");
                // For example, isAlertError true gives the class "errorAlertContainer error".
                __builder.AddAttribute(5, "class", "errorAlertContainer " + (isAlertError == true ? "error" : "success"));
                __builder.OpenElement(6, "div");
                __builder.AddAttribute(7, "class", "errorAlert");
                __builder.AddAttribute(8, "role", "alert");
                __builder.OpenElement(9, "p");
                __builder.AddContent(10, errorMessage);
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\r\n\t\t\t\t");
                __builder.OpenElement(12, "button");
                __builder.AddAttribute(13, "type", "button");
                __builder.AddAttribute(14, "class", "close");
                // The close button only hides the alert. The three-second timer started by
                // showAlert still runs and hides it again later.
                __builder.AddAttribute(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, dismissAlert));
                __builder.AddMarkupContent(16, "×");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "mt-5 ms-0 d-flex flex-column align-items-center");
            __builder.AddMarkupContent(19, "<h3>Select a Venue</h3>\r\n\t\t");
            __builder.OpenElement(20, "select");
            __builder.AddAttribute(21, "class", "form-select");
            // Two-way binding: the value is written from SelectedVenueName, and the onchange
            // binder stores the chosen value back. SetUpdatesAttributeName lets the renderer keep
            // the DOM value in step.
            __builder.AddAttribute(22, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(SelectedVenueName));
            __builder.AddAttribute(23, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => SelectedVenueName = __value, SelectedVenueName));
            __builder.SetUpdatesAttributeName("value");
            // The placeholder has an empty value. selectVenue ignores that value unless some link
            // has an empty venue name.
            __builder.OpenElement(24, "option");
            __builder.AddAttribute(25, "value");
            __builder.AddContent(26, "Select a Venue");
            __builder.CloseElement();
            foreach (var Venue in Venues)
            {
                __builder.OpenElement(27, "option");
                __builder.AddAttribute(28, "value", Venue);
                __builder.AddContent(29, Venue);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(30, "\r\n\t\t");
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "class", "d-flex align-items-center");
            __builder.AddAttribute(33, "style", "margin-bottom: 20px;");
            __builder.OpenElement(34, "button");
            __builder.AddAttribute(35, "class", "btn btn-primary btn-select");
            __builder.AddAttribute(36, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, selectVenue));
            __builder.AddContent(37, "Select Venue");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The suite section appears only after selectVenue has matched a link.
            if (showSuites == true)
            {
                __builder.OpenElement(38, "div");
                __builder.AddAttribute(39, "class", "mt-5 ms-0 d-flex flex-column align-items-center");
                __builder.AddAttribute(40, "style", "margin-bottom: 60px;");
                __builder.AddMarkupContent(41, "<h3>Select a Suite</h3>\r\n\t\t\t");
                __builder.OpenElement(42, "select");
                __builder.AddAttribute(43, "class", "form-select");
                __builder.AddAttribute(44, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(SelectedSuiteName));
                // Works like the venue binding. The suite choice takes effect only when Select
                // Suite is clicked.
                __builder.AddAttribute(45, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => SelectedSuiteName = __value, SelectedSuiteName));
                __builder.SetUpdatesAttributeName("value");
                __builder.OpenElement(46, "option");
                __builder.AddAttribute(47, "value");
                __builder.AddContent(48, "Select a suite");
                __builder.CloseElement();
                foreach (var Suite in Suites)
                {
                    __builder.OpenElement(49, "option");
                    __builder.AddAttribute(50, "value", Suite);
                    __builder.AddContent(51, Suite);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(52, "\r\n\t\t\t");
                __builder.OpenElement(53, "div");
                __builder.AddAttribute(54, "class", "d-flex align-items-center");
                __builder.AddAttribute(55, "style");
                __builder.OpenElement(56, "button");
                __builder.AddAttribute(57, "class", "btn btn-primary btn-select");
                __builder.AddAttribute(58, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, selectSuite));
                __builder.AddContent(59, "Select Suite");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            
            // Each row's controls depend on its Status. "Not Actioned" shows both buttons, "Not
            // Received" shows only Received, and any other status, such as "Received", shows the
            // quantity input instead.
            if (showChecklist == true)
            {
                foreach (OrderChecklist item in Checklist)
                {
                    __builder.OpenElement(60, "div");
                    __builder.AddAttribute(61, "class", "card checklist-item");
                    __builder.AddAttribute(62, "style", "padding: 16px;");
                    __builder.OpenElement(63, "div");
                    __builder.AddMarkupContent(64, "<label>Item:</label>\r\n\t\t\t\t\t");
                    __builder.OpenElement(65, "p");
                    __builder.AddContent(66, item.ItemName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(67, "\r\n\t\t\t\t");
                    __builder.OpenElement(68, "div");
                    __builder.AddMarkupContent(69, "<label>Status:</label>\r\n\t\t\t\t\t");
                    __builder.OpenElement(70, "p");
                    __builder.AddContent(71, item.Status);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    if (item.Status == "Not Actioned")
                    {
                        __builder.OpenElement(72, "div");
                        __builder.AddAttribute(73, "class", "button-div");
                        __builder.OpenElement(74, "button");
                        __builder.AddAttribute(75, "class", "btn bg-success btn-action");
                        // C# gives each foreach pass its own item variable, so every button's
                        // lambda acts on its own row.
                        __builder.AddAttribute(76, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
                        {
                            Received(item);
                        }));
                        __builder.AddContent(77, "Received");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(78, "\r\n\t\t\t\t\t\t");
                        __builder.OpenElement(79, "button");
                        __builder.AddAttribute(80, "class", "btn bg-danger btn-action ms-2");
                        __builder.AddAttribute(81, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
                        {
                            NotReceived(item);
                        }));
                        __builder.AddContent(82, "Not Received");
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    else if (item.Status == "Not Received")
                    {
                        __builder.OpenElement(83, "div");
                        __builder.AddAttribute(84, "class", "button-div");
                        __builder.OpenElement(85, "button");
                        __builder.AddAttribute(86, "class", "btn bg-success btn-action");
                        __builder.AddAttribute(87, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () =>
                        {
                            Received(item);
                        }));
                        __builder.AddContent(88, "Received");
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(89, "div");
                        __builder.AddMarkupContent(90, "<label>Quantity Remaining:</label>\r\n\t\t\t\t\t\t");
                        __builder.OpenElement(91, "input");
                        // onchange fires when the edited value is committed, not on each
                        // keystroke. The value is then passed to UpdateQuantity.
                        __builder.AddAttribute(92, "value", item.Quantity);
                        __builder.AddAttribute(93, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e =>
                        {
                            UpdateQuantity(item, e);
                        }));
                        __builder.AddAttribute(94, "style", "margin-top: 10px; border: 1px solid black; padding: 5px;");
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                // An empty checklist shows a message in place of the Save button. This happens,
                // for example, when the server returned no body.
                if (Checklist.Count > 0)
                {
                    __builder.OpenElement(95, "div");
                    __builder.OpenElement(96, "button");
                    __builder.AddAttribute(97, "class", "btn btn-primary btn-save");
                    __builder.AddAttribute(98, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Save));
                    __builder.AddContent(99, "Save");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddMarkupContent(100, "<p class=\"no-orders\">There are no orders for this suite</p>");
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(101, "\r\n\r\n");
            // The style block sits in the page body, so its rules apply to the whole document
            // while the component is shown.
            __builder.AddMarkupContent(102, "<style>\r\n\r\n\tselect {\r\n\twidth: 275px !important;\r\n\tmargin-top: 15px;\r\n\tmargin-bottom: 15px;\r\n\theight: 50px;\r\n\t}\r\n\r\n\t.btn-select {\r\n\theight: 50px;\r\n\twidth: 150px;\r\n\tpadding: 5px;\r\n\tbackground-color: #2b455c;\r\n\tborder-radius: 5px;\r\n\tmargin-top: 20px;\r\n\tfont-weight: bold;\r\n\tborder: none;\r\n\t}\r\n\r\n\t.checklist-item {\r\n\tmin-height: 130px;\r\n\theight: auto;\r\n\twidth: 90%;\r\n\tmargin-top: 25px;\r\n\tpadding: 10px;\r\n\tdisplay: flex;\r\n\tflex-direction: column;\r\n\tjustify-content: center;\r\n\t}\r\n\r\n\t.checklist-item label {\r\n\tmargin-bottom: 5px;\r\n\tfont-size: 20px;\r\n\tcolor: black;\r\n\t}\r\n\r\n\t.checklist-item p {\r\n\tfont-size: 18px;\r\n\tcolor: black;\r\n\t}\r\n\r\n\t.btn-action {\r\n\tcolor: white;\r\n\t}\r\n\r\n\t.button-div {\r\n\twidth: 100%;\r\n\talign-items: center;\r\n\t}\r\n\r\n\t.btn-save {\r\n\twidth: 165px;\r\n\theight: 65px;\r\n\tmargin-top: 60px;\r\n\tmargin-bottom: 50px;\r\n\tfont-weight: bold;\r\n\tbackground-color: #2b455c;\r\n\tborder: none;\r\n\tfont-size: 19px;\r\n\t}\r\n\r\n\t.no-orders {\r\n\tfont-size: 22px;\r\n\tcolor: white;\r\n\tfont-weight: bold;\r\n\t}\r\n\r\n\t.loading-overlay {\r\n\tposition: fixed;\r\n\ttop: 0;\r\n\tleft: 0;\r\n\twidth: 100%;\r\n\theight: 100%;\r\n\tbackground-color: rgba(43,69,92,0.8);\r\n\tdisplay: flex;\r\n\tjustify-content: center;\r\n\talign-items: center;\r\n\tz-index: 1000;\r\n\tflex-direction: column;\r\n\t}\r\n\r\n\t.errorAlertContainer {\r\n\tposition: fixed;\r\n\ttop: 60px;\r\n\tleft: 50%;\r\n\ttransform: translateX(-50%);\r\n\tz-index: 1000;\r\n\theight: 100px;\r\n\twidth: 80%;\r\n\tcolor: white;\r\n\tborder-radius: 10px;\r\n\tpadding-top: 20px !important;\r\n\tpadding-left: 15px;\r\n\tpadding-right: 10px;\r\n\t}\r\n\r\n\t.error {\r\n\tbackground-color: red;\r\n\t}\r\n\r\n\t.success {\r\n\tbackground-color: green;\r\n\t}\r\n\r\n\t.errorAlert {\r\n\tdisplay: flex;\r\n\talign-items: center;\r\n\tjustify-content: space-between;\r\n\theight: 75px;\r\n\t}\r\n\r\n\t.loading-spinner {\r\n\tborder: 5px solid #f3f3f3;\r\n\tborder-top: 5px solid #3498db;\r\n\tborder-radius: 50%;\r\n\twidth: 50px;\r\n\theight: 50px;\r\n\tanimation: spin 1s linear infinite;\r\n\tmargin-bottom: 15px;\r\n\t}\r\n\r\n\t.loading-text {\r\n\tfont-family: Arial, sans-serif;\r\n\tfont-size: 1.2rem;\r\n\tcolor: #eee;\r\n\tfont-weight: bold;\r\n\t}\r\n\r\n\t@keyframes spin {\r\n\t0%\r\n\r\n\t{\r\n\ttransform: rotate(0deg);\r\n\t}\r\n\r\n\t100% {\r\n\ttransform: rotate(360deg);\r\n\t}\r\n\r\n\t}\r\n\r\n</style>");

        }
        /// <summary>
        /// The calls run in dependency order: the user id is needed to find the sub-user, and the
        /// sub-user's CatererID is needed to load the links. The final StateHasChanged clears the
        /// overlay and shows the venues.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            IsLoading = true;
            // Waits synchronously for the user id before anything else runs.
            UserID = _subUserService.GetUserID().Result;
            
            CatererSubUser User = await _subUserService.GetCatererSubUserByUserID(UserID);

            Links = await _checklistService.GetCatererLinks(User.CatererID);

            // Venues is appended to and not cleared first. That matches this method running once
            // for each component instance.
            foreach (CatererLinks Link in Links)
            {
                Venues.Add(Link.LinkedVenue);
            }
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Finds the first link whose venue equals the selection exactly, using case-sensitive
        /// string equality. With no match, for example the empty placeholder, it returns and leaves
        /// the current suites on screen. Otherwise it replaces the suite list, hides any open
        /// checklist and clears the suite choice, so a suite from the previous venue is not used.
        /// </summary>
        private async void selectVenue()
        {
            CatererLinks Link = Links.Where(x => x.LinkedVenue == SelectedVenueName).FirstOrDefault();
            if (Link == null)
            {
                return;
            }
            // For example, LinkedSuites "A1,A2" gives the options "A1" and "A2".
            Suites = Link.LinkedSuites.Split(",").ToList();
            showSuites = true;
            showChecklist = false;
            SelectedSuiteName = "";
            StateHasChanged();
            
        }

        /// <summary>
        /// Loads the checklist for SelectedSuiteName. Online, it posts the suite name, and if local
        /// rows already exist for the returned order id it shows those instead, keeping earlier
        /// statuses and quantities. Otherwise it numbers the server rows and stores them. Offline,
        /// it matches the suite name against locally assigned suites and shows the stored rows for
        /// that suite id.
        /// </summary>
        private async void selectSuite()
        {
            
            IsLoading = true;
            
            // Only full internet access counts as online. Constrained or local-only access takes
            // the offline branch.
            if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            {
                using (HttpClient _httpClient = new HttpClient())
                {
                    // The body wraps the suite name in a single Value property. PostAsJsonAsync
                    // uses web serializer defaults, so it goes out as "value".
                    StringRequest req = new StringRequest();
                    req.Value = SelectedSuiteName;

                    var response = await _httpClient.PostAsJsonAsync(getChecklistURL, req);
                    var checklist = await response.Content.ReadFromJsonAsync<List<OrderChecklist>>();
                    // Rows without an item name are dropped before the order id is read, so the
                    // first named row decides which order this is. A null body stays null.
                    checklist = checklist?.Where(c => c.ItemName != null).ToList();
                    // With no named rows, the order id falls back to 0, and any stored rows with
                    // OrderID 0 would then be shown.
                    int orderID = checklist?.FirstOrDefault()?.OrderID ?? 0;

                    var realmorders = realm.All<OrderChecklist>().ToList();
                    realmorders = realmorders.Where(c => c.OrderID == orderID).ToList();
                    if (realmorders.Count > 0)
                    {
                        // Serialising and then deserialising produces plain objects that the Realm
                        // does not manage. Later edits to them are kept only when Received,
                        // NotReceived or Save adds them back with update set.
                        Checklist = JsonSerializer.Deserialize<List<OrderChecklist>>(JsonSerializer.Serialize(realmorders));
                    }
                    else
                    {
                        if (checklist != null)
                        {
                            // New rows take consecutive ids after the highest stored Id. For
                            // example, with a highest Id of 41, three rows get 42, 43 and 44. Ids
                            // are assigned before the rows are added, and the whole list is added
                            // in one transaction.
                            int id = GetNextChecklistId();
                            foreach (var order in checklist)
                            {
                                realm.Write(() => {
                                    order.Id = id;
                                });
                                id++;

                            }
                            realm.Write(() =>
                            {
                                realm.Add(checklist);
                            });
                        }
                        else
                        {
                            // A null body becomes an empty list, so the page shows the "no orders"
                            // message.
                            checklist = new List<OrderChecklist>();
                        }
                        
                        // After realm.Add, these objects are managed by the Realm, so the shown
                        // rows are the stored ones.
                        Checklist = checklist;
                    }
                }
            }
            else
            {
                var Realm = Realms.Realm.GetInstance();
                var CatererOrders = Realm.All<OrderChecklist>().ToList();
                // Deleted suite assignments are left out, so a suite name only matches an active
                // assignment.
                var ConnectedSuites = Realm.All<SubUserAssignedSuite>().Where(s => s.isDeleted == false).ToList();
                SubUserAssignedSuite ConnectedSuite = ConnectedSuites.Where(s => s.Name == SelectedSuiteName).FirstOrDefault();
                // ConnectedSuite is null when no assigned suite has the selected name, for example
                // the empty "Select a suite" value. Then no order matches.
                CatererOrders = CatererOrders.Where(c => c.SuiteID == ConnectedSuite?.SuiteID.ToString()).ToList();
                // The shown rows are the live stored objects, so later edits write straight into
                // the store.
                Checklist = CatererOrders;
            }

            // Both branches end here, so the checklist section is shown even when it is empty.
            showChecklist = true;
            IsLoading = false;
            StateHasChanged();
        }


        /// <summary>
        /// Request body for the checklist lookup, holding the selected suite name.
        /// </summary>
        internal class StringRequest
        {
            public string Value { get; set; } = "";
        }

        public class IntRequest
        {
            public int Value { get; set; }
        }


        /// <summary>
        /// Called on each committed edit of a row's quantity. For live rows the new value is stored
        /// at once. For detached copies it changes only the in-memory object until Save adds it
        /// with update set.
        /// </summary>
        private void UpdateQuantity(OrderChecklist item, ChangeEventArgs e)
        {
            realm.Write(() =>
            {
                // Empty or non-numeric input leaves the stored quantity as it was. The browser
                // sends decimals with a point, whatever the phone's language.
                if (float.TryParse(e.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out float quantity))
                    item.Quantity = quantity;
            });
        }

        /// <summary>
        /// Marks the row received and stamps the device's local time. Adding with update set
        /// inserts a detached row or replaces the stored object with the same key, while a live row
        /// is simply updated. Re-rendering then swaps the row's buttons for the quantity input.
        /// </summary>
        private async void Received(OrderChecklist item)
        {
            realm.Write(() =>
            {
                item.Status = "Received";
                item.DateReceived = DateTime.Now;
                realm.Add(item, true);
            });

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Same pattern as Received, but it records "Not Received" and its own timestamp and leaves
        /// DateReceived as it was. The row then shows only the Received button.
        /// </summary>
        private async void NotReceived(OrderChecklist item)
        {
            realm.Write(() =>
            {
                item.Status = "Not Received";
                item.DateNotReceived = DateTime.Now;
                realm.Add(item, true);

            });

            await InvokeAsync(StateHasChanged);
        }




        /// <summary>
        /// Callers set errorMessage and isAlertError first and call StateHasChanged afterwards,
        /// which draws the alert. After three seconds the continuation goes back through
        /// InvokeAsync, so the flag change and re-render run on the component's dispatcher and not
        /// on the timer's thread.
        /// </summary>
        private async void showAlert()
        {
            showErrorAlert = true;


            await Task.Delay(3000).ContinueWith(_ =>
            {
                InvokeAsync(() =>
                {
                    showErrorAlert = false;
                    StateHasChanged();
                });
            });
        }


        /// <summary>
        /// It runs through an EventCallback bound to this component, so the component re-renders
        /// after the handler without an explicit call.
        /// </summary>
        private void dismissAlert()
        {
            showErrorAlert = false;
        }


        /// <summary>
        /// Rows still "Not Received" or "Not Actioned" block the save. For example, if five rows
        /// include one of each, those two are posted when online, an error alert appears and the
        /// list stays open. When no rows block, every row is posted when online, all rows are
        /// stored locally, a success alert is shown and the list closes.
        /// </summary>
        private async void Save()
        {

            IsLoading = true;
            var NotReceivedItems = Checklist.Where(x => x.Status == "Not Received" || x.Status == "Not Actioned" ).ToList();
            if (NotReceivedItems.Count > 0)
            {
                // Each row is copied field by field into OrderChecklistCopy, and those copies are
                // what gets serialised into the request body.
                List<OrderChecklistCopy> copies = new List<OrderChecklistCopy>();
                foreach (OrderChecklist Item in NotReceivedItems)
                {
                    copies.Add(new OrderChecklistCopy()
                    {
                        Id = Item.Id,
                        SuiteID = Item.SuiteID,
                        EventID = Item.EventID,
                        OrderID = Item.OrderID,
                        ItemName = Item.ItemName,
                        Status = Item.Status,
                        Quantity = Item.Quantity,
                        DateReceived = Item.DateReceived,
                        DateNotReceived = Item.DateNotReceived
                    });
                }



                // Only the missing items are posted, and only with internet access. Nothing is
                // written locally on this path, and the checklist stays open so the user can
                // continue.
                bool notified = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
                if (notified)
                {
                    using (HttpClient _httpClient = new HttpClient())
                    {
                        await _httpClient.PostAsJsonAsync(sendNotReceivedURL, copies);
                    }
                }
                isAlertError = true;
                // Online, the message adds the note that the caterer was notified. Offline, only
                // the first sentence is shown.
                errorMessage = "Please ensure all items are received before saving." + (notified ? " The caterer has been notified of the missing items." : "");
                showAlert();
                IsLoading= false;
                StateHasChanged();
            }
            else
            {
                List<OrderChecklistCopy> copies = new List<OrderChecklistCopy>();
                foreach (OrderChecklist Item in Checklist)
                {
                    copies.Add(new OrderChecklistCopy()
                    {
                        Id = Item.Id,
                        SuiteID = Item.SuiteID,
                        EventID = Item.EventID,
                        OrderID = Item.OrderID,
                        ItemName = Item.ItemName,
                        Status = Item.Status,
                        Quantity = Item.Quantity,
                        DateReceived = Item.DateReceived,
                        DateNotReceived = Item.DateNotReceived
                    });
                }

                // Offline, the server post is skipped, but the local store below is still updated.
                if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
                {
                    using (HttpClient _httpClient = new HttpClient())
                    {
                        await _httpClient.PostAsJsonAsync(addChecklistURL, copies);
                    }
                }

                // One transaction stores every row with update set. Detached copies replace their
                // stored versions, and live rows are already current.
                realm.Write(() =>
                {
                    realm.Add<OrderChecklist>(Checklist,true);
                });
                isAlertError = false;
                errorMessage = "Checklist has been saved successfully.";
                showAlert();
                // The venue and suite choices stay set, so pressing Select Suite again reloads the
                // saved rows.
                showChecklist = false;
                IsLoading = false;
                StateHasChanged();
            }
        }


        /// <summary>
        /// Returns one more than the highest stored Id, or 1 when the store has no checklist rows.
        /// For example, stored ids 3, 7 and 5 give 8.
        /// </summary>
        internal int GetNextChecklistId()
        {
            var lastOrder = realm.All<OrderChecklist>()
                .OrderByDescending(o => o.Id)
                .FirstOrDefault();

            if (lastOrder != null)
            {
                return lastOrder.Id + 1;
            }

            return 1;
        }



        /// <summary>
        /// Plain request shape for the Save posts, with the same fields as a checklist row. Save
        /// fills every property, so the defaults apply only when an instance is built elsewhere.
        /// </summary>
        public class OrderChecklistCopy
        {
            public int Id { get; set; }
            public string SuiteID { get; set; } = "";
            public int EventID { get; set; }
            public int OrderID { get; set; }
            public string ItemName { get; set; } = "";
            public string Status { get; set; } = "";
            public float Quantity { get; set; }
            public DateTimeOffset DateReceived { get; set; } = new DateTimeOffset();
            public DateTimeOffset DateNotReceived { get; set; } = new DateTimeOffset();
        }

    }
}
