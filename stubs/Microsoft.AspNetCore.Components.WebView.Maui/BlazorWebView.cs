// Stand-in for the Microsoft.AspNetCore.Components.WebView.Maui package, which no registry here
// serves. A BlazorWebView is shown in a browser: a local web server answers the browser's GET
// requests through a WebViewManager (from the served Microsoft.AspNetCore.Components.WebView) and
// carries the web view's messages over a WebSocket.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class BlazorWebView : View
    {
        public string? HostPage { get; set; }

        public List<RootComponent> RootComponents { get; } = new List<RootComponent>();

        /// <summary>Shows the page at the address (port 0 takes a free one) and returns where it is.</summary>
        public async Task<string> Show(string address)
        {
            // The MAUI BlazorWebView has no Show method: its handler loads the host page into a
            // native web view once the control is on screen. Here the page is served over HTTP to
            // a browser instead.
            var web = WebApplication.CreateSlimBuilder();
            web.Logging.ClearProviders();
            web.WebHost.UseUrls(address);
            var server = web.Build();
            server.UseWebSockets();
            WebViewInBrowser? manager = null;
            server.Run(async context =>
            {
                if (context.WebSockets.IsWebSocketRequest)
                    await manager!.Connect(await context.WebSockets.AcceptWebSocketAsync());
                else
                    await manager!.Answer(context);
            });
            await server.StartAsync();
            var appBaseUri = new Uri(server.Urls.First().TrimEnd('/') + "/");
            var hostPage = HostPage ?? "wwwroot/index.html";
            var contentRoot = Path.Combine(AppContext.BaseDirectory, Path.GetDirectoryName(hostPage)!);
            manager = new WebViewInBrowser(IPlatformApplication.Current!.Services, new MauiBlazorDispatcher(Dispatcher), appBaseUri,
                new PhysicalFileProvider(contentRoot), Path.GetFileName(hostPage));
            foreach (var root in RootComponents)
                await manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, ParameterView.FromDictionary(root.Parameters ?? new Dictionary<string, object?>()));
            manager.Navigate("/");
            return appBaseUri.ToString();
        }
    }

    public class RootComponent
    {
        public string? Selector { get; set; }

        public Type? ComponentType { get; set; }

        public IDictionary<string, object?>? Parameters { get; set; }
    }

    /// <summary>The page's renderer runs on MAUI's main thread.</summary>
    internal sealed class MauiBlazorDispatcher(IDispatcher dispatcher) : Dispatcher
    {
        public override bool CheckAccess() => !dispatcher.IsDispatchRequired;

        public override Task InvokeAsync(Action workItem) => InvokeAsync(() => { workItem(); return Task.CompletedTask; });

        public override Task InvokeAsync(Func<Task> workItem) => CheckAccess() ? workItem() : dispatcher.DispatchAsync(workItem);

        public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => InvokeAsync(() => Task.FromResult(workItem()));

        public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem) => CheckAccess() ? workItem() : dispatcher.DispatchAsync(workItem);
    }

    internal sealed class WebViewInBrowser(IServiceProvider services, Dispatcher dispatcher, Uri appBaseUri, IFileProvider files, string hostPage)
        : Microsoft.AspNetCore.Components.WebView.WebViewManager(services, dispatcher, appBaseUri, files, new(), hostPage)
    {
        /// <summary>window.external as blazor.webview.js expects it, over a WebSocket; Blazor starts on load.</summary>
        private const string Bridge = "<script>(() => { const out = [], incoming = []; let receive; const ws = new WebSocket(location.origin.replace('http', 'ws') + '/');"
            + " window.external = { sendMessage: m => ws.readyState === 1 ? ws.send(m) : out.push(m), receiveMessage: f => { receive = f; incoming.splice(0).forEach(f); } };"
            + " ws.onopen = () => out.splice(0).forEach(m => ws.send(m)); ws.onmessage = e => receive ? receive(e.data) : incoming.push(e.data);"
            + " addEventListener('load', () => Blazor.start()); })();</script>";

        private Channel<string> _outgoing = Channel.CreateUnbounded<string>();

        public async Task Answer(HttpContext context)
        {
            if (!TryGetResponseContent(new Uri(appBaseUri, context.Request.Path.Value!.TrimStart('/')).ToString(), true, out var status, out _, out var content, out var headers))
            {
                context.Response.StatusCode = status;
                return;
            }
            context.Response.StatusCode = status;
            foreach (var (name, value) in headers)
                context.Response.Headers[name] = value;
            if (context.Response.ContentType?.StartsWith("text/html") == true)
            {
                var page = await new StreamReader(content).ReadToEndAsync();
                context.Response.Headers.ContentLength = null;
                await context.Response.WriteAsync(page.Replace("</head>", Bridge + "</head>"));
            }
            else
                await content.CopyToAsync(context.Response.Body);
        }

        /// <summary>The newest browser tab is the web view; its messages go to the manager.</summary>
        public async Task Connect(WebSocket socket)
        {
            _outgoing.Writer.TryComplete();
            var outgoing = _outgoing = Channel.CreateUnbounded<string>();
            var sending = Task.Run(async () =>
            {
                await foreach (var message in outgoing.Reader.ReadAllAsync())
                    await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, default);
            });
            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var received = await socket.ReceiveAsync(buffer, default);
                if (received.MessageType == WebSocketMessageType.Close)
                    break;
                message.Write(buffer, 0, received.Count);
                if (!received.EndOfMessage)
                    continue;
                MessageReceived(appBaseUri, Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
            }
            outgoing.Writer.TryComplete();
            await sending;
        }

        /// <summary>
        /// Here this only writes the address to the console, whereas the MAUI web view manager
        /// navigates its native web view to it.
        /// </summary>
        protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"Screen at {absoluteUri}");

        protected override void SendMessage(string message) => _outgoing.Writer.TryWrite(message);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>
        /// Here this only adds the shared web view services and returns the collection. The MAUI
        /// method also registers the control's handler and returns an IMauiBlazorWebViewBuilder.
        /// </summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }
}
