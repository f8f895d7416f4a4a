// Stand-in for FSG Mesh Animator: baked mesh animations played by name, with no meshes (timing only).
using System;
using UnityEngine;

namespace FSG.MeshAnimator
{
    /// <summary>
    /// One baked animation: its name and its length in seconds (0 when unknown).
    /// </summary>
    public class MeshAnimationBase : ScriptableObject
    {
        public string animationName;

        public float length;
    }

    /// <summary>
    /// Plays named animations. An animation with a length loops, raising
    /// <see cref="OnAnimationFinished"/> each time its length passes; one without a length never finishes.
    /// </summary>
    public abstract class MeshAnimatorBase : MonoBehaviour
    {
        /// <summary>The animations this animator has; an unknown name played gets a new entry without a length.</summary>
        public MeshAnimationBase[] animations = new MeshAnimationBase[0];

        /// <summary>Playback rate (1 = normal).</summary>
        public float speed = 1f;

        /// <summary>The animation playing or paused.</summary>
        public MeshAnimationBase currentAnimation;

        /// <summary>Raised with the animation name each time a played animation reaches its end.</summary>
        [field: NonSerialized]
        public event Action<string> OnAnimationFinished;

        [NonSerialized] private bool paused;
        [NonSerialized] private float playTime;

        /// <summary>
        /// Goes on playing after <see cref="Pause"/>.
        /// </summary>
        public void Play()
        {
            paused = false;
        }

        /// <summary>
        /// Stops the clock of the current animation.
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Plays one of the named animations, picked at random, from its start.
        /// </summary>
        public void PlayRandom(string[] animationNames)
        {
            string name = animationNames[UnityEngine.Random.Range(0, animationNames.Length)];
            MeshAnimationBase anim = Array.Find(animations, a => a != null && a.animationName == name);
            if (anim == null)
            {
                anim = ScriptableObject.CreateInstance<MeshAnimationBase>();
                anim.animationName = name;
                anim.name = name;
                Array.Resize(ref animations, animations.Length + 1);
                animations[animations.Length - 1] = anim;
            }
            currentAnimation = anim;
            playTime = 0f;
            paused = false;
        }

        private void Update()
        {
            if (paused || currentAnimation == null || currentAnimation.length <= 0f)
            {
                return;
            }
            playTime += Time.deltaTime * speed;
            if (playTime >= currentAnimation.length)
            {
                playTime %= currentAnimation.length;
                OnAnimationFinished?.Invoke(currentAnimation.animationName);
            }
        }
    }
}

namespace FSG.MeshAnimator.Snapshot
{
    /// <summary>The snapshot (baked vertex) mesh animator.</summary>
    public class SnapshotMeshAnimator : MeshAnimatorBase
    {
    }
}
