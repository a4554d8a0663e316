namespace BootstrapperUX
{
	/// <summary>
	/// The state of the installer.
	/// </summary>
	public enum InstallBundleState
	{
		/// <summary>
		/// Lifecycle of a run, moving from planning through applying or canceling to Finalize.
		/// </summary>
		Initializing,
		Idle,
		Planning,
		Applying,
		Canceling,
		Finalize,
	}
}
