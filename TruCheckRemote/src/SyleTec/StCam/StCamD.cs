using System;

namespace SyleTec.StCam
{	
	// Delegate for callback with ending exposure
	delegate void funcExposureEndCallback(
		IntPtr hCamera,
		uint dwFrameNo,	// the frame number that reaches to ending of exposure
		IntPtr lpContext);

	// Delegate for callback with communication error
	delegate void funcRcvErrorCallback(
		IntPtr hCamera,			// the handle of camera where the error occurred
		uint dwErrorCode,	// Error code
		IntPtr lpContext);

	// Delegate for callback at reception of data
	delegate void funcTransferEndCallback(
		IntPtr hCamera,			// the handle of camera
		uint dwFrameNo,		// the frame number of the obtained image
		uint dwWidth,		// Width of obtained image
		uint dwHeight,		// Height of obtained image
		ushort wColorArray,	// Color array of obtained image
		IntPtr pbyteData,	// Obtained image data
		IntPtr lpContext);
}
