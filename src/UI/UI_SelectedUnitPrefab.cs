/*
 * One entry in the selected-units list, tied to a flag. A click selects it: the unit panel opens,
 * the entry becomes the list's current one, and the previous entry is unselected. Double and
 * triple clicks move the camera to the unit or make it the player's selection. RefreshHp keeps the
 * health bar and its colour up to date and hides the entry once the flag is gone.
 */
using SoltaVex.Citizens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_SelectedUnitPrefab : MonoBehaviour, IPointerClickHandler
    {
        public Flag selectedFlag;
        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private UI_SelectedUnitsPanel uI_SelectedUnitsPanel;
        [SerializeField]
        private Image avatar;
        [SerializeField]
        private Image hpSlider;
        [SerializeField]
        private GameObject selectedFrame;

        public void Disable()
        {
            panel.SetActive(false);
        }

        public bool IsActive()
        {
            return panel.activeSelf;
        }

        public void SetFlag(Flag _flag)
        {
            panel.SetActive(true);
            selectedFlag = _flag;
            avatar.sprite = _flag.UnitStats.Avatar;
        }

        public void Select()
        {
            selectedFrame.SetActive(true);
            UI_UnitPanel.instance.ShowPanel(selectedFlag);
            // Without a parent list the frame and unit panel still show, but no previous entry is
            // cleared.
            if (uI_SelectedUnitsPanel == null)
                return;

            if(uI_SelectedUnitsPanel.currentSelectedUnit != null && uI_SelectedUnitsPanel.currentSelectedUnit != this)
            {
                uI_SelectedUnitsPanel.currentSelectedUnit.Unselect();
            }
            uI_SelectedUnitsPanel.currentSelectedUnit = this;
        }

        public void Unselect()
        {
            selectedFrame.SetActive(false);
        }

        public void RefreshHp()
        {
            // A destroyed flag compares equal to null in Unity, so the entry hides itself.
            if(selectedFlag == null)
            {
                Disable();
                return;
            }

            hpSlider.fillAmount = selectedFlag.Health / selectedFlag.AllMaxHealth;
            // The colour comes from the fill just set. At 50 of 100 health the fill is 0.5, which
            // fails the strict 0.5 test and turns orange.
            SetSliderColor(hpSlider.fillAmount);
        }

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

        public void OnPointerClick(PointerEventData eventData)
        {
            // clickCount grows with quick repeated clicks, and each click fires on its own. A
            // triple click therefore runs Select, then GoToUnit, then DeselectAllAndSelectThis.
            switch (eventData.clickCount)
            {
                case 1:
                    Select();
                    break;
                case 2:
                    GoToUnit();
                    break;
                case 3:
                    DeselectAllAndSelectThis();
                    break;
            }
        }

        private void GoToUnit()
        {
            // When the flag is missing, the camera stays where it is.
            if(selectedFlag == null)
                return;

            CameraController.instance.Goto(selectedFlag.transform.position);
        }

        private void DeselectAllAndSelectThis()
        {
            var player = NewBattlefield.Instance.GetPlayerBattlePlayer();

            player.deselectAll(true);
            player.SelectFlag(selectedFlag);
        }
    }

}
