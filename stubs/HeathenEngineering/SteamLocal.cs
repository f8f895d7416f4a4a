// Stand-in for the Steam client service behind HeathenEngineering.SteamworksIntegration: the local user, the callback queue and the workshop folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace HeathenEngineering.SteamworksIntegration
{
    /// <summary>The one local user and this game's app id.</summary>
    internal static class SteamLocal
    {
        internal const ulong UserId = 76561197960265729UL;
        internal const uint AppId = 480;
    }

    /// <summary>Results wait here and are handed to their callbacks after LateUpdate of a later frame.</summary>
    internal static class SteamCallbacks
    {
        private static readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

        static SteamCallbacks()
        {
            EngineLoop.AfterLateUpdate += Run;
            EngineLoop.Resetting += queue.Clear;
        }

        internal static void Enqueue(Action action)
        {
            queue.Add((Time.frameCount, action));
        }

        private static void Run()
        {
            var due = queue.Where(e => e.frame < Time.frameCount).ToList();
            queue.RemoveAll(e => e.frame < Time.frameCount);
            foreach (var entry in due)
            {
                try
                {
                    entry.action();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }
    }

    /// <summary>
    /// The workshop: one folder a item under persistentDataPath/Workshop/&lt;id&gt;/ with the item's
    /// content in content/ and its fields in item.json.
    /// </summary>
    internal static class WorkshopStore
    {
        internal class ItemFile
        {
            public string title = "";
            public string description = "";
            public string metadata = "";
            public string preview = "";
            public bool subscribed;
            public DateTime updated;
        }

        private static string Root => Path.Combine(Application.persistentDataPath, "Workshop");

        private static string ItemPath(ulong id) => Path.Combine(Root, id.ToString(), "item.json");

        internal static string ContentPath(ulong id) => Path.Combine(Root, id.ToString(), "content");

        internal static ItemFile Read(ulong id)
        {
            return File.Exists(ItemPath(id)) ? JsonConvert.DeserializeObject<ItemFile>(File.ReadAllText(ItemPath(id))) : null;
        }

        internal static void Write(ulong id, ItemFile item)
        {
            File.WriteAllText(ItemPath(id), JsonConvert.SerializeObject(item, Formatting.Indented));
        }

        internal static IEnumerable<(ulong, ItemFile)> All()
        {
            if (!Directory.Exists(Root))
            {
                yield break;
            }
            foreach (string dir in Directory.GetDirectories(Root).OrderBy(d => d))
            {
                if (ulong.TryParse(Path.GetFileName(dir), out ulong id) && Read(id) is ItemFile item)
                {
                    yield return (id, item);
                }
            }
        }

        /// <summary>Makes a new item with the next free id and an empty content folder.</summary>
        internal static ulong Create()
        {
            ulong id = All().Select(p => p.Item1).DefaultIfEmpty(0UL).Max() + 1;
            Directory.CreateDirectory(ContentPath(id));
            Write(id, new ItemFile { updated = DateTime.UtcNow });
            return id;
        }

        internal static int ContentSize(ulong id)
        {
            var dir = new DirectoryInfo(ContentPath(id));
            return dir.Exists ? (int)dir.GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }

        /// <summary>Replaces the item's content with a copy of the folder (nothing to do when it is the item's own folder).</summary>
        internal static void CopyContent(ulong id, string source)
        {
            string target = Path.GetFullPath(ContentPath(id));
            source = Path.GetFullPath(source);
            if (string.Equals(source.TrimEnd(Path.DirectorySeparatorChar), target, StringComparison.Ordinal))
            {
                return;
            }
            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(target, Path.GetRelativePath(source, dir)));
            }
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Path.Combine(target, Path.GetRelativePath(source, file)));
            }
        }
    }
}
