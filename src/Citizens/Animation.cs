/*
 * Holds animation names as compile-time string constants nested in the shared partial Strings
 * class, so callers write Strings.Animation.Walking instead of repeating the literal.
 */
using System;

namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Animation
        {
            public const String Walking = "Walking";
            public const String Attacking = "Attacking";
            public const String Idle = "Idle";
            public const String Die = "Die";
            public const String DeathType = "DeathType";
            public const String Play = "Play";
            public const String Cheer = "Cheer";            
            public const String Fire = "Fire";
        }
    }
}
