/*
 * Managed counterparts of camera-library settings and results: each enum declares int as its
 * underlying type with explicit values, so a value converts to and from a plain integer by cast.
 * Three delegates define callback shapes: two carry the C calling convention so the marshaller can
 * turn them into native function pointers, and one receives a ManagedImage. Several enums end with
 * a NumberOf member equal to the count of members before it, and several reserve -1 or a trailing
 * value for an unknown or unspecified case.
 */
using System;
using System.Runtime.InteropServices;

// FlyCapture2 managed namespace
namespace FlyCapture2Managed
{
    public enum BandwidthAllocation : int
    {
        Off = 0,
        On = 1,
        Unsupported = 2,
        Unspecified = 3,
    }

    public enum BayerTileFormat : int
    {
        /// <summary>
        /// None is 0, so it is also the value of an uninitialized field of this type.
        /// </summary>
        None = 0,
        RGGB = 1,
        GRBG = 2,
        GBRG = 3,
        BGGR = 4,
    }

    public enum BusSpeed : int
    {
        S100 = 0,
        S200 = 1,
        S400 = 2,
        S480 = 3,
        S800 = 4,
        S1600 = 5,
        S3200 = 6,
        S5000 = 7,
        GigE_10Base_T = 8,
        GigE_100Base_T = 9,
        GigE_1000Base_T = 10,
        GigE_10000Base_T = 11,
        Fastest = 12,
        Any = 13,
        /// <summary>
        /// Unknown is -1, below S100 = 0, so an ordered test such as speed &gt;= S400 treats it as
        /// slowest, while Fastest and Any (12 and 13) compare above every named speed.
        /// </summary>
        Unknown = -1,
    }

    public enum ByteOrder : int
    {
        LittleEndian = 0,
        BigEndian = 1,
    }

    public enum ColorProcessingAlgorithm : int
    {
        Default = 0,
        NoColorProcessing = 1,
        NearestNeighbor = 2,
        EdgeSensing = 3,
        HQLinear = 4,
        Rigorous = 5,
        IPP = 6,
        Directional = 7,
    }

    public enum DriverType : int
    {
        Ieee1394_Cam = 0,
        Ieee1394_Pro = 1,
        Ieee1394_Juju = 2,
        Ieee1394_Video1394 = 3,
        Ieee1394_Raw1394 = 4,
        Usb_None = 5,
        Usb_Cam = 6,
        Usb3_Pro = 7,
        GigE_None = 8,
        GigE_Filter = 9,
        GigE_Pro = 10,
        Unknown = -1,
    }

    /// <summary>
    /// Once this delegate is handed to native code, the delegate instance must stay referenced for
    /// as long as native code may call it, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    public delegate void EnumCallback( IntPtr parameter, uint serialNumber );

    public enum ErrorType : int
    {
        Undefined = -1,
        /// <summary>
        /// Ok is zero and every other code except Undefined is positive, so comparing with zero and
        /// comparing with Ok agree.
        /// </summary>
        Ok = 0,
        Failed = 1,
        NotImplemented = 2,
        FailedBusMasterConnection = 3,
        NotConnected = 4,
        InitFailed = 5,
        NotInitialized = 6,
        InvalidParameter = 7,
        InvalidSettings = 8,
        InvalidBuManager = 9,
        MemoryAllocationFailed = 10,
        LowLevelFailure = 11,
        NotFound = 12,
        FailedGuid = 13,
        InvalidPacketSize = 14,
        InvalidMode = 15,
        NotInFormat7 = 16,
        NotSupported = 17,
        Timeout = 18,
        BusMasterFailed = 19,
        InvalidGeneration = 20,
        LutFailed = 21,
        IidcFailed = 22,
        StrobeFailed = 23,
        TriggerFailed = 24,
        PropertyFailed = 25,
        PropertyNotPresent = 26,
        RegisterFailed = 27,
        ReadRegisterFailed = 28,
        WriteRegisterFailed = 29,
        IsochFailed = 30,
        IsochAlreadyStarted = 31,
        IsochNotStarted = 32,
        IsochStartFailed = 33,
        IsochRetrieveBufferFailed = 34,
        IsochStopFailed = 35,
        IsochSyncFailed = 36,
        IsochBandwidthExceeded = 37,
        ImageConversionFailed = 38,
        ImageLibraryFailure = 39,
        BufferTooSmall = 40,
        ImageConsistencyError = 41,
    }

