/*
 * A serializable pairing of a particle prefab with the EffectTarget it plays at.
 */
using System;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class AbilityVisualEffect
    {
        public EffectTarget Target;
        public GameObject Particle;
    }
}
