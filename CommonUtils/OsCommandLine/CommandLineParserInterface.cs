/*
 * Contract for a command line parser: switches and values are registered by id, Parse reads the
 * arguments, and the queries report their results through out parameters next to a return code.
 */
namespace CommonUtils.OsCommandLine
{
    public interface CommandLineParserInterface
    {
        void InitCommandLineParser(string programName, string programDescription, string programVersion);
        CommandLineParserReturnCode AddSwitch(string id, string parameters, string description);
        CommandLineParserReturnCode AddValue(string id, string parameters, string description);
        CommandLineParserReturnCode GetValue(string id, out string value);
        CommandLineParserReturnCode IsSwitchSet(string id, out bool isSet);
        CommandLineParserReturnCode IsValueSet(string id, out bool isSet);
        CommandLineParserReturnCode Parse(string[] cmdLineArgs);
        CommandLineParserReturnCode Help();
    }

}
