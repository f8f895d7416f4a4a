/*
 * At Start, archives the main save: it makes sure a SaveArchive folder exists under
 * persistentDataPath, prunes it with KeepCopies, then copies Saves_Main.json into it named by the
 * remaining file count plus one, so with 7 files the copy is named "8".
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

namespace SoltaVex.Citizens
{
    public class SaveCopy : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "SaveArchive"));
            var di = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "SaveArchive"));
            // Pruning runs before the listing, so after a prune leaves 2 files the new copy
            // becomes "3".
            KeepCopies();
            var files = di.GetFiles().ToList();

            if (File.Exists(Path.Combine(Application.persistentDataPath, "Saves_Main.json")))
            {
                string number = (files.Count + 1).ToString();
                // File.Copy without overwrite throws if a file of that name already exists.
                File.Copy(Path.Combine(Application.persistentDataPath, "Saves_Main.json"), Path.Combine(Application.persistentDataPath, "SaveArchive", number));
            }
        }

        void KeepCopies()
        {
            DirectoryInfo di = new DirectoryInfo(Path.Combine(Application.persistentDataPath, "SaveArchive"));
            // In number order, so the two kept below are never "1" or "2" themselves.
            List<FileInfo> files = di.GetFiles().OrderBy(f => f.Name.Length).ThenBy(f => f.Name).ToList();
            // Above 50 files, all but the two newest are deleted and those two are renamed to "1"
            // and "2".
            int maxLimit = 50;

            if (files.Count > maxLimit)
            {
                FileInfo file1 = files[files.Count - 1];
                FileInfo file2 = files[files.Count - 2];

                files.Remove(file1);
                files.Remove(file2);

                foreach (var item in files)
                {
                    item.Delete();
                }

                // The older of the two becomes "1" and the newest "2", each copied and then
                // deleted.
                file2.CopyTo(Path.Combine(Application.persistentDataPath, "SaveArchive", "1"));
                file2.Delete();
                file1.CopyTo(Path.Combine(Application.persistentDataPath, "SaveArchive", "2"));
                file1.Delete();
            }
        }
    }
}
