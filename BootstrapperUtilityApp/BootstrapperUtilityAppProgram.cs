/*
 * Program entry: defines the option ids, spellings and help texts, registers them with a
 * command-line parser, parses the arguments, then sets the shared logger's file path and runs the
 * app's Init and Run. Main fixes the order: ParseCMD first, then the log path check, then
 * RunBootstrapperUtilityApp. Each step returns a ReturnCode, and Main returns its number as the
 * exit code, while an exception that reaches Main becomes exit code 1. With the help switch set,
 * Main does not require a log path, and RunBootstrapperUtilityApp prints help and returns SUCCESS
 * without calling Init or Run.
 */
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using System.Diagnostics;
using System.Reflection;
using System;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// The *_ID values are the keys used to register options and to look up their parsed results.
    /// The *_PARAMS strings are the option spellings handed to AddSwitch and AddValue, and the
    /// *_DESC strings are their help texts. Renaming an ID does not change what users type, but
    /// editing a PARAMS string does.
    /// </summary>
    public static class BootstrapperUtilityAppDefs
    {
        public const string PROGRAM_NAME = "BootstrapperUtilityApp";
        public const string PROGRAM_DESC = "This program provides a pre/post install actions for the INF installer.\n";
        public const string CMD_PRE_INSTALL_ID = "pre_install";
        public const string CMD_BUNDLE_PATH_ID = "bundlePath";
        public const string CMD_BUNDLE_CACHE_PATH_ID = "bundleCachePath";
        public const string CMD_INF_PACKAGES_ID = "infPackages";
        public const string CMD_MSI_PACKAGES_ID = "msiPackages";
        public const string CMD_PACKAGES_CACHE_PATH_ID = "packagesCachePath";
        public const string CMD_LOG_PATH_ID = "logPath";
        public const string CMD_HELP_ID = "help";
        public const string CMD_PRE_INSTALL_PARAMS = "preinstall";
        public const string CMD_BUNDLE_PATH_PARAMS = "b|bundlepath";
        public const string CMD_BUNDLE_CACHE_PATH_PARAMS = "c|bundlecachepath";
        public const string CMD_INF_PACKAGES_PARAMS = "ip|infpackages";
        public const string CMD_MSI_PACKAGES_PARAMS = "mp|msipackages";
        public const string CMD_PACKAGES_CACHE_PATH_PARAMS = "pc|packagescachepath";
        public const string CMD_LOG_PATH_PARAMS = "l|logpath";
        public const string CMD_HELP_PARAMS = "h|help";
        public const string CMD_PRE_INSTALL_DESC = "Trigger pre install actions";
        public const string CMD_BUNDLE_PATH_DESC = "Path of WirelessSetup.exe file";
        public const string CMD_BUNDLE_CACHE_PATH_DESC = "Path of bundle cache directory";
        public const string CMD_INF_PACKAGES_DESC = "INF packages";
        public const string CMD_MSI_PACKAGES_DESC = "MSI packages";
        public const string CMD_PACKAGES_CACHE_PATH_DESC = "Packages cache file path";
        public const string CMD_LOG_PATH_DESC = "Path of log file";
        public const string CMD_HELP_DESC = "Show this help message";
    }

    public class BootstrapperUtilityAppProgram
    {
        /// <summary>
        /// Help is checked first and ends the call early: it prints help and returns SUCCESS
        /// without Init or Run. The return code of IsSwitchSet is ignored, so isHelpSet is used
        /// however the parser left it. If Init fails, its code is returned and Run is not called;
        /// otherwise Run's code is returned.
        /// </summary>
        public static ReturnCode RunBootstrapperUtilityApp( IBootstrapperUtilityApp bootstrapperUtilityApp, ICommandLineParser cmdParser, ILogger logger )
        {
            ReturnCode rc;
            bool isHelpSet;

            cmdParser.IsSwitchSet( BootstrapperUtilityAppDefs.CMD_HELP_ID, out isHelpSet );
            if ( isHelpSet )
            {
                cmdParser.Help();
                return ReturnCode.SUCCESS;
            }

            logger.Log( LogLevel.I, "RunBootstrapperUtilityApp()" );
            logger.Log( LogLevel.I, "Initializing bootstrapperUtilityApp" );
            rc = bootstrapperUtilityApp.Init( cmdParser );
            if ( rc != ReturnCode.SUCCESS )
            {
                logger.Log( LogLevel.E, "Failed to initialize BootstrapperUtilityApp, error code: " + rc.ToString() );
                return rc;
            }

            logger.Log( LogLevel.I, "Running bootstrapperUtilityApp" );
            rc = bootstrapperUtilityApp.Run();
            if ( rc != ReturnCode.SUCCESS )
            {
                logger.Log( LogLevel.E, "Failed to run BootstrapperUtilityApp, error code: " + rc.ToString() );
                return rc;
            }

            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// All options must be registered before Parse, which only recognises options already
        /// added. A failed AddSwitch or AddValue throws AddParameterException naming the id, and
        /// the catch below logs it and returns ERROR, so the first failing registration stops the
        /// rest. The parser passed in is configured in place, and the ref is never reassigned.
        /// </summary>
        public static ReturnCode ParseCMD( string[] args, ILogger logger, ref ICommandLineParser cmdParser )
        {
            ReturnCode rc = ReturnCode.SUCCESS;
            try
            {
                // Get program version
                string programVersion = FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location ).FileVersion;

                // Configure and parse command line args
                cmdParser.InitCommandLineParser( BootstrapperUtilityAppDefs.PROGRAM_NAME,
                                                 BootstrapperUtilityAppDefs.PROGRAM_DESC,
                                                 programVersion );
                // Switches (pre_install, help) take no value and are read with IsSwitchSet, while
                // the others are added with AddValue and read with GetValue. Registering an id the
                // wrong way would break its lookup in Init or Main.
                if ( cmdParser.AddSwitch( BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID,
                                          BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_PARAMS,
                                          BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID,
                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID,
                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID,
                                         BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID,
                                         BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID,
                                         BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID );
                }
                if ( cmdParser.AddValue( BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID,
                                         BootstrapperUtilityAppDefs.CMD_LOG_PATH_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_LOG_PATH_DESC) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID );
                }
                if ( cmdParser.AddSwitch( BootstrapperUtilityAppDefs.CMD_HELP_ID,
                                         BootstrapperUtilityAppDefs.CMD_HELP_PARAMS,
                                         BootstrapperUtilityAppDefs.CMD_HELP_DESC ) != CommandLineParserReturnCode.SUCCESS )
                {
                    throw new AddParameterException( BootstrapperUtilityAppDefs.CMD_HELP_ID );
                }
                // Parse runs after all eight options are registered. A result other than SUCCESS
                // is logged and reported as ERROR rather than thrown.
                CommandLineParserReturnCode cmdLineParserReturn = cmdParser.Parse( args );
                if ( cmdLineParserReturn != CommandLineParserReturnCode.SUCCESS )
                {
                    logger.Log( LogLevel.E, "Failed to parse arguments, error code: " + cmdLineParserReturn.ToString() );
                    rc = ReturnCode.ERROR;
                }
            }
            catch ( Exception e )
            {
                logger.Log( LogLevel.E, e );
                rc = ReturnCode.ERROR;
            }

            return rc;
        }

        /// <summary>
        /// Exit codes are 0 on success and the ReturnCode number when parsing or running fails
        /// (ERROR 1, MISSING_ARG 2). Any exception also gives 1, so the caller cannot tell an
        /// exception from ERROR. Messages logged before LogFilePath is set go wherever
        /// Logger.Instance sends them before a path is set.
        /// </summary>
        public static int Main( string[] args )
        {
            try
            {
                // Parse command line
                ICommandLineParser cmdParser = new CommandLineParser();
                ReturnCode bootstrapperUtilityAppReturnCode = ParseCMD( args, Logger.Instance, ref cmdParser );
                if ( bootstrapperUtilityAppReturnCode != ReturnCode.SUCCESS )
                {
                    Logger.Instance.Log( LogLevel.E, "Failed to parse command line" );
                    return (int)bootstrapperUtilityAppReturnCode;
                }

                // Read the log path argument
                string logPath;
                bool isHelpSet;
                // The return code is ignored; unless help is asked for, a missing or empty value is
                // caught by the null or empty check and thrown as MissingArgumentException, which
                // the outer catch turns into exit code 1.
                cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_LOG_PATH_ID, out logPath );
                // Help is read before the log path check so that a help request works without a
                // log path.
                cmdParser.IsSwitchSet( BootstrapperUtilityAppDefs.CMD_HELP_ID, out isHelpSet );
                if ( string.IsNullOrEmpty( logPath ) && !isHelpSet )
                {
                    throw new MissingArgumentException( "LogPath argument is missing (-l)" );
                }
                // Set before the app is built, so messages logged by the app and by
                // RunBootstrapperUtilityApp go to this path. With help set and no log path, the
                // value assigned may be null or empty.
                Logger.Instance.LogFilePath = logPath;
                // Arguments are joined with single spaces, so arguments that themselves contain
                // spaces cannot be told apart in the log.
                Logger.Instance.Log( LogLevel.D, "args = " + string.Join( " ", args ) );

                // Run BootstrapperUtilityApp
                ReturnCode rc = RunBootstrapperUtilityApp( new BootstrapperUtilityApp( Logger.Instance,
                                                                                       new FileSystem( new DirectoryInfoWrapper() ),
                                                                                       new XmlDocumentWrapperProvider()),
                                                                                       cmdParser, Logger.Instance );
                // Init and Run failures are already logged in detail inside
                // RunBootstrapperUtilityApp, so this adds a summary line and returns the same code
                // as the exit code.
                if ( rc != ReturnCode.SUCCESS )
                {
                    Logger.Instance.Log( LogLevel.E, "Failed to run BootstrapperUtilityApp" );
                    return (int)rc;
                }
            }
            catch ( Exception e )
            {
                // Catches exceptions from everything above, including MissingArgumentException and
                // failures while constructing the app's dependencies; all of them give exit code
                // 1.
                Logger.Instance.Log( LogLevel.E, e );
                return 1;
            }

            return 0;
        }
    }
}
