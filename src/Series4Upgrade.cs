/*
 * Moves a processed backup onto a target unit over two channels: FTP for file uploads and a telnet
 * session for registry and reboot commands. DoUpgrade drives the sequence. It splits the backup's
 * ini, uploads config.ini and has the unit ingest it, then uploads the Cinema jar and any macro
 * and devices files. It adds the Modbus jar when needed, uploads ip.ini, reboots and waits for the
 * unit to return. Progress and command output go through AppendToLog, and several calls invoke it
 * without a null check, so a subscriber must be attached first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace cinema_series3_upgrade
{
    internal class Series4Upgrade : IDisposable
    {
        private String _targetIpAddress;
        private String _username;
        private String _password;
        private JniorIni _jniorIni;

        public delegate void AppendToLogHandler(String text);

        public event AppendToLogHandler AppendToLog;

        /// <summary>
        /// Created by DoUpgrade, replaced by Reboot and closed by Dispose. IngestIni and the jar
        /// uploads need it to be connected.
        /// </summary>
        private TelnetClient _telnetClient = null;

        public Series4Upgrade(String targetIpAddress, String username, String password)
        {
            this._targetIpAddress = targetIpAddress;
            this._username = username;
            this._password = password;
        }

        /// <summary>
        /// Must run before UploadConfigIni and UploadIpIni, which read the split file paths from
        /// the JniorIni created here.
        /// </summary>
        public void ExtractIniFileInformation(String localFilePath)
        {
            this._jniorIni = new JniorIni(localFilePath);
            this._jniorIni.RemoveIpInformation();
        }

        public void UploadConfigIni()
        {
            AppendToLog("  Upload config.ini to temp directory");
            this.UploadFile(this._jniorIni.GetConfigIniPath(), "temp/config.ini");
            AppendToLog("  Ingest config.ini file");
            // The ingest runs on the uploaded temp copy. The text it returns is the command's
            // output, with the echo and the trailing prompt removed.
            String text = this.IngestIni("temp/config.ini");
            AppendToLog("      " + text);
        }

        public void UploadIpIni()
        {
            AppendToLog("  Upload ip.ini to temp directory");
            // Unlike config.ini, this file is only placed in temp, and no ingest command is sent
            // here.
            this.UploadFile(this._jniorIni.GetIpIniPath(), "temp/ip.ini");
        }

        public void UploadMacroFile(string localFilePath)
        {
            AppendToLog("  Upload macro file");
            String filename = System.IO.Path.GetFileName(localFilePath);
            this.UploadFile(localFilePath, filename);
        }

        public void UploadDevicesFile(string localFilePath)
        {
            AppendToLog("  Upload devices file");
            String filename = System.IO.Path.GetFileName(localFilePath);
            this.UploadFile(localFilePath, filename);
        }

        /// <summary>
        /// Returns true on success. Any failure is thrown, so that it stops the upgrade, except a
        /// cancelled request, which is reported as success.
        /// </summary>
        public bool UploadFile(String localFilePath, String remoteFilePath)
        {
            bool result = false;

            try
            {
                string ftpFullPath = "ftp://" + this._targetIpAddress + "/" + remoteFilePath;

                FtpWebRequest ftp = (FtpWebRequest)WebRequest.Create(new Uri(ftpFullPath));
                ftp.Method = WebRequestMethods.Ftp.UploadFile;
                ftp.Credentials = new NetworkCredential(this._username, this._password);
                // Passive binary mode with no keep-alive means each upload opens its own control
                // connection and sends the file bytes unchanged. The empty proxy sends the request
                // straight to the unit.
                ftp.UsePassive = true;
                ftp.UseBinary = true;
                ftp.KeepAlive = false;
                ftp.Timeout = 30000; // 30 seconds
                //disable proxy
                ftp.Proxy = GlobalProxySelection.GetEmptyWebProxy();

                using (Stream stream = ftp.GetRequestStream())
                using (System.IO.FileStream fs = new System.IO.FileStream(localFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    stream.WriteTimeout = ftp.Timeout;
                    Byte[] buffer = new Byte[8096];
                    int bytesRead = 0;
                    while (0 < (bytesRead = fs.Read(buffer, 0, buffer.Length)))
                    {
                        stream.Write(buffer, 0, bytesRead);
                        // Progress is cumulative after each chunk. Example: two 8096-byte chunks
                        // of a 20000-byte file log 16192 / 20000 = 81.0%. An empty file logs
                        // nothing, because the loop body never runs.
                        double progress = (double)fs.Position / fs.Length;
                        this.AppendToLog?.Invoke($"{fs.Position} / {fs.Length} = {progress:0.0%}");
                    }

                    fs.Close();
                    stream.Flush();
                    stream.Close();
                }
                result = true;
            }
            catch (Exception e)
            {
                if (e is WebException)
                {
                    WebException we = (WebException)e;
                    if (we.Status == WebExceptionStatus.RequestCanceled)
                    {
                        return true;
                    }
                }
                throw;
            }
            return result;
        }

        private void UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            double progress = (double)e.BytesSent / e.TotalBytesToSend;
            this.AppendToLog?.Invoke($"{e.BytesSent} / {e.TotalBytesToSend} = {progress:0.0%}");
        }

        internal String IngestIni(String remoteIni)
        {
            return _telnetClient.Execute($"registry -i {remoteIni}");
        }

        internal void DoUpgrade(Series3Backup series3Backup)
        {
            // An existing session is reused. After Reboot the field holds the new session, and
            // that is the one closed at the end.
            if (_telnetClient == null)
            {
                _telnetClient = new TelnetClient(this._targetIpAddress, this._username, this._password);
                _telnetClient.Connect();
            }

            AppendToLog("  Split jnior.ini file into config.ini and ip.ini");
            this.ExtractIniFileInformation(series3Backup.JniorIniFile);
            this.UploadConfigIni();
            this.UploadCinemaJar();
            // A backup without a root-level macro or devices file has none to upload.
            if (series3Backup.MacroFile != null)
            {
                this.UploadMacroFile(series3Backup.MacroFile);
            }
            if (series3Backup.DevicesFile != null)
            {
                this.UploadDevicesFile(series3Backup.DevicesFile);
            }
            this.ModbusCheck(series3Backup);
            this.UploadIpIni();
            this.Reboot();

            _telnetClient.Close();
        }

        private void ModbusCheck(Series3Backup series3Backup)
        {
            this.AppendToLog("  Checking if MODBUS required");
            // Reads the backup's extracted ini, so the backup must have been processed first.
            bool isModbusRequired = series3Backup.IsModbusEnabled();
            if (isModbusRequired)
            {
                this.UploadModbusJar();
            }
            else
            {
                this.AppendToLog("  MODBUS NOT required");
            }
        }

        private void UploadCinemaJar()
        {
            // The jar is taken from the startup directory and stored on the unit as
            // flash/Cinema.jar. The Run/Cinema registry key is set over telnet only after the
            // upload returns.
            String cinemaJar = Path.Combine(Application.StartupPath, "Cinema-2.5.3.jar");
            AppendToLog("  Upload Cinema.jar");
            this.UploadFile(cinemaJar, "flash/Cinema.jar");
            _telnetClient.Execute("reg Run/Cinema = Cinema");
        }

        private void UploadModbusJar()
        {
            this.AppendToLog("  Set Modbus run key");
            // Here the run key is set before the upload, the reverse of the Cinema order.
            this._telnetClient.Execute("reg Run/Modbus = Modbus");
            this.AppendToLog("  Upload Modbus.jar");
            String modbusJar = Path.Combine(Application.StartupPath, "ModbusServer-1.5.jar");
            this.UploadFile(modbusJar, "flash/Modbus.jar");
        }

        /// <summary>
        /// reboot -f drops the session, so the old client is closed. A new login is then tried once
        /// a second until the unit answers again, for up to two minutes.
        /// </summary>
        private void Reboot()
        {
            this.AppendToLog("  Send Reboot");
            String result;
            try
            {
                result = this._telnetClient.Execute("reboot -f");
            }
            catch (IOException e)
            {
                // The unit closes the session without a prompt.
                result = e.Message;
            }
            // The old session is closed and cleared, so the loop below runs until a new login
            // succeeds.
            this._telnetClient.Close();
            this._telnetClient = null;
            this.AppendToLog?.Invoke(result);
            // The filter swallows socket and IO errors only before the deadline. Once two minutes
            // have passed, the next failure escapes Reboot, and other exception types escape at
            // once.
            DateTime deadline = DateTime.Now.AddMinutes(2);
            while (_telnetClient == null)
            {
                Thread.Sleep(1000);
                _telnetClient = new TelnetClient(this._targetIpAddress, this._username, this._password);
                try
                {
                    _telnetClient.Connect();
                }
                catch (Exception e) when ((e is SocketException || e is IOException) && DateTime.Now < deadline)
                {
                    // Closing the failed client frees its socket before the next attempt. Setting
                    // the field to null keeps the loop running.
                    _telnetClient.Close();
                    _telnetClient = null;
                }
            }
            this.AppendToLog("  Reboot Complete");
        }

        public void Dispose()
        {
            if (_telnetClient != null)
            {
                // Closes whichever session is current, including one reopened by Reboot.
                _telnetClient.Close();
            }
        }
    }
}
