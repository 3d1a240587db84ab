/*
 * Holds the settings of one stream channel: a network interface index, ports, a do-not-fragment
 * flag, packet size, inter-packet delay and a destination address. The ports are held as uint, so
 * no 0 to 65535 range is enforced here. Each property stores its value as given.
 */
using System.Net;
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class GigEStreamChannel
    {
        private uint networkInterfaceIndex_;
        public uint networkInterfaceIndex
        {
            get { return this.networkInterfaceIndex_; }
            set { this.networkInterfaceIndex_ = value; }
        }

        /// <summary>
        /// hostPost is a plain uint like sourcePort, and no range check is applied to it.
        /// </summary>
        private uint hostPost_;
        public uint hostPost
        {
            get { return this.hostPost_; }
            set { this.hostPost_ = value; }
        }

        private bool doNotFragment_;
        public bool doNotFragment
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.doNotFragment_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.doNotFragment_ = value; }
        }

        private uint packetSize_;
        public uint packetSize
        {
            get { return this.packetSize_; }
            set { this.packetSize_ = value; }
        }

        private uint interPacketDelay_;
        public uint interPacketDelay
        {
            get { return this.interPacketDelay_; }
            set { this.interPacketDelay_ = value; }
        }


        /// <summary>
        /// destinationIpAddress is the only reference-typed member and is null until set; the
        /// setter keeps the same IPAddress reference it is given.
        /// </summary>
        private IPAddress destinationIpAddress_;
        public IPAddress destinationIpAddress
        {
            get { return this.destinationIpAddress_; }
            set { this.destinationIpAddress_ = value; }
        }

        private uint sourcePort_;
        public uint sourcePort
        {
            get { return this.sourcePort_; }
            set { this.sourcePort_ = value; }
        }

    }
}
