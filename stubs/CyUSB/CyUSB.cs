// Stand-in for the laser remote's USB library (CyUSB; device not present here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace CyUSB
{
    /// <summary>
    /// The USB devices present: one laser remote (vendor 8142, product 3) for each entry of the
    /// environment setting CYUSB_DEVICES, none when it is unset. Entries "file[,scene[,width]]" are
    /// separated by ';'; the file keeps that remote's memory, the scene is what lies under its laser
    /// (see Remote). Nothing is plugged in or out while the program runs, so the attach and remove
    /// events never fire.
    /// </summary>
    public class USBDeviceList : IEnumerable
    {
        private readonly List<USBDevice> devices = new List<USBDevice>();

        public USBDeviceList(byte deviceMask)
        {
            foreach (string entry in (Environment.GetEnvironmentVariable("CYUSB_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                devices.Add(new CyUSBDevice(new Remote(f[0].Trim(), f.Length > 1 ? f[1].Trim() : null, f.Length > 2 ? int.Parse(f[2]) : 0)));
            }
        }

        public event EventHandler DeviceAttached;
        public event EventHandler DeviceRemoved;

        public int Count { get { return devices.Count; } }

        public IEnumerator GetEnumerator() { return devices.GetEnumerator(); }
    }

    public class USBEventArgs : EventArgs
    {
        public ushort VendorID { get; set; }
        public ushort ProductID { get; set; }
    }

    public class USBDevice
    {
        public ushort VendorID { get; protected set; }
        public ushort ProductID { get; protected set; }
    }

    /// <summary>A remote: control blocks go out on bulk OUT, answers come in on bulk IN, scan samples on isochronous IN.</summary>
    public class CyUSBDevice : USBDevice
    {
        internal CyUSBDevice(Remote remote)
        {
            VendorID = 8142;
            ProductID = 3;
            BulkOutEndPt = new CyBulkEndPoint(remote, false);
            BulkInEndPt = new CyBulkEndPoint(remote, true);
            IsocInEndPt = remote.Stream;
        }

        public CyBulkEndPoint BulkInEndPt { get; private set; }
        public CyBulkEndPoint BulkOutEndPt { get; private set; }
        public CyIsocEndPoint IsocInEndPt { get; private set; }
    }

    public class CyFX2Device : CyUSBDevice
    {
        private CyFX2Device() : base(null) { }
    }

    public struct ISO_PKT_INFO
    {
        public ushort Status;
        public uint Length;
    }

    public class CyBulkEndPoint
    {
        private readonly Remote remote;
        private readonly bool bIn;

        internal CyBulkEndPoint(Remote remote, bool bIn)
        {
            this.remote = remote;
            this.bIn = bIn;
            TimeOut = 10000;
        }

        /// <summary>How long an IN transfer waits for the remote, in ms.</summary>
        public uint TimeOut { get; set; }

        /// <summary>
        /// OUT hands the remote len bytes of buf; IN puts the remote's next block into buf (len is
        /// its size) and is false when none came within TimeOut.
        /// </summary>
        public bool XferData(ref byte[] buf, ref int len)
        {
            if (!bIn)
            {
                return remote.Command(buf, len);
            }
            byte[] block = remote.NextAnswer((int)TimeOut);
            if (block == null)
            {
                len = 0;
                return false;
            }
            len = Math.Min(len, block.Length);
            Array.Copy(block, buf, len);
            return true;
        }
    }

    /// <summary>
    /// The scan sample stream. Transfers are queued with their packet info block (a status UInt16
    /// and a length UInt32 in 8 bytes a packet) and their overlapped block, whose first 8 bytes hold
    /// the handle of the event set when the transfer completes. The remote's samples fill the oldest
    /// queued transfers; samples that find none queued are lost. Abort and Reset drop the queue.
    /// </summary>
    public class CyIsocEndPoint
    {
        private readonly Queue<byte[][]> transfers = new Queue<byte[][]>();

        public int XferSize { get; set; }

        public int MaxPktSize { get { return 1024; } }

        public bool BeginDataXfer(ref byte[] singleXfer, ref byte[] buffer, ref int len, ref byte[] ov)
        {
            Array.Clear(singleXfer, 0, singleXfer.Length);
            Signal(ov, false);
            lock (transfers)
            {
                transfers.Enqueue(new[] { singleXfer, buffer, ov });
            }
            return true;
        }

        public bool FinishDataXfer(ref byte[] singleXfer, ref byte[] buffer, ref int len, ref byte[] ov, ref ISO_PKT_INFO[] pktInfos)
        {
            len = 0;
            for (int p = 0; p < pktInfos.Length; p++)
            {
                pktInfos[p].Status = BitConverter.ToUInt16(singleXfer, 8 * p);
                pktInfos[p].Length = BitConverter.ToUInt32(singleXfer, 8 * p + 4);
                len += (int)pktInfos[p].Length;
            }
            return true;
        }

        public bool Abort() { return Reset(); }

        public bool Reset()
        {
            lock (transfers)
            {
                transfers.Clear();
            }
            return true;
        }

        /// <summary>Puts data into the oldest queued transfers, packet after packet, and completes them.</summary>
        internal void Deliver(byte[] data)
        {
            lock (transfers)
            {
                for (int at = 0; at < data.Length && transfers.Count > 0; )
                {
                    byte[][] xfer = transfers.Dequeue();
                    int n = Math.Min(xfer[1].Length, data.Length - at);
                    Array.Copy(data, at, xfer[1], 0, n);
                    for (int p = 0; 8 * p < xfer[0].Length; p++)
                    {
                        BitConverter.GetBytes((uint)Math.Max(0, Math.Min(MaxPktSize, n - p * MaxPktSize))).CopyTo(xfer[0], 8 * p + 4);
                    }
                    at += n;
                    Signal(xfer[2], true);
                }
            }
        }

        private static void Signal(byte[] ov, bool set)
        {
            using (EventWaitHandle e = new EventWaitHandle(false, EventResetMode.AutoReset))
            {
                SafeWaitHandle own = e.SafeWaitHandle;
                e.SafeWaitHandle = new SafeWaitHandle(new IntPtr(BitConverter.ToInt64(ov, 0)), false);
                if (set) e.Set(); else e.Reset();
                own.Dispose();
            }
        }
    }
}
