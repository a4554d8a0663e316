/*
 * Exposes Windows constants and P/Invoke signatures for loading native modules and listing device
 * instance IDs through the Configuration Manager API. The class holds no state, so callers own any
 * handle from LoadLibrary and must release it with FreeLibrary. Device listing takes two calls:
 * CM_Get_Device_ID_List_Size returns the buffer length in characters, then CM_Get_Device_ID_List
 * fills a char array of that length.
 */
using System;
using System.Runtime.InteropServices;

namespace CommonUtils.OsSystem
{
    public static class Win32Api
    {
        #region _Constantes


        /// <summary>
        /// Standard Windows path length limit, counting the terminating null character.
        /// </summary>
        public const int MAX_PATH = 260;
        /// <summary>
        /// Values of the processor architecture field in Windows system information, distinguishing
        /// 32-bit x86 from x64.
        /// </summary>
        public const int PROCESSOR_ARCHITECTURE_INTEL = 0;
        public const int PROCESSOR_ARCHITECTURE_AMD64 = 9;
        /// <summary>
        /// Return code of the CM_ functions on success; any other value means the call failed.
        /// </summary>
        public const int CR_SUCCESS = 0;

        #endregion

        #region DLL load/free


        /// https://learn.microsoft.com/fr-fr/windows/win32/api/libloaderapi/nf-libloaderapi-loadlibrarya
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string moduleFilename);

        /// https://learn.microsoft.com/fr-fr/windows/win32/api/libloaderapi/nf-libloaderapi-freelibrary
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// https://learn.microsoft.com/fr-fr/windows/win32/api/libloaderapi/nf-libloaderapi-getprocaddress
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

        /// https://learn.microsoft.com/fr-fr/windows/win32/api/cfgmgr32/nf-cfgmgr32-cm_get_device_id_list_sizea
        [DllImport("CfgMgr32.dll", EntryPoint = "CM_Get_Device_ID_List_Size", SetLastError = true)]
        public static extern int CM_Get_Device_ID_List_Size(ref int pulLen, [MarshalAs(UnmanagedType.LPStr)] string pszFilter, uint ulFlags);

        /// https://learn.microsoft.com/fr-fr/windows/win32/api/cfgmgr32/nf-cfgmgr32-cm_get_device_id_lista
        [DllImport("CfgMgr32.dll", EntryPoint = "CM_Get_Device_ID_List", SetLastError = true)]
        public static extern int CM_Get_Device_ID_List([MarshalAs(UnmanagedType.LPStr)] string pszFilter, [In, Out] char[] buffer, int bufferLen, uint ulFlags);

        #endregion

    }
}
