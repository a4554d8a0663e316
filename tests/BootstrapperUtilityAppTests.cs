/*
 * Tests the bootstrapper utility app's -preinstall and help paths, the command line parser and the
 * logger. The logger is the shared Logger.Instance, so the private Main wrapper clears its file
 * path around each run. PreInstall lays out a small bundle in a TempDir, runs the program with
 * fixed switches plus the test's package switches, and returns where the packages cache file
 * should be. Console output is read through ConsoleCapture, and files are checked after the run.
 */
using System.IO;
using System.Xml;
using BootstrapperUtilityApp;
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using Xunit;

namespace Tests
{
    public class BootstrapperUtilityAppTests
    {
        private static int Main(params string[] args)
        {
            // Logger.Instance is shared by every test, so its path is cleared before the run and
            // again in finally, even when Main throws; otherwise one run's log file would catch
            // another's lines.
            Logger.Instance.LogFilePath = null;
            try { return BootstrapperUtilityAppProgram.Main(args); }
            finally { Logger.Instance.LogFilePath = null; }
        }

        /// <summary>
        /// The test's package switches go between the cache folder and -pc; the returned cache path
        /// is computed, not checked, so a failed run still gives a path to test for absence.
        /// </summary>
        private static string PreInstall(TempDir dir, out int rc, params string[] packageArgs)
        {
            dir.File("bundle/Setup.exe", "exe");
            dir.File("bundle/Components/drv/a.inf", "inf");
            string cache = Path.Combine(dir.Path, "cache");
            var args = new System.Collections.Generic.List<string> { "-preinstall", "-b", dir.File("bundle/Setup.exe"), "-c", cache };
            args.AddRange(packageArgs);
            args.AddRange(new[] { "-pc", Path.Combine(cache, "InstalledPackages.xml"), "-l", dir.File("log.txt") });
            rc = Main(args.ToArray());
            return Path.Combine(cache, "InstalledPackages.xml");
        }

        [Fact]
        public void PreInstallCopiesTheBundleAndWritesThePackagesCache()
        {
            using (var dir = new TempDir())
            {
                // "-ip a,b" gives two INF packages in list order and "-mp m1" one MSI; the
                // bundle's Components folder is expected copied under the cache folder.
                string cacheFile = PreInstall(dir, out int rc, "-ip", "a,b", "-mp", "m1");

                Assert.Equal(0, rc);
                Assert.True(File.Exists(Path.Combine(dir.Path, "cache", "Components", "drv", "a.inf")));
                var doc = new XmlDocument();
                doc.Load(cacheFile);
                // The cache file must start with an XML declaration, not straight with the root
                // element.
                Assert.IsType<XmlDeclaration>(doc.FirstChild);
                Assert.Equal(2, doc.SelectNodes("/InstalledPackages/Packages/InfPackages/InfPackage").Count);
                Assert.Equal("b", doc.SelectSingleNode("/InstalledPackages/Packages/InfPackages/InfPackage[2]/@Id").Value);
                Assert.Equal("m1", doc.SelectSingleNode("/InstalledPackages/Packages/Msis/Msi/@Id").Value);
                Assert.Contains("Copy installer folder", File.ReadAllText(dir.File("log.txt")));
            }
        }

        [Fact]
        public void PreInstallLeavesOutTheEmptyContainer()
        {
            using (var dir = new TempDir())
            {
                var doc = new XmlDocument();
                doc.Load(PreInstall(dir, out int rc, "-mp", "m1"));
                Assert.Equal(0, rc);
                // With only MSIs given, the InfPackages container is not written at all, rather
                // than written empty.
                Assert.Null(doc.SelectSingleNode("//InfPackages"));
                Assert.NotNull(doc.SelectSingleNode("//Msis/Msi"));
            }
        }

        [Fact]
        public void PreInstallWithoutPackagesIsAMissingArgument()
        {
            using (var dir = new TempDir())
            {
                string cacheFile = PreInstall(dir, out int rc);
                // With no -ip or -mp the run refuses with MISSING_ARG, writes no cache file and
                // logs the reason to the -l file.
                Assert.Equal((int)ReturnCode.MISSING_ARG, rc);
                Assert.False(File.Exists(cacheFile));
                Assert.Contains("No MSI or INF detected", File.ReadAllText(dir.File("log.txt")));
            }
        }

