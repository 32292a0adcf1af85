using System.IO;
using System.Linq;

namespace Cymevio.Common.IO
{
    public static class FileUtility
    {
        public static string ReadFile(string path)
        {
            return File.ReadAllText(path);
        }

        // Drops characters that Windows forbids in file names; '_' and all others are kept.
        public static string RemoveInvalidChars(string name)
        {
            return new string((name ?? "").Where(c => c >= 32 && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray());
        }
    }
}
