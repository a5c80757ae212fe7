/*
 * Login screen: the button handler checks that both fields are filled, then checkLogin posts them
 * as JSON to a login endpoint. On a success status, setupNewUser replaces the stored user id and
 * names in Preferences and opens the chat room. On iOS, focus handlers move the layout up while a
 * field is being edited.
 */
using AiChatBotApp.Models;

namespace AiChatBotApp;

public partial class MainPage : ContentPage
{

    public MainPage()
    {
        InitializeComponent();

    }
    void Button_Clicked(System.Object sender, System.EventArgs e)
    {

        String email = EtUserName.Text;
        String password = EtPassword.Text;
        // Null and empty are both rejected, but whitespace-only input passes through to the
        // server.
        if (string.IsNullOrEmpty(email))
        {
            DisplayAlert("", "Please enter email", "OK");
            return;
        }
        if (string.IsNullOrEmpty(password))
        {
            DisplayAlert("", "Please enter password", "Ok");
            return;
        }
        // checkLogin is async void, so this returns before the request completes, and checkLogin
        // reads both fields again itself.
        checkLogin();
    }

    async void checkLogin()
    {
        string email = EtUserName.Text;
        string password = EtPassword.Text;
        // The environment variable overrides the endpoint base, and the login path is appended to
        // whichever base is chosen.
        string baseUrl = Environment.GetEnvironmentVariable("LOGIN_SERVICE_URL") ?? "https://app.example/mobile-services/ChatService/v2";
        using HttpClient client = new HttpClient();
        using var login_request = new HttpRequestMessage(HttpMethod.Post, baseUrl + "/login.php");
        // The body is an anonymous object serialized to JSON with the keys username and password.
        var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(new { username = email, password = password }), null, "application/json");
        login_request.Content = content;
        HttpResponseMessage response;
        try
        {
            response = await client.SendAsync(login_request);
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            // No network or no answer in time: the same alert as a failed login.
            await DisplayAlert("Error", "Invalid username or password.", "OK");
            return;
        }
        // A non-2xx status and a 2xx whose status field is not exactly "success" both show the
        // same alert.
        if (response.IsSuccessStatusCode)
        {
            // The property names in LoginModel must match the response keys exactly, because
            // default System.Text.Json matching is case-sensitive.
            var loginResponse = System.Text.Json.JsonSerializer.Deserialize<LoginModel>(await response.Content.ReadAsStringAsync());
            if (loginResponse.status == "success")
            {
                setupNewUser(loginResponse.userdata);
            }
            else
            {
                await DisplayAlert("Error", "Invalid username or password.", "OK");
            }
        }
        else
        {
            await DisplayAlert("Error", "Invalid username or password.", "OK");
        }

    }
    void setupNewUser(Userdata user_data)
    {

        // Clears the previous user's id and names, then stores the values from the login response
        // under the same keys.
        Microsoft.Maui.Storage.Preferences.Default.Remove(Constants.USER_FIRST_NAME);
        Microsoft.Maui.Storage.Preferences.Default.Remove(Constants.USER_ID);
        Microsoft.Maui.Storage.Preferences.Default.Remove(Constants.USER_LAST_NAME);
        Microsoft.Maui.Storage.Preferences.Default.Set(Constants.USER_ID, user_data.user_id);
        Microsoft.Maui.Storage.Preferences.Default.Set(Constants.USER_FIRST_NAME, user_data.firstname);
        Microsoft.Maui.Storage.Preferences.Default.Set(Constants.USER_LAST_NAME, user_data.lastname);
        var page = new ChatRoom();
        // No back button is shown on the chat room's navigation bar, so the login page is not
        // offered as a way back.
        NavigationPage.SetHasBackButton(page, false);
        Navigation.PushAsync(page);
    }


    public class LoginModel
    {
        public string status { get; set; }
        public Userdata userdata { get; set; }
    }

    public class Userdata
    {
        public string user_id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    /// <summary>
    /// On iOS only, slides the layout up 200 units over 50 ms while the field has focus; other
    /// platforms are left as they are.
    /// </summary>
    private void EtUserName_Focused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            layout.TranslateTo(0, -200, 50, null);
        }

    }

    /// <summary>
    /// Moves the layout back to zero offset when focus leaves, undoing the shift from the focused
    /// handler.
    /// </summary>
    private void EtUserName_Unfocused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            layout.TranslateTo(0, 0, 50, null);
        }
    }

    private void EtPassword_Focused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            layout.TranslateTo(0, -200, 50, null);
        }
    }

    private void EtPassword_Unfocused(object sender, FocusEventArgs e)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            layout.TranslateTo(0, 0, 50, null);
        }
    }
}
