/*
 * Shows a bottom sheet through BottomSheetService and checks that it hosts DropdownSelector in a
 * BlazorWebView with the given content. It also checks that SuiteSelect builds its backdrop,
 * detents and header from XAML.
 */
using Android;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SAM_Mini.Components;
using SAM_Mini.Services;
using SAM_Mini.XAMLPages;
using The49.Maui.BottomSheet;
using Xunit;

namespace SAM_Mini.Tests;

public class BottomSheetTests
{
    [Fact]
    public void ShowBottomSheetHostsDropdownSelectorWithTheGivenContent()
    {
        TestPhone.NewApp();
        Phone.Launch(typeof(MauiProgram).Assembly);
        BottomSheet shown = null;
        EventHandler showing = (sheet, _) => shown = (BottomSheet)sheet;
        // Showing is static, so the handler is attached only around this one call and removed
        // right after, which keeps it from catching other sheets.
        BottomSheet.Showing += showing;
        Phone.Main.Run(() =>
        {
            IPlatformApplication.Current!.Services.GetRequiredService<BottomSheetService>().ShowBottomSheet(content => content.AddContent(0, "Pick a venue"));
            return 0;
        });
        BottomSheet.Showing -= showing;

        // The sheet's content is a ContentView wrapping a BlazorWebView, and that view should have
        // exactly one root.
        var root = Assert.Single(((BlazorWebView)((ContentView)shown.Content).Content).RootComponents);
        Assert.Equal("#bottom-sheet-content", root.Selector);
        Assert.Equal(typeof(DropdownSelector), root.ComponentType);
        using var context = new BunitContext();
        // The root's ChildContent parameter is the fragment given to ShowBottomSheet. Rendering
        // the selector with it shows that this fragment reaches the selector's .selector element.
        var selector = context.Render<DropdownSelector>(parameters => parameters.Add(p => p.ChildContent, (RenderFragment)root.Parameters!["ChildContent"]!));
        Assert.Equal("Pick a venue", selector.Find(".selector").TextContent);
    }

    [Fact]
    public void SuiteSelectIsBuiltFromItsXaml()
    {
        TestPhone.NewApp();

        var sheet = new SuiteSelect(new List<string> { "Suite A" });

        Assert.True(sheet.HasBackdrop);
        // The content detent comes first and is the default; the fullscreen detent is second.
        Assert.True(Assert.IsType<ContentDetent>(sheet.Detents[0]).IsDefault);
        Assert.IsType<FullscreenDetent>(sheet.Detents[1]);
        Assert.Equal("Select your suite", ((Label)((VerticalStackLayout)sheet.Content).Children[0]).Text);
    }
}
