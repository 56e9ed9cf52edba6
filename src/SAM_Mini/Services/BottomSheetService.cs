using System.Collections.Generic;
using The49.Maui.BottomSheet;
using Microsoft.AspNetCore.Components.WebView.Maui;
using SAM_Mini.Components;
using Microsoft.AspNetCore.Components;

namespace SAM_Mini.Services
{
    public class BottomSheetService
    {

        /// <summary>
        /// Each call builds a new sheet and web view; the given fragment is rendered inside
        /// DropdownSelector as its ChildContent.
        /// </summary>
        public void ShowBottomSheet(RenderFragment content)
        {

            BottomSheetHandler handler = new BottomSheetHandler();

            var _bottomSheet = new BottomSheet()
            {
                CornerRadius = 24
            };
            _bottomSheet.HasBackdrop = true;
            var _contentView = new ContentView();

            var _blazorWebView = new BlazorWebView
            {
                HostPage = "wwwroot/index.html",

            };

            // Add the RootComponent with parameters
            _blazorWebView.RootComponents.Add(new RootComponent
            {
                Selector = "#bottom-sheet-content",
                // DropdownSelector could be a Razor or .razor component
                ComponentType = typeof(DropdownSelector),
                Parameters = new Dictionary<string, object>
        {
            { "ChildContent", content }
        }
            });

            // Add the BlazorWebView to the content view
            _contentView.Content = _blazorWebView;

            // Add the content view to the BottomSheet
            _bottomSheet.Content = _contentView;
            // Not awaited, so this method returns before the sheet is shown.
            _bottomSheet.ShowAsync();



        }



    }
}
