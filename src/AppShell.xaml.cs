/*
 * Top-level app shell whose constructor builds its content from the paired XAML markup.
 */
namespace AiChatBotApp;

public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();
	}
}
