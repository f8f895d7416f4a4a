/*
 * Contract for a settings store covering audio volumes, screen and quality, camera and gameplay
 * options, and key bindings by string name. Most options pair a property with a Set method; Width,
 * Height, FrameRate, Vsync and DestructionPhysics are get-only, so through this interface they
 * change only via their Set methods. Language and Cheats have setters but no Set method.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    public interface ISettingsManager
    {
        //AudioMixer
        float MusicVolume { get; set; }
        float MasterVolume { get; set; }
        /// <summary>
        /// Effects volume is set through SetSFXVolume.
        /// </summary>
        float EffectsVolume { get; set; }

        void SetMusicVolume(float value);
        void SetMasterVolume(float value);
        void SetSFXVolume(float value);

        //Screen
        int Quality { get; set; }   //pre settings index
        bool FullScreen { get; set; }
        bool Windowed { get; set; }
        int Width { get; }
        int Height { get; }
        int FrameRate { get; }
        bool Vsync { get; }
        bool DestructionPhysics { get; }

        void SetQuality(int value);
        void SetFullscreen(bool value);
        void SetWindowed(bool value);
        void SetWindow(bool fullscreen, bool windowed);
        /// <summary>
        /// Width and Height are set together from one Resolution.
        /// </summary>
        void SetResolution(Resolution value);
        void SetFrameRate(int value);
        void SetVsync(bool value);
        void SetDestructionPhysics(bool value);

        //Others
        float CamSpeedValue { get; set; }
        bool CamBorderMovement { get; set; }
        string Language { get; set; }
        bool Cheats { get; set; }
        bool CursorLock { get; set; }
        int CorpsePersistence { get; set; }

        void SetCamSpeedValue(float value);
        void SetCamBorderMovement(bool value);
        /// <summary>
        /// The delegate type is declared on SettingsManager.
        /// </summary>
        SettingsManager.OnSettingChanged SettingsChanged { get; set; }
        void SetCursorLock(bool value);
        void SetCorpsePersistence(int value);

        //Keybindings
        void SetKeyBinding(string key, KeyCode keyCode);
        string GetKeyBindingString(string key);
        KeyCode GetKeyBinding(string key);
        void ResetKeyBindings();
    }
}
