using System.Collections.Generic;

namespace WelvoTra_Common
{
    /// <summary>
    /// Actions to perform for a single package during installation
    /// </summary>
    public enum PackagePlanAction
    {
        /// <summary>
        /// Action not set yet
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Don't touch
        /// </summary>
        None,

        /// <summary>
        /// Just install as new package
        /// </summary>
        Install,

        /// <summary>
        /// Unistall prior installation
        /// </summary>
        Uninstall,

        /// <summary>
        /// Repair
        /// </summary>
        Repair,

        /// <summary>
        /// Modify
        /// </summary>
        Modify,

        /// <summary>
        /// Upgrade
        /// </summary>
        Upgrade,
    }

    /// <summary>
    /// Representation of result state of the package after installation or uninstallation
    /// </summary>
    public enum PackageInstallResult
    {
        /// <summary>
        /// Expected values only; a new member must also be handled wherever results are mapped to
        /// exit codes.
        /// </summary>
        Success, // The install was successfull
        Failure, // General failure, not recoverable
        /// <summary>
        /// Distinct from Failure, so the bundle can report a reboot instead of an error.
        /// </summary>
        RebootRequired, // Some packs was installed, but reboot needed to installation proceed
        /// <summary>
        /// Marks a package whose previous installation must be removed before this one can proceed.
        /// </summary>
        CleanUninstallFailed, // Some packs was installed, that should be uninstalled first
    }

    /// <summary>
    /// One package of the bundle, combining its manifest data with the plan and result state of the
    /// current run.
    /// </summary>
    public interface IPackage
    {
        /// <summary>
        /// Identifier of package used to control package installation state or property
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Name of the package to be displayed in UI
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Description of the package to be displayed in UI
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Determine internal UI of this package used during installation is displayed
        /// </summary>
        bool DisplayInternalUI { get; set; }

        /// <summary>
        /// Product of MSI package (will be null for non-MSI packages)
        /// </summary>
        string ProductCode { get; set; }

        /// <summary>
        /// Version of this package
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Identifier of variable containing path to log of current package installation
        /// </summary>
        string LogPathVariable { get; set; }

        /// <summary>
        /// Determines if this package will be installed during installation
        /// </summary>
        bool Installable { get; set; }

        /// <summary>
        /// Action of this package during installation or uninstallation
        /// Decision is made prior to installation process and is used by wix engine
        /// </summary>
        PackagePlanAction PlanAction { get; set; }

        /// <summary>
        /// Result of package installation or uninstallation
        /// </summary>
        PackageInstallResult Result { get; set; }
        /// <summary>
        /// Payload files that belong to this package.
        /// </summary>
        List<IPayload> Payloads { get; set; }
    }
}
