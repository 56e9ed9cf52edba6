/*
 * Logs in with the right password and with a wrong one, expecting an access token only for the
 * first.
 */
using Microsoft.Extensions.DependencyInjection;
using SAM_Mini.Data;
using SAM_Mini.Services;
using Xunit;

namespace SAM_Mini.Tests;

public class AuthenticationTests
{
    [Fact]
    public async Task LoginGivesATokenForTheRightPasswordAndAnEmptyOneForAWrongOne()
    {
        var auth = TestPhone.NewApp().GetRequiredService<AuthenticationService>();

        var token = await auth.Login(new LoginDetails { Email = "facilitator@example.com", Password = "Passw0rd!" });
        var failed = await auth.Login(new LoginDetails { Email = "facilitator@example.com", Password = "Wrong0!" });

        Assert.False(string.IsNullOrEmpty(token.AccessToken));
        // A rejected login returns normally: Login gives a Token whose AccessToken is null.
        Assert.Null(failed.AccessToken);
    }
}
