/*
 * When a caravan enters this trigger, its reward is scaled by the CaravanHandler multiplier, added
 * to resources, announced through callback and log, and the caravan flag dies.
 */
using System;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class CaravanDestination : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            Caravan caravan = other.GetComponent<Caravan>();
            if (caravan != null)
            {
                foreach(ResourceAmount res in caravan.Reward)
                {
                    double multiplier = 1;
                    if (CaravanHandler.Instance != null)
                    {
                        multiplier = CaravanHandler.Instance.CaravanMultiplier;
                    }
                    // Rounds to nearest with ties to even, so 7 at 1.5 gives 10.5, which becomes
                    // 10; the scaled value is written back into the reward that the callback and
                    // log receive.
                    res.Amount = Convert.ToInt32(res.Amount * multiplier);

                    ResourcesManager.instance.AddResource(res.Resource, res.Amount);
                    SoundManager.Instance.Play(SoundLibrary.Instance.CaravanReachedTarget);
                }
                
                ActionsManager.instance.Units.CallOnCaravanGaveResourceCallback(caravan.Flag, caravan.Reward);
                GameLog.instance.AddLog("CaravanArrived", GameLog.LogColor.green, caravan.Reward);
                caravan.Flag.Die();
            }
        }
    }
}
