/*
 * Connects the settings menu's controls to SettingsManager and its stored values. Start runs one
 * SetUp method per control group, filling each control from the stored settings. The dropdowns use
 * SetValueWithoutNotify, so filling them does not echo back through their change handlers. The
 * public Set methods are the controls' event handlers, and each forwards the chosen value to
 * SettingsManager. Dropdown indexes become values through parallel lists in this class. A language
 * change rebuilds every localized dropdown. Escape closes the keybindings subpanel first and then
 * the main panel. Closing hands control back to the pause panel or the main menu. The remaining
 * methods tween arbitrary panels open and closed by scale.
 */
namespace SoltaVex.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    using SoltaVex.Citizens.Managers;
    using SoltaVex.Citizens.LocalizationSystem;
    using SoltaVex.Citizens.Managers.SoundManager;

    using SoltaVex.Citizens;

    public class UI_SettingsPanel : MonoBehaviour
    {
        [SerializeField]
        private List<Resolution> resolutions = new List<Resolution>();
        /// <summary>
        /// Localization keys; the dropdown index goes unchanged to SettingsManager.SetQuality, and
        /// the shown value is read back from QualitySettings.GetQualityLevel, so position i here
        /// labels quality level i.
        /// </summary>
        private readonly List<string> qualityList = new List<string>() { "HIGH", "MEDIUM", "LOW" };
        /// <summary>
        /// SetUpFrameRate shows the 9999 entry as the localized "Text_Unlimited" text, and
        /// SetFrameRate sends the list value for the chosen index.
        /// </summary>
        private readonly List<int> frameRateList = new List<int>() { 60, 90, 120, 144, 9999 }; //Using 9999 as the unlimited framerate
        /// <summary>
        /// Positions 0, 1 and 2 match the index mapping in SetUpFullScreen and SetFullScreen.
        /// </summary>
        private readonly List<string> windowList = new List<string>() { "UI_MENU_FULLSCREEN", "UI_MENU_BORDERLESS", "UI_MENU_WINDOWED" };
        /// <summary>
        /// Parallel to corpsePersistenceListValues, and both hold seven entries; label i pairs with
        /// value i.
        /// </summary>
        private readonly List<string> corpsePersistenceList = new List<string>() { "UI_Instant", "UI_5sec", "UI_30sec", "UI_60sec", "UI_5min", "UI_10min", "UI_Never" };
        /// <summary>
        /// Seconds per option; for example, index 4 ("UI_5min") sends 300.
        /// </summary>
        private readonly List<int> corpsePersistenceListValues = new List<int>() { 0, 5, 30, 60, 300, 600, 9999 }; // Aadded 9999 to maintain consistency with unlimited framerate.
        /// <summary>
        /// Filled by SetUpLocalizations in the same order as LocalizationManager.Localizations, so
        /// its index is also the language index.
        /// </summary>
        private readonly List<string> languagesList = new List<string>();

        //SOUND SETTINGS
        [Header("Sound Settings")]
        [SerializeField] Slider masterSlider;
        [SerializeField] Slider musicSlider;
        [SerializeField] Slider sfxSlider;

        //VIDEO SETTINGS
        [Header("Video Settings")]
        [SerializeField] TMP_Dropdown windowDropdown;
        [SerializeField] TMP_Dropdown resolutionsDropdown;
        [SerializeField] TMP_Dropdown frameRateDropdown;
        [SerializeField] TMP_Dropdown qualityDropdown;
        [SerializeField] Toggle vsyncToggle;
        [SerializeField] Toggle destructionPhysicsToggle;

        //MISC
        [Header("Miscellaneous")]
        [SerializeField] TMP_Dropdown languagesDropdown;
        [SerializeField] Toggle camBorderMovement;
        [SerializeField] Slider camSpeedSlider;
        [SerializeField] Toggle cursorLock;
        [SerializeField] TMP_Dropdown corpsePersistenceDropdown;

        //UI
        [Header("UI")]
        [SerializeField] GameObject raycastBlocker;
        [SerializeField] GameObject mainPanel;
        [SerializeField] GameObject kbPanel;
        [SerializeField] CanvasGroup canvasForHide;

        private void Start()
        {

            // Without SettingsManager nothing is filled in and the Escape handler is never
            // subscribed.
            if (SettingsManager.Instance == null)
            {
                return;
            }

            SetUpSounds();
            SetUpResolutions();
            SetUpQuality();
            SetUpVsync();
            SetUpDestructionPhysics();
            SetUpFrameRate();
            SetUpFullScreen();
            SetUpLocalizations();

            SetUpGameplaySettings();
            SetUpCorpsePersistence();

            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        //--------------------------------------------------
        //Sound  Settings
        //--------------------------------------------------


        private void SetUpSounds()
        {
            // Assigning value directly, unlike SetValueWithoutNotify, raises each slider's change
            // event, so any handler wired to these sliders also runs here.
            masterSlider.value = SettingsManager.Instance.MasterVolume;
            musicSlider.value = SettingsManager.Instance.MusicVolume;
            sfxSlider.value = SettingsManager.Instance.EffectsVolume;
        }


        public void SetMasterSound(float value)
        {
            SettingsManager.Instance.SetMasterVolume(value);
        }

        public void SetMusicSound(float value)
        {
            SettingsManager.Instance.SetMusicVolume(value);
        }

        public void SetSFXSound(float value)
        {
            SettingsManager.Instance.SetSFXVolume(value);

            // Plays the ButtonHover clip on every SFX change, after the new volume has been
            // applied.
            SoundManager.Instance.Play(SoundLibrary.Instance.ButtonHover);
        }


        //--------------------------------------------------
        //Resolution Settings
        //--------------------------------------------------

        private void SetUpResolutions()
        {
            // Cleared first because SetLanguage calls this again and the list would otherwise
            // grow.
            resolutions.Clear();
            Resolution[] resolutionsRaw = Screen.resolutions;
            // Reverses Screen.resolutions in place, so the dropdown lists them in the opposite
            // order.
            Array.Reverse(resolutionsRaw);
            resolutionsDropdown.ClearOptions();

            List<string> resolutionsStr = new List<string>();
            int currentResolution = 0;
            for (int i = 0; i < resolutionsRaw.Length; i++)
            {
                string resolutionText = resolutionsRaw[i].width.ToString() + "x" + resolutionsRaw[i].height.ToString();
                // Modes that differ only in refresh rate share a width x height label and collapse
                // to the first one met after the reversal; for example, 1920x1080 at 60 Hz and at
                // 144 Hz appear once.
                if (!resolutionsStr.Contains(resolutionText))
                {
                    resolutionsStr.Add(resolutionText);
                    resolutions.Add(resolutionsRaw[i]);

                    if (SettingsManager.Instance != null && resolutionsRaw[i].width == SettingsManager.Instance.Width && resolutionsRaw[i].height == SettingsManager.Instance.Height)
                    {
                        // Index in the de-duplicated list, which matches the dropdown; if no size
                        // matches the stored one, option 0 is shown.
                        currentResolution = resolutions.Count - 1;
                    }
                }
            }

            resolutionsDropdown.AddOptions(resolutionsStr);
            resolutionsDropdown.SetValueWithoutNotify(currentResolution);
            resolutionsDropdown.RefreshShownValue();
        }


        public void SetResolutions(int resolutionsIndex)
        {
            // Passes the Resolution kept for that size, including whichever refresh rate was met
            // first.
            SettingsManager.Instance.SetResolution(resolutions[resolutionsIndex]);
        }

        //--------------------------------------------------
        //Frame Rate
        //--------------------------------------------------

        private void SetUpFrameRate()
        {
            frameRateDropdown.ClearOptions();

            List<string> frameRateStringList = new List<string>();

            foreach (int item in frameRateList)
            {
                if (item == 9999)
                {
                    frameRateStringList.Add(LocalizationManager.instance.GetText("Text_Unlimited"));
                }
                else
                {
                    frameRateStringList.Add(item.ToString());
                }
            }

            frameRateDropdown.AddOptions(frameRateStringList);
            // Selects the option whose list value equals the stored frame rate.
            frameRateDropdown.SetValueWithoutNotify(frameRateList.IndexOf(SettingsManager.Instance.FrameRate));
        }


        public void SetFrameRate(int index)
        {
            SettingsManager.Instance.SetFrameRate(frameRateList[index]);
        }

        //--------------------------------------------------
        //Quality Settings
        //--------------------------------------------------

        private void SetUpQuality()
        {
            qualityDropdown.ClearOptions();


            List<string> localizedQualityList = new List<string>();

            foreach (string item in qualityList)
            {
                localizedQualityList.Add(LocalizationManager.instance.GetText(item));
            }

            qualityDropdown.AddOptions(localizedQualityList);

            // The shown value is read from Unity's quality settings rather than from
            // SettingsManager.
            qualityDropdown.SetValueWithoutNotify(QualitySettings.GetQualityLevel());
        }


        public void SetQuality(int index)
        {
            SettingsManager.Instance.SetQuality(index);
        }

        //--------------------------------------------------
        //Vsync
        //--------------------------------------------------

        private void SetUpVsync()
        {
            // Setting isOn raises the toggle's change event, unlike the dropdowns'
            // SetValueWithoutNotify.
            vsyncToggle.isOn = SettingsManager.Instance.Vsync;
        }


        public void SetVsync(bool value)
        {
            SettingsManager.Instance.SetVsync(value);
        }

        //--------------------------------------------------
        //Destruction Physics
        //--------------------------------------------------

        private void SetUpDestructionPhysics()
        {
            destructionPhysicsToggle.isOn = SettingsManager.Instance.DestructionPhysics;
        }


        public void SetDestructionPhysics(bool value)
        {
            SettingsManager.Instance.SetDestructionPhysics(value);
        }

        //--------------------------------------------------
        //Fullscreen / Windowed
        //--------------------------------------------------

        private void SetUpFullScreen()
        {
            windowDropdown.ClearOptions();

            List<string> localizedWindowsList = new List<string>();

            foreach (string item in windowList)
            {
                localizedWindowsList.Add(LocalizationManager.instance.GetText(item));
            }

            windowDropdown.AddOptions(localizedWindowsList);

            bool fullscreen = SettingsManager.Instance.FullScreen;
            bool windowed = SettingsManager.Instance.Windowed;

            // Same indexes as SetFullScreen: 0 fullscreen, 1 borderless, 2 windowed.
            if (!fullscreen && windowed)
            {
                // The stored pair of flags maps back to the dropdown; when both flags are false no
                // branch matches and the dropdown keeps its current value.
                windowDropdown.SetValueWithoutNotify(2);
            }
            else if (fullscreen && windowed)
            {
                windowDropdown.SetValueWithoutNotify(1);
            }
            else if (fullscreen && !windowed)
            {
                windowDropdown.SetValueWithoutNotify(0);
            }
        }


        public void SetFullScreen(int val)
        {
            // Example: 0 gives fullscreen only, 1 sets both flags (borderless), 2 gives windowed
            // only.
            bool windowed = val == 1 || val == 2;
            bool fullscreen = val == 0 || val == 1;

            SettingsManager.Instance.SetWindowed(windowed);
            SettingsManager.Instance.SetFullscreen(fullscreen);
        }

        //--------------------------------------------------
        //Localizations
        //--------------------------------------------------

        private void SetUpLocalizations()
        {
            // The language dropdown is optional; without it this step does nothing.
            if (languagesDropdown)
            {
                languagesDropdown.ClearOptions();
                languagesList.Clear();

                foreach (Localization item in LocalizationManager.instance.Localizations)
                {
                    languagesList.Add(item.LanguageName);
                }

                List<string> menu_languagesList = new List<string>();
                foreach (string item in languagesList)
                {
                    // The key is "menu_" plus the file name without ".xml"; when the lookup
                    // returns "TRANSLATION MISSING!", the bare file name is shown instead.
                    string languageName = LocalizationManager.instance.GetText("menu_" + item.Replace(".xml", ""));
                    if (languageName == "TRANSLATION MISSING!")
                    {
                        languageName = item.Replace(".xml", "");
                    }
                    menu_languagesList.Add(languageName);
                }

                languagesDropdown.AddOptions(menu_languagesList);

                // Works because menu_languagesList was built in the same order as Localizations.
                languagesDropdown.SetValueWithoutNotify(LocalizationManager.instance.GetLangIndex());
            }
        }


        public void SetLanguage(int index)
        {
            // After switching language, every dropdown with localized text is rebuilt; the sound
            // sliders are not, since they carry no text.
            LocalizationManager.instance.SetAndSaveLanguage(index);

            SetUpResolutions();
            SetUpQuality();
            SetUpVsync();
            SetUpDestructionPhysics();
            SetUpFrameRate();
            SetUpFullScreen();
            // This also rebuilds the language dropdown that raised this call;
            // SetValueWithoutNotify keeps that from calling SetLanguage again.
            SetUpLocalizations();

            //MISC
            SetUpGameplaySettings();
            SetUpCorpsePersistence();
        }

        //--------------------------------------------------
        //Misc Gameplay
        //--------------------------------------------------

        private void SetUpGameplaySettings()
        {
            // Each gameplay control is optional, so each is filled only if assigned.
            if (SettingsManager.Instance == null)
            {
                return;
            }

            if (camSpeedSlider != null)
            {
                camSpeedSlider.value = SettingsManager.Instance.CamSpeedValue;
            }

            if (camBorderMovement != null)
            {
                camBorderMovement.isOn = SettingsManager.Instance.CamBorderMovement;
            }

            if (cursorLock != null)
            {
                cursorLock.isOn = SettingsManager.Instance.CursorLock;
            }
        }


        public void SetCamSpeedValue(float value)
        {
            SettingsManager.Instance.SetCamSpeedValue(value);
        }


        public void SetCamBorderMovement(bool value)
        {
            SettingsManager.Instance.SetCamBorderMovement(value);
        }

        public void SetCursorLock(bool value)
        {
            SettingsManager.Instance.SetCursorLock(value);
        }


        //Corpses
        private void SetUpCorpsePersistence()
        {
            corpsePersistenceDropdown.ClearOptions();

            List<string> localizedCorpsePersistenecList = new List<string>();

            foreach (string item in corpsePersistenceList)
            {
                localizedCorpsePersistenecList.Add(LocalizationManager.instance.GetText(item));
            }

            corpsePersistenceDropdown.AddOptions(localizedCorpsePersistenecList);
            // Selects the option whose seconds value equals the stored setting.
            corpsePersistenceDropdown.SetValueWithoutNotify(corpsePersistenceListValues.IndexOf(SettingsManager.Instance.CorpsePersistence));
        }


        public void SetCorspePersistence(int index)
        {
            SettingsManager.Instance.SetCorpsePersistence(corpsePersistenceListValues[index]);
            // Saves the new seconds and then broadcasts them, so listeners get the value without
            // reading SettingsManager.
            ActionsManager.instance.Ui.CallOnCorpsePersistenceChange(corpsePersistenceListValues[index]);
        }


        //--------------------------------------------------
        //UI Functions
        //--------------------------------------------------

        public void ShowPanel()
        {
            mainPanel.SetActive(true);
            raycastBlocker.SetActive(true);
            // Fades canvasForHide out while the settings are open; HidePanel fades it back to 1.
            FadeCanvas(0);
        }

        public void HidePanel()
        {
            mainPanel.SetActive(false);
            raycastBlocker.SetActive(false);
            kbPanel.SetActive(false);
            FadeCanvas(1);

            // BuildingsManager.instance being set is treated as being inside a level: there,
            // closing reopens the pause panel, and otherwise the main menu is shown.
            if (BuildingsManager.instance != null)
            {
                UI_PausePanel.instance.EnablePausePanel();
            }
            else
            {
                UI_MainMenu.instance.ShowMainMenu();
            }
        }

        private void HideKeybindingsPanel()
        {
            kbPanel.SetActive(false);
            mainPanel.SetActive(true);
        }

        private void FadeCanvas(int value)
        {
            if (canvasForHide == null)
            {
                return;
            }

            // Cancelling first stops an earlier fade from running alongside this one when the
            // panel is shown and hidden in quick succession.
            LeanTween.cancel(canvasForHide.gameObject);
            LeanTween.alphaCanvas(canvasForHide, value, 0.4f);
        }

        public void OpenPanel(GameObject _object)
        {
            // Each open or close cancels the object's running tweens before scaling over 0.2
            // seconds with a bounce ease.
            LeanTween.cancel(_object);
            LeanTween.scaleX(_object, 1f, .2f).setEaseInOutBounce();
        }

        public void ClosePanel(GameObject _object)
        {
            LeanTween.cancel(_object);
            LeanTween.scaleX(_object, 0f, .2f).setEaseInOutBounce();
        }

        public void TogglePanel(GameObject _object)
        {
            // Acts only at a scale of exactly 0 or 1, so presses made mid-tween are ignored.
            if (_object.transform.localScale.x == 0)
            {
                OpenPanel(_object);
            }
            else if (_object.transform.localScale.x == 1)
            {
                ClosePanel(_object);
            }


        }

        public void TogglePanelY(GameObject _object)
        {
            if (_object.transform.localScale.y == 0)
            {
                OpenPanelY(_object);
            }
            else if (_object.transform.localScale.y == 1)
            {
                ClosePanelY(_object);
            }
        }

        public void ClosePanelY(GameObject _object)
        {
            LeanTween.cancel(_object);
            LeanTween.scaleY(_object, 0, .2f).setEaseInOutBounce();
        }

        public void OpenPanelY(GameObject _object)
        {
            LeanTween.cancel(_object);
            LeanTween.scaleY(_object, 1, .2f).setEaseInOutBounce();
        }

        public void TogglePanelXY(GameObject _object)
        {
            // Decides from the y scale alone, while the open and close methods tween both axes.
            if (_object.transform.localScale.y == 0)
            {
                OpenPanelXY(_object);
            }
            else if (_object.transform.localScale.y == 1)
            {
                ClosePanelXY(_object);
            }
        }
        public void ClosePanelXY(GameObject _object)
        {
            LeanTween.cancel(_object);
            LeanTween.scaleY(_object, 0, .2f).setEaseInOutBounce();
            LeanTween.scaleX(_object, 0, .2f).setEaseInOutBounce();
        }

        public void OpenPanelXY(GameObject _object)
        {
            LeanTween.cancel(_object);
            LeanTween.scaleY(_object, 1, .2f).setEaseInOutBounce();
            LeanTween.scaleX(_object, 1, .2f).setEaseInOutBounce();
        }

        public void ResetkeyBindings()
        {
            SettingsManager.Instance.ResetKeyBindings();
        }

        //--------------------------------------------------
        //Input Handling
        //--------------------------------------------------

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // Only Escape is handled here; the first press closes the keybindings subpanel back to
            // the main panel, and a further press closes the whole menu.
            if (keyCode != KeyCode.Escape)
            {
                return;
            }
            if (kbPanel.activeSelf)
            {
                HideKeybindingsPanel();
            }
            else if (mainPanel.activeSelf)
            {
                HidePanel();
            }
        }
    }
}
