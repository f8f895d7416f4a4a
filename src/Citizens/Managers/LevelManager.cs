/*
 * Loads a level's Game scene and holds it back until an intro delay ends. LoadLevel records the
 * level, the difficulty and whether a save exists. It then starts an async load with scene
 * activation disabled, and after four seconds sets introEnd, which lets the polling coroutine
 * activate the scene. When loading completes, the new-level and level-start callbacks run, and
 * then a saved level is restored through SaveGameManager.
 */
using SoltaVex.Citizens.SaveSystem;
using SoltaVex.Citizens.MainMenu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Levels;

namespace SoltaVex.Citizens.Managers{ 
	/// <summary>
	/// Controls loading and unloading of levels, and  their corresponding UI.
	/// </summary>
	public class LevelManager : MonoBehaviour
	{
		private CameraController CameraController;
		public static LevelManager instance;
		public delegate void OnLevelChange();
		public OnLevelChange OnEndLevelCallBack;
		public OnLevelChange OnLevelStart;
		public OnLevelChange OnNewLevelCallBack;
		[SerializeField]
		public List<Level> levels = new List<Level>();
		[SerializeField]
		public Level currentLevel;
		public bool isLoaded;
		public Level.Difficulty currentDifficulty;
		public AutoBuilder AutoBuilder;
		public GameObject testPrefab;
		private bool introEnd;

        void Awake()
        {
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(this);
		}

		void Start()
        {
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				CameraController = Camera.main.gameObject.GetComponentInParent<CameraController>();
			}
            // With no current level assigned, the main menu is loaded, even if it is already the
            // active scene.
            if (currentLevel == null)
            {
				SceneManager.LoadScene("MainMenu");
            }
		}

		void IntroEnd()
		{
			introEnd = true;
		}

		public void LoadLevel(Level _level, bool _nextLevel = true, Level.Difficulty levelDifficulty = Level.Difficulty.EASY)
		{
			introEnd = false;
			// Only a move to a next level disables auto-save and closes the intro UI first.
			if (_nextLevel)
			{
				SaveGameManager.instance.DisableAutoSave();
				UI_MainMenu_Intro.instance.EndLevel(true);
			}

			currentLevel = _level;
			currentDifficulty = levelDifficulty;
			// isLoaded is decided before loading starts, and LoadCompleted reads it to choose
			// between a fresh level and restoring the save.
			isLoaded = SaveGameManager.instance.HaslevelSaved(currentLevel.LevelID, currentDifficulty);
            StartCoroutine(LoadSceneAsync());
			// Four seconds is the shortest time between this call and scene activation, even if
			// loading finishes sooner.
			Invoke("IntroEnd", 4f);
        }

        IEnumerator LoadSceneAsync()
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Game");
            {
                // With activation disabled, Unity stops short of isDone, so the loop runs every
                // frame until introEnd lets the scene switch.
                asyncLoad.allowSceneActivation = false;
                asyncLoad.completed += LoadCompleted;
                while (!asyncLoad.isDone)
                {
                    if (introEnd)
                    {
                        asyncLoad.allowSceneActivation = true;
                    }
                    yield return null;
                }
            }
        }

        [ContextMenu("StartLevel")]
		public async void StartLevel()
		{
		}

		public void RestartLevel()
        {
        }

		public void ReloadLevel()
		{
		}

		public void NextLevel()
        {
        }

        public async void LoadMainMenu()
        {
			SceneManager.LoadScene("MainMenu");
		}

        [ContextMenu("Load Credits")]
        public async void LoadCredits(bool moveCam = true)
        {
        }

		[ContextMenu("EndLevel")]
        public void EndLevel()
        {
        }
		public bool InMainMenu()
        {
			return false;
        }

        public void FinishLevelEnd()
        {
        }

		void LoadCompleted(AsyncOperation obj)
        {
			// The order is new-level callbacks, then level-start callbacks, then the save restore,
			// so listeners see the fresh scene before saved data is applied.
			if (OnNewLevelCallBack != null) OnNewLevelCallBack();
			if (OnLevelStart != null) OnLevelStart();
			// A level with a save continues where it was left.
			if (isLoaded)
				SaveGameManager.instance.LoadCurrentLevel();
		}

        /// <summary>
        /// Primarily used to load tutorial scenes (which are treated as special cases)
        /// </summary>
        public void LoadScene(string scene)
        {
            SceneManager.LoadScene(scene);
        }

        async void MapObjectsAnimations()
        {
        }

        public async void LoadShop()
        {
            introEnd = false;
            // Task.Delay resumes on Unity's synchronisation context, so introEnd is set back on
            // the main thread four seconds later.
            await Task.Delay(System.TimeSpan.FromSeconds(4));
            introEnd = true;
        }
    }
}
