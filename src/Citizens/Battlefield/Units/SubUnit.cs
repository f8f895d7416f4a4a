/*
 * Controls one soldier inside a flag, which is the formation that owns it. Each frame it either
 * turns toward the enemy while garrisoned or moves toward its slot, which is the flag position
 * plus formationOffset, rotating that offset whenever the flag turns. Animation state changes for
 * walking, idling, cheering, attacking and dying go through SoldierAnimation and are mirrored on
 * any mounts. The Dead and Charged flags stop this frame-by-frame following, so that tweens for
 * charges and deaths can run without interference. Clicks on the player's own soldiers select the
 * flag, or all units of that type on a quick second click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using Unity.Mathematics;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units
{
    public class SubUnit : MonoBehaviour, CachedComponents, Clickable
    {
        public List<string> ExternalProps = new List<string>();
        public List<GameObject> Props = new List<GameObject>();
        public List<Mount> Mounts = new List<Mount>();
        public float DeathOffset = 0;

        /// <summary>
        /// The flag rotation that formationOffset was last aligned to; Update compares against it
        /// to find how far the flag has turned since.
        /// </summary>
        public Quaternion previousFlagRotation;
        /// <summary>
        /// World-space offset from the flag's position to this soldier's slot. It is rotated along
        /// with the flag, so with a 90° turn about Y an offset of (1,0,0) becomes (0,0,-1).
        /// </summary>
        public Vector3 formationOffset;

        public List<GameObject> MissileStickPos = new List<GameObject>();
        private Flag _parentFlag;

        public Transform CachedTransform { get; set; }
        public GameObject CachedGameObject { get; set; }

        public SoldierAnimation SoldierAnimation;
        public Transform MissileTarget;
        public GameObject Anchor;
        public Transform AnchorTransform;
        public Outline Outline;

        public bool Dead = false;
        public bool Charged = false;
        public bool CanGivePoints = true;
        public List<BuildingWeapon> BuildingWeapons = new List<BuildingWeapon>();
        public bool BannerCarrier;
        public GameObject BannerMaterialObject;
        public List<GameObject> DestroyObjectsOnDeath = new List<GameObject>();
        public GameObject DeathParticle;
        public AudioSource AudioSource;
        public List<GameObject> VisualEffects;

        public Vector3 PositionOffset;

        public bool _isMoving;
        public bool IsAttacking;

        private Vector3 velocity = Vector3.zero;

        /// <summary>
        /// Setting the flag also passes it to each building weapon, so BuildingWeapons must be
        /// filled before the flag is assigned for them to get an owner.
        /// </summary>
        public Flag ParentFlag
        {
            get => _parentFlag;
            set
            {
                _parentFlag = value;
                foreach (var buildingWeapon in BuildingWeapons)
                {
                    buildingWeapon.OwnerFlag = _parentFlag;
                }
            }
        }

        private void Awake()
        {
            CachedTransform = GetComponent<Transform>();
            CachedGameObject = gameObject;
            if (SoldierAnimation == null)
            {
                SoldierAnimation = GetComponent<SoldierAnimation>();
            }
        }

        public void EnableCastProp(AbilityBase ability) => SetAbilityProp(ability.CastEnabledProp, true);
        public void DisableCastProp(AbilityBase ability) => SetAbilityProp(ability.CastEnabledProp, false);

        public void EnableAbilityProp(AbilityBase ability) => SetAbilityProp(ability.EnabledProp, true);

        public void DisableAbilityProp(AbilityBase ability) => SetAbilityProp(ability.EnabledProp, false);
        public void EnableActivateProp(AbilityBase ability) => SetAbilityProp(ability.ActivateProp, true);


        public void DisableActivateProp(AbilityBase ability) => SetAbilityProp(ability.ActivateProp, false);

        void SetAbilityProp(string enabledProp, bool activation)
        {
            // An empty prop name does nothing; otherwise every prop with that name is switched,
            // including duplicates.
            if (enabledProp != string.Empty)
            {
                foreach (var prop in Props)
                {

                    if (prop.name == enabledProp)
                    {
                        prop.SetActive(activation);
                    }
                }
            }
        }
        /// <summary>
        /// For time 2, the soldier tweens back toward its anchor at 1s and Charged clears at 2.5s;
        /// until then Update skips formation following so it does not fight the charge.
        /// </summary>
        public void ResetCharge(float time)
        {
            Invoke("ResetChargeActual", time + 0.5f);
            Invoke("ResetLocation", time / 2);
        }

        private void ResetChargeActual()
        {
            Charged = false;
        }

        void ResetLocation()
        {
                if (!Dead)
                {
                    // Only the z coordinate returns to the anchor, over one second.
                    LeanTween.moveZ(gameObject, AnchorTransform.position.z, 1f)
                        .setEase(LeanTweenType.easeInQuad);

                }
            }
        
        // Update is called once per frame
        void Update()
        {
            // Returns early while paused, dead, charging or not yet in a flag, so tweens and other
            // movement are left untouched.
            if (GameStateManager.Instance.Paused || Dead || Charged || ParentFlag == null)
            {
                return;
            }

            // Units stationed in garrisons turn towards the enemy, or else the last attacked flag.
            
                if (ParentFlag.Garrison != null)
                {
                    Flag target = ParentFlag.Enemy;
                    if (target == null)
                    {
                        target = ParentFlag.LastAttacked;
                    }

                    if (target != null)
                    {
                        Vector3 targetDirection = target.CachedTransform.position - CachedTransform.position;
                        // Flattening the direction keeps the soldier upright; a zero vector is
                        // skipped because LookRotation cannot use it.
                        targetDirection.y = 0;

                        if (targetDirection != Vector3.zero)
                        {
                            Quaternion targetRotation = Quaternion.LookRotation(targetDirection);
                            float rotationSpeed = 5f;

                            CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, targetRotation,
                                Time.deltaTime * rotationSpeed);
                        }
                    }
                }

// Default formation following logic
                else
                {
                    if (ParentFlag.CachedTransform.rotation != previousFlagRotation)
                    {
                        Quaternion rotationDifference =
                            ParentFlag.CachedTransform.rotation * Quaternion.Inverse(previousFlagRotation);

                        // Rotating the offset by the flag's turn since the last frame keeps the
                        // formation's shape as the flag turns.
                        formationOffset = rotationDifference * formationOffset;

                        previousFlagRotation = ParentFlag.CachedTransform.rotation;
                    }

                    var targetPosition = ParentFlag.CachedTransform.position + formationOffset;
                    float speedMultiplier = 1.2f;

                    // Runs 20% faster than the flag, but never below 5: a flag speed of 3 gives 5,
                    // and a speed of 10 gives 12.
                    float speed = Mathf.Max(ParentFlag.CurrentSpeed * speedMultiplier, 5f);
                    CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, targetPosition, speed * Time.deltaTime);
                    CachedTransform.rotation = ParentFlag.CachedTransform.rotation;


                }

            
        }

        public void StickMissile(GameObject missileProp)
        {
            // Drops entries that were destroyed, then parents a copy of the prop at a random stick
            // point; the integer Random.Range excludes Count.
            MissileStickPos.RemoveAll(n => n == null);
            if (MissileStickPos.Count > 0)
            {
                var missileProbInstance = Instantiate(missileProp,
                    MissileStickPos[UnityEngine.Random.Range(0, MissileStickPos.Count)].gameObject.transform);
                missileProbInstance.transform.localPosition = new Vector3(0, 0, 0);
                missileProbInstance.transform.localRotation = Quaternion.identity;
            }
        }


        public void Move()
        {
            // Attack state takes priority; movement animation starts only after AnimEventEndAttack
            // clears IsAttacking.
            if (IsAttacking)
            {
                return;
            }

            // The _isMoving flag makes repeated calls cheap: animations are set only on the change
            // from standing to moving.
            if (!_isMoving)
            {

                SoldierAnimation.SetAnimInteger("Idle", 0);
                SoldierAnimation.SetAnimBool("Walking", true,
                    ParentFlag.UnitStats.AnimMovementSpeed);

                if (Mounts.Count > 0)
                {
                    foreach (var mount in Mounts)
                    {

                        SoldierAnimation.SetAnimInteger("Idle", 0);
                        mount.Animator.SetBool("Walking", true);

                        // Each mount walks at a random 80–100% speed so mounts do not move in
                        // step.
                        mount.Animator.speed = UnityEngine.Random.Range(.8f, 1f);
                    }
                }

                _isMoving = true;
            }
        }

        public void EndAttackEvent()
        {
            SoldierAnimation.AnimEventAttackEndAnim();
        }

        public void FallOnGroundEvent()
        {
            if (DeathParticle)
            {
                Instantiate(DeathParticle, CachedTransform.position, CachedTransform.rotation);
                LeanTween.scale(gameObject, new Vector3(0, 0, 0), 1);
                return;
            }

            // The raycast hits only layer 8; the body then sinks 3 units below the hit point over
            // 2 seconds.
            const int layerMask = 1 << 8;
            if (Physics.Raycast(CachedTransform.position, CachedTransform.TransformDirection(Vector3.down), out var hit,
                    Mathf.Infinity, layerMask))
            {
                LeanTween.move(gameObject, hit.point + new Vector3(0, -3, 0), 2f).setEaseOutBack();
            }
        }

        public void SetCheering()
        {
            SoldierAnimation.SetAnimInteger("Idle", 0);
            SoldierAnimation.SetAnimBool("Walking", false);
            SoldierAnimation.SetAnimBool("Cheer", true);

            if (Mounts.Count > 0)
            {
                foreach (var mount in Mounts)
                {
                    mount.Animator.SetBool("Walking", false);
                }
            }
        }

        public void WalkToIdle()
        {
            if (IsAttacking)
            {
                return;
            }

            if (_isMoving)
            {
                SoldierAnimation.SetAnimInteger("Idle", 1);
                SoldierAnimation.SetAnimBool("Walking", false);

                if (Mounts.Count > 0)
                {
                    foreach (var mount in Mounts)
                    {
                        SoldierAnimation.SetAnimInteger("Idle", 1);
                        mount.Animator.SetBool("Walking", false);
                    }
                }

                _isMoving = false;
            }
        }

        public void DieAnim()
        {
            // Cancels pending ResetChargeActual, ResetLocation and ResetClickAmount calls so they
            // cannot run on a dead soldier.
            CancelInvoke();

            if (ParentFlag.OwnerPlayer.OwnerCivilisation.Angel != null)
            {
                Instantiate(ParentFlag.OwnerPlayer.OwnerCivilisation.Angel, CachedTransform.position, Quaternion.identity);
            }


            LeanTween.move(gameObject,
                new Vector3(CachedTransform.position.x, CachedTransform.position.y + DeathOffset,
                    CachedTransform.position.z), .5f);
            // Setting Dead stops Update's formation following, which would otherwise override the
            // death tweens.
            Dead = true;

            _isMoving = false;
            SoldierAnimation.SetAnimBool("Attacking", false);
            SoldierAnimation.SetAnimBool("Walking", false);
            SoldierAnimation.SetAnimInteger("Idle", 0);
            SoldierAnimation.SetAnimBool("Die", true);
            if (Mounts.Count > 0)
            {
                foreach (var mount in Mounts)
                {
                    mount.Animator.SetInteger("Idle", 0);
                    mount.Animator.SetBool("Die", true);
                }
            }

            // Garrisoned soldiers are removed at once; others go through StartDeath, which needs
            // an active object because it is a coroutine.
            if (ParentFlag.Garrison != null)
            {
                DestroyOnDeath();
            }
            else if (isActiveAndEnabled)
            {
                if (ParentFlag.UnitStats.IsCaravan)
                {
                    StartCoroutine(StartDeath(0.1f));
                }
                else
                {
                    StartCoroutine(StartDeath(SettingsManager.Instance.CorpsePersistence));
                }
            }

            foreach (var destroyObject in DestroyObjectsOnDeath)
            {
                Destroy(destroyObject);
            }
        }

        /// <summary>
        /// After the wait, caravans shrink to nothing over 1s and other bodies sink 5 units over
        /// 15s; DestroyOnDeath runs when the tween completes.
        /// </summary>
        public IEnumerator StartDeath(float time)
        {
            yield return new WaitForSeconds(time);
            if (ParentFlag.UnitStats.IsCaravan)
            {
                LeanTween.scale(this.gameObject, new Vector3(0, 0, 0), 1).setOnComplete(DestroyOnDeath);
            }
            else
            {
                LeanTween.moveY(this.gameObject,this.CachedTransform.position.y - 5f, 15).setOnComplete(DestroyOnDeath);
            }
        }

        void DestroyOnDeath()
        {
            // Effects are detached first so they survive when this object is destroyed.
            foreach (var effect in VisualEffects)
            {
                if (effect != null)
                {
                    effect.transform.parent = null;
                }
            }
            Destroy(this.gameObject);
        }

        public void AttackAnim(Flag enemy = null)
        {
            SoldierAnimation.AttackAnimation();
        }

        /// <summary>
        /// Counts clicks inside the current double-click window; ResetClickAmount sets it back to
        /// zero.
        /// </summary>
        private int clickAmount = 0;

        public void Click(Vector3 point, int mouseButton)
        {
            if (mouseButton != 0)
            {
                return;
            }
            // Check if the clicked GameObject is a unit belonging to the player
            if (!_parentFlag.OwnerPlayer.OwnerCivilisation.IsPlayer )
                return;

            // Each click restarts the window, which is 0.2 times the game speed: at speed 1 a
            // second click within 0.2s selects all units of the type, and a third click does
            // nothing.
            CancelInvoke("ResetClickAmount");
            Invoke("ResetClickAmount", 0.2f * Clock.Instance.GetGameSpeed);
            clickAmount++;
            if (clickAmount == 1)
            {
                Select();
            }
            else if (clickAmount == 2)
            {
                SelectAllUnitsOfType();
            }
        }

        /// <summary>
        /// Select Clicked Flag
        /// </summary>
        private void Select()
        {
            _parentFlag.OwnerPlayer.SelectFlag(_parentFlag);
        }

        /// <summary>
        /// Select all units of the clicked unit's type
        /// </summary>
        private void SelectAllUnitsOfType()
        {
            ActionsManager.instance.Units.CallOnSelectUnitsOfType(_parentFlag.UnitStats.Original);
        }

        private void ResetClickAmount()
        {
            clickAmount = 0;
        }
    }
}
