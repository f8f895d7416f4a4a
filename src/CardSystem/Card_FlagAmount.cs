/*
 * Card that raises the Flags storage capacity by flagAmount while it is active and lowers it by
 * the same amount on expiry. After each change it raises a resource-change event for the flag
 * resource with an amount of 0, so listeners are told the resource changed though the stored
 * amount itself is untouched.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/Flag Amount Card", order = 99)]
    public class Card_FlagAmount : Card
    {
        public int flagAmount;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            base.OnCardUse();
            ResourcesManager.instance.ChangeStorageCapacity(ResourceStorage.Flags, flagAmount);
            ActionsManager.instance.Resources.CallResourceChange(ResourcesManager.instance.GetPlayerResource("Flag_res_name"), 0);
        }
        public override void OnCardExpired()
        {
            base.OnCardExpired();
            ResourcesManager.instance.ChangeStorageCapacity(ResourceStorage.Flags, -flagAmount);
            ActionsManager.instance.Resources.CallResourceChange(ResourcesManager.instance.GetPlayerResource("Flag_res_name"), 0);
        }
        public override string GetDescription()
        {
            // The localized description receives flagAmount as {0}.
            return string.Format(LocalizationManager.instance.GetText(Description),
                flagAmount);
        }
    }   
}
