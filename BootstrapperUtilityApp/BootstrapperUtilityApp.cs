/*
 * Reads pre-install arguments from a command-line parser, copies the bundle's folder into a cache
 * folder, and writes an XML file listing the INF and MSI package ids. Init must run before Run:
 * Init fills the instance fields (phase, paths, package lists) from the parser, and Run reads only
 * those fields. Without the pre-install switch, Init leaves the phase at UNKNOWN, and Run then
 * does nothing and returns SUCCESS. Failures come back as ReturnCode values rather than
 * exceptions, since PreInstall catches any exception and turns it into ERROR.
 */
using System;
using CommonUtils.OsCommandLine;
using CommonUtils.OsDebugLog;
using CommonUtils.OsFiles;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using CommonUtils.OsFiles.XmlDocumentWrapper;

namespace BootstrapperUtilityApp
{
    /// <summary>
    /// Main returns these values as the process exit code, so the implicit numbering matters:
    /// SUCCESS is 0, ERROR is 1 and MISSING_ARG is 2, and reordering the members changes the exit
    /// codes.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
        ERROR,
        MISSING_ARG,
    }

    /// <summary>
    /// UNKNOWN is what a new instance holds, because the constructor never assigns m_installPhase;
    /// only InitPreInstall sets PRE_INSTALL.
    /// </summary>
    public enum InstallPhase
    {
        UNKNOWN = 0,
        PRE_INSTALL,
    }

    /// <summary>
    /// Two-step contract: Init reads the arguments and Run acts on them. RunBootstrapperUtilityApp
    /// calls them in that order and does not call Run when Init fails.
    /// </summary>
    public interface IBootstrapperUtilityApp
    {
        ReturnCode Init( ICommandLineParser cmdParser );
        ReturnCode Run();
    }

    public class BootstrapperUtilityApp : IBootstrapperUtilityApp
    {
        private ILogger m_logger;
        private IFileSystem m_fileSystem;
        private IXmlDocumentWrapperProvider m_xmlDocumentWrapperProvider;

        private InstallPhase m_installPhase;
        private string m_bundlePath;
        private string m_bundleCachePath;
        /// <summary>
        /// Filled by splitting comma-separated arguments. The lists are appended to and never
        /// cleared, so a second Init with the pre-install switch set would add every id again.
        /// </summary>
        private List<string> m_infPackages;
        private List<string> m_msiPackages;
        /// <summary>
        /// The constructor does not set this, so it stays null unless InitPreInstall reads it.
        /// PreInstall saves the package cache XML to this path.
        /// </summary>
        private string m_packagesCachePath;

        /// <summary>
        /// Dependencies are passed in, not created here. The path strings start empty rather than
        /// null, and the package lists start empty.
        /// </summary>
        public BootstrapperUtilityApp( ILogger logger, IFileSystem fileSystem, IXmlDocumentWrapperProvider xmlDocumentWrapperProvider )
        {
            m_logger = logger;
            m_fileSystem = fileSystem;
            m_xmlDocumentWrapperProvider = xmlDocumentWrapperProvider;

            m_bundlePath = string.Empty;
            m_bundleCachePath = string.Empty;
            m_infPackages = new List<string>();
            m_msiPackages = new List<string>();
        }

        /// <summary>
        /// Reads the arguments in a fixed order and stops at the first failure. bundlePath,
        /// bundleCachePath and packagesCachePath are required, and any result other than SUCCESS
        /// gives ERROR. infPackages and msiPackages may each be NOT_FOUND, but together they must
        /// yield at least one id, or the result is MISSING_ARG. Example: infPackages "a,b" with no
        /// msiPackages gives m_infPackages [a, b] and an empty m_msiPackages, which passes.
        /// </summary>
        private ReturnCode InitPreInstall( ICommandLineParser cmdParser )
        {
            // PreInstall phase
            m_installPhase = InstallPhase.PRE_INSTALL;

            // Read the bundlePath argument
            CommandLineParserReturnCode rc;
            rc = cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, out m_bundlePath );
            if ( rc != CommandLineParserReturnCode.SUCCESS )
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_PATH_ID, rc ) );
                return ReturnCode.ERROR;
            }
            m_logger.Log( LogLevel.D, "m_bundlePath = " + m_bundlePath );

            // Read the bundleCachePath argument
            rc = cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, out m_bundleCachePath );
            if ( rc != CommandLineParserReturnCode.SUCCESS )
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_BUNDLE_CACHE_PATH_ID, rc ) );
                return ReturnCode.ERROR;
            }
            m_logger.Log( LogLevel.D, "m_bundleCachePath = " + m_bundleCachePath );

            // Read the infPackages argument
            string infPackagesStr;
            rc = cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID, out infPackagesStr );
            if (( rc != CommandLineParserReturnCode.SUCCESS ) &&  ( rc != CommandLineParserReturnCode.NOT_FOUND ))
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_INF_PACKAGES_ID, rc ) );
                return ReturnCode.ERROR;
            }
            m_logger.Log( LogLevel.D, "infPackagesStr = " + infPackagesStr );
            // String.Split keeps empty pieces and nothing is trimmed, so "a,,b" adds three
            // entries, one of them an empty id, and " b" keeps its leading space.
            if ( !string.IsNullOrEmpty( infPackagesStr ) )
            {
                m_infPackages.AddRange( infPackagesStr.Split( ',' ).ToList() );
            }

            // Read the msiPackages argument
            string msiPackagesStr;
            rc = cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID, out msiPackagesStr );
            if ( ( rc != CommandLineParserReturnCode.SUCCESS ) &&  ( rc != CommandLineParserReturnCode.NOT_FOUND ))
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_MSI_PACKAGES_ID, rc ) );
                return ReturnCode.ERROR;
            }
            m_logger.Log( LogLevel.D, "msiPackagesStr = " + msiPackagesStr );
            if ( !string.IsNullOrEmpty( msiPackagesStr ) )
            {
                m_msiPackages.AddRange( msiPackagesStr.Split( ',' ).ToList() );
            }
            // This check runs before packagesCachePath is read, so a call with no packages returns
            // MISSING_ARG even when that path is also missing.
            if ( ( m_infPackages.Count() == 0 ) && ( m_msiPackages.Count() == 0 ) )
            {
                m_logger.Log( LogLevel.E, "No MSI or INF detected" );
                return ReturnCode.MISSING_ARG;
            }

            // Read the packagesCachePath argument
            rc = cmdParser.GetValue( BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID, out m_packagesCachePath );
            if ( rc != CommandLineParserReturnCode.SUCCESS )
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_PACKAGES_CACHE_PATH_ID, rc ) );
                return ReturnCode.ERROR;
            }
            m_logger.Log( LogLevel.D, "m_infCachePath = " + m_packagesCachePath );

            // Success!
            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Accepts NOT_FOUND from IsSwitchSet alongside SUCCESS, and isPreInstallSet then decides
        /// whether InitPreInstall runs. When it is not set, nothing else is read, the phase stays
        /// UNKNOWN and the result is SUCCESS. Any other parser result for the switch returns ERROR.
        /// </summary>
        public ReturnCode Init( ICommandLineParser cmdParser )
        {
            m_logger.Log( LogLevel.I, "Init()" );

            // Check if the PreInstall phase switch set
            CommandLineParserReturnCode rcSwitch;
            bool isPreInstallSet;
            rcSwitch = cmdParser.IsSwitchSet( BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, out isPreInstallSet );
            if ( ( rcSwitch == CommandLineParserReturnCode.SUCCESS ) || ( rcSwitch == CommandLineParserReturnCode.NOT_FOUND ) )
            {
                if ( isPreInstallSet )
                {
                    ReturnCode rc = InitPreInstall( cmdParser );
                    if ( rc != ReturnCode.SUCCESS )
                    {
                        m_logger.Log( LogLevel.E, "Failed to initialize PreInstall, error code: " + rc.ToString() );
                        return rc;
                    }
                }
            }
            else
            {
                m_logger.Log( LogLevel.E, string.Format( "Failed to get argument \"{0}\", error code: {1}",
                                                         BootstrapperUtilityAppDefs.CMD_PRE_INSTALL_ID, rcSwitch ) );
                return ReturnCode.ERROR;
            }

            // Success
            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Appends one InfPackage element per entry of m_infPackages, in list order, with the entry
        /// as its Id attribute. Elements are created by the same document wrapper that owns
        /// infsTagNode, so they can be appended to it.
        /// </summary>
        private void PreInstallAddINFPackages( ref IXmlDocumentWrapper xmlDocumentWrapper, ref XmlElement infsTagNode )
        {
            foreach ( string infPackage in m_infPackages )
            {
                XmlElement infTagNode = xmlDocumentWrapper.CreateElement( "InfPackage" );
                infTagNode.SetAttribute( "Id", infPackage );
                infsTagNode.AppendChild( infTagNode );
            }
        }


        /// <summary>
        /// Same pattern as the INF helper: one Msi element per entry of m_msiPackages, in list
        /// order, each carrying its Id attribute.
        /// </summary>
        private void PreInstallAddMSIPackages( ref IXmlDocumentWrapper xmlDocumentWrapper, ref XmlElement msisTagNode )
        {
            foreach ( string msiPackage in m_msiPackages )
            {
                XmlElement msiTagNode = xmlDocumentWrapper.CreateElement( "Msi" );
                msiTagNode.SetAttribute( "Id", msiPackage );
                msisTagNode.AppendChild( msiTagNode );
            }
        }

        /// <summary>
        /// Copies the directory that contains bundlePath, not the file itself, into
        /// bundleCachePath; for example, dir\setup.exe copies dir. It then builds and saves the
        /// package cache XML: InstalledPackages &gt; Packages &gt; InfPackages &gt; InfPackage, and
        /// Msis &gt; Msi. Each group is written only when its list is non-empty. Any exception from
        /// copying, building or saving is logged and returns ERROR, and a copy already made stays
        /// in place.
        /// </summary>
        private ReturnCode PreInstall( string bundlePath, string bundleCachePath )
        {
            // Copy Installation Folder to Cache
            try
            {
                var source = Path.GetDirectoryName( bundlePath );
                m_logger.Log( LogLevel.I, "Copy installer folder \"" + source + "\" to cache folder: \"" + bundleCachePath + "\"" );
                m_fileSystem.DirectoryCopy( source, bundleCachePath, true );

                // Create an Packages cache document
                IXmlDocumentWrapper pkgCache = m_xmlDocumentWrapperProvider.GetXmlDocumentWrapper();
                m_logger.Log( LogLevel.I, "Creating an Packages cache file" );
                XmlDeclaration pkgCacheDecl = pkgCache.CreateXmlDeclaration( "1.0", "UTF-8", null );
                // The declaration has to come before the root element, so it is inserted first and
                // the InstalledPackages root is appended only afterwards.
                pkgCache.InsertBefore( pkgCacheDecl, pkgCache.GetDocumentElement() );

                XmlElement installedPackagesTagNode = pkgCache.CreateElement( "InstalledPackages" );

                XmlElement packagesTagNode = pkgCache.CreateElement( "Packages" );

                if ( m_infPackages.Count() > 0 )
                {
                    XmlElement infsTagNode = pkgCache.CreateElement( "InfPackages" );
                    PreInstallAddINFPackages( ref pkgCache, ref infsTagNode );
                    packagesTagNode.AppendChild( infsTagNode );
                }

                if ( m_msiPackages.Count() > 0 )
                {
                    XmlElement msisTagNode = pkgCache.CreateElement( "Msis" );
                    PreInstallAddMSIPackages( ref pkgCache, ref msisTagNode );
                    packagesTagNode.AppendChild( msisTagNode );
                }

                installedPackagesTagNode.AppendChild( packagesTagNode );
                // The root goes into the document only after its whole subtree is built, so the
                // document holds a single root element when it is saved.
                pkgCache.AppendChild( installedPackagesTagNode );

                // Save packages cache file to packages cache file path
                pkgCache.Save( m_packagesCachePath );
            }
            catch (Exception e)
            {
                m_logger.Log(LogLevel.E, e);
                return ReturnCode.ERROR;
            }

            // Success!
            return ReturnCode.SUCCESS;
        }

        /// <summary>
        /// Acts only on the phase chosen by Init. With phase UNKNOWN it returns SUCCESS without
        /// touching the file system.
        /// </summary>
        public ReturnCode Run()
        {
            m_logger.Log( LogLevel.I, "Run()" );

            ReturnCode rc = ReturnCode.SUCCESS;

            // Run PreInstall phase
            if ( m_installPhase == InstallPhase.PRE_INSTALL )
            {
                rc = PreInstall( m_bundlePath, m_bundleCachePath );
            }

            // Success
            return rc;
        }
    }
}
