using Microsoft.AspNetCore.Components.WebView.Maui;
using SAM_Mini.Components;

namespace SAM_Mini.Pages;

/// <summary>
/// The app's one page: a BlazorWebView whose Routes component picks the screen.
/// </summary>
public class MainPage : ContentPage
{
	public MainPage()
	{
		var blazorWebView = new BlazorWebView
		{
			HostPage = "wwwroot/index.html",
		};
		blazorWebView.RootComponents.Add(new RootComponent
		{
			Selector = "#app",
			ComponentType = typeof(Routes),
		});
		Content = blazorWebView;
	}
}
