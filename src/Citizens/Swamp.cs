/*
 * A cast effect that shows the model for its Level, plays a random start sound and subscribes to
 * the per-second tick. When its duration ends, it sinks and destroys itself while its decal fades
 * out. That happens only if an active decal projector was found at start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace SoltaVex.Citizens
{
    public class Swamp : CastBehaviour
    {
        public GameObject LevelOne;
        public GameObject LevelTwo;
        public GameObject LevelThree;
        public DecalProjector Projector;
        
        
        int life;
        
        public List<AudioClip> StartAudio = new List<AudioClip> ();
        
        public override void AfterInitialise()
        {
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

            // Runs after the level model is activated, so a projector under that model can pass
            // the isActiveAndEnabled filter while those under inactive models cannot; if none is
            // found, DurationEnd does nothing.
            Projector = GetComponentsInChildren<DecalProjector>().FirstOrDefault(n => n.isActiveAndEnabled);
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
            SoundManager.Instance.RandomSoundEffect(StartAudio);
        }

        public override void DurationEnd()
        {
            if (Projector)
            {
                // Sinks over 5 seconds while the 3-second fade runs alongside it, so the decal is
                // gone before the object is destroyed.
                LeanTween.moveLocalY(gameObject, transform.position.y - 15, 5).setOnComplete(DestroyMe);
                StartCoroutine(Fade());
            }
        }

        private void DestroyMe()
        {
            Destroy(gameObject);
        }

        private IEnumerator Fade()
        {
            float elapsedTime = 0.0f;
            var originalFactor = Projector.fadeFactor;
            
            // Fades linearly, so at 1.5 seconds the factor is half the original; Mathf.Lerp clamps
            // t, so the frame where elapsedTime passes 3 lands exactly on 0.
            while (elapsedTime < 3f)
            {
                elapsedTime += Time.deltaTime;
                
                float newAlpha = Mathf.Lerp(originalFactor, 0.0f, elapsedTime / 3f);
                Projector.fadeFactor = newAlpha;
                
                yield return null;
            }
        } 
        
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent(out Flag flag))
            {
                if (flag.OwnerPlayer.Ai)
                {
                }
            }
        }
    }
}
