using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the BA under the Burn stand-in, as the README starts it, in a bundle folder of its own.
    /// </summary>
    public sealed class BurnRun : IDisposable
    {
        private static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Host = Path.GetFullPath(Path.Combine(BaseDir, "..", "..", "..", "..", "stubs", "bin", new DirectoryInfo(BaseDir).Parent.Name, "net48", "BurnHost.exe"));
        public static readonly string SetupXml = System.IO.File.ReadAllText(Path.Combine(Path.GetDirectoryName(Host), "ba", "setup.xml"));

        private readonly TempDir m_dir = new TempDir();

        public string BundleFolder { get; }
        public string CacheFolder { get; }
        public string Log { get; private set; }
        public int ExitCode { get; private set; }

        public BurnRun(string setupXml = null)
        {
            BundleFolder = Path.Combine(m_dir.Path, "bundle");
            CacheFolder = Path.Combine(m_dir.Path, "ProgramData", "{6B3B2F4C-3A52-4C7E-9F57-2D4C1B8E9A10}");
            m_dir.File("bundle/setup.xml", setupXml ?? SetupXml);
        }

        public string File(string name, string text = "") { return m_dir.File(name, text); }

        /// <summary>
        /// Starts the stand-in; the BA's exit code is read from the log, since a Linux exit status
        /// keeps only its low 8 bits.
        /// </summary>
        public BurnRun Run(params string[] args)
        {
            string log = Path.Combine(m_dir.Path, "bundle.log");
            string arguments = string.Format("\"{0}\" /log \"{1}\" /bundle \"{2}\" \"CommonAppDataFolder={3}\" {4}", Host, log, BundleFolder, Path.Combine(m_dir.Path, "ProgramData"), string.Join(" ", args));
            var process = Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            Assert.True(process.WaitForExit(60000), "the stand-in did not end");
            Log = System.IO.File.ReadAllText(log) + output;
            ExitCode = int.Parse(Regex.Match(Log, @"Exit code: (-?\d+)").Groups[1].Value);
            Assert.Equal(ExitCode & 0xFF, process.ExitCode);
            return this;
        }

        public string Variable(string name)
        {
            MatchCollection sets = Regex.Matches(Log, "Setting \\w+ variable '" + Regex.Escape(name) + "' to value '([^\\r\\n]*)'");
            return sets.Count == 0 ? null : sets[sets.Count - 1].Groups[1].Value;
        }

        public void Dispose() { m_dir.Dispose(); }
    }

    public class QuietInstallTests
    {
        [Fact]
        public void QuietInstallPlansAndAppliesTheSelectedPackages()
        {
            using (var burn = new BurnRun().Run("/quiet"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Equal("1", burn.Variable("Driver_Install"));
                Assert.Equal("0", burn.Variable("DriverExtension_Install"));
                string cache = Path.Combine(burn.CacheFolder, "InstalledInfs.xml");
                string common = "-l \"[WixBundleLog_Driver]\" -ic \"" + cache + "\" -pi \"Driver\" -f \"'" + Path.Combine("Components", "Driver", "driver.inf") + "'\"";
                Assert.Equal("-i " + common, burn.Variable("Driver_InstallCommand"));
                Assert.Equal("-r " + common, burn.Variable("Driver_RepairCommand"));
                Assert.Null(burn.Variable("Driver_UninstallCommand"));
                Assert.StartsWith("-preinstall -s \"" + Path.Combine(burn.BundleFolder, "setup.xml") + "\" -b \"" + Path.Combine(burn.BundleFolder, "Setup.exe") + "\"", burn.Variable("Pre_Install_InstallCommand"));
                Assert.Contains("Executing package Driver, action Install: -i -l \"", burn.Log);
                Assert.DoesNotContain("Executing package NetFx48Redist", burn.Log);
                Assert.DoesNotContain("Executing package DriverExtension", burn.Log);
            }
        }

        [Fact]
        public void PassiveDryRunInstallsTheExtensionFoundBesideTheBundle()
        {
            using (var burn = new BurnRun())
            {
                string extension = burn.File("bundle/Extensions/extension.inf");
                burn.Run("/passive", "-drymode");
                Assert.Equal(0, burn.ExitCode);
                Assert.EndsWith("-f \"'" + extension + "'\" -drymode", burn.Variable("DriverExtension_InstallCommand"));
                Assert.EndsWith(" -drymode", burn.Variable("Driver_InstallCommand"));
                Assert.Contains("Executing package DriverExtension, action Install", burn.Log);
            }
        }

        [Fact]
        public void APackageForAnotherArchitectureIsLeftOut()
        {
            using (var burn = new BurnRun(BurnRun.SetupXml.Replace(">Full<", ">ExtensionOnX64<")))
            {
                burn.File("bundle/Extensions/extension.inf");
                burn.Run("/quiet", "ProcessorArchitecture=0");
                Assert.Equal(0, burn.ExitCode);
                Assert.Equal("1", burn.Variable("Driver_Install"));
                Assert.Equal("0", burn.Variable("DriverExtension_Install"));
            }
        }
    }

    public class BundleSettingsTests
    {
        [Theory]
        [InlineData("<MinBatteryLevel>20</MinBatteryLevel>", "", "lacks: the minimum battery level")]
        [InlineData("<InstallationMode>Full</InstallationMode>", "", "lacks: the installation mode")]
        [InlineData(">20<", ">101<", "minimum battery level \"101\"")]
        [InlineData(">20<", ">low<", "minimum battery level \"low\"")]
        [InlineData(">10.0.17763<", ">ten<", "OS version \"ten\" in setup.xml is not a version")]
        [InlineData(">10.0.17763<", ">10.0.10240<", "may not be lower than 10.0.17763")]
        [InlineData(">Full<", ">Nope<", "installation mode \"Nope\"")]
        [InlineData("</SetupFlags>", "<SkipBlockExtensions>2</SkipBlockExtensions></SetupFlags>", "SkipBlockExtensions \"2\"")]
        [InlineData("SetupFlags>", "Flags>", "has no SetupFlags")]
        [InlineData("</PRIVEDEXInstallerSettings>", "", "could not be read")]
        public void AnInvalidSettingBlocksTheRun(string text, string replacement, string message)
        {
            using (var burn = new BurnRun(BurnRun.SetupXml.Replace(text, replacement)).Run("/quiet"))
            {
                Assert.Equal(1603, burn.ExitCode);
                Assert.Contains(message, burn.Log);
                Assert.DoesNotContain("OnBurnEvent_ApplyBegin", burn.Log);
            }
        }

        [Fact]
        public void SkipBlockExtensionsOneIsAccepted()
        {
            using (var burn = new BurnRun(BurnRun.SetupXml.Replace("</SetupFlags>", "<SkipBlockExtensions>1</SkipBlockExtensions></SetupFlags>")).Run("/quiet"))
            {
                Assert.Equal(0, burn.ExitCode);
            }
        }
    }
}
