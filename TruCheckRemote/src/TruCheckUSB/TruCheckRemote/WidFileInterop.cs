/*
 * Passes strings to Module1 functions: each string is copied into unmanaged memory as ANSI text
 * with Marshal.StringToHGlobalAnsi, handed over as an sbyte pointer and freed with FreeHGlobal
 * after the call returns.
 */
using System;
using System.Runtime.InteropServices;
using TruCheckUSB.TruCheckRemote.TruCheckUSBLaser;

namespace TruCheckUSB.TruCheckRemote
{
	internal sealed class WidFileInterop
	{
		public static unsafe void SetWidFileVersion(string ver)
		{
			System.IntPtr verComb;
			verComb = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ver);
			sbyte* verR = (sbyte*)verComb.ToPointer();
			TruCheckUSB.TruCheckRemote.TruCheckUSBLaser.Module1.setWidFileVersion(verR);
			Marshal.FreeHGlobal(new System.IntPtr(verR));
		}
		
		/// <summary>
		/// Both strings are allocated before the call and both are freed after it; the native
		/// return value is passed back unchanged.
		/// </summary>
		public static unsafe int AddFileToWid(bool newFile, string widFilename, string fileToAdd)
		{
			System.IntPtr widFname;
			System.IntPtr fileToCopy;
			widFname = Marshal.StringToHGlobalAnsi(widFilename);
			sbyte* cWidFname = (sbyte*)widFname.ToPointer();
			fileToCopy = Marshal.StringToHGlobalAnsi(fileToAdd);
			sbyte* cFileSpec = (sbyte*)fileToCopy.ToPointer();

			int addFileRet = TruCheckUSB.TruCheckRemote.TruCheckUSBLaser.Module1.addFileToWid(newFile, cWidFname, cFileSpec);
			Marshal.FreeHGlobal(new System.IntPtr(cWidFname));
			Marshal.FreeHGlobal(new System.IntPtr(cFileSpec));
			return addFileRet;
		}

		/// <summary>
		/// No marshalling is needed here; the byte and the position are passed straight through.
		/// </summary>
		public static byte DecryptByte(byte byteToDecrypt,long pos)
		{
			return TruCheckUSB.TruCheckRemote.TruCheckUSBLaser.Module1.decryptByte(byteToDecrypt,pos);
		}
	}
}
