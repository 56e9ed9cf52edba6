// Stand-in for the CommunityToolkit.Maui package, which no registry here serves: the builder
// call, the toast service type and the colour channel helpers that the app calls.
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public interface IToast
    {
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : CommunityToolkit.Maui.Core.IToast
    {
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    /// <summary>Each returns the colour with one channel changed.</summary>
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color color, double red) => new Color((float)red, color.Green, color.Blue, color.Alpha);

        public static Color WithGreen(this Color color, double green) => new Color(color.Red, (float)green, color.Blue, color.Alpha);

        public static Color WithBlue(this Color color, double blue) => new Color(color.Red, color.Green, (float)blue, color.Alpha);
    }
}
