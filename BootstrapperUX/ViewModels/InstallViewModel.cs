/*
 * Backs the first-install view. Install stays disabled until EulaAccepted is true; it then sets
 * the model's action to Install and asks Burn to plan it. Cancel closes the window through the
 * delegate the window set.
 */
using System.ComponentModel.Composition;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// First install: the EULA must be accepted before Install plans.
    /// </summary>
    [Export]
    public class InstallViewModel
    {
        private bool m_eulaAccepted;

        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }
        public RelayCommand InstallCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        public bool EulaAccepted
        {
            get { return m_eulaAccepted; }
            // Raising CanExecuteChanged makes the bound Install button re-query CanExecute;
            // without it the button would keep its old enabled state.
            set { m_eulaAccepted = value; InstallCommand.RaiseCanExecuteChanged(); }
        }

        [ImportingConstructor]
        public InstallViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
            InstallCommand = new RelayCommand(() =>
            {
                installerUIWindowViewModel.Model.InstallAction = LaunchAction.Install;
                installerUIWindowViewModel.Model.Plan();
            }, () => EulaAccepted);
            CancelCommand = new RelayCommand(() => installerUIWindowViewModel.Close());
        }
    }
}
