/*
 * Handles clicks and mouse hover on one card pack in the card shop. A click does nothing while a
 * pack is already chosen or a purchase is in progress. Otherwise it marks this pack as chosen and
 * asks the shared pack visuals to move the other packs away. It then refreshes the progression
 * visuals and starts the buy action on the shop UI.
 */
using UnityEngine;
using SoltaVex.UI;

namespace SoltaVex.Citizens
{
    public class CardPack : MonoBehaviour
    {
        public Material BaseMaterial;
        public Material HighlightMaterial;

        public Renderer Renderer;
        // Start is called before the first frame update
        void Start()
        {
            // Fetched at start, so whatever Renderer was set in the inspector is replaced by this
            // object's own renderer.
            Renderer = GetComponent<Renderer>();
        }
        
        /// <summary>
        /// Сработает по клику на объект, аналогично нажатию ЛКМ верст 1.0
        /// </summary>
        
        void OnMouseUpAsButton()
        {
            if (CardShopManager.Instance.CardPackBehaviour.ChosenPack != null)
            {
                return;
            }

            if (!CardShopManager.Instance.CardPackBehaviour.Purchasing)
            {
                // Must be set before MovePacksBack, which leaves the chosen pack in place and
                // lifts it; with no choice set, all three packs return and Purchasing resets.
                CardShopManager.Instance.CardPackBehaviour.ChosenPack = this.gameObject;
                CardShopManager.Instance.CardPackBehaviour.MovePacksBack();
                CardShopManager.Instance.RefreshProgression();
                UI_CardShop.instance.Button_BuyCards();
            }
        }

        void OnMouseEnter()
        {
            // Reading Renderer.material gives a per-renderer material instance, so that instance
            // is destroyed before the other material takes its place.
            Destroy(Renderer.material);
            Renderer.material = HighlightMaterial;
        }

        void OnMouseExit()
        {
            Destroy(Renderer.material);
            Renderer.material = BaseMaterial;
        }
    }
}
