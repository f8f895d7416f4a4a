/*
 * Makes an object bob when clicked. It rises a random MinY to MaxY above the position it had at
 * Start, then returns, with each leg taking 0.5 to 1 second. A bubble sound plays on the click.
 * IsMoving blocks further clicks until the return tween completes.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
    public class Probe : MonoBehaviour
    {
        private Vector3 StartPos;
        public float MinY;
        public float MaxY;
        
        public bool IsMoving;
        // Start is called before the first frame update
        void Start()
        {
            // Heights are measured from this captured start point, not from wherever the object
            // currently is, so repeated bobs don't drift.
            StartPos = transform.position;
        }

        /// <summary>
        /// Сработает по клику на объект, аналогично нажатию ЛКМ верст 1.0
        /// </summary>
        void OnMouseUpAsButton()
        {
            if (!IsMoving)
            {
                IsMoving = true;
                // IsMoving is set before the tween, and only StopMoving clears it, at the end of
                // MoveBack's tween.
                LeanTween.moveY(gameObject, StartPos.y + Random.Range(MinY, MaxY), Random.Range(0.5f, 1f)).setOnComplete(MoveBack);
                SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.Alchemy.Bubbles);
            }
        }

        private void MoveBack()
        {
            LeanTween.moveY(gameObject, StartPos.y, Random.Range(0.5f, 1f)).setOnComplete(StopMoving);
        }

        private void StopMoving()
        {
            IsMoving = false;
        }
    }
}
