/*
 * Builds the profile screen and the settings screen with its key-bindings panel, and offers
 * SettingsPanel so the same controls can be built at another path. The nested Pk helpers create
 * each object along a path before adding a component, attach click listeners and localized labels,
 * and set dropdown captions and slider ranges. Each screen follows the same order: controls first,
 * then the panel component that receives them, then listeners bound to that component, and last
 * the deactivation of the parts that start hidden.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static partial class Menu
    {
        static partial void ProfileScreens()
        {
            Profiles();
            Settings();
        }

        /// <summary>
        /// The profile screen: the current profile, five profile rows, the create and delete panels
        /// and the menu button that opens it.
        /// </summary>
        static void Profiles()
        {
            const string P = "Canvas/Profiles/panel/";
            var rows = new List<UI_SaveProfil>();
            // Five rows, Profile0 to Profile4, each with its own panel, title, select button and
            // delete button; the list keeps that order, matching the index the buttons pass below.
            for (int i = 0; i < 5; i++)
            {
                string row = P + "ChoicePanel/Profile" + i;
                rows.Add(Pk.Add<UI_SaveProfil>(row, new
                {
                    panel = Pk.Ui(row + "/panel"),
                    title = Pk.Add<TextMeshProUGUI>(row + "/panel/title"),
                    button = Pk.Add<Button>(row + "/panel/button"),
                    deleteButtonObject = Pk.Ui(row + "/panel/deleteButtonObject"),
                    deleteButton = Pk.Add<Button>(row + "/panel/deleteButtonObject/deleteButton"),
                }));
            }
            // The panel component gets the rows and its parts before any listener is bound, since
            // those listeners call its methods.
            var p = Pk.Add<UI_PlayerProfiles>("Canvas/Profiles", new
            {
                profiles = rows,
                panel = Pk.Ui(P.TrimEnd('/')),
                LoadingPanel = Pk.Ui("Canvas/Profiles/LoadingPanel"),
                currentProfile = Pk.Add<TextMeshProUGUI>("Canvas/Profiles/currentProfile"),
                ChoicePanel = Pk.Ui(P + "ChoicePanel"),
                CreateNewButtonObject = Pk.Ui(P + "ChoicePanel/CreateNewButtonObject"),
                CreateNewPanel = Pk.Ui(P + "CreateNewPanel"),
                CreateNewButton = Pk.Add<Button>(P + "CreateNewPanel/CreateNewButton"),
                createNewConditionText = Pk.Add<TextMeshProUGUI>(P + "CreateNewPanel/createNewConditionText"),
                inputField = Pk.Add<TMP_InputField>(P + "CreateNewPanel/inputField"),
                DeleteProfilePanel = Pk.Ui(P + "DeleteProfilePanel"),
            });
            for (int i = 0; i < 5; i++)
            {
                // A copy per pass: a lambda capturing i itself would share the one loop variable
                // and see 5 once the loop ends.
                int index = i;
                Pk.Button(P + "ChoicePanel/Profile" + i + "/panel/button", () => p.SelectProfile(index));
                Pk.Button(P + "ChoicePanel/Profile" + i + "/panel/deleteButtonObject/deleteButton", () => p.DeleteProfile(index));
            }
            // Each change of the new profile's name refreshes the create button with the current
            // text.
            Pk.Find<TMP_InputField>(P + "CreateNewPanel/inputField").onValueChanged.AddListener(p.RefreshCreateButton);
            // The string given to Pk.Button is a localization key for a Label child, not the label
            // text itself.
            Pk.Button(P + "ChoicePanel/CreateNewButtonObject", p.ShowCreateNewProfilePanel, "Text_NewProfile");
            Pk.Button(P + "ChoicePanel/Button_Close", p.HidePanel, "Text_Close");
            Pk.Button(P + "CreateNewPanel/CreateNewButton", p.CreateNewProfile, "Text_Create");
            Pk.Button(P + "CreateNewPanel/Button_Back", p.ShowPanel, "Text_Back");
            Pk.Label(P + "DeleteProfilePanel/Question", "Text_DeleteProfile");
            Pk.Button(P + "DeleteProfilePanel/Button_Confirm", p.ConfirmDelete, "Text_Delete");
            Pk.Button(P + "DeleteProfilePanel/Button_Cancel", p.CancelDelete, "Text_Cancel");
            Pk.Button("Canvas/MainMenu/mainMenuButtons/Button_Profiles", p.ShowPanel, "Text_Profiles");
            // Hiding the panel also hides ChoicePanel inside it, while currentProfile, which sits
            // directly under Canvas/Profiles, stays active.
            Pk.Hide(P.TrimEnd('/'), "Canvas/Profiles/LoadingPanel", P + "CreateNewPanel", P + "DeleteProfilePanel");
        }

        /// <summary>
        /// A settings panel at a path: its controls inside its mainPanel with their listeners, the
        /// raycast blocker and the key-bindings panel. The menu and the pause menu each hold one.
        /// </summary>
        public static UI_SettingsPanel SettingsPanel(string path)
        {
            // M is the mainPanel prefix; the raycast blocker and the key-bindings panel sit beside
            // mainPanel, directly under path.
            string M = path + "/mainPanel/";
            var c = new
            {
                masterSlider = Pk.Slider(M + "masterSlider", 0.0001f, 2f),
                musicSlider = Pk.Slider(M + "musicSlider", 0.0001f, 2f),
                sfxSlider = Pk.Slider(M + "sfxSlider", 0.0001f, 2f),
                windowDropdown = Pk.Dropdown(M + "windowDropdown"),
                resolutionsDropdown = Pk.Dropdown(M + "resolutionsDropdown"),
                frameRateDropdown = Pk.Dropdown(M + "frameRateDropdown"),
                qualityDropdown = Pk.Dropdown(M + "qualityDropdown"),
                vsyncToggle = Pk.Add<Toggle>(M + "vsyncToggle"),
                destructionPhysicsToggle = Pk.Add<Toggle>(M + "destructionPhysicsToggle"),
                languagesDropdown = Pk.Dropdown(M + "languagesDropdown"),
                camBorderMovement = Pk.Add<Toggle>(M + "camBorderMovement"),
                camSpeedSlider = Pk.Slider(M + "camSpeedSlider", 0.2f, 2f),
                cursorLock = Pk.Add<Toggle>(M + "cursorLock"),
                corpsePersistenceDropdown = Pk.Dropdown(M + "corpsePersistenceDropdown"),
                raycastBlocker = Pk.Ui(path + "/raycastBlocker"),
                mainPanel = Pk.Ui(M.TrimEnd('/')),
                kbPanel = Pk.Ui(path + "/kbPanel"),
            };
            // The anonymous object's members name the panel's fields, and the same controls are
            // then used to bind listeners to the panel's setters.
            var s = Pk.Add<UI_SettingsPanel>(path, c);
            c.masterSlider.onValueChanged.AddListener(s.SetMasterSound);
            c.musicSlider.onValueChanged.AddListener(s.SetMusicSound);
            c.sfxSlider.onValueChanged.AddListener(s.SetSFXSound);
            c.camSpeedSlider.onValueChanged.AddListener(s.SetCamSpeedValue);
            c.windowDropdown.onValueChanged.AddListener(s.SetFullScreen);
            c.resolutionsDropdown.onValueChanged.AddListener(s.SetResolutions);
            c.frameRateDropdown.onValueChanged.AddListener(s.SetFrameRate);
            c.qualityDropdown.onValueChanged.AddListener(s.SetQuality);
            c.languagesDropdown.onValueChanged.AddListener(s.SetLanguage);
            c.corpsePersistenceDropdown.onValueChanged.AddListener(s.SetCorspePersistence);
            c.vsyncToggle.onValueChanged.AddListener(s.SetVsync);
            c.destructionPhysicsToggle.onValueChanged.AddListener(s.SetDestructionPhysics);
            c.camBorderMovement.onValueChanged.AddListener(s.SetCamBorderMovement);
            c.cursorLock.onValueChanged.AddListener(s.SetCursorLock);
            return s;
        }

        /// <summary>
        /// The settings panel with its controls, the key-bindings panel (a button per binding) and
        /// the menu button that opens it.
        /// </summary>
        static void Settings()
        {
            const string M = "Canvas/Settings/mainPanel/", K = "Canvas/Settings/kbPanel/";
            UI_SettingsPanel s = SettingsPanel("Canvas/Settings");
            GameObject main = Kit.Obj(M.TrimEnd('/')), kb = Kit.Obj(K.TrimEnd('/'));
            Pk.Label(M + "Title", "Text_Settings");
            // Key bindings replace the main panel rather than open over it: one is shown as the
            // other is hidden, and Button_Back swaps them back.
            Pk.Button(M + "Button_KeyBindings", () => { kb.SetActive(true); main.SetActive(false); }, "Text_KeyBindings");
            Pk.Button(M + "Button_Close", s.HidePanel, "Text_Close");

            // GetFields returns the public fields of KeyBindings; each field gets a button object
            // under kbPanel at a path ending in the field's name, and keyFieldName holds the same
            // name.
            var keys = typeof(KeyBindings).GetFields().Select(f => Pk.Add<UI_KeyBindingsButton>(K + f.Name, new
            {
                keyFieldName = f.Name,
                keyText = Pk.Add<TextMeshProUGUI>(K + f.Name + "/keyText"),
            })).ToList();
            // Each button is found by k.name, the name of the object the component sits on, and a
            // click calls Edit.
            keys.ForEach(k => Pk.Button(K + k.name, k.Edit));
            Button reset = Pk.Button(K + "Button_Reset", s.ResetkeyBindings, "Text_Reset");
            // Reset runs ResetkeyBindings first and then each button's SetText in list order, so
            // every shown key is refreshed after the reset.
            keys.ForEach(k => reset.onClick.AddListener(k.SetText));
            Pk.Button(K + "Button_Back", () => { kb.SetActive(false); main.SetActive(true); }, "Text_Back");

            var menu = Kit.Obj("Canvas/MainMenu").GetComponent<UI_MainMenu>();
            // Opening settings shows the panel before hiding the main menu.
            Button open = Pk.Button("Canvas/MainMenu/mainMenuButtons/Button_Settings", s.ShowPanel, "Text_Settings");
            open.onClick.AddListener(menu.HideMainMenu);
            // Canvas/Settings itself stays active; only its main panel, key-bindings panel and
            // blocker start hidden.
            Pk.Hide(M.TrimEnd('/'), K.TrimEnd('/'), "Canvas/Settings/raycastBlocker");
        }

        /// <summary>
        /// Builders for the profile and settings screens: UI objects by path, buttons with their
        /// listener and a localized label, dropdowns showing their choice, sliders with a range.
        /// </summary>
        static class Pk
        {
            /// <summary>
            /// As in ModUi, Kit.Ui is called for each prefix, shortest first, so every ancestor
            /// exists, and the full path's object is returned.
            /// </summary>
            public static GameObject Ui(string path)
            {
                string[] parts = path.Split('/');
                GameObject go = null;
                for (int i = 1; i <= parts.Length; i++)
                {
                    go = Kit.Ui(string.Join("/", parts.Take(i)));
                }
                return go;
            }

            public static T Add<T>(string path, object values = null) where T : Component
            {
                // Ui runs first so every object on the path exists; values, when given, go to
                // Kit.Add with the new component.
                Ui(path);
                return Kit.Add<T>(path, values);
            }

            public static T Find<T>(string path) where T : Component
            {
                // Find adds nothing: GetComponent gives null when the object at path has no T.
                return Kit.Obj(path).GetComponent<T>();
            }

            public static Button Button(string path, UnityAction action, string key = null)
            {
                Button button = Add<Button>(path);
                button.onClick.AddListener(action);
                // With no key the button gets no Label child.
                if (key != null)
                {
                    Label(path + "/Label", key);
                }
                return button;
            }

            public static TMP_Text Label(string path, string key)
            {
                TMP_Text text = Add<TextMeshProUGUI>(path);
                // The TextMeshProUGUI is added before LocalizationText, which is given only the
                // key; the text component is returned.
                Add<LocalizationText>(path, new { key });
                return text;
            }

            public static TMP_Dropdown Dropdown(string path)
            {
                TMP_Dropdown dropdown = Add<TMP_Dropdown>(path);
                // The caption is a Label child, so the dropdown shows its current choice there.
                dropdown.captionText = Add<TextMeshProUGUI>(path + "/Label");
                return dropdown;
            }

            public static Slider Slider(string path, float min, float max)
            {
                Slider slider = Add<Slider>(path);
                slider.minValue = min;
                slider.maxValue = max;
                return slider;
            }

            public static void Hide(params string[] paths)
            {
                foreach (string path in paths)
                {
                    Kit.Obj(path).SetActive(false);
                }
            }
        }
    }
}