    public enum FrameRate : int
    {
        /// <summary>
        /// Members are indices 0 to 8, not frames per second: FrameRate30 is 4, so casting the
        /// number 30 to this type gives no named member.
        /// </summary>
        FrameRate1_875 = 0,
        FrameRate3_75 = 1,
        FrameRate7_5 = 2,
        FrameRate15 = 3,
        FrameRate30 = 4,
        FrameRate60 = 5,
        FrameRate120 = 6,
        FrameRate240 = 7,
        FrameRateFormat7 = 8,
        /// <summary>
        /// Equals the count of members before it, usable as an array length or loop bound; it names
        /// no rate.
        /// </summary>
        NumberOfFrameRates = 9,
    }

    public enum GigEPropertyType : int
    {
        Heartbeat = 0,
        HeartbeatTimeout = 1,
        PacketSize = 2,
        PacketDelay = 3,
    }

    public enum GrabMode : int
    {
        DropFrames = 0,
        BufferFrames = 1,
        Unspecified = 2,
    }

    public enum GrabTimeout : int
    {
        None = 0,
        Infinite = -1,
        Unspecified = -2,
    }

    /// <summary>
    /// Takes raw pointers, so it can only be declared or invoked in unsafe context; the keep-alive
    /// rule for EnumCallback applies here too.
    /// </summary>
    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    public unsafe delegate void ImageCallbackDelegate( FlyCapture2.Image* image, void* data );

    public delegate void ImageEventCallback( ManagedImage image );

    public enum ImageFileFormat : int
    {
        /// <summary>
        /// FromFileExtension is -1, outside the 0 to 7 range of the concrete formats, so a range
        /// check over concrete formats excludes it.
        /// </summary>
        FromFileExtension = -1,
        Pgm = 0,
        Ppm = 1,
        Bmp = 2,
        Jpeg = 3,
        Jpeg2000 = 4,
        Tiff = 5,
        Png = 6,
        Raw = 7,
    }

    public enum InterfaceType : int
    {
        Ieee1394 = 0,
        Usb2 = 1,
        Usb3 = 2,
        GigE = 3,
        /// <summary>
        /// Unknown is 4 here, directly after GigE, unlike the -1 in BusSpeed, DriverType and
        /// PCIeBusSpeed, so a test for negative values misses it.
        /// </summary>
        Unknown = 4,
    }

    public enum ManagedCallbackType : int
    {
        BusReset = 0,
        Arrival = 1,
        Removal = 2,
    }

    public enum Mode : int
    {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3,
        Mode4 = 4,
        Mode5 = 5,
        Mode6 = 6,
        Mode7 = 7,
        Mode8 = 8,
        Mode9 = 9,
        Mode10 = 10,
        Mode11 = 11,
        Mode12 = 12,
        Mode13 = 13,
        Mode14 = 14,
        Mode15 = 15,
        Mode16 = 16,
        Mode17 = 17,
        Mode18 = 18,
        Mode19 = 19,
        Mode20 = 20,
        Mode21 = 21,
        Mode22 = 22,
        Mode23 = 23,
        Mode24 = 24,
        Mode25 = 25,
        Mode26 = 26,
        Mode27 = 27,
        Mode28 = 28,
        Mode29 = 29,
        Mode30 = 30,
        Mode31 = 31,
        /// <summary>
        /// 32 counts Mode0 through Mode31 and names no mode.
        /// </summary>
        NumberOfModes = 32,
    }

    public enum OSType : int
    {
        WindowsX86 = 0,
        WindowsX64 = 1,
        LinuxX86 = 2,
        LinuxX64 = 3,
        Mac = 4,
        UnknownOS = 5,
    }

    public enum PCIeBusSpeed : int
    {
        Speed_2_5 = 0,
        Speed_5_0 = 1,
        Unknown = -1,
    }

