using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TruCheckUSB
{
    /// <summary>
    /// Writes a minidump of this process for the crash log, through dbghelp's MiniDumpWriteDump.
    /// </summary>
    internal static class MiniDump
    {
        private const uint MiniDumpNormal = 0;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, uint dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Returns false, leaving no file, where the dump cannot be written, as without dbghelp
        /// (anywhere but Windows).
        /// </summary>
        public static bool Write(string fileName)
        {
            bool written = false;
            using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (Process process = Process.GetCurrentProcess())
            {
                try
                {
                    written = MiniDumpWriteDump(process.Handle, (uint)process.Id, file.SafeFileHandle, MiniDumpNormal,
                        IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                }
                catch (DllNotFoundException) { }
                catch (EntryPointNotFoundException) { }
            }
            if (!written)
                File.Delete(fileName);
            return written;
        }
    }
}
