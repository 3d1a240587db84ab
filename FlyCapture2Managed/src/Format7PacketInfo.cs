/*
 * Holds three packet-size figures (recommended, maximum and unit bytes per packet) as unsigned
 * values that start at zero, with no relation among them computed or checked.
 */
namespace FlyCapture2Managed
{
    public class Format7PacketInfo
    {
        private uint _recommendedBytesPerPacket;
        public uint recommendedBytesPerPacket
        {
            get { return this._recommendedBytesPerPacket; }
            set { this._recommendedBytesPerPacket = value; }
        }
        private uint _maxBytesPerPacket;
        public uint maxBytesPerPacket
        {
            get { return this._maxBytesPerPacket; }
            set { this._maxBytesPerPacket = value; }
        }
        private uint _unitBytesPerPacket;
        public uint unitBytesPerPacket
        {
            get { return this._unitBytesPerPacket; }
            set { this._unitBytesPerPacket = value; }
        }
    }
}
