/*
 * Holds a trigger setting as an on/off flag plus polarity, source, mode and parameter, all
 * unsigned. The flag marshals as one byte, and the uint fields are stored as given, with no check
 * against a supported mask.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    /// <summary>
    ///  A structured that a Device independent trigger mode
    /// </summary>
    public class TriggerMode
    {


        private bool onOff_;
        public bool onOff
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return onOff_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { onOff_ = value; }
        }

        private uint polarity_;
        public uint polarity
        {
            get { return polarity_; }
            set { polarity_ = value; }
        }

        private uint source_;
        public uint source
        {
            get { return source_; }
            set { source_ = value; }
        }

        /// <summary>
        /// mode and parameter are separate values, and parameter is not interpreted here.
        /// </summary>
        private uint mode_;
        public uint mode
        {
            get { return mode_; }
            set { mode_ = value; }
        }

        private uint parameter_;
        public uint parameter
        {
            get { return parameter_; }
            set { parameter_ = value; }
        }


    }
}
