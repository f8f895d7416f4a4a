/*
 * An asset holding an ability's display data and its AbilityProperties, which
 * UniversalAbility.Setup copies into a live ability component.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    // Create a new ScriptableObject type
    [CreateAssetMenu(fileName = "Ability_", menuName = "SoltaVex/Abilities/Ability", order = 1)]
    public class ScriptableAbility : ScriptableObject
    {
        public bool ShowInUi;
        public string Id;
        public string Description;
        public Sprite Icon;
        public AbilityProperties Properties;
    }
}
