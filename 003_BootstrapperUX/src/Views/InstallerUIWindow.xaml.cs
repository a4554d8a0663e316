using System;
using System.ComponentModel.Composition;
using System.Windows;
using BootstrapperUX.ViewModels;

namespace BootstrapperUX.Views
{
    /// <summary>
    /// The installer window; closing it ends the BA's dispatcher.
    /// </summary>
    [Export(WelvoTraDefs.INSTALLER_UI_WINDOW, typeof(Window))]
    public partial class InstallerUIWindow
    {
        /// <summary>
        /// True from shown to closed.
        /// </summary>
        public bool IsOpen { get; private set; }

        [ImportingConstructor]
        public InstallerUIWindow(InstallerUIWindowViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            Title = viewModel.Model.Bundle.DisplayName;
            Loaded += (sender, e) => IsOpen = true;
            Closed += (sender, e) =>
            {
                IsOpen = false;
                WelvoTra.Dispatcher.InvokeShutdown();
            };
        }
    }
}
