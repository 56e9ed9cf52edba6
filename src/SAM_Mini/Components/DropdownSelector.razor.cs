/*
 * Renders a list of venues as a clickable panel and passes the chosen venue up to the parent.
 * BuildRenderTree writes one container div holding a div per venue (showing its Name, with a click
 * handler bound to that venue), then the parent's ChildContent, then raw style markup that places
 * the panel.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using SAM_Mini;
using SAM_Mini.Data;

namespace SAM_Mini.Components; 
public class DropdownSelector : ComponentBase   {
    [Parameter] public List<ELSAVO_Venues> inSelector { get; set; }=new List<ELSAVO_Venues>();

    [Parameter]
    public EventCallback<ELSAVO_Venues> OnOptionSelected { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "dropdown selector");

        foreach (var venue in inSelector)
        {
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "dropdown-item");
            // The foreach variable is captured fresh on each iteration, so clicking the third item
            // passes the third venue to OnOptionSelected.
            __builder.AddAttribute(4, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OnOptionSelected.InvokeAsync(venue)));
            __builder.AddContent(5, venue.Name);
            __builder.CloseElement();
        }
        // ChildContent sits inside the container after the venue items, so it scrolls along with
        // them.
        __builder.AddContent(8, ChildContent);
        __builder.CloseElement();

        // Both markup strings come after the container closes, as siblings of it; the style rules
        // pin any .selector element to the bottom 40% of the viewport with vertical scrolling.
        __builder.AddMarkupContent(6, "\r\n\r\n\r\n\r\n\r\n");

        // Add the style block
        __builder.AddMarkupContent(7, "<style>\r\n\t.selector {\r\n\t\tposition: fixed;\r\n\t\tbottom: 0px;\r\n\t\theight: 40%;\r\n\t\twidth: 100%;\r\n\t\tz-index: 2;\r\n\t\tmargin: 0px;\r\n\t\tleft: 0%;\r\n\t\tbackground-color: #ddd;\r\n\t\tcolor: black;\r\n\t\toverflow-y: scroll;\r\n\t\tborder-top: 30px solid #ddd;\r\n\t\tborder-radius: 30px 30px 0px 0px;\r\n\t}\r\n\r\n\t.selector div {\r\n\t\tmargin-top: 10px;\r\n\t\tmargin-bottom: 10px;\r\n\t\tpadding: 5px 0px 5px 20px;\r\n\t}\r\n</style>");
    }
}
