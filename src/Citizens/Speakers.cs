/*
 * Singleton that shows one talking speaker from its list along with a dedicated camera.
 * ActiveSpeaker activates the first speaker with a matching ID, cancels tweens on its speaker
 * object and schedules StopSpeakAnim after speakTime. DeactiveSpeaker deactivates the remembered
 * speaker and hides the camera.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Speakers : MonoBehaviour
    {
        public static Speakers instance;

        [SerializeField]
        private List<Speaker> speakers = new List<Speaker>();

        Speaker activeSpeaker;

        [SerializeField]
        private Camera cam;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        public void ActiveSpeaker(string id, float speakTime)
        {
            // An empty id does nothing; an unknown id only logs.
            if (id == string.Empty)
                return;

           foreach(var s in speakers)
            {
                if(s.ID == id)
                {
                    activeSpeaker = s;
                    s.Active();
                    // Cancelling first drops any earlier stop call, so repeated lines restart the
                    // speakTime countdown.
                    LeanTween.cancel(s.speaker);
                    LeanTween.delayedCall(s.speaker, speakTime, s.StopSpeakAnim);
                    cam.gameObject.SetActive(true);
                    return;
                }
            }

            Debug.Log("Speaker not found. ID: " + id);
        }

        public void DeactiveSpeaker()
        {
            if(activeSpeaker != null)
            {
                activeSpeaker.DeActive();
                activeSpeaker = null;
                cam.gameObject.SetActive(false);
            }
        }
    }
}
