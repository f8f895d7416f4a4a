/*
 * Turns on the visual for its cast level and plays a random start sound after CastBehaviour
 * initialises it. When the countdown ends, it disables the child sphere collider so no new flags
 * are detected, then sinks 15 units over 5 seconds and destroys itself.
 */
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Paralysis : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        public List<AudioClip> StartAudio = new List<AudioClip>();
        public override void AfterInitialise()
        {
            base.AfterInitialise();

            // With a level outside 1 to 3, no visual is activated.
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
