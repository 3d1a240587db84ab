/*
 * Describes one image setting as a Mode, an X/Y offset, a width and height, and a PixelFormat.
 */
namespace FlyCapture2Managed
{
    public class Format7ImageSettings
    {
        private Mode _mode;
        public Mode mode
        {
            get { return this._mode; }
            set { this._mode = value; }
        }
        /// <summary>
        /// Offsets and size are stored unchecked, so a width of 0 or an offset beyond any maximum
        /// is kept exactly as given.
        /// </summary>
        private uint _offsetX;
        public uint offsetX
        {
            get { return this._offsetX; }
            set { this._offsetX = value; }
        }
        private uint _offsetY;
        public uint offsetY
        {
            get { return this._offsetY; }
            set { this._offsetY = value; }
        }
        private uint _width;
        public uint width
        {
            get { return this._width; }
            set { this._width = value; }
        }
        private uint _height;
        public uint height
        {
            get { return this._height; }
            set { this._height = value; }
        }
        private PixelFormat _pixelFormat;
        public PixelFormat pixelFormat
        {
            get { return this._pixelFormat; }
            set { this._pixelFormat = value; }
        }
    }
}
