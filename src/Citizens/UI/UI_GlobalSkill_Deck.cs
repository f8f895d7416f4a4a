/*
 * Shows one global-skill slot of the deck being edited in the card library and lets the player
 * drag skills in, out and between slots. The slot reads the skill name at its index from
 * UI_CardLibraryPanel's selected deck. Dragging passes the skill through
 * UI_SpellBookPanel.DraggedSkill and its drag icon. A drop writes the name into the deck list,
 * swaps with the skill's old slot, clears DraggedSkill and announces the deck change. A drag that
 * ends while DraggedSkill is still set empties the source slot.
 */
using SoltaVex.CardSystem;
using SoltaVex.UI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_GlobalSkill_Deck : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        /// <summary>
        /// Position of this slot in the deck's GlobalSkills list of names.
        /// </summary>
        [SerializeField] private int index;
        [SerializeField] private bool canDrag;

        [SerializeField][Header("UI")] private Image icon;

        private GlobalSkill globalSkill;

        private void OnEnable()
        {
            SetGlobalSkill();
        }


        public void SetGlobalSkill()
        {

            // An index past the end of the list means an empty slot, with no icon and no dragging.
            if(index < UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills.Count)
            {
                globalSkill = SoltaVex.Citizens.Managers.GlobalSkillsManager.instance.GetGlobalSkill(UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills[index]);
            }
            else { globalSkill = null; }
            
            if (globalSkill == null)
            {
                canDrag = false;
                icon.enabled = false;
                return;
            }

            canDrag = true;
            icon.enabled = true;
            icon.sprite = globalSkill.Icon;

           
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!canDrag)
                return;

            UI_SpellBookPanel.instance.DraggedSkill = globalSkill;
            UI_SpellBookPanel.instance.SpellDragging.EnableDragging(globalSkill.Icon);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!canDrag)
                return;

            UI_SpellBookPanel.instance.SpellDragging.UpdatePosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            UI_SpellBookPanel.instance.SpellDragging.DisableDragging();
            // Unity calls the target's OnDrop before the source's OnEndDrag, and a drop on a slot
            // clears DraggedSkill. A non-null value here therefore means the skill landed outside
            // any slot, so it is removed from this one.
            if (UI_SpellBookPanel.instance.DraggedSkill != null)
            {
                UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills[index] = string.Empty;
                UI_SpellBookPanel.instance.SetUpAllSkills();
                ActionsManager.instance.DeckBuilding.CallOnGlobalSkillChangedInDeck(UI_CardLibraryPanel.instance.selectedDeck);

            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            GlobalSkill DraggedSpell = UI_SpellBookPanel.instance.DraggedSkill;
            if (DraggedSpell == null)
                return;

            // Swap: if the skill is already in the deck, its old slot takes this slot's skill or
            // becomes empty. Example: [A, B] with A dropped on slot 1 becomes [B, A].
            if (UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills.Contains(DraggedSpell.Name))
            {
                int oldIndex = UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills.IndexOf(DraggedSpell.Name);

                if (globalSkill != null)
                {
                    UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills[oldIndex] = globalSkill.Name;

                }
                else
                {
                    UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills[oldIndex] = string.Empty;
                }
            }

            // Pads the list with empty names so the index is valid; with a count of 1 and an index
            // of 2, two entries are added.
            while (UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills.Count <= index)
                UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills.Add(string.Empty);
            UI_CardLibraryPanel.instance.selectedDeck.GlobalSkills[index] = DraggedSpell.Name;
            UI_SpellBookPanel.instance.SetUpAllSkills();
            UI_SpellBookPanel.instance.DraggedSkill = null;
            ActionsManager.instance.DeckBuilding.CallOnGlobalSkillChangedInDeck(UI_CardLibraryPanel.instance.selectedDeck);
        }
    }
}
