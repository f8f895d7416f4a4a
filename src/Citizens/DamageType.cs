/*
 * ScriptableObject asset, created from the SoltaVex menu, holding a damage type's id, display
 * color, icon and damage number prefab.
 */
using DamageNumbersPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "DMG_", menuName = "SoltaVex/Damage Type", order = 1)]
    public class DamageType : Databox.OdinSerializer.SerializedScriptableObject
    {
        public Color Color;
        public string Id;
        public Sprite Icon;
        public DamageNumber DamageNumberPrefab;
    }
}
