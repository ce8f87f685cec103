using System;
using System.IO;

namespace cinema_series3_upgrade
{
    /// <summary>
    /// Reads values from an INI file. Section and key names match ignoring case.
    /// </summary>
    internal class IniFile
    {
        private String _path;

        public IniFile(String path)
        {
            this._path = path;
        }

        /// <summary>
        /// Returns the trimmed value of the key in the section, or "" when either is missing.
        /// </summary>
        public String Read(String key, String section)
        {
            String currentSection = null;
            foreach (String line in File.ReadAllLines(this._path))
            {
                String trimmed = line.Trim();
                if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                {
                    currentSection = trimmed.Substring(1, trimmed.Length - 2).Trim();
                }
                else if (String.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase))
                {
                    int equals = trimmed.IndexOf('=');
                    if (equals > 0 && String.Equals(trimmed.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return trimmed.Substring(equals + 1).Trim();
                    }
                }
            }
            return "";
        }
    }
}
