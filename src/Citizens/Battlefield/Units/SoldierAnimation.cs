/*
 * Drives a soldier's visuals through either a Unity Animator or a snapshot mesh animator, and
 * turns animation events into gameplay: footstep and hit sounds, melee damage and missile
 * launches. Callers set animation state by trigger name with SetAnimBool and SetAnimInteger. With
 * a mesh animator, the trigger is looked up in _animationNames and its mapped clips are passed to
 * PlayRandom, and each state change re-randomises playback speed. Start subscribes PauseLogic to
 * the game's pause event and connects the mesh animator's finish event to AnimEventEndAttack. The
 * gameplay effects read their state from the owning SubUnit's ParentFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSG.MeshAnimator;
using SoltaVex.Citizens.Managers.SoundManager;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens.Battlefield.Units
{
    public class SoldierAnimation : MonoBehaviour
    {
        public bool DebugAnim;
        public Weapon Weapon;
        /// <summary>
        /// Updated after every mesh animator play request so it holds the clip that was actually
        /// chosen.
        /// </summary>
        public MeshAnimationBase LastPlayedAnim;
        private Animator _animator;
        public string FootstepSoundType;
        public Transform MissileReleasePosition;
        public GameObject MissileReleaseEffect;
        public List<AudioClip> MissileReleaseSounds = new List<AudioClip>();
        public List<AudioClip> WeaponHitSounds = new List<AudioClip>();
        public List<AudioClip> FootstepSounds = new List<AudioClip>();
        public List<AudioClip> BurrowSounds = new List<AudioClip>();
        /// <summary>
        /// Holds the Animator speed from the moment of pausing, so unpausing can restore it.
        /// </summary>
        private float _prePauseAnimSpeed;

        public bool DebugAnimations;

        public bool UsesMeshAnim;

        [SerializeField] private MeshAnimatorBase _meshAnimator;

        /// <summary>
        /// Maps a trigger name such as "Attacking" or "Idle" to the mesh animator clip names that
        /// may play for it.
        /// </summary>
        [SerializeField] private List<SnapshotAnimationNames> _animationNames = new List<SnapshotAnimationNames>();

        /// <summary>
        /// One trigger-to-clips entry; when the trigger fires, the listed names are offered to
        /// PlayRandom.
        /// </summary>
        [System.Serializable]
        public class SnapshotAnimationNames
        {
            public string Trigger;
            public List<string> AnimationNames = new();
        }

        [SerializeField] private SubUnit _subUnit;
        private FactoryType _missileFactory;

        private void OnDestroy()
        {
            if (ActionsManager.instance != null)
            {
                // Unsubscribes the handler that Start added, so the time system does not keep
                // calling a destroyed component.
                ActionsManager.instance.Time.OnGamePausedCallback -= PauseLogic;
            }
        }

        private void Start()
        {
            if (ActionsManager.instance != null)
            {
                ActionsManager.instance.Time.OnGamePausedCallback += PauseLogic;
            }

            _animator = GetComponent<Animator>();

            if (_meshAnimator == null)
            {
                // Falls back to a snapshot mesh animator on the same object when none was
                // assigned.
                _meshAnimator = GetComponent<FSG.MeshAnimator.Snapshot.SnapshotMeshAnimator>();
            }

            if (_subUnit == null)
            {
                _subUnit = GetComponent<SubUnit>();
            }

            if (_subUnit == null)
            {
                // Looks on this object first and then up the hierarchy, because the animation
                // component may sit on a child of the soldier.
                _subUnit = GetComponentInParent<SubUnit>();
            }

            
            {
                // A ranged unit without a configured release point launches missiles from its own
                // transform.
                if (MissileReleasePosition == null && _subUnit != null && _subUnit.ParentFlag.UnitStats.Missile != null)
                {
                    MissileReleasePosition = transform;
                }
            }

            if (_meshAnimator)
            {
                UsesMeshAnim = true;
                // The names are collected once here, and the closure below keeps this list.
                var attackingAnims = _animationNames.Where(n => n.Trigger == "Attacking").SelectMany(n => n.AnimationNames).ToList();


                _meshAnimator.OnAnimationFinished += (string anim) =>
                {
                    // Only the end of an attack clip ends the attack state; any other finished
                    // clip is ignored.
                    if (attackingAnims.Contains(anim))
                    {
                        AnimEventEndAttack();
                    }
                };
            }
        }

        public void PauseLogic(bool paused)
        {
            // A mesh animator is paused and resumed directly, while an Animator is frozen by
            // setting its speed to 0 and then restoring the saved speed.
            if (_meshAnimator)
            {
                if (paused)
                {
                    _meshAnimator.Pause();
                }
                else
                {
                    _meshAnimator.Play();
                }
            }
            else if (_animator != null)
            {
                if (paused)
                {
                    _prePauseAnimSpeed = _animator.speed;
                    _animator.speed = 0;
                }
                else
                {
                    _animator.speed = _prePauseAnimSpeed;
                }
            }
        }

        public void PlayFootstep()
        {
            // A new footstep starts only when the flag's shared audio source is idle, so steps
            // from many soldiers do not pile up.
            if (!_subUnit.ParentFlag.AudioSource.isPlaying)
            {
                if (_subUnit.ParentFlag.BurrowComponent != null && _subUnit.ParentFlag.BurrowComponent.UnderGround)
                {
                    SoundManager.Instance.RandomSoundEffect(BurrowSounds, _subUnit.ParentFlag.AudioSource);
                }
                else
                {
                    SoundManager.Instance.RandomSoundEffect(FootstepSounds, _subUnit.ParentFlag.AudioSource);
                }
            }
        }

        public void AttackAnimation()
        {

            // With no animator of either kind, the attack resolves at once: a ranged unit releases
            // its missile and any other unit calls the end-of-attack hook.
            if (_animator == null && _meshAnimator == null)
            {
                if (MissileReleasePosition != null)
                {
                    AnimEventMissileRelease();
                    return;
                }
                AnimEventAttackEndAnim();
                return;
            }

            if(_subUnit == null) {
                Debug.Log("This subunit is apparently null, but I bet you it fucking isn't "+gameObject.name);
                return;
            }

            
            {
                // Leaves idle, starts the attack at the flag's attack animation speed, and marks
                // the soldier as attacking and not moving, which makes SubUnit.Move and WalkToIdle
                // ignore calls until the attack ends.
                SetAnimInteger("Idle", 0);
                SetAnimBool("Attacking", true, _subUnit.ParentFlag.BaseStats.AnimAttackSpeed);
                _subUnit.IsAttacking = true;
                _subUnit._isMoving = false;
            }
        }

        SnapshotAnimationNames GetMeshAnimatorAnimation(string trigger)
        {
            // Takes the first entry whose trigger matches; when none matches, it logs an error and
            // returns null.
            var animation = _animationNames.FirstOrDefault(n => n.Trigger == trigger);
            if (animation == null)
            {
                Debug.LogError($"Requested MeshAnimator Animation '{trigger}' in {_subUnit.name} is missing!");
                return null;
            }
            else
            {
                return animation;
            }
        }

        public void SetAnimSpeed(float speed = -999)
        {
            if (_animator == null && _meshAnimator == null)
            {
                return;
            }


            // -999 stands for no speed given and is treated as normal speed 1.
            if (speed == -999)
            {
                speed = 1f;
            }

            // The speed is multiplied by a random value between 80% and 100% of itself: for 1 the
            // result is between 0.8 and 1; for 2 the margin is 1.6 and the result is between 3.2
            // and 4.
            var margin = speed * .8f;
            speed *= UnityEngine.Random.Range(margin, speed);
            if (_animator)
            {
                _animator.speed = speed;
            }
            if (_meshAnimator)
            {
                _meshAnimator.speed = speed;
            }
        }

        public void SetAnimBool(string animation, bool value, float speed = -999)
        {
            if (_animator == null && _meshAnimator == null)
            {
                return;
            }

            if (_animator)
            {
                _animator.SetBool(animation, value);
            }
            // The mesh animator has no bool parameters, so only setting a trigger to true starts a
            // clip; false only reaches the Animator.
            if (_meshAnimator && value)
            {
                _meshAnimator.PlayRandom(GetMeshAnimatorAnimation(animation).AnimationNames.ToArray());

                LastPlayedAnim = _meshAnimator.currentAnimation;
            }

            SetAnimSpeed(speed);
        }

        public void SetLayerWeight(int layer, float value)
        {
            if (_animator == null && _meshAnimator == null)
            {
                return;
            }

            if (_animator)
            {
                _animator.SetLayerWeight(layer, value);
            }
        }

        public void SetAnimInteger(string animation, int value, float speed = -999)
        {
            if (_animator == null && _meshAnimator == null)
            {
                return;
            }

            if (_animator)
            {
                _animator.SetInteger(animation, value);
            }
            // Unlike SetAnimBool, any integer value plays the trigger's clips on the mesh
            // animator; the value itself is used only by the Animator.
            if (_meshAnimator)
            {
                _meshAnimator.PlayRandom(GetMeshAnimatorAnimation(animation).AnimationNames.ToArray());

                LastPlayedAnim = _meshAnimator.currentAnimation;
            }

            SetAnimSpeed(speed);
        }

        public bool MeshanimPlayingAnim(string animationName)
        {
            // True when the clip currently playing is any of the names mapped to the given
            // trigger.
            foreach (var element in GetMeshAnimatorAnimation(animationName).AnimationNames.ToList())
            {
                if (_meshAnimator.currentAnimation.animationName == element)
                {
                    return true;
                }
            }
            return false;
        }

        public void PlayAttackSoundEvent()
        {
            if (_subUnit != null)
            {
                SoundManager.Instance.RandomSoundEffect(WeaponHitSounds, _subUnit.ParentFlag.AudioSource);
            }
        }

        public void AnimEventWeaponHit()
        {
            if (_subUnit != null && _subUnit.ParentFlag != null && _subUnit.ParentFlag.AudioSource && !_subUnit.ParentFlag.AudioSource.isPlaying)
            {
                SoundManager.Instance.RandomSoundEffect(WeaponHitSounds, _subUnit.ParentFlag.AudioSource);
            }

            // For animation-driven attacks, damage lands on this event rather than when the attack
            // is ordered; the damage type depends on whether the owner is AI.
            if (_subUnit.ParentFlag.UnitStats.AnimationDrivenAttack && _subUnit.ParentFlag.EnemyToHit)
            {
                var damageType = DataManager.Instance.GetDamageType("StandardPlayer");

                if (_subUnit.ParentFlag.OwnerPlayer.OwnerCivilisation.IsAi == true)
                {
                    damageType = DataManager.Instance.GetDamageType("StandardEnemy");
                }

                _subUnit.ParentFlag.EnemyToHit.TakeDamage(_subUnit.ParentFlag.TotalUnitDamage, _subUnit.ParentFlag, damageType);
                // Clearing the target makes each assignment of EnemyToHit deal damage only once,
                // even if several soldiers fire this event.
                _subUnit.ParentFlag.EnemyToHit = null;
            }

            if (Weapon != null)
            {
                Weapon.Spawn();
            }
        }

        public void AnimEventGetProjectile()
        {

        }


        public void AnimEventMissileRelease()
        {
            if (_missileFactory == null)
            {
                // The factory is found by the missile prefab's name and cached for later releases.
                _missileFactory = ObjectFactory.Instance.GetFactory(_subUnit.ParentFlag.UnitStats.Missile.name);
            }

            var missile =
                _missileFactory.GetFreeObject(false)
                    .GetComponent<Missile>();

            missile.CachedTransform.position = MissileReleasePosition.position;
            missile.CachedTransform.rotation = quaternion.identity;


            missile.Owner = _subUnit;
            missile.OwnerFlag = _subUnit.ParentFlag;
            missile.TargetFlag = _subUnit.ParentFlag.LastAttacked;
            missile.ReachTargetPositionOnTargetDeath =
                _subUnit.ParentFlag.UnitStats.ReachTargetPositionOnTargetDeath;

            // Aims at a random soldier of the last attacked flag, and uses the flag's own object
            // when no soldier is returned.
            if (_subUnit != null && _subUnit.ParentFlag != null && _subUnit.ParentFlag.LastAttacked != null)
            {
                var target = _subUnit.ParentFlag.LastAttacked.GetRandomSubUnit(true);
                if (target)
                {
                    missile.Target = target.gameObject;
                }
            }

            if (missile.Target == null && _subUnit != null && _subUnit.ParentFlag != null &&
                _subUnit.ParentFlag.LastAttacked != null)
            {

                missile.Target = _subUnit.ParentFlag.LastAttacked.gameObject;
            }

            missile.Setup(_missileFactory);

            // The first missile released during an open volley is recorded on the volley.
            if (!_subUnit.ParentFlag.CurrentVolley.Ended && _subUnit.ParentFlag.CurrentVolley.Missile == null && missile != null)
            {
                _subUnit.ParentFlag.CurrentVolley.Missile = missile;
            }

            if (_subUnit.ParentFlag.AudioSource != null && MissileReleaseSounds.Count > 0)
            {
                SoundManager.Instance.RandomSoundEffect(MissileReleaseSounds, _subUnit.ParentFlag.AudioSource);
            }

            if (MissileReleaseEffect != null)
            {
                Instantiate(MissileReleaseEffect, MissileReleasePosition.transform.position, quaternion.identity);
            }
        }

        public void AnimEventAttackEndAnim()
        {
        }

        /// <summary>
        /// Called by attack animation events or by the mesh animator's finish hook; clears the
        /// attack state so movement and idle transitions work again.
        /// </summary>
        public void AnimEventEndAttack()
        {
            SetAnimBool("Attacking", false);
            _subUnit.IsAttacking = false;
            SetAnimInteger("Idle", 1);
        }
    }
}
