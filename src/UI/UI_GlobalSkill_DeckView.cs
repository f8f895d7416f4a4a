/*
 * Shows a global skill's icon in a deck slot and stores the skill; passing null empties the slot
 * by hiding the icon rather than leaving the old sprite visible.
 */
using SoltaVex.Citizens;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_GlobalSkill_DeckView : MonoBehaviour
    {
        private GlobalSkill globalSkill;

        [Header("UI")]
        [SerializeField] private Image    icon;

        public void SetUp(GlobalSkill globalSkill)
        {
            this.globalSkill = globalSkill;

            if (globalSkill == null)
            {
                icon.enabled = false;
                return;
            }
            
            icon.enabled = true;
            
            icon.sprite = globalSkill.Icon;
        }
    }
}
