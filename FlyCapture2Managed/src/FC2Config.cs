/*
 * Carries a set of capture options as a mutable record: buffer and notification counts, timeouts,
 * grab mode, bus speeds and bandwidth allocation. The constructor writes a starting value into
 * most fields through the public setters. After that, each property only stores and returns what
 * it is given. No setter checks ranges, so counts of zero and a negative grabTimeout are both
 * accepted.
 */
namespace FlyCapture2Managed
{
    public class FC2Config
    {
        private uint _numBuffers;
        public uint numBuffers
        {
            get { return this._numBuffers; }
            set { this._numBuffers = value; }
        }
        private uint _numImageNotifications;
        public uint numImageNotifications
        {
            get { return this._numImageNotifications; }
            set { this._numImageNotifications = value; }
        }

        /// <summary>
        /// minNumImageNotifications is the one field the constructor does not assign, so it starts
        /// at the uint default of 0.
        /// </summary>
        private uint minNumImageNotifications_;
        public uint minNumImageNotifications
        {
            get { return this.minNumImageNotifications_; }
            set { this.minNumImageNotifications_ = value; }
        }
    
        /// <summary>
        /// grabTimeout is the only signed integer here, which lets it hold the negative value the
        /// constructor assigns.
        /// </summary>
        private int grabTimeout_;
        public int grabTimeout
        {
            get { return this.grabTimeout_; }
            set { this.grabTimeout_ = value; }
        }
        private GrabMode grabMode_;
        public GrabMode grabMode
        {
            get { return this.grabMode_; }
            set { this.grabMode_ = value; }
        }
        private BusSpeed isochBusSpeed_;
        public BusSpeed isochBusSpeed
        {
            get { return this.isochBusSpeed_; }
            set { this.isochBusSpeed_ = value; }
        }
        private BusSpeed asyncBusSpeed_;
        public BusSpeed asyncBusSpeed
        {
            get { return this.asyncBusSpeed_; }
            set { this.asyncBusSpeed_ = value; }
        }
        private BandwidthAllocation bandwidthAllocation_;
        public BandwidthAllocation bandwidthAllocation
        {
            get { return this.bandwidthAllocation_; }
            set { this.bandwidthAllocation_ = value; }
        }
        private uint _registerTimeoutRetries;
        public uint registerTimeoutRetries
        {
            get { return this._registerTimeoutRetries; }
            set { this._registerTimeoutRetries = value; }
        }
        private uint _registerTimeout;
        public uint registerTimeout
        {
            get { return this._registerTimeout; }
            set { this._registerTimeout = value; }
        }

        /// <summary>
        /// The zeros assigned here already equal the fields' defaults; the enum fields are set
        /// explicitly to named members.
        /// </summary>
        public FC2Config()
        {
            numBuffers = 0;
            numImageNotifications = 0;
            grabTimeout = -2;
            grabMode = GrabMode.Unspecified;
            isochBusSpeed = BusSpeed.Any;
            asyncBusSpeed = BusSpeed.Any;
            bandwidthAllocation = BandwidthAllocation.Unspecified;
            registerTimeoutRetries = 0;
            registerTimeout = 0;
        }
    };
}
