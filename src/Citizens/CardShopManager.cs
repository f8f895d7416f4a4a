/*
 * Acts as the card shop's hub, reached by the other shop components through the static Instance.
 * It holds the chest, the pack visuals and the purchase scroll. RefreshProgression turns each
 * progression visual on or off by comparing a threshold with the packs bought or the gold held.
 * CheckIfCardsAreAvailable waits and then decides whether the purchase scroll, the "all cards
 * obtained" text or the demo-limit notice is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.UI;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class Progression
    {
        /// <summary>
        /// The threshold for showing Visual; in Progressions it is compared with packs bought, in
        /// GoldProgressions with the current gold amount.
        /// </summary>
        public int Purchases;
        public GameObject Visual;
    }
    
    public class CardShopManager : MonoBehaviour
    {
        public static CardShopManager Instance;
        public bool PurchaseInProgress;
        
        public List<Progression> Progressions = new List<Progression>();
        public List<Progression> GoldProgressions = new List<Progression>();
        
        public ShopChest Chest;
        public CardPacksVisuals  CardPackBehaviour;
        public PurchaseScroll PurchaseScroll;

        void Awake()
        {
            // Set in Awake, which runs before any Start, so other components can use Instance from
            // their own Start; if there are several managers, the last one to wake wins.
            Instance = this;
        }
        
        void Start()
        {
            RefreshProgression();
        }

        public void RefreshProgression()
        {
            int packOfCardsBuyed = CardsManager.instance.PackOfCardsBuyed;
            
            foreach (var progression in Progressions)
            {
                // The comparison is inclusive: with Purchases 3, the visual shows once 3 packs are
                // bought and hides at 2.
                if (packOfCardsBuyed >= progression.Purchases)
                {
                    progression.Visual.SetActive(true);
                }
                else
                {
                    progression.Visual.SetActive(false);
                }
            }
            
            int goldAmount = ResourcesManager.instance.GetGoldAmount();
            
            foreach (var progression in GoldProgressions)
            {
                // Same inclusive test against gold: a threshold of 100 shows the visual at exactly
                // 100 gold.
                if (goldAmount >= progression.Purchases)
                {
                    progression.Visual.SetActive(true);
                }
                else
                {
                    progression.Visual.SetActive(false);
                }
            }
        }

        /// <summary>
        /// As an IEnumerator it has no effect unless run with StartCoroutine, and its checks happen
        /// only after _time seconds have passed.
        /// </summary>
        public IEnumerator CheckIfCardsAreAvailable(float _time)
        {
            yield return new WaitForSeconds(_time);
            
            // In demo mode, the limit counts as reached once packs bought equal it; with a limit
            // of 5, the fifth purchase hides the scroll and shows the demo notice.
            if (GameplayManager.instance.Demo && GameplayManager.instance.demo_CardDrawLimit <= CardsManager.instance.PackOfCardsBuyed)
            {
                PurchaseScroll.Show(false);
                UI_CardShop.instance.ShowAllCardObtainedText(false);
                UI_CardShop.instance.ShowDemoLimitReached(true);
                yield break;
            }
            
            // The scroll and the "all cards obtained" text are always shown in opposite states.
            bool hasCardsCanBeObtained = !CardsManager.instance.HasAllCardObtained();
            
            PurchaseScroll.Show(hasCardsCanBeObtained);
            UI_CardShop.instance.ShowAllCardObtainedText(!hasCardsCanBeObtained);
        }
    }
}
