/*
 * Feeds the progress view from the shared model. It relays the model's CurrentProgress and
 * CurrentPackage changes as changes of its own Progress and Message, and its Cancel command asks
 * the user before marking the run cancelled.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using BootstrapperUX.Views;

namespace BootstrapperUX.ViewModels
{
    /// <summary>
    /// Progress of the run, following the model's current package and progress.
    /// </summary>
    [Export]
    public class ProgressViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public InstallerUIWindowViewModel InstallerUIWindowViewModel { get; private set; }
        public RelayCommand CancelCommand { get; private set; }

        public int Progress { get { return InstallerUIWindowViewModel.Model.CurrentProgress; } }
        public string Message { get { return InstallerUIWindowViewModel.Model.CurrentPackage; } }

        [ImportingConstructor]
        public ProgressViewModel(InstallerUIWindowViewModel installerUIWindowViewModel)
        {
            InstallerUIWindowViewModel = installerUIWindowViewModel;
            CancelCommand = new RelayCommand(Cancel);
            // Only these two names are relayed; other model changes, such as State, raise nothing
            // here. The event is raised on whatever thread the model's setter ran on.
            installerUIWindowViewModel.Model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentProgress") PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
                if (e.PropertyName == "CurrentPackage") PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
            };
        }

        /// <summary>
        /// After the user confirms, the next progress callback tells Burn to cancel.
        /// </summary>
        private void Cancel()
        {
            var windowViewModel = InstallerUIWindowViewModel;
            if (windowViewModel.ShowNotification(windowViewModel.Model.GetLocalizedString("IDS_Progress_CancelConfirm"), NotificationButtons.YesNo, NotificationImages.Question) == NotificationResults.Yes)
            {
                // Only Result changes here, and that raises no PropertyChanged. Answering No
                // leaves the run going.
                windowViewModel.Model.Result = InstallBundleResult.Cancelled;
            }
        }
    }
}
