/*
 * Toggle handler that asks the shared Wikipedia instance to list every object of the configured
 * category.
 */
using UnityEngine;

namespace SoltaVex.Wikipedia
{
    public class UI_WikipediaCategoryPrefab : MonoBehaviour
    {
        [SerializeField] private int categoryIndex;
        [SerializeField] private UnityEngine.UI.Toggle toggle;
        
        public void ChangeCategory(bool isOn)
        {
            // Toggles in a group also fire when switched off, so only the newly selected one acts.
            if(isOn == false) { return; }
            
            Wikipedia.instance.ShowAllObiectOfType(categoryIndex);
        }
    }
}
