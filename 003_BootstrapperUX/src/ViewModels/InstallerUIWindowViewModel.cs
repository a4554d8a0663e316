using System.ComponentModel.Composition;
using BootstrapperUX.Models;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// The window's view model, shared by the views' models.
    /// </summary>
    [Export]
    public class InstallerUIWindowViewModel
    {
        public PRIVEDEXInstallBundle Model { get; private set; }

        public System.Windows.Forms.FlowDirection FlowDirection { get { return Model.Localization.FlowDirection; } }

        [ImportingConstructor]
        public InstallerUIWindowViewModel(PRIVEDEXInstallBundle model)
        {
            Model = model;
        }
    }
}
