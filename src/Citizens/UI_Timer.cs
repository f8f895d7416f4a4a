/*
 * Shows the game clock and lets buttons, toggles and keyboard shortcuts change game speed through
 * Clock.Instance. The clock text updates on every second-tick event. Speed steps stop at either
 * end of Clock.Instance.GameSpeeds before reaching the clock. RefreshUI then turns on the toggle
 * whose index matches the new speed index without firing its callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class UI_Timer : MonoBehaviour
    {
        public static UI_Timer instance;

        [SerializeField] private TMP_Text text;
        /// <summary>
        /// Indexed by game speed index, so RefreshUI needs one toggle for each entry in GameSpeeds.
        /// </summary>
        [SerializeField] private List<ToggleScript> toggleScripts;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        private void Start()
        {
            ActionsManager.instance.Time.OnSecondTickCallback += Refresh;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnSecondTickCallback -= Refresh;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        private void Refresh(int _tick)
        {
            text.text = Clock.Instance.GetTime();
        }

        public void Button_IncreseGameSpeed()
        {
            // At the last index, for example 3 when there are four speeds, the press does nothing.
            if (Clock.Instance.GameSpeedIndex >= Clock.Instance.GameSpeeds.Count - 1)
            {
                return;
            }

            Clock.Instance.IncreseGameSpeed();
            RefreshUI();
        }

        public void Button_DecreseGameSpeed()
        {
            if (Clock.Instance.GameSpeedIndex == 0) //Pri 0 bude hra zastavena
            {
                return;
            }

            Clock.Instance.DecreseGameSpeed();
            RefreshUI();
        }

        /// <summary>
        /// Unlike the step buttons, this does not refresh the toggles.
        /// </summary>
        public void SetTimeSpeed(int index)
        {
            Clock.Instance.SetGameSpeed(index);
        }

        public void RefreshUI()
        {
            toggleScripts[Clock.Instance.GameSpeedIndex].SetOnWithoutNotify();
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // Shortcuts are ignored while the game state blocks them. Both = and keypad plus speed
            // the game up, and both - and keypad minus slow it down.
            if (GameStateManager.Instance.BlockShortcuts)
            {
                return;
            }

            switch (keyCode)
            {
                case KeyCode.Equals or KeyCode.KeypadPlus:
                    Button_IncreseGameSpeed();
                    break;
                case KeyCode.Minus or KeyCode.KeypadMinus:
                    Button_DecreseGameSpeed();
                    break;
            }
        }
    }
}
