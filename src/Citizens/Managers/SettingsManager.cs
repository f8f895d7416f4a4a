/*
 * Holds player settings as fields and applies them to the audio mixers, screen, quality, cursor
 * and camera. It persists them to PlayerPrefs and to two INI files. Awake keeps a single surviving
 * instance, loads the settings and key-bindings INI files when present, and LoadSettingsINI pushes
 * the loaded values through the same setters the UI uses. Each setter writes its field, applies it
 * and calls SaveSettings, which raises SettingsChanged at once and restarts a 0.5 s timer before
 * both INI files are rewritten, so a burst of changes gives one file write. Key bindings live in a
 * required KeyBindings component and are read and written through reflection over its public
 * fields.
 */
using SoltaVex.Citizens.ExternalAssets;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using System.Text;
using UnityEngine.Analytics;
using System;
using SoltaVex.Citizens.LocalizationSystem;
using System.Reflection;

namespace SoltaVex.Citizens.Managers
{
    [RequireComponent(typeof(KeyBindings))]
    public class SettingsManager : MonoBehaviour, ISettingsManager
    {
        /// <summary>
        /// Static interface handle; Awake sets it to the first instance and destroys later copies.
        /// </summary>
        public static ISettingsManager Instance;
        /// <summary>
        /// One parser serves both INI files, so every save clears it first to keep the two files
        /// from mixing.
        /// </summary>
        iniParser parser;

        /// <summary>
        /// SettingsChanged fires synchronously on each change, before the delayed file write.
        /// </summary>
        public delegate void OnSettingChanged();
        public OnSettingChanged SettingsChanged { get; set; }

        [SerializeField] KeyBindings keyBindings;

        /// <summary>
        /// After the decibel conversion in the setters, this range maps to about -80 dB at 0.0001
        /// and about +6 dB at 2.
        /// </summary>
        [UnityEngine.Range(0.0001f, 2f)]
        [SerializeField]
        float _musicVolume = 0.5f;
        [UnityEngine.Range(0.0001f, 2f)]
        [SerializeField]
        float _masterVolume = 0.5f;
        [UnityEngine.Range(0.0001f, 2f)]
        [SerializeField]
        float _effectsVolume = 0.5f;

        /// <summary>
        /// Quality index passed to QualitySettings.SetQualityLevel.
        /// </summary>
        int _quality;
        /// <summary>
        /// FullScreen and Windowed together pick the screen mode in GetFullScreenMode.
        /// </summary>
        bool _fullscreen = true;
        bool _windowed = true;
        int _width = 1920;
        int _height = 1080;
        int _frameRate = 60;
        bool _vsync = true;

        bool _destructionPhysics = true;

        [UnityEngine.Range(0.2f, 2f)]
        [SerializeField]
        float _camSpeedValue = 1f;

        [SerializeField]
        bool _camBorderMovement = true;
        [SerializeField]
        bool _tutorialsTips = true;
        [SerializeField]
        string _language = "";
        [SerializeField]
        bool _cheats;
        [SerializeField]
        bool _cursorLock;

        [SerializeField]
        int _corpsePersistence = 30;

        void Awake()
        {
            // These two lines run before the singleton check, so even a duplicate does them.
            Debug.developerConsoleVisible = false;
            Analytics.enabled = false;

            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            keyBindings = GetComponent<KeyBindings>();

            // Without the INI files the field defaults stay and nothing is applied here; key
            // bindings keep the component's own values.
            parser = new iniParser();
            if (parser.DoesExist(IniFiles.SETTINGS))
            {
                LoadSettingsINI();
            }
            if (parser.DoesExist(IniFiles.KEYBINDINGS))
            {
                LoadKaybindingsINI();
            }
            DebugSettings();

            // The manager survives scene loads, so settings persist across scenes.
            DontDestroyOnLoad(gameObject);
        }
        private void OnDestroy()
        {
            // Drops a settings write still waiting on the 0.5 s timer.
            CancelInvoke(nameof(SaveSettingsINI));
        }
       
