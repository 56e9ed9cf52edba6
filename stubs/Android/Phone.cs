// Stand-in for what an Android phone gives a MAUI app, which can't run here: one main thread
// (MAUI's dispatcher, and the SynchronizationContext that async code returns to), the network
// state, the media picker's gallery and the app's folders. Launch starts the app as Android does.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Android
{
    public static class Phone
    {
        private static readonly PhoneNetwork Network = new PhoneNetwork();

        public static MainThread Main { get; } = new MainThread();

        /// <summary>Typing offline or online at the launcher sets this.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => Network.NetworkAccess;
            set => Network.NetworkAccess = value;
        }

        /// <summary>The app's folders are under the device folder; Realm's default file lands in files/, as on the phone.</summary>
        public static void Start(string deviceFolder, string galleryFolder)
        {
            var files = Directory.CreateDirectory(Path.Combine(deviceFolder, "files")).FullName;
            var cache = Directory.CreateDirectory(Path.Combine(deviceFolder, "cache")).FullName;
            Environment.SetEnvironmentVariable("HOME", files);
            DispatcherProvider.SetCurrent(Main);
            Set(typeof(Connectivity), "SetCurrent", Network);
            Set(typeof(FileSystem), "SetCurrent", new PhoneFolders(files, cache));
            Set(typeof(MediaPicker), "SetDefault", new Gallery(Directory.CreateDirectory(galleryFolder).FullName));
        }

        /// <summary>Creates the [Application] class and then the main launcher [Activity], on the main thread.</summary>
        public static MauiAppCompatActivity Launch(Assembly app) => Main.Run(() =>
        {
            var application = (MauiApplication)Activator.CreateInstance(app.GetTypes().Single(t => t.IsDefined(typeof(App.ApplicationAttribute))), IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer)!;
            application.OnCreate();
            var activity = (MauiAppCompatActivity)Activator.CreateInstance(app.GetTypes().Single(t => t.GetCustomAttribute<App.ActivityAttribute>()?.MainLauncher == true))!;
            activity.Create();
            return activity;
        });

        private static void Set(Type type, string setter, object value) =>
            type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [value]);
    }

    /// <summary>The phone's one UI thread.</summary>
    public sealed class MainThread : SynchronizationContext, IDispatcher, IDispatcherProvider
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public MainThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in _queue.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            }) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        public T Run<T>(Func<T> work) => this.DispatchAsync(work).GetAwaiter().GetResult();

        public bool Dispatch(Action action)
        {
            _queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

        public IDispatcher GetForCurrentThread() => this;

        public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

        public override void Send(SendOrPostCallback d, object? state)
        {
            if (IsDispatchRequired)
                Run(() => { d(state); return 0; });
            else
                d(state);
        }
    }

    internal sealed class PhoneNetwork : IConnectivity
    {
        public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;

        public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.WiFi];

        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
    }

    internal sealed class PhoneFolders(string appData, string cache) : IFileSystem
    {
        public string CacheDirectory => cache;

        public string AppDataDirectory => appData;

        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>Picking a photo gives the newest image in the gallery folder, or null when it has none.</summary>
    internal sealed class Gallery(string folder) : IMediaPicker
    {
        private static readonly string[] Images = [".jpg", ".jpeg", ".png", ".gif", ".webp"];

        public bool IsCaptureSupported => false;

        public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Task.FromResult(
            new DirectoryInfo(folder).GetFiles().Where(f => Images.Contains(f.Extension.ToLowerInvariant())).OrderByDescending(f => f.LastWriteTimeUtc).Select(f => new FileResult(f.FullName)).FirstOrDefault());

        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();
    }
}
