/*
 * Keys for saved preferences as string constants, grouped into profile and progress, display,
 * audio, gameplay, campaign, parser and channel login entries. Most values equal their constant
 * names; the Parser_ constants and EdgeScrolling differ.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class PlayerPrefs
        {
            // REMEMBER TO CHANGE CLEAR BUTTON FUNCTION IN MAINMENUBUTTONS WHEN ADDING NEW PLAYER PREFS
            public const string LastProfile = "LastProfile";
            /// <summary>
            /// Progress keys remember the last map and deck and what the player has already seen.
            /// </summary>
            public const string SeenBuildingBefore = "SeenBuildingBefore";
            public const string LastMap = "LastMap";
            public const string LastDeck = "LastDeck";
            public const string TutorialsTips = "TutorialsTips";

            public const string CamSpeedValue = "CamSpeedValue";
            public const string FrameRate = "FrameRate";
            public const string Vsync = "Vsync";
            public const string DestructionPhysics = "DestructionPhysics";

            /// <summary>
            /// Screen size is kept as separate Width and Height keys next to the window mode flags.
            /// </summary>
            public const string Height = "Height";
            public const string Width = "Width";
            public const string Fullscreen = "Fullscreen";
            public const string Windowed = "Windowed";
            public const string Quality = "Quality";

            public const string SFXVolume = "SFXVolume";
            public const string MasterVolume = "MasterVolume";
            public const string MusicVolume = "MusicVolume";

            public const string Cheats = "Cheats";
            public const string CursorLock = "CursorLock";
            /// <summary>
            /// The value is spelled EdgeScroling, unlike the constant name; the value is the key
            /// that gets used, so renaming the constant leaves it unchanged.
            /// </summary>
            public const string EdgeScrolling = "EdgeScroling";
            public const string CorpsePersistence = "CorpsePersistence";
            public const string GameLanguage = "GameLanguage";

            public const string CampaignIndex = "CampaignIndex";
            public const string DifficultyIndex = "DifficultyIndex";

            /// <summary>
            /// Parser keys use full names such as CameraSpeed, not the CamSpeedValue key above.
            /// </summary>
            public const string Parser_CameraSpeed = "CameraSpeed";
            public const string Parser_CameraBorderMovement = "CameraBorderMovement";

            /// <summary>
            /// Upper-case values; Graphic maps to GRAPHIC and Gameplay to MISC.
            /// </summary>
            public const string Parser_Graphic = "GRAPHIC";
            public const string Parser_Gameplay = "MISC";
            public const string Parser_Audio = "AUDIO";
            public const string Parser_Keybindings = "KEYBINDINGS";

            public const string TwitchName = "TwitchName";
            public const string TwitchChanel = "TwitchChanel";
            public const string TwitchOauth = "TwitchOauth";
            public const string Twitch_VoteTime = "Twitch_VoteTime";
            public const string Twitch_AutoLogin = "Twitch_AutoLogin";
        }
    }
}
