/*
 * Controls USB laser remotes found through the CyUSB library. Static members build a shared list
 * of matching devices, and one of them raises PlugNPlay when a device is removed. Each instance
 * builds control blocks with mInitCDB, hands them to SendCDB, and waits for acknowledgements
 * matched by opcode. mBegScan starts two threads: EP2InThread keeps a ring of isochronous
 * transfers queued on ep2In and queues the good data, and ProcessEP2DataThread feeds that data to
 * the scan builder and raises ScanDataEvent. Reset events coordinate these threads, the
 * acknowledgement handshake and shutdown, while client notifications run as thread-pool work items
 * through eventWorkItem.
 */
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;
    using System.Windows.Forms;
    using Microsoft.VisualC;
    using CyUSB;
    using System.Runtime.CompilerServices;

      internal partial class TruRemoteControl : IDisposable
      {
      /// <summary>
      /// Sets defaults for the shared fields. Each EnumerateDevices call overwrites queueSize and
      /// packetsPerTransfer, and nextUnitIndex keeps counting across enumerations because nothing
      /// shown resets it.
      /// </summary>
      static TruRemoteControl()
      {
        productID = 3;
        vendorID = 8142;
        queueSize = 128;
        packetsPerTransfer = 16;
        nextUnitIndex = 0;
        laserDevices = null;
        cyUSBDeviceList = null;
      }

      /// <summary>
      /// Transfer statistics for the EP2 reader. EP2InThread clears the three ep2 counters before
      /// it queues its transfers, so they describe only the latest acquisition; that thread writes
      /// them without locking.
      /// </summary>
      public long ep2EmptyPackets;
      public long ep2BytesReceived;
      public long ep2PacketFailures;
      public long eepromBytesRead;
      public long eepromBytesWritten;

      /// <summary>
      /// Synchronized makes the add and remove accessors take a lock: on the type for the static
      /// PlugNPlay, and on the instance for the other events.
      /// </summary>
      [method: MethodImpl(MethodImplOptions.Synchronized)]
      public static  event PlugNPlayHandler PlugNPlay;
      [method: MethodImpl(MethodImplOptions.Synchronized)]
      public  event EventHandler TriggerEvent;
      [method: MethodImpl(MethodImplOptions.Synchronized)]
      public  event ScanReceivedHandler ScanDataEvent;
      [method: MethodImpl(MethodImplOptions.Synchronized)]
      public  event ScanCompletedHandler ScanFinishedEvent;
      [method: MethodImpl(MethodImplOptions.Synchronized)]
      public  event NotificationEventHandler NotificationEvent;

      [SpecialName]
      protected static  void raise_PlugNPlay(object device, DeviceMessage eventType)
      {
        // The delegate is copied to a local before the null check, so a subscriber removed on
        // another thread between the check and the call cannot cause a null invocation; the other
        // raise methods and the inline raises below use the same pattern.
        PlugNPlayHandler handler = TruCheckUSB.TruCheckRemote.TruCheckUSBLaser.TruRemoteControl.PlugNPlay;
        if (null != handler)
        {
          handler(device, eventType);
        }
      }

      [SpecialName]
      protected  void raise_TriggerEvent(object sender, EventArgs e)
      {
        EventHandler handler = this.TriggerEvent;
        if (null != handler)
        {
          handler(sender, e);
        }
      }

      [SpecialName]
      protected  void raise_ScanDataEvent(ushort[] scanData, int scanNum, byte scanDir)
      {
        ScanReceivedHandler handler = this.ScanDataEvent;
        if (null != handler)
        {
          handler(scanData, scanNum, scanDir);
        }
      }

      [SpecialName]
      protected  void raise_ScanFinishedEvent(object source)
      {
        ScanCompletedHandler handler = this.ScanFinishedEvent;
        if (null != handler)
        {
          handler(source);
        }
      }

      [SpecialName]
      protected  void raise_NotificationEvent(object source, string message)
      {
        NotificationEventHandler handler = this.NotificationEvent;
        if (null != handler)
        {
          handler(source, message);
        }
      }

      /// <summary>
      /// Exposes the signed unitIndex as ulong. EnumerateDevices assigns it from the static
      /// nextUnitIndex counter, so indices are not reused after CleanUp and a new enumeration.
      /// </summary>
      public  ulong DeviceIndex
      {
        get
        {
          return (ulong) this.unitIndex;
        }
      }

      /// <summary>
      /// For an enumerated device this is filled by mRetrieveID during EnumerateDevices.
      /// </summary>
      public  string DeviceSerial
      {
        get
        {
          return this.unitSerial;
        }
      }

      public  bool IsDebugDevice
      {
          [return: MarshalAs(UnmanagedType.U1)]
          get
        {
          return this.isDebugDevice;
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  override bool Equals(object obj)
      {
        bool flag = false;
        // Two controllers are equal when their wrapped CyUSB devices are equal. A bare
        // CyFX2Device, CyUSBDevice or USBDevice is also accepted and compared with the wrapped
        // device, so ArrayList searches of laserDevices with a raw device can match. The tests use
        // exact GetType equality, so other subclasses of these types compare unequal.
        if ((null != obj) && (obj.GetType() == this.GetType()))
        {
            // Check to see if it is the unique class type
            TruRemoteControl TruRemoteControlDevice = obj as TruRemoteControl;

            CyUSBDevice myUSBDevice = TruRemoteControlDevice.cyUSBDevice;

            flag = this.cyUSBDevice.Equals(myUSBDevice);
        }
        else if  ( (null != obj) &&
                   ( (typeof(CyFX2Device) == obj.GetType()) ||
                      (typeof(CyUSBDevice) == obj.GetType()) ||
                      (typeof(USBDevice) == obj.GetType())
                   )
                 )
                {
            flag = this.cyUSBDevice.Equals(obj);
        }

          // If the param device is not valid, the current object is not equal
        return flag;
      }

      public  int mGetNumberOfScans()
      {
        return this.sBuilder.ScanCount;
      }

      public  void StartEP2InThread()
      {
        // Any running reader and consumer are signalled and joined first, so no old thread touches
        // the queue or the scan builder after NewScan starts a fresh scan.
        if ((null != this.threadEP2In) && this.threadEP2In.IsAlive)
        {
          this.ep2ThreadExitEvent.Set();
          this.threadEP2In.Join();
        }
        if ((null != this.threadProcessScan) && this.threadProcessScan.IsAlive)
        {
          this.ep2DataThreadExitEvent.Set();
          this.threadProcessScan.Join();
        }
      //   NEW SCAN STARTED
        if (null != this.sBuilder)
        {
          this.sBuilder.NewScan();
        }

        // All four handshake events are manual-reset and would still be signalled from the last
        // run, so they are reset before either thread starts. The consumer starts first, and the
        // reader waits on ep2DataThreadReadyEvent before it sets ep2ThreadReadyEvent, so
        // mBegScan's wait ends only when both sides run.
        if (null != this.ep2In)
        {
          this.ep2In.Reset();
          this.ep2ThreadExitEvent.Reset();
          this.ep2ThreadReadyEvent.Reset();
          this.ep2DataThreadExitEvent.Reset();
          this.ep2DataThreadReadyEvent.Reset();

          //   DEPOSIT EP2 BULK XFER DATA INTO CURRENT AS SCAN
          this.threadProcessScan = new Thread(new ThreadStart(this.ProcessEP2DataThread));
          this.threadProcessScan.Name = "TruRemoteControl::ProcessEP2DataThread";
          this.threadProcessScan.IsBackground = true;
          this.threadProcessScan.Start();

          this.threadEP2In = new Thread(new ThreadStart(this.EP2InThread));
          this.threadEP2In.Name = "TruRemoteControl::EP2InThread";
          this.threadEP2In.Priority = ThreadPriority.AboveNormal;
          // The reader is a foreground thread and keeps the process alive until ep2ThreadExitEvent
          // is set, while the consumer is a background thread; AboveNormal priority lets the
          // reader re-queue finished transfers ahead of normal threads.
          this.threadEP2In.IsBackground = false;
          this.threadEP2In.Start();
        }
        else
        {
          // Without ep2In no thread starts, and setting the ready event here keeps mBegScan's
          // WaitOne from blocking forever.
          this.ep2ThreadReadyEvent.Set();
        }
      }

      public  void StopEP2InThread()
      {
        // Only signals the reader and returns without joining it; the reader then aborts ep2In and
        // posts its timing notification, while the consumer runs until ep2DataThreadExitEvent is
        // set.
        this.ep2ThreadExitEvent.Set();
      }

      public  void mSaveDebug(string hStrPath)
      {
        // Writes the builder's scans as a little-endian binary file: an Int32 scan count, then for
        // each scan an Int32 element count followed by its elements. Nothing is written for a null
        // or empty path or when there are no scans, and FileMode.Create overwrites an existing
        // file. mEmulateEP2Rcpt_IOSTREAM reads this layout back as 16-bit values.
        if ((hStrPath != null) && (0 != hStrPath.Length))

        {
          if ((null != this.sBuilder) && (0 < this.sBuilder.ScanCount) )
          {
            var fStream = new FileStream(hStrPath, FileMode.Create);
            var bWrtr = new BinaryWriter(fStream);

            bWrtr.Write(this.sBuilder.ScanCount);

            for (var scanIndex = 0; scanIndex < this.sBuilder.ScanCount; scanIndex++)
            {
              var scan = this.sBuilder.GetScan(scanIndex);
              bWrtr.Write(scan.Length);
              for (var byteIndex = 0; byteIndex < scan.Length; byteIndex++)
              {
                bWrtr.Write(scan[byteIndex]);
              }
            }

            bWrtr.Close();
            fStream.Close();
          }
        }
      }

      /// <summary>
      /// The EEPROM write goes before the FILE_FORMAT file command. The results of both calls are ignored.
      /// </summary>
      public void FormatFileSystem()
      {
            // Each of the 32 bytes holds its index plus 32, so password[0] is 32 and password[31]
            // is 63.
            byte[] password = new byte[32];
            for (var index = 0; index < 32; index++)
            {
                    password[index] = (byte)(index + 32);
            }
            this.mEEPROM_Wrt(1, 0x1000, password, null);
            this.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_FORMAT, null, null);
      }

      [return: MarshalAs(UnmanagedType.U1)]
        public bool mMovBOT(CommandOptions hOpt)
        {
            // The motor commands build a CDB for their opcode with the caller's options, force
            // version 0 and send it. retryCnt starts at 1, so the body runs at most once and the
            // result is that single SendCDB outcome, or false when no CDB was built.
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_BOT, hOpt);
            if (null == hCmd)
            {
                  break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            --retryCnt;
         }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mMovEOT(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_EOT, hOpt);
            if (null == hCmd)
            {
                  break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mMovBOS(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_BOS, hOpt);
            if (null == hCmd)
            {
                  break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            // After a successful send with the ack flag 8, which mInitCDB sets for m_bAck,
            // bosSyncEvent is reset and stays unsignalled until it is set again; in the shown code
            // that happens only in SendBytes's emulated path and in mnDispose.
            if (flag && (hCmd.m_Flags & 8) != 0)
            {
               this.bosSyncEvent.Reset();
            }
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mMovEOS(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_EOS, hOpt);
            if (null == hCmd)
            {
                  break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mMovHome(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_HOME, hOpt);
            if (null == hCmd)
            {
                  break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mMovNegLmt(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)MOTOR_CTL.MOV_NEG_LMT, hOpt);
            if (null == hCmd)
            {
              break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mAbort(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)TRU_REMOTE_CMDS.ABORT, hOpt);
            if (null == hCmd)
            {
              break;
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);

            // The EP2 reader is told to stop whether or not the abort was sent; it then aborts
            // ep2In and posts a notification that carries the elapsed acquisition time.
            this.ep2ThreadExitEvent.Set();

            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mBegScan(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            ControlData hCmd;
            var flag = false;
          while (retryCnt > 0)
          {
            hCmd = this.mInitCDB((short)TRU_REMOTE_CMDS.SYMBOL_SCAN, hOpt);
            if (null == hCmd)
            {
              break;
            }
            // For a debug device no EP2 threads are started and nothing waits here before the
            // command goes out.
            if (!this.isDebugDevice)
            {
               this.StartEP2InThread();
               // Blocks until the transfers are queued and the consumer is listening, or the reader
               // cannot start. Only then is
               // begin-scan (opcode 6) sent, so the first scan data has somewhere to go.
               this.ep2ThreadReadyEvent.WaitOne();
            }
            hCmd.m_Ver = 0;
            flag = this.SendCDB(hCmd);
            // Resetting cdbSyncEvent after the send leaves it unsignalled, undoing the Set that
            // SendBytes performs on the emulated path; WaitForOpCodeAck resets it again before it
            // waits.
            this.cdbSyncEvent.Reset();
            --retryCnt;
          }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mDefScanBegPos(CommandOptions hOpt)
      {
            // Sends the DEF_SCAN_BEG motor command at most once, like the mMov methods, and
            // returns the SendCDB result.
            var flag = false;
            using (var convert = new CUnitConvert())
            {
                var retryCnt = (short) 1;
                while (retryCnt > 0)
                {
                    var data = this.mInitCDB((short)MOTOR_CTL.DEF_SCAN_BEG, hOpt);
                    if (null == data)
                    {
                        break;
                    }
                    data.m_Ver = 0;
                    flag = this.SendCDB(data);
                    --retryCnt;
                }
            }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
        public bool mDefScanEndPos(CommandOptions hOpt)
        {
            var flag = false;
            using (var convert = new CUnitConvert())
            {
                var retryCnt = (short) 1;
                while (retryCnt > 0)
                {
                    var data = this.mInitCDB((short)MOTOR_CTL.DEF_SCAN_END, hOpt);
                    if (null == data)
                    {
                        break;
                    }
                    data.m_Ver = 0;
                    flag = this.SendCDB(data);
                    --retryCnt;
                }
            }
          return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public  bool mRetrieveDeltaSOSArray()
      {
        // The wait for the REQUEST_SOS_DELTA acknowledgement, up to 4 s, happens only when the
        // request was sent.
        if (this.mRequestDeltaSOSArray(null))
        {
          this.WaitForOpCodeAck((short)TRU_REMOTE_REQ.REQUEST_SOS_DELTA);
        }
        return false;
      }

      public  void mSetupPrgrmrDebug(Stream debugStream)
      {
        // Switches SendBytes to its emulated path and stores the stream that
        // mEmulateEP2Rcpt_IOSTREAM replays on each begin-scan; the stream must be positioned at
        // the start of data in mSaveDebug's layout.
        this.ep2DataSource = EP2DATASRC.IOSTREAM;
        this.ep2DebugStream = debugStream;
      }

      public  double mRetrieveID(ref string hStr)
      {
        // Returns the cached identity only when every field looks populated: assembly, carriage
        // and main board numbers each between 1 and 9998 (0 < n < 0x270f), a nonzero unique ID, a
        // non-empty serial, and a 24-character unique-ID string that does not start with '.'.
        // Otherwise it asks the remote again.
        if (null != this.rConfig)
        {
          if (null != this.rConfig.m_hID)
          {
            if ((0 < this.rConfig.m_hID.m_Assy) && ( this.rConfig.m_hID.m_Assy < 0x270f))
            {
              if ((0 < this.rConfig.m_hID.m_CarriagePca) && (this.rConfig.m_hID.m_CarriagePca < 0x270f))
            {
              if ((0 < this.rConfig.m_hID.m_MainPca) && ( this.rConfig.m_hID.m_MainPca < 0x270f) && ( 0.0 != this.rConfig.m_hID.m_unique_id) && ( 0 != this.rConfig.m_hID.m_hStrSN.Length) && ( 0x18 == this.rConfig.m_hID.m_hStrUniqueID.Length) && ( '.' != this.rConfig.m_hID.m_hStrUniqueID[0]))
              {
                    // A non-empty previous-acquisition description is copied into
                    // rConfig.m_hStrNotifyMsg before the cached ID is returned.
                    if ((null != this.rConfig.m_hID) && (null != this.rConfig.m_hID.m_hStrPrvAcqDesc) && (0 != this.rConfig.m_hID.m_hStrPrvAcqDesc.Length) )
                  {
                    this.rConfig.m_hStrNotifyMsg = this.rConfig.m_hID.m_hStrPrvAcqDesc;
                  }
                  // On this cached path hStr gets the stored string as it is, without the dot
                  // removal that mRetrieveIdMetrics applies.
                  hStr = this.rConfig.m_hID.m_hStrUniqueID;
                  return this.rConfig.m_hID.m_unique_id;
                }
              }
            }
          }
        }
        // Live fallback; the result is 0.0 when neither the answer nor rConfig supplies an ID.
        ConfigMetrics metrics = this.mRetrieveIdMetrics(ref hStr);
        if (null != metrics)
        {
          return metrics.m_unique_id;
        }
        return 0.0;
      }


      public  double mGetScanPos(int ScanIndx, int reqUOM)
      {
        double MaxValue = double.MaxValue;

        using (new CUnitConvert())
        {
        }
          return MaxValue;
      }

      public  MotorMetrics mRetrieveMtrMetrics()
      {
        // Requests motion metrics and waits up to 4 s for their acknowledgement, then returns
        // rConfig.m_hMtrCfg as it stands, or null without rConfig; a timeout is not reported, so
        // the value can predate the request.
        MotorMetrics mtrCfg = null;
        if (this.mRequestMotionMetrics(null))
        {
          this.WaitForOpCodeAck((short)TRU_REMOTE_REQ.REQUEST_MOTION_METRICS);
        }
        if (null == mtrCfg)
        {
          if ((null != this.rConfig) && (null != this.rConfig.m_hMtrCfg))
          {
            mtrCfg = this.rConfig.m_hMtrCfg;
          }
        }
        return mtrCfg;
      }

      public  ConfigMetrics mRetrieveIdMetrics(ref string hStr)
      {
        // Same pattern for the ID: the returned object is whatever rConfig.m_hID holds after the
        // wait, which may be null.
        ConfigMetrics identCfg = null;
        if (this.mRequestIdMetrics(null))
        {
          this.WaitForOpCodeAck((short)TRU_REMOTE_REQ.REQUEST_ID);
        }
        if (null == identCfg)
        {
          if (null != this.rConfig)
          {
            identCfg = this.rConfig.m_hID;
          }
        }
        hStr = "Unique ID Unavailable";
        string uniqueId;
        // hStr keeps the unavailable message unless an ID string exists; each '.' is then removed,
        // so "12.34" becomes "1234".
        if (null != identCfg)
        {
          uniqueId = identCfg.m_hStrUniqueID;
          if (null != uniqueId)
          {
              // The ID Displayed is no longer Dotted
              hStr = uniqueId.Replace(".", "");
          }
        }
        return identCfg;
      }


      public  RemoteConfiguration mRetrieveCfgMetrics()
      {
        // Returns rConfig whether or not the acknowledgement arrived within the 4 s wait, so the
        // result can be null or left from an earlier answer.
        if (this.mRequestConfigMetrics(null))
        {
          this.WaitForOpCodeAck((short)TRU_REMOTE_REQ.REQUEST_CONFIG_METRICS);
        }
        return this.rConfig;
      }

      private void EP2InThread()
      {
        // Owns ep2In while a scan runs. It keeps queueSize transfers outstanding, handles them in
        // the order they were queued, packs the payload of each good packet into one contiguous
        // buffer, and enqueues that buffer on ep2XferBufs for ProcessEP2DataThread. xferData is
        // sized to one transfer, which bounds the bytes copied per completion.
        int index = 0;
        int xferSize = 0;
        int copiedBytes = 0;
        int num3 = 0;
        bool threadExiting = false;
        EPInThreadData epInThreadData1;
        WorkItemState ScanCompletedState;
        string scanTime;
        ISO_PKT_INFO[] isoPktInfos;
        WaitHandle[] handles = new WaitHandle[2];
        handles[0] = this.ep2ThreadExitEvent;
        handles[1] = null;
        byte[] xferData = new byte[this.ep2ThreadData.bufferSize];

          try
        {
            EPInThreadData epInThreadData = this.ep2ThreadData;
            if ((null != epInThreadData) && epInThreadData.success)
            {
                    this.ep2EmptyPackets = 0;
                    this.ep2BytesReceived = 0;
                    this.ep2PacketFailures = 0;
                    this.ep2In.XferSize = epInThreadData.bufferSize;
                    num3 = 0;
                    // Primes the ring: slot i uses cmdBufs[i], xferBufs[i] and ovLaps[i], and
                    // xferSize is reset to bufferSize before each BeginDataXfer because that call
                    // takes it by reference.
                    while (num3 < (this.ep2ThreadData.queueSize))
                    {
                        epInThreadData1 = this.ep2ThreadData;
                        xferSize = epInThreadData1.bufferSize;
                        this.ep2In.BeginDataXfer(ref epInThreadData1.cmdBufs[num3], ref epInThreadData1.xferBufs[num3], ref xferSize, ref epInThreadData1.ovLaps[num3]);

                        num3++;
                    }
                    Stopwatch scanTimer = this.scanAcquireTimer;

                    if (scanTimer is IDisposable) { (scanTimer as IDisposable).Dispose(); }
                    // The previous Stopwatch is replaced, so the time reported at exit counts only
                    // this acquisition, from the moment all transfers are queued.
                    this.scanAcquireTimer = Stopwatch.StartNew();

                    // Waits until the consumer is running, then releases mBegScan; begin-scan goes
                    // out only after this, so data cannot arrive before the consumer listens.
                    this.ep2DataThreadReadyEvent.WaitOne();
                    this.ep2ThreadReadyEvent.Set();

                    while (!threadExiting)
                    {
                        // Pairs the completion event of slot index with the exit event. WaitAny
                        // returns the lowest signalled index, so an exit request wins over a
                        // finished transfer.
                        handles[1] = (this.ep2ThreadData.hEvents[index]);
                        switch (WaitHandle.WaitAny(handles))
                        {
                            case 0:
                                // On exit the timer stops and ep2In is aborted, cancelling
                                // outstanding transfers; buffers already queued stay for the
                                // consumer.
                                threadExiting = true;
                                this.scanAcquireTimer.Stop();
                                this.ep2In.Abort();
                                break;

                            case 1:
                                epInThreadData1 = this.ep2ThreadData;
                                if (this.ep2In.FinishDataXfer(ref epInThreadData1.cmdBufs[index], ref epInThreadData1.xferBufs[index], ref xferSize, ref epInThreadData1.ovLaps[index], ref epInThreadData1.isoPktBufs[index]))
                                {
                                    num3 = 0;
                                    copiedBytes = 0;
                                    // Walks the packet results of this transfer. Packet n's data
                                    // starts at n times MaxPktSize, so with MaxPktSize 1024 packet
                                    // 2 starts at byte 2048. Good non-empty packets are packed
                                    // back to back: if packets 0 and 2 carry 100 and 200 bytes and
                                    // packet 1 is empty, copiedBytes ends at 300 and
                                    // ep2EmptyPackets grows by 1.
                                    while (num3 < this.ep2ThreadData.isoPktBufs[index].Length)
                                    {
                                        isoPktInfos = this.ep2ThreadData.isoPktBufs[index];
                                        ISO_PKT_INFO isoPkt = isoPktInfos[num3];
                                        if (isoPkt.Status == 0)
                                        {
                                            uint bytes = isoPkt.Length;
                                            if (0 != bytes)
                                            {
                                                Array.Copy(this.ep2ThreadData.xferBufs[index], this.ep2In.MaxPktSize * num3, xferData, copiedBytes, (int) bytes);
                                                copiedBytes += (int) bytes;
                                                this.ep2BytesReceived += bytes;
                                            }
                                            else
                                            {
                                                this.ep2EmptyPackets += 1;
                                            }
                                        }
                                        else
                                        {
                                            this.ep2PacketFailures += 1;
                                        }
                                        isoPkt.@Length = 0;
                                        num3++;
                                        continue;
                                    }
                                    // A fresh array of exactly copiedBytes is queued, so the
                                    // consumer gets its own copy while xferData is reused. A
                                    // transfer with no good data queues nothing and sends no
                                    // signal.
                                    if (0 < copiedBytes)
                                    {
                                        byte[] packet = new byte[copiedBytes];

                                        Array.Copy(xferData, packet, copiedBytes);
                                        this.ep2XferBufs.Enqueue(packet);
                                        this.ep2DataReadyEvent.Set();
                                    }
                                }
                                else
                                {
                                    // A failed FinishDataXfer counts as one failure, however many
                                    // packets it held.
                                    this.ep2PacketFailures += 1;
                                }
                                // The slot is re-queued whether or not the transfer succeeded,
                                // which keeps queueSize transfers outstanding; index then wraps,
                                // so with queueSize 48 slot 47 is followed by slot 0.
                                epInThreadData = this.ep2ThreadData;
                                xferSize = epInThreadData.bufferSize;
                                this.ep2In.BeginDataXfer(ref epInThreadData.cmdBufs[index], ref epInThreadData.xferBufs[index], ref xferSize, ref epInThreadData.ovLaps[index]);
                                index++;
                                if (index == this.ep2ThreadData.queueSize)
                                {
                                    index = 0;
                                }
                                break;
                        }
                        continue;
                    }
            }
            else
            {
                MessageBox.Show("Unable to acquire event handle", "Error");
            }
          }
        finally
        {
            // Runs on every way out of the thread, including the unusable-data path, so mBegScan's
            // wait is released. The elapsed milliseconds are posted as the message of a
            // NotificationEvent work item.
            this.ep2ThreadReadyEvent.Set();
            long time = this.scanAcquireTimer.ElapsedMilliseconds;
            scanTime = time.ToString();

            ScanCompletedState = new WorkItemState(WorkItemType.NotificationEvent, null, scanTime);
            ThreadPool.QueueUserWorkItem(this.eventWorkItem, ScanCompletedState);
        }
      }
      /// <summary>
      /// Reads the remote's answers and events from ep1In and hands each to mRcvdCDB, until
      /// ep1ThreadExitEvent is set.
      /// </summary>
      private void ProcessEP1DataThread()
      {
        var hBuf = new byte[4096];
        // The exit event is polled with a zero timeout between reads, so a stop request takes
        // effect only after the current XferData call returns.
        while (!this.ep1ThreadExitEvent.WaitOne(0))
        {
          // len is reset to the buffer size on each pass because XferData replaces it with the
          // count received.
          var len = hBuf.Length;
          if (this.ep1In.XferData(ref hBuf, ref len) && (0 < len))
          {
            this.mRcvdCDB(hBuf, len);
          }
        }
      }

      private void ProcessEP2DataThread()
      {
        // Consumer side of EP2. After signalling that it is ready, it runs while WaitAny reports
        // the data-ready event (index 1), and the exit event (index 0) ends it. ep2DataReadyEvent
        // is auto-reset, so several enqueues can collapse into one wake-up, which is why each
        // wake-up drains the whole queue.
        var handles = new WaitHandle[2];
        handles[0] = this.ep2DataThreadExitEvent;
        handles[1] = this.ep2DataReadyEvent;
        this.ep2DataThreadReadyEvent.Set();
        while (1 == WaitHandle.WaitAny(handles))
        {
          if (0 < this.ep2XferBufs.Count)
          {
            do
            {
              var rawBuffer = (byte[])this.ep2XferBufs.Dequeue();
              // When ProcessBuffer returns an array, ScanDataEvent receives it on this thread
              // together with the builder's ScanCount and ScanDirection, both read right after
              // that buffer was processed.
              var scanArray = this.sBuilder.ProcessBuffer(rawBuffer, rawBuffer.Length);
              if (null != scanArray)
              {
                  var localScanReceivedHandler = this.ScanDataEvent;
                  if (null != localScanReceivedHandler)
                  {
                      var scanIndex = this.sBuilder.ScanCount;
                      var scanDirection = this.sBuilder.ScanDirection;
                      localScanReceivedHandler(scanArray, scanIndex, scanDirection);
                  }
              }
            }
            while (0 < this.ep2XferBufs.Count);
          }
        }
      }

      private void ExternalEventsWorkItem(object state)
      {
        // Runs the WorkItemState values posted to the thread pool. TriggerEvent gets the item's
        // source with null EventArgs, and NotificationEvent gets the source and the message.
        var cmdOpts = new CommandOptions();

        switch (((WorkItemState)state).wiType)
        {
          case WorkItemType.TriggerEvent:
            var localTriggerEvent = this.TriggerEvent;
            if (null != localTriggerEvent)
            {
              localTriggerEvent(((WorkItemState)state).wiSource, null);
            }
            break;

          case WorkItemType.ScanCompletedEvent:
            // On scan completion the motor is sent to BOS with an ack request, then the queue is
            // polled every 500 ms until it is empty. Only then is the consumer stopped and
            // ScanFinishedEvent raised, so queued buffers reach ScanDataEvent before clients are
            // told the scan ended.
            cmdOpts.m_bAck = true;
            this.mMovBOS(cmdOpts);
            if (0 != this.ep2XferBufs.Count)
            {
              while (0 != this.ep2XferBufs.Count)
              {
                Thread.Sleep(500);
              }
            }
            this.ep2DataThreadExitEvent.Set();
            var localScanCompletedEvent = this.ScanFinishedEvent;
            if (null != localScanCompletedEvent)
            {
              localScanCompletedEvent(((WorkItemState)state).wiSource);
            }
            break;

          case WorkItemType.NotificationEvent:
            var localNotificationEvent = this.NotificationEvent;
            if (null != localNotificationEvent)
            {
              localNotificationEvent(((WorkItemState)state).wiSource, ((WorkItemState)state).wiMessage);
            }
            break;
        }
        if (cmdOpts is IDisposable) { (cmdOpts as IDisposable).Dispose(); }

        if (state is IDisposable) { (state as IDisposable).Dispose(); }
      }

      private void SetOpCodeAck(short opCode)
      {
        // Releases WaitForOpCodeAck only when the given opcode is the one awaited, and clears
        // opCodeToWaitFor to -1, so a second acknowledgement for the same opcode does nothing.
        // Debug devices are ignored.
        if (!this.isDebugDevice)
        {
          var localCdbSyncEvent = this.cdbSyncEvent;
          if ((null != localCdbSyncEvent) && (this.opCodeToWaitFor == opCode))
          {
            this.opCodeToWaitFor = -1;
            localCdbSyncEvent.Set();
          }
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool WaitForOpCodeAck(short opCode)
      {
        // Records the awaited opcode, then blocks on cdbSyncEvent for up to 4000 ms. On a timeout
        // it sets the event itself, leaving it signalled, and returns false. Debug devices return
        // true at once without waiting.
        var flag = true;
        this.opCodeToWaitFor = opCode;
        if (!this.isDebugDevice)
        {
          this.cdbSyncEvent.Reset();
          flag = this.cdbSyncEvent.WaitOne(4000);
          if (!flag)
          {
            this.cdbSyncEvent.Set();
          }
        }
        return flag;
      }

      private void SendNotification(object source, string message)
      {
        // Posting the message as a work item runs client handlers on a pool thread instead of the
        // caller's thread.
        var wiState = new WorkItemState(WorkItemType.NotificationEvent, source, message);
        ThreadPool.QueueUserWorkItem(this.eventWorkItem, wiState);
      }

      private void CDBSendTimer_Elapsed(object source, ElapsedEventArgs e)
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mEmulateEP2Rcpt()
      {
        // Only the I/O-stream source is emulated; any other source returns false and produces no
        // data.
        bool retVal = false;
        if (this.ep2DataSource == EP2DATASRC.IOSTREAM)
        {
          retVal = this.mEmulateEP2Rcpt_IOSTREAM();
        }
        return retVal;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mEmulateEP2Rcpt_IOSTREAM()
      {
        // Replays data in mSaveDebug's layout. Each scan goes straight to ScanDataEvent on the
        // calling thread with its index and a direction taken from the low bit of its last value,
        // so a last value of 0x0103 gives direction 1. The stream position is then restored, so
        // the next begin-scan replays the same data, and a ScanCompletedEvent item is queued. The
        // method returns false in every case.
        if (null != this.ep2DebugStream)
        {
          var position = this.ep2DebugStream.Position;
          var br = new BinaryReader(this.ep2DebugStream);
          if (null != br)
          {
            var scanCount = br.ReadInt32();
            for (var scanIndex = 0; scanIndex < scanCount; scanIndex++)
            {
              var packetCnt = br.ReadInt32();
              var recoveredData = new ushort[packetCnt];
              for (var packetIndex = 0; packetIndex < packetCnt; packetIndex++)
              {
                recoveredData[packetIndex] = (ushort)br.ReadInt16();
              }
              var localScanReceivedHandler = this.ScanDataEvent;
              if (null != localScanReceivedHandler)
              {
                localScanReceivedHandler(recoveredData, scanIndex, (byte)( (recoveredData[recoveredData.Length - 1] & 1)));
              }
            }
            this.ep2DebugStream.Seek(position, SeekOrigin.Begin);
            Object ScanCompletedState = new WorkItemState(WorkItemType.ScanCompletedEvent, this);
            ThreadPool.QueueUserWorkItem(this.eventWorkItem, ScanCompletedState);
          }
        }
        return false;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool SendBytes(byte[] hXmitByteArray, ControlData currentCDB)
      {
        bool flag = false;
        int xferLength = hXmitByteArray.Length;
        try
        {
          // With the remote hardware as source the bytes go out on ep1Out. If ep1Out is null, the
          // call falls through to the emulated path below.
          if (this.ep2DataSource == EP2DATASRC.TRU_RMT_HDW)
          {
            if (null != this.ep1Out)
            {
              return this.ep1Out.XferData(ref hXmitByteArray, ref xferLength);
            }
          }
          // On the emulated path no device sends acknowledgements, so both sync events are set
          // here to release anything waiting on them.
          if (!this.bosSyncEvent.WaitOne(0))
          {
            this.bosSyncEvent.Set();
          }
          if (!this.cdbSyncEvent.WaitOne(0))
          {
            this.cdbSyncEvent.Set();
          }
          // Begin-scan (SYMBOL_SCAN) replays the debug stream in place of live EP2 data.
          if ((short)TRU_REMOTE_CMDS.SYMBOL_SCAN == currentCDB.m_OpCode)
          {
            this.mEmulateEP2Rcpt();
          }
          flag = true;
        }
        catch (Exception ex)
        {
            if (ex is IDisposable){ (ex as IDisposable).Dispose();}

            flag = false;
        }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRequestConfigMetrics(CommandOptions hOpt)
      {
        ControlData data;
            var retryCnt = (short) 1;
            bool flag = false;
        while (retryCnt > 0)
        {
          // Requests are sent at most once like the motor commands, but bit 4, which mInitCDB sets
          // for m_bImmed, is cleared, so a request never carries the immediate flag even when the
          // options ask for it.
          data = this.mInitCDB((short)TRU_REMOTE_REQ.REQUEST_CONFIG_METRICS, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Flags = data.m_Flags & ~4;
          data.m_Ver = 0;
          flag = this.SendCDB( data);
          --retryCnt;
        }

        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRequestMotionMetrics(CommandOptions hOpt)
      {
        ControlData data;
            var retryCnt = (short) 1;
        bool flag = false;
        while (retryCnt > 0)
        {
          data = this.mInitCDB((short)TRU_REMOTE_REQ.REQUEST_MOTION_METRICS, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Flags = data.m_Flags & ~4;
          data.m_Ver = 0;
          flag = this.SendCDB(data);
          --retryCnt;
        }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRequestIdMetrics(CommandOptions hOpt)
      {
        ControlData data;
            var retryCnt = (short) 1;
        bool flag =   false;
        while (retryCnt > 0)
        {
          data = this.mInitCDB((short)TRU_REMOTE_REQ.REQUEST_ID, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Flags = data.m_Flags & ~4;
          data.m_Ver = 0;
          flag = this.SendCDB( data);
          --retryCnt;
        }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRequestCurPos(CommandOptions hOpt)
      {
        ControlData data;
            var retryCnt = (short) 1;
        bool flag =  false;
        while (retryCnt > 0)
        {
          data = this.mInitCDB((short)TRU_REMOTE_REQ.REQUEST_CUR_POS, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Flags = data.m_Flags & ~4;
          data.m_Ver = 0;
          flag = this.SendCDB(data);
          --retryCnt;
        }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRequestDeltaSOSArray(CommandOptions hOpt)
      {
            var retryCnt = (short) 1;
            bool flag = false;
        while (retryCnt > 0)
        {
          var data = this.mInitCDB((short)TRU_REMOTE_REQ.REQUEST_SOS_DELTA, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Flags = data.m_Flags & ~4;
          data.m_Ver = 0;
          flag = this.SendCDB(data);
          --retryCnt;
          }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRcvdRequestArrayDeltaSOS(ControlData hCDB)
      {
        return false;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private unsafe bool mAppendPayload(ControlData CDB, string hStr)
      {
        short index;
        byte* hCurPos;
        bool flag = false;

        // Copies the string into a zero-terminated unmanaged buffer of length plus one and passes
        // it to mProcessXmitPayload, freeing it afterwards; "AB" becomes the bytes 65, 66, 0 with
        // a count of 3. Convert.ToByte throws OverflowException for a character above 255, and a
        // null or empty string returns false without allocating.
        if ((null != hStr) && (0 != hStr.Length))
        {
          hCurPos = (byte*) Marshal.AllocHGlobal(hStr.Length + 1);
          if (null != hCurPos)
          {
            for (index = 0; index < hStr.Length; index = (short) (index + 1))
            {
              hCurPos[index] = Convert.ToByte(hStr[index]);
            }
            hCurPos[index] = 0;
            flag = this.mProcessXmitPayload( CDB, 4, hCurPos, (short) (hStr.Length + 1));
            Marshal.FreeHGlobal((IntPtr) hCurPos);
          }
        }
        return flag;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      private bool mRemoteSerialize(CommandOptions hOpt)
      {
        ControlData data;
            var retryCnt = (short) 1;
        bool flag = false;
        while (0 < retryCnt)
        {
          // Sends EEPROM_SERIALIZE at most once, keeping whatever flags the options produced.
          data = this.mInitCDB((short)TRUL_EEPROM_OPTS.EEPROM_SERIALIZE, hOpt);
          if (null == data)
          {
            break;
          }
          data.m_Ver = 0;
          flag = this.SendCDB(data);
          --retryCnt;
        }
        return flag;
      }

      private ControlData mInitCDB(short OpCode, CommandOptions hOpt)
      {
            // Builds a CDB stamped with the current UTC Modified Julian Date. A negative opcode
            // becomes 0x7fff. Without options the flags are 0 and the command runs once; with
            // options, the repeat count, loop delay and transmit timeout are copied over. If the
            // date call returns double.MaxValue, the fields keep the values the constructor gave
            // them.
            var controlData = new ControlData();
            var ModJulianDate = new JulianDate().mGetModJulianDate(DateTime.UtcNow);
            if (double.MaxValue != ModJulianDate)
            {
                controlData.m_OpCode = 0x7fff;
                if (0 <= OpCode)
                {
                    controlData.m_OpCode = OpCode;
                }
                controlData.m_UTC_JD = ModJulianDate;
                controlData.m_Flags = 0;
                controlData.m_rptCmdLoopCnt = 1;
                controlData.m_Ver = 0;
                controlData.m_hPayLoad = null;
                controlData.m_PayLoadByteIndex = 0;
                controlData.m_PayLoadItemIndex = 0;
                controlData.m_PayLoadByteCnt = 0;
                controlData.m_xmitTimeout_mSec = 0;
                if (null != hOpt)
                {
                    if (hOpt.m_bAck)
                    {
                        // The ack bit is assigned first and the others are ORed on. For example,
                        // ack plus immediate gives 12, and with m_bRalmevioMfg added it gives
                        // 0x8000000C.
                        controlData.m_Flags = 8;
                    }
                    if (hOpt.m_bImmed)
                    {
                        controlData.m_Flags = controlData.m_Flags | 4;
                    }
                    if (hOpt.m_bRalmevioMfg)
                    {
                        controlData.m_Flags = controlData.m_Flags | unchecked((int)0x80000000);
                    }
                    controlData.m_rptCmdLoopCnt = hOpt.m_repeat;
                    controlData.m_loopDly_mSec = hOpt.m_repeatDly_mSec;
                    controlData.m_xmitTimeout_mSec = hOpt.m_xmitTimeout_mSec;
                }
            }
            return controlData;
        }

        public  static int NumberOfDevices
        {
            // Counts laserDevices, placeholder included, so it is 0 only before the first
            // enumeration, after CleanUp, or when only other USB devices were found.
            get
            {
                int retVal;
                if (laserDevices != null)
                {
                    retVal = laserDevices.Count;
                }
                else
                {
                    retVal = 0;
                }
                return retVal;
            }
        }

        public  static int EnumerateDevices()
        {
            // Rebuilds the device list from scratch: earlier instances are disposed through
            // CleanUp, a new USBDeviceList is opened with attach and removal handlers, and each
            // device matching the vendor and product IDs is wrapped, numbered and asked for its
            // ID. An empty list gets one placeholder built from null; a list that holds only other
            // devices adds nothing and returns 0.
            TruRemoteControl item;

            var objVersion = Environment.OSVersion;

            // Operating system major version 6 uses 48 transfers of 48 packets; any other version
            // uses 128 transfers of 16 packets. Both values are set before any instance is built
            // below.
            if ((objVersion.Platform == PlatformID.Win32NT) && (6 == objVersion.Version.Major))
            {
                queueSize = 48;
                packetsPerTransfer = 48;
            }else
            {
                queueSize = 128;
                packetsPerTransfer = 16;
            }
            if (null != cyUSBDeviceList)
            {
                CleanUp();
            }
            laserDevices = new ArrayList();
            cyUSBDeviceList = new USBDeviceList(1);
            cyUSBDeviceList.DeviceRemoved += new EventHandler(CyUSBDevice_DeviceRemoved);
            cyUSBDeviceList.DeviceAttached += new EventHandler(CyUSBDevice_DeviceAttached);

            if (0 != cyUSBDeviceList.Count)
            {
                foreach (CyUSBDevice current in cyUSBDeviceList)
                {
                    if ((8142 == current.VendorID) && (3 == current.ProductID))
                    {
                        item = new TruRemoteControl(current)
                        {
                            unitIndex = nextUnitIndex
                        };
                        nextUnitIndex += 1;
                        // mRetrieveID may send an ID request and wait up to 4 s for it, so
                        // enumeration takes longer with each device.
                        item.mRetrieveID(ref item.unitSerial);
                        laserDevices.Add(item);
                    }
                }
            }
            else
            {
                laserDevices.Add(new TruRemoteControl(null));
            }
            return laserDevices.Count;
        }

        public  static void CleanUp()
        {
          // Turns each device's scan laser off before disposing it, then empties laserDevices and
          // disposes the CyUSB list; EnumerateDevices replaces both static references.
          if (null != laserDevices)
          {
            foreach (TruRemoteControl current in laserDevices)
            {
                current.mSetScanLzrState(false, null);

                if (null != current) { current.Dispose(); }
            }
            laserDevices.Clear();

            var ld = laserDevices;
            if (ld is IDisposable) { (ld as IDisposable).Dispose(); }
          }
          if (null != cyUSBDeviceList)
          {
            var cdl = cyUSBDeviceList;
            if (cdl is IDisposable) { (cdl as IDisposable).Dispose(); }
          }
        }

        public  static TruRemoteControl GetDevice(int index)
        {
            // Returns null before enumeration or for an index at or past Count; a negative index
            // reaches the ArrayList indexer, which throws ArgumentOutOfRangeException.
            TruRemoteControl retVal = null;
            if ((null != laserDevices) && (index < laserDevices.Count))
            {
                retVal = laserDevices[index] as TruRemoteControl;
            }
            return retVal;
        }

        // * DESCRIPTION:	Call-Back occurs when Laser USBCy Receives a 'Device Attached'
        // *					Windows API Notification

        private static void CyUSBDevice_DeviceAttached(object sender, EventArgs e)
        {
        }

        // * DESCRIPTION:	Call-Back occurs when Laser USBCy Receives a 'Device Removed'
        // *					Windows API Notification

        private static void CyUSBDevice_DeviceRemoved(object sender, EventArgs e)
        {
            USBEventArgs kaArgs = e as USBEventArgs;

            // Only removals that match the vendor and product IDs used in EnumerateDevices reach
            // PlugNPlay, with a null device; laserDevices is left unchanged here.
            if ((8142 == kaArgs.VendorID) && (3 == kaArgs.ProductID))
            {
                // Tell the PlugNPlay Client that the Spectrometer device has been removed
                PlugNPlayHandler handler = PlugNPlay;
                if (null != handler)
                {
                    handler(null, DeviceMessage.Removed);
                }
            }
        }

        private static void PNPEventCallback(IntPtr pnpEvent, IntPtr hRemovedDevice)
        {
        }

        private void mnDispose()
        {
            // Every event is set first, so a thread blocked on any of them can reach its exit
            // check. The EP1 and EP2 reader threads are then joined before the events are closed,
            // so neither is left waiting on a closed handle. The transfer ring and the other owned
            // objects are released last.
            this.bosSyncEvent.Set();
            this.cdbSyncEvent.Set();
            this.ep1DataReadyEvent.Set();
            this.ep2DataReadyEvent.Set();
            this.ep1ThreadExitEvent.Set();
            this.ep2ThreadExitEvent.Set();
            this.ep2ThreadReadyEvent.Set();
            this.ep2DataThreadExitEvent.Set();
            this.ep2DataThreadReadyEvent.Set();
            if ((null != this.threadEP1In) && this.threadEP1In.IsAlive)
            {
                this.threadEP1In.Join();
            }
            if ((null != this.threadEP2In) && this.threadEP2In.IsAlive)
            {
                this.threadEP2In.Join();
            }
            this.bosSyncEvent.Close();
            this.cdbSyncEvent.Close();
            this.ep1DataReadyEvent.Close();
            this.ep2DataReadyEvent.Close();
            this.ep1ThreadExitEvent.Close();
            this.ep2ThreadExitEvent.Close();
            this.ep2ThreadReadyEvent.Close();
            this.ep2DataThreadExitEvent.Close();
            this.ep2DataThreadReadyEvent.Close();
            if (null != this.ep2ThreadData)
            {
                this.ep2ThreadData.Dispose();
            }
            var rc = this.rConfig; if (rc is IDisposable) { (rc as IDisposable).Dispose(); }
            var sb = this.sBuilder; if (sb is IDisposable) { (sb as IDisposable).Dispose(); }
            var rq = this.ep1XferBufs; if (rq is IDisposable) { (rq as IDisposable).Dispose(); }
            var ar = this.ep2XferBufs; if (ar is IDisposable) { (ar as IDisposable).Dispose(); }
            
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
          // The finally disposes m_TruLaserFS even if mnDispose throws; nothing is released when
          // disposing is false.
          if (disposing)
          {
            try
            {
              this.mnDispose();
            }
            finally
            {
              this.m_TruLaserFS.Dispose();
            }
          }
        }

        public  void Dispose()
        {
          this.Dispose(true);
          GC.SuppressFinalize(this);
        }

        private bool isDebugDevice;
        private long unitIndex;
        private int scansToExpect;
        /// <summary>
        /// Opcode that WaitForOpCodeAck is waiting for; SetOpCodeAck sets it to -1 once it is
        /// matched.
        /// </summary>
        private short opCodeToWaitFor;
        private string unitSerial;
        /// <summary>
        /// Chooses between ep1Out and the emulated path in SendBytes; mSetupPrgrmrDebug sets it to
        /// IOSTREAM.
        /// </summary>
        private EP2DATASRC ep2DataSource;
        /// <summary>
        /// Per-slot command buffers, transfer buffers, overlapped structures, packet results and
        /// completion events for the EP2 ring, indexed 0 to queueSize - 1.
        /// </summary>
        private EPInThreadData ep2ThreadData;
        private static int queueSize;
        private CyUSBDevice cyUSBDevice;
        private CyIsocEndPoint ep2In;
        private CyBulkEndPoint ep1In;
        private CyBulkEndPoint ep1Out;
        private static int packetsPerTransfer;
        private static long nextUnitIndex;
        private static ushort vendorID;
        private static ushort productID;
        /// <summary>
        /// Instances built by EnumerateDevices in enumeration order; GetDevice and NumberOfDevices
        /// read it.
        /// </summary>
        private static ArrayList laserDevices;
        private readonly LzrRmtFS m_TruLaserFS;
        private static USBDeviceList cyUSBDeviceList;
        private Stream ep2DebugStream;
        private System.Timers.Timer cdbSendTimer;
        private Stopwatch scanAcquireTimer;
        private Thread threadEP1In;
        private Thread threadEP2In;
        private Thread threadProcessCDB;
        private Thread threadProcessScan;
        private Queue ep1XferBufs;
        /// <summary>
        /// Byte arrays passed from EP2InThread to ProcessEP2DataThread; ep2DataReadyEvent signals
        /// new entries.
        /// </summary>
        private Queue ep2XferBufs;
        private ScanBuilder sBuilder;
        private WaitCallback eventWorkItem;
        private AutoResetEvent ep1DataReadyEvent;
        private AutoResetEvent ep2DataReadyEvent;
        private ManualResetEvent bosSyncEvent;
        /// <summary>
        /// Manual-reset event that WaitForOpCodeAck blocks on and SetOpCodeAck releases.
        /// </summary>
        private ManualResetEvent cdbSyncEvent;
        private ManualResetEvent ep1ThreadExitEvent;
        private ManualResetEvent ep2ThreadExitEvent;
        private ManualResetEvent ep2ThreadReadyEvent;
        private ManualResetEvent ep2DataThreadExitEvent;
        private ManualResetEvent ep2DataThreadReadyEvent;

        private RemoteConfiguration rConfig;
        private byte[] cdbBytesArray;
        private ushort[] scanPosArray;
      }
    }
