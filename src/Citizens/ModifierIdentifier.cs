/*
 * Modifier source identifiers; Blacksmith's value is upper case, unlike Cheat's.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class ModifierIdentifier
        {
            public const string Cheat = "Cheat";
            public const string Blacksmith = "BLACKSMITH";
        }
    }
}
