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

	/// <summary>
	/// When both ForPlayer and ForAi are set, the AI wins, because its assignment runs second. When
	/// neither is set, nothing happens.
	/// </summary>
	public override void Execute(ChaosOption option)
	{
		BattlePlayer battlePlayer = null;
		List<Flag> list = new List<Flag>();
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
			// Added to the spawn template so that units created later also get the modifier.
			battlePlayer.AbilityModifiersOnNewFlags.Add(unitAbilityModifier);
			list.AddRange(battlePlayer.OwnedFlags.ToList().Where((Flag n) => n.OwnerBuilding == null)
				.ToList());
		}
		{
			// Units that already exist each get their own copy, which has no icon, name or
			// description; only the template modifier announced to the UI has those.
			foreach (Flag item in list)
			{
				UnitAbilityModifier unitAbilityModifier2 = new UnitAbilityModifier();
				unitAbilityModifier2.Id = ModId;
				unitAbilityModifier2.IsPermanent = Permanent;
				unitAbilityModifier2.Duration = Duration;
				unitAbilityModifier2.ModType = ModType;
				unitAbilityModifier2.Percentage = Percentage;
				unitAbilityModifier2.AppliesToUnitWithKeyword = AppliesToUnitsWithKeyword;
				unitAbilityModifier2.DamageDealerKeyword = DamageDealerKeyword;
				item.AddMod(unitAbilityModifier2);
			}
			return;
		}
	}
}
