/*
 * Checks the file, zip, size-bounded XML, registry and encrypted-XML helpers against real files
 * and real registry keys. Each file test builds its input in a TempDir, calls one helper, then
 * reads the result back with System.IO; the using block deletes the folder even when an assertion
 * fails. The registry test touches TestRegistry first, so Mono's registry path is set before any
 * key is opened, and it removes its key tree in finally.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using CommonUtils;
using CommonUtils.OsFiles;
using CommonUtils.OsFiles.XmlDocumentWrapper;
using CommonUtils.OsRegistry;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class FileSystemTests
    {
        /// <summary>
        /// xunit builds a new class instance for each test, so this helper carries no state from
        /// one test to the next.
        /// </summary>
        private readonly FileSystem m_fileSystem = new FileSystem(new DirectoryInfoWrapper());

        [Fact]
        public void FileHelpers()
        {
            using (var dir = new TempDir())
            {
                string inf = dir.File("e.inf", "[Version]\nextension_version = 1.2\nextension_id = {abc}\n");
                // The expected version keeps the space that follows the equals sign in the INF
                // line.
                Assert.Equal(" 1.2", m_fileSystem.GetVersionFromINF(inf));
                Assert.Equal("{abc}", m_fileSystem.GetExtensionIDFromINF(inf));
                // A [Version] section without an extension_version key yields null rather than an
                // exception.
                Assert.Null(m_fileSystem.GetVersionFromINF(dir.File("plain.inf", "[Version]\n")));
                // The digest is expected as 32 lowercase hex characters with no separators.
                Assert.Equal("900150983cd24fb0d6963f7d28e17f72", m_fileSystem.CalculateMD5(dir.File("abc.txt", "abc")));
                // The search text is a regular expression, so the dot is escaped. True comes back
                // here, where the pattern matched, and the file is rewritten in place, as the next
                // assertion reads it from disk.
                Assert.True(m_fileSystem.ReplaceStringInFile(inf, @"1\.2", "2.0"));
                Assert.Contains("extension_version = 2.0", File.ReadAllText(inf));
            }
        }

        [Fact]
        public void DirectoryCopyTakesTheWholeTree()
        {
            using (var dir = new TempDir())
            {
                dir.File("src/a.txt", "a");
                dir.File("src/sub/b.txt", "b");
                // With the last argument true, nested folders are copied, so dst/sub/b.txt exists.
                m_fileSystem.DirectoryCopy(Path.Combine(dir.Path, "src"), Path.Combine(dir.Path, "dst"), true);
                Assert.Equal("b", File.ReadAllText(Path.Combine(dir.Path, "dst", "sub", "b.txt")));
                // With false, only the top-level files are copied and sub is left out.
                m_fileSystem.DirectoryCopy(Path.Combine(dir.Path, "src"), Path.Combine(dir.Path, "top"), false);
                Assert.True(File.Exists(Path.Combine(dir.Path, "top", "a.txt")));
                Assert.False(Directory.Exists(Path.Combine(dir.Path, "top", "sub")));
            }
        }

        [Fact]
        public void BoundedXmlLoadRefusesLargeDocumentsAndDtds()
        {
            using (var dir = new TempDir())
            {
                var wrapper = new XmlDocumentWrapperProvider().GetXmlDocumentWrapper();
                // A small document within the limit of 100 loads, and its root element can be read
                // back.
                wrapper.Load(dir.File("ok.xml", "<a><b/></a>"), 100, System.Xml.DtdProcessing.Prohibit);
                Assert.Equal("a", wrapper.GetDocumentElement().Name);
                // A document over the limit is refused with XmlException rather than loaded in
                // part.
                Assert.Throws<XmlException>(() => wrapper.Load(dir.File("big.xml", "<a>" + new string('x', 200) + "</a>"), 100, System.Xml.DtdProcessing.Prohibit));
                // The limit is raised to 1000 so that only the prohibited DTD can cause this
                // failure.
                Assert.Throws<XmlException>(() => wrapper.Load(dir.File("dtd.xml", "<!DOCTYPE a [<!ENTITY e \"x\">]><a>&e;</a>"), 1000, System.Xml.DtdProcessing.Prohibit));
            }
        }

        [Fact]
        public void ZipCreatesAndExtracts()
        {
            using (var dir = new TempDir())
            {
                dir.File("src/sub/a.txt", "zipped");
                string zip = Path.Combine(dir.Path, "a.zip");
                var zipper = new ZipFileWrapper();
                // The archive is written beside src, not inside it, so it is not part of the tree
                // it packs.
                zipper.CreateFromDirectory(Path.Combine(dir.Path, "src"), zip);
                zipper.ExtractToDirectory(zip, Path.Combine(dir.Path, "out"));
                // Entries are stored relative to src, so the file lands at out/sub/a.txt with no
                // src folder in between.
                Assert.Equal("zipped", File.ReadAllText(Path.Combine(dir.Path, "out", "sub", "a.txt")));
            }
        }
    }

    public class RegistryTests
    {
        [Fact]
        public void OpensExistingKeysAndReportsMissingOnes()
        {
            // Reading Folder runs TestRegistry's static constructor, which sets MONO_REGISTRY_PATH
            // before Registry.LocalMachine is first used.
            Assert.NotNull(TestRegistry.Folder);
            // CreateSubKey returns an open key, and it is closed at once so the wrapper opens its
            // own.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WrapperTest\Sub").Close();
            try
            {
                var key = new RegistryKeyWrapperProvider().GetRegistryKeyWrapper().OpenLocalMachineSubKey(@"SOFTWARE\WrapperTest");
                Assert.False(key.IsNull());
                Assert.False(key.OpenSubKey("Sub").IsNull());
                // A missing subkey gives a wrapper whose IsNull is true, not a null reference or
                // an exception.
                Assert.True(key.OpenSubKey("Missing").IsNull());
                // A wrapper built directly, without the provider, reports a missing key the same
                // way.
                Assert.True(new RegistryKeyWrapper().OpenLocalMachineSubKey(@"SOFTWARE\Missing").IsNull());
            }
            finally
            {
                // DeleteSubKeyTree also removes Sub, so the next run starts without the key.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\WrapperTest");
            }
        }
    }

    public class XmlManagerTests
    {
        /// <summary>
        /// Mono's EncryptedXml finds no key in its store here, so decryption takes its error path.
        /// </summary>
        [Fact]
        public void TellsAnEncryptedDocumentAndNeedsItsKeyToDecrypt()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<PRIVEDEXInstallerSettings><SetupFlags><MinBatteryLevel>20</MinBatteryLevel></SetupFlags></PRIVEDEXInstallerSettings>");
            var manager = new XmlManager();
            Assert.False(manager.IsEncrypted(doc));

            var cert = new X509Certificate2(Path.Combine(BundleDefinitionTests.Data, "settings-key.cer"));
            var flags = (XmlElement)doc.SelectSingleNode("//SetupFlags");
            // With the content flag false, the whole SetupFlags element is replaced by
            // EncryptedData. That is why MinBatteryLevel can no longer be found, and why
            // IsEncrypted now sees an encrypted node.
            EncryptedXml.ReplaceElement(flags, new EncryptedXml(doc).Encrypt(flags, cert), false);
            Assert.True(manager.IsEncrypted(doc));
            Assert.Null(doc.SelectSingleNode("//MinBatteryLevel"));
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => manager.Decrypt(doc));
        }
    }
}
