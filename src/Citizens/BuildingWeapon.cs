/*
 * Gives a flag a building-mounted weapon that fires on a cooldown and turns toward its current
 * target. Update calls Attack once Time.time passes nextFireTime. Attack refreshes the target
 * through GetEnemy, which filters the other player's flags by flying, burrowed state and distance.
 * With an Animator, Attack only sets the "Fire" trigger and does not call ReleaseMissile itself;
 * without one, it releases the missile at once. ReleaseMissile takes a pooled Missile and fills in
 * its target, damage, splash and volley. Pause keeps the remaining cooldown across game pauses.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class BuildingWeapon : MonoBehaviour
    {
        public Sprite Icon;
        public Flag OwnerFlag;
        public GameObject FakeMissile;
        public Missile Missile;
        /// <summary>
        /// Resolved lazily on the first ReleaseMissile, looked up by the Missile prefab's name,
        /// then reused for every later shot.
        /// </summary>
        FactoryType missileFactory;
        public AudioSource AudioSource;
        public Transform MissileReleasePosition;
        public GameObject MissileReleaseEffect;
        /// <summary>
        /// The targeting flags are checked in the order AttackClosest, AttackFurtherest, then
        /// AttackRandom. The first one that is set wins; if none is set, the first in-range flag is
        /// used.
        /// </summary>
        public bool AttackUnderground;
        public bool AttackClosest;
        public bool AttackFurtherest;
        public bool ReachTargetPositionOnTargetDeath;
        public float Damage;
        public float SplashDamage;
        public float SplashRange;
        public bool UseFlagStatBoost;
        public bool ShowInUi = true;

        public Animator Animator;

        public List<AudioClip> MissileReleaseSounds = new List<AudioClip>();
        public List<AudioClip> AttackStartSounds = new List<AudioClip>();
        public bool AttackFlying =true;
        public bool AttackRandom = true;
        public Flag Enemy;
        public Transform CachedTransform;

        /// <summary>
        /// Both bounds are inclusive and are measured from OwnerFlag's position, not from this
        /// weapon's transform.
        /// </summary>
        public float MinimumDistance = 10;
        public float MaximumDistance = 500;
        /// <summary>
        /// Seconds added to Time.time after a successful Attack. A failed Attack leaves
        /// nextFireTime alone, so it is retried on the next frame.
        /// </summary>
        public float Cooldown = 3;

        /// <summary>
        /// Absolute Time.time value. Start sets it to 0, so the first unpaused Update after Start
        /// tries to fire straight away.
        /// </summary>
        [SerializeField]
        private float nextFireTime;

        /// <summary>
        /// Seconds of cooldown left when the game was paused, stored relative to the pause moment.
        /// </summary>
        [SerializeField]
        private float _pausedNextFireTime;
        public void Start()
        {
            CachedTransform = transform;
            Animator = GetComponent<Animator>();
            // Subscribed here and removed in OnDestroy, so a destroyed weapon is not called on
            // later pauses.
            ActionsManager.instance.Time.OnGamePausedCallback += Pause;
            nextFireTime = 0;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Time.OnGamePausedCallback -= Pause;
        }

        /// <summary>
        /// Turns the absolute fire time into a remaining duration and back. For example,
        /// nextFireTime 12 paused at 10 stores 2; resuming at 25 gives nextFireTime 27. Animator
        /// speed follows GameStateManager.Paused rather than the argument.
        /// </summary>
        private void Pause(bool paused)
        {
            if (paused)
            {
                _pausedNextFireTime = nextFireTime - Time.time;
            }
            else
            {
                nextFireTime = Time.time + _pausedNextFireTime;
            }

            if (Animator == null)
            {
                return;
            }
            Animator.speed = GameStateManager.Instance.Paused ? 0 : 1;
        }
        public void Setup(Flag _owner)
        {
            OwnerFlag = _owner;
        }

        private void Update()
        {
            // While paused, neither firing nor turning happens.
            if (GameStateManager.Instance==null || GameStateManager.Instance.Paused )
            {
                return;
            }
            if (Time.time > nextFireTime)
            {
                // The cooldown restarts only when a target was found and firing began.
                if (Attack())
                {
                    nextFireTime = Cooldown + Time.time;
                }
            }

            // Turning needs a living target; without one the weapon keeps its last facing.
            if (Enemy == null || !Enemy.IsAlive)
            {
                return;
            }
            // Turns at most 3 radians per second toward the target, scaled by frame time.
            float rotationSpeed = 3 * Time.deltaTime;
            var targetDir = Enemy.CachedTransform.position - CachedTransform.position;

            var newDir = Vector3.RotateTowards(transform.forward, targetDir, rotationSpeed, 0.0F);
            
            CachedTransform.rotation = Quaternion.LookRotation(newDir);

            // The X (pitch) angle is cleared so the weapon stays level while aiming at targets
            // above or below it. Yaw and roll are kept.
            var euler = CachedTransform.eulerAngles;
            CachedTransform.rotation = Quaternion.Euler(0, euler.y, euler.z);
        }

        private void GetEnemy()
        {
            // The enemy is the first battlefield player that is not the owner's. Enemy is cleared
            // first, so an old target is dropped when nothing qualifies.
            BattlePlayer enemy = NewBattlefield.Instance.Players.FirstOrDefault(n => n != OwnerFlag.OwnerPlayer);
            Enemy = null;
            if (AttackClosest)
            {
                // 9999 is only a starting value. Candidates are still limited by MaximumDistance,
                // which defaults to 500.
                float closestDist = 9999;
                foreach (Flag flag in enemy.OwnedFlags)
                {
                    if (!AttackFlying && flag.UnitStats.Flying)
                    {
                        continue;
                    }
                    // Burrowed flags are skipped only when they can burrow and are currently
                    // underground.
                    if (!AttackUnderground && flag.UnitStats.CanBurrow && flag.BurrowComponent.UnderGround)
                    {
                        continue;
                    }
                    float dist = Vector3.Distance(OwnerFlag.CachedTransform.position, flag.CachedTransform.position);
                    if(dist<closestDist && dist>=MinimumDistance && dist<=MaximumDistance)
                    {
                        Enemy = flag;
                        closestDist = dist;
                    }
                }
                return;
            }
            if (AttackFurtherest)
            {
                // Starts at 0, so any in-range flag replaces it; the largest distance wins.
                float furtherestDist = 0;
                foreach (Flag flag in enemy.OwnedFlags)
                {
                    if (!AttackFlying && flag.UnitStats.Flying)
                    {
                        continue;
                    }
                    if (!AttackUnderground && flag.UnitStats.CanBurrow && flag.BurrowComponent.UnderGround)
                    {
                        continue;
                    }
                    float dist = Vector3.Distance(OwnerFlag.CachedTransform.position, flag.CachedTransform.position);
                    if (dist > furtherestDist && dist >= MinimumDistance && dist<=MaximumDistance)
                    {
                        Enemy = flag;
                        furtherestDist = dist;
                    }
                }
                return;
            }

            if (AttackRandom)
            {
                // Collects every flag that passes the filters and is in range, then picks one of
                // them at random.
                List<Flag> flags = new List<Flag>();
                foreach (Flag flag in enemy.OwnedFlags)
                {
                    if (!AttackFlying && flag.UnitStats.Flying)
                    {
                        continue;
                    }
                    if (!AttackUnderground && flag.UnitStats.CanBurrow && flag.BurrowComponent.UnderGround)
                    {
                        continue;
                    }

                    float dist = Vector3.Distance(OwnerFlag.CachedTransform.position, flag.CachedTransform.position);
                    if (dist >= MinimumDistance && dist <= MaximumDistance)
                    {
                        flags.Add(flag);
                    }
                }

                Enemy = flags.GetRandomElement();
                return;
            }
            // With no targeting flag set, the first qualifying flag in OwnedFlags order is chosen.
            foreach (Flag flag in enemy.OwnedFlags)
            {
                if (!AttackFlying && flag.UnitStats.Flying)
                {
                    continue;
                }
                if (!AttackUnderground && flag.UnitStats.CanBurrow && flag.BurrowComponent.UnderGround)
                {
                    continue;
                }
                float dist = Vector3.Distance(OwnerFlag.CachedTransform.position, flag.CachedTransform.position);
                if (dist >= MinimumDistance && dist <= MaximumDistance)
                {
                    Enemy = flag;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true when a target exists and firing has started. Returns false when the owner
        /// is missing or dead, or when nothing is in range.
        /// </summary>
        public bool Attack()
        {
            if (OwnerFlag == null || !OwnerFlag.IsAlive)
            {
                return false;
            }

            GetEnemy();
            if(Enemy == null)
            {
                return false;
            }

            // With an Animator, only the trigger is set here and the missile is not released in
            // this call.
            if (Animator != null)
            {
                Animator.SetTrigger("Fire");
            }
            else
            {
                ReleaseMissile();
            }

            // Plays through the weapon's own AudioSource, or the owner flag's when the weapon has
            // none.
            if (AudioSource != null || OwnerFlag.AudioSource!= null)
            {
                if (AttackStartSounds.Count > 0)
                {
                    AudioSource source = AudioSource;
                    if (source == null)
                    {
                        source = OwnerFlag.AudioSource;
                    }
                    SoundManager.Instance.RandomSoundEffect(AttackStartSounds, source);
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the visible missile model before launch; ReleaseMissile hides it again.
        /// </summary>
        public void LoadMissile()
        {
            if (FakeMissile)
            {
                FakeMissile.SetActive(true);
            }
        }
        public void ReleaseMissile()
        {
            if (FakeMissile)
            {
                FakeMissile.SetActive(false);
            }

            if (missileFactory == null)
            {
                missileFactory = ObjectFactory.Instance.GetFactory(Missile.name);
            }


            // The missile comes from the object pool instead of being instantiated, and is given
            // back to the same factory through Setup.
            Missile missile = missileFactory.GetFreeObject(false).GetComponent<Missile>();

            missile.CachedTransform.position = MissileReleasePosition.position;
            missile.CachedTransform.rotation = Quaternion.identity;
            // Uses the first living sub-unit as the shooter. This is null if all of them are dead.
            missile.Owner = OwnerFlag.SubUnits.FirstOrDefault(n=>!n.Dead);
            missile.OwnerFlag = OwnerFlag;
            missile.TargetFlag = Enemy;
            missile.CustomDamage = GetDamage();
            missile.SplashDamage = GetSplashDamage();
            missile.SplashRange = SplashRange;
            // Each shot gets its own single-missile volley, always with VolleyId 1.
            missile.CustomVolley = new Flag.Volley() { Missile = missile, Ended = false, Target = Enemy, VolleyId = 1 };
            missile.ReachTargetPositionOnTargetDeath = ReachTargetPositionOnTargetDeath;
            if (OwnerFlag != null && Enemy != null)
            {
                // Aims at a random sub-unit of the enemy flag, and uses the flag's own GameObject
                // when no sub-unit is returned.
                SubUnit su = Enemy.GetRandomSubUnit(true);
                if (su)
                {
                    missile.Target = su.gameObject;
                }
            }

            if (missile.Target == null)
            {
                if (OwnerFlag != null && Enemy != null)
                {
                    missile.Target = Enemy.gameObject;
                }
            }



            // Called after every field above is set, and given the factory the missile came from.
            missile.Setup(missileFactory);
            // The missile is attached to the owner's volley only when that volley is still open
            // and has no missile yet.
            if (!OwnerFlag.CurrentVolley.Ended && OwnerFlag.CurrentVolley.Missile == null)
            {
                if (missile != null)
                {
                    OwnerFlag.CurrentVolley.Missile = missile;
                }
            }


            if (AudioSource != null || OwnerFlag.AudioSource != null)
            {
                if (MissileReleaseSounds.Count > 0)
                {
                    AudioSource source = AudioSource;
                    if (source == null)
                    {
                        source = OwnerFlag.AudioSource;
                    }
                    SoundManager.Instance.RandomSoundEffect(MissileReleaseSounds, source);
                }
            }

            if (MissileReleaseEffect != null)
            {
                // The release effect is instantiated, not pooled, at the release point.
                Instantiate(MissileReleaseEffect, MissileReleasePosition.transform.position, Quaternion.identity);
            }
        }

        /// <summary>
        /// Ability modifiers are done differently since they are applied when the ability is activated.
        /// </summary>
        public float GetDamage()
        {
            // Damage boosts add up from the base value and do not compound. For example, Damage 10
            // with DMG boosts 0.5 and 0.2 gives 10 + 5 + 2 = 17.
            if (OwnerFlag == null || !UseFlagStatBoost)
            {
                return Damage;
            }

            float newDamage = Damage;
            foreach (UnitObjectCopy.UnitBoost boost in OwnerFlag.UnitStats.Boosts)
            {
                if (boost.BoostType == Card.BoostTypes.DMG)
                {
                    newDamage += Damage * boost.Multiplier;
                }
            }
            
            return newDamage;
        }
        
        /// <summary>
        /// Value shown in the UI. It starts from the boosted damage that GetDamage gives, then adds
        /// level attack modifiers and DamageAmplification stat modifiers.
        /// </summary>
        public float GetDisplayDamage()
        {
            if (OwnerFlag == null || !UseFlagStatBoost)
            {
                return Damage;
            }

            float newDamage = Damage;
            foreach (UnitObjectCopy.UnitBoost boost in OwnerFlag.UnitStats.Boosts)
            {
                if (boost.BoostType == Card.BoostTypes.DMG)
                {
                    newDamage += Damage * boost.Multiplier;
                }
            }

            // Each percentage below is taken from this boosted value, not from the running total.
            // For example, 15 with +20% and +10% gives 15 + 3 + 1.5 = 19.5.
            float currentDamage = newDamage;
            foreach (DamageOutputModifier outputModifier in OwnerFlag.CurrentLevelData.AttackModifiers)
            {
                if (OwnerFlag.UnitStats.KeyWords.Contains(outputModifier.Keyword) ||
                    outputModifier.Keyword == "ANY")
                {
                    float modifier = currentDamage * (outputModifier.Percentage / 100);
                    newDamage += modifier;
                }
            }
            
            foreach (UnitAbilityModifier abilityModifier in OwnerFlag.StatModifiers)
            {
                if (abilityModifier.ModType == ModifierType.DamageAmplification)
                {
                    foreach (string s in OwnerFlag.UnitStats.KeyWords)
                    {
                        if (abilityModifier.DamageDealerKeyword == s || abilityModifier.DamageDealerKeyword == "ANY")
                        {
                            float modifier = currentDamage * (abilityModifier.Percentage / 100);
                            newDamage += modifier;
                            // The break counts each ability modifier at most once, even when
                            // several of the unit's keywords match.
                            break;
                        }
                    }
                }
            }
            
        


            // Rounded up to a whole number, so 19.5 is shown as 20.
            return (int)System.Math.Ceiling(newDamage);
        }

        /// <summary>
        /// Uses the same additive DMG boost rule as GetDamage, but on SplashDamage.
        /// </summary>
        public float GetSplashDamage()
        {
            if (OwnerFlag == null || !UseFlagStatBoost)
            {
                return SplashDamage;
            }

            float newDamage = SplashDamage;
            foreach (UnitObjectCopy.UnitBoost boost in OwnerFlag.UnitStats.Boosts)
            {
                if (boost.BoostType == Card.BoostTypes.DMG)
                {
                    newDamage += SplashDamage * boost.Multiplier;
                }
            }

            return newDamage;
        }
    }
}
