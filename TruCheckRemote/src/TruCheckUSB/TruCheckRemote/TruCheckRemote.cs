/*
 * Declares the shared vocabulary of the remote code: enums for device messages, internal actions,
 * start-button sources and remote models, and delegate types for the events and callbacks that
 * carry frames, images, scans, button presses, standby changes and view gestures. Handlers receive
 * these typed values rather than raw window messages; PicIO, for example, turns WM_DEVICECHANGE
 * notifications into DeviceMessage values passed to its device event. No state or call order lives
 * here; each type only fixes a signature or a set of numbers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TruCheckUSB.TruCheckRemote.TruCheckUSBCamera;

namespace TruCheckUSB.TruCheckRemote
{
    /// <summary>
    /// PicIO raises Attached only when a DBT_DEVICEARRIVAL finds its VID/PID device newly present
    /// and a read/write handle opens. It raises Removed when the device is gone after
    /// DBT_DEVICEREMOVECOMPLETE, and ConfigChanged on every DBT_CONFIGCHANGED without checking
    /// which device changed.
    /// </summary>
    public enum DeviceMessage {Attached,Removed,ConfigChanged}
    
    /// <summary>
    /// The handler receives only the message kind; no device identity comes with it.
    /// </summary>
    public delegate void DeviceEventHandler(DeviceMessage m);
    internal enum ActionType { SaveConfig, LoadConfig, DisableAll, EnableAll}
    internal delegate void InternalDeviceActionHandler(ActionType type);
    internal delegate void CallbackFrame(IntPtr memPtr);
    internal delegate void ImageReceivedHandler(IntPtr imagePtr);
    public delegate void ImagerFrameHandler(Bitmap bitmap);
    internal delegate void CaptureImageCallback(bool turnOnLights);
    internal delegate void ScanCompletedHandler(Object source);
    internal delegate void ScanReceivedHandler(UInt16[] hInt16, int scanNum, byte scanDir);
    internal enum StartButtonEvent { Trigger, InternalRemoteSwitch };
    /// <summary>
    /// The sender is passed along with which source fired, so one handler can serve both the
    /// trigger and the internal remote switch.
    /// </summary>
    internal delegate void StartButtonHandler(Object source, StartButtonEvent sEvent);
    internal delegate void StandbyStateHandler(bool inStandbyMode);
    
    public delegate void DoubleClickHandler(int y);
    internal delegate void ZoomInEventHandler(Rectangle zoomRect);
    internal delegate void StartStopChangedHandler(double startPos, double scanLength, bool startOrStopChanged);
    /// <summary>
    /// Values are explicit and must stay stable wherever they are persisted or compared as
    /// integers.
    /// </summary>
    public enum RemoteType
    {
        /// <summary>
        /// Q45Camera is 0, so default(RemoteType) and any unassigned field read as Q45Camera, not
        /// Unknown.
        /// </summary>
        Q45Camera = 0,
        Q30DPMCamera = 1,
        Q45AndQ30DPMCamera = 2,
        Laser = 3,
        Q45WideAngleCamera = 4,
        Q45PresentationCamera = 5,
        Q45OmniCamera = 6,
        Q45Omni2Camera = 7,
        VFQ45DPMCamera = 8,
        Q45OmniDenseCamera = 9,
        Q45Optima = 10,
        Q45WideAnglePlusK = 11,
        Q45OptimaStandard = 12,
        Q45Judge = 13,
        Q45HighResCamera = 14,
        Q45OmniWideFormat = 15,
        Q45WideAnglePlusT = 16,
        Q45OmniXD = 17,
        Q45OmniCRD = 18,
        Q45AndQ30HighResDPMCamera = 19,
        Q45OptimaXD = 20,
        Q45OptimaHD = 21,
        Q45OptimaVHD = 22,
        Q45OmniVHD = 23,
        Q45Rover = 24,
        VFQ45Q30MiniDPMCamera = 25,
        VFQ45Q30HDMiniDPMCamera = 26,
        VFQ45Q30DPMCamera = 27,
        Q45OptimaStandardE = 28,
        VFD90Dome = 29,
        Q45WideAnglePlusE = 30,
        VFD90DomeHD = 31,
        Q45OmniCameraBD = 32,
        Q45WideAnglePlusBD = 33,
        Q45TESTUnit=34,
        // The remotes ZendaNor's panels (006) tell apart; none of them is one of the above.
        Bim4Port = 35,
        BimReader = 36,
        CGL130H = 37,
        CGL150_IOSD = 38,
        Camera = 39,
        Camera3mp = 40,
        CameraHD = 41,
        DMReader = 42,
        DPMRemote = 43,
        EqBarcodeScanner = 44,
        EqScanner11 = 45,
        EqScanner12 = 46,
        EqScanner14 = 47,
        EqScanner2 = 48,
        EqScanner2UV = 49,
        EqScanner3 = 50,
        EqScanner7 = 51,
        EqScannerURBlueOptimized = 52,
        EqScannerUSBLR = 53,
        FocusHR = 54,
        GEN20 = 55,
        GEN21 = 56,
        GEN22 = 57,
        GEN23 = 58,
        GEN25 = 59,
        GENDPMKIT = 60,
        Gov2DUSBReader = 61,
        GovExtendedScanner = 62,
        GovScanner = 63,
        GovScanner11 = 64,
        GovScanner2 = 65,
        GovScanner2VD = 66,
        GovScannerEW = 67,
        GovScannerEvolutionHighRate = 68,
        GovScannerEvolutionSmall = 69,
        GovScannerEvolutionURBlueOptimized = 70,
        GovScannerExtended = 71,
        GovScannerExtendedURBlueOptimized = 72,
        GovScannerHR = 73,
        GovScannerNew = 74,
        GovScannerU = 75,
        GovScannerUSBEW = 76,
        GovScannerUSBLRUV = 77,
        HDLenslessHH1D = 78,
        HH1DVideo = 79,
        HL60 = 80,
        HX400 = 81,
        LWMR3000 = 82,
        LWMR3010 = 83,
        /// <summary>
        /// Value 84 is skipped here, and 103 is skipped before TruInspector3MP. Casting either
        /// number yields an unnamed RemoteType for which Enum.IsDefined returns false.
        /// </summary>
        LindenRemote = 85,
        MDDataMatrix = 86,
        MDMiniDMQFl = 87,
        PremierDPM = 88,
        PremierDPMDome = 89,
        PremierDPMDome_TruCheck = 90,
        PremierDPMDome_TruInspector = 91,
        PremierDPM_TruInspector = 92,
        SPS400 = 93,
        SPSL400 = 94,
        SPSS400 = 95,
        TAD_Camera = 96,
        TAD_CameraIR = 97,
        TAD_CameraIR_FD = 98,
        TAD_CameraRGB = 99,
        TAD_CameraRGB_FD = 100,
        TAD_CameraUV = 101,
        TAD_CameraUV_FD = 102,
        TruInspector3MP = 104,
        TruseScanner = 105,
        UBBuDashUsb = 106,
        USB2BuDashUtility = 107,
        USB3BuDashUtility = 108,
        USB3CoaxialAlignment = 109,
        USBCoaxialAlignment = 110,
        USBLocationHeader = 111,
        USBLocationHeader0001 = 112,
        UsbDPM = 113,
        UsbDPMNoIO = 114,
        UsbDPM_Diagonal = 115,
        // The remotes TruCheck's single view (001) tells apart by their lighting; none is one of the above.
        Unknown = 116,
        VR_01 = 117,
        IR_1 = 118,
        IS_2nd = 119,
        IS_2nd_HALO = 120,
        IS_2nd_GM = 121,
        IS_3rd = 122,
        IS_3rd_GM = 123,
        IS_3rd_GMR = 124,
        IS_3rd_IND = 125,
        IS_3rd_MP = 126,
        IS_4th = 127,
        TP_2nd = 128,
        TP_2nd_GM = 129,
        TP_2nd_PA = 130,
        TP_3 = 131,
        TP_3_DM = 132,
        TP_3_GTO2 = 133,
        TP_3_GTO5 = 134,
        TP_3_GTO10 = 135,
        TP_3_GTO20 = 136,
        TP_3RED_370 = 137,
        TP_3RED_375 = 138,
        TP_3RED_GTO = 139,
        TP_4RED = 140,
        TP_BASIC = 141,
        TP_3UV = 142,
        IS_322 = 143,
        IS_1_10 = 144,
        IS_2_10 = 145,
        IS_3_10 = 146,
        /// <summary>
        /// IS_3rd_HALO (147) sits far from IS_3rd (122), and IS_322 (143) follows TP_3UV. Related
        /// models are not contiguous in value, so numeric ranges cannot be used to pick out a
        /// family.
        /// </summary>
        IS_3rd_HALO = 147,
        TP_3_367 = 148,
        TP_3RED_335 = 149
    }
}
