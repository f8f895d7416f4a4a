/*
 * Turns an Effect object on or off once per second as the in-game clock ticks. A current weather
 * profile found in Profiles forces the effect on while UseWeatherOverride is set. Otherwise the
 * effect is on from a slightly randomised start tick up to 360 and for any tick below 100, and off
 * in between. It subscribes to the tick in Start and unsubscribes in OnDestroy.
 */
using System.Collections.Generic;
using BelroTor.Cozy;
using HeathenEngineering;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class NightEffect : HeathenBehaviour
    {
        public GameObject Effect;
        public bool UseWeatherOverride;
        public List<GameWeatherProfile> Profiles = new List<GameWeatherProfile>();
        
        private const int startNightTick = 280;
        private const int endNightTick = 100;
        private float delay;
        
        public void Start()
        {
            // A per-instance offset of 0 to 2 ticks, so effects in the scene switch on at slightly
            // different moments.
            delay = Random.Range(0f, 2);
            
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
        }

        private void OnSecondTickCallback(int currentTick)
        {
            //Check the current weather profile and if it is a match then turn on the effect.
            if (UseWeatherOverride == true && WeatherController.Instance != null && Profiles.Contains(WeatherController.Instance.CurrentProfile))
            {
               if (!Effect.activeInHierarchy)
                    Effect.gameObject.SetActive(true);
               // Returning here keeps the tick-based check below from switching the effect off
               // while the override applies.
               return;
            }
            
            // Example: with a delay of 1.4 the start tick is (int)281.4 = 281; the offset keeps it
            // between 280 and 282.
            var startTick = (int)(startNightTick + delay) % 360;
            // && binds tighter than ||, so this reads as (start tick through 360) or (below 100),
            // a night span that wraps past 360 to 0.
            if (CozyWeather.instance.currentTicks >= startTick && CozyWeather.instance.currentTicks <= 360 || CozyWeather.instance.currentTicks < endNightTick)
            {
                if (!Effect.activeInHierarchy)
                {
                    Effect.gameObject.SetActive(true);
                }
            }
            else if (Effect.activeInHierarchy)
            {
                Effect.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the time manager from calling into this object after it is
            // destroyed.
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTickCallback;
        }
    }
}
