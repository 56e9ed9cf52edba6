/*
 * Renders the login form by hand and runs the login flow when its button is clicked. The two
 * inputs write into loginDetails through onchange binders, and LoginUser reads the values from
 * there. errorMessage and isLoading are the state both sides share, so each render shows the last
 * step LoginUser reached. LoginUser runs its steps in a fixed order: it stores the token, then
 * asks for the role and access, then saves the user ID, then fetches the assigned suites. It
 * leaves the page only on success, by navigating; every failure ends with a message on this page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Realms;
using SAM_Mini.Data;
using SAM_Mini.Services;

namespace SAM_Mini.Components.Pages
{
    /// <summary>
    /// First screen: checks the email and password formats, logs in, stores the token, checks the
    /// user's role and SAM Mini access, then opens the facilitator's Dashboard or the caterer's
    /// checklist.
    /// </summary>
    [Route("/")]
    public class Login : ComponentBase
    {
        [Inject]
        private AuthenticationService _authenticationService { get; set; }
        [Inject]
        private SubUserService _subUserService { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Bound two ways to the inputs: their change events write Email and Password here, and
        /// LoginUser reads them from here.
        /// </summary>
        private LoginDetails loginDetails = new LoginDetails();
        /// <summary>
        /// An empty value hides the error paragraph; a failed attempt replaces it with its own
        /// message.
        /// </summary>
        private string errorMessage = "";
        private bool isLoading = false;

        /// <summary>
        /// Each element keeps a fixed sequence number so the diff can match elements between
        /// renders. The error paragraph keeps 12 to 14 whether or not it is shown, and the button
        /// stays at 15 either way.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container d-flex flex-column align-items-center login");
            builder.AddMarkupContent(2, "<h1>SAM Mini</h1>\r\n\t<label>Email</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "email");
            builder.AddAttribute(5, "value", BindConverter.FormatValue(loginDetails.Email));
            builder.AddAttribute(6, "onchange", EventCallback.Factory.CreateBinder(this, value => loginDetails.Email = value, loginDetails.Email));
            // Marks value as updated by the preceding onchange handler, so the renderer records
            // the user's edit as the attribute's current value and the next render does not
            // overwrite it.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(7, "<label>Password</label>");
            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "password");
            builder.AddAttribute(10, "value", BindConverter.FormatValue(loginDetails.Password));
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, value => loginDetails.Password = value, loginDetails.Password));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            if (errorMessage != "")
            {
                builder.OpenElement(12, "p");
                builder.AddAttribute(13, "class", "error");
                builder.AddContent(14, errorMessage);
                builder.CloseElement();
            }
            builder.OpenElement(15, "button");
            // Stays disabled while a login runs, so a second click can't start another LoginUser
            // alongside it.
            builder.AddAttribute(16, "disabled", isLoading);
            // Created with this component as receiver, so Blazor renders again once LoginUser
            // first awaits (showing Loading...) and again when it finishes (showing any error).
            builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoginUser));
            builder.AddContent(18, isLoading ? "Loading..." : "Login");
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task LoginUser()
        {
            // The format checks run before any request. On failure the method returns before
            // isLoading is set, so this case never shows Loading...
            if (!AuthenticationService.IsEmailValid(loginDetails.Email) || !AuthenticationService.IsPasswordValid(loginDetails.Password))
            {
                errorMessage = "Please enter a valid email address and password.";
                return;
            }

            isLoading = true;
            try
            {
                // A failed login gives a token without an access token.
                Token token = await _authenticationService.Login(loginDetails);
                if (string.IsNullOrEmpty(token.AccessToken))
                {
                    errorMessage = "Incorrect email or password.";
                    return;
                }

                // The token comes without an Id, so it is set before storing.
                Realm realm = Realm.GetInstance();
                // Every login writes Id 1 with update: true, so a later login replaces the stored
                // token instead of adding a row.
                realm.Write(() =>
                {
                    token.Id = 1;
                    realm.Add(token, update: true);
                });

                string role = await _subUserService.GetUserRole(loginDetails.Email);
                string userID = "";
                bool hasAccess = false;
                // Roles are compared exactly. Any other string, including an empty one, matches
                // neither branch, leaves hasAccess false and ends at the access message.
                if (role == "Facilitator")
                {
                    FacilitatorSubuser facilitator = await _subUserService.CheckFacilitatorAccess(loginDetails.Email);
                    // The == true turns a null sub-user into false, so no match means no access.
                    // userID is then null, but the method returns before using it.
                    hasAccess = facilitator?.HasSAMMiniAccess == true;
                    userID = facilitator?.UserID;
                }
                else if (role == "Caterer")
                {
                    CatererSubUser caterer = await _subUserService.CheckCatererAccess(loginDetails.Email);
                    hasAccess = caterer?.HasSAMMiniAccess == true;
                    userID = caterer?.UserID;
                }

                if (!hasAccess)
                {
                    errorMessage = "You do not have access to SAM Mini.";
                    return;
                }

                // Saved before the suites are fetched and before navigating, so both happen with
                // the user ID already stored.
                _subUserService.SaveUserID(userID);
                // Stored for the offline paths, which look suites up among the stored ones.
                await _subUserService.GetAssignedSuites(userID);
                // Only Facilitator and Caterer get here, because any other role fails the access
                // check.
                NavigationManager.NavigateTo(role == "Facilitator" ? "/Dashboard" : "/CatererChecklist");
            }
            finally
            {
                // Runs on every exit, including the early returns for a rejected login or missing
                // access, so the button is enabled again after each attempt.
                isLoading = false;
            }
        }
    }
}
