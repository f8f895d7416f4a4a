/*
 * Runs a chest animation as a chain of tweens joined by completion callbacks. First the gold bag
 * moves down, then the hinge rotates to -90 on Z. Finally the bag jumps back to BagStartPosition
 * and the hinge rotates to 17.
 */
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens
{
   public class ShopChest : MonoBehaviour
   {
      public GameObject Hinge;
      public GameObject BagStartPosition;
      public GameObject GoldBag;

      public void Activate()
      {
         StartGoldBag();
      }
      
      public void StartGoldBag()
      {
         LeanTween.moveY(GoldBag, -0.156f, 1f).setEaseInBack().setOnComplete(CloseChest);
         
      }
      
      private void CloseChest()
      {
         LeanTween.rotateZ(Hinge, -90, 1f).setEaseInBack().setOnComplete(OpenChest);
         
      }

      private void OpenChest()
      {
         // The bag is moved back to its start at once, so the next Activate begins from the same
         // place.
         GoldBag.transform.position = BagStartPosition.transform.position;
         LeanTween.rotateZ(Hinge, 17, 1f).setEaseInBack();
      }
   } 
}
