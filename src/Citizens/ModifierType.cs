/*
 * Five modifier categories; Range is 0 and so the default.
 */
namespace SoltaVex.Citizens
{
	public enum ModifierType
	{
		Range,
		Movement,
		DamageProtection,
		DamageAmplification,
        AttackSpeed
    }
}
