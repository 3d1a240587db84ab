// Stand-in for Windows' HID device list and device file handles (CreateFile / CloseHandle);
// the devices are not present here.
using System;
using System.Collections.Generic;
using System.IO;

namespace HidDevices
{
    /// <summary>
    /// The devices present are those whose paths the environment setting HID_DEVICES lists, none
    /// when it is unset, separated by ';'. Opening one opens that path for reading and writing.
    /// </summary>
    public static class Hid
    {
        private static readonly Dictionary<IntPtr, FileStream> handles = new Dictionary<IntPtr, FileStream>();

        public static string[] DevicePaths()
        {
            return (Environment.GetEnvironmentVariable("HID_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Opens the device; IntPtr.Zero when it cannot be opened.</summary>
        public static IntPtr Open(string path)
        {
            try
            {
                FileStream device = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                IntPtr handle = device.SafeFileHandle.DangerousGetHandle();
                handles[handle] = device;
                return handle;
            }
            catch (IOException)
            {
                return IntPtr.Zero;
            }
            catch (UnauthorizedAccessException)
            {
                return IntPtr.Zero;
            }
        }

        public static void Close(IntPtr handle)
        {
            FileStream device;
            if (handles.TryGetValue(handle, out device))
            {
                device.Dispose();
                handles.Remove(handle);
            }
        }
    }
}
