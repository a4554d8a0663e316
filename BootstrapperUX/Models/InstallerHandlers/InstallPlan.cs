/*
 * Handles the Burn engine's planning phase and starts the apply phase once planning succeeds. For
 * each package it picks the requested state. For INF packages and the Pre_Install package it also
 * writes command lines into engine string variables named after the package ID plus
 * _InstallCommand, _RepairCommand or _UninstallCommand. PlanComplete then calls Engine.Apply,
 * shuts the dispatcher down for a non-full display, or records failure. PlanPackageComplete stores
 * each package's resulting action on the package object.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WelvoTra_Common;

namespace BootstrapperUX.Models.InstallerHandlers
{
	public class InstallPlan : InstallEventHandler
	{
		public InstallPlan(PRIVEDEXInstallBundle model) : base(model) { }

		public override void InitializeEvents()
		{
			m_model.Bootstrapper.PlanBegin += OnBurnEvent_PlanBegin;
			m_model.Bootstrapper.PlanComplete += OnBurnEvent_PlanComplete;
			m_model.Bootstrapper.PlanRelatedBundle += OnBurnEvent_PlanRelatedBundle;
			m_model.Bootstrapper.PlanPackageBegin += OnBurnEvent_PlanPackageBegin;
			m_model.Bootstrapper.PlanPackageComplete += OnBurnEvent_PlanPackageComplete;
		}

		public override void DeInitializeEvents()
		{
			m_model.Bootstrapper.PlanBegin -= OnBurnEvent_PlanBegin;
			m_model.Bootstrapper.PlanComplete -= OnBurnEvent_PlanComplete;
			m_model.Bootstrapper.PlanRelatedBundle -= OnBurnEvent_PlanRelatedBundle;
			m_model.Bootstrapper.PlanPackageBegin -= OnBurnEvent_PlanPackageBegin;
			m_model.Bootstrapper.PlanPackageComplete -= OnBurnEvent_PlanPackageComplete;
		}

		/// <summary>
		/// Returns the state the engine should plan, usually requestState unchanged. An extension
		/// package with no matching file returns None instead. The method throws when a component
		/// package has no matching file or when a payload's type does not fit its package; the
		/// caller's catch then marks the run failed.
		/// </summary>
		protected virtual RequestState PlanPackage(string packageId, RequestState requestState)
		{
			Log.Message(string.Format("PlanPackage({0}, {1})", packageId, requestState));

			// We can specify some custom arguments for specific packages
			var package = m_model.Bundle.Packages[packageId];
			if (package is InfComponentPackage || package is InfExtensionPackage)
			{
				string cmdLine = string.Empty;
				StringBuilder sb = new StringBuilder();

				// The bracketed WixBundleLog_ name is a Burn variable reference that the engine
				// formats. The trailing -f takes the quoted file list appended below.
				cmdLine += "-l \"[WixBundleLog_" + packageId + "]\" -ic \"" + m_model.BundlePaths.InfCacheFilePath + "\" -pi \"" + packageId + "\" -f ";

				// Only payloads whose names appear in this feature's Files list are passed on, so
				// the feature limits which INFs reach the command.
				SelectableFeatureInf feature = m_model.BundleDefinition.SelectableFeatures[packageId] as SelectableFeatureInf;

				foreach (var payload in package.Payloads)					//We pass to the InfInstaller just the infs
				{
					if (payload is InfComponentPayload)
					{
						if (!(package is InfComponentPackage))
						{
							throw new System.Exception("Error, package is not InfComponentPackage");
						}

						if (feature.Files.Contains(payload.Name))
						{
							// Component payloads contribute their Name, while extension payloads
							// contribute their InfPath and only when it is set. Each entry is
							// single-quoted and followed by a comma.
							sb.Append("'" + payload.Name + "',");
						}
					}
					else if (payload is InfExtensionPayload payloadExt)
					{
						if (!(package is InfExtensionPackage))
						{
							throw new System.Exception("Error, package is not InfExtensionPackage");
						}

						if (feature.Files.Contains(payloadExt.Name) && payloadExt.InfPath != null)
						{
							sb.Append("'" + payloadExt.InfPath + "',");
						}
					}
				}

				if (sb.Length == 0)
				{
					if (package is InfExtensionPackage)
					{
						Log.Message("No file was appended for extension, don't plan anything");
						return RequestState.None;
					}
					else
					{
						throw new System.Exception("No file was appended");
					}
				}

				// Drops the final comma. For example, payloads a.inf and b.inf give
				// 'a.inf','b.inf', which is then wrapped in double quotes as the -f value.
				var fileList = sb.ToString().Remove(sb.Length - 1);

				cmdLine += "\"" + fileList + "\"";

				// -drymode is added to the shared string, so the install, repair and uninstall
				// commands all carry it.
				if (m_model.DryMode)
				{
					cmdLine += " -drymode";
				}
				m_model.Engine.StringVariables[packageId + "_InstallCommand"] = "-i " + cmdLine;
				m_model.Engine.StringVariables[packageId + "_RepairCommand"] = "-r " + cmdLine;

				// The uninstall command is written only when UninstallAll is set and the package
				// is an InfPackage. Otherwise this method leaves that variable unchanged.
				if (package is InfPackage)
				{
					if (m_model.UninstallAll)
						m_model.Engine.StringVariables[packageId + "_UninstallCommand"] = "-u " + cmdLine;
				}
			}
			else if (packageId == "Pre_Install")
			{
				// Pre_Install gets a fixed argument set built from the bundle paths and the
				// bundle's original source. Its request state is returned unchanged.
				m_model.Engine.StringVariables[packageId + "_InstallCommand"] = "-preinstall -s \"" + m_model.BundlePaths.SettingsPath +
					 "\" -b \"" + m_model.Engine.StringVariables["WixBundleOriginalSource"] + "\"" +
					 " -c \"" + m_model.BundlePaths.BundleCachePath + "\" -ic \"" + m_model.BundlePaths.InfCacheFilePath + "\" -l \"[WixBundleLog_Pre_Install]\"";
			}

			return requestState;
		}

		void OnBurnEvent_PlanBegin(object sender, PlanBeginEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_PlanBegin: PackageCount={0}, Result={1}", e.PackageCount, e.Result));
			m_model.State = InstallBundleState.Planning;
		}

		void OnBurnEvent_PlanComplete(object sender, PlanCompleteEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_PlanComplete: Status={0}", e.Status));

			// A nonzero planning status fails the run before anything is applied; a non-full UI
			// shuts down at once since no window is waiting.
			if (e.Status != 0)
			{
				m_model.Result = InstallBundleResult.Failed;
				m_model.ReturnCode = ReturnCode.ERROR;
				m_model.State = InstallBundleState.Finalize;
				if (m_model.Display != Display.Full)
					WelvoTra.Dispatcher.InvokeShutdown();
				return;
			}

			try
			{
				// Status is always 0 here, because a nonzero status returned above. Apply runs
				// only for Install, Repair or Uninstall when Result is not Blocked. A blocked run,
				// or any other action except Help, falls to the failure branch with ERROR.
				if (e.Status == 0 && m_model.Result != InstallBundleResult.Blocked
					 && (m_model.InstallAction == LaunchAction.Install
					 || m_model.InstallAction == LaunchAction.Repair
					 || m_model.InstallAction == LaunchAction.Uninstall))
				{
					// IntPtr.Zero is passed as the parent window handle.
					m_model.Engine.Apply(IntPtr.Zero);
				}
				else if (m_model.InstallAction == LaunchAction.Help)
				{
					if (m_model.Display != Display.Full)
						WelvoTra.Dispatcher.InvokeShutdown();
				}
				else
				{
					m_model.ReturnCode = ReturnCode.ERROR;
					m_model.Result = InstallBundleResult.Failed;
					m_model.State = InstallBundleState.Finalize;
					if (m_model.Display != Display.Full)
						WelvoTra.Dispatcher.InvokeShutdown();
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex, e);
			}
		}

		void OnBurnEvent_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_PlanRelatedBundle: BundleId={0}, Result={1}, State={2}", e.BundleId, e.Result, e.State));

			// Related bundles are forced Absent, which removes them, only when this run has no
			// relation type. When the run is itself part of a related operation, the engine's
			// chosen state is kept.
			if (m_model.Command.Relation != RelationType.None)
				return;

			e.State = RequestState.Absent;
		}


		void OnBurnEvent_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_PlanPackageBegin: PackageId={0}, Result={1}, State={2}", e.PackageId, e.Result, e.State));
			try
			{
				var package = m_model.Bundle.Packages[e.PackageId];
				// Matching is by substring, so any package whose ID contains NetFx is never
				// planned, whatever state the engine requested.
				if (e.PackageId.Contains("NetFx"))
				{
					e.State = RequestState.None;
				}
				else
				{
					e.State = PlanPackage(e.PackageId, e.State);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex, e);
			}
		}

		void OnBurnEvent_PlanPackageComplete(object sender, PlanPackageCompleteEventArgs e)
		{
			Log.Message(string.Format("OnBurnEvent_PlanPackageComplete: Execute={0}, PackageId={1}, Requested={2}, Rollback={3}, State={4}, Status={5}", e.Execute, e.PackageId, e.Requested, e.Rollback, e.State, e.Status));
			try
			{
				var package = m_model.Bundle.Packages[e.PackageId];

				// During Install, a package that is Present but requested Absent is recorded as
				// being uninstalled. Every other case copies the bundle's launch action, e.g.
				// Repair stays Repair.
				if (m_model.InstallAction == LaunchAction.Install && e.State == PackageState.Present && e.Requested == RequestState.Absent)
				{
					package.PlanAction = LaunchAction.Uninstall;
				}
				else
				{
					package.PlanAction = m_model.InstallAction;
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler(ex, e);
			}
		}

	}
}
