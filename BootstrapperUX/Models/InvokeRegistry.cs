/*
 * P/Invoke wrappers over the advapi32 registry functions, plus one kernel32 call for the process's
 * module path. OpenBaseKey opens a predefined hive in a chosen 32- or 64-bit view and wraps the
 * raw handle in a managed RegistryKey through reflection, trying three construction routes in
 * turn. The RegistryWriteValue overloads create or open a key in the 64-bit view, write a string
 * or DWORD value, and close the key. RegistryDeleteKey removes a key from the 64-bit view. All
 * members are static, and the only shared state is two lookup tables that the shown code only
 * reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace BootstrapperUX.Models
{
    public class InvokeRegistry
    {
        /// <summary>
        /// Bound to RegDeleteKeyEx; samDesired picks the registry view the key is deleted from, and
        /// the function removes only a key that has no subkeys.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegDeleteKeyEx", SetLastError = true)]
        static extern int RegDeleteKey(UIntPtr hKey, string lpSubKey, RegSAM samDesired, int Reserved);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCreateKey(UIntPtr hKey, string lpSubKey, out UIntPtr phkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCreateKeyEx(UIntPtr hKey, string lpSubKey, int Reserved, string lpClass, RegOption dwOptions, RegSAM samDesired, UIntPtr lpSecurityAttributes, out UIntPtr phkResult, out RegResult lpdwDisposition);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCloseKey(UIntPtr hKey);
        
        /// <summary>
        /// With no CharSet given, this overload marshals the data as an ANSI string; the overload
        /// below takes a raw buffer and is used for DWORD values.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int Reserved, RegistryValueKind dwType, [MarshalAs(UnmanagedType.LPStr)] string lpData, int cbData);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern uint RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int Reserved, RegistryValueKind dwType, IntPtr lpData, int cbData);

        /// <summary>
        /// Returns the opened handle as IntPtr, unlike the UIntPtr used by the other imports;
        /// OpenBaseKey passes this IntPtr on when wrapping the handle.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint ulOptions, uint samDesired, out IntPtr hkResult);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetModuleFileName(int hModule, StringBuilder strFullPath, int nSize);

        /// <summary>
        /// Passing 0 as the module handle asks for the path of the running process's executable,
        /// written into a 256-character buffer.
        /// </summary>
        public static string GetModuleFilePath()
        {
            StringBuilder fullPath = new StringBuilder(256);
            GetModuleFileName(0, fullPath, fullPath.Capacity);
            return fullPath.ToString();
        }

        /// <summary>
        /// Values for the dwOptions argument of RegCreateKeyEx; the write methods pass NonVolatile,
        /// so the keys they create persist across restarts.
        /// </summary>
        [Flags]
        public enum RegOption
        {
            NonVolatile = 0x0,
            Volatile = 0x1,
            CreateLink = 0x2,
            BackupRestore = 0x4,
            OpenLink = 0x8
        }
        /// <summary>
        /// Access mask bits; the WOW64 flags select the 32- or 64-bit registry view and are ORed
        /// together with the access rights.
        /// </summary>
        [Flags]
        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000f003f
        }
        /// <summary>
        /// Predefined hive handle values, cast to UIntPtr before they are passed to the native
        /// calls.
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003
        }
        /// <summary>
        /// Disposition reported by RegCreateKeyEx; the write methods receive it but never read it.
        /// </summary>
        public enum RegResult
        {
            CreatedNewKey = 0x00000001,
            OpenedExistingKey = 0x00000002
        }
        public enum RegHiveType
        {
            X64,
            X86
        }
        /// <summary>
        /// Maps the requested view to the WOW64 flag that OpenBaseKey adds to its access mask.
        /// </summary>
        static Dictionary<RegHiveType, RegSAM> _accMasks = new Dictionary<RegHiveType, RegSAM>
        {
            { RegHiveType.X86, RegSAM.WOW64_32Key },
            { RegHiveType.X64, RegSAM.WOW64_64Key },
        };

        /// <summary>
        /// The predefined handles; the three that RegHive lacks are given in decimal, for example
        /// 2147483652u is 0x80000004.
        /// </summary>
        static Dictionary<RegistryHive, UIntPtr> _hiveKeys = new Dictionary<RegistryHive, UIntPtr>
        {
            { RegistryHive.PerformanceData, new UIntPtr(2147483652u) },
            { RegistryHive.CurrentUser, new UIntPtr((uint)RegHive.HKEY_CURRENT_USER) },
            { RegistryHive.Users, new UIntPtr((uint)RegHive.HKEY_USERS) },
            { RegistryHive.ClassesRoot, new UIntPtr((uint)RegHive.HKEY_CLASSES_ROOT) },
            { RegistryHive.CurrentConfig, new UIntPtr(2147483653u) },
            { RegistryHive.DynData, new UIntPtr(2147483654u) },
            { RegistryHive.LocalMachine, new UIntPtr((uint)RegHive.HKEY_LOCAL_MACHINE) }
        };
        public static RegistryKey OpenBaseKey(RegistryHive regHive, RegHiveType regType)
        {
            // The dictionary indexer throws for any hive that is not listed in _hiveKeys.
            var hive = _hiveKeys[regHive];

            var os = Environment.OSVersion;
            // Only NT kernels with a major version of 6 or higher go on; any other platform ends
            // in PlatformNotSupportedException.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major > 5)
            {
                // Combines query, set, create and enumerate rights with the view flag; for
                // example, X86 adds WOW64_32Key, so the handle sees the 32-bit view.
                var mask = RegSAM.QueryValue |
                           RegSAM.SetValue |
                           RegSAM.CreateSubKey |
                           RegSAM.EnumerateSubKeys |
                           _accMasks[regType];
                // An empty subkey opens a new handle to the hive itself in the requested view, and
                // ptr is the handle that the RegistryKey built below wraps.
                var res = RegOpenKeyEx(hive, String.Empty, 0, (uint)mask, out IntPtr ptr);
                if (res == 0)
                {

                    // SafeRegistryHandle is looked up by name in the assembly that defines
                    // SafeHandleZeroOrMinusOneIsInvalid; its (IntPtr, bool) constructor is tried
                    // as non-public first, then as public.
                    var safeRegistryHandleType = typeof(SafeHandleZeroOrMinusOneIsInvalid)
                        .Assembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
                    var ctor = safeRegistryHandleType.GetConstructor(
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new Type[] { typeof(IntPtr), typeof(bool) }, null);
                    if (ctor == null)
                    {
                        ctor = safeRegistryHandleType.GetConstructor(
                            BindingFlags.Public | BindingFlags.Instance, null,
                            new Type[] { typeof(IntPtr), typeof(bool) }, null);
                    }
                    // The true argument makes the safe handle own ptr, so closing the safe handle
                    // closes the registry handle.
                    var safeHandle = ctor.Invoke(new object[] { ptr, true });
                    // Three routes to a RegistryKey are tried in this order: the five-argument
                    // IntPtr constructor, then the (SafeRegistryHandle, bool) constructor, then
                    // the public static FromHandle.
                    var ctorKey = typeof(RegistryKey).GetConstructor(
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new Type[] { safeRegistryHandleType, typeof(bool) }, null);
                    var ctorKeyOld = typeof(RegistryKey).GetConstructor(
                        BindingFlags.NonPublic | BindingFlags.Instance, null,
                        new Type[] { typeof(IntPtr), typeof(bool), typeof(bool), typeof(bool), typeof(bool) }, null);
                    RegistryKey result;
                    if (ctorKeyOld != null)
                    {
                        // The last argument is true only when the opened hive is PerformanceData.
                        result = (RegistryKey)ctorKeyOld.Invoke(new object[] { ptr, true, false, false, hive == _hiveKeys[RegistryHive.PerformanceData] });
                        // The key owns ptr here, so the unused safe handle must not close it.
                        ((SafeHandle)safeHandle).SetHandleAsInvalid();
                    }
                    else if (ctorKey != null)
                    {
                        result = (RegistryKey)ctorKey.Invoke(new object[] { safeHandle, true });

                    }
                    else
                    {
                        var hiveMethod = typeof(RegistryKey).GetMethod("FromHandle",
                            BindingFlags.Static | BindingFlags.Public, null,
                            new Type[] { safeRegistryHandleType }, null);
                        // FromHandle receives the safe handle, so the returned key wraps the same
                        // ptr.
                        result = (RegistryKey)hiveMethod.Invoke(null, new object[] { safeHandle });
                    }
                    // The private keyName field is set to an empty string when it exists;
                    // otherwise the key keeps whatever name its constructor gave it.
                    var keyNameField = typeof(RegistryKey).GetField("keyName", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (keyNameField != null)
                    {
                        keyNameField.SetValue(result, String.Empty);
                    }
                    return result;
                }
                else if (res == 2)
                {
                    // Result 2 is the Win32 file-not-found code, and here the caller gets null
                    // instead of an exception.
                    return null;
                }
                else
                {
                    // Any other nonzero result is raised as an exception carrying its Win32 error
                    // code.
                    throw new Win32Exception(res);
                }
            }
            else
            {
                throw new PlatformNotSupportedException("");
            }
        }

        public static bool RegistryWriteValue(RegHive hive, string key, string name, string value)
        {
            UIntPtr hkResult = UIntPtr.Zero;
            RegResult lpdwDisposition;
            bool bRtn = false;

            try
            {
                // Creates the key, or opens it if it already exists, in the 64-bit view; if the
                // call fails, hkResult stays zero and the finally block skips the close.
                int res = RegCreateKeyEx((UIntPtr)(uint)hive, key, 0, null, RegOption.NonVolatile, RegSAM.WOW64_64Key | RegSAM.AllAccess, UIntPtr.Zero, out hkResult, out lpdwDisposition);

                if (0 == res)
                {
                    // Length plus one counts the terminating null; for example, "abc" gives 4, one
                    // byte per ASCII character in the ANSI form.
                    int cbData = value.Length + 1;

                    int setValue = RegSetValueEx(hkResult, name, 0, RegistryValueKind.String, value, cbData);
                    // The method reports true only when both the create call and the set call
                    // return 0.
                    if (0 == setValue)
                        bRtn = true;
                }
            }
            finally
            {
                // Closes the key whether the write succeeded, failed or threw.
                if (UIntPtr.Zero != hkResult)
                    RegCloseKey(hkResult);
            }
            return bRtn;
        }

        public static bool RegistryWriteValue(RegHive hive, string key, string name, int value)
        {
            var hkResult = UIntPtr.Zero;
            RegResult lpdwDisposition;
            bool bRtn = false;
            try
            {
                int res = RegCreateKeyEx((UIntPtr)(uint)hive, key, 0, null, RegOption.NonVolatile, RegSAM.WOW64_64Key | RegSAM.AllAccess, UIntPtr.Zero, out hkResult, out lpdwDisposition);
                if (0 == res)
                {
                    // A DWORD takes 4 bytes; the value is copied into unmanaged memory, passed to
                    // the call by pointer, and the memory is freed right after the call returns.
                    int cbData = Marshal.SizeOf(typeof(Int32));
                    IntPtr ptrValue = Marshal.AllocHGlobal(cbData);
                    Marshal.WriteInt32(ptrValue, value);

                    uint setValue = RegSetValueEx(hkResult, name, 0, RegistryValueKind.DWord, ptrValue, cbData);
                    Marshal.FreeHGlobal(ptrValue);
                    if (0 == setValue)
                        bRtn = true;
                }
            }
            finally
            {
                if (UIntPtr.Zero != hkResult)
                    RegCloseKey(hkResult);
            }
            return bRtn;
        }

        public static bool RegistryDeleteKey(RegHive hive, string key)
        {
            UIntPtr hkResult = UIntPtr.Zero;
            bool bRtn = false;
            try
            {
                // Deletes from the 64-bit view and reports true only for return code 0; for
                // example, a missing key or a key with subkeys gives false.
                int deleteKey = RegDeleteKey((UIntPtr)(uint)hive, key, RegSAM.WOW64_64Key | RegSAM.AllAccess, 0);
                if (0 == deleteKey)
                    bRtn = true;
            }
            finally
            {
                if (UIntPtr.Zero != hkResult)
                    RegCloseKey(hkResult);
            }
            return bRtn;
        }
    }
}
