using System;
using System.Runtime.InteropServices;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    partial class IDSCamera : UsbCamera
    {
        #region Fields
        private Int32 cameraHandle;                                 // handle to the camera instance
        #endregion
        #region Constructors
        #endregion
        #region Public Methods
        public IDSCamera()
        {
            try
            {
                InitClass();                    // this is shared code we call from the base UsbCamera class
                cameraHandle = 0;
                // Hardware mirroring is used instead: the base flip is controlled by
                // EnableVerticalFlipping, which forces it off below.
                cameraImplementsNativeMirroring = true;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        public override Boolean EnableVerticalFlipping
        {
            set
            {
                // The base software flip is disabled and the flip is requested from the camera
                // instead, so the image is never flipped twice.
                enableVerticalFlip = false;
                Int32 doFlip = (value == false) ? (0) : (1);
                Module1.is_SetRopEffect((UInt32)cameraHandle, 64, doFlip, 0);
            }
        }

        public override unsafe void ExitCamera()                    // exit the camera function - makes sure we don't leave the camera open
        {
            if (cameraHandle != 0)                   // If the camera handle is instantiated
            {
                for (Int32 i = 1; i <= 3; ++i)
                {
                    Module1.is_FreeImageMem((UInt32)cameraHandle, null, i);	// try to free some memory - necessary to re-init the camera without timing out each time
                }

                // The handle is cleared only when the exit succeeds, so a failed exit can be
                // retried with the same handle.
                Int32 ret = Module1.is_ExitCamera((UInt32)cameraHandle);
                if (ret == 0)
                {
                    cameraHandle = 0;
                }
            }
        }

        public override Int32 SetBrightness(Int32 brightness)
        {
            // Returns -1 while a camera is open and 1 when none is open; the brightness and
            // contrast values are not used.
            Int32 ret = 1;
            if (cameraHandle != 0)
            {
                ret = -(ret);
            }
            return ret;                                 // generic function returns status - for it to work we need to return a negative value on failure
        }

        public override Int32 SetContrast(Int32 contrast)
        {
            Int32 ret = 1;
            if (cameraHandle != 0)
            {
                ret = -(ret);
            }
            return ret;                              // generic function returns status - for it to work we need to return a negative value on failure
        }

        public override Int32 WriteEEPROM(String strToWrite)
        {
            return 0;
        }

        public override String ReadEEPROM()
        {
            return "";
        }

        public override string ReadSerialNumber()
        {
            return "N/A";
        }

        [return: MarshalAs(UnmanagedType.Bool)]
        public override Boolean IsCameraOpen()
        {
            return (cameraHandle != 0) ? true : false;
        }

        #endregion
    }
}
