using System;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    // Finding and opening the remote, and reading a segmented file back from its SD card.
    internal partial class PicIO
    {
        private string devicePath = null;

        /// <summary>
        /// Looks for the remote among the HID devices present: the one whose path names deviceDesc.
        /// </summary>
        private bool FindDevice()
        {
            foreach (string path in Module1.GetHidDevicePaths())
            {
                if (path.ToUpperInvariant().Contains(deviceDesc))
                {
                    devicePath = path;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the remote that FindDevice found for packet reads and writes. The remote carries
        /// the SD card, so it has on-board memory once open.
        /// </summary>
        private unsafe bool AcquireRWHandle()
        {
            if (deviceAttached && !handleAcquired)
            {
                rwHandle = Module1.CreateFile(devicePath);
                if (rwHandle != null)
                {
                    deviceRWStream = new FileStream(new SafeFileHandle((IntPtr)rwHandle, false), FileAccess.ReadWrite, packetBuffer.Length, false);
                    asyncReadCompleteEvent = new ManualResetEvent(false);
                    handleAcquired = true;
                    hasMemory = true;
                }
            }
            return handleAcquired;
        }

        /// <summary>
        /// Reads the file back from the segment files that WriteSegmentedFileToSDCardThreadStart
        /// writes (name.p00, name.p01, ...) up to the one holding the end-of-sequence marker. Writes
        /// nothing unless that marker is reached, so the caller then tries the whole-file read.
        /// </summary>
        private void ReadSegmentedFileFromSDCardThreadStart()
        {
            MemoryStream data = new MemoryStream();
            Monitor.Enter(threadSyncObject);
            string fName = fileName.Substring(0, fileName.IndexOf('.'));
            for (int segment = 0; segment < 100; segment++)
            {
                byte[] content = ReadFileFromSDCard(fName + ".p" + segment.ToString("D2"));
                if (content == null)
                {
                    break;
                }
                if (Encoding.ASCII.GetString(content) == "ENDOFFILESEQUENCE")
                {
                    File.WriteAllBytes(workingDir + fileName, data.ToArray());
                    break;
                }
                data.Write(content, 0, content.Length);
            }
            if (showProgress)
            {
                frmStatus.CloseDialog();
            }
            Monitor.Exit(threadSyncObject);
        }

        /// <summary>
        /// Opens one file on the card, reads its packets and closes it; null when it does not open.
        /// A last packet that is only the pad marker carries no data.
        /// </summary>
        private byte[] ReadFileFromSDCard(string name)
        {
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x6F;
            packetBuffer[3] = 0x72;
            for (int i = 0; i < 13; i++)
            {
                packetBuffer[i + 4] = (i < name.Length) ? (byte)name[i] : (byte)0x00;
            }
            Write(packetBuffer);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x12;
            Write(packetBuffer);
            Read(packetBuffer);
            if (0x12 != packetBuffer[1] || 1 != packetBuffer[2])
            {
                return null;
            }
            MemoryStream content = new MemoryStream();
            byte[] packet = new byte[65];
            do
            {
                if (!AsyncRead(packet))
                {
                    break;
                }
                if (Encoding.ASCII.GetString(packet, 3, packet[2]) != "BUFFER62PAD")
                {
                    content.Write(packet, 3, packet[2]);
                }
                frmStatus.PerformStep();
            } while (packet[2] == 62);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x63;
            Write(packetBuffer);
            return content.ToArray();
        }
    }
}
