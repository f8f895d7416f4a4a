/*
 * A ScriptableAbility asset type with its own Create menu entry and no added fields.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "ModAbility_", menuName = "SoltaVex/Abilities/Modifier Ability", order = 1)]
    public class ModifierAbility : ScriptableAbility
    {
    }
}
