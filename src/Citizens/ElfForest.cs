/*
 * Raises trees out of the ground, fades in fog and a decal, and spawns reinforcement flags chosen
 * by cast level. It keeps its own per-second countdown, whose length is set by level. When the
 * countdown runs out, the object sinks while the decal fades, then the spawned flags are killed
 * and the object is destroyed.
 */
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace SoltaVex.Citizens
{
    public class ElfForest : CastBehaviour
    {        
        public AudioClip Clip;
        public List<GameObject> Trees = new List<GameObject>();
        public GameObject LevelOne;
        public List<CastReinforcementSpawn> Reinforcements = new List<CastReinforcementSpawn>();
        /// <summary>
        /// Hides the inherited float Duration, so this int counts down separately from the base
        /// class field.
        /// </summary>
        public int Duration = 10;
        public SpawnArea SpawnArea;
        public DecalProjector Projector;
        public Material Fog;
        public List<Flag> SpawnedFlags = new List<Flag>();

        private int life;
        public override void AfterInitialise()
        {
            // Only level 1 shows LevelOne. Levels 2 and 3 set the duration alone, and other levels
            // keep the inspector value.
            if (Level == 1)
            {
                LevelOne.SetActive(true);
                Duration = 30;
            }else if (Level == 2)
            {
                
                Duration = 60;
            }else if (Level == 3)
            {
                Duration = 120;
            }

            SoundManager.Instance.PlaySound(Clip);
            var terrainLayer = LayerMask.NameToLayer("GroundTerrain");
            // Turns the layer index into a bit mask: if GroundTerrain were layer 8, the mask would
            // be 256, so the raycast hits that layer alone.
            var terrainLayerMask = (LayerMask)(1 << terrainLayer);

            foreach (var tree in Trees)
            {
                // Casts down from 30 units above each tree, over 1000 units. A tree with no
                // terrain below it stays where it is.
                if (Physics.Raycast(tree.transform.position + new Vector3(0,30f,0), Vector3.down, out var hit, 1000f, terrainLayerMask))
                {
                    
                    // Sinks the tree 10 units under the ground, then tweens it back up to ground
                    // height over 1.5 to 2 seconds with an overshoot ease.
                    tree.transform.position = hit.point + new Vector3(0, -10f, 0);
                    LeanTween.moveY(tree, hit.point.y, UnityEngine.Random.Range(1.5f, 2f)).setEaseOutBack();
                }
            }
            
            // Uses the first decal projector that is active and enabled. Without one, there is no
            // decal fade and StartDestruction does nothing.
            Projector = GetComponentsInChildren<DecalProjector>().FirstOrDefault(n => n.isActiveAndEnabled);

            if (Projector)
            {
                StartCoroutine(Fade());
            }
            StartCoroutine(FadeFog());

            // Only entries whose CastLevel matches Level spawn. For example, two level 2 entries
            // with Amount 3 and 2 spawn five flags, each at a random spawn point.
            foreach (var reinforcement in Reinforcements.Where(n=> n.CastLevel == Level).ToList())
            {
                for(int i=0;i<reinforcement.Amount;i++)
                {
                    var spawnedFlag = SpawnArea.SpawnFlag(reinforcement.Unit, SpawnArea.SpawnPoints.GetRandomElement().transform.position, false, false);
                    spawnedFlag.SpawnUnit(50);

                    // Tracked so that DestroyMe can kill these flags when the forest is removed.
                    SpawnedFlags.Add(spawnedFlag);
                }
            }
            
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
        }

        private void OnSecondTickCallback(int currentsecond)
        {
            Duration -= 1;
            if (Duration <= 0)
            {
                StartDestruction();
            }
        }

        private void StartDestruction()
        {
            if (Projector)
            {
                LeanTween.moveLocalY(gameObject, transform.position.y - 15f, 5f).setOnComplete(DestroyMe);
                StartCoroutine(Fade(true));
            }
        }
        
        private void DestroyMe()
        {
            // Flags already destroyed compare equal to null in Unity, so they are dropped before
            // Die is called.
            SpawnedFlags.RemoveAll(n => n == null);

            foreach (var flag in SpawnedFlags)
            {
                flag.Die(null, true);
            }
            
            Destroy(gameObject);
            
        }
        
        private IEnumerator FadeFog()
        {
            float elapsedTime = 0f;

            while (elapsedTime < 3f)
            {
                elapsedTime += Time.deltaTime;
                // Alpha rises linearly from 0 to 0.22 over 3 seconds. Lerp clamps, so the last
                // frame lands on 0.22 exactly.
                float newOpacity = Mathf.Lerp(0f, 0.22f, elapsedTime / 3f);

                // Update the material color with the new opacity value
                Color newColor = Fog.color;
                newColor.a = newOpacity;
                Fog.SetColor("_BaseColor", newColor);

                yield return null;
            }
            yield break;
        }

        private IEnumerator Fade(bool toZero = false)
        {
            float elapsedTime = 0f;
            var originalFactor = 0f;
            var endFactor = 1f;

            // Fading out starts from the projector's current factor rather than 1, so a fade-in
            // that has not finished does not jump.
            if (toZero)
            {
                originalFactor = Projector.fadeFactor;
                endFactor = 0f;
            }

            while (elapsedTime < 3f)
            {
                elapsedTime += Time.deltaTime;
                
                Projector.fadeFactor = Mathf.Lerp(originalFactor, endFactor, elapsedTime / 3f);

                yield return null;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.TryGetComponent<Flag>(out var flag))
            {
                if (!flag.OwnerPlayer.Ai)
                {
                    
                }
            }
        }
    }
}
