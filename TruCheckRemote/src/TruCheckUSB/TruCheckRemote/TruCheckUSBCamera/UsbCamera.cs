using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using FFTTools;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    // this abstract class has all of the frames for the functions defined for any camera type
    // The ST and IDS cameras extend this class
    internal abstract class UsbCamera : IDisposable
    {
        // these properties are set in the InitClass method
        private System.Drawing.Imaging.ColorPalette pal;                    // holds the 256 greyscale palette values
        /// <summary>
        /// isScaled is cleared whenever a scale factor is set, so the next frame is scaled again.
        /// </summary>
        private Boolean isScaled;                                           // keep track of whether or not the image has already been scaled by the scale factor
        private Boolean updateImage;                                        // do we need to raise the display event with the image?
        private Boolean updateWBFile;                                       // do we need to update the WBFile?
        private Boolean shadingDataLoaded;                                  // does the camera have a WBfile loaded?
        private Boolean useShadingCorrection;                               // does the camera use WB correction?
        private Boolean inShadingCalibration;                               // are we in shading calibration mode?
        private Boolean useMirrorMode;                                      // do we need to flip the buffer before saving it
        private Single scaleFactorX;                                        // scale the image in the X direction by this factor
        private Single scaleFactorY;                                        // scale the image in the Y direction by this factor
        private UInt16 blackLevel;                                          // the black level correction value
        /// <summary>
        /// hasSSE2 is passed to the native correction routine to choose its code path.
        /// </summary>
        private UInt16 hasSSE2;                                             // does the target computer support the SSE 2 instruction set?
        private UInt16 numHandlers;

        // these properties are set in a camera specific method
        protected Int32 imageWidth;                                         // the actual width of the image in pixels
        protected Int32 imageHeight;                                        // the actual height of the image in pixels
        protected Int32 preImageLEDOnTime;
        protected Boolean isCameraOpen;                                     // are we connected with a live USB camera?
        protected Boolean calledCaptureImage;
        protected Boolean enableVerticalFlip;                               // do we need to flip the image vertically
        protected Boolean cameraImplementsNativeMirroring;                  // does the camera itself (e.g. IDS) support hardware mirroring - if so, set to TRUE

        // function delegates
        protected CallbackFrame OnImagerFrame;                              // function pointer to call with the raw image data

        public CaptureImageCallback FncCaptureImage;                        // function pointer for CaptureImage callback

        public Boolean suppressAdvancedCalibrationErrorMessage;

        #region Constructors
        /// <summary>
        /// threadSyncObject is static, so it is shared by every camera instance.
        /// </summary>
        protected static Object threadSyncObject = new Object();
        #endregion

        #region Delegates
        #endregion

        #region Events
        private event ImagerFrameHandler ImagerFrameEvent;                  // pushes the frame to the calling application for LIVE and PLAYBACK modes
        #endregion

        #region InitializeComponent
        public abstract void SetDPMClockAndFrameRate(Int32 clock, Double frameRate);
        public abstract void ExitCamera();
        public abstract Int32 InitCamera(Int32 camHandle); 
        public abstract unsafe Int32 SetExposureTime(Double time, Double* newTime);
        public abstract Int32 CaptureImage(Int32 wait);
        public abstract Int32 SetBrightness(Int32 brightness);
        public abstract Int32 SetContrast(Int32 contrast);
        public abstract Int32 WriteEEPROM(String strToWrite);
        public abstract String ReadEEPROM();
        public abstract String ReadSerialNumber();
        public abstract IntPtr GetImageMem();

        [return: MarshalAs(UnmanagedType.Bool)]
        public abstract Boolean IsCameraOpen();


        /// <summary>
        /// Must run before any frame is processed. It builds the greyscale palette that display
        /// frames depend on, and clears both the raw-frame callback and the shading state.
        /// </summary>
        public void InitClass()
        {
            imageWidth = 0;
            imageHeight = 0;
            preImageLEDOnTime = 5;
            isScaled = false;
            updateImage = true;
            shadingDataLoaded = false;
            calledCaptureImage = false;
            enableVerticalFlip = false;
            useShadingCorrection = false;
            inShadingCalibration = false;
            cameraImplementsNativeMirroring = false;
            useMirrorMode = false;
            suppressAdvancedCalibrationErrorMessage = false;

            OnImagerFrame = null;
            hasSSE2 = Module1.check_sse2();
            CreateGreyScalePalette();
        }

        /// <summary>
        /// numHandlers counts subscriptions and is never decremented; ProcessImage uses it to skip
        /// the JPEG encoding when no handler was ever added.
        /// </summary>
        public void AddImagerFrameEvent(ImagerFrameHandler handler)
        {
            ImagerFrameEvent += handler;
            numHandlers++;
        }
        #endregion

        #region Public Methods

        public void SetCallbackFrame(CallbackFrame fncPtr)
        {
            OnImagerFrame = fncPtr;
        }

        // this public method allows the application to notify we are NOT using a camera  - only used when we want to debug without a camera
        public void SetNoHardware()
        {
            isCameraOpen = false;
        }

        /// <summary>
        /// Loads the shading gains from the calibration file, or from the old reference file when
        /// that one is missing or of no known size: ImageWidth x ImageHeight 16-bit gains, or the
        /// old frequency form (1052676 bytes). Without either, correction stays off and, unless
        /// suppressed, the user is told.
        /// </summary>
        public unsafe void LoadShadeArrayFromFile(String wilFilePath, String oldWilFilePath)
        {
            UInt16[] shade = new UInt16[imageWidth * imageHeight];
            shadingDataLoaded = false;
            foreach (String path in new String[] { wilFilePath, oldWilFilePath })
            {
                if (!shadingDataLoaded && File.Exists(path))
                {
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                    {
                        if (reader.BaseStream.Length == shade.Length * 2L)
                        {
                            for (Int32 i = 0; i < shade.Length; i++)
                            {
                                shade[i] = reader.ReadUInt16();
                            }
                            shadingDataLoaded = true;
                        }
                        else if (reader.BaseStream.Length == 1052676)
                        {
                            fixed (UInt16* shadeInfo = shade)
                            {
                                shadingDataLoaded = WBHelper.ReadWBFactorsFromFile(reader, imageWidth, imageHeight, shadeInfo);
                            }
                        }
                    }
                }
            }
            if (shadingDataLoaded)
            {
                Module1.shadeArray = shade;
            }
            else if (!suppressAdvancedCalibrationErrorMessage)
            {
                MessageBox.Show("The advanced calibration file " + wilFilePath + " is missing or damaged. Images are not shade corrected.", "Advanced Calibration");
            }
        }

        /// <summary>
        /// Shading calibration on a white target. A frame with the lights off gives the black
        /// level, one with them on the white reference; each pixel's gain brings its white level
        /// above black to the frame's mean. The gains are saved to wilFilePath and loaded, and the
        /// black level is returned; -1 when a frame could not be captured (wilFilePath is then left
        /// as it was).
        /// </summary>
        public unsafe Int32 WhiteBalanceCalibration(String wilFilePath, String oldWilFilePath)
        {
            Byte[] dark, white;
            inShadingCalibration = true;
            useShadingCorrection = false;
            try
            {
                dark = CaptureCalibrationFrame(false);
                white = CaptureCalibrationFrame(true);
            }
            finally
            {
                inShadingCalibration = false;
            }
            if (dark == null || white == null)
            {
                return -1;
            }

            Int64 sum = 0;
            foreach (Byte value in dark)
            {
                sum += value;
            }
            Int32 black = (Int32)((sum + dark.Length / 2) / Math.Max(dark.Length, 1));
            sum = 0;
            foreach (Byte value in white)
            {
                sum += Math.Max(value - black, 0);
            }
            Double mean = (Double)sum / Math.Max(white.Length, 1);

            UInt16[] gains = new UInt16[white.Length];
            for (Int32 i = 0; i < white.Length; i++)
            {
                gains[i] = (UInt16)Math.Min(Math.Round(mean * 256.0 / Math.Max(white[i] - black, 1)), 65535.0);
            }
            fixed (UInt16* shadeInfo = gains)
            {
                WBHelper.SaveLegacyWBFactorsToFile(wilFilePath, imageWidth, imageHeight, shadeInfo);
            }
            LoadShadeArrayFromFile(wilFilePath, oldWilFilePath);
            return black;
        }

        /// <summary>A frame with the lights on or off; null when the capture fails.</summary>
        private Byte[] CaptureCalibrationFrame(Boolean turnOnLights)
        {
            if (FncCaptureImage != null)
            {
                FncCaptureImage(turnOnLights);
            }
            if (CaptureImage(1) != 0)
            {
                return null;
            }
            Byte[] frame = new Byte[imageWidth * imageHeight];
            Marshal.Copy(GetImageMem(), frame, 0, frame.Length);
            return frame;
        }
        #endregion

        #region Public Properties
        public Int32 ImageWidth
        {
            set { imageWidth = value; }
            get { return imageWidth; }
        }

        public Int32 ImageHeight
        {
            set { imageHeight = value; }
            get { return imageHeight; }
        }

        public Int32 PreImageLEDOnTime
        {
            get { return preImageLEDOnTime; }
        }

        public Boolean UpdateWBFile
        {
            set { updateWBFile = value; }
            get { return updateWBFile; }
        }
  
        public UInt16 BlackLevel
        {
            set { blackLevel = value; }
        }

        public Boolean ShadingDataLoaded
        {
            get { return shadingDataLoaded; }
        }

        /// <summary>
        /// Correction is forced off while in shading calibration, so the captured reference frames
        /// are not corrected by the data being calibrated.
        /// </summary>
        public Boolean UseShadingCorrection
        {
            set 
            {
                if (!inShadingCalibration)
                {
                    useShadingCorrection = value;
                }
                else
                {
                    useShadingCorrection = false;
                }
            }
            get { return useShadingCorrection; }
        }

        public virtual Boolean EnableVerticalFlipping
        {
            set { enableVerticalFlip = value; }
        }

        public virtual Boolean MirrorMode
        {
            set { useMirrorMode = value; }
        }

        public Boolean UpdateImage
        {
            set { updateImage = value; }
            get { return updateImage; }
        }

        protected Single ScaleFactorX
        {
            set { isScaled = false; scaleFactorX = value; }
        }

        protected Single ScaleFactorY
        {
            set { isScaled = false; scaleFactorY = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A one-pixel 8-bit indexed bitmap supplies a 256-entry palette. Each entry i is set to
        /// grey (i,i,i), so pixel values display as their own brightness.
        /// </summary>
        protected void CreateGreyScalePalette()
        {
            System.Drawing.Bitmap imageColors = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            System.Drawing.Imaging.ColorPalette cp = imageColors.Palette;
            pal = cp;

            for (int i = 0; i < pal.Entries.Length; ++i)
            {
                System.Drawing.Color color = System.Drawing.Color.FromArgb(i, i, i);
                pal.Entries[i] = color;
            }
        }

        // this function is called after we call CaptureImage. it processes the image received from the Camera
        // may include image flipping / shading correction / raising a callback and an event for the image
        // returns nothing

        protected unsafe void ProcessImage()
        {
            MemoryStream outStream;
            Bitmap bm;
            IntPtr imgBuffer = new IntPtr();

            Byte* buffer;
            imgBuffer = GetImageMem();
            buffer = (Byte*)imgBuffer.ToPointer();

            // Vertical flip and mirror mode cancel each other: the buffer is flipped only when
            // exactly one of them is set.
            if (this.enableVerticalFlip != this.useMirrorMode)
            {
                Module1.flipImage(buffer, (uint)imageHeight, (uint)imageWidth);						// flip the image so it is displayed properly
            }

            // are we using shade correction?
            if (useShadingCorrection && shadingDataLoaded)
            {
                Module1.correct_sse2(buffer, (uint)imageHeight, (uint)imageWidth, blackLevel, hasSSE2);
            }

            // if we should return the raw image to someone else - raise the callback
            if (OnImagerFrame != null)
            {
                OnImagerFrame(imgBuffer);                                       // raise a frame callback with the raw image
            }

            // if we should update the image to display on the screen - raise the event
            if (updateImage && numHandlers > 0)
            {
                Int32 cols = imageWidth;
                // The bitmap wraps the camera buffer with a stride equal to the width, so the
                // width must describe the actual row pitch of that buffer.
                bm = new Bitmap(cols, imageHeight, cols, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, imgBuffer);
                bm.Palette = pal;
                outStream = new MemoryStream();

                // The frame goes through a JPEG round trip, so handlers receive an independent
                // bitmap that does not point into camera memory, at the cost of lossy compression.
                // Handlers own bmOut.
                bm.Save(outStream, ImageFormat.Jpeg);
                outStream.Position = 0;

                System.Drawing.Bitmap bmOut = new Bitmap(outStream);

                // push the image to a calling application - for LIVE and PLAYBACK modes
                ImagerFrameHandler handler = ImagerFrameEvent;
                if (handler != null)
                {
                    handler(bmOut);
                }

                // outStream stays open: bmOut reads from it for as long as a handler keeps it.
                bm.Dispose();
            }
        }
        #endregion

        [return: MarshalAs(UnmanagedType.Bool)]
        protected Boolean IsShadeCorrectionEnabled()
        {
            return useShadingCorrection;
        }

        #region IDisposable

        #region Implement IDisposable
        #endregion

        /// <summary>
        /// Disposing closes the camera through the subclass's ExitCamera. There is no finalizer
        /// path.
        /// </summary>
        protected virtual void Dispose( Boolean disposing )
        {
            if ( disposing )
            {
                ExitCamera();
            }
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize(this);
		}
	
		#endregion
    }
}
