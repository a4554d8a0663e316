/*
 * Backs the view shown for an installed bundle: Repair and Uninstall each set the model's action
 * and start planning, and Cancel closes the window.
 */
using System.ComponentModel.Composition;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// An installed bundle: repair or uninstall it.
    /// </summary>
    [Export]
    public class ModifyViewModel
    {
        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }
        public RelayCommand RepairCommand { get; private set; }
        public RelayCommand UninstallCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        [ImportingConstructor]
        public ModifyViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
            RepairCommand = new RelayCommand(() => Plan(LaunchAction.Repair));
            UninstallCommand = new RelayCommand(() => Plan(LaunchAction.Uninstall));
            CancelCommand = new RelayCommand(() => installerUIWindowViewModel.Close());
        }

        /// <summary>
        /// InstallAction is set before Plan because Model.Plan passes that property to Burn.
        /// Neither command has a CanExecute, so both are always enabled.
        /// </summary>
        private void Plan(LaunchAction action)
        {
            InstallerUIWindowViewModel.Model.InstallAction = action;
            InstallerUIWindowViewModel.Model.Plan();
        }
    }
}
