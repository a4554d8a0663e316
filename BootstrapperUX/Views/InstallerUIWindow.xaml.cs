/*
 * Builds the window through MEF: it takes the shared view model and the three views as lazy
 * imports, gives the view model the window's message box and close action, and switches the
 * content area whenever the model's State changes. At Finalize it runs the view model's Finish
 * once instead of switching views. Closing the window shuts down the BA's dispatcher, which ends
 * the message loop that WelvoTra.Run waits in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// The installer window: shows the view for the model's state, the result at the end, and
    /// closing it ends the BA's dispatcher.
    /// </summary>
    [Export(WelvoTraDefs.INSTALLER_UI_WINDOW, typeof(Window))]
    public partial class InstallerUIWindow
    {
        private readonly InstallerUIWindowViewModel m_viewModel;
        private readonly Dictionary<string, Lazy<UserControl>> m_views;
        private bool m_finished;

        /// <summary>
        /// True from shown to closed.
        /// </summary>
        public bool IsOpen { get; private set; }

        [ImportingConstructor]
        public InstallerUIWindow(InstallerUIWindowViewModel viewModel,
                                 [Import("InstallView")] Lazy<UserControl> installView,
                                 [Import("ModifyView")] Lazy<UserControl> modifyView,
                                 [Import("ProgressView")] Lazy<UserControl> progressView)
        {
            m_viewModel = viewModel;
            m_views = new Dictionary<string, Lazy<UserControl>> { { "InstallView", installView }, { "ModifyView", modifyView }, { "ProgressView", progressView } };
            DataContext = viewModel;
            InitializeComponent();
            Title = viewModel.Model.Bundle.DisplayName;
            MessageBoxOptions options = viewModel.FlowDirection == System.Windows.Forms.FlowDirection.RightToLeft ? MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading : MessageBoxOptions.None;
            // Buttons and results are cast by number, so NotificationButtons and
            // NotificationResults must share MessageBox's numeric values. Images are converted by
            // name, so each NotificationImages name must exist in MessageBoxImage.
            viewModel.ShowNotification = (text, buttons, image) => (NotificationResults)MessageBox.Show(this, text, Title, (MessageBoxButton)buttons,
                (MessageBoxImage)Enum.Parse(typeof(MessageBoxImage), image.ToString()), MessageBoxResult.None, options);
            viewModel.Close = Close;
            // The model changes state on Burn's thread; the window follows on its own.
            viewModel.Model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "State") Dispatcher.BeginInvoke(new Action(ShowState));
            };
            // Loaded shows the state the model already has, which covers a model that reached
            // Finalize before the window was shown.
            Loaded += (sender, e) => { IsOpen = true; ShowState(); };
            Closed += (sender, e) =>
            {
                IsOpen = false;
                WelvoTra.Dispatcher.InvokeShutdown();
            };
        }

        private void ShowState()
        {
            if (m_viewModel.Model.State == InstallBundleState.Finalize)
            {
                // Both Loaded and a State change can arrive at Finalize; m_finished lets Finish
                // run only once, and never before the window is shown.
                if (!m_finished && IsOpen)
                {
                    m_finished = true;
                    m_viewModel.Finish();
                }
                return;
            }
            string view = m_viewModel.CurrentView;
            if (view != null)
            {
                // Lazy creates each view on first use and reuses it afterwards.
                ContentArea.Content = m_views[view].Value;
            }
        }
    }
}
