/*
 * Names the XML elements and attributes used to read the installed-packages cache, and gives the
 * Windows folder and its INF subfolder as paths.
 */
using System.IO;

namespace WelvoTra_Common.InstalledPackages
{
    public static class InstalledPackagesDefs
    {
        public const string XML_INSTALLED_PACKAGES_TAG = "InstalledPackages";

        public const string XML_INSTALLATION_MODE_TAG = "InstallationMode";

        public const string XML_PACKAGES_TAG = "Packages";

        public const string XML_MSIS_TAG = "Msis";

        public const string XML_MSI_TAG = "Msi";

        public const string XML_INF_PACKAGES_TAG = "InfPackages";

        public const string XML_INF_PACKAGE_TAG = "InfPackage";

        public const string XML_INF_TAG = "Inf";

        public const string XML_PACKAGE_ID = "Id";

        public const string XML_INF_NAME = "Name";

        public const string XML_INF_PUBLISHED_NAME = "PublishedName";

        /// <summary>
        /// Resolved once from the Windows special folder. WINDOWS_INFS_DIR is built from this
        /// field, which works because static initializers run in textual order and this field is
        /// declared first.
        /// </summary>
        public static readonly string WINDOWS_DIR = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);

        public static readonly string WINDOWS_INFS_DIR = System.IO.Path.Combine(WINDOWS_DIR, "INF");
    }
}
