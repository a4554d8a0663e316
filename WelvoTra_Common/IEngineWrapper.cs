using System;
using System.Security;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WelvoTra_Common
{
    /// <summary>
    /// Mirrors the Burn Engine members one to one so that callers can run without a live engine.
    /// </summary>
    public interface IEngineWrapper
    {
        /// <inheritdoc cref="Engine.GetSecureStringVariable(string)" />
        SecureString GetSecureStringVariable(string variable);

        /// <inheritdoc cref="Engine.GetNumericVariable(string)" />
        long GetNumericVariable(string variable);

        /// <inheritdoc cref="Engine.GetVersionVariable(string)" />
        Version GetVersionVariable(string variable);

        /// <inheritdoc cref="Engine.GetStringVariable(string)" />
        string GetStringVariable(string variable);

        /// <inheritdoc cref="Engine.SetSecureStringVariable(string, SecureString)" />
        void SetSecureStringVariable(string variable, SecureString value);

        /// <inheritdoc cref="Engine.SetNumericVariable(string, long)" />
        void SetNumericVariable(string variable, long value);

        /// <inheritdoc cref="Engine.SetVersionVariable(string, Version)" />
        void SetVersionVariable(string variable, Version value);

        /// <inheritdoc cref="Engine.SetStringVariable(string, string, bool)" />
        void SetStringVariable(string variable, string value, bool escapeSquareBrackets = false);

        /// <inheritdoc cref="Engine.SecureStringVariablesContains(string)" />
        bool SecureStringVariablesContains(string variable);

        /// <inheritdoc cref="Engine.NumericVariablesContains(string)" />
        bool NumericVariablesContains(string variable);

        /// <inheritdoc cref="Engine.VersionVariablesContains(string)" />
        bool VersionVariablesContains(string variable);

        /// <inheritdoc cref="Engine.StringVariablesContains(string)" />
        bool StringVariablesContains(string variable);

        /// <inheritdoc cref="Engine.GetPackageCount()" />
        int GetPackageCount();

        /// <inheritdoc cref="Engine.LongToVersion(long)" />
        Version LongToVersion(long version);

        /// <inheritdoc cref="Engine.NormalizeVersion(Version)" />
        Version NormalizeVersion(Version version);

        /// <inheritdoc cref="Engine.VersionToLong(Version)" />
        long VersionToLong(Version version);

        /// <inheritdoc cref="Engine.Apply(IntPtr)" />
        void Apply(IntPtr hwndParent);

        /// <inheritdoc cref="Engine.CloseSplashScreen()" />
        void CloseSplashScreen();

        /// <inheritdoc cref="Engine.Detect(IntPtr)" />
        void Detect(IntPtr hwndParent);

        /// <inheritdoc cref="Engine.Detect()" />
        void Detect();

        /// <inheritdoc cref="Engine.Elevate(IntPtr)" />
        bool Elevate(IntPtr hwndParent);

        /// <inheritdoc cref="Engine.EscapeString(string)" />
        string EscapeString(string input);

        /// <inheritdoc cref="Engine.EvaluateCondition(string)" />
        bool EvaluateCondition(string condition);

        /// <inheritdoc cref="Engine.FormatString(string)" />
        string FormatString(string format);

        /// <inheritdoc cref="Engine.LaunchApprovedExe(IntPtr, string, string, int)" />
        void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout);

        /// <inheritdoc cref="Engine.LaunchApprovedExe(IntPtr, string, string)" />
        void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments);

        /// <inheritdoc cref="Engine.Log(LogLevel, string)" />
        void Log(LogLevel level, string message);

        /// <inheritdoc cref="Engine.Plan(LaunchAction)" />
        void Plan(LaunchAction action);

        /// <inheritdoc cref="Engine.Quit(int)" />
        void Quit(int exitCode);

        /// <inheritdoc cref="Engine.SendEmbeddedError(int, string, int)" />
        int SendEmbeddedError(int errorCode, string message, int uiHint);

        /// <inheritdoc cref="Engine.SendEmbeddedProgress(int, int)" />
        int SendEmbeddedProgress(int progressPercentage, int overallPercentage);

        /// <inheritdoc cref="Engine.SetDownloadSource(string, string, string, string, string)" />
        void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password);

        /// <inheritdoc cref="Engine.SetLocalSource(string, string, string)" />
        void SetLocalSource(string packageOrContainerId, string payloadId, string path);

        /// <inheritdoc cref="Engine.SetUpdate(string, string, long, UpdateHashType, byte[])" />
        void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash);
    }
}
