/*
 * Extracts up to three files from a zip backup archive into the executable's directory:
 * flash/jnior.ini and the first root-level macro and device CSV entries. Process must run before
 * the properties or IsModbusEnabled are used. It sets each property to the extracted local path,
 * or to null when no entry matched. Each lookup opens the archive again with a forward-only
 * ZipInputStream, so finding a name and extracting that entry are separate passes.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Windows.Forms;

namespace cinema_series3_upgrade
{
    internal class Series3Backup
    {
        private String _pathToBackup;

        public string JniorIniFile { get; private set; }
        public string MacroFile { get; private set; }
        public string DevicesFile { get; private set; }

        public Series3Backup(string pathToBackup)
        {
            this._pathToBackup = pathToBackup;
        }

        public string GetPath()
        {
            return this._pathToBackup;
        }

        internal void Process()
        {
            this.JniorIniFile = GetJniorIni();
            this.MacroFile = GetMacroFile();
            this.DevicesFile = GetDevicesFile();
        }

        private string GetJniorIni()
        {
            // The entry name must match exactly, so an archive without flash/jnior.ini leaves
            // JniorIniFile null.
            return ExtractFile("flash/jnior.ini");
        }

        private string GetMacroFile()
        {
            String macroInputName = null;
            
            using (ZipInputStream z = new ZipInputStream(File.Open(this._pathToBackup, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                ZipEntry n;

                while ((n = z.GetNextEntry()) != null)
                {
                    Console.WriteLine(n.Name);
                    // Only the first matching entry is used, and the name must start at the
                    // archive root, because "flash/macro.csv" does not start with "macro". With no
                    // match the name stays null and ExtractFile returns null.
                    if (n.Name.StartsWith("macro") && n.Name.EndsWith(".csv"))
                    {
                        macroInputName = n.Name;
                        break;
                    }
                }
            }

            return ExtractFile(macroInputName);
        }        
        
        private string GetDevicesFile()
        {
            String deviceInputName = null;
            
            using (ZipInputStream z = new ZipInputStream(File.Open(this._pathToBackup, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                ZipEntry n;

                while ((n = z.GetNextEntry()) != null)
                {
                    Console.WriteLine(n.Name);
                    // Same rule as the macro lookup: the first root-level name starting with
                    // device and ending in .csv, e.g. devices.csv, or null when there is none.
                    if (n.Name.StartsWith("device") && n.Name.EndsWith(".csv"))
                    {
                        deviceInputName = n.Name;
                        break;
                    }
                }
            }

            return ExtractFile(deviceInputName);
        }

        /// <summary>
        /// Walks every entry and compares names exactly, so a null name matches nothing and null is
        /// returned. A matching entry is written under its bare file name, so flash/jnior.ini
        /// becomes jnior.ini in the startup directory, replacing any existing file. The loop does
        /// not stop at a match, so if the archive holds duplicate names each one is written to the
        /// same path and the last one wins.
        /// </summary>
        private String ExtractFile(String remoteFileName)
        {
            String result = null;
            using (ZipInputStream z = new ZipInputStream(File.Open(this._pathToBackup, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                ZipEntry n;

                while ((n = z.GetNextEntry()) != null)
                {
                    Console.WriteLine(n.Name);
                    if (n.Name.Equals(remoteFileName))
                    {
                        result = System.IO.Path.Combine(Application.StartupPath, Path.GetFileName(n.Name));
                        using (FileStream f = File.Create(result))
                        {
                            int size;
                            byte[] buffer = new byte[2048];
                            // ZipInputStream.Read returns only the current entry's data and
                            // returns 0 at the end of that entry, so the copy stops at the entry
                            // boundary.
                            while ((size = z.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                f.Write(buffer, 0, size);
                            }
                        }
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// A missing or empty value counts as enabled. Boolean.Parse accepts true or false in any
        /// case, and any other text, such as yes, throws FormatException. JniorIniFile must already
        /// be set by Process.
        /// </summary>
        public bool IsModbusEnabled()
        {
            IniFile iniFile = new IniFile(this.JniorIniFile);
            String value = iniFile.Read("Enabled", "MODBUS");
            if (String.IsNullOrEmpty(value))
            {
                value = "true";
            }
            return Boolean.Parse(value);
        }
    }
}
