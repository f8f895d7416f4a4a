/*
 * Links an AI controller to its BattlePlayer and strategies. On Start it sets itself as the battle
 * player's Ai and as the owner of any strategy that has none. Orders pair an own flag with an
 * enemy flag and go to the first strategy only. With no strategies the order is dropped with a log
 * message.
 */
using SoltaVex.CardSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class Orders
    {
        public Flag Flag;
        public Flag Enemy;
    }
    
    public class AiPlayer : MonoBehaviour
    {
        public BattlePlayer AiBp;
        public List<Strategy> Strategies = new List<Strategy>();
        public List<BattlefieldFeature> DefensiveFeatures = new List<BattlefieldFeature>();

        float _reevaluationTime = 2;
        /// <summary>
        /// Orders does not override equality, so the set keeps entries distinct by reference.
        /// </summary>
        [SerializeField] public HashSet<Orders> Orders = new HashSet<Orders>();

        Flag _lastSpawnedFlag;
        float _nextReevaluationTime;

        private void Start()
        {
            AiBp.Ai = this;
            foreach (var s in Strategies)
            {
                // Strategies that already have an owner keep it.
                if (s.AiPlayer == null) s.AiPlayer = this;
            }
        }

        public void IssueOrder(Orders order)
        {
            if (Strategies.Count>0)
            {
                Strategies.FirstOrDefault().IssueOrder(order, AiBp);
            }
            else
            {
                Debug.Log("trying to set an order but strategy is missing...");
            }

        }

    }
}
