/*
 * Holds a timestamp as whole seconds in a signed long, plus microSeconds and three cycle fields as
 * uint. The parts are stored separately and never combined or normalized, so microSeconds above
 * 999999 is kept as given.
 */
namespace FlyCapture2Managed
{
    public class TimeStamp
    {
        private long _seconds;
        public long seconds
        {
            get { return this._seconds; }
            set { this._seconds = value; }
        }
        private uint _microSeconds;
        public uint microSeconds
        {
            get { return this._microSeconds; }
            set { this._microSeconds = value; }
        }
        /// <summary>
        /// cycleSeconds, cycleCount and cycleOffset are separate counters and are not derived from
        /// seconds or microSeconds.
        /// </summary>
        private uint _cycleSeconds;
        public uint cycleSeconds
        {
            get { return this._cycleSeconds; }
            set { this._cycleSeconds = value; }
        }
        private uint _cycleCount;
        public uint cycleCount
        {
            get { return this._cycleCount; }
            set { this._cycleCount = value; }
        }
        private uint _cycleOffset;
        public uint cycleOffset
        {
            get { return this._cycleOffset; }
            set { this._cycleOffset = value; }
        }
    }
}