    public enum PixelFormat : int
    {
        /// <summary>
        /// The first thirteen members each set a single bit, from bit 31 (Mono8, hence
        /// int.MinValue) down to bit 19 (Raw12, 524288), so they can be tested with a bitwise AND.
        /// </summary>
        PixelFormatMono8 = -2147483648,
        PixelFormat411Yuv8 = 1073741824,
        PixelFormat422Yuv8 = 536870912,
        PixelFormat444Yuv8 = 268435456,
        PixelFormatRgb8 = 134217728,
        PixelFormatMono16 = 67108864,
        PixelFormatRgb16 = 33554432,
        PixelFormatSignedMono16 = 16777216,
        PixelFormatSignedRgb16 = 8388608,
        PixelFormatRaw8 = 4194304,
        PixelFormatRaw16 = 2097152,
        PixelFormatMono12 = 1048576,
        PixelFormatRaw12 = 524288,
        /// <summary>
        /// The members from here on combine one of those bits with a small low value: Bgr is the
        /// Mono8 bit plus 8, Bgru is the 411Yuv8 bit plus 8, Bgr16 is the Rgb16 bit plus 1.
        /// </summary>
        PixelFormatBgr = -2147483640,
        PixelFormatBgru = 1073741832,
        /// <summary>
        /// Rgb has the same value as Rgb8, so the two compare equal and converting 134217728 back
        /// to a name may yield either.
        /// </summary>
        PixelFormatRgb = 134217728,
        PixelFormatRgbu = 1073741826,
        PixelFormatBgr16 = 33554433,
        PixelFormatBgru16 = 33554434,
        PixelFormat422Yuv8Jpeg = 1073741825,
        /// <summary>
        /// 20 is the count of named formats above it, not a flag value.
        /// </summary>
        NumberOfPixelFormats = 20,
    }

    public enum PropertyType : int
    {
        Brightness = 0,
        AutoExposure = 1,
        Sharpness = 2,
        WhiteBalance = 3,
        Hue = 4,
        Saturation = 5,
        Gamma = 6,
        Iris = 7,
        Focus = 8,
        Zoom = 9,
        Pan = 10,
        Tilt = 11,
        Shutter = 12,
        Gain = 13,
        TriggerMode = 14,
        TriggerDelay = 15,
        FrameRate = 16,
        Temperature = 17,
        Unspecified = 18,
    }

    public enum StatisticsChannel : int
    {
        Grey = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
        Hue = 4,
        Saturation = 5,
        Lightness = 6,
        /// <summary>
        /// 7 equals the number of channels above, so it fits as the length of an array indexed by
        /// channel.
        /// </summary>
        NumberOfStatisticsChannels = 7,
    }

    public enum VideoMode : int
    {
        VideoMode160x120Yuv444 = 0,
        VideoMode320x240Yuv422 = 1,
        VideoMode640x480Yuv411 = 2,
        VideoMode640x480Yuv422 = 3,
        VideoMode640x480Rgb = 4,
        VideoMode640x480Y8 = 5,
        VideoMode640x480Y16 = 6,
        VideoMode800x600Yuv422 = 7,
        VideoMode800x600Rgb = 8,
        VideoMode800x600Y8 = 9,
        VideoMode800x600Y16 = 10,
        VideoMode1024x768Yuv422 = 11,
        VideoMode1024x768Rgb = 12,
        VideoMode1024x768Y8 = 13,
        VideoMode1024x768Y16 = 14,
        VideoMode1280x960Yuv422 = 15,
        VideoMode1280x960Rgb = 16,
        VideoMode1280x960Y8 = 17,
        VideoMode1280x960Y16 = 18,
        VideoMode1600x1200Yuv422 = 19,
        VideoMode1600x1200Rgb = 20,
        VideoMode1600x1200Y8 = 21,
        VideoMode1600x1200Y16 = 22,
        /// <summary>
        /// Format7 is the last mode, 23, so NumberOfVideoModes = 24 counts members 0 through 23.
        /// </summary>
        VideoModeFormat7 = 23,
        NumberOfVideoModes = 24,
    }
}
