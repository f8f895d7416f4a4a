namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        /// <summary>
        /// Values are API names sent through Steamworks. They must match the names defined for the
        /// game on Steam exactly, case included.
        /// </summary>
        public static class Steam
        {
            public static class Achievements
            {              
                /// <summary> The_Beginning </summary>
                public const string The_Beginning_name = "The_Beginning_name";

                /// <summary> On_the_Pass </summary>
                public const string On_the_Pass_name = "On_the_Pass_name";

                /// <summary> Strategist_I </summary>
                public const string Strategist_I_name = "Strategist_I_name";

                /// <summary> Strategist_II </summary>
                public const string Strategist_II_name = "Strategist_II_name";

                /// <summary> Strategist_III </summary>
                public const string Strategist_III_name = "Strategist_III_name";

                /// <summary> Duelist </summary>
                public const string Duelist_name = "Duelist_name";

                /// <summary> Efficient_Industry </summary>
                public const string Efficient_Industry_name = "Efficient_Industry_name";

                /// <summary> Stone_Age </summary>
                public const string Stone_Age_name = "Stone_Age_name";

                /// <summary> Great_felling </summary>
                public const string Great_felling_name = "Great_felling_name";

                /// <summary> Slayer_I </summary>
                public const string Slayer_I_name = "Slayer_I_name";

                /// <summary> Slayer_II </summary>
                public const string Slayer_II_name = "Slayer_II_name";

                /// <summary> Slayer_III </summary>
                public const string Slayer_III_name = "Slayer_III_name";

                /// <summary> Abracadabra </summary>
                public const string Abracadabra_name = "Abracadabra_name";

                /// <summary> Da_Boos </summary>
                public const string Da_Boos_name = "Da_Boos_name";

                /// <summary> Mountain_Legend </summary>
                public const string Mountain_Legend_name = "Mountain_Legend_name";

                /// <summary> Inquisitor_ </summary>
                public const string Inquisitor__name = "Inquisitor__name";

                /// <summary> Banishment </summary>
                public const string Banishment_name = "Banishment_name";

                /// <summary> Ghostbuster </summary>
                public const string Ghostbuster_name = "Ghostbuster_name";

                /// <summary> Rebuilding_the_Kingdom </summary>
                public const string Rebuilding_the_Kingdom_name = "Rebuilding_the_Kingdom_name";

                /// <summary> The_Castle </summary>
                public const string The_Castle_name = "The_Castle_name";

                /// <summary> Great_Stronghold </summary>
                public const string Great_Stronghold_name = "Great_Stronghold_name";

                /// <summary> Military_Might </summary>
                public const string Military_Might_name = "Military_Might_name";

                /// <summary> Gold_Rush </summary>
                public const string Gold_Rush_name = "Gold_Rush_name";

                /// <summary> Merchant </summary>
                public const string Merchant_name = "Merchant_name";

                /// <summary> Hold_the_Door </summary>
                public const string Hold_the_Door_name = "Hold_the_Door_name";

                /// <summary> One_Man_Army </summary>
                public const string One_Man_Army_name = "One_Man_Army_name";

                /// <summary> My_First_Card </summary>
                public const string My_First_Card_name = "My_First_Card_name";

                /// <summary> Collector </summary>
                public const string Collector_name = "Collector_name";

                /// <summary> Starting_Deck </summary>
                public const string Starting_Deck_name = "Starting_Deck_name";

                /// <summary> Back_in_Action </summary>
                public const string Back_in_Action_name = "Back_in_Action_name";

                /// <summary> Valley_Redeemer_I </summary>
                public const string Valley_Redeemer_I_name = "Valley_Redeemer_I_name";

                /// <summary> Valley_Redeemer_II </summary>
                public const string Valley_Redeemer_II_name = "Valley_Redeemer_II_name";

                /// <summary> Valley_Redeemer_III </summary>
                public const string Valley_Redeemer_III_name = "Valley_Redeemer_III_name";

                /// <summary> Valley_Redeemer_IV </summary>
                public const string Valley_Redeemer_IV_name = "Valley_Redeemer_IV_name";

                /// <summary> Valley_Redeemer_V </summary>
                public const string Valley_Redeemer_V_name = "Valley_Redeemer_V_name";

                /// <summary> Passage_Purification_I </summary>
                public const string Passage_Purification_I_name = "Passage_Purification_I_name";

                /// <summary> Passage_Purification_II </summary>
                public const string Passage_Purification_II_name = "Passage_Purification_II_name";

                /// <summary> Passage_Purification_III </summary>
                public const string Passage_Purification_III_name = "Passage_Purification_III_name";

                /// <summary> Passage_Purification_IV </summary>
                public const string Passage_Purification_IV_name = "Passage_Purification_IV_name";

                /// <summary> Passage_Purification_V </summary>
                public const string Passage_Purification_V_name = "Passage_Purification_V_name";
            }

            /// <summary>
            /// Stat names carry a stat_ prefix and must match the stats defined on Steam exactly.
            /// They are separate from the local Strings.Stats keys, so one must never be used in
            /// place of the other.
            /// </summary>
            public static class Stats
            {
                /// <summary>Killed enemies</summary>
                public const string stat_EnemiesKilled = "stat_EnemiesKilled";

                /// <summary>Recruited units</summary>
                public const string stat_UnitsRecruited = "stat_UnitsRecruited";

                /// <summary>Gathered gold</summary>
                public const string stat_GoldGathered = "stat_GoldGathered";

                /// <summary>Gathered Caravan gold</summary>
                public const string stat_CaravanGold = "stat_CaravanGold";

                /// <summary>Bought packs of cards</summary>
                public const string stat_PackOfCardsBuyed = "stat_PackOfCardsBuyed";
            }
        }
    }
}
