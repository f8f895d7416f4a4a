/*
 * Screen measure choices: pixel height or width, aspect ratio, its inverse, DPI, or five
 * static-method slots.
 */
using System;

namespace TheraBytes.BetterUi
{
    [Serializable]
    public enum ImpactMode
    {
        PixelHeight,
        PixelWidth,

        AspectRatio,
        InverseAspectRatio,

        Dpi,

        StaticMethod1,
        StaticMethod2,
        StaticMethod3,
        StaticMethod4,
        StaticMethod5
    }
}
