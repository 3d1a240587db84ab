/*
 * Describes one property by its GigEPropertyType, with readable and writable flags marshaled as
 * one-byte bools and an unsigned min, max and value.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class GigEProperty
    {
        private GigEPropertyType _propType;
        public GigEPropertyType propType
        {
            get { return this._propType; }
            set { this._propType = value; }
        }
        private bool _isReadable;
        public bool isReadable
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this._isReadable; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this._isReadable = value; }
        }
        private bool _isWritable;
        public bool isWritable
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this._isWritable; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this._isWritable = value; }
        }
        /// <summary>
        /// min, max and value are independent, and nothing keeps value inside min to max, so value
        /// 20 with max 10 is stored unchanged.
        /// </summary>
        private uint _min;
        public uint min
        {
            get { return this._min; }
            set { this._min = value; }
        }
        private uint _max;
        public uint max
        {
            get { return this._max; }
            set { this._max = value; }
        }
        private uint _value;
        public uint value
        {
            get { return this._value; }
            set { this._value = value; }
        }
    }
}
