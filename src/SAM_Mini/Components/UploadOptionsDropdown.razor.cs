/*
 * Renders a fixed, scrollable bottom sheet with one clickable item per string in inSelector. A
 * click raises OptionSelected with that string and inIndex. inIndex is the same for every item, so
 * it identifies which dropdown fired, not the item's position within it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SAM_Mini.Components
{
    public class UploadOptionsDropdown : ComponentBase
    {
        [Parameter]
        public List<string> inSelector { get; set; } = new List<string>();

        [Parameter]
        public int inIndex { get; set; }

        [Parameter]
        public EventCallback<(string Option, int Index)> OptionSelected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dropdown selector");

            foreach (string option in inSelector)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "dropdown-item");
                // Each loop iteration captures its own option, so every item reports its own
                // string.
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOption(option)));
                builder.AddContent(5, option);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n\r\n\r\n\r\n\r\n");
            builder.AddMarkupContent(7, "<style>\r\n\t.selector {\r\n\t\tposition: fixed;\r\n\t\tbottom: 0px;\r\n\t\theight: 40%;\r\n\t\twidth: 100%;\r\n\t\tz-index: 2;\r\n\t\tmargin: 0px;\r\n\t\tleft: 0%;\r\n\t\tbackground-color: #ddd;\r\n\t\tcolor: black;\r\n\t\toverflow-y: scroll;\r\n\t\tborder-top: 30px solid #ddd;\r\n\t\tborder-radius: 30px 30px 0px 0px;\r\n\t}\r\n\r\n\t.selector div {\r\n\t\tmargin-top: 10px;\r\n\t\tmargin-bottom: 10px;\r\n\t\tpadding: 5px 0px 5px 20px;\r\n\t}\r\n</style>");
        }

        public void SelectOption(string option)
        {
            // Passes inIndex through unchanged, paired with the clicked text.
            OptionSelected.InvokeAsync((option, inIndex));
        }
    }
}
