/*
 * Three gathering modes; Automatic is 0 and so the default.
 */
namespace Unity.Cloud.UserReporting.Client
{
    public enum MetricsGatheringMode
    {
        Automatic,
        Manual,
        Disabled
    }
}
