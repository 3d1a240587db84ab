/*
 * Holds an image region as an X/Y offset with a width and height, plus a PixelFormat, each in its
 * own private field; it has the same shape as Format7ImageSettings without the Mode, and it
 * applies no bounds checks.
 */
namespace FlyCapture2Managed
{
    public class GigEImageSettings
    {
        private uint offsetX_;
        public uint offsetX
        {
            get { return this.offsetX_; }
            set { this.offsetX_ = value; }
        }

        private uint offsetY_;
        public uint offsetY
        {
            get { return this.offsetY_; }
            set { this.offsetY_ = value; }
        }

        private uint width_;
        public uint width
        {
            get { return this.width_; }
            set { this.width_ = value; }
        }

        private uint height_;
        public uint height
        {
            get { return this.height_; }
            set { this.height_ = value; }
        }

        private PixelFormat pixelFormat_;
        public PixelFormat pixelFormat
        {
            get { return this.pixelFormat_; }
            set { this.pixelFormat_ = value; }
        }
    }
}
