/*
 * Runs the card shop screen. Opening it swaps the main canvas for the shop environment and
 * refreshes the cost and progression. Buying a pack puts the drawn cards into a fixed set of card
 * views that fade in and then reveal one by one. Confirming plays the hide animations, fades the
 * panel out and rechecks card availability. canvasGroup.blocksRaycasts stays off while animations
 * run, so the cards cannot be clicked until the reveal ends. Escape leaves the shop only while the
 * back-to-menu button is visible.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_CardShop : MonoBehaviour
    {
        public static UI_CardShop instance = null;

        [SerializeField] private GameObject shopEnviro;
        [SerializeField] private GameObject mainCanvas;
        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject backToMenu;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private TMP_Text costText;
        [SerializeField] private UI_MainMenu ui_MainMenu;
        /// <summary>
        /// Delays both the fade-in and the start of the reveal coroutine.
        /// </summary>
        [SerializeField] private float showCardsDelay;

        private string animCardShow = "UI_Card_Show";
        private string animCardHide = "UI_Card_Hide";
        [SerializeField] List<UI_Card_Prefab> ui_Cards = new List<UI_Card_Prefab>();
        [SerializeField] private float cardAnimsSpeed_Show = .35f;
        [SerializeField] private float cardAnimsSpeed_Hide = .15f;

        [SerializeField] private GameObject allCardsObtained;
        [SerializeField] private GameObject demoLimitReached;

        private void Awake()
        {
            if (instance == null) instance = this;
            else Destroy(gameObject);
        }

        private void Start()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowShop()
        {
            shopEnviro.SetActive(true);
            mainCanvas.SetActive(false);

            RefreshCosts();
            CardShopManager.Instance.RefreshProgression();

            StartCoroutine(CardShopManager.Instance.CheckIfCardsAreAvailable(0f));

        }

        public void HideShop()
        {
            CardShopManager.Instance.CardPackBehaviour.MovePacksBack();
            shopEnviro.SetActive(false);
            UI_MainMenu.instance.ShowMainMenu();
            mainCanvas.SetActive(true);
        }

        #region Show panel

        /// <summary>
        /// All views are hidden first, then card i goes to view i. Cards beyond the view count are
        /// dropped, and a null entry leaves its view hidden. For example, 5 cards with 4 views
        /// shows 4.
        /// </summary>
        public void ShowPanel(List<Card> _cards)
        {
            if ((CardsManager.instance == null)) return;

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.FateButtonClick);
            }

            foreach (UI_Card_Prefab card in ui_Cards) card.HideCard();

            for (int i = 0; i < _cards.Count; i++)
            {
                if (i >= ui_Cards.Count) break;
                if (_cards[i] == null) continue;

                ui_Cards[i].SetCard(_cards[i], true);
            }

            panel.SetActive(true);

            // The panel starts transparent and unclickable. It fades to full over 0.5s after the
            // delay, and clicks return at the end of CardAnimations.
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;

            LeanTween.alphaCanvas(canvasGroup, 1f, 0.5f)
                .setDelay(showCardsDelay);

            StartCoroutine(CardAnimations());
        }



        #endregion

        private void RefreshCosts()
        {
            int cardPackCost = CardsManager.instance.GetPackOfCardsCost();
            // Localized label, a newline, the cost, then TextMeshPro sprite 3.
            costText.text = LocalizationManager.instance.GetText("UI_Card_Shop_Cost") + System.Environment.NewLine + cardPackCost + " <sprite=3>";
        }

        public void HideBackToMenuButton() => backToMenu.SetActive(false);

        /// <summary>
        /// The cost text is recomputed after the purchase.
        /// </summary>
        public void Button_BuyCards()
        {
            ShowPanel(CardsManager.instance.BuyPackOfCards());
            ui_MainMenu.UpdateGold();

            RefreshCosts();
        }

        public void Button_ConfirmCards()
        {
            StartCoroutine(CardAnimations_Close(null));
            StartCoroutine(CardShopManager.Instance.CheckIfCardsAreAvailable(1));
        }

        public void ShowAllCardObtainedText(bool _show) => allCardsObtained.SetActive(_show);

        public void ShowDemoLimitReached(bool _show) => demoLimitReached.SetActive(_show);

        #region Animations

        /// <summary>
        /// Only active views are revealed. For example, with a delay of 0.3, a speed of 0.35 and 3
        /// cards, reveals start at 1.0, 1.35 and 1.7s, and clicks return at 2.05s.
        /// </summary>
        private IEnumerator CardAnimations()
        {
            yield return new WaitForSeconds(0.7f + showCardsDelay);

            foreach (var item in ui_Cards)
            {
                if (item.obj.activeSelf)
                {
                    item.PlayAnim(animCardShow, true);

                    yield return new WaitForSeconds(cardAnimsSpeed_Show);
                }
            }

            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// The view passed as card is skipped, so it stays shown.
        /// </summary>
        public IEnumerator CardAnimations_Close(UI_Card_Prefab card = null)
        {
            canvasGroup.blocksRaycasts = false;

            foreach (var item in ui_Cards)
            {
                if (item.obj.activeSelf)
                {
                    if (card != null && item == card) continue;

                    item.PlayAnim(animCardHide, false);

                    yield return new WaitForSeconds(cardAnimsSpeed_Hide);
                }
            }

            backToMenu.SetActive(true);

            // Fades to 0 over 0.3s after 0.5s, then deactivates the panel.
            LeanTween.alphaCanvas(canvasGroup, 0f, 0.3f)
                .setOnComplete(DisablePanel)
                .setDelay(0.5f);

        }

        private void DisablePanel()
        {
            panel.SetActive(false);
        }

        #endregion

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if(keyCode == KeyCode.Escape)
            {
                // Escape does nothing while the back button is hidden, that is, during a purchase.
                if (backToMenu.activeSelf == false) return;

                if (shopEnviro.activeSelf)
                {
                    HideShop();
                }
            }
        }
    }
}
