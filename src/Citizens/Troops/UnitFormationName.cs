/*
 * Three formation names: one for heroes, one default each for humans and orcs.
 */
namespace SoltaVex.Citizens.Troops
{
    public enum UnitFormationName
    {
        Hero,
        HumanDefault,
        OrcDefault
    }
}
