/*
 * A card asset that, when used, makes one building level available through BuildingsManager and
 * withdraws it on expiry only if this card was the one that added it. The building is stored as
 * the key BuildingID + "_" + BuildingLevel in AvailableBuildings, and the addedBuilding flag
 * remembers whether the last use inserted that key. GetDescription adds the building's costs for
 * that level to the localized description text.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/Building Card", order = 9)]
    public class Card_Building : Card
    {
        /// <summary>
        /// Both values are joined into the key kept in AvailableBuildings; for example BuildingID
        /// "Farm" with BuildingLevel 2 gives "Farm_2". GetDescription uses them separately to look
        /// up the costs.
        /// </summary>
        [Space(10)]public string BuildingID;
        public int BuildingLevel;

        /// <summary>
        /// Unity does not serialize this field, so it is not saved into the card asset. It records
        /// whether the most recent use inserted the key, so that expiry removes only what this card
        /// added.
        /// </summary>
        [System.NonSerialized] private bool addedBuilding;

        public override void OnCardUse(int valueMultipllier = 1)
        {
            base.OnCardUse();

            if(BuildingsManager.instance == null)
            {
                Debug.Log("Brak BuildingsManager");
                return;
            }

            // If the key is already present from another source, the card does not claim it, so
            // expiring this card will leave that key in place.
            if (BuildingsManager.instance.AvailableBuildings.Contains(BuildingID + "_" + BuildingLevel))
            {
                addedBuilding = false;
                return;
            }

            BuildingsManager.instance.AvailableBuildings.Add(BuildingID + "_" + BuildingLevel);
            addedBuilding = true;
            // Re-sorting after each insert keeps AvailableBuildings ordered for its readers.
            BuildingsManager.instance.AvailableBuildings.Sort();
        }

        public override void OnCardExpired()
        {
            base.OnCardExpired();

            if (BuildingsManager.instance == null)
            {
                return;
            }

            // Removal needs both conditions: this card added the key, and the key is still in the
            // list.
            if (!addedBuilding || !BuildingsManager.instance.AvailableBuildings.Contains(BuildingID + "_" + BuildingLevel))
            {
                return;
            }

            addedBuilding = false;
            BuildingsManager.instance.AvailableBuildings.Remove(BuildingID + "_" + BuildingLevel);
        }

        public override string GetDescription()
        {
            string output = LocalizationManager.instance.GetText(Description);

            Building building = GameplayManager.instance.GetBuidling(BuildingID);
            // When GetBuidling finds no building, only the localized description is returned,
            // without the cost suffix.
            if (building != null)
            {
                output += System.Environment.NewLine + "(";
                foreach (var cost in building.GetCosts(BuildingLevel))
                {
                    // Each cost is written as its amount followed by a rich-text sprite tag. For
                    // example, 50 of a resource with SpriteName "Gold" gives "50<sprite name=Gold>
                    // ".
                    output += cost.Amount + "<sprite name=" + cost.Resource.SpriteName + "> ";
                }
                output += ")";
            }

            return output;
        }
    }
}
