/*
 * Checks Series3Backup and JniorIni against zips built by Backups: which entries are extracted,
 * how the Modbus flag is read from jnior.ini, and how the IpConfig section is split into its own
 * file. They also check that Program resolves the SharpZipLib assembly from inside the exe.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace cinema_series3_upgrade.Tests
{
    public class Series3BackupTests
    {
        [Fact]
        public void SharpZipLibIsLoadedFromTheExesResources()
        {
            // The handler is private, so it is found by name through reflection and invoked with a
            // null sender.
            MethodInfo handler = typeof(Program).GetMethod("CurrentDomain_AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
            // The request uses a full assembly name, so the handler must match on the simple name,
            // which is the only thing the assertion checks.
            Assembly loaded = (Assembly)handler.Invoke(null, new Object[] { null, new ResolveEventArgs("ICSharpCode.SharpZipLib, Version=1.3.2.0, Culture=neutral") });
            Assert.Equal("ICSharpCode.SharpZipLib", loaded.GetName().Name);
            // An unknown name gives null, which lets the runtime keep searching elsewhere.
            Assert.Null(handler.Invoke(null, new Object[] { null, new ResolveEventArgs("Other.Library") }));
        }

        [Fact]
        public void ProcessExtractsJniorIniAndTheFirstRootMacroAndDevicesFiles()
        {
            // The flash/ copies come first in the zip, yet only the root files are taken, and of
            // the two root macros only the first, macro_1.csv.
            String zip = Backups.Create(
                "flash/jnior.ini", "[MODBUS]\r\nEnabled=false\r\n",
                "flash/macro.csv", "not this one",
                "macro_1.csv", "macro one",
                "macro_2.csv", "macro two",
                "flash/devices.csv", "not this one",
                "devices_1.csv", "devices one");
            Series3Backup backup = new Series3Backup(zip);

            backup.Process();

            // The extracted jnior.ini keeps its content exactly, CRLF line ends included.
            Assert.Equal("[MODBUS]\r\nEnabled=false\r\n", File.ReadAllText(backup.JniorIniFile));
            Assert.Equal("macro_1.csv", Path.GetFileName(backup.MacroFile));
            Assert.Equal("macro one", File.ReadAllText(backup.MacroFile));
            Assert.Equal("devices one", File.ReadAllText(backup.DevicesFile));

            // A backup whose only devices file is under flash/ gives null for both paths instead
            // of throwing.
            backup = new Series3Backup(Backups.Create("flash/jnior.ini", "", "flash/devices.csv", "not this one"));
            backup.Process();
            Assert.Null(backup.MacroFile);
            Assert.Null(backup.DevicesFile);
        }

        [Fact]
        public void ModbusIsEnabledUnlessTheIniSaysFalse()
        {
            // Spaces around '=' and the case of the section, key and value do not change the
            // result.
            Assert.False(Backups.Process("[MODBUS]\r\nEnabled = false\r\n").IsModbusEnabled());
            Assert.False(Backups.Process("[modbus]\r\nenabled=False\r\n").IsModbusEnabled());
            // Enabled=false in another section is ignored; only the MODBUS section counts.
            Assert.True(Backups.Process("[MODBUS]\r\nEnabled=true\r\n[Other]\r\nEnabled=false\r\n").IsModbusEnabled());
            // With no Enabled key at all, Modbus counts as enabled.
            Assert.True(Backups.Process("[MODBUS]\r\nPort=502\r\n").IsModbusEnabled());
        }

        [Fact]
        public void RemoveIpInformationSplitsTheIpConfigSectionIntoIpIni()
        {
            String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, "jnior.ini"), new[] { "; header", "[Device]", "Name=S3", "[IpConfig]", "IPAddress=10.0.0.5", "[MODBUS]", "Enabled=true" });
            JniorIni jniorIni = new JniorIni(Path.Combine(dir, "jnior.ini"));

            jniorIni.RemoveIpInformation();

            // Everything outside IpConfig stays in order, header comment included; the IpConfig
            // section ends at the next section header.
            Assert.Equal(new[] { "; header", "[Device]", "Name=S3", "[MODBUS]", "Enabled=true" }, File.ReadAllLines(jniorIni.GetConfigIniPath()));
            // ip.ini is written beside jnior.ini and holds the section header and its lines.
            Assert.Equal(new[] { "[IpConfig]", "IPAddress=10.0.0.5" }, File.ReadAllLines(Path.Combine(dir, "ip.ini")));
        }
    }
}
