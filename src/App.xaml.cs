using AiChatBotApp.Models;
using Microsoft.Maui.Storage;

namespace AiChatBotApp;

public partial class App : Application
{
	/// <summary>
	/// Picks the first page once at startup: a saved USER_ID opens ChatRoom inside a
	/// NavigationPage, otherwise AppShell.
	/// </summary>
	public App()
	{
		// Must run first so merged colour and style resources exist before either page is built.
		InitializeComponent();


        // Check for a stored user id in preferences
        bool hasId = Preferences.Default.ContainsKey(Constants.USER_ID);

		//If user ID exist navigate to main page
		if (hasId)
		{
			// Navigate to Main page
			MainPage = new NavigationPage(new ChatRoom());

		}
		else
		{
			// Show the app shell
			MainPage = new AppShell();
		}

	}
}
