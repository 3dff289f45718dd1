// Stands in for Xceed's zip library (Xceed.Zip): the licence key property and QuickZip.Unzip,
// handed on to System.IO.Compression.ZipFile.
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Xceed.Zip
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    public static class QuickZip
    {
        /// <summary>
        /// Extracts the entries whose file name matches filter (wildcards * and ?) into folder,
        /// keeping their paths and overwriting files that are already there.
        /// </summary>
        public static void Unzip(string zipFileName, string destinationFolder, string filter)
        {
            var match = new Regex("^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            using (ZipArchive archive = ZipFile.OpenRead(zipFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.Name.Length == 0 || !match.IsMatch(entry.Name))
                        continue;
                    string target = Path.Combine(destinationFolder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
