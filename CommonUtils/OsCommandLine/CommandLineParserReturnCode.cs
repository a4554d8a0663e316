namespace CommonUtils.OsCommandLine
{
    /// <summary>
    /// Outcome of each CommandLineParserInterface call.
    /// </summary>
    public enum CommandLineParserReturnCode
    {
        SUCCESS = 0,
        NOT_FOUND,
        ALREADY_DEFINED,
        UNKNOWN_ARGUMENT,
        MISSING_VALUE,
    }
}
