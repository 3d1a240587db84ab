/*
 * Holds a four-part version as major, minor, type and build; each is an unsigned field that starts
 * at zero and is set directly, and nothing here compares versions or formats them as text.
 */
namespace FlyCapture2Managed
{
    public class FC2Version
    {
        private uint _major;
        public uint major
        {
            get { return this._major; }
            set { this._major = value; }
        }
        private uint _minor;
        public uint minor
        {
            get { return this._minor; }
            set { this._minor = value; }
        }
        private uint _type;
        public uint type
        {
            get { return this._type; }
            set { this._type = value; }
        }
        private uint _build;
        public uint build
        {
            get { return this._build; }
            set { this._build = value; }
        }


    }
}
