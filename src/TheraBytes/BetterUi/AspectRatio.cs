using System;

namespace TheraBytes.BetterUi
{
    /// <summary>
    /// Members run from 21:9 portrait to 21:9 landscape, with _ between the two groups. Keep new
    /// ratios in that order.
    /// </summary>
    [Serializable]
    public enum AspectRatio
    {
        Portrait21To9,
        Portrait16To9,
        Portrait5To3,

        Portrait16To10,
        Portrait3To2,

        Portrait4To3,
        Portrait5To4,

        _,  // ...as a marker for the divider, not a real size value...

        Landscape5To4,
        Landscape4To3,
        Landscape3To2,

        Landscape16To10,

        Landscape5To3,
        Landscape16To9,
        Landscape21To9
    }
}
