/*
 * Runs the fate card draw. ShowButton shows or hides the fate button with a spinning sphere each
 * time the fate level changes. ShowPanel draws cards into the fixed slots, then pauses the game
 * and locks game speed and shortcuts. Coroutines stagger the card show, hide and reroll
 * animations. DisablePanel is the shared exit: it undoes those locks, takes one pending unlock off
 * FateManager and checks the button again.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers.SoundManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_FateDrawPanel : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake; a second copy destroys its own GameObject.
        /// </summary>
        public static UI_FateDrawPanel instance;

        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject fateButton;
        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// Fixed card slots; their count caps how many fate cards one draw can show.
        /// </summary>
        [SerializeField] private List<UI_Card_Prefab> ui_Cards = new List<UI_Card_Prefab>();

        [SerializeField] private Button reRollButton;
        [SerializeField] private GameObject rerollPanel;
        [SerializeField] private TMP_Text reRollText;
        [SerializeField] private TMP_Text reRollCostText;

        [SerializeField] private float cardAnimsSpeed_Show;
        [SerializeField] private float cardAnimsSpeed_Hide;

        [SerializeField] private GameObject fateSphere;

        private string animCardShow = "UI_Card_Show";
        private string animCardHide = "UI_Card_Hide";

        private int numberOfCardsDrawn;

        public bool IsActive => panel.activeSelf;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            ActionsManager.instance.Resources.OnFateLevelChangeCallBack += ShowButton;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Resources.OnFateLevelChangeCallBack -= ShowButton;
        }

        public void ShowButton()
        {
            // The normal case needs a pending unlock and at least one unused card, while endless
            // mode only needs a pending unlock. For example, CardsToUnlock 1 with no unused cards
            // hides the button outside endless mode but shows it inside it.
            var canShowFateButton = FateManager.instance.CardsToUnlock > 0 && CardsManager.instance.GetUnusedAvailableCard().Count > 0;
            var canShowFateButtonEndless = FateManager.instance.CardsToUnlock > 0 && NightmareModeManager.instance != null && NightmareModeManager.instance.Mode != null && NightmareModeManager.instance.Mode.IsEndless;
            if (!canShowFateButton && !canShowFateButtonEndless)
            {
                LeanTween.cancel(fateSphere);
                fateButton.SetActive(false);
            }
            else
            {
                fateButton.SetActive(true);
                // Cancelling first keeps repeated calls from stacking rotations; the sphere turns
                // 360 degrees every 6 seconds in a loop, on unscaled time.
                LeanTween.cancel(fateSphere);
                LeanTween.rotateAround(fateSphere, Vector3.back, 360, 6).setLoopClamp().setDelay(0.3f).setIgnoreTimeScale(true);

                SoundManager.Instance.Play(SoundLibrary.Instance.FateButtonShow);
            }
        }

        public void ShowPanel()
        {
            if (CardsManager.instance == null)
                return;

            if (GameStateManager.Instance.Paused)
            {
                GameStateManager.Instance.Unpause();
            }

            // The request is clamped to the slot count, so with 5 requested and 3 slots only 3
            // cards are asked for.
            if (FateManager.instance.fateCardInDraw > ui_Cards.Count)
            {
                FateManager.instance.fateCardInDraw = ui_Cards.Count;
            }

            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.FateButtonClick);
            }

            // All slots are hidden first so cards from an earlier draw don't stay visible when
            // fewer are drawn.
            for (var i = 0; i < ui_Cards.Count; i++)
            {
                ui_Cards[i].HideCard();
            }

            List<Card> drawnFateCards = CardsManager.instance.DrawFateCards(FateManager.instance.fateCardInDraw);
            numberOfCardsDrawn = drawnFateCards.Count;

            // With nothing to draw the panel closes at once, which still uses up one pending
            // unlock.
            if (numberOfCardsDrawn == 0)
            {
                DisablePanel();
                return;
            }

            for (var i = 0; i < drawnFateCards.Count; i++)
            {
                ui_Cards[i].SetCard(drawnFateCards[i], true);
            }

            rerollPanel.SetActive(false);
            RefreshRerollButton();

            panel.SetActive(true);

            // The panel starts invisible and ignores clicks; CardAnimations turns raycasts back on
            // after the last card has animated in.
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;

            LeanTween.alphaCanvas(canvasGroup, 1, 0.5f).setIgnoreTimeScale(true);

            StartCoroutine(CardAnimations());

            GameStateManager.Instance.Pause();
            Clock.BlockGameSpeedChange = true;
            GameStateManager.Instance.BlockShortcuts = true;
        }

        private IEnumerator CardAnimations()
        {
            // Waits for the 0.5 s panel fade, then shows each active slot cardAnimsSpeed_Show
            // seconds apart.
            yield return (new WaitForSeconds(0.7f));
            foreach (var itemUICard in ui_Cards)
            {
                if (itemUICard.obj.activeSelf)
                {
                    itemUICard.PlayAnim(animCardShow, true);

                    yield return (new WaitForSeconds(cardAnimsSpeed_Show));
                }
            }

            canvasGroup.blocksRaycasts = true;
            ShowRerollButton();
        }

        public IEnumerator CardAnimations_Close(UI_Card_Prefab card = null)
        {
            canvasGroup.blocksRaycasts = false;

            foreach (var itemUICard in ui_Cards)
            {
                // The slot passed as card is skipped, so it stays on screen while the other active
                // slots hide one by one.
                if (itemUICard.obj.activeSelf && itemUICard != card)
                {
                    itemUICard.PlayAnim(animCardHide, false);

                    yield return (new WaitForSeconds(cardAnimsSpeed_Hide));
                }
            }

            // After a 0.5 s delay the group fades out over 0.6 s on unscaled time, and
            // DisablePanel runs when the fade completes.
            LeanTween.alphaCanvas(canvasGroup, 0, 0.6f).setOnComplete(DisablePanel)
                .setDelay(0.5f).setIgnoreTimeScale(true);
        }

        public IEnumerator ReRollCards()
        {
            canvasGroup.blocksRaycasts = false;

            List<Card> drawnFateCards = CardsManager.instance.DrawFateCards(FateManager.instance.fateCardInDraw);
            numberOfCardsDrawn = drawnFateCards.Count;
            if (numberOfCardsDrawn == 0)
            {
                DisablePanel();
                yield return null;
            }

            for (int i = 0; i < ui_Cards.Count; i++)
            {
                // Slots beyond the new draw keep their old card.
                if (i >= drawnFateCards.Count)
                {
                    break;
                }

                UI_Card_Prefab item = ui_Cards[i];
                // Each active slot hides, waits cardAnimsSpeed_Hide, takes its new card and plays
                // the show animation, so the slots change one after another.
                if (item.obj.activeSelf)
                {
                    item.PlayAnim(animCardHide, false);

                    yield return (new WaitForSeconds(cardAnimsSpeed_Hide));
                    item.SetCard(drawnFateCards[i], true);
                    item.PlayAnim(animCardShow, false);
                }
            }

            ShowRerollButton();
            canvasGroup.blocksRaycasts = true;
        }

        private void DisablePanel()
        {
            // A soft pause set by the player is kept; otherwise the pause from ShowPanel is
            // lifted.
            if (!GameStateManager.Instance.SoftPause)
            {
                GameStateManager.Instance.Unpause();
            }

            panel.SetActive(false);

            // Consumes one pending unlock, so the ShowButton call below hides the button once none
            // remain.
            FateManager.instance.AddCardToUnlick(-1);
            Clock.BlockGameSpeedChange = false;
            GameStateManager.Instance.BlockShortcuts = false;

            ShowButton();
        }

        #region Reroll

        public void Button_Reroll()
        {
            // FateManager handles the reroll first; the new cards are drawn inside ReRollCards.
            FateManager.instance.FateReroll();

            StartCoroutine(ReRollCards());
            // The reroll panel stays hidden during the swap until ReRollCards shows it again, and
            // the refresh shows whether another reroll is allowed.
            rerollPanel.SetActive(false);
            RefreshRerollButton();
        }

        private void ShowRerollButton()
        {
            // Only a full draw offers a reroll: with fateCardInDraw 3 and 2 cards drawn, the panel
            // stays hidden.
            if (numberOfCardsDrawn < FateManager.instance.fateCardInDraw)
            {
                return;
            }
            rerollPanel.SetActive(true);
        }

        private void RefreshRerollButton()
        {
            reRollButton.interactable = FateManager.instance.CanFateReroll();
            reRollText.text = LocalizationManager.instance.GetText("Text_Reroll");
            reRollCostText.text = FateManager.instance.GetFateRerollCost().ToString() + "<sprite=3>";
        }

        #endregion
    }
}
