/*
 * Asset for one town hall upgrade bought with gold. MeetsRequirements checks a prerequisite
 * upgrade ID through UpgradesManager, and CanUpgrade checks gold. Unlock takes the gold and
 * registers the upgrade only when the gold check passes. SetCards hands each non-null card in the
 * list to CardsManager as a tech tree card.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Resources;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.BattleGame
{
    [CreateAssetMenu(fileName = "Upgrade_", menuName = "SoltaVex/TownHall Upgrade", order = 10)]
    public class TownHallUpgrade : ScriptableObject
    {
        public string ID;
        public string Name;
        public string Descr;
        public int GoldCost;
        [SerializeField]
        string upgradeIDNeeded;
        [SerializeField]
        public List<Card> cards = new List<Card>();
        public Sprite Icon;
        public bool SingleUpgrade = true;

        public bool CanUpgrade()
        {
            return ResourcesManager.instance.HasGold(GoldCost);
        }

        public bool MeetsRequirements()
        {
            // An empty prerequisite ID means there is no prerequisite.
            if(upgradeIDNeeded == string.Empty)
            {
                return true;
            }
            return UpgradesManager.instance.HasUpgrade(upgradeIDNeeded);
        }
        public bool IsUnlocked()
        {
            // A repeatable upgrade counts as unlocked once bought at least once; a single upgrade
            // asks HasUpgrade.
            if (SingleUpgrade != true) 
            {
                return UpgradesManager.instance.GetUpgradeAmount(ID) > 0; 
            }
            return UpgradesManager.instance.HasUpgrade(ID);
        }
        public void Unlock()
        {
            // Only gold is checked here; the prerequisite check lives separately in
            // MeetsRequirements.
            if (!CanUpgrade())
            {
                return;
            }
            ResourcesManager.instance.TakeGold(GoldCost);
            UpgradesManager.instance.AddUpgrade(this);
        }

        public void SetCards()
        {
            foreach (var card in cards)
            {
                if (card != null)
                {
                    CardsManager.instance.AddTechTreeCard(card);
                }
            }
        }

        /// <summary>
        /// Editor context-menu action that fills ID, Name and Descr from the asset name; e.g. an
        /// asset named Upgrade_X gets Upgrade_X_Name and Upgrade_X_Desc.
        /// </summary>
        [ContextMenu("DEBUG NAME")]
        public void DEBUGNAME()
        {
            ID = name;
            Name = name + "_Name";
            Descr = name + "_Desc";
        }
    }   
}
