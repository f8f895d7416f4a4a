/*
 * Marks a value as percentile or flat; Percentile is 0, the default.
 */
namespace SoltaVex.Citizens.Enums
{
    public enum DataType
    {
        Percentile,
        FlatValue,
    }
}
