/*
 * Gives a UI element pointer feedback: hover and click each play a sound, the custom clip if one
 * is set or the SoundLibrary default, and can tween the RectTransform's scale through LeanTween.
 * With showInfo set, the localized title and description are looked up once in Start, shown in the
 * shared UI_MenuInfoPanel on enter and hidden on exit. Enter and click are ignored on a
 * non-interactable Button, while exit always runs.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SoltaVex.Citizens.LocalizationSystem;

namespace SoltaVex.Citizens
{
    //attach to button if you want to animate a button scaling up/down
    public class UI_Anim : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
    {
        [SerializeField] private bool soundOnClick = true;
        [SerializeField] private bool soundOnHover = true;
        [SerializeField] [Header("Custom Sounds")]
        private AudioClip ClickSound;
        [SerializeField] private AudioClip HoverSound;
        [SerializeField] private bool hoverAnim = false;
        [SerializeField] private bool clickAnim = false;
        /// <summary>
        /// The hover target scale, which is also where a click returns to through AnimReset;
        /// clickAnimButtonSize is the brief press scale.
        /// </summary>
        [SerializeField] private Vector3 buttonSize = new Vector3(1.1f, 1.1f, 1.1f);
        [SerializeField] private Vector3 clickAnimButtonSize = new Vector3(0.9f, 0.9f, 0.9f);
        [SerializeField] private bool showInfo = false;
        [SerializeField] private string titleKey;
        [SerializeField] private string descKey;
        [SerializeField] private Vector2 infoPanelPivot = new Vector2(0, 0.5f);
        [SerializeField] [Header("Position")] private Vector3 infoPanelOffset;

        /// <summary>
        /// Set only in Start; OnDisable checks it for null because Unity can disable the object
        /// before Start has run.
        /// </summary>
        RectTransform rectTransform;
        private Button button;
        private bool buttonNotNull;
        private string _title;
        private string _desc;

        private void Start()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
                rectTransform = (RectTransform)transform;
            }
            // Caching the null test lets the component work on elements without a Button, where
            // the interactable checks are skipped.
            buttonNotNull = button != null;

            if (showInfo)
            {
                _title = LocalizationManager.instance.GetText(titleKey);
                // With an empty descKey no lookup is made, and _desc stays null.
                if (descKey != string.Empty)
                {
                    _desc = LocalizationManager.instance.GetText(descKey);
                }
            }
        }

        private void OnDisable()
        {
            if (rectTransform == null)
            {
                return;
            }
            // Cancelling the tween and snapping to scale one keeps a disabled element from coming
            // back at a half-tweened size.
            LeanTween.cancel(rectTransform);
            rectTransform.transform.localScale = Vector3.one;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (buttonNotNull && !button.interactable)
            {
                return;
            }
            if(soundOnClick)
            {
                // If user has given a custom sound use it else use the default
                if (ClickSound == null )
                    SoundManager.Instance.Play(SoundLibrary.Instance.ButtonClick);
                else
                    SoundManager.Instance.Play(ClickSound);
            }
            
            if (clickAnim)
            {
                // Example with the defaults: the element tweens to 0.9 in 0.25 seconds, then
                // AnimReset takes it to 1.1, the hover size, rather than back to 1.
                LeanTween.cancel(rectTransform);
                LeanTween.scale(rectTransform, clickAnimButtonSize, 0.25f)
                    .setEase(LeanTweenType.easeOutSine)
                    .setOnComplete(AnimReset);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // A non-interactable button gets no sound, scale change or info panel on enter.
            if (buttonNotNull && !button.interactable)
            {
                return;
            }
            if (soundOnHover)
            {
                // If user has given a custom sound use it else use the default
                if ( HoverSound == null )
                    SoundManager.Instance.Play(SoundLibrary.Instance.ButtonHover);
                else
                    SoundManager.Instance.Play(HoverSound);
            }

            if (hoverAnim)
            {
                ScaleButton(buttonSize, 0.3f);
            }

            if (showInfo)
            {
                UI_MenuInfoPanel.instance.ShowPanel(_title, _desc, rectTransform.position, infoPanelOffset,
                    infoPanelPivot, false);
            }
        }

        /// <summary>
        /// Not gated by interactable, so an element that becomes non-interactable while hovered
        /// still scales back and hides its panel.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (hoverAnim)
            {
                ScaleButton(Vector3.one, 0.2f);
            }

            if (showInfo)
            {
                UI_MenuInfoPanel.instance.HidePanel();
            }
        }

        public void HideInfoPanel()
        {
            UI_MenuInfoPanel.instance.HidePanel();
        }

        private void ScaleButton(Vector3 scale, float time)
        {
            // Cancelling first stops a running hover or click tween from competing with the new
            // one.
            LeanTween.cancel(rectTransform);
            LeanTween.scale(rectTransform, scale, time);
        }

        private void AnimReset()
        {
            LeanTween.cancel(rectTransform);
            LeanTween.scale(rectTransform, buttonSize, 0.25f)
                .setEase(LeanTweenType.easeOutSine);
        }
    }
}
