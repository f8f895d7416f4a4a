/*
 * Four appearance hints; Normal is 0 and so the default.
 */
namespace Unity.Cloud.UserReporting
{
    public enum UserReportAppearanceHint
    {
        Normal,
        Landscape,
        Portrait,
        Large
    }
}
