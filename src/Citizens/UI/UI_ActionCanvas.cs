/*
 * Singleton world-space panel that shows action buttons for a clicked building or building slot.
 * Start subscribes both ShowPanel overloads to the ActionsManager building callbacks. Each
 * overload moves the panel to the target's position plus offset, stores the target's click actions
 * and calls SetPanel. SetPanel keeps the actions whose show conditions are met, puts each on the
 * button at its ButtonIndex and starts a refresh loop every 0.2 seconds. HidePanel stops that loop
 * and hides the panel and the info box. Timed Invoke calls hold back left-click closing and limit
 * how often the open sound plays.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.UI;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens.UI
{
    public class UI_ActionCanvas : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later instance destroys its own GameObject.
        /// </summary>
        public static UI_ActionCanvas Instance;

        [SerializeField] private GameObject panel;

        [SerializeField] private Canvas canvas;

        [SerializeField] private TMP_Text buildingTitle;

        [SerializeField] private Vector3 offset;

        [SerializeField] private List<UI_ActionButton> ui_ActionButtons = new List<UI_ActionButton>();

        [SerializeField] private Transform bg;
        /// <summary>
        /// Applied to bg when any shown action's ButtonIndex is at least indexForBigBG; otherwise
        /// bg goes back to scale one.
        /// </summary>
        [SerializeField] private Vector3 bg_scale;
        [SerializeField] private int indexForBigBG;
        /// <summary>
        /// Holds the clicked target's own list by reference, so later SetPanel calls read whatever
        /// that list holds then.
        /// </summary>
        List<ClickActions> currentClickActions = new List<ClickActions>();

        public bool PanelEnabled;

        List<ClickActions> availableClickActions = new List<ClickActions>();

        /// <summary>
        /// False for a short delay after each SetPanel, then set true by the AllowLeftClickClose
        /// invoke.
        /// </summary>
        public bool allowLeftClickClose = false;

        public Building building;

        /// <summary>
        /// Limits the open sound to once every 0.8 seconds.
        /// </summary>
        bool allreadyPlayed = false;
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }

        void Start()
        {
            canvas.worldCamera = Camera.main;
            ActionsManager.instance.Buildings.OnBuildingClickedCallback += ShowPanel;
            ActionsManager.instance.Buildings.OnBuildingSlotClickedCallback += ShowPanel;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnBuildingClickedCallback -= ShowPanel;
            ActionsManager.instance.Buildings.OnBuildingSlotClickedCallback -= ShowPanel;
        }
        void ShowPanel(Building _building)
        {
            panel.transform.localPosition = (_building.transform.position + offset);
            currentClickActions = _building.Actions;

            building = _building;

            // The title comes from the localized unit name for the building's current level.
            buildingTitle.text = LocalizationManager.instance.GetText(building.UnitObjectCopy.Levels[building.Level].UnitName);

            SetPanel();
            PlaySound();
        }


        void ShowPanel(BuildingSlot _buildingSlot)
        {
            panel.transform.localPosition = (_buildingSlot.transform.position + offset);
            currentClickActions = _buildingSlot.ClickActions;
            // A slot has no title, so the text is cleared, but the building field keeps its
            // earlier value.
            buildingTitle.text = "";

            SetPanel();
            PlaySound();
        }
        public void SetPanel()
        {
            PanelEnabled = true;
            // Switching off and then on makes the panel's components go through disable and enable
            // even when the panel is already open.
            panel.SetActive(false);
            panel.SetActive(true);

            SetAvaialableActions(currentClickActions);

            allowLeftClickClose = false;
            // Cancelling first restarts the delay on a quick reopen, so an earlier pending call
            // cannot allow closing too soon; at game speed 2 the wait is 0.4 seconds.
            CancelInvoke("AllowLeftClickClose");
            Invoke("AllowLeftClickClose", 0.2f * Clock.Instance.GetGameSpeed);

            bool hasButtonIndexOver = false;

            // Every button is cleared first so buttons from the previous target do not stay
            // visible.
            foreach (var item in ui_ActionButtons)
            {
                item.Disable();
            }

            foreach (var item in availableClickActions)
            {
                // An index past the button list is logged and skipped rather than indexing out of
                // range.
                if (item.ButtonIndex >= ui_ActionButtons.Count)
                {
                    Debug.LogError("BUTTON INDEX z CLICK ACTION WIEKSZY NIZ ILOSC BUTTONOW");
                    continue;

                }
                // When two actions share an index, the first in list order keeps the button and
                // the later one is logged and skipped.
                if (ui_ActionButtons[item.ButtonIndex].IsActive())
                {
                    Debug.LogError("BUTTON INDEX z CLICK ACTION JUZ ZAJETY ->> " + item.Name);
                    continue;
                }

                // For example, with indexForBigBG at 4, an action on button 5 switches bg to the
                // larger scale.
                if (indexForBigBG <= item.ButtonIndex)
                {
                    hasButtonIndexOver = true;

                }
                ui_ActionButtons[item.ButtonIndex].SetAction(item);
            }

            if (hasButtonIndexOver)
            {
                bg.localScale = bg_scale;
            }
            else
            {
                bg.localScale = Vector3.one;
            }

            InvokeRepeating("RefreshAvailables", 0, 0.2f);

        }

        /// <summary>
        /// Actions that keep the UI open rebuild the panel so changed availability shows; all
        /// others close it.
        /// </summary>
        public void ActionClicked(ClickActions action)
        {
            if (!action.CloseUIOnClick)
            {
                SetPanel();
                return;
            }

            HidePanel();
        }
        public void HidePanel()
        {
            // Unity's overloaded equality makes this true once the component is destroyed, so late
            // callbacks do nothing.
            if (this == null)
            {
                return;
            }
            PanelEnabled = false;
            CancelInvoke("RefreshAvailables");
            panel.SetActive(false);
            SoltaVex.UI.UI_ActionInfoBox.instance.HidePanel();
        }

        /// <summary>
        /// Closes only when the destroyed building is the one the panel last showed.
        /// </summary>
        public void HidePanelWhenBuildingIsDestroyed(Building _building)
        {
            if (building == null)
                return;

            if (_building == building)
            {
                HidePanel();
            }
        }
        void PlaySound()
        {
            if (allreadyPlayed)
                return;

            // With no SoundManager the flag is not set, so the sound is tried again on the next
            // open.
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.Play(SoundLibrary.Instance.OpenBuildingBanel);
                allreadyPlayed = true;
                Invoke("AllreadyPlayedReset", 0.8f);
            }
        }
        void AllreadyPlayedReset()
        {
            allreadyPlayed = false;
        }
        void AllowLeftClickClose()
        {
            allowLeftClickClose = true;
        }
        /// <summary>
        /// Rebuilt from scratch on each call and keeps the source order, which decides who wins a
        /// shared ButtonIndex.
        /// </summary>
        void SetAvaialableActions(List<ClickActions> _actions)
        {
            availableClickActions.Clear();

            foreach (var item in _actions)
            {
                if (item.ShowConditionsMet())
                {
                    availableClickActions.Add(item);
                }
            }

        }

        void RefreshAvailables()
        {
            // A drag selection closes the panel; it is noticed on the next 0.2-second tick.
            if (global_selection.dragSelect)
            {
                HidePanel();
            }

            // Only buttons given an action in SetPanel are active, so only those are refreshed.
            foreach (var item in ui_ActionButtons)
            {
                if (item.IsActive())
                {
                    item.Refresh();
                }
            }
        }
    }
}
