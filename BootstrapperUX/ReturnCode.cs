/*
 * Integer result codes kept on the model. For example, engine errors set ERROR, or ELEVATION_ERROR
 * for elevation failures, and failed planning sets ERROR.
 */
namespace BootstrapperUX
{
	public enum ReturnCode : int
	{
		SUCCESS = 0,
		NEWER_PRODUCT_FOUND = 101,
		UNSUPPORTED_PRODUCT_UPGRADE = 102,
		UNSUPPORTED_OS = 103,
		OEM_BLOCK = 104,
		LOW_BATTERY_LEVEL = 105,
		BLOCKED_EXTENSION = 107,
		UNSUPPORTED_ADAPTER = 108,
		PENDING_REBOOT = 350,
		CANCELED = 1602,
		ERROR = 1603,
		ELEVATION_ERROR = 1604,
		CMD_ERROR = 1605,
		INSTALLER_ALREADY_RUNNING = 1618,
		UNSUPPORTED_PLATFORM = 1633,
		REBOOT_REQUIRED = 3010
	}
}
