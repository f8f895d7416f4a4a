/*
 * Screen-space marker for a flag. SetFlag shows it with the unit icon, a border colour and a
 * slider sprite chosen by flag type; Refresh moves it and sets its fill; Disable hides it.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_FlagIcon_Prefab : MonoBehaviour
    {
        [SerializeField]
        private GameObject obj;
        [SerializeField]
        private Transform trans;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image slider;
        [SerializeField]
        private Image border;
        [SerializeField]
        private int offset = 20;

        public void SetFlag(Flag flag, Color borderColor, SoltaVex.Citizens.UnitUI.FlagType flagType)
        {
            obj.SetActive(true);
            border.color = borderColor;
            icon.sprite = flag.UnitStats.Icon;
            slider.sprite = UI_FlagIcons.instance.GetSliderSprite(flagType);
        }

        public void Refresh(Vector3 position, float sliderValue)
        {
            // Keeps the icon inside the screen edges, with an extra 20 pixels at the bottom. With
            // offset 20 on a 1920 by 1080 screen, position (-50, 5) becomes (20, 40).
            trans.position = new Vector3(Mathf.Clamp(position.x, offset, Screen.width - offset),
                Mathf.Clamp(position.y, offset + 20, Screen.height - offset), 0);
            slider.fillAmount = sliderValue;
        }

        public void Disable()
        {
            obj.SetActive(false);
        }
    }
}
