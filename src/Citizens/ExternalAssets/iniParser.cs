/*
 * Keeps one ini file's key=value pairs in memory as an ordered list of entries. Load clears the
 * list and passes each key line of the file through Set, and Save writes the list back out, so
 * every entry is added through Set. Set keeps each section's entries together, which lets Save
 * print one header per section. Get ignores sections and sees only what was last loaded or set.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SoltaVex.Citizens.ExternalAssets
{
    /// <summary>
    /// Reads and writes one ini file at a time under Application.persistentDataPath: [SECTION]
    /// lines, key=value lines and ";" comment lines. Keys are looked up without their section.
    /// </summary>
    public class iniParser
    {
        /// <summary>
        /// One key=value line, with the comment written on the line above it.
        /// </summary>
        class Entry
        {
            public string Section;
            public string Key;
            public string Value;
            public string Comment;
        }

        /// <summary>
        /// Kept in file order; Set inserts a new key just after the last entry of its section, so
        /// each section forms one unbroken run.
        /// </summary>
        readonly List<Entry> entries = new List<Entry>();

        string GetPath(IniFiles file)
        {
            switch (file)
            {
                case IniFiles.SETTINGS:
                    return Path.Combine(Application.persistentDataPath, "Settings.ini");
                case IniFiles.KEYBINDINGS:
                    return Path.Combine(Application.persistentDataPath, "KeyBindings.ini");
                default:
                    return Path.Combine(Application.persistentDataPath, "UserPrefs.ini");
            }
        }

        public bool DoesExist(IniFiles file)
        {
            return File.Exists(GetPath(file));
        }

        public void Clear()
        {
            entries.Clear();
        }

        public void Set(string section, string key, string value)
        {
            // Passing null means that updating an existing key through this overload drops its
            // comment, so Save then writes no comment line for it.
            Set(section, key, value, null);
        }

        /// <summary>
        /// Replaces the value of key in section, or adds the key at the end of that section.
        /// </summary>
        public void Set(string section, string key, string value, string comment)
        {
            // Index of the last entry seen in this section, or -1 when the section has none. For
            // example, with [A:x, A:y, B:z], Set("A", "w", ...) leaves last at 1 and inserts at 2,
            // giving [A:x, A:y, A:w, B:z], while Set("C", ...) appends to the end.
            int last = -1;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].Section != section)
                {
                    continue;
                }
                if (entries[i].Key == key)
                {
                    entries[i].Value = value;
                    entries[i].Comment = comment;
                    return;
                }
                last = i;
            }
            Entry entry = new Entry { Section = section, Key = key, Value = value, Comment = comment };
            if (last < 0)
            {
                entries.Add(entry);
            }
            else
            {
                entries.Insert(last + 1, entry);
            }
        }

        /// <summary>
        /// Value of the first entry with this key in any section, or "" when there is none.
        /// </summary>
        public string Get(string key)
        {
            // The first match in list order wins, so a key present in two sections always returns
            // the earlier section's value.
            foreach (Entry entry in entries)
            {
                if (entry.Key == key)
                {
                    return entry.Value;
                }
            }
            return string.Empty;
        }

        public void Save(IniFiles file)
        {
            List<string> lines = new List<string>();
            string section = null;
            foreach (Entry entry in entries)
            {
                // A header is written each time the section changes, with a blank line before
                // every header but the first. Keys loaded before any header have section "", which
                // is written as "[]" and read back as "".
                if (entry.Section != section)
                {
                    if (section != null)
                    {
                        lines.Add(string.Empty);
                    }
                    section = entry.Section;
                    lines.Add("[" + section + "]");
                }
                if (!string.IsNullOrEmpty(entry.Comment))
                {
                    lines.Add("; " + entry.Comment);
                }
                lines.Add(entry.Key + "=" + entry.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(GetPath(file)));
            File.WriteAllLines(GetPath(file), lines);
        }

        /// <summary>
        /// Replaces the entries with those of the file.
        /// </summary>
        public void Load(IniFiles file)
        {
            // Entries are cleared before the read, so a missing file, which makes ReadAllLines
            // throw, still leaves the parser empty. DoesExist can be checked first.
            entries.Clear();
            string section = string.Empty;
            // Pending comment for the next key. Of several comment lines in a row only the last is
            // kept, and a header or any other line drops it.
            string comment = null;
            foreach (string raw in File.ReadAllLines(GetPath(file)))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith(";") || line.StartsWith("#"))
                {
                    comment = line.Substring(1).Trim();
                }
                else if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    comment = null;
                }
                else
                {
                    // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c". A line
                    // with no '=', or one that starts with '=', is skipped.
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        // Going through Set means a key repeated in one section keeps its first
                        // position but takes the later line's value and comment.
                        Set(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim(), comment);
                    }
                    comment = null;
                }
            }
        }
    }
}
