/*
 * Status effect names as string constants; Parry here has no exclamation mark, unlike the
 * Localization constant of that name.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class StatusEffects
        { 
            public const string Stunned = "Stunned";
            public const string CounterAttack = "CounterAttack";
            public const string Parry = "Parry";

            public const string PhilisopherStone = "PhilisopherStone";
            
        }
    }
}
