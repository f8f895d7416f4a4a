using System.Collections.Generic;
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;

namespace SoltaVex.Wikipedia
{
    /// <summary>
    /// A reusable list slot for one WikipediaObject. Whether the panel is active marks the slot as
    /// taken: SetObject shows it with a localized name stripped of a level suffix, and ClearPrefab
    /// hides it and drops the object. SelectObject hands the slot to Wikipedia.instance and then
    /// checks its toggle.
    /// </summary>
    public class UI_WikipediaObjectPrefab : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private TMPro.TMP_Text title;
        [SerializeField] private UnityEngine.UI.Toggle toggle;
        
        public WikipediaObject wikiObject;
        
        private List<string> _numbers = new List<string>() { " I", " 1级", " 1級"};

        public bool IsFree()
        {
            return !panel.activeSelf;
        }

        public void ClearPrefab()
        {
            panel.SetActive(false);
            wikiObject = null;
        }
        
        public void SetObject(WikipediaObject wikiObject)
        {
            panel.SetActive(true);
            this.wikiObject = wikiObject;
            title.text = LocalizationManager.instance.GetText(wikiObject.UnitObject.Name);
            RemoveNumbersFromName();
        }

        public void SelectObject()
        {
            // A cleared slot has no object, so clicks on it are ignored.
            if(wikiObject == null) { return; }
            Wikipedia.instance.SelectObject(this);
            // SetIsOnWithoutNotify updates the toggle's visual state without raising its change
            // event.
            toggle.SetIsOnWithoutNotify(true);
        }

        /// <summary>
        /// Suffixes are checked in list order against the trimmed text with ordinal comparison, so
        /// "Farm I" becomes "Farm".
        /// </summary>
        void RemoveNumbersFromName()
        {
            string _text = title.text;
            foreach (string suffix in _numbers)
            {
                if (_text.EndsWith(suffix, System.StringComparison.Ordinal)) { _text = _text.Substring(0, _text.Length - suffix.Length); }
            }
            title.text = _text;
        }
    }
}
