// Stand-in for the The49.Maui.BottomSheet package, which no registry here serves: the sheet with
// the members the app and its XAML use. ShowAsync shows a BlazorWebView that the sheet holds in a
// browser, as the phone stand-in shows a page's.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace The49.Maui.BottomSheet;

public class BottomSheet : ContentView
{
    public double CornerRadius { get; set; }

    public bool HasBackdrop { get; set; }

    public IList<Detent> Detents { get; } = new List<Detent>();

    /// <summary>Raised as a sheet is shown, so a test can see which.</summary>
    public static event EventHandler? Showing;

    public async Task ShowAsync()
    {
        Showing?.Invoke(this, EventArgs.Empty);
        foreach (var webView in this.GetVisualTreeDescendants().OfType<BlazorWebView>())
            await webView.Show("http://127.0.0.1:0/");
    }
}

public abstract class Detent
{
}

public class ContentDetent : Detent
{
    public bool IsDefault { get; set; }
}

public class FullscreenDetent : Detent
{
}

public class BottomSheetHandler
{
}

public static class BottomSheetExtensions
{
    public static MauiAppBuilder UseBottomSheet(this MauiAppBuilder builder) => builder;
}
