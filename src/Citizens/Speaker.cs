using System;
using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// A character that talks in dialogues: shown while active, its Animator runs the talk
    /// animation until StopSpeakAnim.
    /// </summary>
    [Serializable]
    public class Speaker
    {
        public string ID;
        public GameObject speaker;

        public void Active()
        {
            speaker.SetActive(true);
            Animator animator = speaker.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.enabled = true;
            }
        }

        public void DeActive()
        {
            StopSpeakAnim();
            speaker.SetActive(false);
        }

        public void StopSpeakAnim()
        {
            Animator animator = speaker.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.enabled = false;
            }
        }
    }
}
