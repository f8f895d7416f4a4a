/*
 * Damage type names as string constants, one for the player and one for enemies.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class DamageTypes
        {
            public const string StandardPlayer = "StandardPlayer";
            public const string StandardEnemy = "StandardEnemy";
        }
    }
}
