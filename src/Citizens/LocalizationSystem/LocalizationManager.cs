/*
 * Loads translation tables from the XML files in the StreamingAssets Localizations folder and
 * returns text by key for the selected language. Awake keeps the first instance as a persistent
 * singleton and destroys any later copy. Loading turns each .xml file into a Localization entry
 * and a key-to-word table named after the file. Entries whose system language is still Afrikaans
 * then take it from their own table, and the language is chosen from settings, saved prefs or the
 * OS language. A language change saves the setting, refreshes each registered LocalizationText and
 * fires the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.LocalizationSystem
{
    public class LocalizationManager : MonoBehaviour
    {

        public static LocalizationManager instance;

        [SerializeField]
        public List<Localization> Localizations;
        /// <summary>
        /// Maps each language name, the file name without its extension, to that language's
        /// key-to-word table.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _languages;

        public string defaultLang = "Lang_EN";
        public string selectedLang = "Lang_EN";

        [HideInInspector]
        public List<LocalizationText> ActiveTexts = new List<LocalizationText>();


        public delegate void OnLanguageChange();
        public OnLanguageChange OnLanguageChangeCallBack;


        private readonly XmlDocument xmlDoc = new XmlDocument();
        private XmlReader _reader;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            LoadLocalizations();
            DontDestroyOnLoad(this);
        }

        private void LoadLocalizations()
        {

            _languages = new Dictionary<string, Dictionary<string, string>>();

            DirectoryInfo folderInfo = new DirectoryInfo(Application.streamingAssetsPath + "/Localizations");

            // ReSharper disable once LocalizableElement
            List<FileInfo> fileInfo = folderInfo.GetFiles("*.xml").ToList();

            List<TextAsset> textAsset = new List<TextAsset>();
            foreach (FileInfo t in fileInfo)
            {
                // Each file becomes a runtime TextAsset named after the file without its
                // extension.
                TextAsset tempTextAsset = new TextAsset(File.ReadAllText(folderInfo + "/" + t.Name));
                tempTextAsset.name = Path.GetFileNameWithoutExtension(t.Name);
                textAsset.Add(tempTextAsset);
            }

            foreach (var tempTextAsset in textAsset)
            {
                Localization localization = ScriptableObject.CreateInstance<Localization>();
                localization.LocalizationFile = tempTextAsset;
                localization.LanguageName = Path.GetFileNameWithoutExtension(tempTextAsset.name);
                localization.name = Path.GetFileNameWithoutExtension(tempTextAsset.name);
                // Loaded entries are added after any Localizations already assigned in the
                // inspector, so the list must not be null.
                Localizations.Add(localization);
                ReadXMLFile(localization.LanguageName, tempTextAsset);
            }

            LoadSystemLanguageForCustomLocalizations();
        }


        private void ReadXMLFile(string LangName, TextAsset tempTextAsset)
        {
            // The shared xmlDoc is reloaded for each file, which replaces the previous file's
            // content.
            _reader = XmlReader.Create(new StringReader(tempTextAsset.text));
            xmlDoc.Load(_reader);

            XmlElement node = xmlDoc["LocalizationBase"];

            // A file whose root is not LocalizationBase gets no table, so GetText treats that
            // language as missing.
            if (node == null)
            {
                Debug.LogWarning("LocalizationManager: LocalizationBase-Attribute is missing!");
                return;
            }

            _languages.Add(LangName, new Dictionary<string, string>());

            XmlNodeList langNodes = node.GetElementsByTagName("Lang");

            for (int i = 0; i < langNodes.Count; i++)
            {
                if (langNodes[i] != null)
                {
                    // Each Lang element needs Key and Word attributes, because a missing one makes
                    // the Value access throw. For a duplicate key the first word is kept and later
                    // ones are only logged.
                    if (!_languages[LangName].ContainsKey(langNodes[i].Attributes["Key"].Value))
                    {
                        _languages[LangName].Add(langNodes[i].Attributes["Key"].Value, langNodes[i].Attributes["Word"].Value);
                    }
                    else
                    {
                        Debug.LogWarning("LocalizationManager: The key already exists: " +
                                     langNodes[i].Attributes["Key"].Value + ", Lang: " + LangName + ", Row: " + i);
                    }
                }
            }
        }

        /// <summary>
        /// Lookup order: a null key returns "NULL", and an unloaded selected language returns the
        /// key itself. Otherwise a non-empty word in the selected language wins, then the default
        /// language's word even if it is empty, then the key. A key found only in Lang_EN returns
        /// the English word and logs an error.
        /// </summary>
        public string GetText(string key)
        {
            if (key == null)
            {
                return "NULL";
            }

            if (!(_languages.ContainsKey(selectedLang)))
            {
                Debug.LogError("LOCALIZATION MISSING! - Language: " + selectedLang);
                return key;
            }

            if (_languages[selectedLang].ContainsKey(key) && _languages[selectedLang][key] != string.Empty)
            {
                return _languages[selectedLang][key];
            }

            if (_languages[defaultLang].ContainsKey(key))
            {
                Debug.LogError("Translation not found! Using default translation ("+defaultLang+")! - Language: " + selectedLang + " | Key: " + key);
                return _languages[defaultLang][key];
            }

            Debug.LogError("TRANSLATION MISSING! - Language: " + selectedLang + " | Key: " + key);

            return key;
        }



        /// <summary>
        /// Stores the choice under the GameLanguage PlayerPrefs key, and in SettingsManager when
        /// one exists, then re-renders every registered text.
        /// </summary>
        public void SetAndSaveLanguage(string language)
        {
            selectedLang = language;

            PlayerPrefs.SetString("GameLanguage", language);
            if (SettingsManager.Instance != null)
            {
                SettingsManager.Instance.Language = language;
            }
            foreach (LocalizationText txt in ActiveTexts)
            {
                txt.SetText();
            }

            if (OnLanguageChangeCallBack != null)
            {
                OnLanguageChangeCallBack();
            }
        }

        public void SetAndSaveLanguage(int index)
        {
            // Uses the entry's asset name, which LoadLocalizations sets to the file name, as the
            // language name.
            SetAndSaveLanguage(Localizations[index].name);
        }

        /// <summary>
        /// Compares each entry's file name with selectedLang and returns 0 when none matches.
        /// </summary>
        public int GetLangIndex()
        {
            for (int i = 0; i < Localizations.Count; i++)
            {
                if (Localizations[i].LocalizationFile.name == selectedLang)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Priority is a non-empty SettingsManager language, then the saved PlayerPrefs value, then
        /// the OS language match. The result is saved again through SetAndSaveLanguage.
        /// </summary>
        private void LoadLanguage()
        {
            if (SettingsManager.Instance != null && SettingsManager.Instance.Language != string.Empty) {
                selectedLang = SettingsManager.Instance.Language;
            }
            else if (PlayerPrefs.HasKey("GameLanguage"))
            {
                selectedLang = PlayerPrefs.GetString("GameLanguage");
            }
            else
            {
                selectedLang = TryGetSystemLanguage();
            }

            SetAndSaveLanguage(selectedLang);
        }

        private string TryGetSystemLanguage()
        {
            // Returns the first entry whose systemLanguage matches the OS language, or defaultLang
            // when none does.
            var languages = Localizations.Where(item => Application.systemLanguage == item.systemLanguage);
            foreach (Localization localization in languages)
            {
                return localization.name;
            }

            return defaultLang;
        }

        private void LoadSystemLanguageForCustomLocalizations()
        {
            foreach (Localization localization in Localizations)
            {
                // Entries whose systemLanguage is still Afrikaans and whose file was loaded take it
                // from their file's "systemLanguage" key. That key must exist, or the dictionary
                // lookup throws.
                if (localization.systemLanguage == SystemLanguage.Afrikaans && _languages.ContainsKey(localization.LanguageName))
                {
                    localization.ParseSystemLanguage(_languages[localization.LanguageName]["systemLanguage"]);
                }
            }

            // Language selection runs only after every table is loaded and every system language
            // is parsed, so TryGetSystemLanguage can match values read from the files.
            LoadLanguage();
        }
    }
}
