/*
 * Shared XML element names for reading the installed-INF list, plus the Windows INF folder path.
 */
using System;
using System.IO;

namespace WelvoTra_Common.InstalledInfs {
    public static class InstalledInfsDefs {
        public const string XML_INFS_TAG = "Infs";
        public const string XML_INF_TAG = "Inf";
        public const string XML_PACKAGE_ID = "ID";
        public const string XML_INF_NAME = "Name";
        public const string XML_INF_PUBLISHED_NAME = "PublishedName";

        public static readonly string WINDOWS_DIR = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        /// <summary>
        /// Computed once, when the class is first used; a Windows folder of C:\Windows yields
        /// C:\Windows\INF.
        /// </summary>
        public static readonly string WINDOWS_INFS_DIR = Path.Combine(WINDOWS_DIR, "INF");
    }
}
