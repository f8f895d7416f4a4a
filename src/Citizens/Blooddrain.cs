/*
 * Shows the visual for its cast level and plays a random start sound once CastBehaviour
 * initialises it. When the countdown ends, it disables the child sphere collider so nothing more
 * is detected, then sinks 15 units over 5 seconds and destroys itself.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Blooddrain : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        public List<AudioClip> StartAudio = new List<AudioClip>();

        public override void AfterInitialise()
        {
            base.AfterInitialise();

            // A level outside 1 to 3 leaves every visual inactive.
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
