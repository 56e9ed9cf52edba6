/*
 * Sets up the app's root router: page components are found in the assembly that holds MauiProgram,
 * and each matched route is rendered through RouteView with MainLayout as the default layout.
 * FocusOnNavigate then moves focus to the first h1 after navigation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace SAM_Mini.Components;

public class Routes : ComponentBase
{
    //Routes pages of the app to the main layout and focuses the first heading after navigating
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, "AppAssembly", typeof(MauiProgram).Assembly);
        // Found is a RenderFragment<RouteData>: the outer lambda takes the matched route data and
        // returns the fragment that builds RouteView and FocusOnNavigate for it.
        builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => found =>
        {
            found.OpenComponent<RouteView>(3);
            found.AddComponentParameter(4, "RouteData", routeData);
            found.AddComponentParameter(5, "DefaultLayout", typeof(SAM_Mini.Components.Layout.MainLayout));
            found.CloseComponent();
            found.AddMarkupContent(6, "\r\n        ");
            found.OpenComponent<FocusOnNavigate>(7);
            found.AddComponentParameter(8, "RouteData", routeData);
            // The CSS selector "h1" makes focus land on the page's first level-one heading.
            found.AddComponentParameter(9, "Selector", "h1");
            found.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