        #region Audio
        public float MusicVolume
        {
            get => _musicVolume;
            set => SetMusicVolume(value);
        }
        public float MasterVolume
        {
            get => _masterVolume;
            set => SetMasterVolume(value);
        }
        public float EffectsVolume
        {
            get => _effectsVolume;
            set => SetSFXVolume(value);
        }
        public void SetMusicVolume(float value)
        {
            _musicVolume = value;
            // Mixer volumes are in decibels, computed as 20 * log10(linear): 0.5 gives about -6.02
            // dB, 1 gives 0 dB, and 2 about +6.02 dB.
            SoundManager.SoundManager.Instance.MusicAudioMixerGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(_musicVolume) * 20);
            PlayerPrefs.SetFloat("MusicVolume", _musicVolume);
            SaveSettings();
        }
        public void SetMasterVolume(float value)
        {
            _masterVolume = value;
            SoundManager.SoundManager.Instance.MasterVolumeAudioMixerGroup.audioMixer.SetFloat("MasterVolume", Mathf.Log10(_masterVolume) * 20);
            PlayerPrefs.SetFloat("MasterVolume", _masterVolume);
            SaveSettings();
        }
        public void SetSFXVolume(float value)
        {
            _effectsVolume = value;
            SoundManager.SoundManager.Instance.SFXAudioMixerGroup.audioMixer.SetFloat("SFXVolume", Mathf.Log10(_effectsVolume) * 20);
            PlayerPrefs.SetFloat("SFXVolume", _effectsVolume);
            SaveSettings();
        }
        #endregion
        #region Video
        public int Quality
        {
            get => _quality;
            set => SetQuality(value);
        }
        public bool FullScreen
        {
            get => _fullscreen;
            set => SetFullscreen(value);
        }
        public bool Windowed
        {
            get => _windowed;
            set => SetWindowed(value);
        }
        /// <summary>
        /// Read-only; these change only through SetResolution, SetFrameRate and SetVsync.
        /// </summary>
        public int Width => _width;
        public int Height => _height;
        public int FrameRate => _frameRate;
        public bool Vsync => _vsync;
        public bool DestructionPhysics => _destructionPhysics;

        public void SetQuality(int value)
        {
            _quality = value;
            QualitySettings.SetQualityLevel(value);
            PlayerPrefs.SetInt("Quality", _quality);
            SaveSettings();
        }
        public void SetFullscreen(bool value)
        {
            _fullscreen = value;
            Screen.fullScreen = value;
            PlayerPrefs.SetInt("Fullscreen", _fullscreen ? 1 : 0);
            // Screen.fullScreen is set directly, then SetScreenMode refines the mode from both
            // flags.
            SetScreenMode();
            SaveSettings();
        }
        public void SetWindowed(bool value)
        {
            _windowed = value;
            PlayerPrefs.SetInt("Windowed", _windowed ? 1 : 0);
            SetScreenMode();
            SaveSettings();
        }
        /// <summary>
        /// Both flags are set before applying, so the mode is computed once from the final pair.
        /// </summary>
        public void SetWindow(bool fullscreen, bool windowed)
        {
            _windowed = windowed;
            _fullscreen = fullscreen;
            PlayerPrefs.SetInt("Windowed", _windowed ? 1 : 0);
            PlayerPrefs.SetInt("Fullscreen", _fullscreen ? 1 : 0);
            SetScreenMode();
            SaveSettings();
        }
        void SetScreenMode()
        {
            Screen.fullScreenMode = GetFullScreenMode();
        }
        /// <summary>
        /// FullScreen wins: true gives borderless FullScreenWindow. Otherwise, Windowed false gives
        /// ExclusiveFullScreen and Windowed true gives a plain window.
        /// </summary>
        FullScreenMode GetFullScreenMode()
        {
            if (FullScreen)
            {
                return FullScreenMode.FullScreenWindow;
            }
            else if (!Windowed)
            {
                return FullScreenMode.ExclusiveFullScreen;
            }
            else
            {
                return FullScreenMode.Windowed;
            }
        }
        public void SetResolution(Resolution value)
        {
            _width = value.width;
            _height = value.height;
            SetResolution();
            // Only a resolution change raises this event; frame rate and vsync go through the same
            // apply step without it.
            ActionsManager.instance.Game.CallOnResolutionSettingsChange();
        }
        public void SetFrameRate(int value)
        {
            _frameRate = value;
            SetResolution();
        }
        public void SetVsync(bool value)
        {
            _vsync = value;
            SetResolution();
        }
        public void SetDestructionPhysics(bool value)
        {
            _destructionPhysics = value;
            SaveSettings();
        }
        void SetResolution()
        {          
            // The frame rate doubles as the refresh rate, expressed as a whole-number ratio (e.g.
            // 60 becomes 60/1 Hz), and as Application.targetFrameRate.
            Screen.SetResolution(Width, Height, GetFullScreenMode(), new RefreshRate(){numerator = (uint)FrameRate, denominator = 1});
            Application.targetFrameRate = FrameRate;
            // A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
            QualitySettings.vSyncCount = Vsync ? 1 : 0;

            PlayerPrefs.SetInt("Width", Width);
            PlayerPrefs.SetInt("Height", Height);
            PlayerPrefs.SetInt("FrameRate", FrameRate);
            PlayerPrefs.SetInt("Vsync", Vsync ? 1 : 0);

            SaveSettings();
        }
        #endregion
        #region Misc
        public float CamSpeedValue
        {
            get => _camSpeedValue;
            set => SetCamSpeedValue(value);
        }
        public bool CamBorderMovement
        {
            get => _camBorderMovement;
            set => SetCamBorderMovement(value);
        }
        public bool TutorialsTips
        {
            get => _tutorialsTips;
            set => SetTutorialsTips(value);
        }
        public string Language
        {
            get => _language;
            set => SetLanguage(value);
        }
        public bool Cheats
        {
            get => _cheats;
            // The Cheats and CursorLock setters only store the field: no PlayerPrefs write, no
            // save, and for CursorLock no change to Cursor.lockState, which only SetCursorLock
            // applies.
            set => _cheats = value;
        }
        public bool CursorLock
        {
            get => _cursorLock;
            set => _cursorLock = value;
        }

