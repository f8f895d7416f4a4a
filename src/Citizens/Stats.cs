/*
 * Stat name constants for hero, map and gold figures, each value equal to its constant name except
 * Gathered_ and GoldOther.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Stats
        {
            // GLOBAL Stats uses in StatTracker
            public const string HeroDamageDealt = "HeroDamageDealt";
            public const string HeroDamageTaken = "HeroDamageTaken";
            public const string HeroDamageHealed = "HeroDamageHealed";
            public const string HeroDeaths = "HeroDeaths";
            public const string HeroKills = "HeroKills";
            public const string HeroMaxLevel = "HeroMaxLevel";

            public const string MapEnemiesKilled = "MapEnemiesKilled";            

            public const string MapTroopsLost = "MapTroopsLost";
            public const string MapBuildingLost = "MapBuildingLost";
            public const string MapUnitsRecruited = "MapUnitsRecruited";
            public const string MapBuildingBuilt = "MapBuildingBuilt";

            /// <summary>
            /// Only this value ends in an underscore, the shape of a prefix rather than a full stat
            /// name.
            /// </summary>
            public const string Gathered = "Gathered_";

            /// <summary>
            /// Gold is split by source, caravan, loot or other, with spending tracked separately.
            /// </summary>
            public const string CaravanGold = "CaravanGold";
            public const string LootGold = "LootGold";
            public const string GoldSpent = "GoldSpent";
            /// <summary>
            /// The value is just Other, not GoldOther.
            /// </summary>
            public const string GoldOther = "Other"; // gold coming from anything else
        }
    }
}
