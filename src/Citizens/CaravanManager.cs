/*
 * Spawns caravans on a per-second timer: each tick compares a running seconds count with the next
 * scheduled spawn, and after a spawn the schedule moves a random interval ahead. SpawnCaravan
 * picks a caravan type and a route, spawns the unit at the route's spawn area, attaches a Caravan
 * component that walks the waypoints, and gives it a copy of a chosen reward. Spawning stops after
 * level victory or when no routes are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens
{
    public class CaravanManager : MonoBehaviour
    {
        [SerializeField] private List<CaravanRoute> _routes;
        [SerializeField] private Vector2 _secondsInterval;

        [SerializeField] private int _nextCaravan;
        [SerializeField] private int _totalSeconds;
        [SerializeField] private List<CaravanPrototype> _caravanTypes;
        private bool endCaravans;

        #region start / stop
        void Awake()
        {
            // The float from Random.Range is rounded to an int; with an interval of (30, 60) the
            // first caravan comes between count 30 and 60.
            _nextCaravan = Convert.ToInt32(Random.Range(_secondsInterval.x, _secondsInterval.y));
        }

        void Start()
        {
            CaravanHandler.Instance.CaravanManagers.Add(this);
            ActionsManager.instance.Time.OnSecondTickCallback += OnSecondTickCallback;
            ActionsManager.instance.Game.OnLevelVictoryCallback += EndCaravansCallback;
        }

        void EndCaravansCallback()
        {
            endCaravans = true;
        }

        void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= OnSecondTickCallback;
            ActionsManager.instance.Game.OnLevelVictoryCallback -= EndCaravansCallback;
        }
        #endregion

        public void SpawnCaravan(List<ResourceAmount> chosenReward = null)
        {
            // One roll is shared by all types: a type qualifies when the roll is at or below its
            // Probability, so a roll of 0.3 admits a 0.5 type but not a 0.1 type, and lower values
            // mean rarer types.
            float prob = UnityEngine.Random.value;
            CaravanPrototype chosenCaravan = null;

            List<CaravanPrototype> possibles = new List<CaravanPrototype>();
            foreach (var cara in _caravanTypes)
            {
                if (prob <= cara.Probability)
                {
                    possibles.Add(cara);
                }
            }

            if (possibles.Count == 0)
            {
                // If the roll exceeds every type's Probability, the first listed type is used.
                chosenCaravan = _caravanTypes.FirstOrDefault();
            }
            else
            {
                chosenCaravan = possibles.GetRandomElement();
            }

            CaravanRoute route = _routes.GetRandomElement();

            Flag caravan = route.SpawnPoint.SpawnFlag(chosenCaravan.UnitObject, route.SpawnPoint.transform.position, false, true);
            caravan.SpawnUnit(50);

            Caravan c = caravan.gameObject.AddComponent<Caravan>();
            c.Flag = caravan;
            c.Route = route;
            // The caravan heads to the route's first waypoint, and Caravan advances it from there.
            c.CurrentWaypoint = route.Waypoints[0];
            c.Flag.Target = c.CurrentWaypoint.transform.position;


            // A fresh roll filters rewards the same way as types.
            prob = UnityEngine.Random.value;
            List<CaravanReward> possibleRewards = new List<CaravanReward>();
            
            foreach (var rew in chosenCaravan.PossibleRewards)
            {
                if (prob <= rew.Probability)
                {
                    bool hasValidCard = false;
                    // A reward with no required cards is eligible; otherwise one active required
                    // card is enough, and any active disabling card then excludes it.
                    if (rew.CardsNeeded.Count == 0)
                    {
                        hasValidCard = true;
                    }
                    else
                    {
                        foreach (var cardNeeded in rew.CardsNeeded)
                        {
                            if (rew.HasCard(cardNeeded))
                            {
                                hasValidCard = true;
                                break;
                            }
                        }
                    }

                    foreach (var cardNeeded in rew.DisablingCards)
                    {
                        if (rew.HasCard(cardNeeded))
                        {
                            hasValidCard = false;
                        }
                    }
                    
                    if (hasValidCard)
                    {
                        possibleRewards.Add(rew);
                    }
                }
            }
            
            // A passed-in reward overrides the random choice unless null or empty; with no
            // eligible reward, the type's first listed reward is used.
            if (chosenReward == null || chosenReward.Count == 0)
            {
                chosenReward = new List<ResourceAmount>();
                if (possibleRewards.Count == 0)
                {
                    chosenReward = chosenCaravan.PossibleRewards.First().Reward;
                }
                else
                {
                    chosenReward = possibleRewards.GetRandomElement().Reward;
                }
            }

            // Copying each amount keeps CaravanDestination's write-back of scaled amounts away
            // from the prototype and the caller's list.
            c.Reward = new List<ResourceAmount>();
            foreach (var r in chosenReward)
            {
                c.Reward.Add(new ResourceAmount { Resource = r.Resource, Amount = r.Amount });
            }

            GameLog.instance.AddLog("CaravanAppeared", GameLog.LogColor.green, null);
            SoundManager.Instance.Play(SoundLibrary.Instance.CaravanAppeared);
        }

        void OnSecondTickCallback(int currentsecond)
        {
            // An empty route list ends caravans, and endCaravans is not reset anywhere in this
            // class.
            if (_routes.Count == 0)
            {
                endCaravans = true;
            }
            if (endCaravans) return;
            
            // Spawns on the tick where the count reaches the scheduled second, then schedules the
            // next; a spawn at 45 with interval 30 to 60 puts the following one between 75 and
            // 105.
            if (_nextCaravan == _totalSeconds)
            {
                SpawnCaravan();
                _nextCaravan += Convert.ToInt32(Random.Range(_secondsInterval.x, _secondsInterval.y));
            }

            _totalSeconds++;
        }
    }

    [Serializable]
    public class CaravanRoute
    {
        public List<GameObject> Waypoints;
        public SpawnArea SpawnPoint;
    }

    [Serializable]
    public class CaravanPrototype
    {
        public UnitObject UnitObject;
        [Range(0,1)] public float Probability = 0.1f;
        public List<CaravanReward> PossibleRewards = new List<CaravanReward>();
    }

    [Serializable]
    public class CaravanReward
    {
        [Space(30)]
        public List<ResourceAmount> Reward = new List<ResourceAmount>();
        [Range(0,1)] public float Probability = 0.1f;
        public List<Card> CardsNeeded = new List<Card>();
        public List<Card> DisablingCards = new List<Card>();

        public bool HasCard(Card card)
        {
            if (!CardsManager.instance.HasActiveCard(card))
            {
                return false;
            }

            return true;
        }
        
        public bool DoesNotHaveCard(Card card)
        {
            if (!CardsManager.instance.HasActiveCard(card))
            {
                return true;
            }

            return false;
        }
    }
}
