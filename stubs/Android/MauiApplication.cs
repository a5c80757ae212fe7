// Stand-in for MAUI's Android Microsoft.Maui.MauiApplication, the application object the OS creates.
// OnCreate builds the app through CreateMauiApp and resolves its IApplication, as the platform does
// before it opens the first window; the start (stubs/Device) then shows that application's window.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public abstract class MauiApplication
{
	protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
	{
	}

	public IApplication Application { get; private set; }

	protected abstract MauiApp CreateMauiApp();

	public virtual void OnCreate()
	{
		Application = CreateMauiApp().Services.GetRequiredService<IApplication>();
	}
}
