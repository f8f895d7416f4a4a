/*
 * Repeats abilities on a timer. AddTickAbility wraps an ability and its owning flag in a
 * TickAbilityInstance. Update adds frame time to each instance while the game isn't paused and
 * calls Cast when the instance's tick interval is passed. Cast plays the ability's particle and
 * sounds at the owner, then casts it from the owner's position with no target.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
public class TickAbilityManager : MonoBehaviour
{
    public static TickAbilityManager Instance;

    public List<TickAbilityInstance> AbilityInstances = new List<TickAbilityInstance>();

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (GameStateManager.Instance.Paused) return;
        
        // Instances whose owner is gone or dead are removed before the loop, so Cast never runs
        // for them.
        AbilityInstances.RemoveAll(n => n.Owner == null || !n.Owner.IsAlive);
        foreach (var abilityInstance in AbilityInstances)
        {
            abilityInstance.Time += Time.deltaTime;
            // Strictly greater than the interval, and the timer resets to 0, so any overshoot is
            // dropped. For example, with a 1 s interval and 0.4 s frames the timer reads 0.4, 0.8,
            // then 1.2, which casts and resets to 0.
            if (abilityInstance.Time > abilityInstance.TickRateInSeconds)
            {
                abilityInstance.Time = 0;
                Cast(abilityInstance);
            }
        }
    }

    public void AddTickAbility(AbilityBase ability, Flag owner)
    {
        AbilityInstances.Add(new TickAbilityInstance(owner, ability));
    }

    [System.Serializable]
    public class TickAbilityInstance
    {
        public Flag Owner;
        public AbilityBase AbilityScript;
        public float TickRateInSeconds;
        public float Time;
        public TickAbilityInstance(Flag owner, AbilityBase ability)
        {
            Owner = owner;
            // The interval comes from the AbilityBase passed in, but the script that is cast is
            // looked up through AbilityManager by that ability's AbilityObject.
            TickRateInSeconds = ability.TickRateInSeconds;
            AbilityScript = AbilityManager.Instance.GetAbility(ability.AbilityObject);
        }
    }

    public void Cast(TickAbilityInstance ability)
    {
        if (ability.AbilityScript.VisualEffect != null)
        {
            if (ability.AbilityScript.VisualEffect.Particle != null)
            {
                var position = ability.Owner.CachedTransform.position;
                Instantiate(ability.AbilityScript.VisualEffect.Particle, position, Quaternion.identity);
            }
        }

        if (ability.AbilityScript.GlobalCastAudio != null)
        {
            Managers.SoundManager.SoundManager.Instance.Play(ability.AbilityScript.GlobalCastAudio);
        }

        if (ability.AbilityScript.LocalCastAudio != null)
        {
            // Passes the owner's AudioSource by ref, so the sound manager can replace the flag's
            // AudioSource field.
            Managers.SoundManager.SoundManager.Instance.Play(ability.AbilityScript.LocalCastAudio, ref ability.Owner.AudioSource);
        }
        
        ability.AbilityScript.CastAbility(ability.Owner, ability.Owner.CachedTransform.position, null);
    }
}
}
