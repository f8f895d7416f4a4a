/*
 * Runs one hero toggle in the deck-building menu. Heroes not marked available show only a
 * coming-soon tooltip; available ones check on enable whether the hero is unlocked. A locked hero
 * has its toggle disabled and shows an unlock panel, with the gold cost coloured by whether the
 * player has enough. UnlockHero either plays a refusal animation or saves the unlock and refreshes
 * the library and the gold display. Switching the toggle on hands the hero to UI_CardLibraryPanel,
 * and hovering shows the hero's name or unlock cost in the menu info panel.
 */
using SoltaVex.CardSystem;
using SoltaVex.UI;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.LocalizationSystem;

namespace SoltaVex.Citizens.UI
{
    public class UI_HeroSelect : MonoBehaviour
    {
        /// <summary>
        /// False marks a placeholder slot; Start and OnEnable skip all setup for it.
        /// </summary>
        [SerializeField] private bool available;

        [SerializeField] public UnitObject heroObject;

        [SerializeField][Header("UI")] private Image icon;
        [SerializeField] private Toggle toggle;
        [SerializeField] private Animator animator;


        [SerializeField][Header("UI Unlock Panel")] private GameObject unlockPanel;
        [SerializeField] private TMP_Text unlockCostText;
        [SerializeField] private Button unlockButton;

        private bool unlocked;
        /// <summary>
        /// Set only by CheckIfUnlocked for locked heroes; UnlockHero and the tooltip rely on that
        /// value.
        /// </summary>
        private bool hasGoldForUnlock;



        private void Start()
        {
            if (!available)
                return;

            icon.sprite = heroObject.Avatar;
        }

        private void OnEnable()
        {
            if (!available)
                return;

            CheckIfUnlocked();
        }

        public void Selecthero(bool isOn)
        {
            // Toggles also fire when switched off; only switching on selects the hero.
            if (!isOn)
                return;

            UI_CardLibraryPanel.instance.SelectHero(heroObject);
        }

        public void SetHeroSelection()
        {
            toggle.isOn = true;
            animator.SetTrigger("Selected");
        }

        public void ShowHeroDescription()
        {
            if (available == true)
            {
                if (unlocked)
                {
                    
                    UI_MenuInfoPanel.instance.ShowPanel(heroObject.Name, string.Empty, transform.position, new Vector3(0, -100, 0), new Vector2(0.5f, 1f), true);
                }
                else
                {
                    string costText = LocalizationManager.instance.GetText("Unlock_this_hero_for_key") + ": " + heroObject.unlockCost.ToString() + "<sprite=3>";
                    // Without enough gold, the tooltip adds a blank line and the localized no-gold
                    // warning under the cost.
                    if (!hasGoldForUnlock)
                    {
                        costText = costText + System.Environment.NewLine + System.Environment.NewLine;
                        costText = costText + "<color=#B33F1E>" + LocalizationManager.instance.GetText("ConditionNoGold");
                        UI_MenuInfoPanel.instance.ShowPanel(LocalizationManager.instance.GetText(heroObject.Name), costText, transform.position, new Vector3(0, -100, 0), new Vector2(0.5f, 1f), false);
                    }
                    else
                        UI_MenuInfoPanel.instance.ShowPanel(LocalizationManager.instance.GetText(heroObject.Name), costText, transform.position, new Vector3(0, -100, 0), new Vector2(0.5f, 1f), false);
                }
                
            }
            else
                UI_MenuInfoPanel.instance.ShowPanel("coming_soon_key", string.Empty, transform.position, new Vector3(0, -100, 0), new Vector2(0.5f, 1f), true);
            
        }
        public void HideDescription()
        {
            UI_MenuInfoPanel.instance.HidePanel();
        }


        public void UnlockHero()
        {
            // Refusal path: plays a sound and the NeedGold animation, and saves nothing.
            if (!hasGoldForUnlock)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.UnlockHero_NotAvailable);
                animator.SetTrigger("NeedGold");
                return;
            }



            SoundManager.Instance.Play(SoundLibrary.Instance.UnlockHero);

            // The unlock is stored by hero ID before the library refresh runs.
            BaseSaveManager.Instance.SaveHeroUnlock(heroObject.ID);
            animator.SetTrigger("UnlockHero");
            animator.SetBool("Unlocked", true);


            UI_CardLibraryPanel.instance.RefreshAllHeroSelections();
            HideDescription();
            UI_MainMenu.instance.UpdateGold();
        }

        public void CheckIfUnlocked()
        {
            unlocked = CardsManager.instance.HasUnlockedhero(heroObject);
            animator.SetBool("Unlocked", unlocked);
            toggle.interactable = unlocked;
            unlockPanel.SetActive(!unlocked);

            // Gold is checked only for locked heroes; an unlocked hero keeps its last
            // hasGoldForUnlock value.
            if (unlocked)
                return;

            
            hasGoldForUnlock = SoltaVex.Citizens.Resources.ResourcesManager.instance.HasGold(heroObject.unlockCost);
            unlockCostText.text = "<sprite=3>" + heroObject.unlockCost.ToString();
            unlockCostText.color = hasGoldForUnlock == true ? Color.white : Color.red;
        }
    }
}
