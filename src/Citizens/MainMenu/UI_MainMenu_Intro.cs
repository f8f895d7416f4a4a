/*
 * Plays the camera and cloud transitions around a scene. These are an intro that lowers the camera
 * through fading clouds while showing the title, outros that pull the clouds back in, and
 * cloud-covered swaps into and out of a battle. Start picks the title and target height either for
 * the main menu or from the current level's camera data, then animates the intro or skips straight
 * to its end state. A raycast blocker is active while each transition runs, and the camera
 * controller gets control back after the intro only in the Game scene. LeanTween runs the tweens,
 * and the battle transitions use awaited Task delays to time the camera swap while the clouds hide
 * it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Juice;

namespace SoltaVex.Citizens.MainMenu
{
    public class UI_MainMenu_Intro : MonoBehaviour
    {
        public delegate void OnOutroStart();

        /// <summary>
        /// Set in Awake to the latest instance so other code can reach the intro controller without
        /// holding a reference.
        /// </summary>
        public static UI_MainMenu_Intro instance;

        [Header("Game Title")]
        [SerializeField] GameObject gameTitle;
        [SerializeField] CanvasGroup gameTitleCanvasGroup;
        [SerializeField] TMP_Text gameTitle_Text1;
        [SerializeField] TMP_Text gameTitle_Text2;
        [SerializeField] GameObject raycastBlocker;
        [SerializeField] GameObject cam;
        [SerializeField] float destinationY;
        [SerializeField] CameraController cameraController;
        public GameObject CloudMoveOutPosition;

        /// <summary>
        /// Captured in Start from the controller's position in the scene; EndLevel tweens the
        /// camera back to its height.
        /// </summary>
        public Vector3 LevelEndPosition;
        public Vector3 LevelStartPosition;

        [SerializeField] bool enableInEditor = true;
        [SerializeField] float time = 1f;

        public bool DestroyOnStartEnd = true;
        public List<IntroCloud> Clouds = new List<IntroCloud>();

        public OnOutroStart OnOutroStartCallBack;

        /// <summary>
        /// Camera pose saved by BattleIntro and restored by BattleOutro, so BattleOutro relies on
        /// BattleIntro having run first.
        /// </summary>
        Vector3 camPositionBeforeBattle;
        Quaternion camRotationBeforeBattle;
        Vector3 camZoomBeforeBattle;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // Must be read before the level branch below moves the controller to the jump
            // position.
            LevelEndPosition = new Vector3(cameraController.transform.position.x, cameraController.transform.position.y, cameraController.transform.position.z);
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                SetTexts("CITIZENS");
                LevelStartPosition = new Vector3(cam.transform.position.x,
                        destinationY, cam.transform.position.z);
            }
            else
            if (LevelManager.instance != null && LevelManager.instance.currentLevel != null)
            {
                LevelManager.instance.currentLevel.cameraData.SetCamera();
                cameraController.SetStartZoom(LevelManager.instance.currentLevel.cameraData.StartZoom);
                SetTexts(LocalizationManager.instance.GetText(LevelManager.instance.currentLevel.LevelName), LocalizationManager.instance.GetText(LevelManager.instance.currentLevel.LevelSubHeading));
                // The controller is placed at the jump point's x and z but still at the serialized
                // intro height. Only afterwards is destinationY replaced by the jump height, so
                // the tween in StartLevel descends from the high view to the level view. Reversing
                // these two steps would start the camera already at the end height.
                cameraController.gameObject.transform.position = new Vector3(LevelManager.instance.currentLevel.cameraData.JumpPosition.x, destinationY, LevelManager.instance.currentLevel.cameraData.JumpPosition.z);
                destinationY = LevelManager.instance.currentLevel.cameraData.JumpPosition.y;

                LevelStartPosition = new Vector3(LevelManager.instance.currentLevel.cameraData.JumpPosition.x,
                        destinationY, LevelManager.instance.currentLevel.cameraData.JumpPosition.z);
            }

            // false jumps to the end state with zero-length tweens instead of playing the intro.
            if (enableInEditor)
                StartLevel();
            else
                SkipEditor();
        }

        public void StartLevel()
        {
            raycastBlocker.SetActive(true);
            // Timeline with the default time of 1: the camera drops for 1 s and the clouds drift
            // 50 units left while fading. The title fades in from 1 s to 3 s, then fades out over
            // about 0.67 s from 3 s, and EnableCameraController runs when that fade ends.
            LeanTween.moveLocalY(cam, destinationY, time).setEaseOutCubic();
            foreach (var item in Clouds)
            {
                LeanTween.moveLocalX(item.gameObject, item.transform.position.x - 50, UnityEngine.Random.Range(3f, 5f));
                LeanTween.alpha(item.gameObject, 0, UnityEngine.Random.Range(2f, 4f));
            }
            // The cloud parent is switched off at 4 s, by which point every cloud fade (2–4 s) has
            // finished.
            Invoke("DisableClouds", 4);
            gameTitleCanvasGroup.gameObject.SetActive(true);
            gameTitleCanvasGroup.alpha = 0;
            LeanTween.alphaCanvas(gameTitleCanvasGroup, 1, 2f).setDelay(1f);
            LeanTween.alphaCanvas(gameTitleCanvasGroup, 0, time / 1.5f).setDelay(3).setOnComplete(EnableCameraController);
        }

        /// <summary>
        /// Destroys this whole object only when DestroyOnStartEnd is set.
        /// </summary>
        private void DestroyParent()
        {
            if (DestroyOnStartEnd)
                Destroy(gameObject);
        }

        void EnableCameraController()
        {
            raycastBlocker.SetActive(false);
            gameTitleCanvasGroup.gameObject.SetActive(false);

            // Outside the Game scene, for example in the main menu, the controller stays disabled
            // and only the blocker and title are cleared.
            if (SceneManager.GetActiveScene().name == "Game")
                cameraController.enabled = true;
        }

        public void EndLevel(bool moveCam = true)
        {
            if (OnOutroStartCallBack != null) OnOutroStartCallBack.Invoke();

            raycastBlocker.SetActive(true);
            cameraController.enabled = false;

            // With moveCam false the camera stays where it is and only the clouds close in.
            if (moveCam)
            {
                LeanTween.moveLocalY(cam, LevelEndPosition.y, time).setEaseOutCubic(); ;
                LeanTween.alpha(gameTitle, 1f, time / 2).setDelay(2.5f).setEaseOutCubic(); ;
            }
            EnableClouds();
            // Clouds return to their StartPosition and fade fully in over 5 s; the blocker is not
            // released here, so input stays blocked after the outro.
            foreach (var item in Clouds)
            {
                LeanTween.moveLocal(item.gameObject, item.StartPosition, UnityEngine.Random.Range(3f, 5f));
                LeanTween.alpha(item.gameObject, 1, 5);
            }
        }

        /// <summary>
        /// Same outro as EndLevel with moveCam set, except that the camera heads toward the clicked
        /// island instead of back to LevelEndPosition.
        /// </summary>
        public void ClickOnCampaignMission(Transform islandPosition)
        {
            if (OnOutroStartCallBack != null) OnOutroStartCallBack.Invoke();

            raycastBlocker.SetActive(true);
            cameraController.enabled = false;

            LeanTween.moveLocal(cam, islandPosition.position, time).setEaseOutCubic(); ;

            LeanTween.alpha(gameTitle, 1f, time / 2).setDelay(2.5f).setEaseOutCubic(); ;

            EnableClouds();
            foreach (var item in Clouds)
            {
                LeanTween.moveLocal(item.gameObject, item.StartPosition, UnityEngine.Random.Range(3f, 5f));
                LeanTween.alpha(item.gameObject, 1, 5);
            }
        }

        /// <summary>
        /// Timeline: the clouds close over 1–2 s, the camera switches to the battlefield at 1.8 s
        /// while covered, the clouds clear from 2.0 s, and the blocker drops at 3.3 s. Being async
        /// void, callers cannot await it.
        /// </summary>
        [ContextMenu("Battle Intro")]
        public async void BattleIntro()
        {
            raycastBlocker.SetActive(true);

            // set Values to create same view after game
            camPositionBeforeBattle = cameraController.transform.position;
            camRotationBeforeBattle = cameraController.transform.rotation;
            // The zoom is saved as well, so the view comes back at the same zoom and not just the
            // same position and rotation.
            camZoomBeforeBattle = cameraController.newZoom;

            EnableClouds();
            foreach (var item in Clouds)
            {
                LeanTween.moveLocal(item.gameObject, item.StartPosition, UnityEngine.Random.Range(1f, 2f));
                LeanTween.alpha(item.gameObject, 1, 2);
            }

            await Task.Delay(1800);

            // The switch happens only while the clouds fully cover the screen, so the jump is
            // hidden.
            NewBattlefield.Instance.cameraData.SetCamera();

            await Task.Delay(200);

            foreach (var item in Clouds)
            {
                // Here the clouds leave to the right, while the intro sends them left.
                LeanTween.moveLocalX(item.gameObject, item.transform.position.x + 50, UnityEngine.Random.Range(1f, 2f));
                LeanTween.alpha(item.gameObject, 0, UnityEngine.Random.Range(1f, 2f));
            }
            Invoke("DisableClouds", 4);

            GameplayManager_Old.instance.SetStringOnClick("Battle_start");

            await Task.Delay(1300);

            raycastBlocker.SetActive(false);

        }

        /// <summary>
        /// Mirror of BattleIntro. It clears InBattle first and covers the screen, then at 1.8 s
        /// restores the level camera and the pose saved by BattleIntro. It uncovers at 2.0 s and
        /// refreshes the UI at 2.5 s before releasing the blocker.
        /// </summary>
        public async void BattleOutro()
        {
            NewBattlefield.Instance.InBattle = false;

            raycastBlocker.SetActive(true);

            EnableClouds();
            foreach (var item in Clouds)
            {
                LeanTween.moveLocal(item.gameObject, item.StartPosition, UnityEngine.Random.Range(1f, 2f));
                LeanTween.alpha(item.gameObject, 1, 2);
            }

            await Task.Delay(1800);

            LevelManager.instance.currentLevel.cameraData.SetCamera();

            LevelManager.instance.currentLevel.cameraData.SetCameraPosition(camPositionBeforeBattle, camRotationBeforeBattle, camZoomBeforeBattle);

            await Task.Delay(200);

            foreach (var item in Clouds)
            {
                LeanTween.moveLocalX(item.gameObject, item.transform.position.x + 50, UnityEngine.Random.Range(1f, 2f));
                LeanTween.alpha(item.gameObject, 0, UnityEngine.Random.Range(1f, 2f));
            }
            Invoke("DisableClouds", 4);

            await Task.Delay(500);
            // Needs at least one listener on OnRefreshUICallback; Invoke on a delegate with no
            // listeners is null and throws.
            GameplayManager_Old.instance.OnRefreshUICallback.Invoke();

            raycastBlocker.SetActive(false);
        }

        /// <summary>
        /// The subtitle defaults to empty, which clears the second line, as the main menu call
        /// does.
        /// </summary>
        public void SetTexts(string _title, string _subtitle = "")
        {
            gameTitle_Text1.text = _title;
            gameTitle_Text2.text = _subtitle;
        }

        public void MoveCameraTo(Vector3 _position)
        {
            // Cancels every tween on the camera first, including an intro drop that is still
            // running, so two moves never compete for its position.
            LeanTween.cancel(cam);
            LeanTween.move(cam, _position, time).setEaseOutCubic();
        }

        public void MoveCameraToWorldMap()
        {
            // Returns the camera to the point that Start computed for the current scene.
            MoveCameraTo(LevelStartPosition);
        }

        /// <summary>
        /// Toggles the clouds' shared parent through the first entry, so Clouds must be non-empty
        /// and every cloud must sit under that parent to be shown and hidden together.
        /// </summary>
        void EnableClouds()
        {
            Clouds[0].transform.parent.gameObject.SetActive(true);
        }

        void DisableClouds()
        {
            Clouds[0].transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Zero-duration tweens move the camera and clouds to the intro's end state at once, then
        /// control is handed over as the intro's completion would do.
        /// </summary>
        void SkipEditor()
        {
            LeanTween.moveLocalY(cam, destinationY, 0);
            foreach (var item in Clouds)
            {
                LeanTween.moveLocalX(item.gameObject, item.transform.position.x - 50, 0);
                LeanTween.alpha(item.gameObject, 0, 0);
            }
            gameTitleCanvasGroup.gameObject.SetActive(false);
            EnableCameraController();
        }
    }
}
