/*
 * Loot that the first non-building flag of a player civilisation to touch its trigger collects.
 * PickUp adds each Reward resource and plays the pickup sound, either globally or through that
 * flag's AudioSource. It then raises the loot callback and shrinks the object over one second
 * before destroying it. On level victory an untaken item is collected for the player's first owned
 * flag.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FlagPickupItem : MonoBehaviour
    {
        public List<ResourceAmount> Reward = new List<ResourceAmount>();
        /// <summary>
        /// Set at the end of PickUp; PickUp itself does not check it, only its callers do.
        /// </summary>
        private bool Taken;
        public AudioClip PickupSound;
        public bool GlobalSound;

        private void Start()
        {
            ActionsManager.instance.Game.OnLevelVictoryCallback += PickUpAfterEnd;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnLevelVictoryCallback -= PickUpAfterEnd;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (Taken)
            {
                return;
            }
            Flag enteringFlag = other.GetComponent<Flag>();
            if (enteringFlag != null && enteringFlag.OwnerPlayer.OwnerCivilisation.IsPlayer && !enteringFlag.UnitStats.IsBuilding)
            {
                PickUp(enteringFlag);
            }
        }

        public void PickUp(Flag flag)
        {
            foreach (var resource in Reward)
            {
                ResourcesManager.instance.AddResource(resource.Resource, resource.Amount);
            }

            LeanTween.scale(this.gameObject, Vector3.zero, 1f).setOnComplete(Kill);
            if (GlobalSound)
            {
                SoundManager.Instance.Play(PickupSound);
            }
            else
            {
                SoundManager.Instance.Play(PickupSound, ref flag.AudioSource);
            }
            
            ActionsManager.instance.Units.CallOnPickedUpLootCallback(flag, Reward);
            Taken = true;
        }

        private void PickUpAfterEnd()
        {
            // When the player owns no flags the item stays untaken.
            var flag = NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags.FirstOrDefault();
            if (flag != null && !Taken)
            {
                PickUp(flag);
            }
        }

        private void Kill()
        {
            Destroy(this.gameObject);
        }
    }
}
