using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    /// <summary>
    /// A structure containing information about
    /// the camera's device-independent trigger mode.
    /// </summary>
    public class TriggerModeInfo
    {
        /// <summary>
        ///  Indicates whether the trigger mode is present on the camera.
        /// </summary>
        private bool present_;
        public bool present
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return present_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { present_ = value; }
        }

        /// <summary>
        /// Indicates whether this property is readable.
        /// </summary>
        private bool readOutSupported_;
        public bool readOutSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return readOutSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { readOutSupported_ = value; }
        }

        /// <summary>
        /// Indicates whether the camera supports
        /// turning this property's state on and off.
        /// </summary>
        private bool onOffSupported_;
        public bool onOffSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return onOffSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { onOffSupported_ = value; }
        }

        /// <summary>
        /// Indicates whether polarity switching is supported.
        /// </summary>
        private bool polaritySupported_;
        public bool polaritySupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return polaritySupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { polaritySupported_ = value; }
        }

        /// <summary>
        /// Indicates whether the value field is valid.
        /// </summary>
        private bool valueReadable_;
        public bool valueReadable
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return valueReadable_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { valueReadable_ = value; }
        }

        /// <summary>
        /// The supported source bit mask. A 1 at any bit location indicates the
        /// camera supports that setting, where the index represents the value of
        /// the property.
        /// </summary>
        private uint sourceMask_;
        /// <summary>
        /// A bit n set to 1 means that source value n is supported, so the mask 0x5 means sources 0
        /// and 2.
        /// </summary>
        public uint sourceMask
        {
            get { return sourceMask_; }
            set { sourceMask_ = value; }
        }

        /// <summary>
        /// Indicates whether the camera supports triggering the camera in software.
        /// </summary>
        private bool softwareTriggerSupported_;
        public bool softwareTriggerSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return softwareTriggerSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { softwareTriggerSupported_ = value; }
        }

        /// <summary>
        /// The supported trigger modes.
        /// </summary>
        private uint modeMask_;
        /// <summary>
        /// Stored as a raw mask, like sourceMask.
        /// </summary>
        public uint modeMask
        {
            get { return modeMask_; }
            set { modeMask_ = value; }
        }

    }
}