        public void SetCamSpeedValue(float value)
        {
            _camSpeedValue = value;
            PlayerPrefs.SetFloat("CamSpeedValue", _camSpeedValue);
            // The camera controller is optional; the value is stored and saved either way.
            if (CameraController.instance != null)
            {
                CameraController.instance.SetCamSpeed(value);
            }
            SaveSettings();
        }
        public void SetCamBorderMovement(bool value)
        {
            _camBorderMovement = value;
            PlayerPrefs.SetFloat("EdgeScroling", _camSpeedValue);
            if (CameraController.instance != null)
            {
                CameraController.instance.SetCamBorderMovement(value);
            }
            SaveSettings();
        }
        public void SetTutorialsTips(bool value)
        {
            _tutorialsTips = value;
            PlayerPrefs.SetInt("TutorialsTips", _tutorialsTips ? 1 : 0);
            SaveSettings();
        }
        public void SetLanguage(string value)
        {
            _language = value;
            PlayerPrefs.SetString("GameLanguage", _language);
            SaveSettings();
        }
        public void SetCursorLock(bool value)
        {
            _cursorLock = value;
            PlayerPrefs.SetInt("CursorLock", _cursorLock ? 1 : 0);
            // Locked means Confined: the cursor stays inside the game window but can still move.
            Cursor.lockState = _cursorLock ? CursorLockMode.Confined : CursorLockMode.None;
            SaveSettings();
        }

        
        public int CorpsePersistence
        {
            get => _corpsePersistence;
            set => SetCorpsePersistence(value);
        }
        /// <summary>
        /// Stored and saved only; nothing is applied here.
        /// </summary>
        public void SetCorpsePersistence(int time)
        {
            _corpsePersistence = time;
           
            SaveSettings();
        }
        #endregion

        /// <summary>
        /// Replays every loaded value through its setter so the engine, PlayerPrefs and camera
        /// match the file. Each setter calls SaveSettings, but each call restarts the timer, so the
        /// INI files are written once, 0.5 s after the last call. SetResolution runs first and
        /// already uses the loaded screen flags. Windowed has no call of its own because
        /// SetFullscreen applies both flags.
        /// </summary>
        void SetValues()
        {
            SetResolution();
            SetFullscreen(_fullscreen);
            SetQuality(_quality);

            SetDestructionPhysics(_destructionPhysics);

            SetMasterVolume(_masterVolume);
            SetSFXVolume(_effectsVolume);
            SetMusicVolume(_musicVolume);

            SetCamSpeedValue(_camSpeedValue);
            SetCamBorderMovement(_camBorderMovement);

            SetTutorialsTips(_tutorialsTips);
            SetCursorLock(_cursorLock);
            SetCorpsePersistence(_corpsePersistence);

            SaveSettings();
        }

