// Stand-in for Crosstales.FB (File Browser): the dialogs return the path the host named with its pick command.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Crosstales.FB
{
    /// <summary>The file browser; each dialog returns NextPath once, "" when none was given (cancelled).</summary>
    public class FileBrowser
    {
        public static FileBrowser Instance { get; } = new FileBrowser();

        /// <summary>The file or folder the next dialog returns; the host's "pick" sets it.</summary>
        public static string NextPath = "";

        public string OpenSingleFolder(string title)
        {
            return Take(title);
        }

        /// <summary>Returns "" (cancelled) when the picked file has none of the extensions.</summary>
        public string OpenSingleFile(string title, string directory, string defaultName, params string[] extensions)
        {
            string path = Take(title);
            string ext = Path.GetExtension(path).TrimStart('.');
            if (path != "" && extensions != null && extensions.Length > 0 && !extensions.Any(e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase)))
            {
                Debug.Log("File browser: " + path + " is not one of " + string.Join(", ", extensions));
                return "";
            }
            return path;
        }

        private static string Take(string title)
        {
            string path = NextPath ?? "";
            NextPath = "";
            Debug.Log("File browser \"" + title + "\": " + (path == "" ? "cancelled" : path));
            return path;
        }
    }
}
