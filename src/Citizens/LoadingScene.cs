/*
 * Runs the loading screen. It chooses between loading the main menu and loading the selected map,
 * shows a random localized tip, and sets up the background and character art. The map load streams
 * the game scene and the additive "UI SCENE" with activation held back. It copies progress into
 * the slider material's _FillAmount and then releases both scenes together. LastMap is static, so
 * it outlives each scene change. After a map load, a later trip back to the main menu still shows
 * that map's art.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class LoadingScene : MonoBehaviour
    {
        [SerializeField] private float Delay = 3;
        [SerializeField] private float AlphaSpeed = 1;

        [SerializeField] private Image image1;
        [SerializeField] private Image image_Char;

        [SerializeField] private Material sliderMaterial;

        [SerializeField] private TMP_Text tipText;
        [SerializeField] private List<string> tips = new List<string>();
        private int tipIndex = -1;
        private static MapObject LastMap;
        private bool isEditor;


        private void Awake()
        {
            // Resets the fill amount, because the shared material keeps whatever value the
            // previous load left on it.
            sliderMaterial.SetFloat("_FillAmount", 0);
        }
        private void Start()
        {
            // A null SelectedMap means there is no map to start, so the main menu loads instead.
            if (GameplayManager.instance.SelectedMap == null)
                LoadMainMenuAsync();
            else
                LoadGameSceneAsync();

            ChangeTipText();
            // Relies on LoadGameSceneAsync having already set LastMap: an async void method runs
            // synchronously up to its first await.
            SplashScreenAnimation();
            // Assigned after the loads are started; the loads read isEditor only after their first
            // 200 ms delay.
            isEditor = Application.isEditor;
        }

        private async void LoadGameSceneAsync()
        {
            LastMap = GameplayManager.instance.SelectedMap;

            await Task.Delay(200);

            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(GameplayManager.instance.SelectedMap.Scene);
            AsyncOperation uiSceneLoad = SceneManager.LoadSceneAsync("UI SCENE", LoadSceneMode.Additive);
            // With activation held back, Unity stops reporting progress at 0.9 until activation is
            // allowed, which is why the loop ends at 0.9f.
            asyncLoad.allowSceneActivation = false;
            uiSceneLoad.allowSceneActivation = false;
            do
            {
                sliderMaterial.SetFloat("_FillAmount", asyncLoad.progress);
                // The delays pace the bar outside the editor, and in the editor they are skipped.
                if (!isEditor) await Task.Delay(200);
            } while (asyncLoad.progress < 0.9f);

            if (!isEditor) await Task.Delay(300);
            // The game scene and UI scene are released together, so the UI scene arrives alongside
            // the map.
            asyncLoad.allowSceneActivation = true;
            uiSceneLoad.allowSceneActivation = true;

            if (!isEditor) await Task.Delay(300);
        }
        private async void LoadMainMenuAsync()
        {
            await Task.Delay(200);

            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MainMenu");
            asyncLoad.allowSceneActivation = false;
            do
            {
                sliderMaterial.SetFloat("_FillAmount", asyncLoad.progress);
                if (!isEditor) await Task.Delay(100);
            } while (asyncLoad.progress < 0.9f);

            if (!isEditor) await Task.Delay(200);
            asyncLoad.allowSceneActivation = true;
        }

        private void ChangeTipText()
        {
            int randTip;
            do
            {
                // Random.Range with ints excludes tips.Count, so randTip is a valid index. The
                // loop rerolls whenever it hits tipIndex.
                randTip = UnityEngine.Random.Range(0, tips.Count);
            } while (randTip == tipIndex);


            tipText.text = LocalizationSystem.LocalizationManager.instance.GetText(tips[randTip]);
        }


        private void SplashScreenAnimation()
        {
            // With no map ever loaded, only the default background shows and the character image
            // stays hidden.
            if (LastMap == null)
            {
                image_Char.gameObject.SetActive(false);
                return;
            }

            image1.sprite = LastMap.LoadingScreen_BG;

            LoadingScreen_AnimatedImage character = LastMap.LoadingScreen_Char;

            if (LastMap.AnimatedCharacter)
            {
                image_Char.gameObject.SetActive(true);
                image_Char.sprite = character.Sprite;
                // Scale ping-pongs between the current size and character.Scale, taking
                // character.Time seconds each way.
                LeanTween.scale(image_Char.gameObject, character.Scale, character.Time).setLoopPingPong();
            }
            else
            {
                image_Char.gameObject.SetActive(false);
            }
        }


    }
}
