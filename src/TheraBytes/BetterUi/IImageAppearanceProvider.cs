/*
 * Contract for image appearance: coloring mode with a second color, a material type and effect,
 * and material property values read and written by integer index, plus SetMaterialDirty to mark
 * the material dirty.
 */
using UnityEngine;

namespace TheraBytes.BetterUi
{
    public interface IImageAppearanceProvider
    {
        ColorMode ColoringMode { get; }

        Color SecondColor { get; set; }
        Color color { get; set; }

        string MaterialType { get; set; }
        MaterialEffect MaterialEffect { get; set; }
        VertexMaterialData MaterialProperties { get; }
        Material material { get; }

        void SetMaterialProperty(int propertyIndex, float value);
        float GetMaterialPropertyValue(int propertyIndex);
        void SetMaterialDirty();
    }
}
