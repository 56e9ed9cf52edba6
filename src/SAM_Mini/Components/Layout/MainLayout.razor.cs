/*
 * Renders the frame that a page using this layout sits in: a "page" div holding a main element,
 * which holds an article with padding classes. The routed page's own content is placed inside that
 * article.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;

namespace SAM_Mini.Components.Layout
{
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "b-yhpsg1k7oz");
            builder.OpenElement(3, "main");
            builder.AddAttribute(4, "b-yhpsg1k7oz");
            builder.OpenElement(5, "article");
            builder.AddAttribute(6, "class", "content px-4");
            builder.AddAttribute(7, "b-yhpsg1k7oz");
            // Body is the page content handed to the layout. The fixed sequence numbers 0 to 8 let
            // Blazor match these elements between renders.
            builder.AddContent(8, Body);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
