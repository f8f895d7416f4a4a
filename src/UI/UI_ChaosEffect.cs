/*
 * Shows one active chaos modifier as an icon with a countdown, and shows its name and description
 * in the info box on hover. SetEffect fills the entry and subscribes it to the per-second tick;
 * when time runs out the countdown hides the entry and unsubscribes, which lets the panel's pool
 * reuse it.
 */
using SoltaVex.Citizens;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_ChaosEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private Image      icon;
        [SerializeField] private TMP_Text   timer;

        private string  title;
        private string  description;
        private int     timeLeft;

        public bool IsActive() => panel.activeSelf;

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= RefreshTimer;
        }

        public void SetEffect(UnitAbilityModifier modifier, BattlePlayer player)
        {
            panel.SetActive(true);

            icon.sprite = modifier.Icon;

            title = modifier.Name;
            description = modifier.Description;

            timeLeft = (int)modifier.Duration;

            //Refresh but not subscribe
            RefreshTimer();
            ActionsManager.instance.Time.OnSecondTickCallback += RefreshTimer;
        }

        private void RefreshTimer(int currentSecond = 0)
        {
            // When the time has run out, the icon hides and unsubscribes.
            if (timeLeft <= 0)
            {
                ActionsManager.instance.Time.OnSecondTickCallback -= RefreshTimer;
                panel.SetActive(false);
                return;
            }

            timeLeft--;
            int minutes = timeLeft / 60;
            int seconds = timeLeft % 60;

            timer.text = string.Format("{0}:{1}", minutes, seconds.ToString("00"));
        }

        public void OnPointerEnter(PointerEventData eventData) => UI_ActionInfoBox.instance.ShowInfo(title, description, "", "", "", null, "");
        public void OnPointerExit(PointerEventData eventData) => UI_ActionInfoBox.instance.HidePanel();
    }
}
