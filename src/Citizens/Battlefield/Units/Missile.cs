/*
 * Drives a pooled projectile from its shooter to a target flag and then resolves the hit. Setup,
 * given the factory that owns the object, sizes the step and the arc from the distance to the
 * target. Progress and position then arrive as MissileData through UpdateFromJob, while Update
 * watches for progress reaching 1. On arrival the missile closes its matching volley, plays a hit
 * sound and effect, deals splash and then direct damage, sticks its prop into the target unit and
 * marks itself to die. Reset clears per-shot overrides and returns the object to its factory.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units {
    public class Missile : MonoBehaviour, CachedComponents {

        public GameObject Target;
        public SubUnit Owner;
        public Flag OwnerFlag;
        public Flag TargetFlag;
        public GameObject Prop;
        public float speed = 16f;
        public float arcHeight = 0.3f;

        public float anim;

        /// <summary>
        /// Progress runs from 0 at launch to 1 on arrival; _stepScale converts a time step into a
        /// progress increment.
        /// </summary>
        public float _progress = 0f;
        public float _stepScale = 0;
        public Vector3 _startPosition;
        public bool IsActive;
        public List<AudioClip> HitSounds = new List<AudioClip>();
        public GameObject VfxOnHit;
        public float modArcHeight;

        public FactoryType _factory;
        public Flag.Volley CustomVolley;
        public bool MarkToDie = false;

        //Overridable by a volley, under flag
        public float CustomDamage = 0;

        //All these are Hidden under new volley
        [HideInInspector]
        public float SplashDamage = 0;
        [HideInInspector]
        public float SplashRange = 0;
        [HideInInspector]
        public bool ReachTargetPositionOnTargetDeath = false;
        public bool fireAtPositionMode = false;
        public Vector3 positionToFireAt;
        
        /// <summary>
        /// Taken from TargetFlag in Setup, so splash damage can still find the enemy's flags after
        /// the target flag is gone.
        /// </summary>
        private BattlePlayer enemyPlayer;
        
        public Transform CachedTransform { get; set; }
        public GameObject CachedGameObject { get; set; }

        private void Awake() {
            CachedTransform = transform;
            CachedGameObject = gameObject;
            CustomVolley = null;
        }

        /// <summary>
        /// Subscribes to flag deaths and registers in the battlefield's missile list; OnDestroy
        /// undoes both, so every subscription is matched by a removal.
        /// </summary>
        private void Start() {
            ActionsManager.instance.Combat.OnFlagDieCallback += CheckTargetDied;
            NewBattlefield.Instance.Missiles.Add(this);
        }

        /// <summary>
        /// Only matters for missiles set to reach the target position. When their target flag dies,
        /// they lock onto the target object's position, or the dying flag's position if the object
        /// is gone, and keep flying there.
        /// </summary>
        private void CheckTargetDied(Flag dyingflag, Flag killer) {
            if (!ReachTargetPositionOnTargetDeath) {
                return;
            }
            if(dyingflag == TargetFlag) {

                if(dyingflag != null) {

                if(Target != null) {
                    positionToFireAt = Target.transform.position;
                    fireAtPositionMode = true;
                }
                else {
                    positionToFireAt = dyingflag.CachedTransform.position;
                    fireAtPositionMode = true;
                }

                }

            }
        }

        private void OnDestroy() {
            ActionsManager.instance.Combat.OnFlagDieCallback -= CheckTargetDied;
            NewBattlefield.Instance.Missiles.Remove(this);
        }

        /// <summary>
        /// Must run after Target and TargetFlag are set, because it reads both to size the flight.
        /// </summary>
        public void Setup(FactoryType factory) {
            MarkToDie = false;
            _factory = factory;

            modArcHeight = arcHeight;

            _stepScale = 0;
            _startPosition = transform.position;
            //check if target exists SubUnit is death, the arrow will be at the spot it was.
            if (Target == null) {
                _factory.ReturnObject(gameObject);
                return;
            }

            enemyPlayer = TargetFlag.OwnerPlayer;

            // Example: speed 16 at distance 8 gives a stepScale of 2, so progress reaches 1 once
            // TimeStep sums to 0.5. The peak height is 0.3*8 = 2.4 above the straight line.
            float disFromTarget = Vector3.Distance(_startPosition, Target.transform.position);
            _stepScale = speed / (disFromTarget);
            modArcHeight = arcHeight * disFromTarget;

            _progress = 0;
            IsActive = true;
        }

        public void UpdateFromJob(MissileData data) {
            _progress = data.progress;
            // The missile faces the next point before moving there, so it points along its path;
            // its current forward vector serves as the up hint.
            CachedTransform.LookAt(data.nextPosition, CachedTransform.forward);
            CachedTransform.position = data.nextPosition;
        }

        private void Update()
        {

            // A missile that has already hit stays idle here until Reset returns it to the pool.
            if(!IsActive || GameStateManager.Instance.Paused || MarkToDie)
            {
                return;
            }

            //if we are in this mode, we will still travel towards that single spot
            if(TargetFlag == null || Target == null)
            {
                // A missile that has lost its target is pooled at once, unless it is in
                // reach-target-position mode.
                if (!ReachTargetPositionOnTargetDeath) {
                    Reset();
                    return;
                }
            }

            //in case that target is not null, we need to always tra
            if(Target != null) {
                // Keeps the fallback point up to date, so a later target death leaves the last
                // known position.
                positionToFireAt = Target.transform.position;
            }

            if(_progress >= 1)
            {
                //we need to check if we are at the end of our own volley or CustomVolley
                List<Flag.Volley> flagVolleys = new List<Flag.Volley>();
                // A CustomVolley takes precedence over the owner's volleys; with neither, the list
                // is empty and no damage is dealt.
                if(CustomVolley != null) {
                    flagVolleys.Add(CustomVolley);
                }
                else if(OwnerFlag != null)
                {
                    flagVolleys = OwnerFlag.Volleys;
                }

                foreach (var v in flagVolleys)
                {
                    // Only the first volley still open for this missile is resolved, because of
                    // the break below.
                    if(v.Missile == this && !v.Ended)
                    {
                        // AI-owned shooters deal the enemy damage type; every other shooter deals
                        // the player type.
                        DamageType damageType = DataManager.Instance.GetDamageType("StandardPlayer");
                        if (OwnerFlag != null && OwnerFlag.OwnerPlayer.OwnerCivilisation.IsAi)
                        {
                            damageType = DataManager.Instance.GetDamageType("StandardEnemy");
                        }

                        if(HitSounds.Count > 0) {
                            // Random.Range with integers excludes the upper bound, so the index
                            // always lies within HitSounds.
                            int random = UnityEngine.Random.Range(0, HitSounds.Count);

                            GameObject audioObject = SoundManager.Instance.LoudFactory.GetFreeObject();
                            if(audioObject != null) {
                                AudioSource source = audioObject.GetComponent<AudioSource>();
                                if(source != null) {
                                    source.clip = HitSounds[random];
                                    audioObject.transform.position = transform.position;
                                    source.Play();
                                }
                            }
                        }

                        if (VfxOnHit != null) {
                            Instantiate(VfxOnHit, CachedTransform.position, Quaternion.identity);
                        }

                        float damage = 0;
                        // A nonzero CustomDamage overrides the owner's TotalUnitDamage; with
                        // neither, the damage is 0.
                        if(CustomDamage != 0) {
                            damage = CustomDamage;
                        }
                        else if(OwnerFlag != null)
                        {
                            damage = OwnerFlag.TotalUnitDamage;
                        }

                        if (SplashDamage != 0)
                        {
                            // Iterating a copy keeps the loop valid even if TakeDamage changes
                            // OwnedFlags.
                            HashSet<Flag> possibleTargets = new HashSet<Flag>(enemyPlayer.OwnedFlags);
                            foreach(var flag in possibleTargets)
                            {
                                // The target flag is skipped here, so it takes only the direct hit
                                // and never the splash as well.
                                if(flag == null || flag == TargetFlag)
                                {
                                    continue;
                                }

                                // Distance is measured from the target flag, or from the fire-at
                                // point once that flag is gone. With a SplashRange of 3, a flag
                                // 2.5 away takes SplashDamage.
                                float disFromTargetFlag = 0;
                                if(TargetFlag != null) {
                                    disFromTargetFlag = Vector3.Distance(flag.CachedTransform.position, TargetFlag.CachedTransform.position);
                                }
                                else {
                                    disFromTargetFlag = Vector3.Distance(flag.CachedTransform.position, positionToFireAt);
                                }

                                if(disFromTargetFlag <= SplashRange)
                                {
                                    flag.TakeDamage(SplashDamage, OwnerFlag, damageType);
                                }

                            }
                        }

                        if(TargetFlag != null) {
                            TargetFlag.TakeDamage(damage, OwnerFlag, damageType);
                        }
                        // Marking the volley as ended stops a second resolution and lets the
                        // RemoveAll below purge it.
                        v.Ended = true;

                        break;
                    }
                }

                if (OwnerFlag != null)
                {
                    OwnerFlag.Volleys.RemoveAll((Flag.Volley n) => n.Ended);
                }
                if (Target != null)
                {
                    SubUnit su = Target.GetComponent<SubUnit>();
                    if (su != null && Prop != null )
                    {
                        su.StickMissile(Prop);
                    }
                }
                
                // Set instead of calling Reset, so the hit resolves only once while the object
                // waits to be pooled.
                MarkToDie = true; 
            }
        }

        /// <summary>
        /// Clears every per-shot override, so the pooled object starts its next shot without
        /// carrying over splash, custom damage or fire-at settings.
        /// </summary>
        public void Reset() {
            
            MarkToDie = false;
            positionToFireAt = new Vector3();
            ReachTargetPositionOnTargetDeath = false;
            fireAtPositionMode = false;
            CustomDamage = 0f;
            SplashDamage = 0f;
            SplashRange = 0f;
            CustomVolley = null;
            IsActive = false;
            enemyPlayer = null;
            
            _factory.ReturnObject(gameObject);
        }
    }
}
