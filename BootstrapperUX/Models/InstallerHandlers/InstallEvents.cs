/*
 * Connects the model's bootstrapper to general Burn engine events (error, elevation, system
 * shutdown, shutdown, restart required) and mirrors them into the shared model. InitializeEvents
 * and DeInitializeEvents add and remove the same five handlers, so the calls must be paired. Most
 * handlers only log. Errors mark the run failed, and restart requests set RebootRequired.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WelvoTra_Common;

namespace BootstrapperUX.Models.InstallerHandlers
{
	public class InstallEvents : InstallEventHandler
	{
		public InstallEvents(PRIVEDEXInstallBundle model) : base(model) { }

		public override void InitializeEvents()
		{
			m_model.Bootstrapper.Error += OnBurnEvent_Error;
			m_model.Bootstrapper.Elevate += OnBurnEvent_Elevate;
			m_model.Bootstrapper.SystemShutdown += OnBurnEvent_SystemShutdown;
			m_model.Bootstrapper.Shutdown += OnBurnEvent_Shutdown;
			m_model.Bootstrapper.RestartRequired += OnBurnEvent_RestartRequired;
		}

		public override void DeInitializeEvents()
		{
			m_model.Bootstrapper.Error -= OnBurnEvent_Error;
			m_model.Bootstrapper.Elevate -= OnBurnEvent_Elevate;
			m_model.Bootstrapper.SystemShutdown -= OnBurnEvent_SystemShutdown;
			m_model.Bootstrapper.Shutdown -= OnBurnEvent_Shutdown;
			m_model.Bootstrapper.RestartRequired -= OnBurnEvent_RestartRequired;
		}

		void OnBurnEvent_Error(object sender, ErrorEventArgs e)
		{
			Log.Error(string.Format("OnBurnEvent_Error: Data={0}, ErrorCode={1}, ErrorMessage={2}, ErrorType={3}, PackageId={4}, Result={5}, UIHint={6}", string.Join(", ", e.Data), e.ErrorCode, e.ErrorMessage, e.ErrorType, e.PackageId, e.Result, e.UIHint));
			// An elevation error maps to the localized Error_1604 message and ELEVATION_ERROR.
			// Every other error type maps to Error_1603 and ERROR. In both cases Result becomes
			// Failed, whatever the engine later does with the error.
			if (e.ErrorType == ErrorType.Elevate)
			{
				m_model.ResultMessage = m_model.GetLocalizedString("Error_1604");
				m_model.ReturnCode = ReturnCode.ELEVATION_ERROR;
			}
			else
			{
				m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
				m_model.ReturnCode = ReturnCode.ERROR;
			}
			m_model.Result = InstallBundleResult.Failed;
		}

		void OnBurnEvent_Elevate(object sender, ElevateEventArgs e)
		{
			Log.Message("OnBurnEvent_Elevate");
		}

		void OnBurnEvent_SystemShutdown(object sender, SystemShutdownEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_SystemShutdown: Reasons={0}, Result={1}", e.Reasons, e.Result));
		}

		void OnBurnEvent_Shutdown(object sender, ShutdownEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_Shutdown: Result={0}", e.Result));
		}

		void OnBurnEvent_RestartRequired(object sender, RestartRequiredEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_RestartRequired: Restart={0}", e.Restart));
			// Only sets the flag and never clears it. Acting on the restart is left to whoever
			// reads RebootRequired.
			m_model.RebootRequired = true;
		}
	}
}
