using System.ComponentModel.Composition;

namespace BootstrapperUX.ViewModels
{
    [Export]
    public class InstallViewModel
    {
        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }

        [ImportingConstructor]
        public InstallViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
        }
    }
}
