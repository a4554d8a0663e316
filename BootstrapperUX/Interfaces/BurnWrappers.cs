/*
 * Declares two interfaces over the WiX bootstrapper types: one reports the settings of the launch
 * command, and the other exposes engine operations such as variable access, source and update
 * setup, detection, planning, applying, logging and quitting. Only member signatures appear here,
 * so callers depend on these abstractions rather than on concrete engine objects.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Security;

namespace BootstrapperUX.Interfaces {
    public interface ICommandWrapper {
        LaunchAction GetAction();
        Display GetDisplay();
        Restart GetRestart();
        String GetLayoutDirectory();
        ResumeType GetResume();
        IntPtr GetSplashScreen();
        RelationType GetRelation();
        bool GetPassthrough();
        string[] GetCommandLineArgs();
    }

    public interface IEngineWrapper {
        /// <summary>
        /// Each getter gives a variable accessor for one value type: secure strings, numbers,
        /// versions and plain strings.
        /// </summary>
        Engine.Variables<SecureString> GetSecureStringVariables();
        Engine.Variables<long> GetNumericVariables();
        Engine.Variables<Version> GetVersionVariables();
        Engine.Variables<string> GetStringVariables();

        int GetPackageCount();

        /// <summary>
        /// These three members convert between Version and a long form.
        /// </summary>
        Version LongToVersion(long version);
        Version NormalizeVersion(Version version);
        long VersionToLong(Version version);

        void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password);
        void SetLocalSource(string packageOrContainerId, string payloadId, string path);

        string EscapeString(string input);

        void Apply(IntPtr hwndParent);

        bool EvaluateCondition(string condition);

        bool Elevate(IntPtr hwndParent);

        void CloseSplashScreen();

        string FormatString(string format);

        /// <summary>
        /// The second overload is the same call without the input-idle timeout.
        /// </summary>
        void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout);
        void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments);

        void Log(LogLevel level, string message);

        void Plan(LaunchAction action);

        void Quit(int exitCode);

        void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash);

        int SendEmbeddedError(int errorCode, string message, int uiHint);
        int SendEmbeddedProgress(int progressPercentage, int overallPercentage);

        /// <summary>
        /// The overloads differ only in whether a parent window handle is passed.
        /// </summary>
        void Detect(IntPtr hwndParent);
        void Detect();
    }
}
