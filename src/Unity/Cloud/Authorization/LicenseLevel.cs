/*
 * Levels spaced by ten from None at 0, so they compare by tier.
 */
namespace Unity.Cloud.Authorization
{
    public enum LicenseLevel {
        None = 0,
        Personal = 10,
        Plus = 20,
        Pro = 30
    }
}
