/*
 * Provides the clickable scroll that starts a card-pack purchase. A click works only when the
 * scroll is open, the player has enough gold for a pack and no pack purchase is running. It then
 * shrinks the scroll, brings out the packs, hides the back-to-menu button and plays a random
 * purchase sound. Show and ScaleUp bring the scroll back.
 */
using System.Collections.Generic;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.UI;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class PurchaseScroll : MonoBehaviour
    {
        public List<AudioClip> PurchaseSounds = new List<AudioClip> ();
        /// <summary>
        /// Target scale that ScaleUp grows the scroll back to.
        /// </summary>
        [SerializeField] private Vector3 _scale;

        /// <summary>
        /// True from the moment ScaleDown starts until ScaleUp's tween completes, so clicks during
        /// both animations are ignored.
        /// </summary>
        private bool _closed;


        // Для подсветки
        public Renderer Renderer;
        public Material BaseMaterial;
        public Material HighlightMaterial;
        
        void Start()
        {
            Renderer = GetComponent<Renderer>();
        }
        
        void OnMouseEnter()
        {
            Destroy(Renderer.material);
            Renderer.material = HighlightMaterial;
        }

        void OnMouseExit()
        {
            Destroy(Renderer.material);
            Renderer.material = BaseMaterial;
        }
        
        /// <summary>
        /// Сработает по клику на объект, аналогично нажатию ЛКМ верст 1.0
        /// </summary>
        void OnMouseUpAsButton()
        {
            if (_closed)
            {
                return;
            }
            
            // Only checks that the player has the gold for a pack; the purchase itself continues
            // when a pack is chosen.
            if (ResourcesManager.instance.HasGold(CardsManager.instance.GetPackOfCardsCost()) && !CardShopManager.Instance.CardPackBehaviour.Purchasing)
            {
                ScaleDown();
                CardShopManager.Instance.CardPackBehaviour.DisplayPacks();
                UI_CardShop.instance.HideBackToMenuButton();
                
                SoundManager.Instance.RandomSoundEffect(PurchaseSounds);
            }
        }
        
        public void ScaleDown()
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.5f).setEaseInBack();
            // Set right away instead of when the tween ends, so a second click during the shrink
            // animation is already ignored.
            _closed = true;
        }

        public void ScaleUp()
        {
            LeanTween.scale(gameObject,  _scale, 0.5f).setEaseOutBack().setOnComplete(EnableScroll);
        }

        private void EnableScroll()
        {
            _closed = false;
        }

        public void Show(bool _show)
        {
            // ScaleUp runs after the active state changes, whatever _show is.
            gameObject.SetActive(_show);
            ScaleUp();
        }
    }
}
