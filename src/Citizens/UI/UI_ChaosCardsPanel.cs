/*
 * Runs the chaos-mode card choice. On a card-drop callback, ShowPanel pauses the game, blocks
 * speed changes and shortcuts, loads the options onto cards and animates them in after a delay.
 * Without an identified Twitch connection the first card wins at once. With one, a votes panel
 * opens; vote callbacks add or remove card votes and drain a timer bar until the vote finishes.
 * CardAnimations_Close then hides every shown card except the winner, and StartHidePanel fades the
 * canvas before HidePanel lifts the pause and blocks. Callbacks are subscribed and unsubscribed
 * only while chaos mode is on.
 */
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections;
using System.Collections.Generic;
using TwitchConnect;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_ChaosCardsPanel : MonoBehaviour
    {
        public static UI_ChaosCardsPanel Instance;

        [SerializeField] private GameObject panel;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Animator animator;

        [SerializeField][Header("Sounds")] private AudioClip spinSound;

        [SerializeField] private List<UI_ChaosCard_Prefab> chaosCards = new List<UI_ChaosCard_Prefab>();
        [SerializeField] private float cardAnimsSpeed_Show = 1f;
        [SerializeField] private float cardAnimsSpeed_Hide = 1f;
        [SerializeField] private float cardAnimsDelay = 4f;

        [SerializeField] private GameObject votesPanel;
        [SerializeField] private Image votesSlider;

        private string animCardShow = "Show";
        private string animCardHide = "Hide";
        private bool twitch;

        /// <summary>
        /// Maps a vote index to a card index: vote 0 shows on card 1, vote 1 on card 0, and vote 2
        /// on card 2.
        /// </summary>
        private List<int> fixedId = new List<int>() { 1, 0, 2 };
        /// <summary>
        /// Card index of the chosen option, read by CardAnimations_Close to decide which card
        /// stays.
        /// </summary>
        private int winner;

        /// <summary>
        /// The first instance to wake becomes Instance; a later duplicate destroys only its own
        /// component.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        private void Start()
        {
            if (ChaosModeManager.instance.IsOn)
            {
                ActionsManager.instance.Cards.OnChaosCardDropCallback += ShowPanel;
                ActionsManager.instance.Cards.OnChaosVoteUserVotedCallback += OnChaosVoteUserVoted;
                ActionsManager.instance.Cards.OnChaosVoteUserUnvotedCallback += OnChaosVoteUserUnvoted;
                ActionsManager.instance.Cards.OnChaosVoteTickCallback += RefreshVoteTimer;
                ActionsManager.instance.Cards.OnChaosVoteFinishedCallback += OnChaosVoteFinished;
            }
        }

        private void OnDestroy()
        {
            if (ChaosModeManager.instance.IsOn)
            {
                ActionsManager.instance.Cards.OnChaosCardDropCallback -= ShowPanel;
                ActionsManager.instance.Cards.OnChaosVoteUserVotedCallback -= OnChaosVoteUserVoted;
                ActionsManager.instance.Cards.OnChaosVoteUserUnvotedCallback -= OnChaosVoteUserUnvoted;
                ActionsManager.instance.Cards.OnChaosVoteTickCallback -= RefreshVoteTimer;
                ActionsManager.instance.Cards.OnChaosVoteFinishedCallback -= OnChaosVoteFinished;
            }
        }

        private void ShowPanel(List<ChaosOption> options)
        {
            panel.SetActive(true);
            animator.enabled = true;

            GameStateManager.Instance.Pause();
            Clock.BlockGameSpeedChange = true;
            GameStateManager.Instance.BlockShortcuts = true;
            // Cards stay unclickable until CardAnimations_Show has played every entrance.
            canvasGroup.interactable = false;


            twitch = TwitchOAuth.Instance != null && TwitchOAuth.Instance.isIdentified;


            // Every card is hidden first, then cards are filled by position from the options list.
            // With two options, the third card is left as HideCard set it.
            foreach (UI_ChaosCard_Prefab prefab in chaosCards)
            {
                prefab.HideCard();
            }

            for (int i = 0; i < options.Count; i++)
            {
                chaosCards[i].SetChaosOption(options[i]);
            }


            if (!twitch)
            {
                winner = 0;
                chaosCards[0].EnableButton();
                votesPanel.SetActive(false);
            }
            else
            {
                // The votes panel opens one second after the card animation delay, so at 5 s with
                // the default 4 s delay.
                Invoke("ShowVotesPanel", cardAnimsDelay + 1f); //after animations duration
            }


            StartCoroutine(CardAnimations_Show());


            SoundManager.Instance.Play(spinSound);
        }

        private void HidePanel()
        {
            // A soft pause is left in place; closing the panel unpauses only when there is no soft
            // pause.
            if (GameStateManager.Instance.SoftPause == false)
            {
                GameStateManager.Instance.Unpause();
            }
            panel.SetActive(false);
            Clock.BlockGameSpeedChange = false;
            GameStateManager.Instance.BlockShortcuts = false;
            foreach (UI_ChaosCard_Prefab prefab in chaosCards)
            {
                prefab.CancelImageAnimations();
            }
        }

        public void StartHidePanel()
        {
            // Waits 1 s, fades the canvas alpha to 0 over 1 s and then calls HidePanel, all on
            // unscaled time so the fade is not held back by time scale.
            LeanTween.alphaCanvas(canvasGroup, 0, 1).setOnComplete(HidePanel).setDelay(1).setIgnoreTimeScale(true);
        }

        private IEnumerator CardAnimations_Show()
        {
            // Cards enter one after another, each followed by a wait of cardAnimsSpeed_Show. Only
            // cards whose panel is active take part.
            yield return new WaitForSeconds(cardAnimsDelay);


            animator.enabled = false;
            foreach (UI_ChaosCard_Prefab prefab in chaosCards)
            {
                if (prefab.panel.activeSelf)
                {
                    prefab.PlayAnim(animCardShow, true);
                    yield return new WaitForSeconds(cardAnimsSpeed_Show);
                }
            }
            canvasGroup.interactable = true;
        }

        public IEnumerator CardAnimations_Close()
        {
            canvasGroup.interactable = false;
            for (int i = 0; i < chaosCards.Count; i++)
            {
                UI_ChaosCard_Prefab prefab = chaosCards[i];
                if (prefab.panel.activeSelf)
                {
                    // The winning card is kept and gets its button. Every other shown card plays
                    // Hide, one card per cardAnimsSpeed_Hide.
                    if (i == winner)
                    {
                        prefab.EnableButton();
                    }
                    else
                    {
                        prefab.PlayAnim(animCardHide, false);
                        yield return new WaitForSeconds(cardAnimsSpeed_Hide);
                    }
                }
            }
            canvasGroup.interactable = true;
        }

        private void ShowVotesPanel()
        {
            votesSlider.fillAmount = 1;
            votesPanel.SetActive(true);
        }

        private void OnChaosVoteUserVoted(int user, int vote)
        {
            chaosCards[fixedId[vote]].AddVote();
        }

        private void OnChaosVoteUserUnvoted(int user, int vote)
        {
            chaosCards[fixedId[vote]].RemoveVote();
        }

        private void RefreshVoteTimer(int secondsLeft)
        {
            // Fill is the share of vote time left; for example, 15 seconds left of 30 gives 0.5.
            votesSlider.fillAmount = (float)secondsLeft / (float)ChaosModeManager.instance.StartVoteTime;
        }

        private void OnChaosVoteFinished()
        {
            // The winning vote index is turned into a card index through fixedId before the close
            // animation starts.
            winner = fixedId[ChaosModeManager.instance.FindWinningVote()];
            votesPanel.SetActive(false);

            StartCoroutine(CardAnimations_Close());
        }
    }
}
