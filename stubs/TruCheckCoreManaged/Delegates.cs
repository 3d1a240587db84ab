// Stand-in for the native verification engine's managed wrapper (TruCheckCoreManaged): the
// callback types the program registers with the engine through the Set*Func calls.
namespace TruCheckCoreManaged
{
    public delegate void FncDrawLineDelegate(int pixcolor, float P1i, float P1j, float P2i, float P2j);
    public delegate void FncClearGridDelegate();
    public delegate void FncCodeAreaDelegate(int x, int y, int width, int height, int num_quad);
    public delegate void FncDrawACircleDelegate(float centerPoint_i, float centerPoint_j, float diameter, int pixcolor);
    public delegate void FncPixelOnScreenDelegate(int i, int j, int pixcolor);
    public delegate void FncSetCameraLightsDelegate(int value);
    public delegate void FncDrawSegmentLineDelegate(int pixcolor, float P1i, float P1j, float P2i, float P2j, int width);
    public delegate double FncSetVideoExposureDelegate(double value);
    public unsafe delegate int FncCaptureVideoImageDelegate(byte** cam_row, uint start_row, uint start_col, uint end_row, uint end_col);
    public unsafe delegate void FncCaptureShadeCorrectedImageDelegate(short subV0, byte** cam_row);
    public delegate void FncSaveDebugInfoDelegate();
    public delegate void FncStoreImageUsedToDecodeDelegate();
    public delegate void MultiVerifyProcessUpdateDelegate(int currentArea);
}
