/*
 * Shows fire visuals for a fixed lifetime and puts a stackable percentile fire damage-over-time
 * effect on each AI-owned flag that enters its trigger. Its own per-second counter destroys the
 * object on the tenth tick.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FireRain : CastBehaviour
    {
        public GameObject Fire;
        public GameObject FireTwo;
        private int life;
        public override void AfterInitialise()
        {
            Fire.SetActive(true);
            // Fire is shown at every level, and FireTwo is added for level 2 alone.
            if (Level == 2)
            {
                FireTwo.SetActive(true);
            }
            
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTickCallback;
        }

        private void OnSecondTickCallback(int currentsecond)
        {
            life += 1;
            if (life >= 10)
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.gameObject.TryGetComponent<Flag>(out var flag))
            {
                return;
            }

            // Flags whose owner is not AI are ignored here.
            if (!flag.OwnerPlayer.Ai)
            {
                return;
            }

            int dpsDuration = 5;
            float dpsTick = 1;
            // Levels map to tick and length: 1 gives 1 for 5 seconds and 2 gives 2 for 8. Level 3
            // first takes 2 and 8, then the next check raises it to 3 for 12.
            if (Level == 2 || Level == 3)
            {
                dpsTick = 2f;
                dpsDuration = 8;
            }

            if (Level == 3)
            {
                dpsTick = 3f;
                dpsDuration = 12;
            }
            
            var dpsData = new DpsData()
            {
                Duration = dpsDuration,
                DamagePerSecond = dpsTick,
                CopyCasterDamage = false,
                DamageType = "KWord_Fire",
                DpsStackable = true,
                PercentileDamage = true,
                PercentileBaseDamage = false,
                EffectId = "Fire",
                CopyOwnerDamage = false
            };

            DpsManager.Instance.AddDps(dpsData, flag, null);

        }
    }
}
