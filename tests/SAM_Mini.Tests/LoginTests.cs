/*
 * Tests drive the Login component through bUnit by filling the email and password fields and
 * clicking the button. They then check where the page navigated, what was written to the local
 * Realm store, and which error text is shown. Each test renders into its own context from
 * TestPhone.NewContext through the shared LogIn helper. The format test calls the static
 * validators on AuthenticationService directly, without rendering anything.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Realms;
using SAM_Mini.Components.Pages;
using SAM_Mini.Data;
using SAM_Mini.Services;
using Xunit;

namespace SAM_Mini.Tests;

public class LoginTests
{
    /// <summary>
    /// Both inputs are changed before the click, so the bound values are already set when the click
    /// handler runs. The rendered component is returned so callers can wait on its later state.
    /// </summary>
    internal static IRenderedComponent<Login> LogIn(BunitContext context, string email, string password)
    {
        var login = context.Render<Login>();
        login.Find("input[type=email]").Change(email);
        login.Find("input[type=password]").Change(password);
        // bUnit's Find returns the first match, so this clicks the first button in the markup.
        login.Find("button").Click();
        return login;
    }

    [Fact]
    public void AFacilitatorIsStoredAndSentToTheDashboard()
    {
        using var context = TestPhone.NewContext();

        var login = LogIn(context, "facilitator@example.com", "Passw0rd!");

        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // WaitForAssertion retries until the check passes or times out, because navigation happens
        // after the login work finishes.
        login.WaitForAssertion(() => Assert.EndsWith("/Dashboard", navigation.Uri));
        var realm = Realm.GetInstance();
        // Assert.Single checks that exactly one row exists and returns it, so its Id can be
        // compared.
        Assert.Equal(1, Assert.Single(realm.All<Token>()).Id);
        Assert.Equal("fac-001", Assert.Single(realm.All<LocalUserID>()).UserID);
        Assert.Equal(3, realm.All<SubUserAssignedSuite>().Count());
    }

    /// <summary>
    /// The three cases are a malformed email, a wrong password and an account without access. Each
    /// must produce its own message.
    /// </summary>
    [Theory]
    [InlineData("facilitator@example", "Passw0rd!", "Please enter a valid email address and password.")]
    [InlineData("facilitator@example.com", "Wrong0rd!", "Incorrect email or password.")]
    [InlineData("noaccess@example.com", "Passw0rd!", "You do not have access to SAM Mini.")]
    public void AFailedLoginSaysWhyAndStaysOnThePage(string email, string password, string message)
    {
        using var context = TestPhone.NewContext();

        var login = LogIn(context, email, password);

        login.WaitForAssertion(() => Assert.Equal(message, login.Find(".error").TextContent));
        // A URI still ending in "/" shows the page did not navigate away.
        Assert.EndsWith("/", context.Services.GetRequiredService<NavigationManager>().Uri);
        Assert.Empty(Realm.GetInstance().All<LocalUserID>());
    }

    /// <summary>
    /// The accepted rows use a multi-part and an unusual domain. Each rejected row differs from a
    /// valid pair in one way: no @, no digit, no symbol, too short, or a space.
    /// </summary>
    [Theory]
    [InlineData("name@venue.co.za", "Passw0rd!", true)]
    [InlineData("name@venue.example", "Passw0rd!", true)]
    [InlineData("name.venue.com", "Passw0rd!", false)]
    [InlineData("name@venue.com", "Password!", false)]
    [InlineData("name@venue.com", "Passw0rd", false)]
    [InlineData("name@venue.com", "Pa0!", false)]
    [InlineData("name@venue.com", "Pass w0rd!", false)]
    public void EmailAndPasswordFormatsFollowTheirRules(string email, string password, bool valid)
    {
        // The two checks are joined with &&, so a false row only shows that at least one validator
        // rejects it.
        Assert.Equal(valid, AuthenticationService.IsEmailValid(email) && AuthenticationService.IsPasswordValid(password));
    }
}
