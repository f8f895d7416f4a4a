/*
 * Serialized sprite and scale-tween settings for a loading-screen character.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class LoadingScreen_AnimatedImage
    {
        public Sprite Sprite;
        public Vector3 Scale;
        public float Time;
    }
}
