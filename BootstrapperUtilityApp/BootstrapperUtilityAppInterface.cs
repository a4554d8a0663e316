using CommonUtils.OsCommandLine;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// Contract for each helper program started by a launcher; Init precedes Run.
    /// </summary>
    public interface BootstrapperUtilityAppInterface
    {
        /// <summary>Application initializations based on various input parameters.</summary>
        ReturnCode Init(CommandLineParserInterface cmdParser);

        /// <summary>Application logic after the initialization.</summary>
        ReturnCode Run();
    }
}
