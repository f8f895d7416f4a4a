/*
 * Asset describing one encyclopedia entry: its category tab, the unit data whose stats are shown,
 * and a model with the local scale, position and rotation it gets when spawned for display.
 */
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Wikipedia
{
    [CreateAssetMenu(fileName = "Wiki_", menuName = "SoltaVex/Wikipedia Object", order = 11)]
    public class WikipediaObject : ScriptableObject
    {
        /// <summary>
        /// ShowAllObiectOfType casts its int to this enum by declaration order, so reordering
        /// changes which tab each number opens.
        /// </summary>
        public enum WikiCategoryType
        {
            BUILDING,
            PLAYER_UNITS,
            ORCS,
            UNDEADS,
            DESERT_FIENDS,
            BARBARIANS
        }

        public WikiCategoryType CategoryType;
        public UnitObject       UnitObject;
        
        public GameObject       Model;
        public Vector3          ModelScale      = Vector3.one;
        public Vector3          PositionOffset  = Vector3.zero;
        public Quaternion       Rotation        = Quaternion.identity;
    }
}
