/*
 * Holds a serializable list of Soldier entries, each pairing an integer Number with a UnitObject
 * reference.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.Resources;

namespace SoltaVex.Citizens.Cultures
{

    [Serializable]
    public class DebugArmy
    {
        public List<Soldier> Soldiers = new List<Soldier>();

        [Serializable]
        public class Soldier{
            public int Number;
            public UnitObject UnitObject;
        }
    }
}
