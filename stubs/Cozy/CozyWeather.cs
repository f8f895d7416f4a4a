// Stand-in for COZY weather (under the namespaces BelroTor.Cozy / BelroTor.Cozy.Data): the weather sphere, its day clock and weather profiles.
using UnityEngine;
using BelroTor.Cozy.Data;

namespace BelroTor.Cozy
{
    /// <summary>
    /// The scene's weather and clock. A day is 360 ticks; the clock runs 0.5 ticks a second of game
    /// time, so a day lasts 12 minutes at time scale 1.
    /// </summary>
    public class CozyWeather : MonoBehaviour
    {
        private const float TicksPerSecond = 0.5f;

        /// <summary>The weather sphere in use.</summary>
        public static CozyWeather instance;

        /// <summary>The effects module.</summary>
        public VFXModule VFX;

        /// <summary>Time of day in ticks, 0 to 360.</summary>
        public float currentTicks;

        [SerializeField] private WeatherProfile currentWeather;

        /// <summary>The clock time of <see cref="currentTicks"/> (4 minutes a tick).</summary>
        public MeridiemTime currentTime => new MeridiemTime { minutes = (int)(currentTicks * 4f) % 60 };

        /// <summary>
        /// Changes the weather to <paramref name="profile"/>; the change is made at once, the transition time is not used.
        /// </summary>
        public void SetWeather(WeatherProfile profile, float transitionTime)
        {
            currentWeather = profile;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            currentTicks = (currentTicks + Time.deltaTime * TicksPerSecond) % 360f;
        }
    }

    /// <summary>A clock time.</summary>
    public struct MeridiemTime
    {
        public int minutes;
    }
}

namespace BelroTor.Cozy.Data
{
    /// <summary>A weather type.</summary>
    public class WeatherProfile : ScriptableObject
    {
    }

    /// <summary>An effect a weather type plays.</summary>
    public abstract class FXProfile : ScriptableObject
    {
        public abstract void PlayEffect();

        public abstract void PlayEffect(float weight);

        public abstract void StopEffect();

        public abstract bool InitializeEffect(VFXModule VFX);
    }

    /// <summary>The module that plays weather effects.</summary>
    public class VFXModule : MonoBehaviour
    {
    }
}
