// Stand-in for TwitchConnect chat commands (Twitch chat for Unity): messages typed into the host reach the command events a scene wires.
using System;
using System.Collections.Generic;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using UnityEngine;
using UnityEngine.Events;

namespace TwitchConnect
{
    /// <summary>
    /// One chat command (Command without "!", e.g. "vote"). TwitchChat.Receive turns "!vote 2" from a
    /// viewer into OnCommand(userId, "2", OnChatCommandReceivedArgs) on every active TwitchChat of that command.
    /// </summary>
    public class TwitchChat : MonoBehaviour
    {
        private static readonly Dictionary<string, int> userIds = new Dictionary<string, int>();

        public string Command = "";
        public UnityEvent<int, string, object> OnCommand = new UnityEvent<int, string, object>();

        /// <summary>A chat message from a viewer; ignored unless Twitch is identified and it is a "!command".</summary>
        public static void Receive(string user, string text)
        {
            text = (text ?? "").Trim();
            if (TwitchOAuth.Instance == null || !TwitchOAuth.Instance.isIdentified || !text.StartsWith("!"))
            {
                Debug.Log("Twitch: " + (text.StartsWith("!") ? "not connected, dropped: " : "not a command: ") + user + ": " + text);
                return;
            }
            int space = text.IndexOf(' ');
            string command = space < 0 ? text.Substring(1) : text.Substring(1, space - 1);
            string message = space < 0 ? "" : text.Substring(space + 1).Trim();
            if (!userIds.TryGetValue(user, out int id))
            {
                id = userIds[user] = userIds.Count + 1;
            }
            var args = new OnChatCommandReceivedArgs { Command = new ChatCommand { ChatMessage = new ChatMessage { Username = user } } };
            foreach (TwitchChat chat in FindObjectsOfType<TwitchChat>())
            {
                if (!chat.isActiveAndEnabled || !string.Equals(chat.Command, command, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                chat.OnCommand.Invoke(id, message, args);
            }
        }
    }
}
