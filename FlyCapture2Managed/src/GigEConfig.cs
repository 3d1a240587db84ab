/*
 * Wraps a single flag, enablePacketResend, which starts false and whose accessors are marked to
 * marshal as a one-byte bool.
 */
using System.Runtime.InteropServices;

namespace FlyCapture2Managed
{
    public class GigEConfig
    {
        private bool enablePacketResend_;
        public bool enablePacketResend
        {
            [return: MarshalAs( UnmanagedType.U1 )]
            get { return this.enablePacketResend_; }
            [param: MarshalAs( UnmanagedType.U1 )]
            set { this.enablePacketResend_ = value; }
        }
    }
}
