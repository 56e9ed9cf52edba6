/*
 * Launcher activity for the MAUI app on Android that makes the window resize when the soft
 * keyboard opens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

using Application = Microsoft.Maui.Controls.Application;

namespace SAM_Mini;

/// <summary>
/// The listed changes, such as rotation or a theme switch, don't recreate the activity.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{
	protected override void OnCreate(Bundle? savedInstanceState)
	{
		base.OnCreate(savedInstanceState);

		// The keyboard setting is skipped if no Application exists yet.
		if (Application.Current != null)
		{
			Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
		}
	}
}
