/*
 * A plain record tying a prop id and GameObject to a SubUnit, with a remaining-time value; it has
 * no logic.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using SoltaVex.Citizens.Battlefield;
using SoltaVex.Citizens.Battlefield.Units;

namespace SoltaVex.Citizens
{
    public class TimedProp
    {
        public string PropId;
        public GameObject Prop;
        public float TimeRemaining;
        public SubUnit Subunit;
    }
}
