/*
 * Contract for objects that subscribe and unsubscribe engine event handlers and handle exceptions
 * raised inside them.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
	public interface InstallEventHandlerInterface
	{
		void InitializeEvents();
		void DeInitializeEvents();

		void ExceptionHandler(Exception ex, EventArgs e);
	}
}
