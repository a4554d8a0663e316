/*
 * Declares Windows API entry points for .NET code to call: kernel32 functions to load a DLL, look
 * up its exports and free it, user32 functions to change a window's system menu, and CfgMgr32
 * functions to list device instance IDs. The two CfgMgr32 calls are meant to run in order, with
 * the size query first.
 */
using System.Runtime.InteropServices;

namespace CommonUtils.Win32Api
{
    public static class Win32Api
    {
        public const int PROCESSOR_ARCHITECTURE_INTEL = 0;
        public const int PROCESSOR_ARCHITECTURE_AMD64 = 9;

        /// <summary>
        /// The CfgMgr32 functions return this code on success.
        /// </summary>
        public const int CR_SUCCESS = 0;

        /// <summary>
        /// Returns IntPtr.Zero on failure, and SetLastError lets Marshal.GetLastWin32Error report
        /// the cause; pair each handle with FreeLibrary.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern System.IntPtr LoadLibrary(string moduleFilename);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool FreeLibrary(System.IntPtr hModule);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)] 
        public static extern System.IntPtr GetProcAddress(System.IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)]string procName);

        [DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
        public static extern System.IntPtr GetSystemMenu(System.IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
        public static extern bool EnableMenuItem(System.IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll", EntryPoint = "DestroyMenu")]
        public static extern System.IntPtr DestroyMenu(System.IntPtr hWnd);

        /// <summary>
        /// Writes the needed buffer length, in characters, to pulLen, so the caller can allocate
        /// the char array for CM_Get_Device_ID_List with the same filter and flags.
        /// </summary>
        [DllImport("CfgMgr32.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID_List_Size(
            ref int pulLen,
            [MarshalAs(UnmanagedType.LPStr)] string pszFilter,
            uint ulFlags);

        /// <summary>
        /// Fills the buffer with null-separated device IDs, ending with an extra null.
        /// </summary>
        [DllImport("CfgMgr32.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID_List(
            [MarshalAs(UnmanagedType.LPStr)] string pszFilter,
            [In, Out] char[] buffer,
            int bufferLen,
            uint ulFlags);
    }
}
