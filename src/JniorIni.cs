/*
 * Splits an INI file into two files in the same directory: the [IpConfig] section goes to ip.ini
 * and all other lines go to config.ini. RemoveIpInformation must run before either getter, because
 * both paths stay null until it sets them.
 */
using System;

namespace cinema_series3_upgrade
{
    class JniorIni
    {
        private string _originalIniPath;
        private string _configIniPath;
        private string _ipIniPath;

        public JniorIni(string originalIniPath)
        {
            this._originalIniPath = originalIniPath;

        }

        public string GetConfigIniPath()
        {
            return this._configIniPath;
        }

        public string GetIpIniPath()
        {
            return this._ipIniPath;
        }

        /// <summary>
        /// A flag turns on at a line exactly equal to [IpConfig] and turns off at any other line
        /// starting with [. The header itself and every line up to the next section therefore go to
        /// ip.ini. Example: lines [A], x, [IpConfig], y, [B] give config.ini [A], x, [B] and ip.ini
        /// [IpConfig], y.
        /// </summary>
        public void RemoveIpInformation()
        {
            String targetDir = System.IO.Path.GetDirectoryName(this._originalIniPath);
            Boolean writingIp = false;
            this._configIniPath = System.IO.Path.Combine(targetDir, "config.ini");
            this._ipIniPath = System.IO.Path.Combine(targetDir, "ip.ini");
            using (System.IO.StreamReader src = new System.IO.StreamReader(new System.IO.FileStream(this._originalIniPath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            using (System.IO.StreamWriter dst = new System.IO.StreamWriter(new System.IO.FileStream(this._configIniPath, System.IO.FileMode.Create, System.IO.FileAccess.Write)))
            using (System.IO.StreamWriter ip = new System.IO.StreamWriter(new System.IO.FileStream(this._ipIniPath, System.IO.FileMode.Create, System.IO.FileAccess.Write)))
            {
                String line;
                while ((line = src.ReadLine()) != null)
                {
                    // The match is whole-line and case sensitive, so a header with other casing or
                    // surrounding spaces stays in config.ini.
                    if ("[IpConfig]".Equals(line))
                    {
                        writingIp = true;
                    }
                    else if (line.StartsWith("["))
                    {
                        writingIp = false;
                    }
                    if (writingIp)
                    {
                        ip.WriteLine(line);
                    }
                    else
                    {
                        dst.WriteLine(line);
                    }
                }
            }
        }
    }
}
