/*
 * Drives one action-bar button. SetAction binds a ClickActions object and snaps the button back to
 * normal size. Refresh checks the action's conditions and costs to choose the background sprites
 * and the blocking message, then calls RefreshTimer to draw either a cooldown fill or a
 * recruitment-queue fill. Hovering scales the button up with LeanTween and fills the shared
 * UI_ActionInfoBox from the bound action. A left click runs the action through Click and reports
 * it to UI_ActionCanvas, while a right click goes straight to the action. The interactable and
 * infoShowed flags carry state between Refresh, the pointer handlers and Click.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_ActionButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [SerializeField] private GameObject obj;
        [SerializeField] private Image icon;
        [SerializeField] private Image bg;
        [SerializeField] private Image bg_Highlighted;
        [SerializeField] private KeyCode shortcut;
        /// <summary>
        /// Scale reached on hover; OnPointerExit and SetAction return both the frame and the icon
        /// to Vector3.one.
        /// </summary>
        [SerializeField] private Vector3 anim_scale = new Vector3(1.3f, 1.3f, 0f);
        [SerializeField] private float anim_Time = 0.2f;


        [SerializeField] private Image timer_Slider;
        [SerializeField] private TMP_Text timer_Tex;

        [SerializeField] private Sprite sprite_Available;
        [SerializeField] private Sprite sprite_UnAvailable;
        [SerializeField] private Sprite sprite_Available_Highlighted;
        [SerializeField] private Sprite sprite_UnAvailable_Highlighted;
        

        /// <summary>
        /// Null until SetAction runs; Click, Refresh and ShowInfo return early while it is null.
        /// </summary>
        private ClickActions clickAction;

        /// <summary>
        /// Recomputed by each Refresh from conditions and costs. Click clears it, so further left
        /// clicks are ignored until the next Refresh.
        /// </summary>
        private bool interactable = true;
        /// <summary>
        /// True while the pointer is over the button, so Refresh can rebuild the open info box with
        /// the new message.
        /// </summary>
        private bool infoShowed;

        private string messageLine = string.Empty;
        private string messageValue = string.Empty;



        private void Start()
        {
        }



        public void SetAction(ClickActions clickAction)
        {
            obj.SetActive(true);
            this.clickAction = clickAction;
            icon.sprite = clickAction.Icon;


            // Zero-duration tweens snap the frame and icon to normal size at once, undoing any
            // hover scale left from an earlier action.
            AnimateObject(obj, Vector3.one, 0);
            AnimateObject(icon.gameObject, Vector3.one, 0);
            bg_Highlighted.gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return obj.activeSelf;
        }

        public void Disable()
        {
            this.gameObject.SetActive(false);
        }


        public void Click()
        {

            if (clickAction == null)
                return;


            // The pause check is skipped when no GameStateManager exists, so the click still goes
            // through in that case.
            if (GameStateManager.Instance != null)
            {
                if (GameStateManager.Instance.isPaused())
                    return;
            }


            interactable = false;
            clickAction.LeftClick();
            UI_ActionCanvas.Instance.ActionClicked(clickAction);
            HideInfo();
        }

        public void Refresh()
        {
            if (clickAction == null)
                return;


            UiCondition uiCondition = clickAction.ClickConditionsMet();
            bool meetCosts = clickAction.MeetsCosts();

            // Both conditions and costs must pass. Example: conditions met but costs not met gives
            // interactable false and messageLine "ConditionNoResources", which replaces the
            // condition message set just above.
            interactable = meetCosts && uiCondition.Result;
            messageLine = uiCondition.Result ? string.Empty : uiCondition.Message;
            messageValue = uiCondition.Value;
            if (!meetCosts) { messageLine = "ConditionNoResources"; }


            bg.sprite = interactable ? sprite_Available : sprite_UnAvailable;
            bg_Highlighted.sprite = interactable ? sprite_Available_Highlighted : sprite_UnAvailable_Highlighted;

            if (infoShowed)
            {
                ShowInfo();
            }
            RefreshTimer();
        }

        public void RefreshTimer()
        {
            // Actions with a cooldown show the remaining share, so 0.25 done gives a fill of 0.75
            // and no text. Other actions show the queue length as text and the progress of the
            // first queue entry.
            if (clickAction.HasCooldown == true)
            {
                timer_Tex.text = string.Empty;
                timer_Slider.fillAmount = 1 - clickAction.GetPercentageDone;
            }
            else
            {
                var recruitmentList = clickAction.GetRecruitmentList();
                timer_Tex.text = recruitmentList.Count > 0 ? recruitmentList.Count.ToString() : string.Empty;
                if (recruitmentList.Count > 0)
                {
                    timer_Slider.fillAmount = recruitmentList[0].GetPercentageDone;
                }
                else
                {
                    timer_Slider.fillAmount = 0;
                }
            }
        }

        public void ShowInfo()
        {
            infoShowed = true;

            if (clickAction == null)
                return;

            string header = clickAction.Name;
            string description = clickAction.Description;
            string shortcutText = "";

            // Costs and stats come from delegates invoked on every show, so the box reflects
            // values at hover time.
            var costs = clickAction.GetCosts.Invoke();
            string stats = clickAction.GetStats.Invoke();


            UI_ActionInfoBox.instance.ShowInfo(header, description, messageLine, messageValue, shortcutText, costs, stats);
        }

        public void HideInfo()
        {
            infoShowed = false;
            UI_ActionInfoBox.instance.HidePanel();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

            AnimateObject(obj, anim_scale, anim_Time);
            // The icon tween lasts 1.5 times the frame tween (0.3 s with the default 0.2 s), so
            // the icon settles after the frame.
            AnimateObject(icon.gameObject, anim_scale, anim_Time * 1.5f);
            bg_Highlighted.gameObject.SetActive(true);

            ShowInfo();
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            AnimateObject(obj, Vector3.one, anim_Time);
            AnimateObject(icon.gameObject, Vector3.one, anim_Time);
            bg_Highlighted.gameObject.SetActive(false);
            HideInfo();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only left clicks honour the interactable flag; right clicks reach the action
            // whenever this event fires.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (!interactable)
                    return;

                Click();
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                clickAction.RightClick();
            }

        }

        private void AnimateObject(GameObject go, Vector3 scale, float time)
        {
            // Cancelling first stops a running enter or exit tween, so two tweens never drive the
            // same scale.
            LeanTween.cancel(go);
            LeanTween.scale(go, scale, time);
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (!IsActive())
                return;

            if (shortcut == KeyCode.None)
                return;

            if (!interactable)
                return;

            if (keyCode != shortcut)
                return;

            Click();
        }


    }
}
