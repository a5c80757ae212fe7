/*
 * Plain data holder for a chat message's text plus user and message ids.
 */
namespace AiChatBotApp.Models
{
    public class ChatModule
    {
        public string userId { get; set; }
        public string messageid { get; set; }
        public string message { get; set; }
    }
}
