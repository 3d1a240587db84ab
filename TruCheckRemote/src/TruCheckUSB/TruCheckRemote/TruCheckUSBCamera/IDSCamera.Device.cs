using System;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    // The IDS camera's capture side: open, image memory, exposure and frames.
    partial class IDSCamera
    {
        private unsafe Byte* imageMemory;                           // the camera writes each frame here
        private Int32 memoryId;

        /// <summary>
        /// Opens the camera with ID camHandle (0: the first free one) and gives it image memory of
        /// its sensor size. Returns 0 when the camera is ready.
        /// </summary>
        public override unsafe Int32 InitCamera(Int32 camHandle)
        {
            UInt32 handle = (UInt32)camHandle;
            Int32 ret = Module1.is_InitCamera(&handle);
            if (ret == 0)
            {
                cameraHandle = (Int32)handle;
                Int32 width, height, memId;
                Byte* mem;
                Module1.is_GetSensorSize(handle, &width, &height);
                imageWidth = width;
                imageHeight = height;
                ret = Module1.is_AllocImageMem(handle, width, height, 8, &mem, &memId);
                if (ret == 0)
                {
                    imageMemory = mem;
                    memoryId = memId;
                    ret = Module1.is_SetImageMem(handle, mem, memId);
                }
            }
            return ret;
        }

        public override void SetDPMClockAndFrameRate(Int32 clock, Double frameRate)
        {
        }

        public override unsafe Int32 SetExposureTime(Double time, Double* newTime)
        {
            *newTime = -1.0;
            return (cameraHandle != 0) ? Module1.is_SetExposureTime((UInt32)cameraHandle, time, newTime) : -1;
        }

        public override Int32 CaptureImage(Int32 wait)
        {
            Int32 ret = -1;
            if (cameraHandle != 0)
            {
                ret = Module1.is_FreezeVideo((UInt32)cameraHandle, wait);
                if (ret == 0)
                {
                    ProcessImage();
                }
            }
            return ret;
        }

        public override unsafe IntPtr GetImageMem()
        {
            return new IntPtr(imageMemory);
        }
    }
}
