/*
 * Platform invoke declarations of three kernel32 functions, marshalled so that Win32 BOOL results
 * map to .NET bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.InstallerCustomAction {
    /// <summary>
    /// kernel32 functions used to tell a 32 bit process on a 64 bit Windows (OsHelperTools).
    /// </summary>
    internal static class MyApi {
        /// <summary>
        /// SetLastError lets a caller read the Win32 error when this returns false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWow64Process(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetModuleHandle(string moduleName);

        /// <summary>
        /// GetProcAddress has only an ANSI form, so ExactSpelling binds that exact name;
        /// IntPtr.Zero means the function is not exported.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
    }
}
