/*
 * Base for the phase handlers. It holds the shared model and provides empty subscribe and
 * unsubscribe hooks for subclasses to override. Its shared exception handling marks the run
 * Blocked with ERROR and moves it to Finalize.
 */
using System;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
    public class InstallEventHandler: InstallEventHandlerInterface
    {
        protected PRIVEDEXInstallBundle m_model;

        public InstallEventHandler(PRIVEDEXInstallBundle model)
        {
            m_model = model;
        }

        /// <summary>
        /// The finalizer calls the virtual hook, so the subclass's unsubscribe runs during
        /// collection.
        /// </summary>
        ~InstallEventHandler()
        {
            DeInitializeEvents();
        }

        public virtual void InitializeEvents()
        {
        }

        public virtual void DeInitializeEvents()
        {
        }

        public virtual void ExceptionHandler(Exception ex, EventArgs e)
        {
            Log.Error(ex);
            m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
            m_model.Result = InstallBundleResult.Blocked;
            m_model.ReturnCode = ReturnCode.ERROR;

            if (e is ResultEventArgs resultArgs)
            {
                resultArgs.Result = Result.Error;
            }

            var window = m_model.Bootstrapper.InstallerUIWindow as Views.InstallerUIWindow;
            // Shutdown happens without the full UI, or when the window exists but is closed; a
            // null window in full mode keeps the dispatcher running.
            if (Display.Full != m_model.Display || (window != null && !window.IsOpen))
            {
                WelvoTra.Dispatcher.InvokeShutdown();
            }

            m_model.State = InstallBundleState.Finalize;
        }

    }
}
