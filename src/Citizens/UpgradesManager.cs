/*
 * Tracks bought town hall upgrades in two stores: single upgrades as a list of IDs and repeatable
 * endless-mode upgrades as a count per ID. AddUpgrade records a purchase and saves both stores
 * through BaseSaveManager, SetUpEndlessModeUpgradeCards applies each owned repeatable upgrade's
 * cards with its count, and ResetEndlessModeUpgrades refunds their gold and clears them. The first
 * instance to wake becomes the singleton; later ones destroy their GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.BattleGame;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens
{
    public class UpgradesManager : MonoBehaviour
    {
        public static UpgradesManager instance;

        public List<string> UnlockedUpgrades = new List<string>();
        public Dictionary<string, int> UnlockedEndlessModeUpgrades = new Dictionary<string, int>();

        public List<TownHallUpgrade> GameUpgrades;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void ClearUpgrades()
        {
            UnlockedUpgrades.Clear();
            UnlockedEndlessModeUpgrades.Clear();
        }

        public void AddUpgrade(TownHallUpgrade upgrade)
        {
            if(upgrade.SingleUpgrade)
            {
                // A List allows duplicates, so adding the same single upgrade twice stores its ID
                // twice and calls SetCards again.
                UnlockedUpgrades.Add(upgrade.ID);
                upgrade.SetCards();
            }
            else
            {
                // Repeatable upgrades only count up here; their cards are applied later by
                // SetUpEndlessModeUpgradeCards.
                if(UnlockedEndlessModeUpgrades.ContainsKey(upgrade.ID))
                {
                    UnlockedEndlessModeUpgrades[upgrade.ID]++;
                }
                else
                {
                    UnlockedEndlessModeUpgrades.Add(upgrade.ID, 1);
                }
            }

            BaseSaveManager.Instance.SaveUpgrades();
            BaseSaveManager.Instance.SaveEndlessModeUpgrades();


            if(AchievementManager.instance != null)
            {
                AchievementManager.instance.OnTownHallUpgrade(upgrade.ID);
            }
        }

        public bool HasUpgrade(string id)
        {
            return UnlockedUpgrades.Contains(id) || UnlockedEndlessModeUpgrades.ContainsKey(id);
        }

        private TownHallUpgrade GetUpgrade(string id)
        {
            foreach (var item in GameUpgrades)
            {
                if(item.ID == id)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for IDs bought only as single upgrades or never bought.
        /// </summary>
        public int GetUpgradeAmount(string id)
        {
            if(!UnlockedEndlessModeUpgrades.ContainsKey(id))
            {
                return 0;
            }

            return UnlockedEndlessModeUpgrades[id];
        }

        public void SetUpEndlessModeUpgradeCards()
        {
            foreach (var upgrade in GameUpgrades)
            {
                if (UnlockedEndlessModeUpgrades.ContainsKey(upgrade.ID))
                {
                    foreach (var card in upgrade.cards)
                    {
                        // Each card receives the purchase count, e.g. 3 after three purchases.
                        card.OnCardUse(UnlockedEndlessModeUpgrades[upgrade.ID]);
                    }
                }
            }
        }

        public void ResetEndlessModeUpgrades()
        {
            int gold = 0;

            foreach (var upgradeID in UnlockedEndlessModeUpgrades.Keys)
            {
                var upgrade = GetUpgrade(upgradeID);
                if (upgrade == null)
                {
                    // IDs missing from GameUpgrades refund nothing but are still cleared below.
                    continue;
                }

                // An upgrade with GoldCost 100 bought 3 times refunds 300.
                gold += (upgrade.GoldCost * UnlockedEndlessModeUpgrades[upgradeID]);
            }

            ResourcesManager.instance.AddGold(gold);

            // Single upgrades in UnlockedUpgrades are left untouched.
            UnlockedEndlessModeUpgrades.Clear();

            BaseSaveManager.Instance.ClearEndlessModeUpgrades();
        }
    }
}
