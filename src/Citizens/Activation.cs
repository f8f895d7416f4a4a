/*
 * Shows or hides groups of scene objects according to card state. A draw entry activates its
 * objects when its card is active in CardsManager, or deactivates them if it is a deactivation
 * entry. Entries marked for tech tree search follow whether their card is a tech tree card. Timed
 * entries activate their objects when the clock reaches a set minute and second. Setup runs 0.1 s
 * after Start: it applies the current state, then subscribes to card-use and per-second events,
 * which OnDestroy removes.
 */
using SoltaVex.Citizens.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class DrawActivationType : ActivationType
    {
        public bool OnCardDraw = false;
        public bool DeactivationType = false;
        public bool IncludeTechTreeSearch = false;
        public CardSystem.Card Card;
    }

    [Serializable]
    public class TimeActivationType : ActivationType
    {
        public int Minute;
        public int Second;
    }
    /// <summary>
    /// Activate and DeActivate set every object in GameObjects active or inactive.
    /// </summary>
    public class ActivationType
    {
        public List<GameObject> GameObjects;
        public virtual void Activate()
        {
            foreach (GameObject obj in GameObjects)
            {
                obj.SetActive(true);
            }
        }
        public virtual void DeActivate()
        {
            foreach (GameObject obj in GameObjects)
            {
                obj.SetActive(false);
            }
        }
    }

    public class Activation : MonoBehaviour
    {
        public List<DrawActivationType> ActivationTypes = new List<DrawActivationType>();
        public List<TimeActivationType> TimeActivationTypes = new List<TimeActivationType>();

        void Start()
        {
            // Invoke finds the method by name, so the string must match DelayStart.
            Invoke("DelayStart", 0.1f);
        }


        void DelayStart()
        {
            foreach (var type in ActivationTypes)
            {
                // A deactivation entry can only hide objects here, and an ordinary entry whose
                // card is not active is left untouched.
                if (type != null && type.DeactivationType)
                {
                    if (type.OnCardDraw && CardSystem.CardsManager.instance.HasActiveCard(type.Card))
                    {
                        type.DeActivate();
                    }
                }
                else if (type.OnCardDraw && CardSystem.CardsManager.instance.HasActiveCard(type.Card))
                {
                    type.Activate();
                }
            }
            CheckTechTreeCards();
            ActionsManager.instance.Cards.OnCardUseCallback += CheckCardUseActivation;
            ActionsManager.instance.Time.OnSecondTickCallback += CheckTimeActivation;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Cards.OnCardUseCallback -= CheckCardUseActivation;
            ActionsManager.instance.Time.OnSecondTickCallback -= CheckTimeActivation;
        }

        /// <summary>
        /// Re-checks every entry, not only the used card; deactivation entries are deactivated.
        /// </summary>
        void CheckCardUseActivation(CardSystem.Card card)
        {
            foreach (var type in ActivationTypes)
            {
                // Only entries whose card is currently active act; nothing is turned back on or
                // off for cards that are not active.
                if (type.OnCardDraw && CardSystem.CardsManager.instance.HasActiveCard(type.Card))
                {
                    if (type.DeactivationType)
                    {
                        type.DeActivate();
                    }
                    else
                    {
                        type.Activate();
                    }
                }
            }
        }
        public void CheckTechTreeCards()
        {
            // Tech-tree entries are set both ways, active when the card is a tech tree card and
            // inactive otherwise; DeactivationType is not read here.
            foreach (var type in ActivationTypes.Where(item=>item.IncludeTechTreeSearch))
            {
                if (type.OnCardDraw && CardSystem.CardsManager.instance.HasTechTreeCard(type.Card))
                {
                    type.Activate();
                }
                else
                {
                    type.DeActivate();
                }
            }
        }

        void CheckTimeActivation(int second)
        {
            foreach (var item in TimeActivationTypes)
            {
                // Matches one exact tick; e.g. Minute 2 and Second 30 fire only at 2:30, and timed
                // entries are never deactivated here.
                if (Clock.Instance.CurrentMinute == item.Minute && second == item.Second)
                {
                    item.Activate();
                }
            }
        }
    }   
}
