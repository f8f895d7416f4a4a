/*
 * Runs ability targeting for a casting flag. StartTargetAbility turns on the cast-range and
 * effect-range indicators, sizes them from the ability and raises both targeting flags. After
 * that, Update raycasts from the cursor every frame, moves the catcher sphere and indicators to
 * the hit point, colours the range green or red by distance from the caster and sets the cursor
 * for the ability's target type. A left click in range casts through the matching Cast method, and
 * a right click cancels. CancelTargeting hides the indicators at once but clears the public flag
 * only after a short coroutine delay.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Enums;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class TargetingManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no duplicate check, so the last TargetingManager to wake becomes
        /// the instance.
        /// </summary>
        public static TargetingManager Instance;

        /// <summary>
        /// Public flag that other code can read. It stays true for 0.1 s after isTargetingInternal
        /// is cleared.
        /// </summary>
        public bool IsTargetingGlobal = false;
        private bool isTargetingInternal = false;

        private GameAbility _currentAbility;
        private Flag _currentFlag;

        [SerializeField] private GameObject _range;
        [SerializeField] private SpriteRenderer _rangeSprite;
        public TargetingFlagCatcher MovingSphere;

        public GameObject CastEffectRange;

        private void Awake()
        {
            TargetingManager.Instance = this;
        }

        private void Start()
        {
            // VisualEffectsManager.Instance must exist by Start. StartTargetAbility also needs
            // this instance to exist before it is called, because it uses _range.
            _range = Instantiate(VisualEffectsManager.Instance.Lib.Range2D);
            _rangeSprite = _range.GetComponentInChildren<SpriteRenderer>();

            _range.SetActive(false);
            CastEffectRange.SetActive(false);
        }

        public void StartTargetAbility(GameAbility gameAbility, Flag flag)
        {
            _range.SetActive(true);
            CastEffectRange.SetActive(true);
            _currentAbility = gameAbility;

            // Scales X and Z by the cast range and leaves Y at 1, so the indicator grows flat on
            // the ground plane.
            _range.transform.localScale = new Vector3(_currentAbility.Ability.CastRange, 1, _currentAbility.Ability.CastRange);
            _currentFlag = flag;
            IsTargetingGlobal = true;
            isTargetingInternal = true;

            if (CursorManager.instance != null)
            {
                CursorManager.instance.SetAbilityCursor();
            }

            CastEffectRange.transform.localScale = new Vector3(
                _currentAbility.Ability.CastRangeEffect,
                1,
                _currentAbility.Ability.CastRangeEffect);
        }

        /// <summary>
        /// Kept as a field and rewritten on every frame whose raycast hits. The click handling
        /// below reads the value set in the same frame.
        /// </summary>
        private bool _distanceOk;

        private void Update()
        {
            // Both flags must be set. CancelTargeting clears the internal one at once, so Update
            // stops during the 0.1 s before the public flag drops.
            if (!IsTargetingGlobal || !isTargetingInternal) { return; }
            // Ends targeting when the caster is destroyed or no longer alive, so no cast runs from
            // a dead flag.
            if (_currentFlag == null || !_currentFlag.IsAlive)
            {
                CancelTargeting();
                return;
            }

            Ray ray = CameraController.instance.Cam.ScreenPointToRay(Input.mousePosition);
            // When nothing is hit, the indicators stay where they were and clicks are ignored for
            // that frame.
            if (Physics.Raycast(ray, out var hitInfo))
            {
                // Over UI, the frame is skipped after the raycast, so a click on a UI element
                // neither casts nor cancels.
                if (RaycastManager.PointerOverGameObject) { return; }
                MovingSphere.transform.position = hitInfo.point;
                CastEffectRange.transform.position = hitInfo.point + new Vector3(0, 1.1f, 0);
                _range.transform.position = hitInfo.point + new Vector3(0, 1, 0);

                // Uses full 3D distance from the caster. For example, a caster at (0,0,0) and a
                // hit at (3,0,4) are 5 apart, which is within a CastRange of 6 (green) but outside
                // a range of 4 (red).
                if (Vector3.Distance(_currentFlag.CachedTransform.position, hitInfo.point) <= _currentAbility.Ability.CastRange)
                {
                    _rangeSprite.color = Color.green;
                    _distanceOk = true;
                }
                else
                {
                    _rangeSprite.color = Color.red;
                    _distanceOk = false;
                }

                if (_distanceOk)
                {
                    // Cursor feedback only. It checks whether the sphere currently holds a fitting
                    // target, using the same rules the Cast methods apply on click.
                    switch (_currentAbility.Ability.PrimaryTargetCast)
                    {
                        case CastTarget.Position:
                            CursorManager.instance.SetAbilityCursor();
                            break;
                        case CastTarget.AllyFlag:
                            if (MovingSphere.HasAlly(_currentFlag))
                            {
                                CursorManager.instance.SetAbilityCursor();
                            }
                            else
                            {
                                CursorManager.instance.SetCantCastAbilityCursor();
                            }
                            break;
                        case CastTarget.EnemyFlag:
                            if (MovingSphere.HasEnemy(_currentFlag))
                            {
                                CursorManager.instance.SetAbilityCursor();
                            }
                            else
                            {
                                CursorManager.instance.SetCantCastAbilityCursor();
                            }
                            break;
                        case CastTarget.AnyFlag:
                            // FirstOrDefault skips null entries, so the check passes when at least
                            // one flag in the sphere is non-null.
                            if (MovingSphere.FlagsInRange.FirstOrDefault(n => n != null))
                            {
                                CursorManager.instance.SetAbilityCursor();
                            }
                            else
                            {
                                CursorManager.instance.SetCantCastAbilityCursor();
                            }
                            break;
                        default:
                            CursorManager.instance.SetCantCastAbilityCursor();
                            break;
                    }
                }
                else
                {
                    CursorManager.instance.SetCantCastAbilityCursor();
                }


                // Left is checked first, so with both buttons held it counts as a left click.
                // GetMouseButton is true on every frame a button is held.
                int mouseKey = -1;
                if (Input.GetMouseButton(0))
                {
                    mouseKey = 0;
                }
                else if (Input.GetMouseButton(1))
                {
                    mouseKey = 1;
                }

                // A left click out of range does nothing and targeting continues. A right click
                // below cancels whether the cursor is in range or not.
                if (mouseKey == 0 && _distanceOk)
                {
                    switch (_currentAbility.Ability.PrimaryTargetCast)
                    {
                        case CastTarget.Position:
                            CastOnPosition(hitInfo.point);
                            break;
                        case CastTarget.AllyFlag:
                            CastOnAllyFlag(hitInfo.point);
                            break;
                        case CastTarget.EnemyFlag:
                            CastOnEnemyFlag(hitInfo.point);
                            break;
                        case CastTarget.AnyFlag:
                            CastOnAnyFlag(hitInfo.point);
                            break;
                        default:
                            // Target types not listed above fall back to casting at the position.
                            CastOnPosition(hitInfo.point);
                            break;
                    }
                    
                    // Targeting ends after the click even when the Cast method found no matching
                    // flag and cast nothing.
                    CancelTargeting();
                }
                else if (mouseKey == 1)
                {
                    CancelTargeting();
                }
            }
        }

        private void CastOnPosition(Vector3 pos)
        {
            // Passes the first flag in the sphere as the target, or null when the sphere holds
            // none.
            _currentFlag.StartAbility(_currentAbility, pos, MovingSphere.FlagsInRange.FirstOrDefault(), true);
        }
        
        private void CastOnEnemyFlag(Vector3 pos)
        {
            // Casts on the first flag, in enumeration order, that is an enemy of the caster. If
            // none is found, nothing is cast.
            foreach (var flag in MovingSphere.FlagsInRange)
            {
                if (flag.IsEnemy(_currentFlag))
                {
                    _currentFlag.StartAbility(_currentAbility, pos, flag, true);
                    return;
                }
            }
        }
        
        /// <summary>
        /// The loop only takes the first live element, and a sphere with none means no cast.
        /// </summary>
        private void CastOnAnyFlag(Vector3 pos)
        {
            foreach (var flag in MovingSphere.FlagsInRange)
            {
                if (flag == null) { continue; }
                _currentFlag.StartAbility(_currentAbility, pos, flag, true);
                return;
            }
        }
        
        /// <summary>
        /// Casts on the first flag in the sphere that IsEnemy reports as not hostile to the caster.
        /// </summary>
        private void CastOnAllyFlag(Vector3 pos)
        {
            foreach (var flag in MovingSphere.FlagsInRange)
            {
                if (!flag.IsEnemy(_currentFlag))
                {
                    _currentFlag.StartAbility(_currentAbility, pos, flag, true);
                    return;
                }
            }
        }

        private void CancelTargeting()
        {
            CastEffectRange.SetActive(false);
            _range.SetActive(false);
            isTargetingInternal = false;
            // The coroutine resets the cursor and the public flag after 0.1 s, while the
            // indicators are hidden right away.
            StartCoroutine(TurnOffTargeting(0.1f));
        }

        private IEnumerator<WaitForSeconds> TurnOffTargeting(float time)
        {
            yield return new WaitForSeconds(time);
            CursorManager.instance.SetNormalCursor();
            IsTargetingGlobal = false;
        }
    }
}
