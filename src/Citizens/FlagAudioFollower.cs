/*
 * Keeps an audio source on its parent flag's position and plays that flag's combat or movement
 * sounds. It polls the flag ten times a second after a one-second delay and compares the state
 * with the one seen on the previous poll, so sounds start and stop on transitions. It destroys
 * itself when the combat system reports the parent's death.
 */
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class FlagAudioFollower : MonoBehaviour
    {
        public Flag Parent;
        private Transform CachedTransform;
        private AudioSource audioSource;
        private UnitState lastState;
        
        private void Awake()
        {
                CachedTransform = transform;
                audioSource = GetComponent<AudioSource>();
                InvokeRepeating(nameof(UpdateFlagAudio), 1f, 0.1f);
        }

        private void Start()
        {
                ActionsManager.instance.Combat.OnFlagDieCallback += OnFlagDie;
        }

        private void OnFlagDie(Flag dyingflag, Flag killer)
        {
                // The die callback fires for every flag, so only the parent's death removes this
                // follower.
                if (dyingflag == Parent)
                {
                        Destroy(gameObject);
                }
        }
        private void UpdateFlagAudio()
        {
                if (Parent != null)
                {
                        CachedTransform.position = Parent.CachedTransform.position;

                        // Leaving the fighting state cuts a sound that is still playing; leaving
                        // the moving state does not.
                        if (Parent.State != UnitState.Fighting && lastState == UnitState.Fighting && audioSource.isPlaying)
                        {
                                audioSource.Stop();
                        }
                        
                        // A sound starts only when more than two soldiers are alive, and only on
                        // entering the state or once the previous clip has ended, so each clip
                        // plays out before a new random one is picked.
                        if (Parent.State == UnitState.Fighting && Parent.LivingSoldiers > 2)
                        {
                                if (lastState != UnitState.Fighting ||
                                    audioSource.isPlaying == false)
                                {
                                        SoundManager.Instance.RandomSoundEffect(Parent.UnitStats.Original.UnitAttackSounds, audioSource);
                                }
                        }
                        else if (Parent.State == UnitState.Moving && Parent.LivingSoldiers > 2)
                        {
                                if (lastState != UnitState.Moving || audioSource.isPlaying == false)
                                {
                                        SoundManager.Instance.RandomSoundEffect(Parent.UnitStats.Original.UnitMoveSounds, audioSource, 0.8f, 1.25f);
                                }
                        }

                        lastState = Parent.State;
                }
        }
    }

}
