using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    /// <summary>
    /// A structure that contains information about the current strobe settings.
    /// </summary>
    public class StrobeControl
    {
        private uint source_;
        public uint source
        {
            get { return source_; }
            set { source_ = value; }
        }

        /// <summary>
        /// Specifies whether the Strobe is enabled or not.
        /// </summary>
        private bool onOff_;
        public bool onOff
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return onOff_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { onOff_ = value; }
        }

        /// <summary>
        /// The polarity of the Strobe signal.  0 is low and 1 is high for an active high polarity.
        /// </summary>
        private uint polarity_;
        public uint polarity
        {
            get { return polarity_; }
            set { polarity_ = value; }
        }

        /// <summary>
        /// The Strobe delay (amount of time from when exposure begins until the Strobe pulse starts).
        /// </summary>
        private float delay_;
        /// <summary>
        /// In the same milliseconds unit as duration, bounded by StrobeInfo minValue and maxValue.
        /// </summary>
        public float delay
        {
            get { return delay_; }
            set { delay_ = value; }
        }

        /// <summary>
        /// The Strobe duration, in milliseconds.
        /// </summary>
        private float duration_;
        public float duration
        {
            get { return duration_; }
            set { duration_ = value; }
        }

    }
}
