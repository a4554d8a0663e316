using System;
using System.ComponentModel.Composition;
using BootstrapperUX.Models;
using BootstrapperUX.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WelvoTra_Common.Localization;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// The window's view model, shared by the views' models. It decides what the window shows and
    /// asks its questions through the window's message box.
    /// </summary>
    [Export]
    public class InstallerUIWindowViewModel
    {
        public PRIVEDEXInstallBundle Model { get; private set; }

        public System.Windows.Forms.FlowDirection FlowDirection { get { return Model.Localization.FlowDirection; } }

        /// <summary>
        /// The window's message box: text, buttons and image in, the answer out. The window sets it.
        /// </summary>
        public Func<string, NotificationButtons, NotificationImages, NotificationResults> ShowNotification { get; set; }

        /// <summary>
        /// Closes the window. The window sets it.
        /// </summary>
        public Action Close { get; set; }

        [ImportingConstructor]
        public InstallerUIWindowViewModel(PRIVEDEXInstallBundle model)
        {
            Model = model;
        }

        /// <summary>
        /// The view for the model's state: InstallView or ModifyView when idle, ProgressView while
        /// planning, applying or canceling, none otherwise.
        /// </summary>
        public string CurrentView
        {
            get
            {
                switch (Model.State)
                {
                    case InstallBundleState.Idle: return Model.IsInstalled ? "ModifyView" : "InstallView";
                    case InstallBundleState.Planning:
                    case InstallBundleState.Applying:
                    case InstallBundleState.Canceling: return "ProgressView";
                    default: return null;
                }
            }
        }

        /// <summary>
        /// The result message, or the localized text for how the run ended.
        /// </summary>
        public string FinalMessage
        {
            get
            {
                if (!string.IsNullOrEmpty(Model.ResultMessage))
                {
                    return Model.ResultMessage;
                }
                switch (Model.Result)
                {
                    case InstallBundleResult.Success:
                        return Model.GetLocalizedString(Model.InstallAction == LaunchAction.Uninstall ? WxlLocalizationDefs.BOOTSTRAPPER_FINALIZE_UNINSTALL_SUCCESS
                            : Model.InstallAction == LaunchAction.Repair ? WxlLocalizationDefs.BOOTSTRAPPER_FINALIZE_REPAIR_SUCCESS : WxlLocalizationDefs.BOOTSTRAPPER_FINALIZE_INSTALL_SUCCESS);
                    case InstallBundleResult.Cancelled: return Model.GetLocalizedString(WxlLocalizationDefs.BOOTSTRAPPER_FINALIZE_CANCELLED);
                    default: return Model.GetLocalizedString(WxlLocalizationDefs.BOOTSTRAPPER_FINALIZE_FAILED);
                }
            }
        }

        /// <summary>
        /// At Finalize: shows the result and, when a restart is needed, asks for it and hands the
        /// answer to the apply handler; then closes the window.
        /// </summary>
        public void Finish()
        {
            ShowNotification(FinalMessage, NotificationButtons.OK, Model.Result == InstallBundleResult.Failed ? NotificationImages.Error : NotificationImages.Information);
            if (Model.RebootRequired)
            {
                Model.InstallApply.RebootAccepted = ShowNotification(Model.GetLocalizedString("IDS_ConfirmReboot"), NotificationButtons.YesNo, NotificationImages.Question) == NotificationResults.Yes;
            }
            Close();
        }
    }
}
