/*
 * Animates the shop's three card packs through one purchase. DisplayPacks brings them out.
 * MovePacksBack returns every pack except ChosenPack and lifts the chosen one. The lift's
 * completion runs SpawnParticleEffect, which opens the chest, spawns the explosion and shrinks the
 * pack. DisappearCard then resets the pack, saves the purchase count and clears ChosenPack and
 * Purchasing. Purchasing stays true for the whole chain, and CardPack and PurchaseScroll read it
 * to block clicks meanwhile.
 */
using System;
using SoltaVex.CardSystem;
using UnityEngine;


namespace SoltaVex.Citizens
{
    public class CardPacksVisuals : MonoBehaviour
    {
        public float CardDisappearTime;
        public bool Purchasing;

        public GameObject ExplosionFx;
        
        public GameObject ChosenPack;
        
        // Все упаковки с карточками
        public GameObject PackOne;
        public GameObject PackTwo;
        public GameObject PackThree;
        
        // Стартовые позиции упаковок с карточками
        [Space(5)]public GameObject PackOneOriginalPos;
        public GameObject PackTwoOriginalPos;
        public GameObject PackThreeOriginalPos;
        
        // Целевые позиции упаковок с карточками
        [Space(5)]public GameObject PackOneTargetPos;
        public GameObject PackTwoTargetPos;
        public GameObject PackThreeTargetPos;
        
        // Оригинальный Scale упаковки с карточками
        private Vector3 savedScale;

        
        // двигает упаковки к своей целевой позиции из стартовой
        public void DisplayPacks()
        {
            // Each pack gets its own random duration between 0.7 and 1.5 seconds, so the three
            // packs arrive at different moments.
            LeanTween.move(PackOne, PackOneTargetPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseOutBack();
            LeanTween.move(PackTwo, PackTwoTargetPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseOutBack();
            LeanTween.move(PackThree, PackThreeTargetPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseOutBack();
        }
        
        // двигает все упаковки кроме выбранной obtained для возврата в стартовую позицию из целевой
        public void MovePacksBack()
        {
            // Set before any tween starts so clicks are blocked at once; it is cleared again below
            // only when no pack is chosen.
            Purchasing = true;
            
            if (ChosenPack != PackOne)
            {
                LeanTween.move(PackOne, PackOneOriginalPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseInBack();
            }
            if (ChosenPack != PackTwo)
            {
                LeanTween.move(PackTwo, PackTwoOriginalPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseInBack();
            }
            if (ChosenPack != PackThree)
            {
                LeanTween.move(PackThree, PackThreeOriginalPos.transform.position, UnityEngine.Random.Range(0.7f, 1.5f)).setEaseInBack();
            }

            // With no chosen pack, all three packs were sent back above and nothing follows, so
            // the purchase state ends here.
            if (ChosenPack == null)
            {
                Purchasing = false;
            }
            
            if (ChosenPack != null)
            {
                // Lifts the pack by 0.05 over one second, and the chain of effects only continues
                // when this tween completes.
                LeanTween.moveY(ChosenPack, ChosenPack.transform.position.y + 0.05f, 1f).setEaseInBack().setOnComplete(SpawnParticleEffect);
            }
        }

        private void SpawnParticleEffect()
        {
            CardShopManager.Instance.Chest.Activate();
            
            Instantiate(ExplosionFx, ChosenPack.transform.position, Quaternion.identity);

            // Kept before the pack is scaled to zero so DisappearCard can restore its size for the
            // next purchase.
            savedScale = ChosenPack.transform.localScale;
            
            LeanTween.scale(ChosenPack, new Vector3(0f, 0f, 0f), CardDisappearTime).setEaseInBack().setOnComplete(DisappearCard);
        }
        
        // Полностью убирает выбранную упаковку
        private void DisappearCard()
        {
            // Matched by reference against each pack, and the pack is put back at its own start
            // position; a chosen object that is none of the three keeps its position but still
            // gets its scale back.
            if (ChosenPack == PackOne)
            {
                ChosenPack.transform.position = PackOneOriginalPos.transform.position;
            }

            if (ChosenPack == PackTwo)
            {
                ChosenPack.transform.position = PackTwoOriginalPos.transform.position;
            }
            
            if (ChosenPack == PackThree)
            {
                ChosenPack.transform.position = PackThreeOriginalPos.transform.position;
            }
            
            // Возврат всех параметров в выбранной упаковке в оригинальное состояние
            if (ChosenPack != null)
            {
                ChosenPack.transform.localScale = savedScale;
                
                // Saves the count held by CardsManager at this point, after the pack has fully
                // vanished.
                BaseSaveManager.Instance.SavePurchases(CardsManager.instance.PackOfCardsBuyed);
            }

            // Clearing both fields ends the purchase, and packs can be clicked again after this.
            ChosenPack = null;
            Purchasing = false;
        }
    }
}
