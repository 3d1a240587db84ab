/*
 * Drives a FlyCapture2 camera through the UsbCamera interface. InitCamera connects to the first
 * camera on the bus and sets gain, an optional software trigger and the grab configuration. For
 * some models it also starts capture, then grabs one frame to learn the image size. CaptureImage
 * then fires the trigger when one is supported, retrieves a frame into the shared camImg, points
 * imgBuffer at its pixel data and calls ProcessImage. GetImageMem hands out that same pointer
 * while the camera is open, and ExitCamera turns the trigger off and disconnects.
 */
using System;
using System.Runtime.InteropServices;
using FlyCapture2Managed;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
	internal class PTGCamera : UsbCamera
	{

		private int flyCapContext;
		private bool triggerPresent;
		/// <summary>
		/// Raw pointer into camImg's pixel data; it is re-read after each retrieve and is what
		/// GetImageMem returns.
		/// </summary>
		private unsafe byte* imgBuffer;
		private PTGCameraType cameraType;
		private CameraInfo camInfo;
		/// <summary>
		/// Trigger settings read at init; ExitCamera writes them back with onOff cleared before
		/// disconnecting.
		/// </summary>
		private TriggerMode trigMode;
		private ManagedImage camImg;
		private ManagedCamera camera;
		/// <summary>
		/// If InitClass throws, initialized stays false and the finally releases the base class
		/// before the exception propagates.
		/// </summary>
		public PTGCamera()
		{
			bool initialized = false;
			try
			{
				InitClass();
				cameraType = PTGCameraType.None;
				isCameraOpen = false;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		public override void ExitCamera()
		{
			if (isCameraOpen)
			{
				camera.StopCapture();
				if (triggerPresent)
				{
					trigMode.onOff = false;
					camera.SetTriggerMode(trigMode);
				}
				camera.Disconnect();
				isCameraOpen = false;
			}
		}

		/// <summary>
		/// camHandle is not read; the first camera found on the bus is used. If no camera is found,
		/// nothing is connected and isCameraOpen stays false.
		/// </summary>
		public override unsafe int InitCamera(int camHandle)
		{
			int result = -1;
			camera = new ManagedCamera();
			camImg = new ManagedImage();
			try
			{
				ManagedBusManager busMgr = new ManagedBusManager();
				triggerPresent = false;
				if (busMgr.GetNumOfCameras() >= 1)
				{
					camera.Connect(busMgr.GetCameraFromIndex(0));
					camInfo = camera.GetCameraInfo();
					isCameraOpen = true;
					// Gain is put in manual, absolute mode at a value of 1 before the trigger and
					// grab settings are applied.
					CameraProperty cameraProperty = new CameraProperty();
					cameraProperty.type = PropertyType.Gain;
					cameraProperty.onOff = true;
					cameraProperty.onePush = false;
					cameraProperty.absControl = true;
					cameraProperty.autoManualMode = false;
					cameraProperty.absValue = 1f;
					camera.SetProperty(cameraProperty);
					// Trigger support comes from one bit of a camera register, and the trigger
					// fields below are written only when it is set.
					this.triggerPresent = IsSoftwareTriggerSupported(camera);
					if (this.triggerPresent)
					{
						TriggerMode triggerMode = camera.GetTriggerMode();
						trigMode = triggerMode;
						triggerMode.onOff = true;
						trigMode.mode = 0u;
						trigMode.source = 7u;
						trigMode.parameter = 0u;
						camera.SetTriggerMode(trigMode);
					}
					// DropFrames with grabTimeout 1000 bounds each RetrieveBuffer wait to 1000 ms.
					FC2Config configuration = camera.GetConfiguration();
					configuration.grabMode = GrabMode.DropFrames;
					configuration.grabTimeout = 1000;
					camera.SetConfiguration(configuration);
					// Only models whose name contains "Chameleon" get a fixed video mode here.
					// Models whose name contains "Flea" or "Chameleon" get StartCapture here; other
					// models reach RetrieveBuffer without a StartCapture in this method.
					if (camInfo.modelName.Contains("Flea"))
					{
						cameraType = PTGCameraType.Firewire;
						camera.StartCapture();
					}
					else if (camInfo.modelName.Contains("Chameleon"))
					{
						cameraType = PTGCameraType.USB;
						camera.SetVideoModeAndFrameRate(VideoMode.VideoMode1280x960Y8, FrameRate.FrameRate7_5);
						camera.StartCapture();
					}
					// One frame is grabbed here so the finally block can read its width and
					// height.
					if (triggerPresent)
					{
						PollForTriggerReady(camera);
						FireSoftwareTrigger(camera);
					}
					camera.RetrieveBuffer(camImg);
				}
			}
			catch (Exception ex)
			{
				isCameraOpen = false;
				IDisposable disposable = ex as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			finally
			{
				// The finally runs on success and failure alike, so result is 0 on every path and
				// imageWidth and imageHeight come from whatever camImg holds at that point.
				result = 0;
				imgBuffer = (byte*)((void*)camImg.data);
				imageWidth = (int)camImg.cols;
				imageHeight = (int)camImg.rows;
			}
			return result;
		}

		public override void SetDPMClockAndFrameRate(int clock, double frameRate)
		{
		}

		/// <summary>
		/// Requests above 750 ms are cut to 750, e.g. 900 is sent as 750. The shutter is then read
		/// back, so *newTimeInMs reports the value the camera holds. While the camera is closed, -1
		/// is returned and *newTimeInMs stays -1.0.
		/// </summary>
		public override unsafe int SetExposureTime(double timeInMs, double* newTimeInMs)
		{
			int result = -1;
			*newTimeInMs = -1.0;
			if (timeInMs > 750.0)
			{
				timeInMs = 750.0;
			}
			if (isCameraOpen)
			{
				CameraProperty cameraProperty = new CameraProperty();
				cameraProperty.type = PropertyType.Shutter;
				cameraProperty.onOff = true;
				cameraProperty.onePush = false;
				cameraProperty.absControl = true;
				cameraProperty.autoManualMode = false;
				cameraProperty.absValue = (float)timeInMs;
				camera.SetProperty(cameraProperty);
				CameraProperty property = camera.GetProperty(PropertyType.Shutter);
				result = 0;
				*newTimeInMs = property.absValue;
			}
			return result;
		}

		/// <summary>
		/// Tries trigger plus retrieve up to 10 times. Success sets the counter to -1 to leave the
		/// loop, and each exception lowers it by one, so 10 failures leave it at 0 and the
		/// exception below is thrown.
		/// </summary>
		public override unsafe int CaptureImage(int wait)
		{
			int result = -1;
			if (isCameraOpen)
			{
				int attemptsLeft = 10;
				while (attemptsLeft > 0)
				{
					try
					{
						if (triggerPresent)
						{
							PollForTriggerReady(camera);
							FireSoftwareTrigger(camera);
						}
						camera.RetrieveBuffer(camImg);
						attemptsLeft = -1;
					}
					catch (Exception ex)
					{
						IDisposable disposable = ex as IDisposable;
						if (disposable != null)
						{
							disposable.Dispose();
						}
						attemptsLeft--;
					}
				}
				if (attemptsLeft == 0)
				{
					throw new Exception("Image Capture failed. There appears to be a USB bandwidth issue on you system. Please disconnect any non-essential USB devices and try again.");
				}
				// camImg is reused for every frame, so the pointer is refreshed after each
				// retrieve before ProcessImage is called.
				imgBuffer = (byte*)((void*)camImg.data);
				ProcessImage();
				result = 0;
			}
			return result;
		}

		public override int SetBrightness(int brightness)
		{
			return 0;
		}

		public override int SetContrast(int contrast)
		{
			return 0;
		}

		public override int WriteEEPROM(string strToWrite)
		{
			return 0;
		}

		public override string ReadEEPROM()
		{
			return "";
		}

		/// <summary>
		/// Pads the numeric serial to 10 digits, e.g. 12345 becomes "0000012345"; returns "N/A"
		/// while the camera is closed.
		/// </summary>
		public override string ReadSerialNumber()
		{
			string serial = "N/A";
			if (isCameraOpen)
			{
				serial = Convert.ToString(camInfo.serialNumber);
				serial = serial.PadLeft(10, '0');
			}
			return serial;
		}

		public override unsafe IntPtr GetImageMem()
		{
			IntPtr result = IntPtr.Zero;
			if (isCameraOpen)
			{
				result = (IntPtr)((void*)imgBuffer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsCameraOpen()
		{
			return isCameraOpen;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool IsSoftwareTriggerSupported(ManagedCamera cam)
		{
			// Only one flag bit of the register value decides the result; all other bits are
			// ignored.
			return (cam.ReadRegister(1328u) & 65536u) == 65536u;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool PollForTriggerReady(ManagedCamera cam)
		{
			// Spins with no delay or timeout as long as the high bit of the register reads set,
			// then returns true.
			while (Convert.ToBoolean(cam.ReadRegister(1580u) & 2147483648u))
			{
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private static bool FireSoftwareTrigger(ManagedCamera cam)
		{
			// Writing the high bit to the same register polled above fires one trigger; the return
			// value is always true.
			cam.WriteRegister(1580u, 2147483648u);
			return true;
		}

		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
