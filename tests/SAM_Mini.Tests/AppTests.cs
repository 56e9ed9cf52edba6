/*
 * Builds the app as the platform would, opens its window and checks that MainPage holds a
 * BlazorWebView loading wwwroot/index.html with Routes as its only root.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SAM_Mini.Components;
using SAM_Mini.Pages;
using Xunit;

namespace SAM_Mini.Tests;

public class AppTests
{
    [Fact]
    public void TheBuiltAppOpensMainPageWithItsWebViewOnRoutes()
    {
        var app = (IApplication)MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>();
        // App.CreateWindow ignores the activation state, so null is enough.
        var window = (Window)app.CreateWindow(null);
        var webView = (BlazorWebView)((MainPage)window.Page).Content;
        Assert.Equal("wwwroot/index.html", webView.HostPage);
        Assert.Equal(typeof(Routes), Assert.Single(webView.RootComponents).ComponentType);
    }
}
