using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    // this class intializes the Supertiff manufacturing camera
    partial class STCamera : UsbCamera
    {
        /// <summary>
        /// -1 marks "no camera"; IsCameraOpen and ExitCamera both test against it.
        /// </summary>
        private unsafe void* cameraHandle;
        private String eepromString;
        private UInt32 errorCode;
        private AutoResetEvent imgCaptureEvent;
        private Int32 canBeTriggered;
        private unsafe Byte* imgBuffer;                     // Img Buffer where incoming image is stored
        /// <summary>
        /// Only the most recently constructed STCamera is reachable through myCam, because static
        /// callbacks have no instance.
        /// </summary>
        public static STCamera myCam;                     // This class is used statically so we can use callback functions - don't change.

        #region Public Constructors
        public unsafe STCamera()
        {
            try
            {
                InitClass();                // this is shared code we call from the base UsbCamera class
                cameraHandle = (Int32*)-1;  // Instantiate instance var
                eepromString = "";          // for use by code called from comm interface

                myCam = this;               // make this class availble to the Callback functions...
            }
            catch (Exception e)
            {
                // Dispose calls ExitCamera, which does nothing while the handle is still -1.
                Dispose(true);
                throw e;
            }
        }
        #endregion

        #region Public Methods

        public override unsafe void ExitCamera()
        {
            if (cameraHandle != (Int32*)-1)                   // If the camera handle is instantiated
            {
                Module1.StTrg_StopTransfer(cameraHandle);			// stop trigger
                Module1.StTrg_Close(cameraHandle);					// close trigger
                // The image buffer is released through the native module, so it must not be used
                // after ExitCamera.
                Module1.delete(imgBuffer);			// delete our imgBuffer
                cameraHandle = (Int32*)-1;                      // mark "no camera"
            }
        }

        public override void SetDPMClockAndFrameRate(int clock, double frameRate)
        {
        }

        public override Int32 CaptureImage(Int32 wait)
        {
            return CapImage(wait);
        }


        public override Int32 SetBrightness(Int32 brightness)
        {
            return 0;                                           // Not Supported on this camera - just return 0;
        }

        public override Int32 SetContrast(Int32 contrast)
        {
            return 0;                                           // Not Supported on this camera - just return 0;
        }

        public override Int32 WriteEEPROM(String strToWrite)
        {
            return 0;
        }

        public override string ReadEEPROM()
        {
            return eepromString;      // returns EEPROM string
        }

        public override unsafe IntPtr GetImageMem()
        {
            IntPtr imgPtr = new IntPtr(imgBuffer);
            return imgPtr;
        }

        [return: MarshalAs(UnmanagedType.Bool)]
        public override unsafe Boolean IsCameraOpen()
        {
            return (cameraHandle != (Int32*)-1) ? true : false; // return true or false based on camera status for communications
        }

        #endregion

        #region Callback Functions

        private static unsafe void StaticRcvErrorCallback(void* hCamera, UInt32 dwErrorCode, void* pvContext)
        {
        }

        #endregion
    }
}
