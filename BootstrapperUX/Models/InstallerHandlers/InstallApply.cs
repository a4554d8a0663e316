/*
 * Handles the apply phase of a Burn run. ApplyBegin moves the model to Applying, and ApplyComplete
 * turns Burn's restart flag and status into the model's result, return code and Finalize state. In
 * full UI, when a reboot is needed, the completion callback waits until RebootAccepted is set and
 * then requests a restart through the event arguments. In passive or quiet mode it shuts the
 * dispatcher down instead.
 */
using System;
using System.Threading;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
    public class InstallApply: InstallEventHandler
    {
        /// <summary>
        /// Writing any value releases the wait in ApplyComplete, which reads this value only after
        /// the event is signalled.
        /// </summary>
        public bool RebootAccepted
        {
            get { return m_rebootAccepted; }
            set { m_rebootAccepted = value; m_rebootAcceptedEvent.Set(); }
        }

        protected bool m_rebootAccepted;
        /// <summary>
        /// Manual-reset and created unsignalled, so once RebootAccepted has been written, every
        /// later wait passes at once.
        /// </summary>
        protected ManualResetEvent m_rebootAcceptedEvent;

        public InstallApply(PRIVEDEXInstallBundle model):
            base(model)
        {
            m_rebootAccepted = false;
            m_rebootAcceptedEvent = new ManualResetEvent(false);
        }

        public override void InitializeEvents()
        {
            m_model.Bootstrapper.ApplyBegin += OnBurnEvent_ApplyBegin;
            m_model.Bootstrapper.ApplyComplete += OnBurnEvent_ApplyComplete;
        }

        public override void DeInitializeEvents()
        {
            m_model.Bootstrapper.ApplyBegin -= OnBurnEvent_ApplyBegin;
            m_model.Bootstrapper.ApplyComplete -= OnBurnEvent_ApplyComplete;
        }

        protected virtual void ApplyComplete(ApplyCompleteEventArgs applyArgs)
        {
            // A restart reported by Burn, or a pending reboot found during detect, sets the reboot
            // return code; a failure handled below may replace it with ERROR.
            if (ApplyRestart.RestartRequired == applyArgs.Restart || m_model.RebootRequired)
            {
                Log.Message($"Forcing ResultCode to 3010 due to reboot needed");
                m_model.RebootRequired = true;
                m_model.ReturnCode = ReturnCode.REBOOT_REQUIRED;
            }

            if (applyArgs.Status == 0)//success
            {
                m_model.Result = InstallBundleResult.Success;
            }
            else if (m_model.Result != InstallBundleResult.Failed)//failed to install
            {
                m_model.Result = InstallBundleResult.Failed;
                m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
                m_model.ReturnCode = ReturnCode.ERROR;
            }
            m_model.State = InstallBundleState.Finalize;

            if (Display.Full == m_model.Display)
            {
                if (m_model.RebootRequired)
                {
                    // Blocks this Burn callback until RebootAccepted is written; Result.Restart in
                    // the event arguments asks Burn to restart.
                    m_rebootAcceptedEvent.WaitOne();
                    if (RebootAccepted)
                    {
                        applyArgs.Result = Result.Restart;
                    }
                }
            }
            else//Passive or Quiet
            {
                WelvoTra.Dispatcher.InvokeShutdown();
            }
        }

        public override void ExceptionHandler(Exception ex, EventArgs e)
        {
            base.ExceptionHandler(ex, e);
            // The base handler sets Blocked; this phase reports Failed instead.
            m_model.Result = InstallBundleResult.Failed;
        }

        //---------------------------------------------------------------
        // Burn  EventHandler

        void OnBurnEvent_ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            Log.Message($"OnBurnEvent_ApplyBegin: Result={e.Result}");
            m_model.State = InstallBundleState.Applying;
        }

        void OnBurnEvent_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_ApplyComplete: Restart={e.Restart}, Result={e.Result}, Status={e.Status}");
            try
            {
                ApplyComplete(e);
            }
            catch (Exception exception)
            {
                ExceptionHandler(exception, e);
            }
        }

    }
}
