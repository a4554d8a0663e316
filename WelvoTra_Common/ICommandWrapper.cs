using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WelvoTra_Common
{
    /// <summary>
    /// Provides encapsulation access to <see cref="Command"/> members
    /// </summary>
    public interface ICommandWrapper
    {
        /// <inheritdoc cref="Command.Action" />
        LaunchAction GetAction();

        /// <inheritdoc cref="Command.Display" />
        Display GetDisplay();

        /// <inheritdoc cref="Command.Restart" />
        Restart GetRestart();

        /// <inheritdoc cref="Command.LayoutDirectory" />
        string GetLayoutDirectory();

        /// <inheritdoc cref="Command.Resume" />
        ResumeType GetResume();

        /// <inheritdoc cref="Command.SplashScreen" />
        IntPtr GetSplashScreen();

        /// <inheritdoc cref="Command.Relation" />
        RelationType GetRelation();

        /// <inheritdoc cref="Command.Passthrough" />
        bool GetPassthrough();

        /// <inheritdoc cref="Command.GetCommandLineArgs" />
        string[] GetCommandLineArgs();
    }
}
