/*
 * Unity asset that ties a localization file object to a language name and a Unity SystemLanguage
 * value, which ParseSystemLanguage fills from text.
 */
using UnityEngine;

namespace SoltaVex.Citizens.LocalizationSystem
{
    [CreateAssetMenu(fileName = "Lang_", menuName = "SoltaVex/New Localization", order = 9)]
    public class Localization : ScriptableObject
    {
        public Object LocalizationFile;
        public SystemLanguage systemLanguage;
        public string LanguageName;

        public Localization(Object localizationFile, string languageName)
        {
            LocalizationFile = localizationFile;
            LanguageName = languageName;
        }

        public void ParseSystemLanguage(string sysLanguage)
        {
            // A name that matches no SystemLanguage member fails TryParse and leaves
            // systemLanguage at its earlier value.
            if (System.Enum.TryParse(sysLanguage, out SystemLanguage res))
            {
                systemLanguage = res;
            }
        }
    }
}
