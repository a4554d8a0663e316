/*
 * Checks the bundle definition reader, the WXL localization and the installed-package cache
 * readers against the fixture files in the data folder beside the test assembly. The definition
 * tests read Bundle.xml with English strings and check each parsed part; the broken-definition
 * theory copies the file with one text replacement and expects the read to throw. Data, BundleXml
 * and Localization are shared with the other test classes. The cache tests write small XML files
 * into a TempDir and read each one through a fresh XML wrapper.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using WelvoTra_Common;
using WelvoTra_Common.InstalledInfs;
using WelvoTra_Common.InstalledPackages;
using WelvoTra_Common.Localization;
using Xunit;

namespace Tests
{
    public class BundleDefinitionTests
    {
        /// <summary>
        /// Resolved from the app domain's base directory, so the data folder must be copied next to
        /// the test assembly.
        /// </summary>
        public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        public static readonly string BundleXml = Path.Combine(Data, "Bundle.xml");

        /// <summary>
        /// Builds a fresh localization on each call, so one test's changes to Variables do not
        /// reach another.
        /// </summary>
        public static WxlLocalization Localization(string locale)
        {
            var localization = new WxlLocalization();
            localization.LoadConfiguration(BundleXml, Data, locale);
            return localization;
        }

        private static PRIVEDEXBundleDefinition Read(string bundleXml)
        {
            // Always reads with English strings and installation-mode selection.
            return new PRIVEDEXBundleDefinition(new XmlDocumentWrapperProvider(), Localization("en-us"), bundleXml, Data, ComponentSelectionMode.INSTALLATION_MODE);
        }

        [Fact]
        public void ReadsTheWholeDefinition()
        {
            var definition = Read(BundleXml);

            // The XML gives three parts, so the parsed Version has no revision; equality with a
            // three-part Version depends on that.
            Assert.Equal(new Version(10, 0, 17763), definition.MinSupportedOsVersion);
            Assert.Equal(new[] { "x64", "x86" }, definition.SupportedArchitectures);
            Assert.Equal(new[] { "blocked-ext" }, definition.BlockExtensions);
            Assert.True(definition.CustomBurnVariables.Single().Localization);
            // SelectableFeatures is keyed by feature Id and holds a subtype chosen by the
            // feature's type; IsType requires that exact type.
            var comp = Assert.IsType<SelectableFeatureInf>(definition.SelectableFeatures["Comp"]);
            Assert.Equal("Driver", comp.LocalizedName);
            // File paths are relative to the bundle and joined with the platform's separator.
            Assert.Equal(Path.Combine("Components", "drv", "a.inf"), comp.Files.Single());
            Assert.Equal("drv*.cat", comp.CleanUninstallCatPatterns);
            var ext = Assert.IsType<SelectableFeatureInfExtension>(definition.SelectableFeatures["Ext"]);
            Assert.Equal("Extensions", ext.TargetPath);
            Assert.Equal(Path.Combine("Extensions", "e.inf"), ext.Files.Single());
            Assert.IsType<SelectableFeatureMsi>(definition.SelectableFeatures["Tool"]);
            var app = Assert.IsType<SelectableFeatureExe>(definition.SelectableFeatures["App"]);
            Assert.Equal("Apps", app.SelectableFeaturesGroup.Id);

            var full = definition.InstallationModes["Full"];
            Assert.True(full.Default);
            Assert.Equal("Full install", full.Name);
            // A null Architecture in the Full mode means the feature is not restricted to one
            // architecture, while PerArch pins Comp to x64 and Tool to x86 below.
            Assert.Null(full.Features["Comp"].Architecture);
            Assert.True(full.Features["Ext"].Optional);
            var perArch = definition.InstallationModes["PerArch"];
            Assert.False(perArch.Default);
            Assert.Equal("x64", perArch.Features["Comp"].Architecture);
            Assert.Equal("x86", perArch.Features["Tool"].Architecture);
        }

        [Theory]
        [InlineData("Type=\"MSI\"", "Type=\"ZIP\"")]
        [InlineData(" CleanUninstallClassGuids=\"{4d36e972-e325-11ce-bfc1-08002be10318}\"", "")]
        [InlineData("<InstallationModeFeature Id=\"Tool\" />", "<InstallationModeFeature Id=\"Nothing\" />")]
        [InlineData("<MinSupportedOsVersion>10.0.17763</MinSupportedOsVersion>", "")]
        public void RefusesABrokenDefinition(string text, string replacement)
        {
            using (var dir = new TempDir())
            {
                // Each row breaks one thing in the real file: an unknown feature type, dropped
                // class GUIDs, a mode that names an unknown feature, or a missing minimum OS
                // version. Replace changes nothing when the text is absent, so the fixture must
                // keep each searched text.
                string bundleXml = dir.File("Bundle.xml", File.ReadAllText(BundleXml).Replace(text, replacement));
                // ThrowsAny accepts any exception type, derived types included.
                Assert.ThrowsAny<Exception>(() => Read(bundleXml));
            }
        }
    }

    public class LocalizationTests
    {
        [Fact]
        public void PicksTheLocaleOrFallsBack()
        {
            var english = BundleDefinitionTests.Localization("en-us");
            Assert.Equal("Hello", english.GetString("IDS_Greeting"));
            Assert.Equal(System.Windows.Forms.FlowDirection.LeftToRight, english.FlowDirection);
            // zh-hk has no file of its own and falls back to zh-hant.
            Assert.Equal("zh-hant", BundleDefinitionTests.Localization("zh-hk").LocaleId);
            // An unsupported locale, and the empty string on the next line, fall back to en-us.
            Assert.Equal("en-us", BundleDefinitionTests.Localization("fr-fr").LocaleId);
            Assert.Equal("en-us", BundleDefinitionTests.Localization("").LocaleId);
        }

        [Fact]
        public void ExtendedFileOverridesUnlessNotOverridable()
        {
            var chinese = BundleDefinitionTests.Localization("zh-tw");
            // The extended file's text wins for IDS_Greeting and IDS_After, while IDS_Fixed keeps
            // its base text because it is marked not overridable.
            Assert.Equal("Greeting T ext", chinese.GetString("IDS_Greeting"));
            Assert.Equal("Fixed T", chinese.GetString("IDS_Fixed"));
            Assert.Equal("After T ext", chinese.GetString("IDS_After"));
        }

        [Fact]
        public void VariablesRedirectToAnotherId()
        {
            var english = BundleDefinitionTests.Localization("en-us");
            // A variable maps one ID to another, and GetString follows that redirect.
            english.Variables["Error_Custom"] = "IDS_Greeting";
            Assert.Equal("Hello", english.GetString("Error_Custom"));
        }

        [Theory]
        [InlineData("ar-sa")]
        [InlineData("he-il")]
        public void ArabicAndHebrewRunRightToLeft(string locale)
        {
            Assert.Equal(System.Windows.Forms.FlowDirection.RightToLeft, BundleDefinitionTests.Localization(locale).FlowDirection);
        }
    }

    public class CacheFileTests
    {
        /// <summary>
        /// A fresh wrapper per read, so no loaded document is shared.
        /// </summary>
        private static IXmlDocumentWrapper Wrapper() { return new XmlDocumentWrapperProvider().GetXmlDocumentWrapper(); }

        [Fact]
        public void ReadsInstalledPackages()
        {
            using (var dir = new TempDir())
            {
                string path = dir.File("InstalledPackages.xml", "<?xml version=\"1.0\"?><InstalledPackages><Packages><InfPackages>" +
                    "<InfPackage Id=\"Comp\"><Inf><Name>a.inf</Name><PublishedName>oem1.inf</PublishedName></Inf></InfPackage>" +
                    "</InfPackages><Msis><Msi Id=\"Tool\" /></Msis></Packages></InstalledPackages>");
                var settings = new InstalledPackagesSettings(path, Wrapper());
                // Both dictionaries are keyed by package Id.
                var comp = Assert.IsType<InstalledInfPackage>(settings.InstalledINFPackages["Comp"]);
                Assert.Equal("oem1.inf", comp.InstalledInfs.Single().PublishedName);
                Assert.Equal("Tool", settings.InstalledMSIPackages["Tool"].PackageId);
            }
        }

        [Theory]
        [InlineData("<Other><Packages /></Other>")]
        [InlineData("<InstalledPackages><Msis /></InstalledPackages>")]
        public void RefusesInstalledPackagesWithoutItsContainers(string xml)
        {
            using (var dir = new TempDir())
            {
                // A wrong root element or a missing Packages container is refused with
                // ArgumentNullException specifically.
                Assert.Throws<ArgumentNullException>(() => new InstalledPackagesSettings(dir.File("p.xml", xml), Wrapper()));
            }
        }

        [Fact]
        public void ReadsInstalledInfsAndRefusesAnIncompleteEntry()
        {
            using (var dir = new TempDir())
            {
                string inf = "<Inf><ID>Comp</ID><Name>a.inf</Name><PublishedName>oem1.inf</PublishedName></Inf>";
                var infs = new InstalledInfsSettings(dir.File("i.xml", "<Infs>" + inf + "</Infs>"), Wrapper());
                Assert.Equal("oem1.inf", infs.InstalledInfs.Single().PublishedName);
                // An entry without PublishedName is refused with ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => new InstalledInfsSettings(dir.File("j.xml", "<Infs><Inf><ID>Comp</ID><Name>a.inf</Name></Inf></Infs>"), Wrapper()));
            }
        }
    }
}
