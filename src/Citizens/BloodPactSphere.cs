/*
 * Takes a percentage of health from AI-owned flags that enter its trigger and keeps a running
 * total, while recording non-AI flags as friendly. The owning BloodPact calls HealFriendlyFlags
 * when its duration ends, which splits the stored total evenly among friendly flags that are still
 * alive.
 */
using System.Collections.Generic;
using SoltaVex.UI;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BloodPactSphere : MonoBehaviour
    {  
        /// <summary>
        /// Percent of a flag's Health taken on entry: with Health 200 and a value of 15, the flag
        /// takes 30.
        /// </summary>
        public float DamagePercentage;
        public bool PlayerOnly;
        public bool AiOnly;
        public Sprite HealingIcon;
        public Sprite DamageIcon;
    
        public List<Flag> AffectedFlags = new List<Flag>();

        public List<Flag> FriendlyFlags = new List<Flag>();


        /// <summary>
        /// Sum of damage dealt on entry; nothing in this class resets it.
        /// </summary>
        public float StolenHealthTotal;

        private void OnDisable()
        {
            AffectedFlags.RemoveAll(n => n == null);

            foreach (var flag in AffectedFlags)
            {
                if (flag == null || !flag.IsAlive)
                {
                    continue;
                }  
            }
        }

        public void HealFriendlyFlags()
        {
            Debug.Log("Healing friendly flags");
            // Dead and destroyed flags are dropped first, so the share is divided among flags that
            // can be healed; with no flags left the loop does not run and nothing is divided.
            FriendlyFlags.RemoveAll(n=> n == null || !n.IsAlive);
            foreach (var flag in FriendlyFlags)
            {
                // Even share: 60 stolen across 3 flags heals 20 each, and the label shows it with
                // no decimals.
                var amountPer = StolenHealthTotal / FriendlyFlags.Count;
                flag.Heal(amountPer, true);
                if (SoltaVex.UI.UI_FloatingBarsManager.instance != null)
                {
                    SoltaVex.UI.UI_FloatingBarsManager.instance.CreateBar(HealingIcon, amountPer.ToString("F0"),flag.CachedTransform.position, Color.green);
                }
            }
        }
        private void OnTriggerEnter(Collider other)
        {
            AffectedFlags.RemoveAll(n => n == null);

            var flag = other.gameObject.GetComponent<Flag>();
            if (flag != null && flag.IsAlive)
            {

                // AI ownership decides the side: AI flags are drained, and every other living flag
                // is treated as friendly.
                if (flag.OwnerPlayer.OwnerCivilisation.IsAi)
                {
                    AffectedFlags.Add(flag);
                    float damageAdded = ((flag.Health / 100f) * DamagePercentage);
                    flag.TakeDamage(damageAdded, null, DataManager.Instance.GetDamageType("StandardEnemy"));
                    StolenHealthTotal += damageAdded;
                    AffectedFlags.Add(flag);
                    if (SoltaVex.UI.UI_FloatingBarsManager.instance != null)
                    {
                        SoltaVex.UI.UI_FloatingBarsManager.instance.CreateBar(DamageIcon, "", flag.CachedTransform.position, Color.red);
                    }
                    
                }
                else
                {
                    FriendlyFlags.Add(flag);
                }
                
                
            }
        }
    
        private void OnTriggerExit(Collider other)
        {

        }
    }
}
