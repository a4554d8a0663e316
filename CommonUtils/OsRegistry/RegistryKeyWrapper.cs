using CommonUtils.OsFiles;
using Microsoft.Win32;

namespace CommonUtils.OsRegistry
{
    /// <summary>
    /// Wraps one registry key; a new wrapper holds none. Opening a key that does not exist gives a
    /// wrapper whose IsNull is true.
    /// </summary>
    public class RegistryKeyWrapper : RegistryKeyWrapperInterface
    {
        private RegistryKey m_key;

        public RegistryKeyWrapper() { }
        private RegistryKeyWrapper(RegistryKey key) { m_key = key; }

        public RegistryKeyWrapper OpenLocalMachineSubKey(string keyPath) { return new RegistryKeyWrapper(Registry.LocalMachine.OpenSubKey(keyPath)); }
        public RegistryKeyWrapper OpenSubKey(string keyPath) { return new RegistryKeyWrapper(m_key?.OpenSubKey(keyPath)); }
        public bool IsNull() { return m_key == null; }
    }

    /// <summary>
    /// Hands out registry key wrappers, so tests can supply fakes.
    /// </summary>
    public interface IRegistryKeyWrapperProvider
    {
        RegistryKeyWrapper GetRegistryKeyWrapper();
    }

    /// <summary>
    /// Gives a new wrapper, holding no key yet, on each call.
    /// </summary>
    public class RegistryKeyWrapperProvider : IRegistryKeyWrapperProvider
    {
        public RegistryKeyWrapper GetRegistryKeyWrapper() { return new RegistryKeyWrapper(); }
    }
}
