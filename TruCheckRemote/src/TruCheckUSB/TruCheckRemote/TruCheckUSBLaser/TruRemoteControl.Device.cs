using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CyUSB;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    // Opening a remote, the control blocks sent to it and its answers, its EEPROMs and its flash
    // file system.
    internal partial class TruRemoteControl
    {
        /// <summary>
        /// The unit for the remote hDevice, or the debug unit when hDevice is null: that one has no
        /// endpoints, so SendBytes emulates the remote, replaying scans from the stream
        /// mSetupPrgrmrDebug sets.
        /// </summary>
        private TruRemoteControl(CyUSBDevice hDevice)
        {
            this.cyUSBDevice = hDevice;
            this.isDebugDevice = (null == hDevice);
            this.unitSerial = "";
            this.opCodeToWaitFor = -1;
            this.m_TruLaserFS = new LzrRmtFS();
            this.rConfig = new RemoteConfiguration();
            this.rConfig.m_hFiles = new eeproms();
            this.sBuilder = new ScanBuilder();
            this.ep2XferBufs = Queue.Synchronized(new Queue());
            this.scanAcquireTimer = new Stopwatch();
            this.eventWorkItem = new WaitCallback(this.ExternalEventsWorkItem);
            this.ep1DataReadyEvent = new AutoResetEvent(false);
            this.ep2DataReadyEvent = new AutoResetEvent(false);
            this.bosSyncEvent = new ManualResetEvent(false);
            this.cdbSyncEvent = new ManualResetEvent(false);
            this.ep1ThreadExitEvent = new ManualResetEvent(false);
            this.ep2ThreadExitEvent = new ManualResetEvent(false);
            this.ep2ThreadReadyEvent = new ManualResetEvent(false);
            this.ep2DataThreadExitEvent = new ManualResetEvent(false);
            this.ep2DataThreadReadyEvent = new ManualResetEvent(false);
            if (null != hDevice)
            {
                this.ep1Out = hDevice.BulkOutEndPt;
                this.ep1In = hDevice.BulkInEndPt;
                // Short reads, so that the reader sees ep1ThreadExitEvent soon after it is set.
                this.ep1In.TimeOut = 100;
                this.ep2In = hDevice.IsocInEndPt;
                this.ep2ThreadData = new EPInThreadData(queueSize, packetsPerTransfer, this.ep2In.MaxPktSize);
                this.threadEP1In = new Thread(new ThreadStart(this.ProcessEP1DataThread));
                this.threadEP1In.Name = "TruRemoteControl::ProcessEP1DataThread";
                this.threadEP1In.IsBackground = true;
                this.threadEP1In.Start();
            }
        }

        /// <summary>
        /// Sends the block as the remote reads it: the fields of CDBHeader, then the payload bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool SendCDB(ControlData hCDB)
        {
            var hdr = new CDBHeader();
            hdr.opCode = hCDB.m_OpCode;
            hdr.utcJD = hCDB.m_UTC_JD;
            hdr.flags = hCDB.m_Flags;
            hdr.diagLoopCount = hCDB.m_rptCmdLoopCnt;
            hdr.loopDelayInMilliSec = hCDB.m_loopDly_mSec;
            hdr.version = hCDB.m_Ver;
            hdr.payLoadLen = hCDB.m_PayLoadByteCnt;
            var hXmit = new byte[sizeof(CDBHeader) + hCDB.m_PayLoadByteCnt];
            fixed (byte* hBytes = hXmit)
            {
                *(CDBHeader*)hBytes = hdr;
            }
            if (0 < hCDB.m_PayLoadByteCnt)
            {
                Array.Copy(hCDB.m_hPayLoad, 0, hXmit, sizeof(CDBHeader), hCDB.m_PayLoadByteCnt);
            }
            return this.SendBytes(hXmit, hCDB);
        }

        /// <summary>
        /// Appends one payload item to the block: its TRUL_PAYLD_TYPES type byte, its byte count as
        /// a UInt16, then the bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool mProcessXmitPayload(ControlData CDB, int PayLoadType, byte* hBytes, short ByteCnt)
        {
            if ((null == CDB) || (0 > ByteCnt))
            {
                return false;
            }
            int at = CDB.m_PayLoadByteCnt;
            var hPayLoad = new byte[at + 3 + ByteCnt];
            if (null != CDB.m_hPayLoad)
            {
                Array.Copy(CDB.m_hPayLoad, hPayLoad, at);
            }
            hPayLoad[at] = (byte)PayLoadType;
            hPayLoad[at + 1] = (byte)ByteCnt;
            hPayLoad[at + 2] = (byte)(ByteCnt >> 8);
            if (0 < ByteCnt)
            {
                Marshal.Copy((IntPtr)hBytes, hPayLoad, at + 3, ByteCnt);
            }
            CDB.m_hPayLoad = hPayLoad;
            CDB.m_PayLoadByteCnt = hPayLoad.Length;
            CDB.m_PayLoadByteIndex = hPayLoad.Length;
            CDB.m_PayLoadItemIndex++;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool mAppendPayload(ControlData CDB, TRUL_PAYLD_TYPES PayLoadType, byte[] hBytes)
        {
            fixed (byte* hCurPos = hBytes)
            {
                return this.mProcessXmitPayload(CDB, (int)PayLoadType, hCurPos, (short)hBytes.Length);
            }
        }

        /// <summary>The payload items of a block, in order (see mProcessXmitPayload).</summary>
        private static List<byte[]> mPayloadItems(ControlData hCDB)
        {
            var items = new List<byte[]>();
            int at = 0;
            while (at + 3 <= hCDB.m_PayLoadByteCnt)
            {
                var item = new byte[Math.Min(BitConverter.ToUInt16(hCDB.m_hPayLoad, at + 1), hCDB.m_PayLoadByteCnt - at - 3)];
                Array.Copy(hCDB.m_hPayLoad, at + 3, item, 0, item.Length);
                items.Add(item);
                at += 3 + item.Length;
            }
            return items;
        }

        /// <summary>
        /// Sends the block and waits up to 4000 ms for the remote's answer. The wait is armed before
        /// the block goes out, so that an answer cannot come before it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool mXact(ControlData hCDB)
        {
            this.opCodeToWaitFor = hCDB.m_OpCode;
            this.cdbSyncEvent.Reset();
            return this.SendCDB(hCDB) && this.cdbSyncEvent.WaitOne(4000);
        }

        /// <summary>
        /// One block from the remote: the answer to a command (its opcode, flag 0x2 when it was
        /// carried out, the data asked for) or an event. The data is stored before the command
        /// waiting for it is released.
        /// </summary>
        private unsafe void mRcvdCDB(byte[] hBytes, int len)
        {
            if (len < sizeof(CDBHeader))
            {
                return;
            }
            CDBHeader hdr;
            fixed (byte* hCurPos = hBytes)
            {
                hdr = *(CDBHeader*)hCurPos;
            }
            var hCDB = new ControlData();
            hCDB.m_OpCode = hdr.opCode;
            hCDB.m_UTC_JD = hdr.utcJD;
            hCDB.m_Flags = hdr.flags;
            hCDB.m_Ver = hdr.version;
            hCDB.m_PayLoadByteCnt = Math.Max(0, Math.Min(hdr.payLoadLen, len - sizeof(CDBHeader)));
            hCDB.m_hPayLoad = new byte[hCDB.m_PayLoadByteCnt];
            Array.Copy(hBytes, sizeof(CDBHeader), hCDB.m_hPayLoad, 0, hCDB.m_PayLoadByteCnt);
            List<byte[]> items = mPayloadItems(hCDB);
            if (hCDB.mGetSuccess())
            {
                switch (hCDB.m_OpCode)
                {
                    case (short)TRU_REMOTE_REQ.REQUEST_MOTION_METRICS:
                        MotorMetrics hMtr = this.rConfig.m_hMtrCfg;
                        hMtr.m_cur_pos_in = BitConverter.ToDouble(items[0], 0);
                        hMtr.m_bot_pos_in = BitConverter.ToDouble(items[1], 0);
                        hMtr.m_eot_pos_in = BitConverter.ToDouble(items[2], 0);
                        hMtr.m_scan_pos_beg_in = BitConverter.ToDouble(items[3], 0);
                        hMtr.m_scan_pos_end_in = BitConverter.ToDouble(items[4], 0);
                        hMtr.m_scan_distance_in = hMtr.m_scan_pos_end_in - hMtr.m_scan_pos_beg_in;
                        hMtr.m_avail_span_in = hMtr.m_eot_pos_in - hMtr.m_bot_pos_in;
                        break;

                    case (short)TRU_REMOTE_REQ.REQUEST_ID:
                        // The 8-byte ID, then the assembly record as mSetAssyDetails sent it.
                        ConfigMetrics hID = this.rConfig.m_hID;
                        hID.m_unique_id = BitConverter.ToUInt64(items[0], 0);
                        hID.m_hStrUniqueID = "";
                        foreach (byte b in items[0])
                        {
                            hID.m_hStrUniqueID += b.ToString("X2") + ".";
                        }
                        if (7 <= items.Count)
                        {
                            hID.m_Assy = BitConverter.ToInt32(items[1], 0);
                            hID.m_AssyRev = BitConverter.ToInt32(items[2], 0);
                            hID.m_MainPca = BitConverter.ToInt32(items[3], 0);
                            hID.m_MainPcaRev = BitConverter.ToInt32(items[4], 0);
                            hID.m_CarriagePca = BitConverter.ToInt32(items[5], 0);
                            hID.m_CarriagePcaRev = BitConverter.ToInt32(items[6], 0);
                        }
                        hID.m_hStrSN = (8 <= items.Count) ? Encoding.ASCII.GetString(items[7]).TrimEnd('\0') : "";
                        break;

                    case (short)TRUL_EEPROM_OPTS.EEPROM_RD:
                        // The chip, the first address, then the bytes read.
                        var hRd = new eeprom_content();
                        hRd.m_SelEEPromID = BitConverter.ToInt32(items[0], 0);
                        hRd.m_BegRdByteAddr = BitConverter.ToInt32(items[1], 0);
                        hRd.m_hEEPromRdBytes = items[2];
                        hRd.m_ReqByteCntRpt = items[2].Length;
                        this.mEEPromSlot(hRd.m_SelEEPromID) = hRd;
                        break;

                    case (short)MOTOR_CTL.MOV_BOS:
                        this.bosSyncEvent.Set();
                        break;

                    case (short)TRU_REMOTE_REQ.REQUEST_SOS_DELTA:
                        this.mRcvdRequestArrayDeltaSOS(hCDB);
                        break;

                    case (short)TRUL_EVENTS.START_BTN:
                        ThreadPool.QueueUserWorkItem(this.eventWorkItem, new WorkItemState(WorkItemType.TriggerEvent, this));
                        break;

                    case (short)TRUL_EVENTS.ACK_SCAN_COMPLETED:
                        ThreadPool.QueueUserWorkItem(this.eventWorkItem, new WorkItemState(WorkItemType.ScanCompletedEvent, this));
                        break;
                }
            }
            this.SetOpCodeAck(hCDB.m_OpCode);
        }

        /// <summary>Where the last read of an EEPROM is kept: 0 is the ID chip, 1 to 4 the flash EEPROMs.</summary>
        private ref eeprom_content mEEPromSlot(int EEPromId)
        {
            eeproms hFiles = this.rConfig.m_hFiles;
            switch (EEPromId)
            {
                case 0: return ref hFiles.hDS2432;
                case 1: return ref hFiles.hEEPROM_1;
                case 2: return ref hFiles.hEEPROM_2;
                case 3: return ref hFiles.hEEPROM_3;
                case 4: return ref hFiles.hEEPROM_4;
                default: throw new ArgumentOutOfRangeException("EEPromId");
            }
        }

        /// <summary>ByteCnt bytes of an EEPROM from BegByteAddr; null when the remote does not give them.</summary>
        public byte[] mEEPROM_Rd(int EEPromId, int BegByteAddr, int ByteCnt, CommandOptions hOpt)
        {
            ControlData hCmd = this.mInitCDB((short)TRUL_EEPROM_OPTS.EEPROM_RD, hOpt);
            hCmd.m_Ver = 0;
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(EEPromId));
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(BegByteAddr));
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(ByteCnt));
            this.mEEPromSlot(EEPromId) = null;
            if (!this.mXact(hCmd) || (null == this.mEEPromSlot(EEPromId)))
            {
                return null;
            }
            byte[] hRdBytes = this.mEEPromSlot(EEPromId).m_hEEPromRdBytes;
            this.eepromBytesRead += hRdBytes.Length;
            return hRdBytes;
        }

        /// <summary>Writes hBytes into an EEPROM from BegByteAddr; true when the remote answered.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool mEEPROM_Wrt(int EEPromId, int BegByteAddr, byte[] hBytes, CommandOptions hOpt)
        {
            ControlData hCmd = this.mInitCDB((short)TRUL_EEPROM_OPTS.EEPROM_WRT, hOpt);
            hCmd.m_Ver = 0;
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(EEPromId));
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(BegByteAddr));
            this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_BYTES, hBytes);
            bool flag = this.mXact(hCmd);
            if (flag)
            {
                this.eepromBytesWritten += hBytes.Length;
            }
            return flag;
        }

        /// <summary>
        /// The remote's flash file system (TRUL_FILE_OPTS), for the file named as hStrFilePath's
        /// name: FILE_READ copies it from the remote to hStrFilePath, FILE_WRITE stores the local
        /// file, FILE_DELETE removes it, FILE_FORMAT drops the table held here, so that the next
        /// operation reads it from the remote again (as on first use). hXact, when set, hears of
        /// each EEPROM transfer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool mTruRmtFile(int FileOpt, string hStrFilePath, delegateRmtFileSysXact hXact)
        {
            this.m_TruLaserFS.m_hXactCallBack = hXact;
            if ((int)TRUL_FILE_OPTS.FILE_FORMAT == FileOpt)
            {
                this.m_TruLaserFS.mFatImageReset();
                return true;
            }
            if (!this.m_TruLaserFS.m_bInit && !this.m_TruLaserFS.mLoadFat(this))
            {
                return false;
            }
            switch (FileOpt)
            {
                case (int)TRUL_FILE_OPTS.FILE_READ:
                    return this.m_TruLaserFS.mOpenFileRd(hStrFilePath) && this.m_TruLaserFS.mReadFile(this, hStrFilePath);
                case (int)TRUL_FILE_OPTS.FILE_WRITE:
                    return this.m_TruLaserFS.mWriteFile(this, hStrFilePath);
                case (int)TRUL_FILE_OPTS.FILE_DELETE:
                    return this.m_TruLaserFS.mDeleteFile(hStrFilePath) && this.m_TruLaserFS.mFlushFat(this);
            }
            return false;
        }

        /// <summary>Sends the details of the assembly, which the remote keeps in its ID chip and returns with its ID.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool mSetAssyDetails(ConfigMetrics hAssy, CommandOptions hOpt)
        {
            ControlData hCmd = this.mInitCDB((short)TRU_REMOTE_CMDS.SET_ASSY, hOpt);
            hCmd.m_Ver = 0;
            foreach (int n in new[] { hAssy.m_Assy, hAssy.m_AssyRev, hAssy.m_MainPca, hAssy.m_MainPcaRev, hAssy.m_CarriagePca, hAssy.m_CarriagePcaRev })
            {
                this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT32, BitConverter.GetBytes(n));
            }
            this.mAppendPayload(hCmd, hAssy.m_hStrSN);
            return this.SendCDB(hCmd);
        }

        /// <summary>Stationary scan: 1 starts scanning in place, 0 stops it.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool mBegStaticScan(CommandOptions hOpt, short bScan)
        {
            ControlData hCmd = this.mInitCDB((short)TRU_REMOTE_CMDS.STATIONARY_SCAN, hOpt);
            if ((0 != bScan) && !this.isDebugDevice)
            {
                // As in mBegScan: the readers are listening before the remote starts.
                this.StartEP2InThread();
                this.ep2ThreadReadyEvent.WaitOne();
            }
            hCmd.m_Ver = 0;
            return this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT16, BitConverter.GetBytes(bScan)) && this.SendCDB(hCmd);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool mSetScanLzrState(bool bOn, CommandOptions hOpt)
        {
            ControlData hCmd = this.mInitCDB((short)TRU_REMOTE_CMDS.SET_SCAN_LZR_STATE, hOpt);
            hCmd.m_Ver = 0;
            return this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_INT16, BitConverter.GetBytes((short)(bOn ? 1 : 0))) && this.SendCDB(hCmd);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool mMovAbs(double Pos, int reqUOM, CommandOptions hOpt)
        {
            return this.mSendPos((short)MOTOR_CTL.MOV_ABS, Pos, reqUOM, hOpt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool mSetScanBegPosAbs(double Pos, int reqUOM, CommandOptions hOpt)
        {
            return this.mSendPos((short)MOTOR_CTL.SET_SCAN_BEG_ABS, Pos, reqUOM, hOpt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool mSetScanEndPosAbs(double Pos, int reqUOM, CommandOptions hOpt)
        {
            return this.mSendPos((short)MOTOR_CTL.SET_SCAN_END_ABS, Pos, reqUOM, hOpt);
        }

        /// <summary>A motor command with one position, sent in inches; reqUOM is the CUnitConvert.DISTANCE of Pos.</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool mSendPos(short OpCode, double Pos, int reqUOM, CommandOptions hOpt)
        {
            double pos_in;
            using (var convert = new CUnitConvert())
            {
                if (!convert.mConvertDistance(Pos, reqUOM, &pos_in, (int)CUnitConvert.DISTANCE.inch))
                {
                    return false;
                }
            }
            ControlData hCmd = this.mInitCDB(OpCode, hOpt);
            hCmd.m_Ver = 0;
            return this.mAppendPayload(hCmd, TRUL_PAYLD_TYPES.TRUL_DBL, BitConverter.GetBytes(pos_in)) && this.SendCDB(hCmd);
        }
    }
}
