using System;
using System.Runtime.InteropServices;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    // The ST camera's capture side: open, serial number, user memory, exposure and frames.
    partial class STCamera
    {
        private const UInt32 userMemorySize = 256;

        /// <summary>
        /// Opens the first free camera, gives it a frame buffer of its image size, reads the text
        /// kept in its user memory and starts the transfer. Returns 0 when the camera is ready.
        /// </summary>
        public override unsafe Int32 InitCamera(Int32 camHandle)
        {
            void* handle = Module1.StTrg_Open();
            if (handle == (Int32*)-1)
            {
                return -1;
            }
            cameraHandle = handle;
            UInt32 width, height, read;
            Module1.StTrg_GetImageSize(handle, &width, &height);
            imageWidth = (Int32)width;
            imageHeight = (Int32)height;
            imgBuffer = (Byte*)Marshal.AllocHGlobal((Int32)(width * height));
            Byte* userMemory = stackalloc Byte[(Int32)userMemorySize];
            if (Module1.StTrg_ReadUserMemory(handle, userMemory, userMemorySize, &read) != 0)
            {
                eepromString = Marshal.PtrToStringAnsi((IntPtr)userMemory, (Int32)read);
            }
            return (Module1.StTrg_StartTransfer(handle) != 0) ? 0 : -1;
        }

        public override unsafe string ReadSerialNumber()
        {
            UInt32 serial;
            if (IsCameraOpen() && Module1.StTrg_GetSerialNumber(cameraHandle, &serial) != 0)
            {
                return Convert.ToString(serial);
            }
            return "N/A";
        }

        public override unsafe Int32 SetExposureTime(Double time, Double* newTime)
        {
            *newTime = -1.0;
            return (IsCameraOpen() && Module1.StTrg_SetExposureTime(cameraHandle, time, newTime) != 0) ? 0 : -1;
        }

        /// <summary>Takes one frame into the buffer (waiting up to a second when wait is set) and processes it.</summary>
        private unsafe Int32 CapImage(Int32 wait)
        {
            if (!IsCameraOpen() || Module1.StTrg_TakeRawSnapShot(cameraHandle, imgBuffer, (UInt32)(imageWidth * imageHeight), (wait != 0) ? 1000u : 0u) == 0)
            {
                return -1;
            }
            ProcessImage();
            return 0;
        }
    }
}
