using System.ComponentModel.Composition;

namespace BootstrapperUX.ViewModels
{
    [Export]
    public class ProgressViewModel
    {
        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }

        [ImportingConstructor]
        public ProgressViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
        }
    }
}
