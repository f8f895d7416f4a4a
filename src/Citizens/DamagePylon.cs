/*
 * Periodically damages flags standing inside its trigger. Trigger enter and exit maintain the
 * Flags list. While the game is unpaused and the list is not empty, Update counts the cooldown
 * down; once it is spent, it starts a delayed DealDamage coroutine for up to MaxHitFlags random
 * flags. Damage is read from the unit copy fetched in Start at index UnitLevel, and each hit is
 * filtered by AffectPlayer and AffectAi.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    public class DamagePylon : MonoBehaviour
    {
        public UnitObject Unit;
        /// <summary>
        /// Indexes the levels of the copied unit, so it has to be within that list's range.
        /// </summary>
        public int UnitLevel;

        public float Cooldown;
        public int MaxHitFlags = 1;

        public string DamageType = "StandardEnemy";
        public GameObject VisualDamagePrefab;

        public bool AffectAi = true;
        public bool AffectPlayer;

        public List<Flag> Flags = new List<Flag>();

        [SerializeField]
        private float _currentCooldown;
        [SerializeField]
        private UnitObjectCopy _unityCopy;

        private void Start()
        {
            _unityCopy = UnitsManager.instance.GetCopy(Unit);
        }

        private void OnTriggerEnter(Collider other)
        {
            Flag flag;
            other.TryGetComponent(out flag);

            if (flag == null)
                return;

            if (!Flags.Contains(flag))
            {
                Flags.Add(flag);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Flag flag;
            other.TryGetComponent(out flag);

            if (flag == null)
                return;

            if (Flags.Contains(flag))
            {
                Flags.Remove(flag);
            }
        }

        IEnumerator DealDamage(Flag flag, float delay)
        {
            yield return new WaitForSeconds(delay);

            // The delay leaves time for the flag to be destroyed; Unity then reports it as equal
            // to null.
            if (flag == null)
            {
                yield break;
            }

            if (flag.BurrowComponent != null && flag.BurrowComponent.UnderGround)
            {
                yield break;
            }

            // this is a plaster, in order to save some loading times use a copy instead of goint to managers
            float damage = _unityCopy.Levels[UnitLevel].Damage;

            if (flag.PlayerUnit && AffectPlayer)
            {
                flag.TakeDamage(damage, null, DataManager.Instance.GetDamageType(DamageType));
                Instantiate(VisualDamagePrefab, flag.CachedTransform.position, Quaternion.identity);
            }
            else if (!flag.PlayerUnit && AffectAi)
            {
                flag.TakeDamage(damage, null, DataManager.Instance.GetDamageType(DamageType));
                Instantiate(VisualDamagePrefab, flag.CachedTransform.position, Quaternion.identity);
            }
        }

        void Update()
        {
            if (GameStateManager.Instance.Paused)
                return;

            if (Flags.Count == 0)
                return;

            // Shuffling first makes the flags hit each cycle a random pick rather than the first
            // ones to enter.
            Flags.Shuffle();

            Flags.RemoveAll(n => n == null);

            // The cooldown only runs while flags are present and the game is unpaused. With
            // Cooldown 2, the frame that brings it to 0 or below still hits nothing, and the hit
            // comes on the frame after.
            if (_currentCooldown <= 0)
            {
                bool hitSomething = false;

                for (int i = 0; i < MaxHitFlags; i++)
                {
                    if (Flags.Count > i)
                    {
                        StartCoroutine(DealDamage(Flags[i], Random.Range(0.1f, 0.5f)));
                        hitSomething = true;
                    }
                }

                if (hitSomething)
                {   
                    _currentCooldown = Cooldown;
                }
            }
            else
            {
                _currentCooldown -= Time.deltaTime;
            }
        }
    }
}
