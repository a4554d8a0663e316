using Microsoft.Win32;

namespace CommonUtils.OsRegistry
{
    /// <summary>
    /// Wrapper around Microsoft.Win32 API
    /// </summary>
    public interface RegistryKeyWrapperInterface
    {
        /// <summary>
        /// Returns the concrete wrapper type rather than the interface, so fakes must derive from
        /// RegistryKeyWrapper.
        /// </summary>
        RegistryKeyWrapper OpenLocalMachineSubKey(string keyPath);
        RegistryKeyWrapper OpenSubKey(string keyPath);
        /// <summary>
        /// Callers check this before using a key, since a missing key is reported this way.
        /// </summary>
        bool IsNull();
    }

    /// <summary>
    /// Registry interface, opens keys under the local machine hive
    /// </summary>
    public interface OsRegistryInterface
    {
        /// <summary>
        /// Entry point for registry access; the returned key is checked with IsNull.
        /// </summary>
        RegistryKeyWrapperInterface OpenLocalMachineSubKey(string keyPath);
    }
}
