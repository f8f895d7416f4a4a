/*
 * Controls the main menu as a singleton. On start it applies demo-mode visibility rules, hooks the
 * save-loaded event to refresh gold, patch notes and version, and schedules a first refresh of
 * gold and version 0.5 s later. Patch notes appear only when the current app version differs from
 * the last recorded one. Showing them hides the menu UI, and HidePatchNotes brings back the menu,
 * its buttons and the camera. Button methods open external pages through the system browser or the
 * Steam overlay.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Citizens.Managers.SoundManager;
using Steamworks;

namespace SoltaVex.Citizens
{
    public class UI_MainMenu : MonoBehaviour
    {
        /// <summary>
        /// Awake keeps the first instance; any later copy destroys its own GameObject.
        /// </summary>
        public static UI_MainMenu instance;
        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private GameObject mainMenuUI;
        [SerializeField]
        private GameObject mainMenuButtons;
        [SerializeField]
        private TMP_Text goldText;
        [SerializeField]
        private TMP_Text gameVersion;

        [SerializeField]
        private GameObject patchNotes;
        [SerializeField]
        private TMP_Text patchNotes_Text;
        private TextAsset patchNotesFile;

        [SerializeField]
        private List<GameObject> demo_DisableObject = new List<GameObject>();

        [SerializeField]
        private List<GameObject> demo_EnableObject = new List<GameObject>();

        [SerializeField]
        private List<Button> demo_ButtonForDisable = new List<Button>();



        [SerializeField] private string discordLink = "https://discord.example/invite";
        [SerializeField] private string roadmapLink = "http://studio.example/Warlords-Roadmap/";
        [SerializeField] private string wishlistLink = "http://studio.example/Warlords-Roadmap/";
        [SerializeField] private string steamGamesLink = "https://store.steampowered.com/search/?developer=Example%20Studio";
        [SerializeField] private uint WBSGameID = 0;

        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }
        void Start()
        {
            CheckDemo();
            // The callback is removed in OnDestroy, so a destroyed menu no longer receives
            // save-loaded events.
            ActionsManager.instance.Game.OnSaveLoadedCallback += UpdateMenu;
            // Invoke finds methods by their string name, so renaming UpdateGold or
            // UpdateGameVersion silently stops these delayed calls.
            Invoke("UpdateGold",0.5f);
            Invoke("UpdateGameVersion", 0.5f);
        }
        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnSaveLoadedCallback -= UpdateMenu;
        }

        /// <summary>
        /// Runs on each save load; this is the only path that checks for patch notes.
        /// </summary>
        void UpdateMenu()
        {
            UpdateGold();
            CheckPatchNotes();
            UpdateGameVersion();
        }
        public void UpdateGameVersion()
        {
            gameVersion.text = "Ver " + Application.version;
        }

        public void UpdateGold()
        {
            // The gold amount is read from the resources manager and formatted by NumberConverter
            // before display.
            goldText.text = NumberConverter.ConvertNumber(ResourcesManager.instance.GetGoldAmount());
        }

        /// <summary>
        /// The camera and the button group are re-enabled too, because EnableCamera(false) may have
        /// hidden the camera and the buttons may be off.
        /// </summary>
        public void ShowMainMenu()
        {
            EnableCamera(true);
            mainMenuUI.SetActive(true);
            mainMenuButtons.SetActive(true);
        }
        /// <summary>
        /// Only the root menu UI is hidden; the camera and button group keep their state.
        /// </summary>
        public void HideMainMenu()
        {
            mainMenuUI.SetActive(false);
        }
        public void EnableCamera(bool enable)
        {
            mainCamera.gameObject.SetActive(enable);
        }
        public void Button_Exit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Acts only in demo mode, where it hides, shows or disables the listed objects; otherwise
        /// the scene stays as authored.
        /// </summary>
        private void CheckDemo()
        {
            if (!GameplayManager.instance.Demo)
            {
                return;
            }

            foreach (var item in demo_DisableObject)
            {
                item.SetActive(false);
            }
            foreach (var item in demo_EnableObject)
            {
                item.SetActive(true);
            }
            foreach (var item in demo_ButtonForDisable)
            {
                item.interactable = false;
            }
        }
        public void Button_Wishlist()
        {
            Application.OpenURL(wishlistLink);
        }
        public void Button_RoadMap()
        {
            Application.OpenURL(roadmapLink);
        }
        public void Button_Discord()
        {
            Application.OpenURL(discordLink);
        }
        /// <summary>
        /// Opens the page inside the Steam overlay instead of using Application.OpenURL like the
        /// other buttons.
        /// </summary>
        public void Button_SteamGames()
        {
            SteamFriends.ActivateGameOverlayToWebPage(steamGamesLink);
        }
        public void Button_SteamWBSPromo()
        {
            // WBSGameID is wrapped as an AppId_t to open that store page in the Steam overlay.
            SteamFriends.ActivateGameOverlayToStore(new AppId_t(WBSGameID), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }
        /// <summary>
        /// Equal current and last versions mean the notes were already seen, so nothing is shown.
        /// </summary>
        private void CheckPatchNotes()
        {
            if(BaseSaveManager.Instance.GetCurrentAppVersion() == BaseSaveManager.Instance.GetLastAppVersion()) 
            {
                return;
            }

            ShowPatchNotes();
        }

        private void ShowPatchNotes()
        {
            // The notes are read synchronously from StreamingAssets; File.ReadAllText throws if
            // the file is missing.
            string messageText = File.ReadAllText(Application.streamingAssetsPath + "/PatchNotes.txt");
            patchNotesFile = new TextAsset(messageText);
            if (patchNotesFile == null)
            {
                return;
            }

            // The menu UI is hidden while notes are shown, but the camera stays on.
            patchNotes.SetActive(true);
            HideMainMenu();

            patchNotes_Text.text = patchNotesFile.text;
            
        }

        public void HidePatchNotes()
        {
            patchNotes.SetActive(false);
            ShowMainMenu();
        }
    }
}
