/*
 * Base component for a unit ability: inspector settings plus virtual start and end hooks for a
 * cast. CastAbility turns on each subunit's cast prop for this ability, then raises the
 * flag-ability-cast event on ActionsManager's unit events. EndCast reverses this in order. For
 * tick abilities it first drops the caster's running instance from TickAbilityManager, then it
 * turns the props off and raises the cast-end event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SoltaVex.Citizens.Battlefield.Units;
using UnityEngine;
using Random = UnityEngine.Random;
using SoltaVex.UI;
using SoltaVex.Citizens.Enums;

namespace SoltaVex.Citizens
{
    public class AbilityBase : MonoBehaviour
    {
        public ScriptableAbility AbilityObject;

        [Range(0, 1)]
        public float CastChance = 1;
        public bool ResetCooldownOnFailCast = true;
        public bool CastOnEnable = true;

        public List<string> KeyWords;

        public bool IsTickAbility;
        public float TickRateInSeconds;

        public AbilityType Type;
        public bool CastOnAttack;

        public bool CastOnFlagKill;
        public bool CastOnSubunitKill;

        public bool IsTargetable;
        public CastTarget PrimaryTargetCast;

        public float CastRange;
        public float CastRangeEffect;
        public float CooldownSeconds;
        public float CastDuration;

        public string EnabledProp;
        public string CastEnabledProp;
        public string ActivateProp;

        public AbilityVisualEffect VisualEffect;

        public AudioClip GlobalCastAudio;
        public AudioClip LocalCastAudio;

        public bool CastOnAdd;
        public List<ScriptableAbility> AddOnActivation;

        /// <summary>
        /// The base version ignores position and target. Props are switched on before the event
        /// fires, so listeners find the subunits already in cast state.
        /// </summary>
        public virtual void CastAbility(Flag caster, Vector3 position, Flag target)
        {
            foreach(var sub in caster.SubUnits)
            {
                sub.EnableCastProp(this);
            }

            ActionsManager.instance.Units.CallFlagAbilityCast(caster, this);
        }

        public virtual void EndCast(Flag caster)
        {
            if (IsTickAbility)
            {
                // Matches on both owner and script, so only this caster's running instance is
                // removed and other flags using the same ability keep theirs.
                var tickAbility = TickAbilityManager.Instance.AbilityInstances.FirstOrDefault(n => n.Owner == caster && n.AbilityScript == this);
                TickAbilityManager.Instance.AbilityInstances.Remove(tickAbility);
            }

            foreach (var sub in caster.SubUnits)
            {
                sub.DisableCastProp(this);
            }

            ActionsManager.instance.Units.CallFlagAbilityCastEnd(caster, this);
        }
    }
}
