/*
 * Builds the modify page, a MEF-exported UserControl created anew for each import, which takes its
 * ModifyViewModel by constructor injection and uses it as the data context. After the XAML is
 * loaded, it mirrors the title and message for right-to-left windows and sets the cancel,
 * uninstall and repair captions, the title and the description from localized strings.
 */
using System.ComponentModel.Composition;
using BootstrapperUX.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for ModifyView.xaml
    /// </summary>
    [Export("ModifyView", typeof(UserControl)), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModifyView
    {
        [ImportingConstructor]
        public ModifyView(ModifyViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();

            // Only the title label and message text block are flipped; the buttons keep their XAML
            // layout.
            if (System.Windows.Forms.FlowDirection.RightToLeft == viewModel.InstallerUIWindowViewModel.FlowDirection)
            {
                ModifyTitleLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                ModifyMessageTextBlock.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
            UninstallButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Uninstall");
            RepairButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Repair");
            ModifyTitleLabel.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_Title");
            ModifyMessageTextBlock.Text = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_Modify_CustomizeDesc");
        }
    }
}
