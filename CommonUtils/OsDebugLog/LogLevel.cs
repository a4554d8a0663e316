using System.Runtime.CompilerServices;

namespace CommonUtils.OsDebugLog
{
    /// <summary>
    /// Levels run from least to most verbose, so Nolog is zero and Debug is the highest value.
    /// </summary>
    public enum LogLevel {Nolog, Error, Warning, Info, Debug, E = Error, I = Info, D = Debug};
}
