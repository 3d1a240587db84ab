// Stand-in for the laser remote's USB library (CyUSB; device not present here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyUSB
{
    /// <summary>
    /// The USB devices present: one laser remote (vendor 8142, product 3) for each entry of the
    /// environment setting CYUSB_DEVICES, none when it is unset. Entries are file paths separated by
    /// ';'; the file keeps that remote's memory (see Remote). Nothing is plugged in or out while the
    /// program runs, so the attach and remove events never fire.
    /// </summary>
    public class USBDeviceList : IEnumerable
    {
        private readonly List<USBDevice> devices = new List<USBDevice>();

        public USBDeviceList(byte deviceMask)
        {
            foreach (string path in (Environment.GetEnvironmentVariable("CYUSB_DEVICES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                devices.Add(new CyUSBDevice(new Remote(path.Trim())));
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
            IsocInEndPt = new CyIsocEndPoint();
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
    /// The scan sample stream. The remote has nothing under its laser here and sends no samples, so
    /// queued transfers stay pending and never complete; Abort and Reset find nothing to cancel.
    /// </summary>
    public class CyIsocEndPoint
    {
        public int XferSize { get; set; }

        public int MaxPktSize { get { return 1024; } }

        public bool BeginDataXfer(ref byte[] singleXfer, ref byte[] buffer, ref int len, ref byte[] ov) { return true; }

        public bool FinishDataXfer(ref byte[] singleXfer, ref byte[] buffer, ref int len, ref byte[] ov, ref ISO_PKT_INFO[] pktInfos)
        {
            len = 0;
            return false;
        }

        public bool Abort() { return true; }

        public bool Reset() { return true; }
    }
}
