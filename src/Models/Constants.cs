/*
 * Shared string constants for a user's first name, last name and id.
 */
namespace AiChatBotApp.Models
{
    internal static class Constants
    {
        /// <summary>
        /// Each value is the same text as its constant's name.
        /// </summary>
        public const string USER_FIRST_NAME = "USER_FIRST_NAME";
        public const string USER_LAST_NAME = "USER_LAST_NAME";

        public const string USER_ID = "USER_ID";
    }
}
