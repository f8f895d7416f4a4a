/*
 * Shows one chaos-choice card. SetChaosOption resets a card for a new option: it fills in
 * localized text and the icon, starts a ping-pong icon pulse, shows the vote panel only with an
 * identified Twitch connection and zeroes the votes. The button stays disabled until EnableButton
 * is called. Click runs the option's event, asks the shared cards panel to hide and plays a click
 * sound, while the vote methods keep a local count shown on the card.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SoltaVex.Citizens
{
    public class UI_ChaosCard_Prefab : MonoBehaviour
    {
        private ChaosOption chaosOption;

        [Header("UI")]
        [SerializeField] public GameObject panel;
        [SerializeField] private TMP_Text text_title;
        [SerializeField] private TMP_Text text_descr;
        [SerializeField] private Image image;
        [SerializeField] private Animator anim;
        [SerializeField] private Button button;
        [SerializeField] private Transform backTrans;

        [Header("Anims")]
        [SerializeField] private Vector3 iconScaleValue = new Vector3(1.1f, 1.1f, 1.1f);


        [Header("Vote")]
        [SerializeField] private GameObject VotePanel;
        [SerializeField] private TMP_Text VotesAmount;
        [SerializeField] private GameObject VotesAmountGO;
        private int votes;
        /// <summary>
        /// The animator is disabled and the back rotation reset, so a reused card starts static and
        /// face-forward until PlayAnim turns the animator on again.
        /// </summary>
        public void SetChaosOption(ChaosOption chaosOption)
        {
            this.chaosOption = chaosOption;
            anim.enabled = false;
            button.interactable = false;
            panel.SetActive(true);
            backTrans.rotation = Quaternion.identity;
            text_title.text = LocalizationManager.instance.GetText(chaosOption.Name);
            text_descr.text = LocalizationManager.instance.GetText(chaosOption.Description);
            image.sprite = chaosOption.Icon;

            // The pulse loops with no end; CancelImageAnimations is what stops it.
            LeanTween.scale(image.gameObject, iconScaleValue, 3).setLoopPingPong();

            // The vote panel needs both an existing Twitch instance and a completed
            // identification.
            VotePanel.SetActive(TwitchConnect.TwitchOAuth.Instance != null && TwitchConnect.TwitchOAuth.Instance.isIdentified);

            votes = 0;
            VotesAmount.text = votes.ToString();
        }
        public void HideCard()
        {
            panel.SetActive(false);
        }

        public void CancelImageAnimations()
        {
            LeanTween.cancel(image.gameObject);
        }
        public void Click()
        {
            // Clicks before any option has been assigned do nothing.
            if (chaosOption == null)
            {
                return;
            }

            // The button is disabled before the event runs, so a second click cannot execute the
            // option twice.
            button.interactable = false;
            chaosOption.ExecuteEvent();
            UI_ChaosCardsPanel.Instance.StartHidePanel();
            // The click sound is skipped when no SoundManager exists; PlayAnim has no such check.
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.ChooseCardClick);
            }
        }
        public void EnableButton()
        {
            button.interactable = true;
        }

        /// <summary>
        /// With open true, a random woosh plays. The animator must be enabled before the trigger
        /// because SetChaosOption turned it off.
        /// </summary>
        public void PlayAnim(string animName,bool open)
        {
            if (open)
            {
                SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.Alchemy.MagicWoosh);
            }
            anim.enabled = true;
            anim.SetTrigger(animName);
        }

        public void AddVote()
        {
            votes++;
            VotesAmount.text = votes.ToString();
            AnimateVoteText();
        }   

        /// <summary>
        /// The count only goes down, with no pulse animation.
        /// </summary>
        public void RemoveVote()
        {
            votes--;
            VotesAmount.text = votes.ToString();
        }

        /// <summary>
        /// The running tween is cancelled first, so rapid votes restart the pulse.
        /// setLoopPingPong(1) grows the text to double size and back once over 0.4 s each way.
        /// </summary>
        private void AnimateVoteText()
        {
            LeanTween.cancel(VotesAmountGO);
            LeanTween.scale(VotesAmountGO, new Vector3(2, 2, 2), 0.4f).setLoopPingPong(1);
        }
    }
}
