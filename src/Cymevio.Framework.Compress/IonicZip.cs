using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace Cymevio.Framework.Compress
{
    // Entry-level access to a zip archive through DotNetZip; every call opens and closes the file.
    public class IonicZip : IDisposable
    {
        private static string EntryName(string entryName, string dirName)
        {
            return string.IsNullOrEmpty(dirName) ? entryName : dirName + "/" + entryName;
        }

        // Adds or replaces one entry; a missing archive is created.
        public void SaveFile(string zipPath, string entryName, string dirName, Stream data)
        {
            var ms = new MemoryStream();
            data.CopyTo(ms);
            using (var zip = File.Exists(zipPath) ? ZipFile.Read(zipPath) : new ZipFile(zipPath))
            {
                zip.UpdateEntry(EntryName(entryName, dirName), ms.ToArray());
                zip.Save();
            }
        }

        // Returns the entry's content in a MemoryStream at position 0; a missing entry throws.
        public Stream ExtractFile(string zipPath, string entryPath, string password)
        {
            using (var zip = ZipFile.Read(zipPath))
            {
                ZipEntry entry = zip[entryPath];
                if (entry == null) throw new FileNotFoundException("Entry not found in " + zipPath, entryPath);
                var ms = new MemoryStream();
                if (string.IsNullOrEmpty(password)) entry.Extract(ms);
                else entry.ExtractWithPassword(ms, password);
                ms.Position = 0;
                return ms;
            }
        }

        public void DropFile(string zipPath, string entryName, string dirName)
        {
            if (!File.Exists(zipPath)) return;
            using (var zip = ZipFile.Read(zipPath))
            {
                if (zip[EntryName(entryName, dirName)] == null) return;
                zip.RemoveEntry(EntryName(entryName, dirName));
                zip.Save();
            }
        }

        // Paths ("folder/name") of the files stored under folder.
        public IEnumerable<string> GetFiles(string zipPath, string folder)
        {
            if (!File.Exists(zipPath)) return new List<string>();
            using (var zip = ZipFile.Read(zipPath))
            {
                return zip.Entries.Where(e => !e.IsDirectory && e.FileName.StartsWith(folder + "/")).Select(e => e.FileName).ToList();
            }
        }

        public void Dispose() { }
    }
}
