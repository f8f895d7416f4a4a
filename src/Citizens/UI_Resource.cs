/*
 * Shows one resource counter. Start binds to the player's resource by name, shows the amount and
 * subscribes to resource changes, UI refresh requests and, for every resource but "Flag_res_name",
 * per-second ticks that drive the production slider. OnDestroy removes the same subscriptions
 * under the same condition. The text can show "/capacity", the panel can hide at zero capacity,
 * and an animator can trigger on changes. Hovering shows the resource name and description in the
 * action info box.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_Resource : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Resource resource;
        private PlayerResource playerResource;
        [SerializeField]
        private bool showCapacity;
        [SerializeField]
        private bool hideIfNoCapacity;
        [SerializeField]
        private bool increasedAnimation;

        [SerializeField]
        [Header("UI")]
        private GameObject panel;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Image slider;
        [SerializeField]
        private Animator animator;
        private ProducedResource nextProduction;

        private int oldAmount;
        private int currentAmount;

        void Start()
        {
            icon.sprite = resource.Sprite;
            playerResource = ResourcesManager.instance.GetPlayerResource(resource.Name);

            RefreshAmountText();

            ActionsManager.instance.Resources.OnResourceChangeCallBack += RefreshAmount;
            ActionsManager.instance.Ui.OnUIRefreshDemandCallback += RefreshAmountText;
            // This condition must match the one in OnDestroy, or the tick subscription is left
            // behind or removed without being added.
            if(resource.Name != "Flag_res_name")
            {
                ActionsManager.instance.Time.OnSecondTickCallback += RefreshSlider;
            }

            if (hideIfNoCapacity)
            {
                int capacity = ResourcesManager.instance.GetCapacity(resource);
                panel.SetActive(!capacity.Equals(0));
            }
        }



        private void OnDestroy()
        {
            ActionsManager.instance.Resources.OnResourceChangeCallBack -= RefreshAmount;
            ActionsManager.instance.Ui.OnUIRefreshDemandCallback -= RefreshAmountText;
            if (resource.Name != "Flag_res_name")
            {
                ActionsManager.instance.Time.OnSecondTickCallback -= RefreshSlider;
            }
        }
        /// <summary>
        /// Fires for every resource change. The bound resource is looked up again if the Start
        /// lookup returned null, and changes to other resources are ignored by reference
        /// comparison.
        /// </summary>
        void RefreshAmount(PlayerResource playerResource, int amount)
        {
            if (this.playerResource == null)
            {
                this.playerResource = ResourcesManager.instance.GetPlayerResource(resource.Name);
            }

            if (this.playerResource != playerResource)
            {
                return;
            }

            RefreshAmountText();
        }
        private void RefreshAmountText()
        {
            // A missing player resource is shown as 0.
            if(playerResource == null)
            {
                currentAmount = 0;

            }
            else
            {
                currentAmount = playerResource.Amount;
            }

            text.text = NumberConverter.ConvertNumber(currentAmount);
            // Capacity is fetched on every refresh, even when it is not shown, because
            // hideIfNoCapacity also needs it.
            int capacity = ResourcesManager.instance.GetCapacity(resource);
            if (showCapacity)
            {
                // E.g. an amount of 1500 with capacity 2000 shows the formatted amount followed by
                // "/2000".
                text.text += "/"+capacity.ToString();
            }
            if (hideIfNoCapacity)
            {
                panel.SetActive(!capacity.Equals(0));
            }

            if(increasedAnimation)
            {
               IncreasedAnimation();
            }
        }

        private void RefreshSlider(int currentSecond)
        {
            // The fill is the percent of the next pending production of this resource; with none
            // pending, the bar is emptied.
            nextProduction = BuildingsManager.instance.GetNextProduction(resource);
            if(nextProduction == null)
            {
                slider.fillAmount = 0;
                return;
            }

            slider.fillAmount = nextProduction.GetProductionPercent();
        }

        /// <summary>
        /// oldAmount starts at 0, so the first refresh with a positive amount triggers "Increased".
        /// After that, 5 to 3 triggers "Decreased", and an unchanged amount triggers nothing.
        /// </summary>
        void IncreasedAnimation()
        {
            if(oldAmount == currentAmount)
            {
                return;
            }
            if(currentAmount > oldAmount)
            {
                animator.SetTrigger("Increased");
            }
            else
            {
                animator.SetTrigger("Decreased");
            }
            oldAmount = currentAmount;
        }
        #region ActionInfoBox

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Only the name and description are used; the other fields are passed as empty strings
            // or null.
            UI_ActionInfoBox.instance.ShowInfo(resource.Name, resource.Descr, "", "", "",null,"");
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.HidePanel();
        }
        #endregion
    }
}
