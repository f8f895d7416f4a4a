/*
 * Displays one card's face and back from a Card's data, fills its type icon, and handles the card
 * being picked on the fate draw screen. SetCard must run first, because the other methods read the
 * stored card. Clicking uses the card once and hands this view to the fate draw panel's close
 * animation. When enabled, hovering shows the shared big-card view and a selection highlight.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers.SoundManager;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_Card_Prefab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Null until SetCard runs; Click returns early while it is null.
        /// </summary>
        protected CardSystem.Card card;
        [SerializeField]
        private bool showBigCard = true;

        public GameObject obj;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Image border;
        [SerializeField]
        private Image back;
        [SerializeField]
        private Transform frontTrans;
        [SerializeField]
        private GameObject backObj;
        [SerializeField]
        private Transform backTrans;
        [SerializeField]
        private TMP_Text title;
        [SerializeField]
        private TMP_Text descr;
        [SerializeField]
        private Animation anim;
        [SerializeField]
        private Image cardTypeIcon;
        [SerializeField]
        private Image selection;

        public CardSystem.Card Card { get => card; }


        public void SetCard(CardSystem.Card _card, bool _hided)
        {
            card = _card;
            icon.sprite = card.Icon;
            // The front frame and back art are chosen by tier from CardsManager, so cards of the
            // same tier share them.
            border.sprite = CardSystem.CardsManager.instance.GetCardFront(card.Tier);
            back.sprite = CardSystem.CardsManager.instance.GetCardBack(card.Tier);
            title.text = Citizens.LocalizationSystem.LocalizationManager.instance.GetText(Card.Name);
            descr.text = card.GetDescription();

            backObj.SetActive(_hided);
            // A hidden card turns its front 90 degrees about Y so it is edge-on, while the back
            // stays square to the view; a revealed card keeps whatever front rotation it already
            // had.
            if (_hided)
            {
                frontTrans.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
            }
            backObj.SetActive(_hided);
            backTrans.rotation = Quaternion.identity;
            obj.SetActive(true);

            if (cardTypeIcon != null)
            {
                if (card.Type == CardSystem.Card.CardType.HERO)
                {
                    // Hero cards take their type sprite from their first unit, and a hero card
                    // with no units leaves the previous sprite in place. The cast expects every
                    // HERO card to be a Card_HeroAbility.
                    CardSystem.Card_HeroAbility heroCard = (CardSystem.Card_HeroAbility)card;
                    if (heroCard.Units.Count > 0)
                    {
                        cardTypeIcon.sprite = CardSystem.CardsManager.instance.GetCardTypeSprite(card.Type, heroCard.Units[0]);
                    }
                }
                else
                {
                    cardTypeIcon.sprite = CardSystem.CardsManager.instance.GetCardTypeSprite(card.Type, null);
                }
            }
        }

        public void Click()
        {
            if (card == null)
            {
                return;
            }

            if (UI_FateDrawPanel.instance == null)
            {
                return;
            }
            // Uses the card with an argument of 1, then starts the close animation as a coroutine
            // on this component, so it stops if this object is deactivated or destroyed.
            card.OnCardUse(1);
            StartCoroutine(UI_FateDrawPanel.instance.CardAnimations_Close(this));
            Debug.Log("Card Used: " + card.Name);
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.ChooseCardClick);
            }
        }

        public void HideCard()
        {
            anim.Stop();
            obj.SetActive(false);
        }

        public void ShowCard()
        {
            obj.SetActive(true);
        }

        public void PlayAnim(string animName, bool open)
        {
            if (open)
            {
                // The whoosh plays only for opening animations.
                SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.Alchemy.MagicWoosh);
            }
            anim.Play(animName);
        }

        public void SetBigCard()
        {
            UI_CardPanel.instance.SetBigCard(this);
        }

        public void HideBigCard()
        {
            UI_CardPanel.instance.HideCard();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!showBigCard)
            {
                return;
            }
            SetBigCard();
            selection.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!showBigCard)
            {
                return;
            }
            HideBigCard();
            selection.enabled = false;
        }
    }
}
