// Stand-in for Damage Numbers Pro: a prefab that spawns floating numbers or texts which live for a while.
using System;
using TMPro;
using UnityEngine;

namespace DamageNumbersPro
{
    /// <summary>
    /// A floating number or text. Spawn clones this prefab; the clone shows its text in the TMP_Text
    /// of its children, keeps its offset to <see cref="followedTarget"/> when following, and destroys
    /// itself after <see cref="lifetime"/> seconds.
    /// </summary>
    public class DamageNumber : MonoBehaviour
    {
        /// <summary>Seconds a spawned number lives.</summary>
        public float lifetime = 2f;

        /// <summary>The number shown (with no decimals) when the number has no text.</summary>
        public float number = 1f;

        /// <summary>When set, the number moves along with <see cref="followedTarget"/>.</summary>
        public bool enableFollowing;

        public Transform followedTarget;

        [NonSerialized] private string text;
        [NonSerialized] private bool spawned;
        [NonSerialized] private float age;
        [NonSerialized] private Transform followed;
        [NonSerialized] private Vector3 offset;

        /// <summary>
        /// Makes a clone at <paramref name="position"/> showing <see cref="number"/>.
        /// </summary>
        public DamageNumber Spawn(Vector3 position)
        {
            return Spawn(position, number, text);
        }

        /// <summary>
        /// Makes a clone at <paramref name="position"/> showing <paramref name="newNumber"/>.
        /// </summary>
        public DamageNumber Spawn(Vector3 position, float newNumber)
        {
            return Spawn(position, newNumber, text);
        }

        /// <summary>
        /// Makes a clone at <paramref name="position"/> showing <paramref name="newText"/>.
        /// </summary>
        public DamageNumber Spawn(Vector3 position, string newText)
        {
            return Spawn(position, number, newText);
        }

        private DamageNumber Spawn(Vector3 position, float newNumber, string newText)
        {
            DamageNumber clone = Instantiate(this, position, Quaternion.identity);
            clone.spawned = true;
            clone.number = newNumber;
            clone.text = newText;
            clone.UpdateText();
            return clone;
        }

        /// <summary>
        /// Writes the text, or else the number, into the TMP_Text components of the number.
        /// </summary>
        public void UpdateText()
        {
            string shown = text ?? number.ToString("0", System.Globalization.CultureInfo.InvariantCulture);
            foreach (TMP_Text label in GetComponentsInChildren<TMP_Text>(true))
            {
                label.text = shown;
            }
        }

        private void Update()
        {
            if (!spawned)
            {
                return;
            }
            if (enableFollowing && followedTarget != null)
            {
                if (followed != followedTarget)
                {
                    followed = followedTarget;
                    offset = transform.position - followed.position;
                }
                transform.position = followed.position + offset;
            }
            age += Time.deltaTime;
            if (age >= lifetime)
            {
                Destroy(gameObject);
            }
        }
    }
}
