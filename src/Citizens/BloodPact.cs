/*
 * Shows the visual for its cast level and plays a random start sound once CastBehaviour
 * initialises it. When the countdown ends, it stops the child sphere from detecting flags, pays
 * the sphere's stolen health out to friendly flags, then sinks and destroys itself.
 */
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BloodPact : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        public List<AudioClip> StartAudio = new List<AudioClip>();

        public override void AfterInitialise()
        {
            base.AfterInitialise();

            // Levels outside 1 to 3 activate no visual.
            if (Level == 1)
            {
                LevelOne.SetActive(true);
            }
            else if (Level == 2)
            {
                LevelTwo.SetActive(true);
            }
            else if (Level == 3)
            {
                LevelThree.SetActive(true);
            }
            SoundManager.Instance.RandomSoundEffect(StartAudio);
        }

        public override void DurationEnd()
        {
            base.DurationEnd();
            GetComponentInChildren<SphereCollider>().enabled = false;
            // Tweens local Y to 15 below the current world Y over 5 seconds, and DestroyMe runs
            // when the tween completes.
            LeanTween.moveLocalY(gameObject, transform.position.y - 15f, 5f).setOnComplete(DestroyMe);
            GetComponentInChildren<BloodPactSphere>().HealFriendlyFlags();
            
        }

        public void DestroyMe()
        {
            Destroy(gameObject);
        }
    }
}
