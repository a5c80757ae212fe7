// Stand-in for the Android phone that runs the app: it starts MainApplication as the OS does, shows the
// window's page as text, takes taps and typed text, and shows the alerts that the app raises.
using System.Reflection;
using System.Text;
using Android.Runtime;
using AiChatBotApp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace StandInDevice;

public sealed class Phone
{
	static readonly UiThread ui = new();
	readonly List<View> controls = new();
	readonly Action<string> print;
	readonly MauiContext context;

	public Window Window { get; private set; }

	/// <summary>What the screen shows now.</summary>
	public string Screen { get; private set; }

	/// <summary>Every alert raised so far, as "title|message|button".</summary>
	public List<string> Alerts { get; } = new();

	public Phone(string preferencesFile, Action<string> print = null)
	{
		this.print = print ?? (_ => { });
		typeof(Preferences).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)
			.Invoke(null, [new FilePreferences(preferencesFile)]);
		DispatcherProvider.SetCurrent(ui);
		DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedFontSizes());
		context = new MauiContext(new ServiceCollection()
			.AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => ShowAlert)
			.BuildServiceProvider());
	}

	/// <summary>Starts the app as Android does and shows its first page.</summary>
	public void Start()
	{
		ui.Run(() =>
		{
			var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			application.OnCreate();
			Window = (Window)application.Application.CreateWindow(null);
			Attach(Window);
			Attach(Window.Page);
		});
		Refresh();
	}

	/// <summary>"N text" types the text into entry N, "N" taps button N.</summary>
	public void Input(string line)
	{
		var parts = line.Split(' ', 2);
		if (!int.TryParse(parts[0], out var number) || number < 1 || number > controls.Count)
		{
			print($"no control {parts[0]}\n");
			return;
		}
		ui.Run(() =>
		{
			switch (controls[number - 1])
			{
				case Entry entry when parts.Length == 2:
					((IView)entry).IsFocused = true;
					entry.Text = parts[1];
					((IView)entry).IsFocused = false;
					break;
				case Button button:
					((IButton)button).Clicked();
					break;
			}
		});
		Refresh();
	}

	/// <summary>The page in front: the shell's current content, the top of a NavigationPage, or the page itself.</summary>
	public Page ShownPage => Window.Page switch
	{
		Shell shell when shell.CurrentItem.CurrentItem is var section => section.Stack.Count > 1
			? section.Stack[^1]
			: (Page)((IShellContentController)section.CurrentItem).GetOrCreateContent(),
		NavigationPage navigation => navigation.CurrentPage,
		var page => page,
	};

	Task<bool> ShowAlert(Page page, AlertArguments alert)
	{
		Alerts.Add($"{alert.Title}|{alert.Message}|{alert.Cancel}");
		print($"** {alert.Title}: {alert.Message} [{alert.Cancel}]\n");
		return Task.FromResult(false);
	}

	void Attach(IElement element)
	{
		if (element.Handler != null)
			return;
		ElementHandler handler = element is IView ? new PageHandler() : new WindowHandler();
		handler.SetMauiContext(context);
		element.Handler = handler;
	}

	void Refresh()
	{
		string screen = null;
		ui.Run(() =>
		{
			var page = ShownPage;
			Attach(page);
			controls.Clear();
			var text = new StringBuilder($"== {page.GetType().Name}\n");
			Draw(page, text);
			screen = text.ToString();
		});
		if (screen != Screen)
			print(Screen = screen);
	}

	void Draw(IVisualTreeElement element, StringBuilder text)
	{
		switch (element)
		{
			case Label label:
				text.AppendLine(label.Text);
				break;
			case Entry entry:
				controls.Add(entry);
				var typed = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
				text.AppendLine($"[{controls.Count}] {entry.Placeholder}: {typed}");
				break;
			case Button button:
				controls.Add(button);
				text.AppendLine($"[{controls.Count}] <{button.Text}>");
				break;
			case ListView list:
				foreach (ViewCell cell in list.TemplatedItems)
				{
					var row = (Label)cell.View;
					var side = row.HorizontalOptions.Alignment == LayoutAlignment.End ? "right" : "left";
					text.AppendLine($"  {side}: {row.Text}");
				}
				break;
			default:
				foreach (var child in element.GetVisualChildren())
					Draw(child, text);
				break;
		}
	}
}
