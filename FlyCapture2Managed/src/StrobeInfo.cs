using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    /// <summary>
    /// A structure that contains information about a camera's strobe settings.
    /// </summary>
    public class StrobeInfo
    {

        /// <summary>
        /// Identifies the strobe channel that these capabilities describe.
        /// </summary>
        private uint source_;
        public uint source
        {
            get { return source_; }
            set { source_ = value; }
        }

        /// <summary>
        /// Indicates whether the camera supports this property.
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
        /// Indicates whether the camera supports reading this property.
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
        /// Indicates whether the camera supports turning the Strobe on/off.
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
        /// Indicates whether the camera supports setting the polarity of this strobe channel.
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
        /// The minimum value, in milliseconds, of the Strobe's delay or duration.
        /// </summary>
        private float minValue_;
        /// <summary>
        /// minValue and maxValue bound both the delay and the duration in StrobeControl, but
        /// nothing here checks that.
        /// </summary>
        public float minValue
        {
            get { return minValue_; }
            set { minValue_ = value; }
        }

        /// <summary>
        /// The maximum value, in milliseconds, of the Strobe's delay or duration.
        /// </summary>
        private float maxValue_;
        public float maxValue
        {
            get { return maxValue_; }
            set { maxValue_ = value; }
        }
    }
}
