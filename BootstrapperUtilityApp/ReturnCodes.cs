namespace BootstrapperUtilityApp
{
    /// <summary>
    /// Int-backed, so each member converts directly to an int status value.
    /// </summary>
    public enum ReturnCodes : int
    {
        SUCCESS = 0,
        ERROR = 1
    }
}
