/*
 * Holds the settings of one camera property as a mutable record: a PropertyType tag, five flags,
 * two unsigned values and a float value. Each public property reads and writes its own private
 * field with no checks, so any mix of values can be stored. The bool accessors carry
 * MarshalAs(U1), so they are marshaled as a single byte wherever they cross into unmanaged code.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class CameraProperty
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

        private bool absControl_;
        public bool absControl
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.absControl_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.absControl_ = value; }
        }

        private bool onePush_;
        public bool onePush
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.onePush_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.onePush_ = value; }
        }

        private bool onOff_;
        public bool onOff
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.onOff_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.onOff_ = value; }
        }

        private bool autoManualMode_;
        public bool autoManualMode
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.autoManualMode_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.autoManualMode_ = value; }
        }

        /// <summary>
        /// valueA and valueB are two separate unsigned values; nothing here ties them to each other
        /// or to absValue.
        /// </summary>
        private uint valueA_;
        public uint valueA
        {
            get { return this.valueA_; }
            set { this.valueA_ = value; }
        }

        private uint valueB_;
        public uint valueB
        {
            get { return this.valueB_; }
            set { this.valueB_ = value; }
        }

        private float absValue_;
        public float absValue
        {
            get { return this.absValue_; }
            set { this.absValue_ = value; }
        }

        /// <summary>
        /// Sets only type; every flag starts false and every numeric value starts at zero.
        /// </summary>
        public CameraProperty( PropertyType type )
        {
            this.type = type;
        }

        /// <summary>
        /// Leaves type at PropertyType's zero value, with every other field at its default as well.
        /// </summary>
        public CameraProperty()
        {
        }
    }
}
