/*
 * Runs a full upgrade against a Python stub unit on localhost, started with a fresh root folder
 * and the login it accepts. It runs three upgrades in turn: one with a wrong password, one that
 * completes, and one that fails on a missing Modbus jar. It then checks the files the stub
 * received and the log lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace cinema_series3_upgrade.Tests
{
    public class Series4UpgradeTests
    {
        [Fact]
        public void DoUpgradeSetsUpTheUnitWithTheTypedLogin()
        {
            // The stub stores the unit's files under this fresh folder, and the test reads the
            // uploads back from it.
            String root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            String stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/series4_unit.py"));
            // The arguments are the root folder, then the username and password the stub accepts.
            Process unit = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{stub}\" \"{root}\" operator secret") { UseShellExecute = false });
            try
            {
                // Process.Start returns before the stub listens, so no upgrade is tried until port
                // 21 accepts a connection.
                WaitForPort(21);
                // The jars are taken from beside the exe, which in a test run is the test host's
                // folder: Cinema's is put there, Modbus's is not.
                String cinemaJar = Path.Combine(Application.StartupPath, "Cinema-2.5.3.jar");
                // Overwrite is allowed so a jar left by an earlier run does not make the copy
                // fail.
                File.Copy(Path.Combine(Path.GetDirectoryName(stub), "Cinema-2.5.3.jar"), cinemaJar, true);
                StringBuilder log = new StringBuilder();
                // A wrong login stops the upgrade before its first step.
                Assert.Throws<IOException>(() => Upgrade(Backups.Process("[MODBUS]\r\nEnabled=false\r\n"), "wrong", log));
                // An empty log shows the login is checked before any step writes to the log.
                Assert.Equal("", log.ToString());

                Series3Backup backup = new Series3Backup(Backups.Create(
                    "flash/jnior.ini", "[Device]\r\nName=S3\r\n[IpConfig]\r\nIPAddress=10.0.0.5\r\n[MODBUS]\r\nEnabled=false\r\n",
                    "macro.csv", "macro content",
                    "devices.csv", "devices content"));
                backup.Process();
                Upgrade(backup, "secret", log);

                // config.ini and ip.ini land in temp/, the CSV files at the root, and the Cinema
                // jar as flash/Cinema.jar.
                String config = File.ReadAllText(Path.Combine(root, "temp/config.ini"));
                Assert.DoesNotContain("[IpConfig]", config);
                Assert.Contains("[MODBUS]", config);
                Assert.Equal(new[] { "[IpConfig]", "IPAddress=10.0.0.5" }, File.ReadAllLines(Path.Combine(root, "temp/ip.ini")));
                Assert.Equal("macro content", File.ReadAllText(Path.Combine(root, "macro.csv")));
                Assert.Equal("devices content", File.ReadAllText(Path.Combine(root, "devices.csv")));
                Assert.Equal(File.ReadAllText(cinemaJar), File.ReadAllText(Path.Combine(root, "flash/Cinema.jar")));
                // After IpConfig is split off, config.ini keeps two keys, Name=S3 and
                // Enabled=false, hence "2 keys".
                Assert.Contains("2 keys ingested from temp/config.ini", log.ToString());
                Assert.Contains("MODBUS NOT required", log.ToString());
                // With Enabled=false no Modbus jar is uploaded.
                Assert.False(File.Exists(Path.Combine(root, "flash/Modbus.jar")));
                Assert.Contains("Reboot Complete", log.ToString());

                // A backup with no devices file skips that upload; the missing Modbus jar stops the upgrade.
                backup = new Series3Backup(Backups.Create("flash/jnior.ini", "[MODBUS]\r\nEnabled=true\r\n", "macro.csv", "m"));
                backup.Process();
                log.Clear();
                // Enabled=true needs Modbus.jar beside the exe, and the test never puts it there.
                Assert.Throws<FileNotFoundException>(() => Upgrade(backup, "secret", log));
                // The upgrade stops before its reboot step.
                Assert.DoesNotContain("Send Reboot", log.ToString());
            }
            finally
            {
                // Runs even when an assertion fails, so the stub stops and frees port 21.
                unit.Kill();
                unit.WaitForExit();
            }
        }

        private static void Upgrade(Series3Backup backup, String password, StringBuilder log)
        {
            using (Series4Upgrade upgrade = new Series4Upgrade("127.0.0.1", "operator", password))
            {
                // The handler runs on the calling thread, so the StringBuilder is filled before
                // DoUpgrade returns.
                upgrade.AppendToLog += text => log.AppendLine(text);
                upgrade.DoUpgrade(backup);
            }
        }

        private static void WaitForPort(int port)
        {
            // The attempt < 50 filter lets the 51st failure escape, so the wait gives up after 50
            // pauses of 200 ms, about 10 seconds.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    // The connection is closed at once; it only proves the port is listening.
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
