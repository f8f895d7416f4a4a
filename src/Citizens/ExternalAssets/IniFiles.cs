/*
 * Identifies one of three ini files: settings, keybindings or user preferences.
 */
namespace SoltaVex.Citizens.ExternalAssets
{
    public enum IniFiles
    {
        SETTINGS,
        KEYBINDINGS,
        USERPREFS
    }
}
