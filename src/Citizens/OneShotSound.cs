/*
 * Plays one clip picked at random from PotentialClips as a one-shot on Source, at Start when
 * PlayOnStart is set or on each PlayOneShot call; one-shots layer over sounds already playing on
 * that source.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class OneShotSound : MonoBehaviour
    {
        public bool PlayOnStart;

        public AudioSource Source;

        public System.Collections.Generic.List<AudioClip> PotentialClips = new System.Collections.Generic.List<AudioClip>();

        void Start()
        {
            if (PlayOnStart)
            {
                PlayOneShot();
            }
        }

        public void PlayOneShot()
        {
            var variant = PotentialClips.GetRandomElement();
            Source.PlayOneShot(variant);
        }
    }
}
