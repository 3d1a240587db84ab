/*
 * Abstract base control for a USB I/O board. Subclasses supply the init, laser, trigger-button,
 * light and cleanup operations, while this class keeps shared LED and light state and turns button
 * presses into events. A 100 ms auto-reset timer, started and stopped by callers, polls
 * TriggerButtonState(0) and raises TriggerEvent once per press. It re-arms only after the button
 * reads released. Disposing stops and disposes the timer before calling the subclass CleanUp.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    abstract class UsbIO : UserControl
    {
        // events
        public event EventHandler TriggerEvent;
        public event DeviceEventHandler DeviceEvent;
        // end
        bool trigerred;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads, so a slow poll can overlap
        /// the next tick; this flag makes an overlapping tick return at once.
        /// </summary>
        bool inTimerEvent;
        System.Timers.Timer triggerTimer;
		protected bool ledState;
		protected bool hasMemory;
		protected bool noHardware;
		protected bool showProgress;
		protected short lights;
		protected string errorString;

        /// <summary>
        /// Init the class
        ///
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
		public abstract bool InitIO();
		public abstract void SetLaserState([MarshalAs(UnmanagedType.U1)] bool onOrOff);
        [return: MarshalAs(UnmanagedType.U1)]
		public abstract bool TriggerButtonState(short port);
		protected abstract void CleanUp();
		protected abstract void SetLights(short port, byte value);
        /// <summary>
        /// This routine is here for backwards compatiblity
        /// </summary>
        /// <returns>It returns an error en all cases</returns>
		public virtual uint VerifyMAC()
		{
			return 65535u;
		}
		/// <summary>
		/// This routine is here for backwards compatiblity
		/// </summary>
		/// <returns>"N/A" (Not Available)</returns>
		public virtual string GetBoardSerial()
		{
			return "N/A";
		}
		public virtual void SetHWLogging([MarshalAs(UnmanagedType.U1)] bool val)
		{
		}
		public virtual void WriteFilesToMemory(string workingDir, string[] files)
		{
		}
		public virtual void ReadFilesFromMemory(string workingDir, string[] files, long approxSize)
		{
		}
        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected void raise_TriggerEvent(object sender, EventArgs e)
        {
            EventHandler triggerEvent = this.TriggerEvent;
            if (triggerEvent != null)
            {
                triggerEvent(sender, e);
            }
        }
        protected void raise_DeviceEvent(DeviceMessage message)
        {
            DeviceEventHandler deviceEvent = this.DeviceEvent;
            if (deviceEvent != null)
            {
                deviceEvent(message);
            }
        }
        public UsbIO()
        {
            bool initialized = false;
            try
            {
                
                this.lights = 0;
                this.ledState = false;
                this.trigerred = false;
                this.hasMemory = false;
                // noHardware starts true and nothing in this class clears it.
                this.noHardware = true;
                this.inTimerEvent = false;
                // The timer is created but not started, so no trigger events arrive until
                // StartTriggerTimer is called; AutoReset keeps it ticking until StopTriggerTimer.
                System.Timers.Timer timer = new System.Timers.Timer(100.0);
                this.triggerTimer = timer;
                timer.AutoReset = true;
                this.triggerTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.triggerTimer_Elapsed);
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
        public void StartTriggerTimer()
        {
            this.triggerTimer.Start();
        }
        public void StopTriggerTimer()
        {
            this.triggerTimer.Stop();
        }
        public bool ShowProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.showProgress;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.showProgress = value;
			}
		}
		public bool HasOnBoardMemory
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.hasMemory;
			}
		}
		public short Lights
		{
			get
			{
				return this.lights;
			}
			set
			{
				// Only bits present in 175 are kept, e.g. setting 255 stores 175 and setting 16
				// stores 0.
				this.lights = (short)(value & 175);
			}
		}
		public string ErrorString
		{
			get
			{
				return this.errorString;
			}
		}
		/// <summary>
		/// Writes 175 or 255 straight to port 0 without updating ledState or lights, unlike
		/// LEDControl.
		/// </summary>
		public bool OnLed
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				if (value)
				{
					this.SetLights(0, 175);
				}
				else
				{
					this.SetLights(0, 255);
				}
			}
		}
		public bool AreLEDSOn
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.ledState;
			}
		}
		/// <summary>
		/// Turning on writes the bitwise complement of lights, so set bits become zeros on the
		/// port: with lights 175 the byte sent is 80. Turning off writes 255.
		/// </summary>
		public void LEDControl([MarshalAs(UnmanagedType.U1)] bool on)
		{
			this.ledState = on;
			if (on)
			{
				this.SetLights(0, (byte)~this.lights);
			}
			else
			{
				this.SetLights(0, 255);
			}
		}
		protected void triggerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (!this.inTimerEvent)
			{
				this.inTimerEvent = true;

				// Only a change from released to pressed raises the event. A held button keeps
				// trigerred true and is ignored until a released reading clears it.
				if (!this.trigerred && this.TriggerButtonState(0))
				{
					this.trigerred = true;
					this.raise_TriggerEvent(this, new EventArgs());
				}
				else if (this.trigerred && !this.TriggerButtonState(0))
				{
					this.trigerred = false;
				}
				
				this.inTimerEvent = false;
			}
		}
		/// <summary>
		/// The timer is stopped and disposed first, so no new poll is scheduled once CleanUp runs.
		/// </summary>
		private void ReleaseResources()
		{
			triggerTimer.Stop();
			IDisposable disposable = this.triggerTimer;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			this.CleanUp();
		}

		/// <summary>
		/// Only the disposing path releases the timer and calls CleanUp; the other path goes
		/// straight to the base class.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseResources();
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
