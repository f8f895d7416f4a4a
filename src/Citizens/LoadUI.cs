using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
    public class LoadUI : MonoBehaviour
    {
        private void Awake()
        {
            // Only loads the UI scene if it is not open yet; the loading screen may already have
            // added it, and this avoids a second copy.
            Scene uiScene = SceneManager.GetSceneByName("UI SCENE");

            if (!uiScene.isLoaded)
                SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
