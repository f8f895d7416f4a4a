/*
 * A cast effect that runs the base initialisation, shows the model for its Level and plays a
 * random start sound. When its duration ends it runs the base handling, then sinks over five
 * seconds and destroys itself.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class WallCircle : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        
        public List<AudioClip> StartAudio = new List<AudioClip> ();

        public override void AfterInitialise()
        {
            base.AfterInitialise();

            // A Level outside 1 to 3 activates no model, but the start sound still plays.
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
            // Destruction waits for the 5-second tween that moves local Y toward the current world
            // Y minus 15.
            LeanTween.moveLocalY(gameObject, transform.position.y - 15, 5).setOnComplete(DestroyMe);
        }

        public void DestroyMe()
        {
            Destroy(gameObject);
        }
    }
}
