/*
 * Shared string constants: command-line option IDs, their parameter specs and descriptions, the
 * INF cache file name, registry uninstall key paths and a window name. The option groups are
 * parallel, so adding an option means adding an ID, a parameter spec and a description together.
 */
namespace BootstrapperUX
{
	public static class WelvoTraDefs
	{
		#region Const variables

		public const string CMD_DEBUG_ID = "debug";
		public const string CMD_FCODE_ID = "fcode";
		public const string CMD_IGNORE_REBOOT_ID = "ignorereboot";
		public const string CMD_DRY_MODE_ID = "drymode";
		public const string CMD_UNINSTALL_ALL_ID = "uninstallall";

		/// <summary>
		/// Parameter specs list accepted aliases separated by a vertical bar, e.g. dbg or debug for
		/// the debug option.
		/// </summary>
		public const string CMD_DEBUG_PARAMS = "dbg|debug";
		public const string CMD_FCODE_PARAMS = "fcode";
		public const string CMD_IGNORE_REBOOT_PARAMS = "ignorereboot";
		public const string CMD_DRY_MODE_PARAMS = "dry|drymode";
		public const string CMD_UNINSTALL_ALL_PARAMS = "ua|uninstallall";

		public const string CMD_DEBUG_DESC = "Debug mode";
		public const string CMD_FCODE_DESC = "Override install blocking mechanism";
		public const string CMD_IGNORE_REBOOT_DESC = "Ignore reboot";
		public const string CMD_DRY_MODE_DESC = "Don't install/uninstall INFs";
		public const string CMD_UNINSTALL_ALL_DESC = "Uninstall all, including INFs";

		public const string INF_CACHE_FILE = "InstalledInfs.xml";

		/// <summary>
		/// Three variants of the Windows uninstall key: the native path, and the paths under
		/// Wow6432Node and Wow3264Node.
		/// </summary>
		public const string REG_UNINSTALL_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		public const string REG_UNINSTALL_PATH_6432 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
		public const string REG_UNINSTALL_PATH_3264 = @"SOFTWARE\Wow3264Node\Microsoft\Windows\CurrentVersion\Uninstall";

		public const string INSTALLER_UI_WINDOW = "InstallerUIWindow";

		#endregion
	}
}
