/*
 * Screenshot output as raw data or PNG; Raw is 0.
 */
namespace Unity.Screenshots
{
    public enum ScreenshotType
    {
        Raw,
        Png
    }
}
