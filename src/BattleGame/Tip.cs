/*
 * Asset holding one tip's ID, name, description and icon, made from the SoltaVex/Tip menu.
 */
using SoltaVex.Citizens;
using UnityEngine;


namespace SoltaVex.BattleGame
{
    [CreateAssetMenu(fileName = "Tip_", menuName = "SoltaVex/Tip", order = 9)]
    public class Tip : ScriptableObject
    {
        public string ID;
        public string Name;
        public string Description;
        public Sprite Icon;
    }
}
