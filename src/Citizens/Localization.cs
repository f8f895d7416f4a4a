/*
 * Localization keys and a few fixed texts as string constants on the shared partial Strings class,
 * grouped by comments into unit commands, caravan, condition messages, logs and deck or menu text.
 * Most values are key-style names close to the constant name, though several differ: Cost maps to
 * UI_Card_Shop_Cost and the Log_ constants drop that prefix in their values. TranslationMissing
 * and Parry are written as plain text with punctuation instead.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Localization
        {
            /// <summary> Ignore No Hard Coded Strings </summary>
            public const string TranslationMissing = "TRANSLATION MISSING!";

            /// <summary> COST </summary>
            public const string Cost = "UI_Card_Shop_Cost";
            /// <summary>
            /// Refill name and description keys form a pair; the lower-case descr suffix marks the
            /// description.
            /// </summary>
            public const string Unit_refill_name = "Unit_refill_name";
            public const string Unit_refill_descr = "Unit_refill_descr";

            /// <summary>
            /// Guard and Attack stance keys each pair a name with a _Descr description key.
            /// </summary>
            public const string Unit_Stance_Guard = "Unit_Stance_Guard";
            public const string Unit_Stance_Guard_Descr = "Unit_Stance_Guard_Descr";

            public const string Unit_Stance_Attack = "Unit_Stance_Attack";
            public const string Unit_Stance_Attack_Descr = "Unit_Stance_Attack_Descr";

            /// <summary> CARAVAN</summary>
            public const string Caravan = "Unit_Caravan";

            /// <summary> Produces gold instead of fighting.</summary>
            public const string CaravanDesc = "Unit_Caravan_Desc";

            //conditions types
            public const string ConditionNoCapacity = "ConditionNoCapacity";
            /// <summary>
            /// Only this key, in both name and value, begins with the plural Conditions.
            /// </summary>
            public const string ConditionsNoRequiredBuilding = "ConditionsNoRequiredBuilding";
            public const string ConditionNoResources = "ConditionNoResources";
            public const string ConditionNoGold = "ConditionNoGold";
            public const string ConditionUnitIsAlive = "ConditionUnitIsAlive";
            public const string ConditionEnemiesNearby = "ConditionEnemiesNearby";
            public const string ConditionNeedsExactLevel = "ConditionNeedsExactLevel";
            public const string ConditionNeedsHigherLevel = "ConditionNeedsHigherLevel";
            public const string ConditionUnitFull = "ConditionUnitFull";
            public const string ConditionFarFromBarracks = "ConditionFarFromBarracks";
            public const string ConditionCooldown = "ConditionCooldown";
            public const string ConditionWrongHero = "ConditionWrongHero";
            public const string ConditionAlreadyInDeck = "ConditionAlreadyInDeck";
            public const string ConditionNeedPreviousTier = "ConditionNeedPreviousTier";
            public const string ConditionProfileAlreadyExist = "ConditionProfileAlreadyExist";
            public const string ConditionProfileNameEmpty = "ConditionProfileNameEmpty";
            /// <summary>
            /// Unlike the other condition keys, this one separates Condition from the rest with an
            /// underscore.
            /// </summary>
            public const string Condition_AvailableInFullVersion = "Condition_AvailableInFullVersion";

            // LOGS
            public const string Log_WaveSpawned = "WaveSpawned";
            /// <summary>
            /// Each Log_ value repeats its constant name without the Log_ prefix.
            /// </summary>
            public const string Log_BossSpawned = "BossSpawned";
            public const string Log_CaravanArrived = "CaravanArrived";
            public const string Log_CaravanAppeared = "CaravanAppeared";
            public const string Log_FlagKilled = "FlagKilled";
            public const string Log_HeroKilled = "HeroKilled";
            public const string Log_HeroDying = "HeroDying";
            public const string Log_BuildingLost = "BuildingLost";
            public const string Log_DefensiveStructureLost = "DefensiveStructureLost";
            public const string Log_FateCardsGained = "FateCardsGained";
            /// <summary>
            /// Sits among the logs but holds text with an exclamation mark; StatusEffects has a
            /// separate Parry constant without it.
            /// </summary>
            public const string Parry = "Parry!";

            // Cards / Deck
            public const string DefaultDeckName = "Text_Deck";
            /// <summary>
            /// Deck and menu keys mix Text_, Txt_ and lower-case prefixes, so each value must be
            /// copied exactly rather than derived from its constant name.
            /// </summary>
            public const string BasicDeckName = "Text_BasicDeckTitle";
            public const string DeckCards = "Text_DeckCards";
            public const string StartingHand = "Text_StartingHand";
            public const string EmptySlot = "Text_EmptySlot";
            public const string GoldPerMinute = "Text_GoldPerMinute";
            public const string MaxValue = "Text_MaxValue";
            public const string Unlimited = "Text_Unlimited";
            public const string ComingSoon = "coming_soon_key";
            public const string Difficuly = "Txt_DifficultyLevel";
            public const string Normal = "Txt_Normal";
            public const string Chaos = "chaos_mode_name";
            public const string RerollButton = "Text_Reroll";
            /// <summary>
            /// Victory and Defeat keys differ only in their middle word.
            /// </summary>
            public const string Victory = "GameOver_Victory_endPannel";
            public const string Defeat = "GameOver_Defeat_endPannel";
            /// <summary>
            /// Title and description keys for the welcome tip form a pair.
            /// </summary>
            public const string Welcome_Tip_Title = "welcome_tip_text_title";
            public const string Welcome_Tip_Desc = "welcome_tip_text_desc";
            public const string Profile = "Text_Profile";
            public const string Profiles = "Text_Profiles";
            public const string UnlockThisHeroFor = "Unlock_this_hero_for_key";
        }
    }
}
