/*
 * Config collection contract: current config name, dirty marking and checking, and sorting.
 */
namespace TheraBytes.BetterUi
{
    public interface ISizeConfigCollection
    {
        string GetCurrentConfigName();

        void MarkDirty();
        bool IsDirty { get; }
        void Sort();
    }
}
