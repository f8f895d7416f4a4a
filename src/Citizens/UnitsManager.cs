/*
 * A singleton that holds the game's unit definitions, blacksmith equipment and the working copies
 * of units used in play. ResetUnits runs on Start and after every scene load. It tags each
 * equipment modifier with its equipment's Id and rebuilds UnitCopies from the unit objects and
 * from new mod units. The equipment methods decide what a flag may buy: the unit must be listed, a
 * card must be active if any are required, all prerequisites must be owned and the item must not
 * already be owned. Ownership is found by matching modifier Ids on the flag. PurchaseEq then takes
 * the cost and adds the abilities and modifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Shop;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
[System.Serializable]
public class UnitEquipment
{
    public string Id;
    public List<UnitObject> ApplicableUnits = new List<UnitObject>();
    public List<ScriptableAbility> AbilityOnUpgrade = new List<ScriptableAbility>();
    public List<UnitAbilityModifier> UnitModifiers = new List<UnitAbilityModifier>();
    public List<ResourceAmount> Cost = new List<ResourceAmount>();
    public List<Card> RequiredCards = new List<Card>();
    public List<string> RequiredEquipment = new List<string>();
    public Sprite Icon;
}

public class UnitsManager : MonoBehaviour
{
    public List<string> UnitIds;

    public static UnitsManager instance;

    public List<UnitObject> GameUnitObjects;
    public List<UnitEquipment> UnitEquipments = new List<UnitEquipment>();
    public List<UnitObjectCopy> UnitCopies;

    public Flag HeroFlag;

    public GameObject BaseFlagAudio;

    /// <summary>
    /// Clears first, then collects the IDs of units that carry any one of the four listed keywords.
    /// </summary>
    public void GetUnitIds()
    {
        UnitIds.Clear();
        foreach (var unit in GameUnitObjects)
        {
            if (unit.KeyWords.Contains("KWord_Barbarian") || unit.KeyWords.Contains("KWord_GreenSkin") || unit.KeyWords.Contains("KWord_Desert_Fiend") || unit.KeyWords.Contains("KWord_Undead"))
            {
                UnitIds.Add(unit.ID);
            }
        }
    }

    void Awake()
    {
        // The first instance is kept. Any later UnitsManager destroys its own GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        ResetUnits();
        // Subscribed here and removed in OnDestroy, so every later scene load rebuilds the copies.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        ResetUnits();
    }

    public void ResetUnits()
    {
        foreach (var equip in UnitEquipments)
        {
            foreach (var mod in equip.UnitModifiers)
            {
                // Stamping the equipment Id onto each modifier is what lets HasRequiredEquipment
                // and AlreadyHasEquipment recognise owned equipment among a flag's StatModifiers.
                mod.Id = equip.Id;
                mod.SpecialInformation = "BLACKSMITH";
            }
        }
        
        UnitCopies.Clear();
        // Units registered by mods are copied from their mod data below, not from the object.
        foreach (var unit in GameUnitObjects.Where(u => !ModManager.instance.modUnitObjectInfos.Any(m => m.IsNewUnit && m.ID == u.ID)))
        {
            UnitObjectCopy copy = new UnitObjectCopy(unit);
            UnitCopies.Add(copy);
        }
        // Mod entries without IsNewUnit don't hide any unit object above and get no copy of their
        // own here.
        foreach (var unit in ModManager.instance.modUnitObjectInfos)
        {
            if (unit.IsNewUnit)
            {
                UnitObjectCopy copy = new UnitObjectCopy(unit);
                UnitCopies.Add(copy);
            }
        }
    }

    public List<UnitEquipment> GetAvailableEquipment(UnitObject _unit)
    {
        List<UnitEquipment> list = new List<UnitEquipment>();
        // Keeps only equipment whose ApplicableUnits list contains this unit.
        var equipments = UnitEquipments.Where(equipment => equipment.ApplicableUnits.Contains(_unit));
        foreach (var equipment in equipments)
        {
            // Adds the equipment once when it has no required cards or any required card is active.
            if (equipment.RequiredCards.Count == 0 || equipment.RequiredCards.Any(card => CardsManager.instance.HasActiveCard(card)))
            {
                list.Add(equipment);
            }
        }

        return list;
    }

    public List<UnitEquipment> GetAvailableEquipmentForFlag(UnitObject _unit, Flag _flag)
    {
        // Example: equipment "B" requires "A". It is offered only if one of the flag's modifiers
        // has Id "A" and none has Id "B".
        return GetAvailableEquipment(_unit).Where(item => HasRequiredEquipment(item, _flag) && !AlreadyHasEquipment(item, _flag)).ToList();
    }

    public List<ResourceAmount> GetEquipmentCost(UnitEquipment _eqToPurchase)
    {
        return _eqToPurchase.Cost;
    }

    public UiCondition CanAffordEquipment(UnitEquipment _eqToPurchase)
    {
        // All is true for an empty cost list, so free equipment is always affordable.
        if (_eqToPurchase.Cost.All(cost => ResourcesManager.instance.HasResources(cost.Resource, cost.Amount, true)))
        {
            return new UiCondition(){Result = true};
        }
        return new UiCondition()
        {
            Result = false,
            Message = "ConditionNoResources"
        };
    }

    /// <summary>
    /// Takes every cost without checking. CanAffordEquipment is the affordability check.
    /// </summary>
    public void PurchaseEq(UnitEquipment _eq, Flag _flag)
    {
        foreach (var cost in _eq.Cost)
        {
            ResourcesManager.instance.TakeResource(cost.Resource, cost.Amount);
        }

        foreach (var ability in _eq.AbilityOnUpgrade)
        {
            _flag.AddAbility(ability, false, true);
        }
        
        foreach (var mod in _eq.UnitModifiers)
        {
            _flag.AddMod(mod);
        }
    }

    /// <summary>
    /// Every listed Id must appear on some modifier of the flag. An empty RequirementEquipment list
    /// returns true.
    /// </summary>
    public bool HasRequiredEquipment(UnitEquipment _eqToPurchase, Flag flag)
    {
        foreach (var id in _eqToPurchase.RequiredEquipment)
        {
            bool hasRequiredEq = false;
            foreach (var mod in flag.StatModifiers)
            {
                if (mod.Id == id)
                {
                    hasRequiredEq = true;
                    break;
                }
            }

            if (!hasRequiredEq)
            {
                return false;
            }
        }
        

        return true;
    }
    
    public bool AlreadyHasEquipment(UnitEquipment _eqToPurchase, Flag flag)
    {
        bool alreadyApplied = false;
        
        foreach (var mod in flag.StatModifiers)
        {
            if (mod.Id == _eqToPurchase.Id)
            {
                alreadyApplied = true;
                break;
            }
        }

        if (alreadyApplied)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the ability to every level of each copy made from this unit, and adding twice gives two
    /// entries. ResetUnits replaces the copies, so these additions last only until the next reset.
    /// </summary>
    public void AddAbilityFromCard(ScriptableAbility _ability, UnitObject _unit)
    {
        foreach (var unit in UnitCopies)
        {
            if (unit.Original == _unit)
            {
                foreach (var level in unit.Levels)
                {
                    level.Abilities.Add(_ability);
                }
            }
        }
    }

    public UnitObjectCopy GetCopy(UnitObject _unit)
    {
        // Returns null when no copy was made from this unit.
        return UnitCopies.FirstOrDefault(n => n.Original == _unit);
    }
    
    public List<UnitObjectCopy> GetCopy(string _keyword)
    {
        // Returns an empty list when no copy has the keyword.
        return UnitCopies.Where(n => n.KeyWords.Contains(_keyword)).ToList();
    }
}
}
