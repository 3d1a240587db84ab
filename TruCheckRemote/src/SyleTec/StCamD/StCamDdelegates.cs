using System;

namespace SyleTec.StCamD
{
	/// <summary>
	/// The pointer is only valid during the call; copy the bytes before returning if the image is
	/// needed later. The unsafe modifier is required because a raw Byte* crosses the native
	/// boundary.
	/// </summary>
	public unsafe delegate void fStCamPreviewBitmapCallbackFunc(
		 Byte* pbyteBitmap,					// the address of the bitmap data
		 uint dwBufferSize,				// the size of bitmap data
		 uint dwWidth,					// the width of the bitmap image
		 uint dwHeight,					// the height of the bitmap image
		 uint dwFrameNo,					// the frame number of the preview
		 uint dwPreviewPixelFormat,		// the pixel format of the preview
		IntPtr lpContext,					// context(specified when the callback is set), Not usually used
		IntPtr lpReserved					// Reserved area, not used
		);

	/// <summary>
	/// Draw only through hDC inside this call; the handle is not meant to be kept.
	/// </summary>
	public  delegate void fStCamPreviewGDICallbackFunc(
		IntPtr hDC,							// device context handle
		uint dwWidth,					// the width of the preview image(bitmap)
		uint dwHeight,					// the height of the preview image(bitmap)
		uint dwFrameNo,					// the frame number of the preview
		IntPtr lpContext,					// context(specified when the callback is set)
		IntPtr lpReserved					// Reserved area, not used
		);

	/// <summary>
	/// dwBufferSize bounds every read through pbyteBuffer; wColorArray and dwTransferBitsPerPixel
	/// say how to unpack it.
	/// </summary>
	public unsafe delegate void fStCamRawCallbackFunc(
		Byte* pbyteBuffer,					// the address of the obtained RAW data
		uint dwBufferSize,				// the data size of the obtained RAW data
		uint dwWidth,					// the width of the obtained RAW data
		uint dwHeight,					// the height of the obtained RAW data
		uint dwFrameNo,					// the frame number of the obtained RAW data
		ushort wColorArray,				// the array pattern of the obtained RAW data
		uint dwTransferBitsPerPixel,   // the data size(number of bits) of the obtained RAW data
		IntPtr lpContext,					// context(specified when the callback is set)
		IntPtr lpReserved					// Reserved area, not used
		);
}
