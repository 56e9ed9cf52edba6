/*
 * Configures and builds the MAUI app with its app class, bottom sheets, toolkit, font, Blazor web
 * view, MudBlazor and app services, and sets Realm's default configuration first.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;

using MudBlazor.Services;

using Realms;

using The49.Maui.BottomSheet;

namespace SAM_Mini;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseBottomSheet()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
			});

		builder.Services.AddMauiBlazorWebView();

		// Singletons are created once and shared by every consumer.
		builder.Services.AddSingleton<SAM_Mini.Services.BottomSheetService>();
		builder.Services.AddSingleton<SAM_Mini.Services.ResponseService>();
		builder.Services.AddSingleton<SAM_Mini.Services.AuthenticationService>();
		builder.Services.AddSingleton<SAM_Mini.Services.SubUserService>();
		builder.Services.AddSingleton<SAM_Mini.Services.ChecklistService>();
		builder.Services.AddSingleton<IToast, CommunityToolkit.Maui.Alerts.Toast>();

		builder.Services.AddMudServices();

		// Realm needs a higher schema version whenever stored models change.
		var config = new RealmConfiguration()
		{
			SchemaVersion = 18,
		};

		// Set before Build so later Realm opens that use the default configuration pick it up.
		RealmConfiguration.DefaultConfiguration = config;

		return builder.Build();
	}
}
