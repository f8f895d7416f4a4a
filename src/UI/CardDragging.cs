/*
 * Shows a floating copy of a card while it is dragged: EnableDragging activates it with the given
 * sprite, UpdatePosition moves it and DisableDragging hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class CardDragging : MonoBehaviour
    {
        [SerializeField] private Image        cardImage;
        [SerializeField] private CanvasGroup  canvasGroup;
        [SerializeField] private GameObject   obj;
        [SerializeField] private RectTransform rectTransform;
        
        public void EnableDragging(Sprite sprite)
        {
            obj.SetActive(true);
            cardImage.sprite = sprite;
            // Alpha starts at 0 so the tween fades the copy in over 0.2 seconds.
            canvasGroup.alpha = 0;

            LeanTween.alphaCanvas(canvasGroup, 1, 0.2f);
        }
        
        public void DisableDragging() => obj.SetActive(false);

        public void UpdatePosition(Vector3 position) => rectTransform.position = position;
    }
}
