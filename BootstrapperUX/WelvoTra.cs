using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Threading;
using BootstrapperUX.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(BootstrapperUX.WelvoTra))]

namespace BootstrapperUX
{
    /// <summary>
    /// The bootstrapper application that Burn loads. It holds no field of a WPF type, so it loads
    /// where WPF does not run; the window exists only with the full UI.
    /// </summary>
    public class WelvoTra : BootstrapperApplication
    {
        /// <summary>
        /// The dispatcher of the thread that runs the BA; shutting it down ends the run.
        /// </summary>
        public static Dispatcher Dispatcher;

        private CompositionContainer m_container;

        /// <summary>
        /// The installer window from the MEF container; null without the full UI.
        /// </summary>
        public Window InstallerUIWindow
        {
            get { return m_container?.GetExportedValue<Window>(WelvoTraDefs.INSTALLER_UI_WINDOW); }
        }

        public void RunOnUIThread(Action body)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, body);
        }

        protected override void Run()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Log.SetBurnEngine(Engine);
            ReturnCode returnCode = ReturnCode.ERROR;
            try
            {
                var model = new PRIVEDEXInstallBundle(this);
                if (Command.Display == Display.Full)
                {
                    m_container = new CompositionContainer(new AssemblyCatalog(typeof(WelvoTra).Assembly));
                    m_container.ComposeExportedValue(model);
                }
                // Settings that block the run are reported without detecting anything; with the
                // full UI the window shows their message, as a blocked detect does.
                if (model.Result != InstallBundleResult.Blocked)
                {
                    Engine.Detect();
                    Dispatcher.Run();
                }
                else if (Command.Display == Display.Full)
                {
                    model.State = InstallBundleState.Finalize;
                    model.Result = InstallBundleResult.Failed;
                    RunOnUIThread(() => InstallerUIWindow.Show());
                    Dispatcher.Run();
                }
                // Without a window the log is where the result is read.
                if (!string.IsNullOrEmpty(model.ResultMessage))
                {
                    Log.Message(model.ResultMessage);
                }
                returnCode = model.ReturnCode;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            Engine.Quit((int)returnCode);
        }
    }
}
