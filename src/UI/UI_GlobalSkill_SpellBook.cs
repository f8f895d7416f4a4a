/*
 * A spell book entry for one global skill shows its icon and its level out of its upgrade count,
 * unlocks the next level on button press, and lets the skill be dragged once at least one level is
 * unlocked. Dragging goes through the UI_SpellBookPanel singleton, which holds the dragged skill
 * and the floating card copy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.UI
{
    public class UI_GlobalSkill_SpellBook : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private GlobalSkill globalSkill;

        [Header("UI")]
        [SerializeField] private Image    icon;
        [SerializeField] private TMP_Text level;

        bool    canDrag = false;
        
        private void Start()
        {
            if (globalSkill == null) return;
            
            SetUp();
        }

        void SetUp()
        {
            icon.sprite = globalSkill.Icon;

            int level = GlobalSkillsManager.instance.GetGlobalSkillLevel(globalSkill.Name);
            // For example, level 2 of a skill with 5 upgrades reads "2/5"; level 0 leaves canDrag
            // false.
            this.level.text = level.ToString() + "/" + globalSkill.UpgradesAmount.ToString();

            canDrag = level > 0;
        }

        public void Btn_Unlock()
        {
            if (!globalSkill.HasNextLevel) return;

            print("LevelUP " + GlobalSkillsManager.instance.GetGlobalSkillLevel(globalSkill.Name));
            GlobalSkillsManager.instance.UnlockSkill(globalSkill);

            // Refreshing after the unlock updates the level text and can enable dragging once the
            // first level is gained.
            SetUp();
        }

        //Dragging
        public void OnBeginDrag(PointerEventData eventData)
        {
            if(!canDrag) return;
            //we mimic the real card
            UI_SpellBookPanel.instance.DraggedSkill = globalSkill;
            UI_SpellBookPanel.instance.SpellDragging.EnableDragging(globalSkill.Icon);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!canDrag) return;
            
            UI_SpellBookPanel.instance.SpellDragging.UpdatePosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            UI_SpellBookPanel.instance.SpellDragging.DisableDragging();
        }

    }
}
