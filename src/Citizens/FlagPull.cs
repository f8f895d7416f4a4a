/*
 * Collects non-building flags that enter its trigger during its first 0.3 seconds. It then pulls
 * them all to its own position once, stunning each and redirecting its target there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FlagPull : MonoBehaviour
    {
        public bool PullAi = true;

        public bool PullPlayer;
        
        private List<Flag> _flags = new List<Flag>();

        private void Start()
        {
            // Runs a single time, so flags that enter later are still added to the list but are
            // not pulled.
            Invoke("PullFlags", 0.3f);
        }

        private void PullFlags()
        {
            
                foreach (var flag in _flags)
                {
                    if (flag == null)
                    {
                        continue;
                    }
                    LeanTween.move(flag.gameObject, transform.position, 1f);
                    // The 1.3 second stun covers the whole 1 second move.
                    flag.AddStatusEffect(1.3f, "Stunned", false, new List<float>());
                    flag.ObjectTarget = null;
                    flag.Target = transform.position;

                }

        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent<Flag>(out var flag))
            {
                if (flag.UnitStats.IsBuilding)
                {
                    return;
                }
                // Player units are tested first, and a flag matching neither enabled side is not
                // collected.
                if (PullPlayer && flag.PlayerUnit)
                {
                    _flags.Add(flag);
                    return;
                }
                if (PullAi && !flag.PlayerUnit)
                {
                    _flags.Add(flag);
                    return;
                }
                
                return;
            }
            
        }
    }
}
