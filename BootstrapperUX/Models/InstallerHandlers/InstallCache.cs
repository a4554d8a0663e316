/*
 * Watches the cache phase of a Burn run. InitializeEvents attaches handlers to the package and
 * verify begin/complete events, and DeInitializeEvents detaches the same four. Each handler only
 * writes its event arguments to the log; ExceptionHandler is the only member that changes the
 * model.
 */
using System;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
    public class InstallCache: InstallEventHandler
    {
        public InstallCache(PRIVEDEXInstallBundle model) :
            base(model)
        {
        }

        /// <summary>
        /// Must be balanced with DeInitializeEvents, because subscribing twice makes each event run
        /// its handler, and log, twice.
        /// </summary>
        public override void InitializeEvents()
        {
            m_model.Bootstrapper.CachePackageBegin += OnBurnEvent_CachePackageBegin;
            m_model.Bootstrapper.CachePackageComplete += OnBurnEvent_CachePackageComplete;
            m_model.Bootstrapper.CacheVerifyBegin += OnBurnEvent_CacheVerifyBegin;
            m_model.Bootstrapper.CacheVerifyComplete += OnBurnEvent_CacheVerifyComplete;
        }

        public override void DeInitializeEvents()
        {
            m_model.Bootstrapper.CachePackageBegin -= OnBurnEvent_CachePackageBegin;
            m_model.Bootstrapper.CachePackageComplete -= OnBurnEvent_CachePackageComplete;
            m_model.Bootstrapper.CacheVerifyBegin -= OnBurnEvent_CacheVerifyBegin;
            m_model.Bootstrapper.CacheVerifyComplete -= OnBurnEvent_CacheVerifyComplete;
        }

        /// <summary>
        /// Runs the shared error handling first, then overwrites its Blocked result with Failed
        /// while keeping the ERROR return code and Finalize state set by the base.
        /// </summary>
        public override void ExceptionHandler(Exception ex, EventArgs e)
        {
            base.ExceptionHandler(ex, e);
            m_model.Result = InstallBundleResult.Failed;
        }

        //---------------------------------------------------------------
        // Burn  EventHandler

        void OnBurnEvent_CachePackageBegin(object sender, CachePackageBeginEventArgs e)
        {
            // Values are logged exactly as Burn reports them; nothing is checked, stored or
            // changed in the event result.
            Log.Message($"OnBurnEvent_CachePackageBegin: CachePayloads={e.CachePayloads}, PackageCacheSize={e.PackageCacheSize}, PackageId={e.PackageId}, Result={e.Result}");
        }

        void OnBurnEvent_CachePackageComplete(object sender, CachePackageCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_CachePackageComplete: PackageId={e.PackageId}, Result={e.Result}, Status={e.Status}");
        }

        void OnBurnEvent_CacheVerifyBegin(object sender, CacheVerifyBeginEventArgs e)
        {
            Log.Message($"OnBurnEvent_CacheVerifyBegin: PackageId={e.PackageId}, PayloadId={e.PayloadId}, Result={e.Result}");
        }

        void OnBurnEvent_CacheVerifyComplete(object sender, CacheVerifyCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_CacheVerifyComplete: PackageId={e.PackageId}, PayloadId={e.PayloadId}, Result={e.Result}, Status={e.Status}");
        }

    }
}
