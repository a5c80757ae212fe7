/*
 * Android entry point that hands app construction to MauiProgram.CreateMauiApp when the platform
 * starts the application.
 */
using Android.App;
using Android.Runtime;

namespace AiChatBotApp;

[Application]
public class MainApplication : MauiApplication
{
	public MainApplication(IntPtr handle, JniHandleOwnership ownership)
		: base(handle, ownership)
	{
	}

	protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
