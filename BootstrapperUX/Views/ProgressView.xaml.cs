/*
 * Builds the progress page, a MEF-exported UserControl created anew for each import, with its
 * ProgressViewModel injected as data context. For right-to-left windows it mirrors the title,
 * message and progress bar, then localizes the cancel caption.
 */
using System.ComponentModel.Composition;
using BootstrapperUX.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    [Export("ProgressView", typeof(UserControl)), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProgressView
    {
        [ImportingConstructor]
        public ProgressView(ProgressViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();

            // The progress bar is mirrored too, so that it fills from the right in right-to-left
            // layouts.
            if (System.Windows.Forms.FlowDirection.RightToLeft == viewModel.InstallerUIWindowViewModel.FlowDirection)
            {
                ProgressTitleLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                ProgressMessageTextBlock.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                ProgressBarInstall.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
        }
    }
}
