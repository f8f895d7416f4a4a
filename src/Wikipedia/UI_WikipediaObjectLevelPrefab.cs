/*
 * One level entry in the Wikipedia panel. SetModel shows it with a localized title, and a toggle
 * switched on passes this entry's index to Wikipedia.SelectLevel.
 */
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;

namespace SoltaVex.Wikipedia
{
    public class UI_WikipediaObjectLevelPrefab : MonoBehaviour
    {
        public int index;
        [SerializeField] private TMPro.TMP_Text title;
        [SerializeField] private GameObject gameObj;
        [SerializeField] private UnityEngine.UI.Toggle toggle;

        public void SetModel(string title)
        {
            // Setting isOn raises the toggle's change event, unlike SetIsOnWithoutNotify, so the
            // entry with index 0 starts selected.
            if (index == 0) 
            {
                toggle.isOn = true;
            }
            gameObj.SetActive(true);
            this.title.text = LocalizationManager.instance.GetText(title);
        }
        
        /// <summary>
        /// Returns early when the toggle is switched off, so only selection reaches Wikipedia.
        /// </summary>
        public void SelectLevel(bool isOn)
        {
            if(isOn == false) { return; }
            Wikipedia.instance.SelectLevel(index);
        }

        public void HidePanel()
        {
            gameObj.SetActive(false);
        }
    }
}
