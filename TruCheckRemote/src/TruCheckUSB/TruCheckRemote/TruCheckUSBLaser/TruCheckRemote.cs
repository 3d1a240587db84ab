using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TruCheckUSB.TruCheckRemote.TruCheckUSBCamera;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    //--------------------------------------------------------
    //TruCheckRemote Command Data Block
    //--------------------------------------------------------
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct CDBHeader
    {
        public Int16 opCode;					//  two bytes	
        /// <summary>
        /// Julian date at GMT.
        /// </summary>
        public double utcJD;					//  eight bytes - time based JD@GMT
        public Int32 flags;					    //  four bytes	- command specific
        public Int32 diagLoopCount;			    //  four bytes	- used for diagnostic measurement loop counts (permanent data loss events)
        public Int32 loopDelayInMilliSec;		//  four bytes	- pause/next loop execution intervals/time slice
        public Int16 version;					//  two bytes	- protocol version 16Bit
        public Int32 payLoadLen;				//  four bytes    - total number of bytes to send for cur command
    }
    enum TRU_REMOTE_CMDS
    {
        ABORT, LOAD_SECRET, AUTHENTICATE, RSVD_BUT_AVAIL, SET_DOM, RESET_DOFU, SYMBOL_SCAN, STATIONARY_SCAN, SET_ASSY, SET_SCAN_LZR_STATE, SET_A2D_SMPL_RATE,
        EOL_TRU_REMOTE_CMDS //end-of-list marker
    }
    enum MOTOR_CTL
    {
        /// <summary>
        /// Each group starts at its own base value so command codes do not collide; the EOL entries
        /// equal the base plus the member count.
        /// </summary>
        SET_TGT_VEL = 2000, SET_TGT_ACCEL, DEF_HOME, DEF_BOT, DEF_EOT, DEF_SCAN_BEG, DEF_SCAN_END, SET_SCAN_BEG_ABS, SET_SCAN_END_ABS, SET_SCAN_BEG_REL, SET_SCAN_END_REL,
        SET_SCAN_DIST, PARK, UNPARK, INIT, MOV_ABS, MOV_REL, MOV_HOME, MOV_BOT, MOV_EOT, MOV_BOS, MOV_EOS, MOV_NEG_LMT, MOV_POS_LMT, MEAS_AVAIL_SPAN,
        /// <summary>
        /// 2000 + 25 members = 2025.
        /// </summary>
        EOL_MTR_CTL = 2025 //end-of-list marker
    }
    enum TRUL_EEPROM_OPTS
    {
        SECURE_RD = 4000, SECURE_WRT, EEPROM_RD, EEPROM_WRT, EEPROM_SERIALIZE,
        EOL_TRUL_EEPROM_OPTS = 4005 //end-of-list marker
    }
    enum TRUL_DIAGS
    {
        DIAG_RUNIN = 3000, DIAG_SCANNER, DIAG_LASER, DIAG_A2D, DIAG_MTR_CUR, RUN_INTERNAL_DIAGS,
        EOL_TRUL_DIAGS = 3006 //end-of-list marker
    }
    enum TRUL_EVENTS
    {
        START_BTN = 16000, ACK, ACK_SCAN_COMPLETED,
        EOL_TRUL_EVENTS = 16003 //end-of-list marker
    }
    enum TRUL_FILE_OPTS
    {
        FILE_READ = 5000, FILE_WRITE, FILE_DELETE, FILE_FORMAT,
        EOL_TRUL_FILE_OPTS = 5004 //end-of-list marker
    }

    enum TRU_REMOTE_REQ
    {
        /// <summary>
        /// 1000 + 9 members = 1009.
        /// </summary>
        REQUEST_CONFIG_METRICS = 1000, REQUEST_MOTION_METRICS, REQUEST_ID, REQUEST_CUR_POS, REQUEST_ABS_RNG, REQUEST_REL_RNG, REQUEST_TGT_VEL, REQUEST_TGT_ACCEL, REQUEST_SOS_DELTA,
        EOL_TRU_REMOTE_REQ = 1009 //end-of-list marker
    }
    enum CFG_CHG{ DEV_ADDED, DEV_RMVD, EOL_CFG_CHG}
    // request and response are payload types, these really don't relate to underlying HID types
    enum TRUL_PAYLD_TYPES { TRUL_DBL, TRUL_FLT, TRUL_INT16, TRUL_INT32, TRUL_STR, TRUL_BYTES, EOL_TRUL_TYPES }
   
    internal enum EP2DATASRC {TRU_RMT_HDW, WID, BMP, SYNTH, IOSTREAM, EMULATE_EOL}
    internal enum USB_XFER {USB_THRD_EXIT, USB_FAILURE, USB_DATA_IN, EOL_USB_XFER}
    internal enum WorkItemType { TriggerEvent, ScanCompletedEvent, NotificationEvent }

    internal delegate void delegateByteScanData(object source, byte[] hByte, int scanNum);
    internal delegate void delegateRmtFileSysXact(object source, string hStrXact, Byte EEPromId, Int16 StartAddr, Int32 XactByteCnt, Int32 ByteBalCnt);
    internal delegate void NotificationEventHandler(object source, string message);
    internal delegate void PlugNPlayHandler(object device, DeviceMessage eventType);
}
