/*
 * Detects 64-bit Windows from the process's view. A 64-bit process means a 64-bit OS; otherwise
 * the current process is asked whether it runs under WOW64, after checking that kernel32 exports
 * IsWow64Process.
 */
using System;
using System.Diagnostics;

namespace Renrerio.ClassLibrary.InstallerCustomAction {
    public static class OsHelperTools {
        public static bool IsWin64BitOs() {
            if (IntPtr.Size == 8) return true; // Host application 64 bit, means OS 64 bit
            return Process.GetCurrentProcess().Is64BitProc(); // 32 bit process, real bitness of OS is not defined yet
        }

        public static bool Is64BitProc(this Process p) {
            bool isWow64;
            // Short-circuiting skips the call when the export is missing, and the result is true
            // only if the call succeeds and reports WOW64.
            return DoesWin32MethodExist("kernel32.dll", "IsWow64Process") && MyApi.IsWow64Process(p.Handle, out isWow64) && isWow64;
        }

        private static bool DoesWin32MethodExist(string moduleName, string methodName) {
            IntPtr moduleHandle = MyApi.GetModuleHandle(moduleName);
            if (moduleHandle == IntPtr.Zero) {
                return false;
            }
            return (MyApi.GetProcAddress(moduleHandle, methodName) != IntPtr.Zero);
        }
    }
}
