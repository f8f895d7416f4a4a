/*
 * Exposes the padding and spacing size modifiers of a layout group.
 */
namespace TheraBytes.BetterUi
{
    public interface IBetterHorizontalOrVerticalLayoutGroup
    {
        MarginSizeModifier PaddingSizer { get; }
        FloatSizeModifier SpacingSizer { get; }
    }
}
