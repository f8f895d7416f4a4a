// Stand-in for TwitchLib (Twitch chat client): the chat command arguments the game reads.
using TwitchLib.Client.Models;

namespace TwitchLib.Client.Models
{
    /// <summary>A chat message.</summary>
    public class ChatMessage
    {
        public string Username;
    }

    /// <summary>A "!command" chat message.</summary>
    public class ChatCommand
    {
        public ChatMessage ChatMessage;
    }
}

namespace TwitchLib.Client.Events
{
    /// <summary>Arguments of a received chat command.</summary>
    public class OnChatCommandReceivedArgs
    {
        public ChatCommand Command;
    }
}
