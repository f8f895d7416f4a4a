/*
 * Four event levels ordered from Info to Error; Info is 0.
 */
namespace Unity.Cloud.UserReporting
{
    public enum UserReportEventLevel
    {
        Info,
        Success,
        Warning,
        Error
    }
}