        [Fact]
        public void WithoutLogPathTheErrorGoesToTheConsole()
        {
            int rc = 0;
            // Without -l the error cannot go to a log file, so it is expected on the console, with
            // return code 1.
            string output = ConsoleCapture.Run(() => rc = Main("-preinstall", "-b", "x"));
            Assert.Equal(1, rc);
            Assert.Contains("LogPath argument is missing (-l)", output);
        }

        [Fact]
        public void HelpPrintsEveryOption()
        {
            using (var dir = new TempDir())
            {
                int rc = -1;
                // Help still needs -l here; the text goes to the console and the run returns 0.
                string output = ConsoleCapture.Run(() => rc = Main("-h", "-l", dir.File("log.txt")));
                Assert.Equal(0, rc);
                Assert.Contains(BootstrapperUtilityAppDefs.PROGRAM_NAME, output);
                Assert.Contains("pre/post install actions", output);
                Assert.Contains("-pc | -packagescachepath", output);
                Assert.Contains("Packages cache file path", output);
            }
        }
    }

    public class CommandLineParserTests
    {
        /// <summary>
        /// Aliases are given as one string split on '|', so "h|help" answers to -h and -help.
        /// </summary>
        private static CommandLineParser Parser()
        {
            var parser = new CommandLineParser();
            parser.AddSwitch("help", "h|help", "Help");
            parser.AddValue("logPath", "l|logpath", "Log");
            return parser;
        }

        [Fact]
        public void AliasesMatchWithoutCaseAndEitherPrefix()
        {
            var parser = Parser();
            // Matching ignores case and accepts either a '/' or a '-' prefix, and a value option
            // takes the next argument.
            Assert.Equal(CommandLineParserReturnCode.SUCCESS, parser.Parse(new[] { "/HELP", "-LogPath", "/tmp/x.log" }));
            parser.IsSwitchSet("help", out bool isSet);
            Assert.True(isSet);
            Assert.Equal(CommandLineParserReturnCode.SUCCESS, parser.GetValue("logPath", out string value));
            Assert.Equal("/tmp/x.log", value);
        }

        [Fact]
        public void OptionsNotGivenAreNotFoundOrUnset()
        {
            var parser = Parser();
            parser.Parse(new string[0]);
            // An option not given reports NOT_FOUND with a null value; a switch not given reads as
            // unset.
            Assert.Equal(CommandLineParserReturnCode.NOT_FOUND, parser.GetValue("logPath", out string value));
            Assert.Null(value);
            parser.IsSwitchSet("help", out bool isSet);
            Assert.False(isSet);
        }

        [Fact]
        public void BadArgumentsAreRefused()
        {
            // A value option at the end, or followed by another option, is MISSING_VALUE; an
            // unregistered option is UNKNOWN_ARGUMENT; alias "H" clashes with "h" because aliases
            // compare without case.
            Assert.Equal(CommandLineParserReturnCode.MISSING_VALUE, Parser().Parse(new[] { "-l" }));
            Assert.Equal(CommandLineParserReturnCode.MISSING_VALUE, Parser().Parse(new[] { "-l", "-h" }));
            Assert.Equal(CommandLineParserReturnCode.UNKNOWN_ARGUMENT, Parser().Parse(new[] { "-x" }));
            Assert.Equal(CommandLineParserReturnCode.ALREADY_DEFINED, Parser().AddSwitch("other", "H", "clash"));
        }
    }

    public class LoggerTests
    {
        [Fact]
        public void LinesGoToTheFileOnceItIsSet()
        {
            using (var dir = new TempDir())
            {
                string path = dir.File("log.txt");
                Logger.Instance.LogFilePath = path;
                // Once a file path is set, nothing reaches the console, and the line has a
                // millisecond timestamp and LogLevel.E written as [ERROR].
                string console = ConsoleCapture.Run(() => Logger.Instance.Log(LogLevel.E, "disk full"));
                Logger.Instance.LogFilePath = null;
                Assert.Equal("", console);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[ERROR\] disk full", File.ReadAllText(path));
            }
        }
    }
}
