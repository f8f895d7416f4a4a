using System;
using System.Collections.Generic;

namespace Unity.Cloud.UserReporting.Client
{
    // This interface allows the UserReportingClient to operate on both .NET 3.5-capable Unity runtimes and .NET
    // 4.5-capable Unity runtimes. The UserReportingClient does not do anything directly using platform-specific APIs.
    public interface IUserReportingPlatform
    {
        T DeserializeJson<T>(string json);

        IDictionary<string, string> GetDeviceMetadata();

        void ModifyUserReport(UserReport userReport);

        void OnEndOfFrame(UserReportingClient client);

        /// <summary>
        /// progressCallback receives two floats. callback receives a success flag and the response
        /// bytes.
        /// </summary>
        void Post(string endpoint, string contentType, byte[] content, Action<float, float> progressCallback, Action<bool, byte[]> callback);

        /// <summary>
        /// Runs the task, then passes its result to the callback.
        /// </summary>
        void RunTask(Func<object> task, Action<object> callback);

        void SendAnalyticsEvent(string eventName, Dictionary<string, object> eventData);

        string SerializeJson(object instance);

        /// <summary>
        /// The callback receives the frame number along with the image bytes, so results can be
        /// matched to requests.
        /// </summary>
        void TakeScreenshot(int frameNumber, int maximumWidth, int maximumHeight, object source, Action<int, byte[]> callback);

        void Update(UserReportingClient client);
    }
}
