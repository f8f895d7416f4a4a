/*
 * Card asset that adds only a unit ID string to the base Card and overrides none of its behaviour.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.CardSystem
{
    [CreateAssetMenu(fileName = "Card_", menuName = "SoltaVex/Cards/Unit Card", order = 9)]
    public class Card_Unit : Card
    {
        [Space(10)]
        public string UnitID;
    }
}
