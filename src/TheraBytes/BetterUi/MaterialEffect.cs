/*
 * Serializable set of five blend effects, with Normal as the default.
 */
using System;

namespace TheraBytes.BetterUi
{
    [Serializable]
    public enum MaterialEffect
    {
        Normal, Additive, LinearDodge, Multiply, Overlay
    }
}
