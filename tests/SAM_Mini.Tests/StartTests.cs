/*
 * Launches the app via Phone.Launch on the MauiProgram assembly. The test checks that the first
 * window holds MainPage, that the Android soft-input mode is Resize, that the served page loads
 * the Blazor WebView script, and that Routes renders a password field.
 */
using Android;
using Bunit;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using SAM_Mini.Components;
using SAM_Mini.Pages;
using Xunit;
using Application = Microsoft.Maui.Controls.Application;

namespace SAM_Mini.Tests;

public class StartTests
{
    [Fact]
    public async Task ThePhoneStartsTheAppOnItsLoginScreen()
    {
        TestPhone.NewApp();

        var screen = await Phone.Launch(typeof(MauiProgram).Assembly).Screen!;

        Assert.IsType<MainPage>(Application.Current!.Windows[0].Page);
        Assert.Equal(WindowSoftInputModeAdjust.Resize, Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().GetWindowSoftInputModeAdjust());
        Assert.Contains("_framework/blazor.webview.js", await new HttpClient().GetStringAsync(screen));
        using var context = new BunitContext();
        // The bUnit context falls back to the launched app's services, so Routes can resolve the
        // app's registrations.
        context.Services.AddFallbackServiceProvider(IPlatformApplication.Current!.Services);
        Assert.NotEmpty(context.Render<Routes>().FindAll("input[type=password]"));
    }
}
