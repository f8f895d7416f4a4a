/*
 * Shows the current weather icon and a minutes:seconds countdown in a UI element that responds to
 * the pointer. In Start it subscribes to weather changes and to the per-second time tick from
 * ActionsManager, and it unsubscribes in OnDestroy. Both handlers read the WeatherController
 * singleton. Hovering shows the current profile in the shared info box, and leaving hides it.
 */
using BelroTor.Cozy.Data;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_Weather : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text timer;

        private void Start()
        {
            ActionsManager.instance.Weather.OnWeatherChangedCallback += SetWeather;
            ActionsManager.instance.Time.OnSecondTickCallback += RefreshTimeLeft;
        }


        private void OnDestroy()
        {
            ActionsManager.instance.Weather.OnWeatherChangedCallback -= SetWeather;
            ActionsManager.instance.Time.OnSecondTickCallback -= RefreshTimeLeft;
        }

        private void SetWeather(WeatherProfile currentProfile, WeatherProfile newProfile)
        {
            // Both profile arguments are ignored; the icon comes from WeatherController's current
            // profile, and the timer is refreshed at once rather than on the next tick.
            icon.sprite = WeatherController.Instance.CurrentProfile.Icon;

            RefreshTimeLeft(0);

        }

        private void RefreshTimeLeft(int _seconds)
        {
            if (WeatherController.Instance == null)
            {
                return;
            }
            // While CustomWeather has any entries, the timer text is blanked and no countdown is
            // shown.
            if (WeatherController.Instance.CustomWeather.Count > 0)
            {
                timer.text = "";
                return;
            }


            // TimeLeft is split into whole minutes and a two-digit seconds field, so 125 becomes
            // 2:05.
            int time = WeatherController.Instance.TimeLeft;
            int minutes = time / 60;
            int seconds = time % 60;

            timer.text = $"{minutes}:{seconds.ToString("00")}";
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Passes the current profile's Id and Description to the info box.
            UI_ActionInfoBox.instance.ShowInfo(WeatherController.Instance.CurrentProfile.Id, WeatherController.Instance.CurrentProfile.Description);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.HidePanel();
        }
    }
}
