/*
 * Tracks the Burn engine's execute phase. It records which package is running, copies overall
 * progress into the model, flags reboots and turns a requested cancel into an engine cancel.
 * Cancellation works through shared state: code elsewhere sets the model's Result to Cancelled,
 * and the next progress callback answers Result.Cancel and moves State to Canceling. Exceptions
 * thrown inside handlers are caught and sent to ExceptionHandler, which marks the run Failed.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
	public class InstallExecute : InstallEventHandler
	{
		public InstallExecute(PRIVEDEXInstallBundle model) : base(model) { }

		public override void InitializeEvents()
		{
			m_model.Bootstrapper.ExecuteBegin += OnBurnEvent_ExecuteBegin;
			m_model.Bootstrapper.ExecuteComplete += OnBurnEvent_ExecuteComplete;
			m_model.Bootstrapper.ExecutePackageBegin += OnBurnEvent_ExecutePackageBegin;
			m_model.Bootstrapper.ExecutePackageComplete += OnBurnEvent_ExecutePackageComplete;
			m_model.Bootstrapper.ExecuteProgress += OnBurnEvent_ExecuteProgress;
			m_model.Bootstrapper.ExecuteFilesInUse += OnBurnEvent_ExecuteFilesInUse;
		}

		public override void DeInitializeEvents()
		{
			m_model.Bootstrapper.ExecuteBegin -= OnBurnEvent_ExecuteBegin;
			m_model.Bootstrapper.ExecuteComplete -= OnBurnEvent_ExecuteComplete;
			m_model.Bootstrapper.ExecutePackageBegin -= OnBurnEvent_ExecutePackageBegin;
			m_model.Bootstrapper.ExecutePackageComplete -= OnBurnEvent_ExecutePackageComplete;
			m_model.Bootstrapper.ExecuteProgress -= OnBurnEvent_ExecuteProgress;
			m_model.Bootstrapper.ExecuteFilesInUse -= OnBurnEvent_ExecuteFilesInUse;
		}

		#region Helper methods

		/// <summary>
		/// Runs the inherited handling first, then forces Result to Failed. This overwrites a
		/// pending Cancelled, after which CheckCancelled returns Ok.
		/// </summary>
		public override void ExceptionHandler(Exception ex, EventArgs e)
		{
			base.ExceptionHandler(ex, e);
			m_model.Result = InstallBundleResult.Failed;
		}

		/// <summary>
		/// Only a Cancelled result maps to Result.Cancel. Every other value, including Failed, lets
		/// the engine continue.
		/// </summary>
		Result CheckCancelled()
		{
			if (m_model.Result == InstallBundleResult.Cancelled)
				return Result.Cancel;
			return Result.Ok;
		}

		#endregion

		void OnBurnEvent_ExecuteBegin(object sender, ExecuteBeginEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecuteBegin: PackageCount={0}, Result={1}", e.PackageCount, e.Result));
		}

		void OnBurnEvent_ExecuteComplete(object sender, ExecuteCompleteEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecuteComplete: Status={0}", e.Status));
		}

		void OnBurnEvent_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecutePackageBegin: PackageId={0}, Result={1}, ShouldExecute={2}", e.PackageId, e.Result, e.ShouldExecute));
			try
			{
				// Falls back to the raw engine package ID when the lookup yields null, so
				// CurrentPackage is set unless the lookup throws. A throw goes to
				// ExceptionHandler.
				var package = m_model.Bundle.Packages[e.PackageId];
				m_model.CurrentPackage = package != null ? package.Id : e.PackageId;
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex, e);
			}
		}

		void OnBurnEvent_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecutePackageComplete: PackageId={0}, Restart={1}, Result={2}, Status={3}", e.PackageId, e.Restart, e.Result, e.Status));
			// Only RestartRequired sets the flag, and other restart values leave it untouched. One
			// package needing a restart therefore keeps RebootRequired true for the rest of the
			// run.
			if (e.Restart == ApplyRestart.RestartRequired)
				m_model.RebootRequired = true;
		}

		void OnBurnEvent_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecuteProgress: OverallPercentage={0}, PackageId={1}, ProgressPercentage={2}, Result={3}", e.OverallPercentage, e.PackageId, e.ProgressPercentage, e.Result));
			try
			{
				// The overall percentage is stored as reported, e.g. 42 for 42%, before the cancel
				// check. The last progress value is therefore kept even when this callback
				// cancels.
				m_model.CurrentProgress = e.OverallPercentage;
				// Writing e.Result back is what tells the engine to stop. Setting the model to
				// Cancelled does nothing until this callback fires.
				e.Result = CheckCancelled();
				if (e.Result == Result.Cancel)
					m_model.State = InstallBundleState.Canceling;
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex, e);
			}
		}

		void OnBurnEvent_ExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_ExecuteFilesInUse: Files={0}, PackageId={1}, Result={2}", string.Join(", ", e.Files), e.PackageId, e.Result));
		}
	}
}
