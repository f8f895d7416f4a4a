/*
 * Trigger volume that keeps ParentTnt.Flags up to date with the flags inside it. AI flags are
 * added on entry. Player flags are added only when DamagePlayerUnits is set. Contains checks
 * prevent duplicates, and flags are removed on exit.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TNTRange : MonoBehaviour
    {
        public TNT ParentTnt;

        private void OnTriggerEnter(Collider other)
        {
            var flag = other.GetComponent<Flag>();

            if (flag != null)
            {
                // A player flag with DamagePlayerUnits off falls through to the AI test below, so
                // it is added only if its civilisation also reports IsAi.
                if (flag.OwnerPlayer.OwnerCivilisation.IsPlayer && ParentTnt.DamagePlayerUnits)
                {
                    if (!ParentTnt.Flags.Contains(flag))
                    {
                        ParentTnt.Flags.Add(flag);
                    }
                }
                else if (flag.OwnerPlayer.OwnerCivilisation.IsAi && !ParentTnt.Flags.Contains(flag))
                { 
                    ParentTnt.Flags.Add(flag);
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var flag = other.GetComponent<Flag>();

            if (flag != null)
            {
                // Removed whatever its civilisation; List.Remove does nothing for a flag that was
                // never added.
                ParentTnt.Flags.Remove(flag);
            }
        }
    }
}
