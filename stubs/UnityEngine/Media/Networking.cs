// Stand-in for UnityEngine.Networking (Unity web request module): requests for local files only (plain path or file:// URL), done at once.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>A request for a local file; SendWebRequest reads it at once.</summary>
    public class UnityWebRequest : IDisposable
    {
        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            downloadHandler = handler;
        }

        internal string url { get; }
        internal DownloadHandler downloadHandler { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }

        /// <summary>True when the file could not be read.</summary>
        public bool isNetworkError => error != null;

        /// <summary>Always false: there is no HTTP.</summary>
        public bool isHttpError => false;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try
            {
                downloadHandler.Receive(path, File.ReadAllBytes(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = "Cannot read file: " + e.Message;
            }
            isDone = true;
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The operation of a request (already done).</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    /// <summary>Receives the data of a request.</summary>
    public abstract class DownloadHandler
    {
        internal abstract void Receive(string path, byte[] data);
    }

    /// <summary>Turns the received WAV file into an AudioClip.</summary>
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioClip audioClip { get; private set; }

        internal override void Receive(string path, byte[] data) => audioClip = AudioClip.FromWav(Path.GetFileNameWithoutExtension(path), data);

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    /// <summary>Requests for media files.</summary>
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, new DownloadHandlerAudioClip());
    }
}
