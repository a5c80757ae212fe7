namespace AiChatBotApp;

public static class MauiProgram
{
	/// <summary>
	/// Builds the app: MainApplication calls this when the OS starts it.
	/// </summary>
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();
		return builder.Build();
	}
}
