/*
 * Serializable fill choice: one color or a horizontal or vertical gradient.
 */
using System;

namespace TheraBytes.BetterUi
{
    [Serializable]
    public enum ColorMode
    {
        Color, HorizontalGradient, VerticalGradient
    }
}
