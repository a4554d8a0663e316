/*
 * Declares the bootstrapper application contract, which is also the interaction service. It
 * exposes the WPF installer window, the Burn engine and command wrappers, and the install bundle
 * model. It also declares test entry points, error display, a shutdown sequence with an optional
 * return code, and an exception handler.
 */
using System;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WelvoTra_Common
{
    public enum ComponentSelectionMode
    {
        INSTALLATION_MODE,
        MULTI_SELECTION
    }

    public interface IWelvoTra : IBootstrapperApplication, IInteractionService
    {
        #region Properties

        Window InstallerUIWindow { get; set; }

        IEngineWrapper EngineWrapper { get; set; }

        ICommandWrapper CommandWrapper { get; set; }

        IUWDInstallBundle Model { get; set; }

        #endregion Properties

        #region Methods

        void InitTest(IWelvoTraContext welvoTraContext);
        void RunTest();

        /// <summary>
        /// Display error message
        /// </summary>
        void ShowErrorMessage();

        void ShutdownSequence(ReturnCode? exitCode = null);

        void ExceptionHandler(Exception ex, EventArgs e);

        #endregion Methods
    }
}
