/*
 * Builds the mods screen and the stream-vote panel by slash paths. ModUi creates each object along
 * a path, ModView adds a component to the last one, and ModButton adds a Button whose listeners
 * run in the order given. Mods and Twitch each create their controls, bind them to panel methods,
 * hand them to the panel component, and then deactivate the parts that start hidden.
 */
using Host.Content;
using SoltaVex.Citizens;
using SoltaVex.Citizens.MainMenu;
using SoltaVex.Twitch;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static partial class Menu
    {
        static partial void ModScreens()
        {
            Mods();
            Twitch();
        }

        /// <summary>
        /// A UI object (RectTransform on every part of the path) with a new component.
        /// </summary>
        static T ModView<T>(string path) where T : Component
        {
            // ModUi makes every ancestor first, so the component lands on the last object of the
            // path; for "Canvas/Mods" that is the Mods object under Canvas.
            return ModUi(path).AddComponent<T>();
        }

        static GameObject ModUi(string path)
        {
            // Each prefix goes to Kit.Ui in turn, shortest first: "Canvas/Mods/createPanel" calls
            // it with "Canvas", "Canvas/Mods" and the full path, and the last result is returned.
            // Split yields at least one part, so the loop runs at least once.
            string[] parts = path.Split('/');
            GameObject go = null;
            for (int i = 1; i <= parts.Length; i++)
            {
                go = Kit.Ui(string.Join("/", parts, 0, i));
            }
            return go;
        }

        /// <summary>
        /// A button whose click runs the listeners in order, as a scene's button holds them.
        /// </summary>
        static Button ModButton(string path, params UnityAction[] onClick)
        {
            var button = ModView<Button>(path);
            foreach (UnityAction action in onClick)
            {
                // UnityEvent listeners run in the order they were added, so the first action
                // passed runs first on a click.
                button.onClick.AddListener(action);
            }
            return button;
        }

        /// <summary>
        /// The mods screen (ModCreatePanel with WorkshopSupport): the list of installed mods, the
        /// create/update form with the file browser buttons, and the upload log.
        /// </summary>
        static void Mods()
        {
            const string at = "Canvas/Mods/";
            var menu = Kit.Obj("Canvas/MainMenu").GetComponent<UI_MainMenu>();
            var panel = ModView<ModCreatePanel>("Canvas/Mods");
            ModUi(at + "modListPanel");
            ModUi(at + "createPanel");
            var title = ModView<TMP_InputField>(at + "createPanel/modTitle");
            var description = ModView<TMP_InputField>(at + "createPanel/modDescription");
            // Any edit to the title or the description rechecks the save buttons; the typed text
            // itself is ignored.
            title.onValueChanged.AddListener(_ => panel.CheckSaveButtons());
            description.onValueChanged.AddListener(_ => panel.CheckSaveButtons());
            // The controls built above and inline here go to the panel in one call, and each save
            // or create button is bound to its panel method as it is built.
            Prefabs.Part<ModCreatePanel>(panel.gameObject, new
            {
                modListPanel = Kit.Obj(at + "modListPanel"),
                listElementPrefab = Prefabs.ModRow,
                listElementContainer = ModUi(at + "modListPanel/Rows").transform,
                createPanel = Kit.Obj(at + "createPanel"),
                WorkshopSupport = Prefabs.Part<WorkshopSupport>(panel.gameObject),
                modTitle = title,
                modDescription = description,
                modContentPath = ModView<TextMeshProUGUI>(at + "createPanel/modContentPath"),
                modImagePath = ModView<TextMeshProUGUI>(at + "createPanel/modImagePath"),
                saveButton_Title = ModButton(at + "createPanel/saveButton_Title", panel.Save_Title),
                saveButton_Description = ModButton(at + "createPanel/saveButton_Description", panel.Save_Description),
                saveButton_ContentPath = ModButton(at + "createPanel/saveButton_ContentPath", panel.Save_ContentPath),
                saveButton_ImagePath = ModButton(at + "createPanel/saveButton_ImagePath", panel.Save_ImagePath),
                createNewButton = ModButton(at + "createPanel/createNewButton", panel.CreateNewButton),
                createTitle = ModView<TextMeshProUGUI>(at + "createPanel/createTitle"),
                LogPanel = ModUi(at + "LogPanel"),
                LogText = ModView<TextMeshProUGUI>(at + "LogPanel/LogText"),
            });
            ModButton(at + "createPanel/BrowseContent", panel.ChangeContentPath);
            ModButton(at + "createPanel/BrowseImage", panel.ChangeImagePath);
            ModButton(at + "createPanel/Back", panel.OpenPanel);
            ModButton(at + "modListPanel/CreateNew", panel.CreateNewPanel);
            ModButton(at + "modListPanel/Close", panel.Close, menu.ShowMainMenu);
            GameObject log = Kit.Obj(at + "LogPanel");
            // OK hides the log first and then reopens the panel.
            ModButton(at + "LogPanel/OK", () => log.SetActive(false), panel.OpenPanel);
            // The log and then the whole screen are hidden only after all wiring, so the mods
            // screen starts closed until the Mods button below opens it and hides the main menu.
            log.SetActive(false);
            Kit.Obj("Canvas/Mods").SetActive(false);
            ModButton("Canvas/MainMenu/mainMenuButtons/Button_Mods", panel.OpenPanel, menu.HideMainMenu);
        }

        /// <summary>
        /// The stream-vote panel (UI_Twitch): connect, the signed-in user, and the settings with
        /// the vote time and auto login.
        /// </summary>
        static void Twitch()
        {
            const string at = "Canvas/Twitch/";
            var twitch = ModView<UI_Twitch>("Canvas/Twitch");
            var autoLogin = ModView<Toggle>(at + "twitchSettings/toggle_AutoLogin");
            var voteTime = ModView<TMP_InputField>(at + "twitchSettings/inputField_VoteTime");
            // Auto login is passed on each toggle change, but the vote time only when editing
            // ends, not on each keystroke.
            autoLogin.onValueChanged.AddListener(twitch.SetAutoLogin);
            voteTime.onEndEdit.AddListener(twitch.SetVoteTime);
            ModButton(at + "ConnectPanel/Connect", twitch.Button_Connect);
            ModButton(at + "Settings", twitch.ShowSettingsPanel);
            // ConnectPanel, userPanel and twitchSettings already exist from the child controls
            // built above, so Kit.Obj finds them; runningPanel has no child here and is made with
            // ModUi.
            Kit.Set(twitch, new
            {
                uiImageProfilePicture = ModView<Image>(at + "userPanel/uiImageProfilePicture"),
                uiTextProfileName = ModView<TextMeshProUGUI>(at + "userPanel/uiTextProfileName"),
                ConnectPanel = Kit.Obj(at + "ConnectPanel"),
                runningPanel = ModUi(at + "runningPanel"),
                userPanel = Kit.Obj(at + "userPanel"),
                twitchSettings = Kit.Obj(at + "twitchSettings"),
                toggle_AutoLogin = autoLogin,
                inputField_VoteTime = voteTime,
            });
            // Only the settings part starts hidden; the Settings button calls ShowSettingsPanel
            // for it.
            Kit.Obj(at + "twitchSettings").SetActive(false);
        }
    }
}
