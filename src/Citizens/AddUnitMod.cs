/*
 * Builds a unit ability modifier from its serialized settings and applies it to one side of the
 * battle. One instance carries the chaos option's name, description and icon; it is announced
 * through the game event and stored on that side's list for new flags. A separate copy goes to
 * each flag the side already owns that has no owning building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens;

[Serializable]
public class AddUnitMod : ChaosEvent
{
	public bool ForPlayer;

	public bool ForAi;

	public string ModId;

	public bool Permanent;

	public float Duration = 10f;

	public string AppliesToUnitsWithKeyword = "ANY";

	public string DamageDealerKeyword = "ANY";

	public ModifierType ModType;

	public float Percentage;

	public override void Execute(ChaosOption option)
	{
		// If both ForPlayer and ForAi are set, the AI side replaces the player side; with neither
		// set, nothing is applied.
		BattlePlayer battlePlayer = null;
		List<Flag> existingFlags = new List<Flag>();
		if (ForPlayer)
		{
			battlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();
		}
		if (ForAi)
		{
			battlePlayer = NewBattlefield.Instance.GetAiBattlePlayer();
		}
		if (battlePlayer != null)
		{
			UnitAbilityModifier unitAbilityModifier = new UnitAbilityModifier();
			unitAbilityModifier.Id = ModId;
			unitAbilityModifier.IsPermanent = Permanent;
			unitAbilityModifier.Duration = Duration;
			unitAbilityModifier.ModType = ModType;
			unitAbilityModifier.Percentage = Percentage;
			unitAbilityModifier.AppliesToUnitWithKeyword = AppliesToUnitsWithKeyword;
			unitAbilityModifier.DamageDealerKeyword = DamageDealerKeyword;
			unitAbilityModifier.Icon = option.Icon;
			unitAbilityModifier.Description = option.Description;
			unitAbilityModifier.Name = option.Name;
			ActionsManager.instance.Game.CallOnPlayerModifiedAdded(unitAbilityModifier, battlePlayer);
			battlePlayer.AbilityModifiersOnNewFlags.Add(unitAbilityModifier);
			// The flags are snapshotted with ToList before filtering, so the loop below walks a
			// fixed list; flags with an OwnerBuilding get no copy.
			existingFlags.AddRange(battlePlayer.OwnedFlags.ToList().Where((Flag n) => n.OwnerBuilding == null)
				.ToList());
		}
		{
			foreach (Flag item in existingFlags)
			{
				// Each flag gets its own new object, and these copies have no icon, name or
				// description set.
				UnitAbilityModifier flagModifier = new UnitAbilityModifier();
				flagModifier.Id = ModId;
				flagModifier.IsPermanent = Permanent;
				flagModifier.Duration = Duration;
				flagModifier.ModType = ModType;
				flagModifier.Percentage = Percentage;
				flagModifier.AppliesToUnitWithKeyword = AppliesToUnitsWithKeyword;
				flagModifier.DamageDealerKeyword = DamageDealerKeyword;
				item.AddMod(flagModifier);
			}
			return;
		}
	}
}
