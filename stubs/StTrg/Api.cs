// Stand-in for the trigger camera SDK (StTrg_* C functions) of the ST cameras (device not present here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SyleTec.StTrg
{
    /// <summary>
    /// The cameras are those that the environment setting STTRG_CAMERAS lists, none when it is
    /// unset: entries "serial,width,height[,scene file[,user data]]" separated by ';'. The scene
    /// file is what the camera looks at, 8-bit grey values row after row, read at each exposure; a
    /// camera without one sees black. The user data is the text in the camera's user memory.
    /// Handles are (void*)-1 when no camera opens; the other functions return nonzero on success.
    /// </summary>
    public static unsafe class Api
    {
        private class Camera
        {
            public uint serial;
            public uint width, height;
            public string scene;
            public byte[] userData;
            public double exposure;
            public bool transferring;
        }

        private static readonly Dictionary<IntPtr, Camera> open = new Dictionary<IntPtr, Camera>();

        private static Camera Find(void* hCamera)
        {
            Camera cam;
            open.TryGetValue((IntPtr)hCamera, out cam);
            return cam;
        }

        /// <summary>Opens the first listed camera not yet open.</summary>
        public static void* StTrg_Open()
        {
            string[] entries = (Environment.GetEnvironmentVariable("STTRG_CAMERAS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                IntPtr handle = (IntPtr)(i + 1);
                if (!open.ContainsKey(handle))
                {
                    string[] f = entries[i].Split(',');
                    open[handle] = new Camera
                    {
                        serial = uint.Parse(f[0]),
                        width = uint.Parse(f[1]),
                        height = uint.Parse(f[2]),
                        scene = f.Length > 3 && f[3].Trim() != "" ? f[3].Trim() : null,
                        userData = Encoding.ASCII.GetBytes(f.Length > 4 ? f[4] : ""),
                    };
                    return (void*)handle;
                }
            }
            return (void*)-1;
        }

        public static int StTrg_GetImageSize(void* hCamera, uint* width, uint* height)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            *width = cam.width;
            *height = cam.height;
            return 1;
        }

        public static int StTrg_GetSerialNumber(void* hCamera, uint* serial)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            *serial = cam.serial;
            return 1;
        }

        /// <summary>Copies up to size bytes of the user memory; *read receives the count.</summary>
        public static int StTrg_ReadUserMemory(void* hCamera, byte* buffer, uint size, uint* read)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            *read = Math.Min(size, (uint)cam.userData.Length);
            Marshal.Copy(cam.userData, 0, (IntPtr)buffer, (int)*read);
            return 1;
        }

        public static int StTrg_SetExposureTime(void* hCamera, double exposureMs, double* newExposureMs)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            cam.exposure = exposureMs;
            *newExposureMs = cam.exposure;
            return 1;
        }

        public static int StTrg_StartTransfer(void* hCamera)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            cam.transferring = true;
            return 1;
        }

        /// <summary>Triggers one exposure and copies the frame into buffer (size bytes at most).</summary>
        public static int StTrg_TakeRawSnapShot(void* hCamera, byte* buffer, uint size, uint timeoutMs)
        {
            Camera cam = Find(hCamera);
            if (cam == null || !cam.transferring) return 0;
            byte[] frame = new byte[Math.Min(size, cam.width * cam.height)];
            if (cam.scene != null)
            {
                byte[] scene = File.ReadAllBytes(cam.scene);
                Buffer.BlockCopy(scene, 0, frame, 0, Math.Min(scene.Length, frame.Length));
            }
            Marshal.Copy(frame, 0, (IntPtr)buffer, frame.Length);
            return 1;
        }

        public static int StTrg_StopTransfer(void* hCamera)
        {
            Camera cam = Find(hCamera);
            if (cam == null) return 0;
            cam.transferring = false;
            return 1;
        }

        public static int StTrg_Close(void* hCamera)
        {
            return open.Remove((IntPtr)hCamera) ? 1 : 0;
        }
    }
}
