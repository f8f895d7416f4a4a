/*
 * Tracks the recruit amount chosen for one unit definition and highlights the selected amount
 * button. SelectAmount and SelectAmountMax store the amount, while SelectButton moves the
 * highlight.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_RecruitPanel : MonoBehaviour
    {
        [SerializeField] private UnitObject unitObject;

        [Header("UI")] [SerializeField] private Image icon;
        [SerializeField] private TMP_Text amountText;

        [SerializeField] private Button recruitButton;
        [SerializeField] private Button fireButton;

        [Header("Costs")] [SerializeField] private TMP_Text workersNeeded;
        [SerializeField] private List<Image> costs_icons;
        [SerializeField] private List<TMP_Text> costs_amounts;

        [Header("RecruitAmounts")] [SerializeField]
        private Color selectedColor;

        [SerializeField] private Color unSelectedColor;
        private Image activeBorder;

        [SerializeField] private Image button_1;
        [SerializeField] private TMP_Text buttonText_1;
        [SerializeField] private TMP_Text buttonText_5;

        [SerializeField] private TMP_Text buttonText_10;
        [SerializeField] private TMP_Text buttonText_Max;
        /// <summary>
        /// Amount currently chosen on the panel; starts at 1.
        /// </summary>
        private int recruitAmount = 1;

        int maxRecruitAmount = 1;


        private void Refresh()
        {
        }

        public void SelectAmount(int _amount)
        {
            recruitAmount = _amount;
            Refresh();
        }

        public void SelectAmountMax()
        {
            recruitAmount = maxRecruitAmount;
            Refresh();
        }

        /// <summary>
        /// Resets the previously highlighted border to the unselected colour and normal parent
        /// scale before marking the new one, so at most one button is enlarged to 1.4 times its
        /// width and height.
        /// </summary>
        public void SelectButton(Image _border)
        {
            if (activeBorder != null)
            {
                activeBorder.color = unSelectedColor;
                activeBorder.transform.parent.localScale = new Vector3(1, 1, 1);
            }

            activeBorder = _border;
            activeBorder.color = selectedColor;
            activeBorder.transform.parent.localScale = new Vector3(1.4f, 1.4f, 1);
        }

        /// <summary>
        /// Calls CanRecruit up to 999 times and returns the loop index at the first failing check,
        /// so an immediate failure gives 0; finishing the loop also gives 0.
        /// </summary>
        int GetMaxAmount()
        {
            for (int i = 0; i < 999; i++)
            {
                if (!unitObject.CanRecruit().Result)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
