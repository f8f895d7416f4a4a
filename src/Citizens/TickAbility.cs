/*
 * Ability asset that adds a tick interval in seconds.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
	[CreateAssetMenu(fileName = "Ability_Tick_", menuName = "SoltaVex/Abilities/Ability Ticking", order = 1)]
	public class TickAbility : ScriptableAbility
	{
		/// <summary>
		/// Keeps data saved under the old field name Value.
		/// </summary>
		[FormerlySerializedAs("Value")]
		public float TickRateInSeconds;
	}
}
