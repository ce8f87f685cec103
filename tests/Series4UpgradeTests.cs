using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace cinema_series3_upgrade.Tests
{
    public class Series4UpgradeTests
    {
        [Fact]
        public void DoUpgradeSetsUpTheUnitWithTheTypedLogin()
        {
            String root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            String stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/series4_unit.py"));
            Process unit = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{stub}\" \"{root}\" operator secret") { UseShellExecute = false });
            try
            {
                WaitForPort(21);
                Series3Backup backup = new Series3Backup(Backups.Create(
                    "flash/jnior.ini", "[Device]\r\nName=S3\r\n[IpConfig]\r\nIPAddress=10.0.0.5\r\n[MODBUS]\r\nEnabled=false\r\n",
                    "macro.csv", "macro content",
                    "devices.csv", "devices content"));
                backup.Process();
                StringBuilder log = new StringBuilder();

                using (Series4Upgrade upgrade = new Series4Upgrade("127.0.0.1", "operator", "secret"))
                {
                    upgrade.AppendToLog += text => log.AppendLine(text);
                    upgrade.DoUpgrade(backup);
                }

                String config = File.ReadAllText(Path.Combine(root, "temp/config.ini"));
                Assert.DoesNotContain("[IpConfig]", config);
                Assert.Contains("[MODBUS]", config);
                Assert.Equal(new[] { "[IpConfig]", "IPAddress=10.0.0.5" }, File.ReadAllLines(Path.Combine(root, "temp/ip.ini")));
                Assert.Equal("macro content", File.ReadAllText(Path.Combine(root, "macro.csv")));
                Assert.Equal("devices content", File.ReadAllText(Path.Combine(root, "devices.csv")));
                Assert.Contains("2 keys ingested from temp/config.ini", log.ToString());
                Assert.Contains("MODBUS NOT required", log.ToString());
                Assert.False(File.Exists(Path.Combine(root, "flash/Modbus.jar")));
                Assert.Contains("Reboot Complete", log.ToString());
            }
            finally
            {
                unit.Kill();
                unit.WaitForExit();
            }
        }

        private static void WaitForPort(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }
}
