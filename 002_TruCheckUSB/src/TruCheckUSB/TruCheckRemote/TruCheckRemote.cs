using System;
using System.Drawing;
using System.Windows.Forms;
using TruCheckUSB.TruCheckRemote.TruCheckUSBCamera;

namespace TruCheckUSB.TruCheckRemote
{
    public enum DeviceMessage {Attached,Removed,ConfigChanged}
    
    public delegate void DeviceEventHandler(DeviceMessage m);
    internal enum ActionType { SaveConfig, LoadConfig}
    internal delegate void InternalDeviceActionHandler(ActionType type);
    internal delegate void CallbackFrame(IntPtr memPtr);
    internal delegate void ImageReceivedHandler(IntPtr imagePtr);
    public delegate void ImagerFrameHandler(Bitmap bitmap);
    internal delegate void CaptureImageCallback(bool turnOnLights);
    internal delegate void ScanCompletedHandler(Object source);
    internal delegate void ScanReceivedHandler(UInt16[] hInt16, int scanNum, byte scanDir);
    internal enum StartButtonEvent { Trigger, InternalRemoteSwitch };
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
        Q45TESTUnit=34
    }
}
