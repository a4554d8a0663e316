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
        /// <summary>
        /// Climbs four folders from the test output to the repository and descends into the stub's
        /// output for the same configuration; with output in tests/bin/Debug/net48 that is
        /// stubs/bin/Debug/net48/BurnHost.exe.
        /// </summary>
        private static readonly string Host = Path.GetFullPath(Path.Combine(BaseDir, "..", "..", "..", "..", "stubs", "bin", new DirectoryInfo(BaseDir).Parent.Name, "net48", "BurnHost.exe"));
        /// <summary>
        /// The default setup.xml shipped beside the BA; tests derive variants from it with Replace,
        /// so each replaced text must occur in it.
        /// </summary>
        public static readonly string SetupXml = System.IO.File.ReadAllText(Path.Combine(Path.GetDirectoryName(Host), "ba", "setup.xml"));

        private readonly TempDir m_dir = new TempDir();

        public string BundleFolder { get; }
        public string CacheFolder { get; }
        public string Log { get; private set; }
        public int ExitCode { get; private set; }

        public BurnRun(string setupXml = null)
        {
            BundleFolder = Path.Combine(m_dir.Path, "bundle");
            // ProgramData inside the temp folder is passed to the host as CommonAppDataFolder, so
            // the BA's cache files land here and not on the machine.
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
            // The host's own switches come first, and the CommonAppDataFolder assignment is quoted
            // as one argument. The test's arguments are joined with plain spaces, so each must
            // hold no space.
            string arguments = string.Format("\"{0}\" /log \"{1}\" /bundle \"{2}\" \"CommonAppDataFolder={3}\" {4}", Host, log, BundleFolder, Path.Combine(m_dir.Path, "ProgramData"), string.Join(" ", args));
            var start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Points Mono's registry emulation at the folder the test process uses too, so keys a
            // test creates are seen by the host.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = TestRegistry.Folder;
            var process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            Assert.True(process.WaitForExit(60000), "the stand-in did not end");
            Log = System.IO.File.ReadAllText(log) + output;
            // The full code comes from the log; e.g. 3010 is logged whole while the process status
            // keeps 3010 & 0xFF = 194, which the next line checks.
            ExitCode = int.Parse(Regex.Match(Log, @"Exit code: (-?\d+)").Groups[1].Value);
            Assert.Equal(ExitCode & 0xFF, process.ExitCode);
            return this;
        }

        public string Variable(string name)
        {
            // A variable may be set several times, so the last "Setting" line wins; null means it
            // was never set.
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
                // The BA sets each package's _Install variable, which the host reads when
                // planning; here Driver is selected and DriverExtension is not.
                Assert.Equal("1", burn.Variable("Driver_Install"));
                Assert.Equal("0", burn.Variable("DriverExtension_Install"));
                string cache = Path.Combine(burn.CacheFolder, "InstalledInfs.xml");
                // The log path is kept unformatted as [WixBundleLog_Driver] in the variable, and
                // the INF path sits in single quotes inside double quotes.
                string common = "-l \"[WixBundleLog_Driver]\" -ic \"" + cache + "\" -pi \"Driver\" -f \"'" + Path.Combine("Components", "Driver", "driver.inf") + "'\"";
                Assert.Equal("-i " + common, burn.Variable("Driver_InstallCommand"));
                Assert.Equal("-r " + common, burn.Variable("Driver_RepairCommand"));
                // No uninstall command is set for a plain install.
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
                // An INF placed under Extensions beside the bundle makes the extension
                // installable. -drymode is no host switch, so it reaches the BA's command line and
                // is appended to each package command.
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
                // The host sets ProcessorArchitecture to 9 on a 64-bit OS; the command line value
                // 0 overrides it, so an x64-only package is left out.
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
            // Each case breaks one setting; the run must end with 1603 and the message, before any
            // OnBurnEvent_ApplyBegin line is logged. Dropping the root's closing tag makes the
            // file unreadable.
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
            // 1 is an accepted SkipBlockExtensions value, unlike the 2 refused above.
            using (var burn = new BurnRun(BurnRun.SetupXml.Replace("</SetupFlags>", "<SkipBlockExtensions>1</SkipBlockExtensions></SetupFlags>")).Run("/quiet"))
            {
                Assert.Equal(0, burn.ExitCode);
            }
        }
    }

    public class InstalledBundleTests
    {
        private static BurnRun Installed(string mode = "Full")
        {
            var burn = new BurnRun(BurnRun.SetupXml.Replace(">Full<", ">" + mode + "<"));
            // A cache file listing both INFs makes them read as installed; the mode is edited into
            // setup.xml first.
            burn.File(Path.Combine(burn.CacheFolder, "InstalledInfs.xml"), "<Infs><Inf><ID>Driver</ID><Name>driver.inf</Name><PublishedName>oem1.inf</PublishedName></Inf>" +
                "<Inf><ID>DriverExtension</ID><Name>extension.inf</Name><PublishedName>oem2.inf</PublishedName></Inf></Infs>");
            return burn;
        }

        [Fact]
        public void RepairFollowsTheCacheFile()
        {
            using (var burn = Installed().Run("/quiet", "/repair", "WixBundleInstalled=1"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Equal("1", burn.Variable("Driver_Installed"));
                Assert.Equal("1", burn.Variable("DriverExtension_Installed"));
                Assert.Contains("Executing package Driver, action Repair: -r -l", burn.Log);
            }
        }

        [Fact]
        public void AQuietRunOnAnInstalledBundleRepairs()
        {
            // WixBundleInstalled=1 overrides the host's 0, and a quiet run with no action switch
            // then plans Repair.
            using (var burn = Installed().Run("/quiet", "WixBundleInstalled=1"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Contains("Planning action Repair", burn.Log);
            }
        }

        [Fact]
        public void AnExtensionInNoModeIsNotRepaired()
        {
            // In DriverOnly mode the extension reads as not installed, even though the cache file
            // lists it.
            using (var burn = Installed("DriverOnly").Run("/quiet", "/repair", "WixBundleInstalled=1"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Equal("0", burn.Variable("DriverExtension_Installed"));
                Assert.DoesNotContain("Executing package DriverExtension", burn.Log);
            }
        }

        [Fact]
        public void UninstallRemovesInfsOnlyWithUninstallAll()
        {
            // /uninstall alone sets no uninstall command, so the host logs the Driver step with an
            // empty command.
            using (var burn = Installed().Run("/quiet", "/uninstall", "WixBundleInstalled=1"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Null(burn.Variable("Driver_UninstallCommand"));
                Assert.Matches(@"Executing package Driver, action Uninstall: *\r?\n", burn.Log);
            }
            // The BA argument -uninstallall plans Uninstall even without WixBundleInstalled=1 and
            // sets the -u command.
            using (var burn = Installed().Run("/quiet", "-uninstallall"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Contains("Planning action Uninstall", burn.Log);
                Assert.StartsWith("-u -l", burn.Variable("Driver_UninstallCommand"));
                Assert.Contains("Executing package Driver, action Uninstall: -u -l", burn.Log);
            }
        }
    }

    public class RelatedBundleTests
    {
        private const string Related = "{11111111-2222-3333-4444-555555555555}";

        [Theory]
        [InlineData("2.0.0.0", 101, "A newer version of this software is already installed.")]
        [InlineData("1.0.0.0", 102, "Drivers is already installed in this version")]
        public void ANewerOrSameBundleBlocks(string version, int exitCode, string message)
        {
            using (var burn = new BurnRun().Run("/quiet", "/related", Related + ":" + version, "WixBundleName=Drivers"))
            {
                Assert.Equal(exitCode, burn.ExitCode);
                Assert.Contains(message, burn.Log);
                Assert.DoesNotContain("Planning action", burn.Log);
            }
        }

        [Fact]
        public void AnOlderBundleIsUpgraded()
        {
            using (var burn = new BurnRun().Run("/quiet", "/related", Related + ":0.9.0.0"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Contains("Removing related bundle " + Related, burn.Log);
            }
        }
    }

    public class RebootAndFailureTests
    {
        private const string Related = "{11111111-2222-3333-4444-555555555555}";

        [Fact]
        public void APackageThatNeedsARestartGives3010()
        {
            // A package that completes with RestartRequired makes the run end with 3010.
            using (var burn = new BurnRun().Run("/quiet", "/restart", "Driver"))
            {
                Assert.Equal(3010, burn.ExitCode);
            }
        }

        [Fact]
        public void APendingRebootBlocksUnlessIgnored()
        {
            // The key lives in the Mono registry under TestRegistry.Folder, which must be set so
            // the host reads the same store; finally deletes it so later tests see no pending
            // reboot.
            string key = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + Related + ".RebootRequired";
            Assert.NotNull(TestRegistry.Folder);
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key).Close();
            try
            {
                using (var burn = new BurnRun().Run("/quiet", "/related", Related + ":0.9.0.0"))
                {
                    // A pending reboot blocks the upgrade with 350; with -ignorereboot the run
                    // goes on, executes Driver and ends with 3010.
                    Assert.Equal(350, burn.ExitCode);
                    Assert.Contains("A restart is pending from an earlier installation", burn.Log);
                }
                using (var burn = new BurnRun().Run("/quiet", "/related", Related + ":0.9.0.0", "-ignorereboot"))
                {
                    Assert.Equal(3010, burn.ExitCode);
                    Assert.Contains("Executing package Driver", burn.Log);
                }
            }
            finally
            {
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKey(key);
            }
        }

        [Theory]
        [InlineData("/fail Driver", 1603, "A fatal error occurred during installation.")]
        [InlineData("/failelevation", 1604, "could not get the administrator rights")]
        public void AFailureEndsTheRun(string failure, int exitCode, string message)
        {
            // The failure text is split into arguments: "/fail Driver" fails that package, giving
            // 1603, and "/failelevation" fails elevation, giving 1604.
            using (var burn = new BurnRun().Run(("/quiet " + failure).Split(' ')))
            {
                Assert.Equal(exitCode, burn.ExitCode);
                Assert.Contains(message, burn.Log);
            }
        }

        [Fact]
        public void ModeWithoutAnInstallablePackageBlocks()
        {
            // ExtensionOnly mode with no extension.inf beside the bundle leaves nothing
            // installable, and the run ends with 1603.
            using (var burn = new BurnRun(BurnRun.SetupXml.Replace(">Full<", ">ExtensionOnly<")).Run("/quiet"))
            {
                Assert.Equal(1603, burn.ExitCode);
                Assert.Contains("No INF is set for installation", burn.Log);
            }
        }

        [Fact]
        public void HelpLogsTheHelpText()
        {
            // /help logs the help text and executes nothing; on an installed bundle a Help plan is
            // logged as well.
            using (var burn = new BurnRun().Run("/quiet", "/help"))
            {
                Assert.Equal(0, burn.ExitCode);
                Assert.Contains("/log log.txt - log to a specific file", burn.Log);
                Assert.DoesNotContain("Executing package", burn.Log);
            }
            using (var burn = new BurnRun().Run("/quiet", "/help", "WixBundleInstalled=1"))
            {
                Assert.Contains("/log log.txt - log to a specific file", burn.Log);
                Assert.Contains("Planning action Help", burn.Log);
            }
        }

        [Fact]
        public void CacheAndExecuteStepsAreLogged()
        {
            using (var burn = new BurnRun().Run("/quiet"))
            {
                // CachePayloads=2 is the host's count of Driver's payloads in
                // BootstrapperApplicationData.xml; OverallPercentage=100 means Driver is the last
                // planned package, as (i + 1) * 100 / planned.Count reaches 100 only there.
                foreach (string step in new[] { "CachePackageBegin: CachePayloads=2, PackageCacheSize=0, PackageId=Driver", "CacheVerifyComplete: PackageId=Driver",
                    "CachePackageComplete: PackageId=Driver", "ExecutePackageBegin: PackageId=Driver", "ExecuteProgress: OverallPercentage=100, PackageId=Driver",
                    "ExecutePackageComplete: PackageId=Driver, Restart=None" })
                {
                    Assert.Contains("OnBurnEvent_" + step, burn.Log);
                }
            }
        }
    }
}
