/*
 * Forces opposing flags near a chosen point to attack the caster: CastAbility picks the centre
 * from TargetCast, then CastSphere redirects every flag of the first other player within Range.
 */
using SoltaVex.Citizens.Enums;
using System;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
	[Serializable]
	public class AttackTargetData : BaseAbilityData
	{
		public float Range;

		public void CastAbility(Flag caster, Flag target, Vector3 position, AbilityBase abilityData)
		{
			// Any other TargetCast value leaves all flags unchanged.
			if (TargetCast == Target.CastOnPosition)
			{
				CastSphere(caster, position);
			}
			else if (TargetCast == Target.CastOnSelf)
			{
				CastSphere(caster, caster.CachedTransform.position);
			}
			else if (TargetCast == Target.CastOnTargetFlag)
			{
				CastSphere(caster, target.CachedTransform.position);
			}
		}

		private void CastSphere(Flag caster, Vector3 position)
		{
			// Picks the first player who is not the caster's owner, so only that one player's
			// flags are affected.
			BattlePlayer battlePlayer = NewBattlefield.Instance.Players.Where((BattlePlayer n) => n != caster.OwnerPlayer).FirstOrDefault();
			foreach (Flag ownedFlag in battlePlayer.OwnedFlags)
			{
				// The comparison is strict, so a flag exactly Range away is not redirected.
				if (Vector3.Distance(ownedFlag.CachedTransform.position, position) < Range)
				{
                    ownedFlag.CustomAttackTarget = caster;
					ownedFlag.ObjectTarget = caster.CachedGameObject;
					// The caster's position is copied at cast time and does not follow the caster
					// afterwards.
					ownedFlag.Target = caster.CachedTransform.position;
				}
			}
		}

		public float[] GetValues()
		{
			// Index 0 pairs with the label at index 0 of GetValuesDescr.
			return new float[1] { Range };
		}

		public string[] GetValuesDescr()
		{
			return new string[1] { "Crowd Control Range: " };
		}
	}
}
