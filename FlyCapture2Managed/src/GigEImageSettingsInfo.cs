/*
 * Reports image size limits as unsigned values: maximum width and height, step sizes for offsets
 * and image size, and two pixel-format bit fields. It matches Format7Info's size and format
 * members but has no mode or packet members. Every property stores its value unchecked, and all
 * start at zero.
 */
namespace FlyCapture2Managed
{
    public class GigEImageSettingsInfo
    {
        private uint maxWidth_;
        public uint maxWidth
        {
            get { return this.maxWidth_; }
            set { maxWidth_ = value; }
        }

        private uint maxHeight_;
        public uint maxHeight
        {
            get { return this.maxHeight_; }
            set { this.maxHeight_ = value; }
        }

        /// <summary>
        /// The four step sizes are stored per axis; nothing here applies them to round an offset or
        /// a size.
        /// </summary>
        private uint offsetHStepSize_;
        public uint offsetHStepSize
        {
            get { return this.offsetHStepSize_; }
            set { this.offsetHStepSize_ = value; }
        }

        private uint offsetVStepSize_;
        public uint offsetVStepSize
        {
            get { return this.offsetVStepSize_; }
            set { this.offsetVStepSize_ = value; }
        }

        private uint imageHStepSize_;
        public uint imageHStepSize
        {
            get { return this.imageHStepSize_; }
            set { this.imageHStepSize_ = value; }
        }

        private uint imageVStepSize_;
        public uint imageVStepSize
        {
            get { return this.imageVStepSize_; }
            set { this.imageVStepSize_ = value; }
        }

        /// <summary>
        /// Both bit fields are raw masks and are not decoded here.
        /// </summary>
        private uint pixelFormatBitField_;
        public uint pixelFormatBitField
        {
            get { return this.pixelFormatBitField_; }
            set { this.pixelFormatBitField_ = value; }
        }

        private uint vendorPixelFormatBitField_;
        public uint vendorPixelFormatBitField
        {
            get { return this.vendorPixelFormatBitField_; }
            set { this.vendorPixelFormatBitField_ = value; }
        }
    }
}
