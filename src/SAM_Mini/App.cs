/*
 * Opens the app in a single window whose page is MainPage.
 */
using SAM_Mini.Pages;

namespace SAM_Mini;

public class App : Application
{
	protected override Window CreateWindow(IActivationState? activationState)
	{
		return new Window(new MainPage());
	}
}
