// Stand-in for the camera SDK's native part (device not present here): the cameras on the bus.
using System;
using System.Collections.Generic;
using System.IO;

namespace FlyCapture2
{
    /// <summary>Native error record that an FC2Exception may hold.</summary>
    public struct Error
    {
    }

    /// <summary>Native image that an image callback receives.</summary>
    public struct Image
    {
    }

    /// <summary>
    /// A camera on the bus. The bus holds the cameras that the environment setting
    /// FLYCAPTURE2_CAMERAS lists, none when it is unset: entries "serial,model[,scene file]"
    /// separated by ';'. The scene file is what the camera looks at, 8-bit grey values row after
    /// row; a camera without one sees black.
    /// </summary>
    public class CameraBase
    {
        public const uint TriggerInquiry = 0x530;
        public const uint SoftwareTrigger = 0x62C;

        internal readonly uint serialNumber;
        internal readonly string modelName;
        private readonly string sceneFile;
        // The register space; the trigger inquiry says the software trigger source (bit 16) is there.
        internal readonly Dictionary<uint, uint> registers = new Dictionary<uint, uint> { { TriggerInquiry, 1u << 16 } };

        private CameraBase(uint serial, string model, string scene)
        {
            serialNumber = serial;
            modelName = model;
            sceneFile = scene;
        }

        public static List<CameraBase> Bus()
        {
            List<CameraBase> bus = new List<CameraBase>();
            string setting = Environment.GetEnvironmentVariable("FLYCAPTURE2_CAMERAS");
            foreach (string entry in (setting ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                bus.Add(new CameraBase(uint.Parse(f[0].Trim()), f.Length > 1 ? f[1].Trim() : "", f.Length > 2 ? f[2].Trim() : null));
            }
            return bus;
        }

        /// <summary>One exposure of cols x rows pixels of the scene.</summary>
        public byte[] Expose(int cols, int rows)
        {
            byte[] frame = new byte[cols * rows];
            if (sceneFile != null)
            {
                byte[] scene = File.ReadAllBytes(sceneFile);
                Buffer.BlockCopy(scene, 0, frame, 0, Math.Min(scene.Length, frame.Length));
            }
            return frame;
        }
    }
}
