using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Transform and GameObject kept in properties, so hot paths skip the engine lookups.
    /// </summary>
    public interface CachedComponents
    {
        Transform CachedTransform { get; set; }
        GameObject CachedGameObject { get; set; }
    }
}
