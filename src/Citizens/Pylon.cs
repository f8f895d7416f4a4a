/*
 * A cast effect that raises the model for its Level out of the ground with an overshooting ease,
 * and plays a random start sound. When its duration ends it sinks over five seconds and then
 * destroys itself.
 */
using System.Collections.Generic;
using DamageNumbersPro;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Pylon : CastBehaviour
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
                MoveStart(LevelOne);
            }
            else if (Level == 2)
            {
                LevelTwo.SetActive(true);
                MoveStart(LevelTwo);
            }
            else if (Level == 3)
            {
                LevelThree.SetActive(true);
                MoveStart(LevelThree);
            }
            
            SoundManager.Instance.RandomSoundEffect(StartAudio);
        }

        private void MoveStart(GameObject o)
        {
            // The target height is taken before the 10-unit drop, so the tween brings the model
            // back to where it was placed.
            var pos = o.transform.position;
            o.transform.position += new Vector3(0, -10.0f, 0);
            LeanTween.moveY(o, pos.y, Random.Range(1.5f, 2.0f)).setEaseOutBack();
            
        }
        
        public override void DurationEnd()
        {
            // Tweens local Y toward the current world Y minus 15 over 5 seconds; destruction waits
            // for the tween to complete.
            LeanTween.moveLocalY(gameObject, transform.position.y - 15, 5)
                .setOnComplete(DestroyMe);
        }

        private void DestroyMe()
        {
            Destroy(gameObject);
        }
    }
}
