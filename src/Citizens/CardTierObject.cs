/*
 * A menu-creatable asset that stores a single card tier value.
 */
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "CardTierObject_", menuName = "SoltaVex/New CardTierObject", order = 12)]
    public class CardTierObject : ScriptableObject
    {
        public Card.CardTier CardTier;
    }
}
