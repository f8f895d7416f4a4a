// Stand-in for Unity Cloud User Reporting: the types src/Unity/Cloud/UserReporting/Client/IUserReportingPlatform.cs names.
namespace Unity.Cloud.UserReporting
{
    /// <summary>A user report.</summary>
    public class UserReport
    {
    }
}

namespace Unity.Cloud.UserReporting.Client
{
    /// <summary>The user reporting client.</summary>
    public class UserReportingClient
    {
    }
}
