// Stand-in for the IDS uEye camera SDK's C functions (device not present here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace uEye
{
    /// <summary>
    /// The cameras are those that the environment setting UEYE_CAMERAS lists, none when it is
    /// unset: entries "width,height[,scene file]" separated by ';', camera IDs 1, 2, ... in that
    /// order. The scene file is what the camera looks at, 8-bit grey values row after row, read at
    /// each exposure; a camera without one sees black. Functions return 0 on success, -1 on failure.
    /// </summary>
    public static unsafe class Api
    {
        public const int IS_SUCCESS = 0;
        public const int IS_NO_SUCCESS = -1;
        public const int IS_SET_ROP_MIRROR_UPDOWN = 64;

        private class Camera
        {
            public int width, height;
            public string scene;
            public bool mirrorUpDown;
            public double exposure;
            public readonly Dictionary<int, IntPtr> memory = new Dictionary<int, IntPtr>();
            public int activeMemory;
        }

        private static readonly Dictionary<uint, Camera> open = new Dictionary<uint, Camera>();

        /// <summary>*phCam is the camera ID to open (0: the first one free); it receives the handle.</summary>
        public static int is_InitCamera(uint* phCam)
        {
            string[] entries = (Environment.GetEnvironmentVariable("UEYE_CAMERAS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (uint id = 1; id <= entries.Length; id++)
            {
                if ((*phCam == 0 || *phCam == id) && !open.ContainsKey(id))
                {
                    string[] f = entries[id - 1].Split(',');
                    open[id] = new Camera { width = int.Parse(f[0]), height = int.Parse(f[1]), scene = f.Length > 2 ? f[2].Trim() : null };
                    *phCam = id;
                    return IS_SUCCESS;
                }
            }
            return IS_NO_SUCCESS;
        }

        public static int is_GetSensorSize(uint hCam, int* width, int* height)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam)) return IS_NO_SUCCESS;
            *width = cam.width;
            *height = cam.height;
            return IS_SUCCESS;
        }

        public static int is_AllocImageMem(uint hCam, int width, int height, int bitsPerPixel, byte** mem, int* memId)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam)) return IS_NO_SUCCESS;
            IntPtr block = Marshal.AllocHGlobal(Math.Max(width * height * ((bitsPerPixel + 7) / 8), 1));
            *memId = cam.memory.Count + 1;
            while (cam.memory.ContainsKey(*memId)) (*memId)++;
            cam.memory[*memId] = block;
            *mem = (byte*)block;
            return IS_SUCCESS;
        }

        public static int is_SetImageMem(uint hCam, byte* mem, int memId)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam) || !cam.memory.ContainsKey(memId)) return IS_NO_SUCCESS;
            cam.activeMemory = memId;
            return IS_SUCCESS;
        }

        /// <summary>Exposes one frame into the active image memory.</summary>
        public static int is_FreezeVideo(uint hCam, int wait)
        {
            Camera cam;
            IntPtr block;
            if (!open.TryGetValue(hCam, out cam) || !cam.memory.TryGetValue(cam.activeMemory, out block)) return IS_NO_SUCCESS;
            byte[] frame = new byte[cam.width * cam.height];
            if (cam.scene != null)
            {
                byte[] scene = File.ReadAllBytes(cam.scene);
                Buffer.BlockCopy(scene, 0, frame, 0, Math.Min(scene.Length, frame.Length));
            }
            for (int row = 0; row < cam.height; row++)
            {
                int from = cam.mirrorUpDown ? cam.height - 1 - row : row;
                Marshal.Copy(frame, from * cam.width, block + row * cam.width, cam.width);
            }
            return IS_SUCCESS;
        }

        public static int is_SetExposureTime(uint hCam, double exposureMs, double* newExposureMs)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam)) return IS_NO_SUCCESS;
            cam.exposure = exposureMs;
            *newExposureMs = cam.exposure;
            return IS_SUCCESS;
        }

        public static int is_SetRopEffect(uint hCam, int effect, int param, int reserved)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam) || effect != IS_SET_ROP_MIRROR_UPDOWN) return IS_NO_SUCCESS;
            cam.mirrorUpDown = param != 0;
            return IS_SUCCESS;
        }

        /// <summary>Frees the image memory memId (mem may be null).</summary>
        public static int is_FreeImageMem(uint hCam, byte* mem, int memId)
        {
            Camera cam;
            IntPtr block;
            if (!open.TryGetValue(hCam, out cam) || !cam.memory.TryGetValue(memId, out block)) return IS_NO_SUCCESS;
            Marshal.FreeHGlobal(block);
            cam.memory.Remove(memId);
            return IS_SUCCESS;
        }

        public static int is_ExitCamera(uint hCam)
        {
            Camera cam;
            if (!open.TryGetValue(hCam, out cam)) return IS_NO_SUCCESS;
            foreach (IntPtr block in cam.memory.Values) Marshal.FreeHGlobal(block);
            open.Remove(hCam);
            return IS_SUCCESS;
        }
    }
}
