// Stand-in for the phone's launcher: it starts SAM Mini on the phone stand-in (stubs/Android) and
// prints where a browser shows its screen. Typing offline or online switches the phone's network.
// Ctrl+C or SIGTERM ends it, though the screen's web server takes those signals for its own shutdown.
using System.Runtime.InteropServices;
using Android;
using Microsoft.Maui.Networking;

var device = Environment.GetEnvironmentVariable("SAM_MINI_DEVICE") ?? "device";
Phone.Start(device, Environment.GetEnvironmentVariable("SAM_MINI_GALLERY") ?? Path.Combine(device, "gallery"),
    Environment.GetEnvironmentVariable("SAM_MINI_CAMERA") ?? Path.Combine(device, "camera"));
using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => Environment.Exit(130));
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => Environment.Exit(143));
var activity = Phone.Launch(typeof(SAM_Mini.MauiProgram).Assembly);
Console.WriteLine($"SAM Mini is on screen at {await activity.Screen!}; type offline or online to switch the network.");
while (Console.ReadLine() is string line)
{
    if (line.Trim() == "offline" || line.Trim() == "online")
    {
        Phone.NetworkAccess = line.Trim() == "online" ? NetworkAccess.Internet : NetworkAccess.None;
        Console.WriteLine($"Network: {Phone.NetworkAccess}");
    }
}
await Task.Delay(Timeout.Infinite);
