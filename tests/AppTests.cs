using AiChatBotApp;
using StandInDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AiChatBotApp.Tests;

/// <summary>Each test runs the app as the stand-in device starts it, against the stand-in chat service.</summary>
public class AppTests
{
	/// <summary>
	/// The chat room's first row for the user whose saved names are Ann and Lee.
	/// </summary>
	const string Greeting = "hi Ann Lee. How can I help you?";
	/// <summary>
	/// Nothing is expected to listen at this address, so requests sent there fail and make the app
	/// raise its error alert.
	/// </summary>
	const string NoServer = "http://127.0.0.1:1";
	/// <summary>
	/// A static initializer runs once per process, so every test shares one server and its
	/// conversation counter.
	/// </summary>
	static readonly string Service = StartService();

	static string StartService()
	{
		// Port 0 lets the OS choose a free port; app.Urls reports the bound address only after
		// StartAsync has finished.
		var app = ChatServer.Build(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
		app.StartAsync().Wait();
		var url = app.Urls.First();
		Environment.SetEnvironmentVariable("LOGIN_SERVICE_URL", url);
		// The login variable holds the base address and the chat variable holds the full endpoint
		// path, so tests redirect each one separately.
		Environment.SetEnvironmentVariable("CHAT_SERVICE_URL", url + "/sendchatmessage.php");
		return url;
	}

	static string NewPreferencesFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

	static Phone Start(string preferencesFile = null)
	{
		// Reading Service first makes sure the server is up and the variables are set before the
		// app reads them.
		_ = Service;
		var phone = new Phone(preferencesFile ?? NewPreferencesFile());
		phone.Start();
		return phone;
	}

	static Phone LoggedIn(string preferencesFile = null)
	{
		var phone = Start(preferencesFile);
		// Types the email into entry 1 and the password into entry 2, then taps Submit (button 3).
		phone.Input("1 ann@example.com");
		phone.Input("2 ann-secret");
		phone.Input("3");
		return phone;
	}

	static void Ask(Phone phone, string question)
	{
		phone.Input("3 " + question);
		phone.Input("4");
	}

	[Fact]
	public void StartWithNoSavedUserShowsLoginInShell()
	{
		var phone = Start();

		var shell = Assert.IsType<AppShell>(phone.Window.Page);
		Assert.Equal("//login", shell.CurrentState.Location.OriginalString);
		Assert.IsType<MainPage>(phone.ShownPage);
		Assert.Contains("[3] <Submit>", phone.Screen);
	}

	[Fact]
	public void StartWithSavedUserOpensChatRoomGreetingUser()
	{
		// Both phones share one preferences file, so the second start finds the user that the
		// first one saved.
		var preferences = NewPreferencesFile();
		LoggedIn(preferences);

		var phone = Start(preferences);

		Assert.IsType<NavigationPage>(phone.Window.Page);
		Assert.IsType<ChatRoom>(phone.ShownPage);
		Assert.Contains("left: " + Greeting, phone.Screen);
	}

	[Fact]
	public void LoginSavesUserAndOpensChatRoomWithoutBackButton()
	{
		var phone = LoggedIn();

		var page = Assert.IsType<ChatRoom>(phone.ShownPage);
		Assert.False(NavigationPage.GetHasBackButton(page));
		Assert.Equal("1", Preferences.Default.Get("USER_ID", ""));
		Assert.Equal("Ann", Preferences.Default.Get("USER_FIRST_NAME", ""));
		Assert.Equal("Lee", Preferences.Default.Get("USER_LAST_NAME", ""));
		Assert.Empty(phone.Alerts);
	}

	[Fact]
	public void LoginAlertsOnEmptyFieldsAndWrongPassword()
	{
		var phone = Start();

		// Submits with both fields empty, then with the email only, then with a wrong password,
		// then with the right password but no server; the last two raise the same alert.
		phone.Input("3");
		phone.Input("1 ann@example.com");
		phone.Input("3");
		phone.Input("2 wrong");
		phone.Input("3");
		phone.Input("2 ann-secret");
		try
		{
			Environment.SetEnvironmentVariable("LOGIN_SERVICE_URL", NoServer);
			phone.Input("3");
		}
		finally
		{
			// Restored in finally because the variable is process-wide and later tests rely on it.
			Environment.SetEnvironmentVariable("LOGIN_SERVICE_URL", Service);
		}

		Assert.Equal(["|Please enter email|OK", "|Please enter password|Ok", "Error|Invalid username or password.|OK", "Error|Invalid username or password.|OK"], phone.Alerts);
		Assert.IsType<MainPage>(phone.ShownPage);
		Assert.False(Preferences.Default.ContainsKey("USER_ID"));
	}

	[Fact]
	public void QuestionsAreAnsweredInOneConversation()
	{
		var phone = LoggedIn();

		Ask(phone, "What is MAUI?");
		Ask(phone, "And why?");

		Assert.Contains("You asked \"And why?\": question 2 of this conversation, which began with \"What is MAUI?\".", phone.Screen);
		Assert.Contains("[3] Enter message here: \n", phone.Screen);
	}

	[Fact]
	public void QuestionAlertsWhenEmptyOrNotAnswered()
	{
		var phone = LoggedIn();
		// Tapping Send while the message entry is still empty raises the "valid message" alert.
		phone.Input("4");
		try
		{
			// A "failed" status, a missing page and an unreachable host each end in the same "Try
			// again later" alert; the typed text stays in the entry and no right-side row is
			// added.
			Environment.SetEnvironmentVariable("CHAT_SERVICE_URL", Service + "/login.php");
			Ask(phone, "status failed");
			Environment.SetEnvironmentVariable("CHAT_SERVICE_URL", Service + "/missing.php");
			Ask(phone, "not found");
			Environment.SetEnvironmentVariable("CHAT_SERVICE_URL", NoServer + "/sendchatmessage.php");
			Ask(phone, "no network");
		}
		finally
		{
			Environment.SetEnvironmentVariable("CHAT_SERVICE_URL", Service + "/sendchatmessage.php");
		}

		Assert.Equal(["|Please enter a valid message|Ok", "Error|Try again later|OK", "Error|Try again later|OK", "Error|Try again later|OK"], phone.Alerts);
		Assert.Contains("[3] Enter message here: no network\n", phone.Screen);
		Assert.DoesNotContain("right:", phone.Screen);
	}

	[Fact]
	public void ClearKeepsLongerGreetingAndStartsNewConversation()
	{
		var phone = LoggedIn();
		Ask(phone, "First topic");

		// Tapping Clear replaces the rows with the longer greeting and empties the entry.
		phone.Input("1");
		Assert.EndsWith("Chat\n[1] <Clear>\n[2] <Logout>\n  left: hi Ann Lee. How can i help you? Ask me your questions, will provide answers\n[3] Enter message here: \n[4] <Send>\n", phone.Screen);
		Ask(phone, "Second topic");

		// The server counts this as question 1 of a new conversation, so Clear must have dropped
		// the earlier context id.
		Assert.Contains("question 1 of this conversation, which began with \"Second topic\"", phone.Screen);
	}

	[Fact]
	public void LogoutRemovesUserAndOpensLoginWithoutBackButton()
	{
		var phone = LoggedIn();

		phone.Input("2");

		var page = Assert.IsType<MainPage>(phone.ShownPage);
		Assert.False(NavigationPage.GetHasBackButton(page));
		Assert.DoesNotContain(page.Navigation.NavigationStack, shown => shown is ChatRoom);
		Assert.False(Preferences.Default.ContainsKey("USER_ID"));
		Assert.False(Preferences.Default.ContainsKey("USER_FIRST_NAME"));
		Assert.False(Preferences.Default.ContainsKey("USER_LAST_NAME"));
	}

	[Fact]
	public void RowsSitOnTheirSenderSideShowingTheirMessage()
	{
		var phone = LoggedIn();

		Ask(phone, "Where am I?");

		Assert.Contains($"  left: {Greeting}\n  right: Where am I?\n  left: You asked \"Where am I?\"", phone.Screen);
		var selector = (ChatTemplateSelector)phone.ShownPage.Resources["chatTemplateSelector"];
		// Calls the selector directly with a null container, outside any list.
		Assert.Same(phone.ShownPage.Resources["OutgoingMessage"], selector.SelectTemplate(new Models.ChatModule { userId = "99" }, null));
		Assert.Same(phone.ShownPage.Resources["IncomingMessage"], selector.SelectTemplate(new Models.ChatModule { userId = "1" }, null));
	}

	[Fact]
	public void FocusingAnEntryLeavesLayoutInPlaceOffIos()
	{
		var phone = LoggedIn();

		// Input focuses the entry, types, and unfocuses it, so any focus handling on the page has
		// run before the check.
		phone.Input("3 Typed");

		Assert.Contains("[3] Enter message here: Typed\n", phone.Screen);
		Assert.Equal(0, ((VisualElement)phone.ShownPage.FindByName("GridCustomLayout")).TranslationY);
	}

	[Fact]
	public void SplashPageShowsOneCentredLabel()
	{
		// Built on its own, with no phone, handler or service behind it.
		var layout = (VerticalStackLayout)new SplashPage().Content;

		var label = Assert.IsType<Label>(Assert.Single(layout.Children));
		Assert.Equal("Welcome to .NET MAUI!", label.Text);
		Assert.Equal(LayoutOptions.Center, label.HorizontalOptions);
	}
}
