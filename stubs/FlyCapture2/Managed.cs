// Stand-in for the camera SDK's native base of the managed wrapper (device not present here).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using FlyCapture2;

namespace FlyCapture2Managed
{
    public class ManagedBusManager
    {
        public uint GetNumOfCameras()
        {
            return (uint)CameraBase.Bus().Count;
        }

        public ManagedMELREMEXGuid GetCameraFromIndex(uint index)
        {
            List<CameraBase> bus = CameraBase.Bus();
            if (index >= bus.Count)
            {
                throw new FC2Exception("No camera at index " + index);
            }
            ManagedMELREMEXGuid guid = new ManagedMELREMEXGuid();
            guid.value0 = bus[(int)index].serialNumber;
            return guid;
        }
    }

    public unsafe class ManagedImage
    {
        private IntPtr buffer;
        private int size;

        public uint rows { get; private set; }
        public uint cols { get; private set; }
        public byte* data { get { return (byte*)buffer; } }

        internal void SetData(byte[] frame, int width, int height)
        {
            if (frame.Length != size)
            {
                Free();
                buffer = Marshal.AllocHGlobal(Math.Max(frame.Length, 1));
                size = frame.Length;
            }
            Marshal.Copy(frame, 0, buffer, frame.Length);
            cols = (uint)width;
            rows = (uint)height;
        }

        private void Free()
        {
            if (buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(buffer);
                buffer = IntPtr.Zero;
            }
        }

        ~ManagedImage()
        {
            Free();
        }
    }

    public abstract class ManagedCameraBase : IDisposable
    {
        protected CameraBase m_pNativeCamBase;      // the connected camera, null when none
        protected bool m_isLocal;                   // this object opened the connection

        private readonly Dictionary<PropertyType, CameraProperty> properties = new Dictionary<PropertyType, CameraProperty>();
        private TriggerMode triggerMode = new TriggerMode();
        private FC2Config configuration = new FC2Config();
        private int cols, rows;                     // frame size of the video mode
        private bool capturing;
        private byte[] triggeredFrame;              // exposed by the last software trigger

        private CameraBase Camera
        {
            get
            {
                if (m_pNativeCamBase == null)
                {
                    throw new FC2Exception("Camera not connected");
                }
                return m_pNativeCamBase;
            }
        }

        // The camera keeps its own copy of what it is given and hands out copies.
        private static T Copy<T>(T value)
        {
            return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
        }

        public void Connect(ManagedMELREMEXGuid guid)
        {
            foreach (CameraBase camera in CameraBase.Bus())
            {
                if (camera.serialNumber == guid.value0)
                {
                    m_pNativeCamBase = camera;
                    m_isLocal = true;
                    return;
                }
            }
            throw new FC2Exception("Camera not found");
        }

        public void Disconnect()
        {
            capturing = false;
            triggeredFrame = null;
            m_pNativeCamBase = null;
            m_isLocal = false;
        }

        public CameraInfo GetCameraInfo()
        {
            CameraInfo info = new CameraInfo();
            info.serialNumber = Camera.serialNumber;
            info.modelName = Camera.modelName;
            return info;
        }

        public uint ReadRegister(uint address)
        {
            uint value;
            Camera.registers.TryGetValue(address, out value);
            return value;
        }

        public void WriteRegister(uint address, uint value)
        {
            CameraBase camera = Camera;
            if (address == CameraBase.SoftwareTrigger)
            {
                // Bit 31 fires the trigger when the camera waits on the software source (7); the
                // exposure ends at once, so the register reads ready again.
                if ((value & 0x80000000u) != 0 && capturing && triggerMode.onOff && triggerMode.source == 7)
                {
                    triggeredFrame = camera.Expose(cols, rows);
                }
                return;
            }
            camera.registers[address] = value;
        }

        public CameraProperty GetProperty(PropertyType type)
        {
            CameraBase camera = Camera;
            CameraProperty property;
            return properties.TryGetValue(type, out property) ? Copy(property) : new CameraProperty(type);
        }

        public void SetProperty(CameraProperty property)
        {
            CameraBase camera = Camera;
            properties[property.type] = Copy(property);
        }

        public TriggerMode GetTriggerMode()
        {
            CameraBase camera = Camera;
            return Copy(triggerMode);
        }

        public void SetTriggerMode(TriggerMode mode)
        {
            CameraBase camera = Camera;
            triggerMode = Copy(mode);
        }

        public FC2Config GetConfiguration()
        {
            CameraBase camera = Camera;
            return Copy(configuration);
        }

        public void SetConfiguration(FC2Config config)
        {
            CameraBase camera = Camera;
            configuration = Copy(config);
        }

        public void SetVideoModeAndFrameRate(VideoMode mode, FrameRate frameRate)
        {
            CameraBase camera = Camera;
            // The stand-in's sensor is mono 8-bit: it takes the modes named WxH Y8.
            Match size = Regex.Match(mode.ToString(), @"^VideoMode(\d+)x(\d+)Y8$");
            if (!size.Success)
            {
                throw new FC2Exception("Video mode not supported: " + mode);
            }
            cols = int.Parse(size.Groups[1].Value);
            rows = int.Parse(size.Groups[2].Value);
        }

        public void StartCapture()
        {
            CameraBase camera = Camera;
            capturing = true;
        }

        public void StopCapture()
        {
            capturing = false;
        }

        public void RetrieveBuffer(ManagedImage image)
        {
            CameraBase camera = Camera;
            if (!capturing)
            {
                throw new FC2Exception("Capture not started");
            }
            byte[] frame;
            if (!triggerMode.onOff)
            {
                frame = camera.Expose(cols, rows);
            }
            else
            {
                // Triggered: the frame is the one the last trigger exposed; none means the grab
                // times out.
                frame = triggeredFrame;
                triggeredFrame = null;
                if (frame == null)
                {
                    throw new FC2Exception("Grab timed out waiting for a trigger");
                }
            }
            image.SetData(frame, cols, rows);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ManagedCameraBase()
        {
            Dispose(false);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }
    }

    public partial class ManagedCamera
    {
        // Explicit disposal closes a connection this object opened.
        private void DestroyManagedCamera()
        {
            if (m_isLocal)
            {
                Disconnect();
            }
        }

        // The finalizer only lets go of the native camera.
        private void FinalizeManagedCamera()
        {
            m_pNativeCamBase = null;
        }
    }

    public partial class ManagedGigECamera
    {
        private void DestroyManagedGigECamera()
        {
            if (m_isLocal)
            {
                Disconnect();
            }
        }

        private void FinalizeManagedGigECamera()
        {
            m_pNativeCamBase = null;
        }

        // GVCP registers are the GigE camera's register space; a broadcast reaches the one camera here.
        public void WriteGVCPRegister(UInt32 address, UInt32 value, bool broadcast)
        {
            WriteRegister(address, value);
        }
    }

    public partial class FC2Exception
    {
        // Releases the native error record; the stand-in raises its errors by message and holds none.
        private unsafe void zm()
        {
            m_pError = null;
        }
    }
}
