/*
 * Defines a card asset. Using it registers the card with CardsManager as active, can schedule its
 * expiry with a LeanTween delayed call, expires a linked card if that card is active, and then
 * announces the use through ActionsManager. IsAvailable and CanObtain check the card against
 * CardsManager's deleted, active and available sets and against the cards it depends on.
 * Subclasses apply effects through the protected helpers, which change the stats of unit copies
 * fetched from UnitsManager. Boost adds a fraction of each unmodified per-level value and records
 * the boost on the copy, while Unboost subtracts the same per-level amounts.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.CardSystem
{
    /// <summary>
    /// Card data is edited as a ScriptableObject asset, and its behaviour sits in virtual methods
    /// that subclasses can override.
    /// </summary>
    public class Card : ScriptableObject
    {
        [Space(10)]
        public string ID;
        public string Name;
        public string Description;
        public CardTier Tier;
        public CardType Type;
        public string HeroID;
        public bool HidenCard;
        public Sprite Icon;


        [Space(10)]
        public bool HasExpireTime;
        /// <summary>
        /// Used as the delay, in seconds, for LeanTween.delayedCall in OnCardUse, and read only
        /// when HasExpireTime is set.
        /// </summary>
        public int ExpireTime;

        /// <summary>
        /// IsAvailable returns false while this card is not among CardsManager's active cards.
        /// </summary>
        public Card CardNeeded;
        [Tooltip("Card to be removed after selecting this card. The removed card will never be drawn again")]
        public Card CardToDelete;
        [Tooltip("Piorytet pickowania, 0 - brak piorytetu")]
        [Range(0, 5)]
        public int Priority;

        /// <summary>
        /// CanObtain requires this card to be in CardsManager's available set, and every entry of
        /// AdditionaCardsNeedToObtain as well.
        /// </summary>
        public Card CardNeededToObtain;
        [Tooltip("")]
        public Card CardToReplace;

        public enum CardType
        {
            All,
            BUILDINGS,
            PASSIVES,
            NEUTRAL,
            HERO,
            INSTANT
        }

        public enum CardTier
        {
            Bronze,
            Silver,
            Gold,
        }

        public List<Card> AdditionaCardsNeedToObtain = new List<Card>();
        /// <summary>
        /// Selects which stat Boost and Unboost change. A RecruitCost boost lowers costs, and an
        /// AttackSpeed boost lowers the cooldown and raises the animation speed.
        /// </summary>
        public enum BoostTypes
        {
            HP,
            DMG,
            MovementSpeed,
            RecruitCost,
            SoldierNumber,
            AttackRange,
            AttackSpeed
        }


        /// <summary>
        /// Returns without any effect when no CardsManager instance exists.
        /// </summary>
        public virtual void OnCardUse(int valueMultipllier = 1)
        {
            if (CardsManager.instance == null)
            {
                return;
            }

            CardsManager.instance.AddActiveCard(this);
            if (HasExpireTime)
            {
                // The delayed callback runs OnCardExpired on this same asset, which removes it
                // from the active cards.
                LeanTween.delayedCall(ExpireTime, OnCardExpired);
            }
            if (CardToDelete != null)
            {
                // Only an active linked card is expired. Its OnCardExpired is virtual, so a
                // subclass override runs here too.
                if (CardsManager.instance.HasActiveCard(CardToDelete))
                {
                    CardToDelete.OnCardExpired();
                }
            }
            
            // Raised after the active-card and expiry changes, so listeners see the updated state.
            ActionsManager.instance.Cards.CallOnCardUse(this);
        }

        public virtual void OnCardExpired()
        {
            if (CardsManager.instance == null)
            {
                return;
            }
            CardsManager.instance.RemoveActiveCard(this);
        }

        /// <summary>
        /// Returns false when CardsManager lists this card as deleted, or when CardNeeded is set
        /// but not active; otherwise it returns true.
        /// </summary>
        public virtual bool IsAvailable()
        {
            if (CardsManager.instance.HasDeletedCard(this))
            {
                return false;
            }
            if (CardNeeded != null)
            {
                if (!CardsManager.instance.HasActiveCard(CardNeeded))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when this card is already available. Otherwise every prerequisite must be
        /// available, and an empty AdditionaCardsNeedToObtain list adds no condition.
        /// </summary>
        public bool CanObtain()
        {
            if (CardsManager.instance.HasAvailableCard(this))
            {
                return false;
            }

            if (CardNeededToObtain != null)
                if (CardsManager.instance.HasAvailableCard(CardNeededToObtain) == false)
                    return false;

            foreach (var card in AdditionaCardsNeedToObtain)
            {
                if (CardsManager.instance.HasAvailableCard(card) == false)
                    return false;
            }

            return true;
        }

        public virtual string GetDescription()
        {
            // Description holds a localization key, which is resolved through LocalizationManager
            // on every call.
            return LocalizationManager.instance.GetText(Description);
        }
        #region Static Methods

        /// <summary>
        /// Applies the boost to every unit copy that UnitsManager returns for the keyword.
        /// </summary>
        protected void BoostUnit(string _keyword, BoostTypes _boostType, float _multiplier)
        {
            foreach (var unit in UnitsManager.instance.GetCopy(_keyword))
            {
                Boost(unit, _boostType, _multiplier);
            }
        }

        /// <summary>
        /// Applies the boost only to the copy that UnitsManager holds for this unit.
        /// </summary>
        protected void BoostUnit(UnitObject _unit, BoostTypes _boostType, float _multiplier)
        {
            var unitCopy = UnitsManager.instance.GetCopy(_unit);

            Boost(unitCopy, _boostType, _multiplier);
        }

        /// <summary>
        /// Each per-level stat grows by its unmodified value times the multiplier, rounded to two
        /// decimals, so repeated boosts add rather than compound. For example, Health 100 with
        /// multiplier 0.1 gains 10 per boost and reaches 120 after two. UnmodifiedLevels is indexed
        /// alongside Levels, so it needs at least as many entries.
        /// </summary>
        void Boost(UnitObjectCopy _unit, BoostTypes _boostType, float _multiplier)
        {
            switch (_boostType)
            {
                case BoostTypes.HP:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].Health += (float)System.Math.Round(_unit.UnmodifiedLevels[i].Health * _multiplier, 2);
                    }
                    break;

                case BoostTypes.DMG:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].Damage += (float)System.Math.Round(_unit.UnmodifiedLevels[i].Damage * _multiplier, 2);
                    }

                    break;

                case BoostTypes.MovementSpeed:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].MovementSpeed += (float)System.Math.Round(_unit.UnmodifiedLevels[i].MovementSpeed * _multiplier, 2);
                    }
                    break;

                case BoostTypes.RecruitCost:

                    // Each cost shrinks by a fraction of its current amount, rounded up. An Amount
                    // of 10 with multiplier 0.25 loses ceiling(2.5) = 3 and becomes 7.
                    for (int i = 0; i < _unit.Costs.Count; i++)
                    {
                        _unit.Costs[i].Amount -= (int)System.Math.Ceiling(_unit.Costs[i].Amount * _multiplier);
                    }

                    break;
                case BoostTypes.SoldierNumber:

                    // The soldier count grows by the rounded-up fraction of the current count: 5
                    // with multiplier 0.1 gains ceiling(0.5) = 1, giving 6.
                    _unit.SoldierNumber += (int)System.Math.Ceiling(_unit.SoldierNumber * _multiplier);
                    break;

                case BoostTypes.AttackRange:

                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].AttackRange += (float)System.Math.Round(_unit.UnmodifiedLevels[i].AttackRange * _multiplier, 2);
                    }
                    break;

                case BoostTypes.AttackSpeed:

                    // Attack speed rises by shortening each level's cooldown and speeding up the
                    // attack animation, both computed from unmodified values.
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].AttackCooldown -= (float)System.Math.Round(_unit.UnmodifiedLevels[i].AttackCooldown * _multiplier, 2); //zwiêkszwnie szybkoœci ataku
                    }
                    _unit.AnimAttackSpeed += (float)System.Math.Round(_unit.UnmodifiedAnimAttackSpeed * _multiplier, 2); //zwiêkszenie szybkoœci animacji
                    break;

            }
            // Every boost, whatever its type, is recorded on the copy with this card as its
            // source.
            _unit.AddBoost(this, _boostType, _multiplier);
        }

        /// <summary>
        /// Reverses a boost on the single copy that UnitsManager holds for this unit.
        /// </summary>
        protected void UnBoostUnit(UnitObject _unit, BoostTypes _boostType, float _multiplier)
        {
            var unitCopy = UnitsManager.instance.GetCopy(_unit);

            Unboost(unitCopy, _boostType, _multiplier);
        }

        /// <summary>
        /// Reverses a boost on every unit copy that UnitsManager returns for the keyword.
        /// </summary>
        protected void UnBoostUnit(string keyword, BoostTypes _boostType, float _multiplier)
        {
            foreach (var unit in UnitsManager.instance.GetCopy(keyword))
            {
                Unboost(unit, _boostType, _multiplier);
            }
        }
        /// <summary>
        /// For per-level stats and animation speed, subtracts the same unmodified-based amounts
        /// that Boost added, so the same multiplier restores the earlier values. RecruitCost and
        /// SoldierNumber are instead computed from current values, rounded up and applied in
        /// reverse.
        /// </summary>
        void Unboost(UnitObjectCopy _unit, BoostTypes _boostType, float _multiplier)
        {
            switch (_boostType)
            {
                case BoostTypes.HP:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].Health -= (float)System.Math.Round(_unit.UnmodifiedLevels[i].Health * _multiplier, 2);
                    }
                    break;

                case BoostTypes.DMG:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].Damage -= (float)System.Math.Round(_unit.UnmodifiedLevels[i].Damage * _multiplier, 2);
                    }

                    break;

                case BoostTypes.MovementSpeed:
                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].MovementSpeed -= (float)System.Math.Round(_unit.UnmodifiedLevels[i].MovementSpeed * _multiplier, 2);
                    }
                    break;

                case BoostTypes.RecruitCost:

                    for (int i = 0; i < _unit.Costs.Count; i++)
                    {
                        _unit.Costs[i].Amount += (int)System.Math.Ceiling(_unit.Costs[i].Amount * _multiplier);
                    }

                    break;

                case BoostTypes.SoldierNumber:

                    _unit.SoldierNumber -= (int)System.Math.Ceiling(_unit.SoldierNumber * _multiplier);

                    break;

                case BoostTypes.AttackRange:

                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].AttackRange -= (float)System.Math.Round(_unit.UnmodifiedLevels[i].AttackRange * _multiplier, 2);
                    }
                    break;

                case BoostTypes.AttackSpeed:

                    for (int i = 0; i < _unit.Levels.Count; i++)
                    {
                        _unit.Levels[i].AttackCooldown += (float)System.Math.Round(_unit.UnmodifiedLevels[i].AttackCooldown * _multiplier, 2);
                    }
                    _unit.AnimAttackSpeed -= (float)System.Math.Round(_unit.UnmodifiedAnimAttackSpeed * _multiplier, 2);

                    break;

            }
        }

        /// <summary>
        /// Calls SetStats(true) on every flag in OwnedFlags of the player's battle player, taken
        /// from NewBattlefield.
        /// </summary>
        protected void RefreshAllFlagsValues()
        {
            foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().OwnedFlags)
            {
                flag.SetStats(true);
            }
        }
        #endregion
    }
}
