/*
 * Base for timed casts: Initialise records the level, optionally spawns a floating countdown
 * number, then calls the AfterInitialise hook. Once Start has subscribed it to the per-second
 * tick, each tick lowers Duration and refreshes the number, and DurationEnd runs a single time
 * when Duration reaches zero.
 */
using DamageNumbersPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class CastBehaviour : MonoBehaviour
    {
        public Transform DmPosition;
        public DamageNumber DamageNumber;
        public int Level;
        public float Duration;
        /// <summary>
        /// Guards DurationEnd so that later ticks, with Duration below zero, do not call it again.
        /// </summary>
        private bool ended;

        private DamageNumber spawnedNumber;

        //Debug method
        public void Debug()
        {
            Initialise(Level);
        }

        public void Initialise(int level)
        {
            Level = level;
            
            if (DamageNumber != null)
            {
                // DmPosition must be set whenever DamageNumber is, since the number spawns at
                // DmPosition and is parented to it.
                spawnedNumber = DamageNumber.Spawn(DmPosition.position);
                spawnedNumber.transform.SetParent(DmPosition);
                spawnedNumber.lifetime = Duration;
                spawnedNumber.number = Duration;
            }
            AfterInitialise();
        }

        public virtual void AfterInitialise()
        {
            
        }

        public virtual void OnSecondTickCallback(int currentsecond)
        {
            Duration -= 1;
            if (spawnedNumber != null)
            {
                spawnedNumber.number = Duration;
                spawnedNumber.UpdateText();
            }

            // With Duration 10, the tenth tick brings it to 0 and triggers DurationEnd. Ticks that
            // happen before Start subscribes are not counted.
            if (Duration <= 0 && !ended)
            {
                ended = true;
                DurationEnd();
            }
            
                
            
        }

        public virtual void DurationEnd()
        {
        
        }
        
        private void Start()
        {
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
        }
        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTickCallback;
        }
    }
}
