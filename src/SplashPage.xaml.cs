/*
 * Splash screen page whose only setup is loading its XAML layout.
 */
namespace AiChatBotApp;

public partial class SplashPage : ContentPage
{
    public SplashPage()
    {
        InitializeComponent();

    }


}
