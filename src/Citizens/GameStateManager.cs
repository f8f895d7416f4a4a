/*
 * Holds global pause and end-of-game flags reached through the static Instance, which each Awake
 * overwrites. Pause and Unpause both announce the new state through the time actions.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class GameStateManager : MonoBehaviour
    {
        public bool Paused;
        public static GameStateManager Instance;
        public bool SoftPause;
        public bool IsGameEnded;
        public bool BlockShortcuts;

        private void Awake()
        {
            Instance = this;
        }

        public void Unpause()
        {
            // Once IsGameEnded is set, Unpause leaves Paused unchanged and notifies no listeners.
            if (IsGameEnded)
            {
                return;
            }
            Paused = false;
            ActionsManager.instance.Time.CallOnGamePaused(Paused);
        }

        public void Pause()
        {
            Paused = true;
            ActionsManager.instance.Time.CallOnGamePaused(Paused);
        }

        public bool isPaused()
        {
            return Paused;
        }
    }
}
