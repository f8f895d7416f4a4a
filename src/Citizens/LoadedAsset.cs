/*
 * Contract exposing one parameterless OnLoad hook that returns nothing.
 */
namespace SoltaVex.Citizens
{
    public interface LoadedAsset
    {
        void OnLoad();
    }
}
