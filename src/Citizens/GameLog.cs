/*
 * Keeps the newest log entries in a list, and each AddLog rebuilds the whole log text from that
 * list into one TextMeshPro label, so nothing is shown until the first AddLog. Other code reaches
 * the log through the static instance set in Awake.
 */
using System.Collections.Generic;
using System.Text;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// On-screen battle event log: each entry is a localization key shown in its colour, followed
    /// by the resources it brought. Only the newest maxEntries lines are kept.
    /// </summary>
    public class GameLog : MonoBehaviour
    {
        /// <summary>
        /// Names match TextMeshPro colour tags.
        /// </summary>
        public enum LogColor
        {
            red,
            green,
            purple,
            white
        }

        class Entry
        {
            public string Key;
            public LogColor Color;
            public List<ResourceAmount> Resources;
        }

        public static GameLog instance;

        [SerializeField] TMP_Text logText;
        [SerializeField] int maxEntries = 6;

        readonly List<Entry> entries = new List<Entry>();

        void Awake()
        {
            instance = this;
        }

        void OnDestroy()
        {
            // Cleared only if it still points here, so a log that registered after this one stays
            // set.
            if (instance == this)
            {
                instance = null;
            }
        }

        public void AddLog(string locKey, LogColor color, List<ResourceAmount> resources = null)
        {
            entries.Add(new Entry { Key = locKey, Color = color, Resources = resources });
            // One entry is dropped per call: with maxEntries 6, the seventh AddLog removes the
            // oldest.
            if (entries.Count > maxEntries)
            {
                entries.RemoveAt(0);
            }

            StringBuilder text = new StringBuilder();
            foreach (Entry entry in entries)
            {
                if (text.Length > 0)
                {
                    text.Append('\n');
                }
                // The enum name becomes the tag colour, so LogColor.red gives "<color=red>". Each
                // key is localized again at every rebuild.
                text.Append("<color=" + entry.Color + ">" + LocalizationManager.instance.GetText(entry.Key));
                if (entry.Resources != null)
                {
                    foreach (ResourceAmount resource in entry.Resources)
                    {
                        // The resource list is kept by reference, so later changes to the caller's
                        // list show at the next rebuild. An amount of 5 appends " 5" before the
                        // sprite tag.
                        text.Append(" " + resource.Amount + "<sprite name=" + resource.Resource.SpriteName + ">");
                    }
                }
                text.Append("</color>");
            }
            logText.text = text.ToString();
        }
    }
}
