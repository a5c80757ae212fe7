/*
 * A chat page greets the stored user, posts each typed prompt as JSON to a chat service, and on a
 * "success" reply adds both the prompt and the answer to the list shown in the ListView. The id of
 * each answer becomes the context id sent with the next prompt, which links consecutive prompts
 * until the clear handler resets it. The logout handler removes the stored user preferences and
 * swaps this page for MainPage. ChatTemplateSelector picks a cell layout by comparing a message's
 * userId with "99".
 */
using AiChatBotApp.Models;
using System.Text;
using System.Text.Json;
namespace AiChatBotApp
{
    public partial class ChatRoom : ContentPage
    {
        /// <summary>
        /// Built from Preferences in the constructor, so any field that was never stored is an
        /// empty string.
        /// </summary>
        MainPage.Userdata current_user;

        string system_id = "";

        /// <summary>
        /// Empty until the first successful reply, then the id of the latest answer; the clear
        /// handler empties it again.
        /// </summary>
        string context_id = "";

        /// <summary>
        /// Property names are lowercase to match the JSON keys, because JsonSerializer matches
        /// names case-sensitively by default.
        /// </summary>
        public class MessageResponse 
        {
            public string status { get; set; }
            public MessageData data { get; set; }
        }

        public class MessageData
        {
            public string id { get; set; }
            public string answer { get; set; }
        }
        /// <summary>
        /// A plain List raises no change notifications, so handlers that change it assign
        /// ItemsSource again to refresh the view.
        /// </summary>
        private List<ChatModule> messageList = new List<ChatModule>();
        public ChatRoom()
        {
            InitializeComponent();
            this.current_user = new MainPage.Userdata()
            {
                user_id = Preferences.Default.Get(Constants.USER_ID, ""),
                firstname = Preferences.Default.Get(Constants.USER_FIRST_NAME, ""),
                lastname = Preferences.Default.Get(Constants.USER_LAST_NAME, "")
            };
            // Must equal the "99" checked in ChatTemplateSelector, or bot messages get the other
            // template.
            this.system_id = "99";
            ChatModule c = new ChatModule
            {
                userId = this.system_id,
                message = "hi " + this.current_user.firstname + " " + this.current_user.lastname + ". How can I help you?",
                messageid = "123"
            };
             
            messageList.Add(c);
            var binding = new Binding()
            {
                Source = messageList,
                Mode = BindingMode.OneWay
            };
            LvMessage.SetBinding(ListView.ItemsSourceProperty, binding);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Only null or empty text is rejected; whitespace-only text is still sent.
            if(string.IsNullOrEmpty(EtMessage.Text))
            {
                DisplayAlert("", "Please enter a valid message", "Ok");
                return;
            }
            getAnswer(EtMessage.Text);
        }
        async void getAnswer(string message)
        {
            // The CHAT_SERVICE_URL environment variable, when set, replaces the built-in endpoint.
            string url = Environment.GetEnvironmentVariable("CHAT_SERVICE_URL") ?? "https://beta.chatservice.example/AIChatBot/sendchatmessage.php";
            using HttpClient client = new HttpClient();
            using var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonSerializer.Serialize(new { user_id = current_user.user_id, prompt = message, context_id = context_id }),
                Encoding.UTF8, "application/json")
            };
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                // No network or no answer in time: the same retry alert as a failed request.
                await DisplayAlert("Error", "Try again later", "OK");
                return;
            }
            // A non-success HTTP status gets the same retry alert as a failed send.
            if(response.IsSuccessStatusCode)
            {
                var message_data = await response.Content.ReadAsStringAsync();
                var model  = JsonSerializer.Deserialize<MessageResponse>(message_data);
                // Only an exact "success" status adds anything to the list; otherwise neither the
                // prompt nor an answer is shown, and the text stays in the entry.
                if(model.status == "success" )
                {
                    ChatModule c = new ChatModule
                    {
                        userId = current_user.user_id,
                        message = message,
                        messageid = "112"
                    };

                    //add message 
                    messageList.Add(c);

                    ChatModule c2 = new ChatModule
                    {
                        userId = system_id,
                        message = model.data.answer,
                        messageid = model.data.id
                    };

                    // The next request sends this id as context_id, so the service receives the id
                    // of its previous answer.
                    context_id = model.data.id;
                    messageList.Add(c2);
                    EtMessage.Text = "";
                
                    // Setting null first makes the ListView drop its source, so assigning the same
                    // list again makes it read the new items.
                    LvMessage.ItemsSource = null;
                    LvMessage.ItemsSource = messageList;
                    // Scrolls to the answer just added, which is the last item in the list.
                    LvMessage.ScrollTo(c2, ScrollToPosition.MakeVisible, true);
                }
                else
                {
                    await DisplayAlert("Error", "Try again later", "OK");
                }
            }
            else
            {
                await DisplayAlert("Error", "Try again later", "OK");
            }
        }
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            Preferences.Default.Remove(Constants.USER_FIRST_NAME);
            Preferences.Default.Remove(Constants.USER_ID);
            Preferences.Default.Remove(Constants.USER_LAST_NAME);
            // Hides the back button on the pushed MainPage.
            MainPage mp = new MainPage();
            NavigationPage.SetHasBackButton(mp, false);
            await Navigation.PushAsync(mp);
            // Takes this chat room off the stack, so the back button cannot return to it.
            Navigation.RemovePage(this);
        }

        private void Button_Clicked_2(object sender, EventArgs e)
        {
            //clear messages
            this.messageList.Clear();
            // Rebuilds the greeting with longer wording than the constructor's.
            ChatModule c = new ChatModule
            {
                userId = this.system_id,
                message = "hi " + this.current_user.firstname + " " + this.current_user.lastname + ". How can i help you? Ask me your questions, will provide answers",
                messageid = "123"
            };
            messageList.Add(c);
            // Without this reset, the first prompt after clearing would still carry the old
            // answer's id.
            context_id = "";
            EtMessage.Text = "";
            LvMessage.ItemsSource = null;
            LvMessage.ItemsSource = messageList;

        }

        private void EtMessage_Focused(object sender, FocusEventArgs e)
        {
            if(DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                // On iOS only, moves the grid up 200 units over 50 ms while the entry has focus;
                // the Unfocused handler moves it back to 0.
                this.GridCustomLayout.TranslateTo(0, -200, 50);
            }
        }

        private void EtMessage_Unfocused(object sender, FocusEventArgs e)
        {
            if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            {
                this.GridCustomLayout.TranslateTo(0, 0, 50);
            }
        }
    }
    public class ChatTemplateSelector : DataTemplateSelector
    {
        public DataTemplate IncomingTemplate { get; set; }
        public DataTemplate OutgoingTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            ChatModule viewCellItem = item as ChatModule;
            // Bot messages carry system_id "99", and user messages carry the stored user_id, so
            // they use IncomingTemplate.
            if (viewCellItem.userId == "99")
                return OutgoingTemplate;

            return IncomingTemplate;

        }
    }
}
