namespace BootstrapperUX
{
	/// <summary>
	/// The result of the installer tasks.
	/// </summary>
	public enum InstallBundleResult
	{
		/// <summary>
		/// Overall outcome reported by the installer; Failed and Cancelled drive return codes and
		/// cancellation.
		/// </summary>
		Success,
		Failed,
		Help,
		Blocked,
		Cancelled,
		Unknown
	}
}
