using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.Battlefield.Ui
{
    public class HealthBar : MonoBehaviour
    {
        public GameObject HealthPointPrefab;
        public GameObject LayoutGroup;
        public float ShowDelayAfterDamage;
        public int MaxHealth = 0;
        public int CurrentHealth = 0;
    
        [Header("New HP Bar")]
        [SerializeField] private TMP_Text hpText;

        private static readonly int AnimHide = Animator.StringToHash("Hide");
        private static readonly int AnimLostHealth = Animator.StringToHash("LostHealth");
        private Animator[] _animators;

        private float _hideDelayAfterDamage;

        /// <summary>
        /// Used to handle healthBar behaviour
        /// </summary>
        private void Update()
        {
            if (this.gameObject.activeSelf)
            {
                // Hides as soon as the show time passes. Show reactivates the object.
                if (_hideDelayAfterDamage < Time.time)
                {
                    this.gameObject.SetActive(false);
                    return;
                }

                //Fixes healthbar rotation with camera
                if (_hideDelayAfterDamage > Time.time)
                {
                    // Faces the bar the same way as the camera, so the text reads flat on screen.
                    transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
                }
            }
        }

        /// <summary>
        /// Used to initialise health bar to its maximum health
        /// </summary>
        /// <param name="maxHealth"></param>
        public void Initialize(int maxHealth)
        {
            this.MaxHealth = maxHealth;
            CurrentHealth = maxHealth;
            hpText.text = CurrentHealth.ToString();
        }

        /// <summary>
        /// Used to adjust healthbar and visuals when taking damage
        /// </summary>
        /// <param name="amount"></param>
        public void TakeDamage(int amount)
        {
                CurrentHealth -= amount;
            hpText.text = CurrentHealth.ToString();
        }

        /// <summary>
        /// Used to show the healthbar on the relevant unit
        /// </summary>
        /// <param name="time"></param>
        public void Show(float time)
        {
            // Activates only when the bar has expired. The time below only ever extends, so a
            // short Show never cuts off a longer one.
            if (_hideDelayAfterDamage < Time.time)
            {
                this.gameObject.SetActive(true);
            }

            _hideDelayAfterDamage = Mathf.Max(_hideDelayAfterDamage, Time.time + time);
        }
    }
}
