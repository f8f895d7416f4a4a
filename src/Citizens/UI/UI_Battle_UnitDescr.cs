/*
 * Shows a hover panel for one battlefield flag. ShowCanvas opens it and fills the unit text that
 * doesn't change, a repeating Refresh updates live numbers every second, and a short hide timer
 * closes it unless ShowCanvas keeps being called.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_Battle_UnitDescr : MonoBehaviour
    {
        public static UI_Battle_UnitDescr instance;

        [SerializeField] private GameObject panel;
        [SerializeField] private RectTransform panelRT;

        [Header("Unit")] [SerializeField] private Image unit_icon;
        [SerializeField] private TMP_Text unit_Name;
        [SerializeField] private TMP_Text unit_Amount;

        [SerializeField] private TMP_Text unit_HP;
        [SerializeField] private TMP_Text unit_Attack;
        [SerializeField] private TMP_Text unit_AttackRange;
        [SerializeField] private TMP_Text unit_MovementSpeed;
        [SerializeField] private List<TMP_Text> unit_Descriptions;

        Flag flag;
        UnitObject unit;
        bool mouseOver;

        #region Awake/Start/Update/etc...
        
		private void Awake()
		{
			if (instance == null)            //Prevent the existance of multiple canvases
			{
                instance = this;
			}
			else if (instance != this)
			{
				Destroy(gameObject);
			}
		}
		#endregion


		public void ShowCanvas(Flag _flag)
        {
            // Each call pushes the hide back by 0.1 seconds, so the panel closes about 0.1 seconds
            // after the last call.
            CancelInvoke("HideCanvas");
            Invoke("HideCanvas",0.1f);
            // Repeated calls for the same flag only extend the timer; the panel is rebuilt only
            // when the flag changes.
            if(flag == _flag)
			{
                return;
			}

            flag = _flag;
            unit = flag.UnitStats.Original;

            panel.SetActive(true);

            // Stops any tween still running on the panel before the scale-up may start, so two
            // tweens never drive its scale at once.
            LeanTween.cancel(panel);
            
            if(panel.transform.localScale != Vector3.one)
                LeanTween.scale(panel, new Vector3(1, 1, 1), 0.7f).setEase(LeanTweenType.easeOutBack);

            SetUI();
            InvokeRepeating("Refresh", 0f, 1f);
        }

        private void HideCanvas()
        {
            // Clearing the flag makes the next ShowCanvas rebuild the panel, even for the same
            // flag.
            flag = null;
            CancelInvoke("Refresh");
            panel.gameObject.SetActive(false);
        }

        void SetUI()
		{
            if(unit == null)
			{
                return;
			}
            unit_icon.sprite = unit.Avatar;
            unit_Name.text = LocalizationManager.instance.GetText(unit.Name);

            // Shows one slot per description and hides the parent of each extra slot: three slots
            // with two descriptions leave slot 2 hidden.
            for (int i = 0; i < unit_Descriptions.Count; i++)
			{
                if(unit.Descriptions.Count - 1 < i)
				{
                    unit_Descriptions[i].transform.parent.gameObject.SetActive(false);
                }
				else
				{
                    unit_Descriptions[i].transform.parent.gameObject.SetActive(true);
                    unit_Descriptions[i].text = LocalizationManager.instance.GetText(unit.Descriptions[i]);
                }
            }
        }

        void Refresh()
		{
            if(flag == null)
			{
                panel.SetActive(false);
                CancelInvoke("Refresh");
                return;

            }

            unit_Amount.text = (flag.SubUnits.Count - 1).ToString();
            unit_HP.text = flag.Health.ToString() + "/" + flag.AllMaxHealth.ToString();
            unit_Attack.text = flag.TotalUnitDamage.ToString();
            unit_AttackRange.text = flag.BaseStats.AttackRange.ToString();
            unit_MovementSpeed.text = flag.CurrentLevelData.MovementSpeed.ToString();
            // Resizes the layout to the new text lengths within this same call.
            LayoutRebuilder.ForceRebuildLayoutImmediate(panelRT);
        }
    }
}
