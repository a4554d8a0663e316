/*
 * Entry point for a console tool that runs pre-install or post-install actions for an INF
 * installer. Main calls ParseCMD to register every switch and value on a CommandLineParser and
 * parse the arguments. It then prints help when -h is given or there are no arguments, requires a
 * log path and points the shared Logger at it. Next it builds a BootstrapperUtilityApp from the
 * parser, the logger and a file system wrapper and calls Init and then Run. The first stage that
 * does not return SUCCESS supplies the process exit code, and an exception caught in Main is
 * logged and mapped to ReturnCode.ERROR.
 */
using System;

using CommonUtils;
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// This program provides a pre/post install actions for the INF installer
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Parse command line args
        /// </summary>
        /// <param name="args">Command line args</param>
        /// <param name="cmdParser">The command line parser</param>
        /// <returns>Process return code</returns>
        public static ReturnCode ParseCMD(string[] args, out CommandLineParser cmdParser)
        {
            // The out parameter is assigned before the try, so the caller still gets a parser
            // object when registration or parsing fails.
            cmdParser = new CommandLineParser();

            try
            {
                // Init command line parser with arguments
                String version = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                // The version passed here is the file version of the running assembly, read
                // together with the fixed name and usage text.
                cmdParser.InitCommandLineParser(
                    exeName: "BootstrapperUtilityApp",
                    exeExplanation: "This program provides a pre/post install actions for the INF installer.\n" +
                    "BootstrapperUtilityApp {-preinstall | -postinstall} -s SetupXml -a \"[file1] [file2]..\" -b BundlePath -c BundleCachePath -l LogPath [-h]",
                    programVersion: version);

                // Each Add call reports failure through a return code rather than an exception, so
                // anything other than SUCCESS becomes an AddParameterException naming the key,
                // which the catch below turns into ReturnCode.ERROR.
                if (cmdParser.AddSwitch("pre_install", "preinstall", "Trigger pre install actions") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("pre_install");
                }

                if (cmdParser.AddSwitch("post_install", "postinstall", "Trigger post install actions") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("post_install");
                }

                if (cmdParser.AddValue("setupXml", "s|setupxml", "Path of setup.xml file") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("setupXml");
                }

                if (cmdParser.AddValue("additionalFiles", "a|additionalfiles", "Additional files") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("additionalFiles");
                }

                if (cmdParser.AddValue("bundlePath", "b|bundlepath", "Path of WirelessSetup.exe file") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("bundlePath");
                }

                if (cmdParser.AddValue("bundleCachePath", "c|bundlecachepath", "Path of bundle cache directory") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("bundleCachePath");
                }

                if (cmdParser.AddValue("logPath", "l|logpath", "Path of log file") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("logPath");
                }

                if (cmdParser.AddSwitch("help", "h|help", "Show this help message") != CommandLineParserReturnCode.SUCCESS)
                {
                    throw new AddParameterException("help");
                }

                // Parse the command line
                cmdParser.Parse(args);
            }
            catch (Exception ex)
            {
                // Main sets the log file path only after parsing succeeds, so it has not been set
                // yet when this entry is written.
                Logger.Instance.Log(LogLevel.ERROR, ex);
                return ReturnCode.ERROR;
            }

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Main entry
        /// </summary>
        /// <param name="args"> The command line args</param>
        public static int Main(string[] args)
        {
            String logPath = null;

            try
            {
                // Parse command line
                CommandLineParser cmdParser;
                ReturnCode ret = ParseCMD(args, out cmdParser);
                if (ret != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to parse command line");
                    return (int)ret;
                }

                // Starting at false means a failed IsSwitchSet call, whose return code is ignored,
                // counts as help not requested.
                bool isSet = false;

                // If the help option was chosen print the help and exit
                cmdParser.IsSwitchSet("help", out isSet);
                // Help also counts as success when no arguments are given at all, and this check
                // comes before the log path is required.
                if (isSet || args.Length == 0)
                {
                    cmdParser.Help();
                    return (int)ReturnCode.SUCCESS;
                }

                cmdParser.GetValue("logPath", out logPath);
                // A missing log path is thrown rather than returned, so the outer catch logs it
                // and the process exits with ReturnCode.ERROR.
                if (string.IsNullOrEmpty(logPath))
                {
                    throw new MissingArgumentException("LogPath argument is missing (-l)");
                }

                // Set log path
                Logger.Instance.LogFilePath = logPath;

                Logger.Instance.Log(LogLevel.INFO, "Main()");
                // The arguments are joined with a comma and space, so "-preinstall -l x.log" is
                // logged as "-preinstall, -l, x.log".
                Logger.Instance.Log(LogLevel.INFO, "args = " + string.Join(", ", args));

                // Activate BootstrapperUtility module
                BootstrapperUtilityApp bootstrapperUtilityApp = new BootstrapperUtilityApp(cmdParser, Logger.Instance, new FileSystem(new DirectoryInfoWrapper()));
                // The parser is passed in whole, so the remaining values such as setupXml and
                // bundlePath are read inside the app, and Run only starts after Init returns
                // SUCCESS.
                ReturnCode retCode = bootstrapperUtilityApp.Init();
                if (retCode != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to initialize BootstrapperUtilityApp, error code: " + retCode);
                    return (int)retCode;
                }

                retCode = bootstrapperUtilityApp.Run();
                if (retCode != ReturnCode.SUCCESS)
                {
                    Logger.Instance.Log(LogLevel.ERROR, "Failed to run BootstrapperUtilityApp, error code: " + retCode);
                    return (int)retCode;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(LogLevel.ERROR, ex);
                return (int)ReturnCode.ERROR;
            }

            // The exit code is SUCCESS only when parsing, Init and Run all succeeded.
            return (int)ReturnCode.SUCCESS;
        }
    }
}
