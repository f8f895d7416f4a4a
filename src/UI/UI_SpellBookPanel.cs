/*
 * Singleton spell book panel that swaps with the card library: opening it sends the library
 * animator its Hide trigger, closing sends Show and asks UI_CardLibraryPanel to show the global
 * skills. It also holds the skill being dragged and the shared drag visual used by spell book
 * entries.
 */
using System.Collections.Generic;
using SoltaVex.Citizens;
using SoltaVex.Citizens.UI;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_SpellBookPanel : MonoBehaviour
    {
        public static UI_SpellBookPanel instance;
        
        [SerializeField] private Animator                     cardLibraryAnimator;
        [SerializeField] private GameObject                   panel;
        [SerializeField] private List<UI_GlobalSkill_Deck> skills;
        [SerializeField] public  CardDragging                 SpellDragging;

        [HideInInspector] public GlobalSkill DraggedSkill;

        private void Awake()
        {
            // A second instance destroys its whole GameObject, so the first registered panel stays
            // the one all callers reach.
            if (instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            instance = this;
        }

        public void ShowPanel()
        {
            cardLibraryAnimator.SetTrigger("Hide");
            panel.SetActive(true);
        }
        
        public void HidePanel()
        {
            cardLibraryAnimator.SetTrigger("Show");
            panel.SetActive(false);
            
            UI_CardLibraryPanel.instance.ShowGlobalSkills();
        }

        public void SetUpAllSkills()
        {
            foreach (var skill in skills)
            {
                skill.SetGlobalSkill();
            }
        }
    }
}