        /// <summary>
        /// Debounce: cancelling and then re-invoking both writes means only the last call within
        /// 0.5 s writes the files, while listeners are told at once.
        /// </summary>
        void SaveSettings()
        {
            CancelInvoke(nameof(SaveSettingsINI));
            Invoke(nameof(SaveSettingsINI), 0.5f);
            CancelInvoke(nameof(SaveKeybindingsINI));
            Invoke(nameof(SaveKeybindingsINI), 0.5f);
            SettingsChanged?.Invoke();

        }
        /// <summary>
        /// Rebuilds the settings file from the fields in three sections, with an optional note per
        /// entry; Cheats is written only when it is on.
        /// </summary>
        void SaveSettingsINI()
        {
            // The parser may still hold key bindings or loaded data, and clearing keeps them out
            // of this file.
            parser.Clear();
            parser.Set("AUDIO", "MusicVolume", _musicVolume.ToString() , "0.0001-2");
            parser.Set("AUDIO", "MasterVolume", _masterVolume.ToString(), "0.0001-2");
            parser.Set("AUDIO", "SFXVolume", _effectsVolume.ToString(), "0.0001-2");

            parser.Set("GRAPHIC", "Quality", _quality.ToString(), "0 - HIGH, 1 - MEDIUM, 2 - LOW");
            parser.Set("GRAPHIC", "Fullscreen", _fullscreen.ToString());
            parser.Set("GRAPHIC", "Windowed", _windowed.ToString());
            parser.Set("GRAPHIC", "Width", Width.ToString());
            parser.Set("GRAPHIC", "Height", Height.ToString());
            parser.Set("GRAPHIC", "FrameRate", FrameRate.ToString(), "9999 - UNLIMITED");
            parser.Set("GRAPHIC", "Vsync", Vsync.ToString());
            parser.Set("GRAPHIC", "DestructionPhysics", DestructionPhysics.ToString());

            parser.Set("MISC", "CameraSpeed", _camSpeedValue.ToString());
            parser.Set("MISC", "EdgeScroling", _camBorderMovement.ToString());
            parser.Set("MISC", "TutorialsTips", _tutorialsTips.ToString());
            parser.Set("MISC", "GameLanguage", _language.ToString());
            parser.Set("MISC", "CursorLock", _cursorLock.ToString());
            parser.Set("MISC", "CorpsePersistence", CorpsePersistence.ToString(), "0 - Instant, 9999 - Never");

            if (Cheats)
            {
                parser.Set("MISC", "Cheats", _cheats.ToString(), "Chicken XD");
            }


            parser.Save(IniFiles.SETTINGS);

        }
        void LoadSettingsINI()
        {
            // Get looks keys up by name alone, without the section.
            parser.Load(IniFiles.SETTINGS);
            int i;
            if (int.TryParse(parser.Get("Width"), out i))
            {
                _width = i;
            }
            if (int.TryParse(parser.Get("Height"), out i))
            {
                _height = i;
            }
            if (int.TryParse(parser.Get("FrameRate"), out i))
            {
                _frameRate = i;
            }

            if (int.TryParse(parser.Get("Quality"), out i))
            {
                _quality = i;
            }

            // These booleans need the exact text "True" to be on, so any other text turns
            // Fullscreen, Windowed and Vsync off. DestructionPhysics and, further down,
            // EdgeScroling instead stay on unless the text is exactly "False".
            _fullscreen = parser.Get("Fullscreen") == "True" ? true : false;
            _windowed = parser.Get("Windowed") == "True" ? true : false;
            _vsync = parser.Get("Vsync") == "True" ? true : false;
            _destructionPhysics = parser.Get("DestructionPhysics") == "False" ? false : true;


            // Numbers that fail to parse keep their current field value.
            float f;
            if (float.TryParse(parser.Get("MusicVolume"), out f))
            {
                _musicVolume = f;
            }
            if (float.TryParse(parser.Get("MasterVolume"), out f))
            {
                _masterVolume = f;
            }
            if (float.TryParse(parser.Get("SFXVolume"), out f))
            {
                _effectsVolume = f;
            }

            _tutorialsTips = parser.Get("TutorialsTips") == "True" ? true : false;
            _camBorderMovement = parser.Get("EdgeScroling") == "False" ? false : true;
            // NaN is rejected for camera speed only.
            if (float.TryParse(parser.Get("CameraSpeed"), out f) && !float.IsNaN(f))
            {
                _camSpeedValue = f;
            }
            // The language is taken as stored, with no fallback.
            _language = parser.Get("GameLanguage");
            _cheats = parser.Get("Cheats") == "True" ? true : false;
            _cursorLock = parser.Get("CursorLock") == "True" ? true : false;
            if (int.TryParse(parser.Get("CorpsePersistence"), out i))
            {
                _corpsePersistence = i;
            }
            SetValues();
        }

      
        /// <summary>
        /// Logs the current settings and every key binding in one block, reporting Settings.ini as
        /// the source when that file exists.
        /// </summary>
        void DebugSettings()
        {
            StringBuilder debugText = new StringBuilder();

            debugText.AppendLine();
            debugText.AppendLine("     === SETTINGS LOG ===");
            if (parser.DoesExist(IniFiles.SETTINGS))
            {
                debugText.AppendLine("Loaded from Settings.ini");
            }
            else
            {
                debugText.AppendLine("Loaded from PlayerPrefs");
            }

            debugText.AppendLine("Master Volume: " + _masterVolume.ToString());
            debugText.AppendLine("Music Volume: " + _musicVolume.ToString());
            debugText.AppendLine("Effect Volume: " + _effectsVolume.ToString());
            debugText.AppendLine("Resolution: " + _width.ToString() + "x" + _height.ToString());
            // A frame rate of 0 is logged as unlimited.
            if (_frameRate == 0)
            {
                debugText.AppendLine("FrameRate: UNLIMITED");
            }
            else
            {
                debugText.AppendLine("FrameRate: " + _frameRate.ToString());
            }
            debugText.AppendLine("Vsync: " + _vsync.ToString());
            debugText.AppendLine("DestructionPhysics: " + _destructionPhysics.ToString());
            debugText.AppendLine("Quality: " + _quality.ToString());

            debugText.AppendLine("Cursor Lock: " + _cursorLock.ToString());
            debugText.AppendLine("Corpse Persistence: " + _corpsePersistence.ToString());

            debugText.AppendLine("System Language: " + Application.systemLanguage);

            debugText.AppendLine("     === GAME ===");
            debugText.AppendLine("Game Language: " + _language);
            debugText.AppendLine("Game Version: " + Application.version);
            if (Cheats)
            {
                debugText.AppendLine("Cheats: ON");
            }


            debugText.AppendLine("     === KEYBINDINGS ===");
            // Type.GetFields() with no flags returns only public fields, so only public bindings
            // are listed, saved and loaded.
            FieldInfo[] fields = (keyBindings).GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                debugText.AppendLine(field.Name + ": " + field.GetValue(keyBindings));
            }
            debugText.AppendLine();
            Debug.Log(debugText);
        }

        #region KEYBINDINGS
        /// <summary>
        /// Writes one entry per public KeyBindings field, with the field name as key and its
        /// value's text as value; LoadKaybindingsINI reads the same names back.
        /// </summary>
        void SaveKeybindingsINI()
        {
            parser.Clear();

            FieldInfo[] fields = (keyBindings).GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                parser.Set("KEYBINDINGS", field.Name, field.GetValue(keyBindings).ToString());
            }

            parser.Save(IniFiles.KEYBINDINGS);
        }
        /// <summary>
        /// Each field name is looked up and parsed into a KeyCode with Enum.TryParse, e.g. "Space".
        /// A value that does not parse is printed, and that binding keeps its current key.
        /// </summary>
        void LoadKaybindingsINI()
        {
            parser.Load(IniFiles.KEYBINDINGS);

            FieldInfo[] fields = (keyBindings).GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                KeyCode result = KeyCode.None;
                string name = parser.Get(field.Name);
                if (Enum.TryParse(name, out result))
                {
                    keyBindings.SetKeyBindings(field.Name, result);
                }
                else
                {
                    print("Wrong Keycode: " + name);
                }
            }
        }

        /// <summary>
        /// Changes one binding, schedules the save, then announces the changed key.
        /// </summary>
        public void SetKeyBinding(string key, KeyCode keyCode)
        {
            keyBindings.SetKeyBindings(key, keyCode);
            SaveSettings();
            ActionsManager.instance.Ui.CallOnKeyBindingsChange(key);
        }
        public string GetKeyBindingString(string key)
        {
            return keyBindings.GetKeyBindingString(key);
        }
        public KeyCode GetKeyBinding(string key)
        {
            return keyBindings.GetKeyBinding(key);
        }
        public void ResetKeyBindings()
        {
            keyBindings.ResetKeyBindings();
            SaveSettings();
            // An empty key is sent because every binding changed.
            ActionsManager.instance.Ui.CallOnKeyBindingsChange("");
        }
        #endregion
    }
}
