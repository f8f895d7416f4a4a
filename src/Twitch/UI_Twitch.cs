/*
 * Polls the TwitchOAuth singleton twice a second while this component is enabled, copies the user
 * name and profile picture, and switches between the connect, user and running panels to match its
 * state. A settings panel edits auto-login and the chaos vote time, passing each change to its
 * owner and saving it in PlayerPrefs.
 */
using SoltaVex.Citizens;
using TMPro;
using TwitchConnect;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Twitch
{
    
    public class UI_Twitch : MonoBehaviour
    {
        //UI
        [Header("UI")]
        [SerializeField]
        private Image           uiImageProfilePicture   = null;

        [SerializeField]
        private TMP_Text        uiTextProfileName       = null;

        [SerializeField]
        private GameObject      ConnectPanel;

        [SerializeField]
        private GameObject      runningPanel;

        [SerializeField]
        private GameObject      userPanel;

        [SerializeField]
        private GameObject      twitchSettings;

        [SerializeField] private Toggle         toggle_AutoLogin;
        [SerializeField] private TMP_InputField inputField_VoteTime;

        private void OnEnable()
        {
            // Starts at once and repeats every 0.5 seconds; OnDisable and OnDestroy cancel it, so
            // polling runs only while the object is enabled.
            InvokeRepeating(nameof(UpdateUI), 0f, 0.5f);
        }

        private void OnDisable()
        {
            CancelInvoke(nameof(UpdateUI));
        }

        private void OnDestroy()
        {
            CancelInvoke(nameof(UpdateUI));
        }

        public void UpdateUI()
        {
            if(TwitchOAuth.Instance == null)
                return;
            
            TwitchOAuth tw      = TwitchOAuth.Instance;
            bool        ready   = tw.Ready();

            // update profile name
            uiTextProfileName.text = tw._username;
            if(tw._profilePicture != null)
            {
                // update profile image
                uiImageProfilePicture.sprite = tw._profilePicture;
            }
            
            // The connect panel needs the client ready, not identified and not running; the user
            // panel needs identified and ready; the running panel follows isRunning alone, so it
            // can show alongside either.
            ConnectPanel.SetActive(!tw.isIdentified & ready & !tw.isRunning);
            userPanel.SetActive(tw.isIdentified & ready);

            runningPanel.SetActive(tw.isRunning);
        }

        public void Button_Connect()
        {
            if(TwitchOAuth.Instance == null)
                return;
            
            TwitchOAuth.Instance.Connect();
        }

        public void ShowSettingsPanel()
        {
            twitchSettings.SetActive(!twitchSettings.activeSelf);
            
            if (twitchSettings.activeSelf)
            {
                // The WithoutNotify setters load the current values without firing the controls'
                // change listeners.
                toggle_AutoLogin.SetIsOnWithoutNotify(TwitchOAuth.Instance.AutoLogin);
                inputField_VoteTime.SetTextWithoutNotify(ChaosModeManager.instance.StartVoteTime.ToString());
            }
        }

        public void SetVoteTime(string time)
        {
            var t = int.Parse(time);
            
            // Values below 1 are ignored: "0" changes nothing, while "30" sets 30 and stores it
            // under Twitch_VoteTime.
            if (t < 1) return;
            
            ChaosModeManager.instance.StartVoteTime = t;
            PlayerPrefs.SetInt("Twitch_VoteTime", t);
        }

        public void SetAutoLogin(bool auto)
        {
            TwitchOAuth.Instance.AutoLogin = auto;
            PlayerPrefs.SetInt("Twitch_AutoLogin", auto ? 1 : 0);
        }
    }
}
