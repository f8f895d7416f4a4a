using System;
using PolyAndCode.UI;
using SoltaVex.Mechanics.Data;
using UnityEngine;
using Random = UnityEngine.Random;
using SoltaVex.Citizens.Battlefield;
using SoltaVex.Citizens.Battlefield.Abilities;
using SoltaVex.Citizens.Battlefield.Models;
using SoltaVex.Citizens.Battlefield.Units;
using DunGen;
using pworld.Scripts;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// A prop tied to a SubUnit that exists for TimeRemaining.
    /// </summary>
    public class TimedProp
    {
        public string PropId;
        public GameObject Prop;
        public float TimeRemaining;
        public SubUnit Subunit;
    }
}
