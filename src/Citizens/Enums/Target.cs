/*
 * Three cast targets: self, a target flag or a position.
 */
namespace SoltaVex.Citizens.Enums
{
    public enum Target
    {
        CastOnSelf,
        CastOnTargetFlag,
        CastOnPosition
    }
}
