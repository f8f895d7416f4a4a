/*
 * Runs a reusable cauldron hazard. Activate tips the cauldron with a tween, starts the cooldown
 * and plays a sound. When the tilt finishes, PourLava shows the lava effect and applies
 * damage-over-time to Flags near the ground point that belong to the AI player, then tweens back,
 * and EndLava hides the effect. A repeating 0.1 s timer counts the cooldown down while the game is
 * not paused and sets IsReady, which CauldronReady turns into a UI condition.
 */
using System;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using TMPro;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class CauldronBehaviour: MonoBehaviour
    {
        public float CooldownTime = 10f;
        public bool IsReady;

        [SerializeField] private float _cooldown;
        [SerializeField] private GameObject _cauldronObject;
        [SerializeField] private GameObject _lavaVfx;
        [SerializeField] private GameObject _groundPoint;
        [SerializeField] private GameObject _lavaLiquidVisual;
        [SerializeField] private DpsData _dpsData;
        [SerializeField] private float _range;
        [SerializeField] private AudioClip _lavaSound;


        void Start()
        {
            InvokeRepeating("CountCooldown", 0.1f, 0.1f);
        }
        /// <summary>
        /// Returns success once ready; otherwise it reports the remaining cooldown to one decimal,
        /// e.g. a _cooldown of 3.46 is rounded to 3.46 and shown as "3.5".
        /// </summary>
        public UiCondition CauldronReady()
        {
            if (IsReady)
            {
                return new UiCondition() { Result = true };
            }
            var value = (float)Math.Round(_cooldown, 2);
            return new UiCondition() { Result = false, Message = "ConditionCooldown", Value = value.ToString("F1") };
        }
        void OnDestroy()
        {
            CancelInvoke();
        }
        /// <summary>
        /// Each call removes 0.1 s to match the InvokeRepeating interval, so the counter follows
        /// real time while the game is unpaused, and paused ticks leave it untouched. IsReady is
        /// recomputed on every tick, so it turns true only once the value reaches zero or below.
        /// </summary>
        private void CountCooldown()
        {
            if(GameStateManager.Instance.Paused)
            {
                return;
            }                
            if(_cooldown > 0)
            {
                _cooldown -= 0.1f;
            }
            if (_cooldown <= 0)
            {
                // The liquid visual is turned back on when the cooldown ends, which undoes the
                // hide done in PourLava.
                _lavaLiquidVisual.SetActive(true);
                IsReady = true;
            }
            else
            {
                IsReady = false;
            }
        }
        [ContextMenu("Activate")]
        public void Activate()
        {
            LeanTween.rotateZ(_cauldronObject, -80, 2).setOnComplete(PourLava);
            // The cooldown starts at activation, not when the pour ends, so the 2 s tilt and the 8
            // s return run during it.
            _cooldown = CooldownTime;
            SoundManager.Instance.Play(_lavaSound);
        }
        private void PourLava()
        {
            _lavaVfx.SetActive(true);
            _lavaLiquidVisual.SetActive(false);
            var hits = Physics.OverlapSphere(_groundPoint.transform.position, _range).ToList();
            // The first player whose civilisation is AI is the only owner whose flags receive
            // damage.
            var ai = NewBattlefield.Instance.Players.FirstOrDefault(n => n.OwnerCivilisation.IsAi);

            foreach (var hit in hits)
            {
                var flag = hit.GetComponent<Flag>();
                if(flag == null)
                {
                    continue;
                }
                if(flag.OwnerPlayer == ai)
                {
                    DpsManager.Instance.AddDps(_dpsData, flag, null);
                }
            }
            // Rotating back to 0 over 8 s before EndLava keeps the lava effect visible for the
            // whole return.
            LeanTween.rotateZ(_cauldronObject, -0, 8).setOnComplete(EndLava);
        }
        private void EndLava()
        {
            _lavaVfx.SetActive(false);

        }
    }
}
