/*
 * Singleton game clock that counts in-game seconds and minutes and controls Time.timeScale through
 * a list of speeds. InvokeRepeating calls IncrementTime each second of scaled time, skipping ticks
 * during a hard or soft pause. Each tick rolls seconds into minutes and raises the minute and
 * second tick callbacks on ActionsManager.Time. Speed index 0 stands for soft pause: the increase,
 * decrease and set methods move the index and toggle the pause panel's soft pause. OnSoftPaused,
 * subscribed in Start to both pause callbacks, saves and restores the speed index around a pause.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Citizens.Managers;


namespace SoltaVex.Citizens
{
    public class Clock : MonoBehaviour
    {
        public static Clock Instance;

        [Header("Time")]
        public int CurrentSecond;
        public int CurrentMinute;
        public int TotalSeconds;

        [Header("GameSpeed")]
        public int GameSpeedIndex = 2;

        /// <summary>
        /// Index 0 gives a time scale of 0 and index 4 gives 3x; IncreseGameSpeed stops at index 4.
        /// </summary>
        public List<float> GameSpeeds = new List<float> {0, 0.5f, 1, 2, 3};

        /// <summary>
        /// Speed index to restore when a soft pause ends.
        /// </summary>
        private int gameSpeedBeforePause = 1;

        public float GetGameSpeed => GameSpeeds[GameSpeedIndex];

        /// <summary>
        /// While set, IncreseGameSpeed and DecreseGameSpeed do nothing; ResetGameSpeed clears it,
        /// and SetGameSpeed(int) does not check it.
        /// </summary>
        public static bool BlockGameSpeedChange;

        private void Awake()
        {
            Instance = this;
        }

        void Start()
        {

            StartClock();

            ActionsManager.instance.Time.OnGameSoftPausedCallback += OnSoftPaused;
            ActionsManager.instance.Time.OnGamePausedCallback += OnSoftPaused;
            SetGameSpeed();
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnGameSoftPausedCallback -= OnSoftPaused;
            ActionsManager.instance.Time.OnGamePausedCallback -= OnSoftPaused;
        }
        
        [ContextMenu("Start Clock")]
        public void StartClock()
        {
            // The first call comes immediately, then one every second; Invoke timing follows
            // Time.timeScale, so the clock runs faster at higher game speeds.
            InvokeRepeating("IncrementTime", 0, 1);
        }

        [ContextMenu("Pause Clock")]
        public void PauseClock()
        {
            CancelInvoke("IncrementTime");
        }

        [ContextMenu("Stop and reset Clock")]
        public void StopAndResetClock()
        {
            CancelInvoke("IncrementTime");
            CurrentSecond = 0;
            CurrentMinute = 0;
        }

        public void IncrementTime()
        {
            if (GameStateManager.Instance.Paused || GameStateManager.Instance.SoftPause)
                return;
            CurrentSecond += 1;
            TotalSeconds += 1;

            // At second 59 the next tick makes 60, which resets to 0 and adds a minute; the minute
            // tick is raised before the second tick, which then reports 0.
            if (CurrentSecond > 59)
            {
                CurrentSecond = 0;
                CurrentMinute += 1;

                ActionsManager.instance.Time.CallOnMinuteTick(CurrentMinute);
            }

            ActionsManager.instance.Time.CallOnSecondTick(CurrentSecond);
        }

        public string GetTime()
        {
            return $"{CurrentMinute:00}:{CurrentSecond:00}";
        }

        /// <summary>
        /// Moving up from index 0 to 1 lifts the soft pause, and each new index is recorded as the
        /// speed to restore after a later pause.
        /// </summary>
        public void IncreseGameSpeed()
        {
            if (BlockGameSpeedChange) return;
            if (GameSpeedIndex == 4)
                return;
            GameSpeedIndex++;
            gameSpeedBeforePause = GameSpeedIndex;
            if(GameSpeedIndex == 1)
                SoltaVex.UI.UI_PausePanel.instance.ToggleSoftPause(false);
            SetGameSpeed();
        }

        public void DecreseGameSpeed()
        {
            if (BlockGameSpeedChange) return;
            if (GameSpeedIndex == 0)
                return;
            GameSpeedIndex--;
            // Reaching index 0 only asks the pause panel for a soft pause; the time scale is
            // applied here only for indexes of 1 or more.
            if (GameSpeedIndex == 0)
            {
                SoltaVex.UI.UI_PausePanel.instance.ToggleSoftPause(true);
            }
            if(GameSpeedIndex>=1)
                SetGameSpeed();
        }

        /// <summary>
        /// Index 0 requests a soft pause. Any other index chosen while soft-paused becomes the
        /// restore speed and lifts the pause. The time scale is then applied for the chosen index.
        /// </summary>
        public void SetGameSpeed(int index)
        {
            GameSpeedIndex = index;
            if (GameSpeedIndex == 0)
            {
                SoltaVex.UI.UI_PausePanel.instance.ToggleSoftPause(true);
            }
            else if (GameStateManager.Instance.SoftPause)
            {
                gameSpeedBeforePause = index;
                SoltaVex.UI.UI_PausePanel.instance.ToggleSoftPause(false);
            }
            SetGameSpeed();
        }

        private void SetGameSpeed()
        {
            Time.timeScale = GameSpeeds[GameSpeedIndex];
        }

        public void ResetGameSpeed()
        {
            GameSpeedIndex = 2;
            BlockGameSpeedChange = false;
            SetGameSpeed();
        }

        /// <summary>
        /// On pause it remembers the current index and sets it to 0. On resume it restores that
        /// index, falling back to 2 (1x) if the remembered index was 0. The time scale is reapplied
        /// only when the resulting index is 2 or more.
        /// </summary>
        private void OnSoftPaused(bool paused)
        {
            if (paused)
            {
                gameSpeedBeforePause = GameSpeedIndex;
                GameSpeedIndex = 0;
            }
            else
            {
                if (gameSpeedBeforePause == 0)
                {
                    GameSpeedIndex = 2;
                }
                else
                {
                    GameSpeedIndex = gameSpeedBeforePause;
                }
            }
            if(GameSpeedIndex>=2)
                SetGameSpeed();
            if(UI_Timer.instance != null)
            {
                UI_Timer.instance.RefreshUI();
            }
        }
    }
}
