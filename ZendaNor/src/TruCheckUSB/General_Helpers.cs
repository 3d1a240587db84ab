/*
 * Defines a callback type taking one bool flag, marshalled for native interop.
 */
using System.Runtime.InteropServices;


namespace TruCheckUSB
{
	/// <summary>
	/// U1 passes the bool as one byte, not the default four-byte Win32 BOOL.
	/// </summary>
	internal delegate void CleanUpHandler([MarshalAs(UnmanagedType.U1)] bool cleanUpThreads);
}
