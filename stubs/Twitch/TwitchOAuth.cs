// Stand-in for TwitchConnect (Twitch sign-in for Unity): connecting identifies the user named by the TWITCH_USER setting.
using System;
using UnityEngine;

namespace TwitchConnect
{
    /// <summary>
    /// The Twitch sign-in. Connect starts it and the next frame identifies the user named by the
    /// environment variable TWITCH_USER ("viewer_host" when unset). With AutoLogin (PlayerPrefs
    /// "Twitch_AutoLogin" = 1) it connects at Start.
    /// </summary>
    public class TwitchOAuth : MonoBehaviour
    {
        public static TwitchOAuth Instance;

        public string _username = "";
        public Sprite _profilePicture;
        public bool isIdentified;
        public bool isRunning;
        private bool ready;

        public bool AutoLogin { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            AutoLogin = PlayerPrefs.GetInt("Twitch_AutoLogin", 0) == 1;
            ready = true;
            if (AutoLogin)
            {
                Connect();
            }
        }

        private void Update()
        {
            if (!isRunning)
            {
                return;
            }
            string user = Environment.GetEnvironmentVariable("TWITCH_USER");
            _username = string.IsNullOrEmpty(user) ? "viewer_host" : user;
            _profilePicture = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            isIdentified = true;
            isRunning = false;
            Debug.Log("Twitch: identified as " + _username);
        }

        /// <summary>True once the sign-in has read its settings.</summary>
        public bool Ready() => ready;

        public void Connect()
        {
            if (!isIdentified)
            {
                isRunning = true;
            }
        }
    }
}
