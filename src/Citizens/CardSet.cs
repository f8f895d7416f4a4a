/*
 * A project asset, created from the SoltaVex menu, holding a list of cards that form a set.
 */
using System.Collections.Generic;
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "CardSet_", menuName = "SoltaVex/New Card Set", order = 10)]
    public class CardSet : ScriptableObject
    {
        public List<Card> CardsInSet = new List<Card>();
    }
}
