using System.Runtime.InteropServices;


namespace TruCheckUSB
{
	internal delegate void CleanUpHandler([MarshalAs(UnmanagedType.U1)] bool cleanUpThreads);

	/// <summary>
	/// Numeric values are explicit so stored or passed values keep their meaning.
	/// </summary>
	public enum ImageType
	{
		Original = 0,
		BW = 1,
		Blurred = 2
	}
}
