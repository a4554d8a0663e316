/*
 * Builds the install page, a MEF-exported UserControl created anew for each import, with the
 * injected InstallViewModel as its data context. After the XAML loads, the constructor mirrors the
 * agreement checkbox for right-to-left windows, localizes the button and checkbox captions, and
 * fills the license box from the EULA file through SetRtf.
 */
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using BootstrapperUX.ViewModels;
using System.IO;
using System.Windows.Controls;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// Interaction logic for InstallView.xaml
    /// </summary>
    [Export("InstallView", typeof(UserControl)), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InstallView
    {
        [ImportingConstructor]
        public InstallView(InstallViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            if (System.Windows.Forms.FlowDirection.RightToLeft == viewModel.InstallerUIWindowViewModel.FlowDirection)
            {
                AgreeCheckBox.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                AgreeCheckBox.HorizontalAlignment = HorizontalAlignment.Right;
            }
            InstallButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Install");
            CancelButton.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Cancel");
            BackButton.Content =viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_Back");
            AgreeCheckBox.Content = viewModel.InstallerUIWindowViewModel.Model.GetLocalizedString("IDS_BootStrapper_EulaLink");
            // The EULA path comes from the model's bundle paths; if that file cannot be read,
            // File.ReadAllText throws and the view is not constructed.
            InstallView.SetRtf(LicenseAgreementTextBox, viewModel.InstallerUIWindowViewModel.Model.BundlePaths.EulaPath);
        }

        public static void SetRtf(System.Windows.Controls.RichTextBox rtb, string documentPath)
        {
            string doc = File.ReadAllText(documentPath);
            using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(doc)))
            {
                stream.Position = 0;
                // Selecting everything first makes Load replace the whole existing document rather
                // than insert at the caret.
                rtb.SelectAll();
                rtb.Selection.Load(stream, System.Windows.DataFormats.Rtf);
            }
        }
    }
}
