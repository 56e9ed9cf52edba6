// Stand-in for what an Android phone gives a MAUI app, which can't run here: one main thread
// (MAUI's dispatcher, and the SynchronizationContext that async code returns to), the network
// state, the media picker's gallery and camera, the app's folders, reading a picked file and the
// user's answer to a permission request (MAUI's plain net10.0 build has neither, so Harmony patches
// them in). Launch starts the app as Android does.
using System.Collections.Concurrent;
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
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

        /// <summary>What the user answers when the app checks or asks for a permission.</summary>
        public static PermissionStatus Permission { get; set; } = PermissionStatus.Granted;

        /// <summary>The app's folders are under the device folder; Realm's default file lands in files/, as on the phone.</summary>
        public static void Start(string deviceFolder, string galleryFolder, string cameraFolder)
        {
            var files = Directory.CreateDirectory(Path.Combine(deviceFolder, "files")).FullName;
            var cache = Directory.CreateDirectory(Path.Combine(deviceFolder, "cache")).FullName;
            Environment.SetEnvironmentVariable("HOME", files);
            DispatcherProvider.SetCurrent(Main);
            Set(typeof(Connectivity), "SetCurrent", Network);
            Set(typeof(FileSystem), "SetCurrent", new PhoneFolders(files, cache));
            Set(typeof(MediaPicker), "SetDefault", new Gallery(Directory.CreateDirectory(galleryFolder).FullName, Directory.CreateDirectory(cameraFolder).FullName));
            if (!Harmony.HasAnyPatches(nameof(Phone)))
            {
                var harmony = new Harmony(nameof(Phone));
                foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
                    harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod(name), prefix: new HarmonyMethod(AnswerPermission));
                harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), prefix: new HarmonyMethod(OpenRead));
            }
        }

        private static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
        {
            __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
            return false;
        }

        private static bool AnswerPermission(ref Task<PermissionStatus> __result)
        {
            __result = Task.FromResult(Permission);
            return false;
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

    /// <summary>Picking a photo gives the newest image in the gallery folder, taking one the newest image in
    /// the camera folder; either gives null when its folder has none, as when the user cancels.</summary>
    internal sealed class Gallery(string folder, string camera) : IMediaPicker
    {
        private static readonly string[] Images = [".jpg", ".jpeg", ".png", ".gif", ".webp"];

        public bool IsCaptureSupported => true;

        public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Newest(folder);

        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Newest(camera);

        public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => throw new NotSupportedException();

        private static Task<FileResult?> Newest(string images) => Task.FromResult(
            new DirectoryInfo(images).GetFiles().Where(f => Images.Contains(f.Extension.ToLowerInvariant())).OrderByDescending(f => f.LastWriteTimeUtc).Select(f => new FileResult(f.FullName)).FirstOrDefault());
    }
}
