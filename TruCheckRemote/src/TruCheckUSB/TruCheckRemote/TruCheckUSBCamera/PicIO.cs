/*
 * Talks to a USB HID remote by exchanging 65-byte reports held in packetBuffer, where byte 1 is a
 * command and the rest is its payload. All exchanges are serialized through the static
 * threadSyncObject. InitIO locates the device and opens the read/write handle, and WndProc tracks
 * later arrival and removal from WM_DEVICECHANGE messages. File transfers stop the trigger timer
 * and set processingFileIO so button polling stays off the link. They then store the name,
 * directory and length in fields and run worker threads that stream files in 62-byte data packets
 * to or from the device.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.AccessControl;
using System.Windows.Forms;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBCamera
{
    /// <summary>
    /// PicIO handles hardware interaction with the Microchip based USB HID remote.
    /// </summary>
    internal partial class PicIO : UsbIO
    {
        private delegate void DataReceivedHandler(byte[] dataPacket);
        private DataReceivedHandler dataReceived;
        /// <summary>
        /// Add and remove are synchronized on the instance, so concurrent subscribers do not lose
        /// each other's handlers during Delegate.Combine or Remove.
        /// </summary>
        private event DataReceivedHandler DataReceived 
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dataReceived = (DataReceivedHandler)Delegate.Combine(dataReceived, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dataReceived = (DataReceivedHandler)Delegate.Remove(dataReceived, value);
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_DataReceived(byte[] dataPacket)
        {
            DataReceivedHandler handler;
            // Copying to a local first means a removal on another thread between the null check
            // and the call cannot leave a null delegate to invoke.
            handler = this.dataReceived;
            if ((handler!= null))
            {
                handler(dataPacket);
            }

        }
        //////////////////////////////////////////////////////////////
        //  Private Fields
        //
        private static readonly object threadSyncObject = new object();
        /// <summary>
        /// Static, so every PicIO instance shares one progress form; workers step it per packet and
        /// close it when done.
        /// </summary>
        private static readonly FrmStatus frmStatus = new FrmStatus("");
        private bool inAsyncRead = false;
        private bool isMACVerified = false;
        private bool deviceAttached = false;
        private bool handleAcquired = false;
        private bool processingFileIO = false;
        private bool hwLogging = false;
        private long fileLength = 0;
        /// <summary>
        /// Native device handle; closed through Module1.CloseHandle on removal and in CleanUp.
        /// </summary>
        private unsafe void* rwHandle = null;
        private string fileName = null;
        private string workingDir = null;
        private string deviceDesc = null;
        /// <summary>
        /// Data packets put a length in byte 2 and up to 62 data bytes from byte 3 on, since 65 - 3
        /// = 62.
        /// </summary>
        private byte[] packetBuffer =new byte[65];    //NOTE: First Byte not sent to device
        private byte[] asyncPacketBuffer = null;
        private uint errorStatus = 0;
        private FileStream deviceRWStream=null;
        private ManualResetEvent asyncReadCompleteEvent=null;


        /// <summary>
        /// Must be called prior to using PicIO's public methods
        /// </summary>
        public override bool InitIO()
        {
            // deviceDesc also gates WndProc's arrival and removal handling, which stays idle until
            // it is set here.
            deviceDesc = "VID_04D8&PID_FED8";
            deviceAttached = FindDevice();
            bool retVal = AcquireRWHandle();
            // The timer starts even when no device or handle was found.
            StartTriggerTimer();
            return retVal;
        }
        public override void SetHWLogging(bool val)
        {
            hwLogging = val;
        }
        public override bool TriggerButtonState(short port)
        {
            bool retVal = false;
            // Polling is skipped during file transfers, so a button query cannot insert packets
            // into a transfer stream.
            if (deviceAttached && !processingFileIO)
            {
                // TryEnter rather than Enter, so a poll that finds the lock held (for example by a
                // transfer worker) returns false at once instead of blocking.
                if (Monitor.TryEnter(threadSyncObject))
                {
                    packetBuffer[0] = 0x00;
                    packetBuffer[1] = 0x81;
                    Write(packetBuffer);
                    Read(packetBuffer);
                    // A zero in reply byte 2 reads as pressed.
                    retVal = (packetBuffer[2] == 0 ? true : false);
                    Monitor.Exit(threadSyncObject);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sends 8 bytes from code with command 0x84, so the caller must supply at least 8 readable
        /// bytes. Success comes from bit 7 of reply byte 4.
        /// </summary>
        public unsafe bool LoadAuthenticationCode(byte* code)
        {
            Monitor.Enter(threadSyncObject);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x84;
            for (int i = 0; i < 8; i++)
            {
                packetBuffer[i + 2] = code[i];
            }
            Write(packetBuffer);

            Read(packetBuffer);


            Monitor.Exit(threadSyncObject);
            return ((packetBuffer[4] & 0x80) == 0x80 ? true : false);
        }
        /// <summary>
        /// Each name is resolved as workingDir + name, so wDir must end in a path separator, and
        /// missing files are skipped. Each existing file is sent twice in turn, first split into
        /// segment files and then whole, each by its own worker thread.
        /// </summary>
        public override void WriteFilesToMemory(string wDir, string[] files)
        {
            FileInfo fInfo;
            Thread workerThread;

            // One progress step per 62-byte packet against a maximum of the file's byte count, so
            // the bar fills as packets go out.
            frmStatus.StepSize = 62;
            frmStatus.Message = "Updating settings on the Remote";
            workingDir = wDir;
            // processingFileIO and the stopped timer keep TriggerButtonState off the link while
            // workers hold it; both are restored after the loop.
            processingFileIO = true;
            StopTriggerTimer();
            for (int i = 0; i < files.Length; i++)
            {
                string tmp = files[i];
                if (new FileInfo(workingDir + tmp).Exists)
                {
                    // Workers read fileName, workingDir and fileLength, so these fields must be
                    // set before each thread starts.
                    fileName = files[i];

                    fInfo = new FileInfo(workingDir + tmp);
                    fileLength = fInfo.Length;
                    frmStatus.Maximum = (int)fileLength;
                    workerThread = new Thread(new ThreadStart(WriteSegmentedFileToSDCardThreadStart));
                    workerThread.Name = "PicIO::WriteFilesToMemory";
                    workerThread.Priority = ThreadPriority.Highest;
                    workerThread.Start();
                    // With progress shown, the dialog is displayed while the worker runs and the
                    // worker closes it on finishing; otherwise Join waits for the worker before
                    // the next one starts.
                    if (showProgress && !frmStatus.IsDisposed)
                    {
                        frmStatus.ShowAsDialog();
                    }
                    else
                    {
                        workerThread.Join();
                    }
                    workerThread = new Thread(new ThreadStart(WriteFileToSDCardThreadStart));
                    workerThread.Name = "PicIO::WriteFilesToMemory";
                    workerThread.Priority = ThreadPriority.Highest;
                    workerThread.Start();
                    if (showProgress && !frmStatus.IsDisposed)
                    {
                        frmStatus.ShowAsDialog();
                    }
                    else
                    {
                        workerThread.Join();
                    }
                }
            }
            processingFileIO = false;
            StartTriggerTimer();
        }

        /// <summary>
        /// Fetches each named file into workingDir, trying the segmented read first and falling
        /// back to a whole-file read when that leaves no data.
        /// </summary>
        public override void ReadFilesFromMemory(string wDir, string[] files, long approxSize)
        {
            Thread workerThread;

            frmStatus.StepSize = 62;
            frmStatus.Message = "Updating settings from the Remote";
            workingDir = wDir;
            processingFileIO = true;
            StopTriggerTimer();
            for (int i = 0; i < files.Length; i++)
            {
                string tmp = files[i];
                // Existence and length are checked on the name as given, not on workingDir + name;
                // when that file is absent, approxSize sizes the progress bar.
                if (new FileInfo(tmp).Exists)
                {
                    FileInfo tInfo = new FileInfo(tmp);
                    fileLength = tInfo.Length;
                }
                else
                {
                    fileLength = approxSize;
                }
                fileName = tmp;
                frmStatus.Maximum = (int)fileLength;
                workerThread = new Thread(new ThreadStart(ReadSegmentedFileFromSDCardThreadStart));
                workerThread.Name = "PicIO::ReadFilesFromMemory";
                workerThread.Priority = ThreadPriority.Highest;
                workerThread.Start();
                if (showProgress && !frmStatus.IsDisposed)
                {
                    frmStatus.ShowAsDialog();
                }
                else
                {
                    workerThread.Join();
                }
                
                // A missing or zero-length local copy after the segmented read triggers the
                // whole-file read.
                if (!File.Exists(workingDir + fileName) || new FileInfo(workingDir + fileName).Length == 0)
                {
                    workerThread = new Thread(new ThreadStart(ReadFileAsyncFromSDCardThreadStart));
                    workerThread.Name = "PicIO::ReadFilesFromMemory";
                    workerThread.Priority = ThreadPriority.Highest;
                    workerThread.Start();
                    if (showProgress && !frmStatus.IsDisposed)
                    {
                        frmStatus.ShowAsDialog();
                    }
                    else
                    {
                        workerThread.Join();
                    }
                    // When the whole-file read produced data, that file is written back to the
                    // device in segmented form.
                    if (File.Exists(workingDir + fileName) && new FileInfo(workingDir + fileName).Length>0)
                    {
                        workerThread = new Thread(new ThreadStart(WriteSegmentedFileToSDCardThreadStart));
                        workerThread.Name = "PicIO::WriteFilesToMemory";
                        workerThread.Priority = ThreadPriority.Highest;
                        workerThread.Start();
                        if (showProgress && !frmStatus.IsDisposed)
                        {
                            frmStatus.ShowAsDialog();
                        }
                        else
                        {
                            workerThread.Join();
                        }
                    }
                }
            }
            processingFileIO = false;
            StartTriggerTimer();
        }

        /// <summary>
        /// Command 0x14 with 1 or 0 in byte 2; no reply is read.
        /// </summary>
        public override void SetLaserState(bool onOrOff)
        {
            Monitor.Enter(threadSyncObject);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x14;
            int c = onOrOff ? 1 : 0;
            packetBuffer[2] = (byte)c;
            Write(packetBuffer);
            Monitor.Exit(threadSyncObject);
        }
        /// <summary>
        /// Overridden to capture WM messages related to USB device state
        /// </summary>
        /// <param name="m"></param>
        protected override unsafe void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                //WM_DEVICECHANGE
                case 537:
                    switch ((int)m.WParam)
                    {
                        case 0x18:	//DBT_CONFIGCHANGED:
                            raise_DeviceEvent(DeviceMessage.ConfigChanged);
                            break;
                        //Device Arrival
                        case 0x8000:   //DBT_DEVICEARRIVAL:
                            // deviceDesc is null until InitIO, so notifications before then are
                            // ignored.
                            if (deviceDesc != null)
                            {
                                // FindDevice confirms this device is present; Attached is raised
                                // only if the handle also opens.
                                if (!deviceAttached && FindDevice())
                                {
                                    deviceAttached = true;

                                    if (AcquireRWHandle())
                                    {
                                        raise_DeviceEvent(DeviceMessage.Attached);
                                    }
                                }
                            }
                            break;
                        //Device Removal
                        case 0x8004:    //DBT_DEVICEREMOVECOMPLETE:
                            if (deviceDesc != null)
                            {
                                // Removal of any device sends this message, so FindDevice must now
                                // fail before this device's handle is dropped.
                                if (deviceAttached && FindDevice() == false)
                                {
                                    deviceAttached = false;
                                    // handleAcquired is cleared before CloseHandle, so Read and
                                    // Write stop using the stream tied to the closed handle.
                                    handleAcquired = false;
                                    Module1.CloseHandle(rwHandle);
                                    raise_DeviceEvent(DeviceMessage.Removed);
                                }
                            }
                            break;
                    }
                    break;
            }
            // Every message, handled or not, still reaches the base window procedure.
            base.WndProc(ref m);
        }
        /// <summary>
        /// port is ignored; the whole lights byte goes in byte 2 with command 0x80.
        /// </summary>
        protected override void SetLights(short port, byte value)
        {
            Monitor.Enter(threadSyncObject);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x80;
            packetBuffer[2] = value;
            Write(packetBuffer);
            Monitor.Exit(threadSyncObject);
        }
        protected override unsafe void CleanUp()
        {
            // Lights are set before the stream closes, since Write goes through deviceRWStream.
            SetLights(0, 0xAF);
            if (deviceRWStream != null)
            {
                deviceRWStream.Close();
                deviceRWStream.Dispose();
            }
            if (rwHandle != null)
            {
                Module1.CloseHandle(rwHandle);
            }
        }
        //////////////////////////////////////////////////////////////
        //  Private Methods
        //
        private unsafe void fm()
        {
            if (Module1.ap != null)
            {
                Module1.free(Module1.ap);
            }
        }

        private void BeginAsyncRead()
        {
            if (handleAcquired)
            {
                // A fresh buffer per read, passed as the async state, lets ReadCompleted pick up
                // the exact buffer this read filled.
                byte[] packet = new byte[65];
                // The event is reset before BeginRead is issued, so a read that completes at once
                // keeps its signal.
                asyncReadCompleteEvent.Reset();
                deviceRWStream.BeginRead(packet, 0, packet.Length, new AsyncCallback(ReadCompleted), packet);
            }
        }
        private bool AsyncRead(byte[] dataPacket)
        {
            BeginAsyncRead();
            Boolean wait;
            // Waits up to 5000 ms; on timeout, dataPacket is left unchanged and false is returned.
            wait = asyncReadCompleteEvent.WaitOne(5000);
            if (wait)
            {
                asyncPacketBuffer.CopyTo(dataPacket, 0);
            }
            return wait;
        }

        /// <summary>
        /// Read Packet From USB HID IO Device (Blocking IO Call)
        /// </summary>
        /// <param name="dataPacket"></param>
        private void Read(byte[] dataPacket)
        {
            if (handleAcquired)
            {
                try
                {
                    deviceRWStream.Read(dataPacket, 0, dataPacket.Length);
                }
                catch (IOException)
                {
                }
            }
        }
        /// <summary>
        /// Write Packet to USB HID IO Device (Blocking IO Call)
        /// </summary>
        /// <param name="dataPacket"></param>
        private void Write(byte[] dataPacket)
        {
            if (handleAcquired)
            {
                try
                {
                    deviceRWStream.Write(dataPacket, 0, dataPacket.Length);
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// USB IO Event Callback Routine
        /// </summary>
        /// <param name="iResult"></param>
        private void ReadCompleted(IAsyncResult iResult)
        {
            // Runs on a callback thread. The buffer is published before EndRead, and the event is
            // set only when EndRead succeeds, so a failed read makes the waiter time out after 5
            // s.
            asyncPacketBuffer = (byte[])iResult.AsyncState;
            try
            {
                deviceRWStream.EndRead(iResult);
                asyncReadCompleteEvent.Set();

            }
            catch (System.Exception)
            {
            }

        }
        /// <summary>
        /// Logging utility
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="val"></param>
        private void AddText(FileStream fs, string val)
        {
            // UTF8Encoding(true) only affects GetPreamble; GetBytes returns no byte-order mark.
            // Nothing is written unless logging is on and fs is non-null.
            byte[] writeArray = new UTF8Encoding(true).GetBytes(val);

            if (fs != null && hwLogging)
            {
                fs.Write(writeArray, 0, writeArray.Length);
            }
        }

        /// <summary>
        /// Reads a whole file from the device into workingDir + fileName, holding the shared lock
        /// for the entire transfer.
        /// </summary>
        private void ReadFileAsyncFromSDCardThreadStart()
        {
            Monitor.Enter(threadSyncObject);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x6F;
            packetBuffer[3] = 0x72;
            // Bytes 4 to 16 carry the name: up to 13 characters, zero-padded, with longer names
            // cut off and each char truncated to its low byte.
            for (int i = 0; i < 13; i++)
            {
                if (i < fileName.Length)
                {
                    packetBuffer[i + 4] = (byte)fileName[i];
                }
                else
                {
                    packetBuffer[i + 4] = 0x00;
                }
            }
            Write(packetBuffer);

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x12;
            Write(packetBuffer);
            Read(packetBuffer);

            // Data follows only if the reply echoes command 0x12 with 1 in byte 2; otherwise no
            // local file is created.
            if (0x12 == packetBuffer[1] && 1 == packetBuffer[2])
            {
                FileStream fs = new FileStream(workingDir + fileName, FileMode.Create);

                // The loop ends on the first packet shorter than 62 bytes, or after 5 s with no
                // packet. A 130-byte file arrives as 62, 62 and 6.
                do
                {
                    BeginAsyncRead();
                    //Wait for ack that packet has been sent
                    if (asyncReadCompleteEvent.WaitOne(5000))
                    {
                        byte[] dataPacket = asyncPacketBuffer;
                        // Each reply holds its data length in byte 2 and its data from byte 3 on.
                        fs.Write(dataPacket, 3, dataPacket[2]);
                        frmStatus.PerformStep();
                    }
                    else
                    {
                        break;
                    }
                } while (asyncPacketBuffer[2] == 62);

                fs.Close();

            }
            if (showProgress)
            {
                frmStatus.CloseDialog();
            }
            Monitor.Exit(threadSyncObject);
        }
        /// <summary>
        /// Sends the whole file in one sequence: an open packet carrying the name, the 62-byte data
        /// packets, then a close packet (0x10 with 0x63).
        /// </summary>
        private void WriteFileToSDCardThreadStart()
        {
            Monitor.Enter(threadSyncObject);

            byte[] buf = File.ReadAllBytes(workingDir + fileName);

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x6F;
            packetBuffer[3] = 0x77;
            for (int i = 0; i < 13; i++)
            {
                if (i < fileName.Length)
                {
                    packetBuffer[i + 4] = (byte)fileName[i];
                }
                else
                {
                    packetBuffer[i + 4] = 0x00;
                }
            }
            Write(packetBuffer);

            // fileLength must match buf, since it (not buf.Length) sets the packet count; progress
            // steps only for full packets.
            for (int i = 0; i < fileLength / 62; i++)
            {
                packetBuffer[0] = 0x00;
                packetBuffer[1] = 0x11;
                packetBuffer[2] = 62;
                Buffer.BlockCopy(buf, (i * 62), packetBuffer, 3, 62);
                Write(packetBuffer);
                frmStatus.PerformStep();
            }

            // The stream always ends on a packet shorter than 62 bytes: the remainder if there is
            // one, else the 11-byte marker. 130 bytes gives 62, 62, 6; 124 bytes gives 62, 62 and
            // the marker.
            if (fileLength % 62 != 0)
            {
                packetBuffer[0] = 0x00;
                packetBuffer[1] = 0x11;
                packetBuffer[2] = (byte)(fileLength % 62);
                Buffer.BlockCopy(buf, (int)(fileLength / 62) * 62, packetBuffer, 3, (int)(fileLength % 62));
                Write(packetBuffer);
            }
            else
            {
                byte[] end = { 0x42, 0x55, 0x46, 0x46, 0x45, 0x52, 0x36, 0x32, 0x50, 0x41, 0x44 };
                packetBuffer[0] = 0x00;
                packetBuffer[1] = 0x11;
                packetBuffer[2] = (byte)end.Length;
                Buffer.BlockCopy(end, 0, packetBuffer, 3, end.Length);
                Write(packetBuffer);
            }

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x63;
            Write(packetBuffer);
            if (showProgress)
            {
                frmStatus.CloseDialog();
            }
            Monitor.Exit(threadSyncObject);
        }
        /// <summary>
        /// Splits the file into segment files of up to 396 packets (396 × 62 = 24552 bytes). Each
        /// is named from the text before the first dot plus .p and a two-digit index, and one more
        /// segment holding only a closing marker follows.
        /// </summary>
        private void WriteSegmentedFileToSDCardThreadStart()
        {
            int iterations = 0;
            int index = 0;
            int seekCnt = 0;
            int writeCnt = 0;
            byte[] end;
            byte[] buf;
            Monitor.Enter(threadSyncObject);
            buf = File.ReadAllBytes(workingDir + fileName);

            // A name with no dot makes IndexOf return -1 and Substring throw. A stem of up to 9
            // characters keeps names like stem.p00 within the 13-byte name field.
            string fName = fileName.Substring(0, fileName.IndexOf('.'));
            string tmpFile;
            int jj;
            do
            {
                int idx = iterations;
                tmpFile = (fName + ".p" + idx.ToString("D2"));

                packetBuffer[0] = 0x00;
                packetBuffer[1] = 0x10;
                packetBuffer[2] = 0x6F;
                packetBuffer[3] = 0x77;
                for (int i = 0; i < 13; i++)
                {
                    if (i < tmpFile.Length)
                    {
                        packetBuffer[i + 4] = (byte)tmpFile[i];
                    }
                    else
                    {
                        packetBuffer[i + 4] = 0x00;
                    }
                }
                Write(packetBuffer);

                jj = 0;
                // Resumes at packet index and stops after 396, counting in jj; writeCnt tracks the
                // same byte offset as index * 62.
                for (int i = index; i < buf.Length / 62; i++)
                {
                    packetBuffer[0] = 0x00;
                    packetBuffer[1] = 0x11;
                    packetBuffer[2] = 62;
                    Buffer.BlockCopy(buf, writeCnt, packetBuffer, 3, 62);
                    Write(packetBuffer);
                    frmStatus.PerformStep();
                    jj++;
                    writeCnt += 62;
                    if (jj >= 396)
                    {
                        break;
                    }
                }

                // A segment that filled all 396 packets ends with the marker instead of the
                // remainder, and the loop continues. For 50000 bytes (806 full packets, 28 left
                // over), segments 00 and 01 take 396 each, segment 02 takes 14 plus the 28-byte
                // tail, and the loop stops.
                if (jj != 396 && buf.Length % 62 != 0)
                {
                    packetBuffer[0] = 0x00;
                    packetBuffer[1] = 0x11;
                    packetBuffer[2] = (byte)(buf.Length % 62);
                    // (index + jj) * 62 is the offset just past the last full packet, 49972 in
                    // that example.
                    Buffer.BlockCopy(buf, (index + jj) * 62, packetBuffer, 3, buf.Length % 62);
                    Write(packetBuffer);
                }
                else
                {
                    byte[] end2 = { 0x42, 0x55, 0x46, 0x46, 0x45, 0x52, 0x36, 0x32, 0x50, 0x41, 0x44 };
                    end = end2;
                    packetBuffer[0] = 0x00;
                    packetBuffer[1] = 0x11;
                    packetBuffer[2] = (byte)end.Length;
                    Buffer.BlockCopy(end, 0, packetBuffer, 3, end.Length);
                    Write(packetBuffer);
                }

                packetBuffer[0] = 0x00;
                packetBuffer[1] = 0x10;
                packetBuffer[2] = 0x63;
                Write(packetBuffer);

                iterations++;
                seekCnt += 24552;
                index += 396;
            } while (jj == 396);

            // After the data segments, the next index (stem.p03 in the 50000-byte case) gets a
            // file holding only this different marker.
            end = new byte[] { 0x45, 0x4E, 0x44, 0x4F, 0x46, 0x46, 0x49, 0x4C, 0x45, 0x53, 0x45, 0x51, 0x55, 0x45, 0x4E, 0x43, 0x45 };
            int iter = iterations;
            tmpFile = (fName + ".p" + iter.ToString("D2"));

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x6F;
            packetBuffer[3] = 0x77;
            for (int i = 0; i < 13; i++)
            {
                if (i < tmpFile.Length)
                {
                    packetBuffer[i + 4] = (byte)tmpFile[i];
                }
                else
                {
                    packetBuffer[i + 4] = 0x00;
                }
            }
            Write(packetBuffer);

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x11;
            packetBuffer[2] = (byte)end.Length;
            Buffer.BlockCopy(end, 0, packetBuffer, 3, end.Length);
            Write(packetBuffer);

            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x10;
            packetBuffer[2] = 0x63;
            Write(packetBuffer);

            if (showProgress)
            {
                frmStatus.CloseDialog();
            }
            Monitor.Exit(threadSyncObject);
        }
        /// <summary>
        /// Only the low byte of address is sent, and data must point to at least 8 bytes.
        /// </summary>
        private unsafe void WriteScratch(ushort address, byte* data)
        {
            Monitor.Enter(threadSyncObject);
            packetBuffer[0] = 0x00;
            packetBuffer[1] = 0x86;
            packetBuffer[2] = (byte)address;
            for (int i = 0; i < 8; i++)
            {
                packetBuffer[i + 3] = data[i];
            }
            Write(packetBuffer);
            Monitor.Exit(threadSyncObject);
        }
        /// <summary>
        /// When disposing, fm runs first, and the finally block makes base.Dispose(true) run even
        /// if fm throws.
        /// </summary>
        protected override void Dispose(bool a)
        {
            if (a)
            {
                try
                {

                    fm();
                }
                finally
                {

                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
