/*
 * Adds an IsScreenType check on top of the IsActive flag.
 */
namespace TheraBytes.BetterUi
{
    public interface IScreenTypeCheck : IIsActive
    {
        bool IsScreenType();
    }
}
