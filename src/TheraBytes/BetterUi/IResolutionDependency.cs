/*
 * Single callback to run when the resolution changes.
 */
namespace TheraBytes.BetterUi
{
    public interface IResolutionDependency
    {
        void OnResolutionChanged();
    }
}
