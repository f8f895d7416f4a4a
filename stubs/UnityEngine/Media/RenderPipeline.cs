// Stand-in for UnityEngine.Rendering and UnityEngine.Rendering.Universal (render pipeline packages): volumes, their profiles and decal projectors as kept values.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>Mesh index size.</summary>
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }

    /// <summary>A Dictionary usable as a serialised field.</summary>
    public class SerializedDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }

    /// <summary>Base of the settings a volume profile holds.</summary>
    public abstract class VolumeComponent : ScriptableObject
    {
    }

    /// <summary>A set of volume components.</summary>
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.Find(c => c is T) as T;
            return component != null;
        }
    }

    /// <summary>A post-processing volume with its profile.</summary>
    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>Colour grading settings of a volume profile.</summary>
    public class ColorAdjustments : VolumeComponent
    {
    }

    /// <summary>Projects a decal; only its fade is kept.</summary>
    public class DecalProjector : Behaviour
    {
        public float fadeFactor { get; set; } = 1f;
    }
}
