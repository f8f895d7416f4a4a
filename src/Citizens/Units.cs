namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Units
        {
            //add if you generaly need this unit type,
            //do not add if you need the unit inside lambda expersion for only one use case. its just clutering up the place at this point.

            public const string Peasant = "Unit_Peasant";
            /// <summary>
            /// Unlike Peasant, this value has no Unit_ prefix.
            /// </summary>
            public const string Ranged = "Ranged";

            //BOSS
            public const string Boss_Shaman = "Shaman_BOSS_enemy";
            /// <summary>
            /// Boss values follow no single pattern, so copy each exactly. Note that member
            /// Boss_Chieftan holds "Orc_Chieftain_BOSS_enemy".
            /// </summary>
            public const string Boss_Giant = "Giant_BOSS_enemy";
            public const string Boss_Chieftan = "Orc_Chieftain_BOSS_enemy";
            public const string Boss_DarkMage = "dark_mage";
            public const string Boss_GreatSummoner = "great_summoner";
            public const string Boss_WildHunt = "wild_hunt_boss_enemy";
        }
    }
}
