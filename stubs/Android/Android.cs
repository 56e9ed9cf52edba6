// Stand-in for the Android platform (Mono.Android and MAUI's Android hosting), which can't run
// here: the types that MainActivity.cs, MainApplication.cs and Resource.cs use. The application
// builds the app as Android's MauiApplication does; the activity opens the app's window and shows
// its page's BlazorWebView in a browser.
using Android.OS;
using Android.Runtime;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>The resource designer's constants; the app looks up no resource by id.</summary>
    public class ResourceConstant
    {
    }
}

namespace Microsoft.Maui
{
    public abstract class MauiApplication : IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        {
        }

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            Services = CreateMauiApp().Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            var handler = new PhoneApplicationHandler();
            handler.SetMauiContext(new MauiContext(Services));
            Application.Handler = handler;
        }
    }

    /// <summary>The application's handler; its context gives the app's services, animations among them.</summary>
    internal sealed class PhoneApplicationHandler : Microsoft.Maui.Handlers.ApplicationHandler
    {
        protected override object CreatePlatformElement() => new object();
    }

    public class MauiAppCompatActivity
    {
        /// <summary>Opens the app's window and shows the BlazorWebView of its page.</summary>
        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
            var services = IPlatformApplication.Current!.Services;
            var window = (Window)IPlatformApplication.Current.Application.CreateWindow(new ActivationState(new MauiContext(services)));
            foreach (var webView in window.Page!.GetVisualTreeDescendants().OfType<BlazorWebView>())
                Screen = webView.Show(Environment.GetEnvironmentVariable("SAM_MINI_SCREEN") ?? "http://127.0.0.1:5080/");
        }

        /// <summary>Where the browser finds the screen, once it is up.</summary>
        public Task<string>? Screen { get; private set; }

        internal void Create() => OnCreate(null);
    }
}
