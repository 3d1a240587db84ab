/*
 * Reports the limits of one Mode as a plain record: maximum size, step sizes for offsets and image
 * size, supported pixel formats as bit fields, packet sizes and a percentage. Every value is
 * unsigned except percentage, which is a float, and each property stores exactly what it is given.
 * Nothing here derives one value from another or checks that packetSize lies between minPacketSize
 * and maxPacketSize.
 */
namespace FlyCapture2Managed
{
    public class Format7Info
    {
        private Mode _mode;
        public Mode mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }
        private uint _maxWidth;
        public uint maxWidth
        {
            get { return this._maxWidth; }
            set { this._maxWidth = value; }
        }
        private uint _maxHeight;
        public uint maxHeight
        {
            get { return this._maxHeight; }
            set { this._maxHeight = value; }
        }
        /// <summary>
        /// Four step sizes are stored side by side, two for offsets and two for image size, one per
        /// axis; none is used here to round any value.
        /// </summary>
        private uint _offsetHStepSize;
        public uint offsetHStepSize
        {
            get { return this._offsetHStepSize; }
            set { this._offsetHStepSize = value; }
        }
        private uint _offsetVStepSize;
        public uint offsetVStepSize
        {
            get { return this._offsetVStepSize; }
            set { this._offsetVStepSize = value; }
        }
        private uint _imageHStepSize;
        public uint imageHStepSize
        {
            get { return this._imageHStepSize; }
            set { this._imageHStepSize = value; }
        }
        private uint _imageVStepSize;
        public uint imageVStepSize
        {
            get { return this._imageVStepSize; }
            set { this._imageVStepSize = value; }
        }
        /// <summary>
        /// pixelFormatBitField and vendorPixelFormatBitField are raw uint masks, and this class
        /// does not decode their bits.
        /// </summary>
        private uint _pixelFormatBitField;
        public uint pixelFormatBitField
        {
            get { return this._pixelFormatBitField; }
            set { this._pixelFormatBitField = value; }
        }
        private uint _vendorPixelFormatBitField;
        public uint vendorPixelFormatBitField
        {
            get { return this._vendorPixelFormatBitField; }
            set { this._vendorPixelFormatBitField = value; }
        }
        /// <summary>
        /// packetSize, minPacketSize and maxPacketSize are three independent values, with no
        /// ordering enforced among them.
        /// </summary>
        private uint _packetSize;
        public uint packetSize
        {
            get { return this._packetSize; }
            set { this._packetSize = value; }
        }
        private uint _minPacketSize;
        public uint minPacketSize
        {
            get { return this._minPacketSize; }
            set { this._minPacketSize = value; }
        }
        private uint _maxPacketSize;
        public uint maxPacketSize
        {
            get { return this._maxPacketSize; }
            set { this._maxPacketSize = value; }
        }
        /// <summary>
        /// percentage is a float with no range check, so a value outside 0 to 100 is stored as
        /// given.
        /// </summary>
        private float _percentage;
        public float percentage
        {
            get { return this._percentage; }
            set { this._percentage = value; }
        }
    }
}
