namespace WelvoTra_Common
{
    /// <summary>
    /// Lets non-UI code drive the window without depending on WPF types directly.
    /// </summary>
    public interface IInteractionService
    {
        /// <summary>
        /// Display UI on UI thread
        /// </summary>
        void OpenUI();

        /// <summary>
        /// Close UI on UI thread
        /// </summary>
        void CloseUI();

        /// <summary>
        /// Run on UI thread and disconnect OpenUI and CloseUI methods
        /// </summary>
        /// <param name="body"></param>
        void RunOnUIThread(System.Action body);

        /// <summary>
        /// Get main window UI handle
        /// </summary>
        System.IntPtr GetMainWindowHandle();
    }
}
