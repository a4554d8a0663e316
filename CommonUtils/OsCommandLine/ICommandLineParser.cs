namespace CommonUtils.OsCommandLine
{
    /// <summary>
    /// Newer name of CommandLineParserInterface.
    /// </summary>
    public interface ICommandLineParser : CommandLineParserInterface
    {
    }

    /// <summary>
    /// Thrown when an option cannot be registered with the parser.
    /// </summary>
    public class AddParameterException : System.Exception
    {
        public AddParameterException(string id) : base("Failed to add command line parameter: " + id) { }
    }

    /// <summary>
    /// Thrown when a required argument is not on the command line.
    /// </summary>
    public class MissingArgumentException : System.Exception
    {
        public MissingArgumentException(string message) : base(message) { }
    }
}
