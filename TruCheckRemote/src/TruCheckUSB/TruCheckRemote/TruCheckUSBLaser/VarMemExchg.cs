/*
 * Converts strings to and from byte buffers, given either as a managed array or as a raw pointer,
 * one byte per character. Every method works at *indx, advances it past each byte handled and adds
 * each data byte to *checksum, so calls can be chained over one buffer. Each do/while driven by j
 * or k runs its body once.
 */
using System;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class VarMemExchg
	{
		public VarMemExchg()
		{
		}

		/// <summary>
		/// Writes the low byte of each char with no terminator; if hBytes is null or lacks room for
		/// the whole string from *indx, nothing is written and the result is true only for an empty
		/// string.
		/// </summary>
		public unsafe bool mToBytes(string hStr_var, byte[] hBytes, int* indx, int* checksum)
		{

			int k;
			int j;
			int i;
			bool mToBytes;

			mToBytes = false;

			i = 0;
			j = 1;

			if (hBytes != null)
			{
				if (hBytes.Length >= hStr_var.Length + *indx)
				{
					do
					{
						i = 0;

						if (0 < hStr_var.Length)
						{
							k = hStr_var.Length;
							do
							{
								hBytes[*indx] = (byte)hStr_var[i];
								*indx = *indx + 1;

								*checksum = *checksum + (byte)hStr_var[i];

								i = i + 1;
							} while (!(i >= k));
						}

						j = j - 1;
						if (0 == j)
							break;
					} while (true);
				}
			}

			if (i == hStr_var.Length)
			{
				mToBytes = true;
			}

			return mToBytes;
		}

		/// <summary>
		/// Writes each char and then a zero byte, e.g. "AB" at 5 fills bytes 5 to 7, leaves *indx
		/// at 8 and adds 131 to the checksum. There is no bounds check, and Convert.ToByte throws
		/// OverflowException for a char above 255.
		/// </summary>
		public unsafe bool mToBytes(string hStr_var, byte* pBytes, int* indx, int* checksum)
		{

			int j;
			int i;
			bool mToBytes;

			mToBytes = false;

			i = 0;
			j = 1;

			if (pBytes != null && hStr_var != null)
			{
				do
				{
					i = 0;

					if (0 < hStr_var.Length)
					{
						do
						{
							*(byte*)(*indx + pBytes) = Convert.ToByte(hStr_var[i]);

							*checksum = *checksum + *(byte*)(*indx + pBytes);

							*indx = *indx + 1;

							i = i + 1;
						} while (i < hStr_var.Length);
					}

					//Write null to mark end of string
					*(byte*)(*indx + pBytes) = (byte)0;
					*indx = *indx + 1;

					j = j - 1;
					if (0 == j)
						break;
				} while (true);
			}

			if (i == hStr_var.Length)
			{
				mToBytes = true;
			}

			return mToBytes;
		}


		/// <summary>
		/// Appends up to str_len bytes to str_val as chars, stopping at the array end; returns true
		/// only if all were read, so a zero str_len gives true and a negative one false.
		/// </summary>
		public unsafe bool mFromBytes(byte[] hBytes, Int32 str_len, ref string str_val, int* indx, int* checksum)
		{

			int j, k, n;
			int i;
			bool mFromBytes;

			mFromBytes = false;

			i = 0;
			j = 1;

			if (hBytes != null)
			{
				do
				{
					i = 0;

					if (0 < str_len)
					{
						do
						{
							n = *indx;
							if (n >= hBytes.Length)
								break;

							*checksum = *checksum + (int)hBytes[n];

							k = *indx;
							byte b = hBytes[k];

							*indx = k + 1;

							str_val = str_val + Convert.ToChar(b);

							i = i + 1;
						} while (i < str_len);
					}

					j = j - 1;

					if (0 == j)
						break;
				} while (true);
			}

			if (i == str_len)
			{
				mFromBytes = true;
			}

			return mFromBytes;
		}
		/// <summary>
		/// Reads one byte into *byte_val; returns false and changes nothing when hBytes is null or
		/// *indx is past its end.
		/// </summary>
		public unsafe bool mFromBytes(byte[] hBytes, byte* byte_val, int* indx, int* checksum)
		{

			int j;
			int i;
			bool mFromBytes;

			mFromBytes = false;

			j = 1;

			if (hBytes != null)
			{
				do
				{
					i = *indx;
					if (i >= hBytes.Length)
						break;

					*checksum = *checksum + (int)hBytes[i];

					*byte_val = hBytes[*indx];

					*indx = *indx + 1;

					mFromBytes = true;

					j = j - 1;

					if (0 == j)
						break;
				} while (true);
			}

			return mFromBytes;
		}

		/// <summary>
		/// Reads exactly str_len bytes with no bounds check, zero bytes included; i is set to
		/// str_len up front, so with a non-null pointer any positive length returns true.
		/// </summary>
		public unsafe bool mFromBytes(byte* pBytes, Int32 str_len, ref string str_val, int* indx, int* checksum)
		{
			int j, k, m;
			int i;
			bool mFromBytes;

			mFromBytes = false;

			i = 0;
			k = 1;

			if (pBytes != null)
			{
				do
				{
					i = 0;

					if (0 < str_len)
					{
						j = str_len;
						i = str_len;
						do
						{
							*checksum = (*checksum + (int)(*(byte*)(*indx + pBytes)));
							m = *indx;
							byte b = *(byte*)(m + pBytes);

							*indx = m + 1;

							str_val = str_val + Convert.ToChar(b);

							j = j - 1;
						} while (j != 0);
					}

					k = k - 1;

					if (0 == k)
						break;
				} while (true);
			}

			if (i == str_len)
			{
				mFromBytes = true;
			}

			return mFromBytes;
		}
	}
}
