using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Text;
using Xunit;

// Series3Backup extracts into Application.StartupPath, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cinema_series3_upgrade.Tests
{
    internal static class Backups
    {
        /// <summary>
        /// Writes a backup zip with the given entries, as name and content pairs, in that order.
        /// </summary>
        public static String Create(params String[] entries)
        {
            String path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    zip.PutNextEntry(new ZipEntry(entries[i]));
                    Byte[] content = Encoding.ASCII.GetBytes(entries[i + 1]);
                    zip.Write(content, 0, content.Length);
                }
            }
            return path;
        }

        /// <summary>
        /// A processed backup with this jnior.ini and one macro and devices file.
        /// </summary>
        public static Series3Backup Process(String jniorIni)
        {
            Series3Backup backup = new Series3Backup(Create("flash/jnior.ini", jniorIni, "macro.csv", "m", "devices.csv", "d"));
            backup.Process();
            return backup;
        }
    }
}
