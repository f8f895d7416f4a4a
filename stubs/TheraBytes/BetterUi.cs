// Stand-in for Better UI (TheraBytes): the types the interfaces in src/TheraBytes/BetterUi name.
namespace TheraBytes.BetterUi
{
    /// <summary>Resolution-dependent margin (four sides).</summary>
    public class MarginSizeModifier
    {
    }

    /// <summary>Resolution-dependent float.</summary>
    public class FloatSizeModifier
    {
    }

    /// <summary>A state transition of a UI element.</summary>
    public class Transitions
    {
    }

    /// <summary>Material property values of a graphic.</summary>
    public class VertexMaterialData
    {
    }
}
