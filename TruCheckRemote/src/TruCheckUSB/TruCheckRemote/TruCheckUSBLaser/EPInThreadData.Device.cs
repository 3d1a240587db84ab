using System;
using System.Runtime.InteropServices;
using System.Threading;
using CyUSB;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    // The buffers of the isochronous reader (EP2InThread): one set per queued transfer.
    internal partial class EPInThreadData
    {
        /// <summary>
        /// queueSize transfers of packetsPerTransfer packets of up to maxPktSize bytes, each with its
        /// packet info block and its own completion event, whose handle its overlapped block holds.
        /// </summary>
        public EPInThreadData(int queueSize, int packetsPerTransfer, int maxPktSize)
        {
            this.queueSize = queueSize;
            this.packetsPerTransfer = packetsPerTransfer;
            this.bufferSize = maxPktSize * packetsPerTransfer;
            this.isoPacketBlockSize = packetsPerTransfer * Marshal.SizeOf(typeof(ISO_PKT_INFO));
            this.eventSuccess = new bool[queueSize];
            this.hEvents = new WaitHandle[queueSize];
            this.ovLaps = new byte[queueSize][];
            this.cmdBufs = new byte[queueSize][];
            this.xferBufs = new byte[queueSize][];
            this.isoPktBufs = new ISO_PKT_INFO[queueSize][];
            for (int i = 0; i < queueSize; i++)
            {
                this.hEvents[i] = new AutoResetEvent(false);
                this.ovLaps[i] = BitConverter.GetBytes(this.hEvents[i].SafeWaitHandle.DangerousGetHandle().ToInt64());
                this.cmdBufs[i] = new byte[this.isoPacketBlockSize];
                this.xferBufs[i] = new byte[this.bufferSize];
                this.isoPktBufs[i] = new ISO_PKT_INFO[packetsPerTransfer];
                this.eventSuccess[i] = true;
            }
            this.success = true;
        }

        /// <summary>Closes the completion events and drops the buffers.</summary>
        public void ReleaseResources()
        {
            this.success = false;
            if (null != this.hEvents)
            {
                foreach (WaitHandle hEvent in this.hEvents)
                {
                    hEvent.Close();
                }
            }
            this.hEvents = null;
            this.eventSuccess = null;
            this.ovLaps = null;
            this.cmdBufs = null;
            this.xferBufs = null;
            this.isoPktBufs = null;
        }
    }
}
