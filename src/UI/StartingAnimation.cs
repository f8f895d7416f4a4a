/*
 * Shows a raycast-blocking overlay at full opacity on Awake, fades it to 0.2 alpha over one second
 * after the serialized delay, then destroys the whole object.
 */
using UnityEngine;

namespace SoltaVex.UI
{
    public class StartingAnimation : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private float delay;

        private void Awake()
        {
            StartAnimation();
        }
        private void StartAnimation()
        {
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;
            LeanTween.alphaCanvas(canvasGroup, 0.2f, 1f).setDelay(delay).setOnComplete(DestroyPanel);
        }

        private void DestroyPanel()
        {
            Destroy(gameObject);
        }

    }

}
