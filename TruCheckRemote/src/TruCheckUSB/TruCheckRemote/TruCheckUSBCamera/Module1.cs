using System;
using System.Runtime.InteropServices;

/// <summary>
/// The module functions of this assembly: the image helpers the cameras share, and the calls into
/// the camera SDKs and the Windows device layer (their stand-ins are in stubs/).
/// </summary>
internal static unsafe class Module1
{
    /// <summary>
    /// Shading gains, one per pixel in 8.8 fixed point (256 is 1.0), as the shade files hold them;
    /// correct_sse2 applies them.
    /// </summary>
    internal static UInt16[] shadeArray;

    /// <summary>Native buffer a device search may leave allocated; freed when the IO board closes.</summary>
    internal static void* ap;

    [DllImport("kernel32.dll")]
    private static extern bool IsProcessorFeaturePresent(uint feature);

    /// <summary>
    /// 1 when the processor has SSE2, else 0. Every 64-bit x86 processor has it; a 32-bit process
    /// asks Windows (feature 10 is SSE2).
    /// </summary>
    internal static UInt16 check_sse2()
    {
        return (UInt16)((Environment.Is64BitProcess || IsProcessorFeaturePresent(10)) ? 1 : 0);
    }

    /// <summary>Flips the 8-bit image upside down in place.</summary>
    internal static void flipImage(byte* buffer, uint rows, uint cols)
    {
        byte[] line = new byte[cols];
        for (long top = 0, bottom = (long)rows - 1; top < bottom; top++, bottom--)
        {
            Marshal.Copy((IntPtr)(buffer + top * cols), line, 0, (int)cols);
            Buffer.MemoryCopy(buffer + bottom * cols, buffer + top * cols, cols, cols);
            Marshal.Copy(line, 0, (IntPtr)(buffer + bottom * cols), (int)cols);
        }
    }

    /// <summary>
    /// Shading correction in place: each pixel less the black level, times its gain, kept within
    /// 0..255. The managed loop is the same on either path, so hasSSE2 chooses nothing here.
    /// </summary>
    internal static void correct_sse2(byte* buffer, uint rows, uint cols, UInt16 blackLevel, UInt16 hasSSE2)
    {
        UInt16[] gains = shadeArray;
        for (int i = 0; i < rows * cols; i++)
        {
            int level = Math.Max(buffer[i] - blackLevel, 0);
            buffer[i] = (byte)Math.Min((level * gains[i]) >> 8, 255);
        }
    }

    internal static void delete(byte* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    internal static void free(void* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    // Windows device layer
    internal static string[] GetHidDevicePaths() { return HidDevices.Hid.DevicePaths(); }
    internal static void* CreateFile(string path) { return (void*)HidDevices.Hid.Open(path); }
    internal static void CloseHandle(void* handle) { HidDevices.Hid.Close((IntPtr)handle); }

    // IDS camera SDK
    internal static int is_InitCamera(uint* phCam) { return uEye.Api.is_InitCamera(phCam); }
    internal static int is_GetSensorSize(uint hCam, int* width, int* height) { return uEye.Api.is_GetSensorSize(hCam, width, height); }
    internal static int is_AllocImageMem(uint hCam, int width, int height, int bits, byte** mem, int* memId) { return uEye.Api.is_AllocImageMem(hCam, width, height, bits, mem, memId); }
    internal static int is_SetImageMem(uint hCam, byte* mem, int memId) { return uEye.Api.is_SetImageMem(hCam, mem, memId); }
    internal static int is_FreezeVideo(uint hCam, int wait) { return uEye.Api.is_FreezeVideo(hCam, wait); }
    internal static int is_SetExposureTime(uint hCam, double time, double* newTime) { return uEye.Api.is_SetExposureTime(hCam, time, newTime); }
    internal static int is_SetRopEffect(uint hCam, int effect, int param, int reserved) { return uEye.Api.is_SetRopEffect(hCam, effect, param, reserved); }
    internal static int is_FreeImageMem(uint hCam, byte* mem, int memId) { return uEye.Api.is_FreeImageMem(hCam, mem, memId); }
    internal static int is_ExitCamera(uint hCam) { return uEye.Api.is_ExitCamera(hCam); }

    // ST camera trigger SDK
    internal static void* StTrg_Open() { return SyleTec.StTrg.Api.StTrg_Open(); }
    internal static int StTrg_GetImageSize(void* hCamera, uint* width, uint* height) { return SyleTec.StTrg.Api.StTrg_GetImageSize(hCamera, width, height); }
    internal static int StTrg_GetSerialNumber(void* hCamera, uint* serial) { return SyleTec.StTrg.Api.StTrg_GetSerialNumber(hCamera, serial); }
    internal static int StTrg_ReadUserMemory(void* hCamera, byte* buffer, uint size, uint* read) { return SyleTec.StTrg.Api.StTrg_ReadUserMemory(hCamera, buffer, size, read); }
    internal static int StTrg_SetExposureTime(void* hCamera, double time, double* newTime) { return SyleTec.StTrg.Api.StTrg_SetExposureTime(hCamera, time, newTime); }
    internal static int StTrg_StartTransfer(void* hCamera) { return SyleTec.StTrg.Api.StTrg_StartTransfer(hCamera); }
    internal static int StTrg_TakeRawSnapShot(void* hCamera, byte* buffer, uint size, uint timeoutMs) { return SyleTec.StTrg.Api.StTrg_TakeRawSnapShot(hCamera, buffer, size, timeoutMs); }
    internal static int StTrg_StopTransfer(void* hCamera) { return SyleTec.StTrg.Api.StTrg_StopTransfer(hCamera); }
    internal static int StTrg_Close(void* hCamera) { return SyleTec.StTrg.Api.StTrg_Close(hCamera); }
}
