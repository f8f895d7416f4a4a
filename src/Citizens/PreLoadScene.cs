/*
 * Start-up router. When SaveGameManager has no saved levels, it loads the tutorial level on easy
 * difficulty; otherwise it loads the MainMenu scene asynchronously.
 */
using SoltaVex.Citizens.Levels;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
    public class PreLoadScene : MonoBehaviour
    {
        [SerializeField]
        private Level tutorialLevel;

        private void Start()
        {
            if (SaveGameManager.instance.savedLevels.Count == 0)
            {
                LevelManager.instance.LoadLevel(tutorialLevel, false, Level.Difficulty.EASY);
            }
            else
            {
                SceneManager.LoadSceneAsync("MainMenu");
            }
        }
    }
}
