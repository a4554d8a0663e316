using CommonUtils.OsFiles;
using Microsoft.Win32;

namespace CommonUtils.OsRegistry
{
    /// <summary>
    /// Every member returns null or true, so this class always reports a null key and never opens
    /// the registry.
    /// </summary>
    public class RegistryKeyWrapper : RegistryKeyWrapperInterface
    {
        public RegistryKeyWrapper OpenLocalMachineSubKey(string keyPath) { return null; }
        public RegistryKeyWrapper OpenSubKey(string keyPath) { return null; }
        public bool IsNull() { return true; }
    }
}
