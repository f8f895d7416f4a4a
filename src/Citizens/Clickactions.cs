/*
 * Describes one clickable action button: its display data, the events it fires, its cost and stats
 * callbacks, and the lists of conditions that decide whether it is shown and whether it can be
 * clicked. A left click either fires Event at once or, when HasCooldown is set, fires PreEvent and
 * starts a countdown. Update counts that countdown down while the game is not paused, then fires
 * Event and reports the action to UI_ActionCanvas. The many public methods returning UiCondition
 * are predicates of the shape the Condition callbacks produce. Each one queries a manager
 * singleton such as ResourcesManager, CardsManager, BuildingsManager or GlobalSkillsManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Databox;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.UI;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using SoltaVex.CardSystem;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class ClickActions : MonoBehaviour
    {

        public Building OwnerBuilding;

        public string Name;
        public string Description;
        public Sprite Icon;
        public int ButtonIndex;

        public UnityEvent Event;
        public UnityEvent PreEvent;
        public UnityEvent RightClickEvent;

        [Serializable]
        public class Costcondition :  SerializableCallback<List<ResourceAmount>> {}
        public Costcondition GetCosts;
        
        [Serializable]
        public class StatsCondition : SerializableCallback<string> { }
        public StatsCondition GetStats;
        
        public bool HasCooldown;
        public float CooldownTime;

        /// <summary>
        /// Seconds of cooldown still remaining; LeftClick sets it to CooldownTime and Update counts
        /// it down.
        /// </summary>
        private float currentCooldownTime;

        /// <summary>
        /// Fraction of the cooldown already elapsed, computed as one minus remaining over total;
        /// with CooldownTime 4 and 1 second left this gives 0.75.
        /// </summary>
        public float GetPercentageDone => 1 - currentCooldownTime / CooldownTime;
        
        [FormerlySerializedAs("Conditions")] public List<Condition> ShowConditions;
        [Serializable]
        public class Condition : SerializableCallback<UiCondition> {}
        public List<Condition> ClickConditions;

        public bool CloseUIOnClick;
        /// <summary>
        /// True while a cooldown is running; it stops further left clicks from restarting the
        /// countdown and tells Update to keep counting.
        /// </summary>
        public bool ClickedButton;

        

        /// <summary>
        /// Every ShowConditions entry must return Result true; it stops at the first false, and an
        /// empty list counts as met.
        /// </summary>
        public bool ShowConditionsMet()
        {
            foreach (var condition in ShowConditions)
            {
                if (!condition.Invoke().Result)
                    return false;
            }

            return true;
        }

        public void LeftClick()
        {
            // Clicks during a running cooldown fall through both branches and do nothing, because
            // Event is fired later by Update.
            if (HasCooldown && !ClickedButton)
            {
                PreEvent?.Invoke();
                currentCooldownTime = CooldownTime;
                ClickedButton = true;
            }
            else if(!HasCooldown)
            {
                Event?.Invoke();
            }
        }

        private void Update()
        {
            // Returning early freezes the countdown while the game is paused or no
            // GameStateManager exists.
            if (GameStateManager.Instance == null || GameStateManager.Instance.Paused)
            {
                return;
            }
            if (!ClickedButton)
            {
                return;
            }
            
            // The check comes before the decrement, so Event fires on the frame after the time
            // drops to zero or below: a 1 second cooldown with 0.4 second frames goes 1, 0.6, 0.2,
            // -0.2, then fires. Time.deltaTime follows Time.timeScale, so the game speed set by
            // Clock also speeds up or slows down cooldowns.
            if (currentCooldownTime <= 0)
            {
                Event?.Invoke();
                ClickedButton = false;
                currentCooldownTime = 0;
                UI_ActionCanvas.Instance.ActionClicked(this);
            }
            else
            {
                currentCooldownTime -= Time.deltaTime;
            }
        }

        public void RightClick()
        {
            RightClickEvent?.Invoke();
        }

        public string Stats()
        {
            var stat = "";
            // Without a stats callback the result is an empty string.
            if (GetStats != null) stat = GetStats.Invoke();
            return stat;
        }

        /// <summary>
        /// Returns the recruits in the owner building's queue whose ClickAction is this action;
        /// with no owner building or no queue it returns a new empty list.
        /// </summary>
        public List<Recruit> GetRecruitmentList()
        {
            if (OwnerBuilding != null)
            {
                if (OwnerBuilding.RecruitmentQueue)
                {
                    return OwnerBuilding.RecruitmentQueue.Recruitments.Where(n => n.ClickAction == this).ToList();
                }
            }
            return new List<Recruit>();
        }

        /// <summary>
        /// Checks the conditions in order and returns a new UiCondition that carries the Message
        /// and Value of the first failure; if all pass, or the list is empty, it returns Result
        /// true with no message.
        /// </summary>
        public UiCondition ClickConditionsMet()
        {
            foreach (var condition in ClickConditions)
            {
                var res = condition.Invoke();
                if (!res.Result)
                {
                    return new UiCondition() {Result = false, Message = res.Message, Value = res.Value};
                }
            }

            return new UiCondition() {Result = true};
        }

        /// <summary>
        /// Only checks availability and takes nothing. A missing callback or a null cost list
        /// counts as affordable, and any single resource falling short fails the whole check.
        /// </summary>
        public bool MeetsCosts()
        {
            if (GetCosts == null) return true;

            var cost = GetCosts.Invoke();

            if (cost == null) return true;
        
            foreach (var resource in cost)
            {
                if (!ResourcesManager.instance.HasResources(resource.Resource, resource.Amount, true))
                    return false;
            }

            return true;
        }

        

        public UiCondition HasResources(Resource resource, int amount)
        {
            return ResourcesManager.instance.HasResources(resource, amount, true) ? new UiCondition() {Result = true} : new UiCondition(){Result = false};
        }
        
        /// <summary>
        /// The capacity string must parse as a ResourceStorage enum name, and a string that does
        /// not parse passes the check. The check fails with failCondition as its message when that
        /// storage is full for the given resource.
        /// </summary>
        public UiCondition HasCapacity(string capacity, Resource resource, string failCondition)
        {
            if (!Enum.TryParse(capacity, out ResourceStorage resourceStorage))
            {
                return new UiCondition() { Result = true };
            }

            return ResourcesManager.instance.IsStorageFull(resourceStorage, resource) ? new UiCondition() {Result = false, Message = failCondition} : new UiCondition() { Result = true };
        }

        public UiCondition HasHero(UnitObject unit)
        {
            return CardsManager.instance.ActiveDeck.Hero == unit ? new UiCondition() {Result = true} : new UiCondition(){Result = false};
        }
        
        /// <summary>
        /// The lookup key joins id and level with an underscore, so "farm" and 2 look for "farm_2";
        /// only that exact level string matches.
        /// </summary>
        public UiCondition HasBuilding(string id, int level)
        {
            if(!BuildingsManager.instance.AvailableBuildings.Contains(id+"_"+level))
            {
                return new UiCondition() { Result = false, Message = "Does not have a building with the right level"};
            }

            return new UiCondition() { Result = true };
        }
        
        public UiCondition HasCard(Card card)
        {
            if (!CardsManager.instance.HasActiveCard(card))
            {
                return new UiCondition() { Result = false, Message = "Does not have the right card" };
            }

            return new UiCondition() { Result = true };
        }
        /// <summary>
        /// The flags cascade: an owned active Gold card sets all three, Silver sets the silver and
        /// bronze flags, and Bronze sets only the bronze flag. The flag for minimumTier is then
        /// checked, so owning only a Silver card passes a Silver or Bronze minimum but fails a Gold
        /// one. Any other tier value returns false.
        /// </summary>
        public UiCondition HasMinimumLevelCardInSet(CardSet set, CardTierObject minimumTier)
        {
            bool goldCards = false;
            bool silverOrHigher = false;
            bool bronzeOrHigher = false;
            foreach (var cardInSet in set.CardsInSet)
            {
                var has = CardsManager.instance.HasActiveCard(cardInSet);
                if (has && cardInSet.Tier == Card.CardTier.Gold)
                {
                    goldCards = true;
                    silverOrHigher = true;
                    bronzeOrHigher = true;
                }
                else if(has && cardInSet.Tier == Card.CardTier.Silver)
                {
                    silverOrHigher = true;
                    bronzeOrHigher = true;
                }
                else if(has && cardInSet.Tier == Card.CardTier.Bronze)
                {
                    bronzeOrHigher = true; 
                }
            }
            switch (minimumTier.CardTier)
            {
                case Card.CardTier.Gold:
                    if (goldCards)
                    {
                        return new UiCondition() { Result = true };
                    }
                    break;
                case Card.CardTier.Silver:
                    if (silverOrHigher)
                    {
                        return new UiCondition() { Result = true };
                    }
                    break;
                case Card.CardTier.Bronze:
                    if (bronzeOrHigher)
                    {
                        return new UiCondition() { Result = true };
                    }
                    break;
            }

            return new UiCondition() { Result = false };
        }
        
        public UiCondition DoesNotHaveCard(Card card)
        {
            if (CardsManager.instance.HasActiveCard(card))
            {
                return new UiCondition() { Result = false};
            }

            return new UiCondition() { Result = true };
        }
        
        public UiCondition ObjIsActive(GameObject obj)
        {
            if (obj.activeInHierarchy)
            {
                return new UiCondition() {Result = true };
            }
            return new UiCondition() { Result = false };
        }

        public UiCondition HasGlobalSkillLevel(GlobalSkill skill, int level)
        {
            // When the skill is not in the dictionary, TryGetValue leaves unlockLevel at its
            // default of zero, so a missing skill counts as level 0.
            GlobalSkillsManager.instance.UnlockedGlobalSkills.TryGetValue(skill.Name, out var unlockLevel);
            if (unlockLevel >= level)
            {
                return new UiCondition() {Result = true };
            }
            return new UiCondition() { Result = false };
        }
        
        public UiCondition DoesNotHaveGlobalSkill(GlobalSkill skill)
        {
            GlobalSkillsManager.instance.UnlockedGlobalSkills.TryGetValue(skill.Name, out var unlockLevel);
            // A skill that is missing and a skill stored at level 0 both count as not having it.
            if (unlockLevel == 0)
            {
                return new UiCondition() {Result = true };
            }
            return new UiCondition() { Result = false };
        }

        public UiCondition HasExactGlobalSkillLevel(GlobalSkill skill, int level)
        {
            GlobalSkillsManager.instance.UnlockedGlobalSkills.TryGetValue(skill.Name, out var unlockLevel);
            if (unlockLevel == level)
            {
                return new UiCondition() {Result = true };
            }
            return new UiCondition() { Result = false };
        }

        /// <summary>
        /// Does nothing when no AchievementManager instance exists.
        /// </summary>
        public void UnlockAchievement(string ID)
        {
            if (AchievementManager.instance != null)
            {
                AchievementManager.instance.UnlockAchievement(ID);
            }
        }
    }
}
