/*
 * Describes what a camera property supports and the range it accepts, as a plain record of a
 * PropertyType tag, capability flags, integer and float bounds, and unit text. Each property
 * stores its value in a private field and applies no validation, so the bounds can be set in any
 * order. Its bool accessors are marked to marshal as one byte, in the same way as CameraProperty.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class CameraPropertyInfo
    {
        private PropertyType type_;
        public PropertyType type
        {
            get { return this.type_; }
            set { this.type_ = value; }
        }

        private bool present_;
        public bool present
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.present_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.present_ = value; }
        }

        private bool autoSupported_;
        public bool autoSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.autoSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.autoSupported_ = value; }
        }

        private bool manualSupported_;
        public bool manualSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.manualSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.manualSupported_ = value; }
        }

        private bool onOffSupported_;
        public bool onOffSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.onOffSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.onOffSupported_ = value; }
        }

        private bool onePushSupported_;
        public bool onePushSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.onePushSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.onePushSupported_ = value; }
        }

        private bool absValSupported_;
        public bool absValSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.absValSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.absValSupported_ = value; }
        }

        private bool readOutSupported_;
        public bool readOutSupported
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.readOutSupported_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.readOutSupported_ = value; }
        }

        /// <summary>
        /// min and max bound the integer value as uint, but nothing enforces min &lt;= max, so min
        /// 10 with max 5 is stored exactly as given.
        /// </summary>
        private uint min_;
        public uint min
        {
            get { return this.min_; }
            set { this.min_ = value; }
        }

        private uint max_;
        public uint max
        {
            get { return this.max_; }
            set { this.max_ = value; }
        }

        /// <summary>
        /// absMin and absMax form a separate float range, kept apart from min and max with no
        /// conversion between the two.
        /// </summary>
        private float absMin_;
        public float absMin
        {
            get { return this.absMin_; }
            set { this.absMin_ = value; }
        }

        private float absMax_;
        public float absMax
        {
            get { return this.absMax_; }
            set { this.absMax_ = value; }
        }

        /// <summary>
        /// units and unitAbbr are null, not empty strings, until they are assigned.
        /// </summary>
        private string units_;
        public string units
        {
            get { return this.units_; }
            set { this.units_ = value; }
        }

        private string unitAbbr_;
        public string unitAbbr
        {
            get { return this.unitAbbr_; }
            set { this.unitAbbr_ = value; }
        }

        /// <summary>
        /// Sets only type; every flag starts false, every bound starts at zero and both strings
        /// start null.
        /// </summary>
        public CameraPropertyInfo( PropertyType type )
        {
            this.type = type;
        }
        /// <summary>
        /// Leaves type at PropertyType's zero value.
        /// </summary>
        public CameraPropertyInfo()
        {
        }
    }
}
