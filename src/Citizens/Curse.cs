/*
 * Shows the visual matching its cast level and plays a random start sound after CastBehaviour
 * initialises it. At the end of the countdown, it turns off the child sphere collider so no more
 * flags are detected, then sinks 15 units over 5 seconds and destroys itself.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Curse : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        public List<AudioClip> StartAudio = new List<AudioClip>();
        public override void AfterInitialise()
        {
            base.AfterInitialise();

            // Any level other than 1, 2 or 3 leaves all three visuals inactive.
            if (Level == 1)
            {
                LevelOne.SetActive(true);
            }else if (Level == 2)
            {
                LevelTwo.SetActive(true);
            }else if (Level == 3)
            {
                LevelThree.SetActive(true);
            }
            SoundManager.Instance.RandomSoundEffect(StartAudio);
        }

        public override void DurationEnd()
        {
            base.DurationEnd();
            GetComponentInChildren<SphereCollider>().enabled = false;
            LeanTween.moveLocalY(gameObject, transform.position.y - 15f, 5f).setOnComplete(DestroyMe);

        }

        public void DestroyMe()
        {
            Destroy(gameObject);
        }
    }
}
