/*
 * Order names as string constants for garrison, movement, attack and aggro orders;
 * ReturnToPreAggroPosition names the position held before aggro.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class UnitOrders
        {

            public const string GoToGarrison = "GoToGarrison";
            public const string MoveToPosition = "MoveToPosition";
            public const string AttackEnemy = "AttackEnemy";
            public const string MoveAndAttack = "MoveAndAttack";
            public const string AggroAttack = "AggroAttack";
            public const string ReturnToPreAggroPosition = "ReturnToPreAggroPosition";
        }
    }
}
