/*
 * Drives the world-space overlay above a building, made of a health bar, a production progress bar
 * and a repair icon. InitialiseBuildingUi must run first: it finds the production component,
 * caches the camera and starts a repeating SetValues tick ten times a second. Each tick refreshes
 * both bars and turns the canvas to match the camera. Heal start and end events from the actions
 * manager fade the repair icon in or out, and OnDestroy removes those handlers.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class BuildingUI : MonoBehaviour
    {
        [SerializeField]
        Flag flag;
        [SerializeField]
        ProducedResource production;

        Transform cam;

        [SerializeField]
        Transform canvasTrans;
        [SerializeField]
        GameObject hpBar;
        [SerializeField]
        Image hpSlider;
        [SerializeField]
        Image hpSliderBG;

        [SerializeField]
        Image repairIcon;
        [SerializeField]
        RectTransform repairIconRT;

        [SerializeField]
        GameObject productionBar;
        [SerializeField]
        Image productionIcon;
        [SerializeField]
        Image productionSlider;

        [SerializeField]
        Color color_SliderBG;

        public void InitialiseBuildingUi()
        {
            // Without a flag nothing is set up, so no tick runs and no heal events are handled.
            if(flag == null)
                return;

            if(flag.OwnerBuilding != null)
            {
                production = flag.OwnerBuilding.gameObject.GetComponent<ProducedResource>();
            }

            // The production bar is switched on only when the owner building carries a
            // ProducedResource; otherwise SetProductionValues skips it.
            if(production != null)
            {
                productionBar.SetActive(true);
                productionIcon.sprite = production._producedResource.Sprite;
            }

            cam = CameraController.instance.Cam.transform;
            hpSliderBG.color = color_SliderBG;

            InvokeRepeating(nameof(SetValues), 0f, 0.1f);
            ActionsManager.instance.Buildings.OnBuildingStartHealCallback += ShowRepairIcon;
            ActionsManager.instance.Buildings.OnBuildingEndHealCallback += HideRepairIcon;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnBuildingStartHealCallback -= ShowRepairIcon;
            ActionsManager.instance.Buildings.OnBuildingEndHealCallback -= HideRepairIcon;
        }

        public void SetValues()
        {
            SetHpBarValues();
            SetProductionValues();
            Rotate();
        }

        /// <summary>
        /// Relies on cam, which only InitialiseBuildingUi assigns. It is skipped while both bars
        /// are hidden, since nothing would be visible.
        /// </summary>
        private void Rotate()
        {
            if(hpBar.activeSelf == false && productionBar.activeSelf == false)
                    return;

            // Copying the camera rotation keeps the canvas parallel to the screen rather than
            // aiming it at the camera position.
            canvasTrans.rotation = cam.rotation;
        }

        private void SetHpBarValues()
        {
            if(flag == null)
                return;
            float sliderValue = flag.Health / flag.AllMaxHealth;

            // Full health hides the bar; the exact comparison means any value just below 1 still
            // shows it.
            if(sliderValue == 1f)
            {
                hpBar.SetActive(false);
                return;
            }
            hpSlider.fillAmount = sliderValue;
            hpBar.SetActive(true);
            SetSliderColor(sliderValue);
        }

        /// <summary>
        /// The bands use strict comparisons. At 30 of 100 health the value is 0.3, which is orange,
        /// and exactly 25 of 100 is red.
        /// </summary>
        private void SetSliderColor(float sliderValue)
        {
            if(sliderValue > 0.75)
            {
                hpSlider.color = Color.green;
            }
            else if(sliderValue > 0.5)
            {
                hpSlider.color = Color.yellow;
            }
            else if(sliderValue > 0.25)
            {
                hpSlider.color = new Color(1f, 0.64f, 0f);
            }
            else
            {
                hpSlider.color = Color.red;
            }
        }

        private void ShowRepairIcon(Building building)
        {
            // Heal events arrive for every building, so only those for this flag's owner building
            // fade the icon.
            if(flag.OwnerBuilding == null || flag.OwnerBuilding != building)
                return;

            LeanTween.alpha(repairIconRT, 1f, 0.5f).setEase(LeanTweenType.linear);
        }

        private void HideRepairIcon(Building building)
        {
            if(flag.OwnerBuilding == null || flag.OwnerBuilding != building)
                return;

            LeanTween.alpha(repairIconRT, 0f, 0.5f).setEase(LeanTweenType.linear);
        }

        private void SetProductionValues()
        {
            if(production == null)
                return;

            productionSlider.fillAmount = production.GetProductionPercent();
        }
    }

}
