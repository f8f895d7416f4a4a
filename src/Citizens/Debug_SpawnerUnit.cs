/*
 * One row of a debug unit picker: SetUnit stores the unit's ID and the manager and labels the row,
 * and switching the row's toggle on asks the manager to select that ID. SetGroup joins the toggle
 * to a shared group.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    public class Debug_SpawnerUnit : MonoBehaviour
    {
        private TestingDebugManager manager;

        private string unitID;
        [SerializeField]
        private TMP_Text unitName;
        [SerializeField]
        private Toggle toggle;

        public void SetUnit(UnitObject unit, TestingDebugManager manager)
        {
            this.manager = manager;
            unitID = unit.ID;
            // Relies on Unity's object truthiness, so without a live localization manager the
            // label shows the raw ID instead of a translated name.
            if(LocalizationSystem.LocalizationManager.instance)
            {
                unitName.text = LocalizationSystem.LocalizationManager.instance.GetText(unit.Name);
            }
            else
            {
               unitName.text = unit.ID;
            }
        }
        
        public void OnToggleValueChanged(bool isOn)
        {
            // A toggle group also reports the toggle being switched off; only the switch-on event
            // selects a unit.
            if(!isOn)
            {
                return;
            }

            manager.SelectUnit(unitID);
        }

        //Used to set toggle on values
        //(when the toggle group doesn't exists yet)
        public void SetOn()
        {
            toggle.isOn = true;
        }

        public void SetGroup(ToggleGroup toggleGroup)
        {
            toggle.group = toggleGroup;
        }
    }
}
