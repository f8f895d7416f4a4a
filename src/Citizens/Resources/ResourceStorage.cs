/*
 * Serializable enum of four resource storage pools; Main is the default.
 */
using System;

namespace SoltaVex.Citizens.Resources
{
    [Serializable]
    public enum ResourceStorage
    {
        Main,
        Flags,
        Catapults,
        Mana
    }
}
