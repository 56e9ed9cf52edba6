using Android;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using SAM_Mini.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SAM_Mini.Tests;

/// <summary>
/// Each test gets a fresh phone (its own folders, so its own Realm file) and the app built as
/// MauiProgram builds it, against the server stand-in started once on a free loopback port.
/// </summary>
public static class TestPhone
{
    private static readonly Lazy<Store> StartedServer = new(() =>
    {
        var server = ServerStandIn.Create(["--urls", "http://127.0.0.1:0"]);
        server.StartAsync().GetAwaiter().GetResult();
        Environment.SetEnvironmentVariable("SAM_MINI_API", server.Urls.First());
        Environment.SetEnvironmentVariable("SAM_MINI_SCREEN", "http://127.0.0.1:0/");
        return server.Services.GetRequiredService<Store>();
    });

    public static Store Server => StartedServer.Value;

    public static string Device { get; private set; } = "";

    /// <summary>An address where nothing listens: requests to it fail at once.</summary>
    public const string Unreachable = "http://127.0.0.1:1/";

    public static IServiceProvider NewApp(NetworkAccess network = NetworkAccess.Internet)
    {
        _ = Server;
        Device = Directory.CreateTempSubdirectory("sam-mini-device").FullName;
        Phone.Start(Device, Path.Combine(Device, "gallery"), Path.Combine(Device, "camera"));
        Phone.NetworkAccess = network;
        Phone.Permission = PermissionStatus.Granted;
        return MauiProgram.CreateMauiApp().Services;
    }

    /// <summary>Retries the assertion for up to five seconds, for work the app does in the background.</summary>
    public static T Eventually<T>(Func<T> assertion)
    {
        for (var tries = 0; ; tries++)
        {
            try
            {
                return assertion();
            }
            catch (Exception) when (tries < 50)
            {
                Thread.Sleep(100);
            }
        }
    }

    public static void Eventually(Action assertion) => Eventually(() => { assertion(); return 0; });

    /// <summary>Waits for the assertion to hold, then for the renderer to finish what it is doing.</summary>
    public static void WaitUntil<T>(this IRenderedComponent<T> component, Action assertion) where T : Microsoft.AspNetCore.Components.IComponent
    {
        component.WaitForAssertion(assertion);
        component.InvokeAsync(() => { }).Wait();
    }

    /// <summary>A component context whose services are the new app's.</summary>
    public static BunitContext NewContext(NetworkAccess network = NetworkAccess.Internet)
    {
        var context = new BunitContext();
        context.Services.AddSingleton<IDispatcher>(new RendererThread(context));
        context.Services.AddFallbackServiceProvider(NewApp(network));
        return context;
    }

    /// <summary>MAUI's dispatcher as components find it: on the phone the renderer runs on the main thread, here on bunit's.</summary>
    private sealed class RendererThread(BunitContext context) : IDispatcher
    {
        public bool IsDispatchRequired => !context.Renderer.Dispatcher.CheckAccess();

        public bool Dispatch(Action action)
        {
            context.Renderer.Dispatcher.InvokeAsync(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException();

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
    }
}
