/*
 * Drives the game's weather. A singleton that also serves the modding API, it applies
 * GameWeatherProfile entries through Cozy Weather and counts each profile's duration down on the
 * time system's per-second tick. When the countdown runs out, a random different profile takes
 * over, unless custom weather entries exist; those switch at matching clock times instead. A
 * switch expires the old profile's cards unless told not to, uses the new ones, starts a
 * transition, resets TimeLeft and raises the weather-changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroTor.Cozy;
using SoltaVex.Citizens;
using Steamworks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using WusModApi;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens
{
    public class WeatherController : MonoBehaviour, IWeather
    {
        public static WeatherController Instance;

        public List<CustomWeather> CustomWeather = new List<CustomWeather>();
        public List<GameWeatherProfile> Profiles = new List<GameWeatherProfile>();
        public GameWeatherProfile CurrentProfile;
        public bool StartWithWeather = true;
        public int TimeLeft = 0;
        
        [SerializeField]
        private bool _forceWeather;

        public bool ForceWeather
        {
            get => _forceWeather;
            set => _forceWeather = value;
        }
        
        private void Awake()
        {
            Instance = this;


        }

        private void Start()
        {
            // Registers as the modding API's weather provider and subscribes to the per-second
            // tick that drives every timed change.
            ModdingApi.Weather = this;
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTick;
            if (StartWithWeather)
            {
                // The start-up weather is applied directly: no old cards are expired and no
                // weather-changed event is raised. Convert.ToInt32 rounds a fractional random
                // value to the nearest whole number instead of truncating it.
                var transtiontime = Convert.ToInt32(Random.Range(CurrentProfile.TransitionTime.x, CurrentProfile.TransitionTime.y));
                CozyWeather.instance.SetWeather(CurrentProfile.Profile, transtiontime);

                TimeLeft = Convert.ToInt32(Random.Range(CurrentProfile.Duration.x, CurrentProfile.Duration.y));

                foreach (var card in CurrentProfile.Cards)
                {
                    card.OnCardUse(1);
                }
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes so the time system no longer calls back into this destroyed object.
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTick;
        }

        private void OnSecondTick(int currentsecond)
        {
            // With fewer than two profiles there is no other profile to pick at random, so the
            // tick does nothing unless custom weather exists.
            if (Profiles.Count == 0 || Profiles.Count == 1)
            {
                if (CustomWeather.Count == 0)
                {
                    return;
                }
            }
            // Forced weather freezes the countdown and every automatic change.
            if (ForceWeather)
            {
                return;
            }

            TimeLeft--;

            // Random switching runs only without custom weather and always picks a profile other
            // than the current one; SetWeather then resets TimeLeft.
            if (TimeLeft <= 0 && CustomWeather.Count == 0)
            {

                var randomProfile = Profiles.Where(p => p != CurrentProfile).ToList().GetRandomElement();
                SetWeather(randomProfile);

            }
            
            if (CustomWeather.Count > 0)
            {
                // Custom weather fires only on the tick whose clock minute and second match an
                // entry; the first matching entry wins.
                var customWeather =
                    CustomWeather.FirstOrDefault(n => n.Minute == Clock.Instance.CurrentMinute && n.Second == Clock.Instance.CurrentSecond);
                if (customWeather!=null)
                {
                    SetWeather(customWeather.Profile);
                }

            }


        }

        public GameWeatherProfile GetProfile(string id)
        {
            return Profiles.FirstOrDefault(n => n.Id == id); 
        }
        
        /// <summary>
        /// The string overload always expires the old cards, unless no profile has the id, in which
        /// case nothing changes. A duration of -1 picks a random one from the profile.
        /// </summary>
        public void SetWeather(string profile, int duration = -1)
        {
            var gameProfile = GetProfile(profile);
            if (gameProfile == null)
            {
                return;
            }

            SetWeather(gameProfile, true, duration);
        }

        public string GetCurrentWeather()
        {
            if (CurrentProfile != null)
                return CurrentProfile.Id;
            return String.Empty;
        }

        public int GetWeatherTimeLeft()
        {
            if (CurrentProfile != null)
                return TimeLeft;
            return 0;
        }

        /// <summary>
        /// Captures the outgoing profile before overwriting it, so the change event gets both old
        /// and new. Passing the current profile again still expires and reuses its cards when
        /// expireCards is true.
        /// </summary>
        public void SetWeather(GameWeatherProfile newProfile,bool expireCards = true, int duration = -1)
        {
            var oldProfile = CurrentProfile != null ? CurrentProfile.Profile : null;
            if (CurrentProfile != null && expireCards)
            {
                foreach (var card in CurrentProfile.Cards)
                {
                    card.OnCardExpired();
                }
            }

            CurrentProfile = newProfile;
            foreach (var card in CurrentProfile.Cards)
            {
                card.OnCardUse(1);
            }

            var transtiontime =  Convert.ToInt32(Random.Range(newProfile.TransitionTime.x,newProfile.TransitionTime.y));
            CozyWeather.instance.SetWeather(newProfile.Profile, transtiontime);
            // -1 picks a random duration; any other value, including 0, becomes the number of
            // ticks left. With 0, the next unforced tick drops TimeLeft below zero and can trigger
            // a random change.
            if (duration == -1)
            {
                TimeLeft = Convert.ToInt32(Random.Range(newProfile.Duration.x, newProfile.Duration.y));
            }
            else
            {
                TimeLeft = duration;
            }
            ActionsManager.instance.Weather.CallOnWeatherChanged(oldProfile, newProfile.Profile);

        }
        
        public void Test(string name, float max)
        {
            

            // Sets a global shader float that every shader reading that property name sees.
            Shader.SetGlobalFloat(name, max);
        }

        public void GetTime()
        {

            Debug.Log(CozyWeather.instance.currentTime.minutes);
            
        }
    }
}
