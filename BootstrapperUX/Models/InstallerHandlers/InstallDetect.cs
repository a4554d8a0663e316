/*
 * Drives the detect phase of a Burn run and turns its results into the model's launch action and
 * plan. Package-begin events write the engine numeric variables "<id>_Installed" and
 * "<id>_Install". Related-bundle events add entries to Bundle.Packages and may mark the run
 * Blocked or reboot-pending. DetectComplete reads all of that state to choose the action, block
 * the run, show the window or call Plan, so it relies on Burn raising the package and
 * related-bundle events first. The remaining handlers only log.
 */
using System;


using WelvoTra_Common.InstalledInfs;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BootstrapperUX.Models.InstallerHandlers
{
    public class InstallDetect: InstallEventHandler
    {
        public InstallDetect(PRIVEDEXInstallBundle model):
            base(model)
        {
        }

        public override void InitializeEvents()
        {
            m_model.Bootstrapper.DetectBegin += OnBurnEvent_DetectBegin;
            m_model.Bootstrapper.DetectComplete += OnBurnEvent_DetectComplete;
            m_model.Bootstrapper.DetectPackageBegin += OnBurnEvent_DetectPackageBegin;
            m_model.Bootstrapper.DetectPackageComplete += OnBurnEvent_DetectPackageComplete;
            m_model.Bootstrapper.DetectRelatedBundle += OnBurnEvent_DetectRelatedBundle;
            m_model.Bootstrapper.DetectUpdate += OnBurnEvent_DetectUpdate;
            m_model.Bootstrapper.DetectUpdateBegin += OnBurnEvent_DetectUpdateBegin;
            m_model.Bootstrapper.DetectUpdateComplete += OnBurnEvent_DetectUpdateComplete;
            m_model.Bootstrapper.DetectPriorBundle += OnBurnEvent_DetectPriorBundle;
            m_model.Bootstrapper.ResolveSource += OnBurnEvent_ResolveSource;
        }

        public override void DeInitializeEvents()
        {
            m_model.Bootstrapper.DetectBegin -= OnBurnEvent_DetectBegin;
            m_model.Bootstrapper.DetectComplete -= OnBurnEvent_DetectComplete;
            m_model.Bootstrapper.DetectPackageBegin -= OnBurnEvent_DetectPackageBegin;
            m_model.Bootstrapper.DetectPackageComplete -= OnBurnEvent_DetectPackageComplete;
            m_model.Bootstrapper.DetectRelatedBundle -= OnBurnEvent_DetectRelatedBundle;
            m_model.Bootstrapper.DetectUpdate -= OnBurnEvent_DetectUpdate;
            m_model.Bootstrapper.DetectUpdateBegin -= OnBurnEvent_DetectUpdateBegin;
            m_model.Bootstrapper.DetectUpdateComplete -= OnBurnEvent_DetectUpdateComplete;
            m_model.Bootstrapper.DetectPriorBundle -= OnBurnEvent_DetectPriorBundle;
            m_model.Bootstrapper.ResolveSource -= OnBurnEvent_ResolveSource;
        }

        /// <summary>
        /// Blocks the run unless at least one bundle package is listed in the current mode's
        /// features and has _Install at 1, as left by OnBurnEvent_DetectPackageBegin. Example: with
        /// packages A and B, features listing only B, and B_Install = 1, the check passes; with
        /// B_Install = 0, or with no packages at all, the run becomes Blocked with ERROR.
        /// </summary>
        void ValidateInfInstallation()
        {
            bool infSelected = false;
            foreach (var packageId in m_model.Bundle.Packages.Keys)
            {
                var modeFeatures = m_model.BundleDefinition.InstallationModes[m_model.BundleSettings.InstallationMode].Features;
                // The && limits the variable read to packages the mode lists, so related bundles
                // added by OnBurnEvent_DetectRelatedBundle are skipped unless the mode names their
                // product code.
                if (modeFeatures.ContainsKey(packageId) && m_model.Engine.NumericVariables[packageId + "_Install"] == 1)
                {
                    infSelected = true;
                    break;
                }
            }

            if (!infSelected)
            {
                Log.Error($@"No INF is set for installation");
                m_model.Result = InstallBundleResult.Blocked;
                m_model.ReturnCode = ReturnCode.ERROR;
                m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
            }
        }

        /// <summary>
        /// A package counts as installed only when its id appears in the INF cache file; a missing
        /// cache file means nothing is reported installed.
        /// </summary>
        bool IsPackageInstalled(string packageId)
        {
            bool installed = false;
            if (m_model.FileSystem.FileExists(m_model.BundlePaths.InfCacheFilePath))
            {
                InstalledInfsSettings infs = new InstalledInfsSettings(m_model.BundlePaths.InfCacheFilePath, m_model.XmlDocumentWrapper);
                foreach (var installedInf in infs.InstalledInfs)
                {
                    if (installedInf.PackageId == packageId)
                    {
                        installed = true;
                        break;
                    }
                }
            }
            return installed;
        }

        /// <summary>
        /// Joins three localized help lines, each ending in a newline; used as the result message
        /// for the Help action.
        /// </summary>
        string GetHelpMessage()
        {
            string message = string.Empty;
            message += m_model.GetLocalizedString("IDS_HelpText_Silent") + "\n";
            message += m_model.GetLocalizedString("IDS_HelpText_Log") + "\n";
            message += m_model.GetLocalizedString("IDS_HelpText_Repair") + "\n";
            return message;
        }

        //---------------------------------------------------------------
        // Burn  EventHandler

        void OnBurnEvent_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectBegin: Installed={e.Installed}, PackageCount={e.PackageCount}, Result={e.Result}");
            // Because this runs before any package is detected, the package handlers already see
            // Uninstall and skip selecting packages.
            if (m_model.UninstallAll)
            {
                m_model.InstallAction = LaunchAction.Uninstall;
            }
        }

        void OnBurnEvent_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectComplete: Status={e.Status}");

            // A failed detect ends the run with ERROR; without the full UI the dispatcher is shut
            // down, with it the window shows the result.
            if (0 != e.Status)
            {
                m_model.Result = InstallBundleResult.Failed;
                m_model.ReturnCode = ReturnCode.ERROR;
                m_model.ResultMessage = m_model.GetLocalizedString("Error_1603");
                m_model.State = InstallBundleState.Finalize;
                if (Display.Full != m_model.Display)
                    WelvoTra.Dispatcher.InvokeShutdown();
                else
                    m_model.Bootstrapper.RunOnUIThread(() => m_model.Bootstrapper.InstallerUIWindow.Show());
                // Returning here skips INF validation and Plan, so nothing is planned after a
                // failed detect.
                return;
            }

            try
            {
                // Uninstall needs no selected INF, so the check runs for every other action, Help
                // included.
                if (m_model.InstallAction != LaunchAction.Uninstall)
                {
                    ValidateInfInstallation();
                }

                // A pending reboot, for example one flagged in OnBurnEvent_DetectRelatedBundle,
                // blocks the run unless IgnoreReboot is set.
                if (!m_model.IgnoreReboot && m_model.RebootRequired)
                {
                    //Prevent installation because a previous install was detected and a reboot is required
                    m_model.ReturnCode = ReturnCode.PENDING_REBOOT;
                    m_model.ResultMessage = m_model.GetLocalizedString("Error_350");
                    Log.Error($"Forcing ReturnCode to {m_model.ReturnCode} due to required reboot");
                    m_model.Result = InstallBundleResult.Blocked;
                }

                // Help replaces whatever result and message were set above, including Blocked,
                // with the help text.
                if (LaunchAction.Help == m_model.InstallAction)
                {
                    m_model.ResultMessage = GetHelpMessage();
                    m_model.Result = InstallBundleResult.Help;
                    m_model.State = InstallBundleState.Finalize;
                    if (Display.Full != m_model.Display)
                    {
                        WelvoTra.Dispatcher.InvokeShutdown();
                    }
                }

                // In full UI, Plan is not called here; the window is shown on the UI thread. Idle
                // is skipped for Help so its Finalize state stays.
                if (Display.Full == m_model.Display)
                {
                    if (m_model.InstallAction != LaunchAction.Help)
                    {
                        m_model.State = InstallBundleState.Idle;
                    }

                    m_model.Bootstrapper.RunOnUIThread(() =>
                    {
                        m_model.Bootstrapper.InstallerUIWindow.Show();
                    });
                }
                else
                {
                    // With no UI, an already installed bundle is repaired instead of installed
                    // again; help stays help.
                    if (m_model.IsInstalled && m_model.InstallAction != LaunchAction.Uninstall && m_model.InstallAction != LaunchAction.Help)
                    {
                        m_model.InstallAction = LaunchAction.Repair;
                    }
                }

                // Blocked can come from ValidateInfInstallation, the reboot check or
                // OnBurnEvent_DetectRelatedBundle. Otherwise, Unknown and Layout fall back to
                // Install, and without the full UI planning starts at once.
                if (m_model.Result != InstallBundleResult.Blocked)
                {
                    if (m_model.InstallAction == LaunchAction.Unknown || m_model.InstallAction == LaunchAction.Layout)
                    {
                        m_model.InstallAction = LaunchAction.Install;
                    }

                    if (Display.Full != m_model.Display)
                    {
                        m_model.Plan();
                    }
                }
                else
                {
                    m_model.State = InstallBundleState.Finalize;
                    m_model.Result = InstallBundleResult.Failed;

                    // Keeps a specific code such as PENDING_REBOOT or NEWER_PRODUCT_FOUND and only
                    // replaces SUCCESS with ERROR.
                    if (m_model.ReturnCode == ReturnCode.SUCCESS)
                    {
                        m_model.ReturnCode = ReturnCode.ERROR;
                    }
                    Log.Error("Unable to detect bundle packages");
                    if (Display.Full != m_model.Display)
                    {
                        WelvoTra.Dispatcher.InvokeShutdown();
                    }
                }
            }
            catch (Exception exception)
            {
                // The base handler leaves the run Blocked with ERROR in Finalize; the remaining
                // steps of this method are skipped.
                ExceptionHandler(exception, e);
            }
        }

        void OnBurnEvent_DetectPackageBegin(object sender, DetectPackageBeginEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectPackageBegin: PackageId={e.PackageId}, Result={e.Result}");

            try
            {
                // Any exception in this block, including a failed lookup of the package id, goes
                // to ExceptionHandler, which blocks the run.
                Package package = m_model.Bundle.Packages[e.PackageId];

                // _Installed is written only for Repair and Uninstall. INF component and extension
                // packages take it from the INF cache file, and every other package is reported as
                // installed.
                if((m_model.InstallAction == LaunchAction.Repair || m_model.InstallAction == LaunchAction.Uninstall))
                {
                    if (package is InfComponentPackage || package is InfExtensionPackage)
                    {
                        if (IsPackageInstalled(package.Id))
                        {
                            m_model.Engine.NumericVariables[package.Id + "_Installed"] = 1;
                        }
                        else 
                        {
                            m_model.Engine.NumericVariables[package.Id + "_Installed"] = 0;
                        }
                    }
                    else
                    {
                        m_model.Engine.NumericVariables[package.Id + "_Installed"] = 1;
                    }
                }

                // _Install starts at 0 for each package. It stays 0 for Uninstall and for any
                // package that is neither an INF component nor an INF extension package.
                m_model.Engine.NumericVariables[package.Id + "_Install"] = 0;
                if (m_model.InstallAction != LaunchAction.Uninstall)
                {
                    if (package is InfComponentPackage || package is InfExtensionPackage)
                    {
                        var modeFeatures = m_model.BundleDefinition.InstallationModes[m_model.BundleSettings.InstallationMode].Features;
                        if (modeFeatures.ContainsKey(package.Id))
                        {
                            var architecture = modeFeatures[package.Id].Architecture;
                            // A feature whose architecture is set and differs from
                            // CurrentPlatform, compared ignoring case, is skipped. For example,
                            // "x64" against "X64" matches and continues, while "x86" against "x64"
                            // returns with _Install at 0. A null architecture means no
                            // restriction.
                            if (architecture != null && !string.Equals(architecture, m_model.CurrentPlatform, StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_model.Engine.NumericVariables[package.Id + "_Install"] = 0;
                                return;
                            }
                        }

                        // An extension is selected only when the mode lists it and one of its
                        // payloads is an InfExtensionPayload with a non-null InfPath. The first
                        // such payload sets _Install to 1 and ends the search.
                        if (package is InfExtensionPackage)
                        {
                            m_model.Engine.NumericVariables[package.Id + "_Install"] = 0;

                            if(m_model.BundleDefinition.InstallationModes[m_model.BundleSettings.InstallationMode].Features.ContainsKey(package.Id))
                            {
                                foreach (Payload payload in package.Payloads)
                                {
                                    if (payload is InfExtensionPayload extensionPayload && extensionPayload.InfPath != null)
                                    {
                                        m_model.Engine.NumericVariables[package.Id + "_Install"] = 1;
                                        Log.Warning("Warning! Installation mode \"" + m_model.BundleSettings.InstallationMode +"\" skipped the Extension \"" + package.DisplayName + "\" because the file is not in the folder \"Extensions\"");
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // For Repair, an extension the mode does not list is reported as
                                // not installed, overriding the cache-based value set above.
                                if (m_model.InstallAction == LaunchAction.Repair)
                                {
                                    m_model.Engine.NumericVariables[package.Id + "_Installed"] = 0;
                                }
                            }
                        }
                        else if(m_model.BundleDefinition.InstallationModes[m_model.BundleSettings.InstallationMode].Features.ContainsKey(package.Id))
                        {
                            m_model.Engine.NumericVariables[package.Id + "_Install"] = 1;
                        }
                        else
                        {
                            m_model.Engine.NumericVariables[package.Id + "_Install"] = 0;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler(exception, e);
            }
        }

        void OnBurnEvent_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectPackageComplete: PackageId={e.PackageId}, State={e.State}, Status={e.Status}");
        }

        void OnBurnEvent_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectRelatedBundle: BundleTag={e.BundleTag}, Operation={e.Operation}, PerMachine={e.PerMachine}, ProductCode={e.ProductCode}, RelationType={e.RelationType}, Result={e.Result}, Version={e.Version}");
            var productVersion = e.Version;
            try
            {
                // Each related bundle is added to Bundle.Packages under its product code, so
                // ValidateInfInstallation also iterates it.
                Package detectedPackage = new Package();
                detectedPackage.Id = e.ProductCode;
                detectedPackage.Version = e.Version.ToString();
                m_model.Bundle.Packages.Add(detectedPackage.Id, detectedPackage);

                if (m_model.InstallAction != LaunchAction.Uninstall)
                {
                    if(e.Operation == RelatedOperation.Downgrade || productVersion > m_model.Version || (productVersion.Major == m_model.Version.Major && productVersion.Minor == m_model.Version.Minor && productVersion.Build == m_model.Version.Build))
                    {
                        if (productVersion > m_model.Version)
                        {
                            m_model.ReturnCode = ReturnCode.NEWER_PRODUCT_FOUND;
                            m_model.ResultMessage = m_model.GetLocalizedString("IDS_INTEL_NEWER_PRODUCT_INSTALLED");
                            Log.Error($"Forcing ReturnCode to {m_model.ReturnCode} due to newer product found installed");
                        }
                        else
                        {
                            m_model.ReturnCode = ReturnCode.UNSUPPORTED_PRODUCT_UPGRADE;
                            m_model.ResultMessage = m_model.ResolveBurnVariables(m_model.GetLocalizedString("IDS_INTEL_NOT_SUPPORTED_UPGRADE"));
                            Log.Error($"Forcing ReturnCode to {m_model.ReturnCode} due to unsupported product upgrade found");
                        }
                        m_model.Result = InstallBundleResult.Blocked; //Prevent installation because a previous install was detected
                    }
                }

                // This runs for every action, Uninstall included; OnBurnEvent_DetectComplete acts
                // on the flag unless IgnoreReboot is set.
                if (Bundle.IsRebootPendingForBundle(e.ProductCode, m_model.OsRegistry))
                {
                    Log.Error($"RebootRequired: Reboot key exists for bundle " + e.ProductCode);
                    m_model.RebootRequired = true;
                }
                // Each related bundle overwrites this, so the last one raised wins; an exception
                // above skips it.
                m_model.UpgradeAction = e.Operation;
            }
            catch (Exception exception)
            {
                ExceptionHandler(exception, e);
            }
        }

        void OnBurnEvent_DetectPriorBundle(object sender, DetectPriorBundleEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectPriorBundle: BundleId={e.BundleId}, Result={e.Result}");
        }

        /// <summary>
        /// The update and prior-bundle handlers only log; they change neither the model nor the
        /// event result.
        /// </summary>
        void OnBurnEvent_DetectUpdate(object sender, DetectUpdateEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectUpdate: Content={e.Content}, ContentType={e.ContentType}, Result={e.Result}, Size={e.Size}, Summary={e.Summary}, Title={e.Title}, UpdateLocation={e.UpdateLocation}, Version={e.Version}");
        }

        void OnBurnEvent_DetectUpdateBegin(object sender, DetectUpdateBeginEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectUpdateBegin: Result={e.Result}, UpdateLocation={e.UpdateLocation}");
        }

        void OnBurnEvent_DetectUpdateComplete(object sender, DetectUpdateCompleteEventArgs e)
        {
            Log.Message($"OnBurnEvent_DetectUpdateComplete: Status={e.Status}, UpdateLocation={e.UpdateLocation}");
        }

        void OnBurnEvent_ResolveSource(object sender, ResolveSourceEventArgs e)
        {
            Log.Message($"OnBurnEvent_ResolveSource: DownloadSource={e.DownloadSource}, LocalSource={e.LocalSource}, PackageOrContainerId={e.PackageOrContainerId}, PayloadId={e.PayloadId}, Result={e.Result}");
        }

    }
}
