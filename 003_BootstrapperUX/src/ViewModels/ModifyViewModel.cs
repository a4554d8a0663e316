using System.ComponentModel.Composition;

namespace BootstrapperUX.ViewModels
{
    [Export]
    public class ModifyViewModel
    {
        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }

        [ImportingConstructor]
        public ModifyViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
        }
    }
}
