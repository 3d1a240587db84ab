/*
 * Splits a stream of little-endian 16-bit samples into separate scans. ProcessBuffer can be called
 * repeatedly with successive buffers, because a scan in progress carries over between calls in
 * tmpArray and bufferIndex, and each completed scan is stored for GetScan. NewScan resets the
 * counters and the stored list before a new acquisition.
 */
using System;
using System.Collections;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	//------------- Class: ScanBuilder --------------------------------------------------
	// Support object used to gather live scan data from the target device.
	internal class ScanBuilder
	{
		/// <summary>
		/// currSOS holds bit 15 of the latest valid sample as 0 or -32768; prevSOS starts at -1 so
		/// the first valid sample always counts as a change.
		/// </summary>
		short tmpVal, currSOS, prevSOS;
		int scanIndex;
		ushort scanDir;
		uint bufferIndex;
		ulong bytesLookedAt, bytesProcessed, bytesFoundInvalid;
		ushort[] tmpArray;
		ArrayList scansArray;

		public byte ScanDirection
		{
			// Returns 255 until the first scan completes, because scanDir starts at 0xffff.
			get { return (byte)scanDir; }
		}
		public int ScanCount
		{
			get { return scanIndex; }
		}


		//------------- ScanBuilder(); Constructor --------------------------------------
		public ScanBuilder()
		{
			tmpVal = 0;
			currSOS = 0;
			prevSOS = -1;
			scanDir = 0xffff;
			scanIndex = 0;
			bufferIndex = 0;
			bytesLookedAt = 0;
			bytesProcessed = 0;
			bytesFoundInvalid = 0;
			// Holds up to 25000 samples between two changes of bit 15.
			tmpArray = new ushort[25000];
			scansArray = new ArrayList();
		}

		//------------- Public NewScan(); -----------------------------------------------
		public void NewScan()
		{
			tmpVal = 0;
			currSOS = 0;
			prevSOS = -1;
			scanDir = 0xffff;
			scanIndex = 0;
			bufferIndex = 0;
			bytesLookedAt = 0;
			bytesProcessed = 0;
			bytesFoundInvalid = 0;
			int disposingIndex = 0;
			if (disposingIndex < scansArray.Count)
			{
				do
				{
					var it = scansArray[disposingIndex] as IDisposable;
					if (it != null)
						it.Dispose();

					disposingIndex += 1;
				} while (disposingIndex < scansArray.Count);
			}
			scansArray.Clear();
		}

		//------------- Public GetScan(); -----------------------------------------------
		public ushort[] GetScan(Int32 scanNumber)
		{
			object getScan = null;
			// A number at or past the count returns null; a negative number makes ArrayList throw
			// ArgumentOutOfRangeException.
			if (scanNumber < scansArray.Count)
				getScan = scansArray[scanNumber];

			return (ushort[])getScan;
		}

		//------------- Public ProcessBuffer(); -----------------------------------------
		public ushort[] ProcessBuffer(byte[] ep2Buf, Int32 dataLen)
		{
			ushort[] scan = null;
			int byteIndex = 0;
			byte msb, lsb;
			// Bytes are read in pairs, so an odd trailing byte is ignored.
			if (byteIndex < dataLen - 1)
			{
				do
				{
					lsb = ep2Buf[byteIndex];
					tmpVal = (short)lsb;
					msb = ep2Buf[byteIndex + 1];
					tmpVal = (short)((msb * 256) + lsb);
					bytesLookedAt += 2;

					// Only words with both bit 12 and bit 13 set are samples; any other word is
					// counted as invalid and skipped.
					if ((tmpVal & 0x3000) == 0x3000)
					{
						currSOS = (short)(tmpVal & 0x8000);
						tmpArray[bufferIndex] = (ushort)(tmpVal & 0x0fff);
						bufferIndex = bufferIndex + 1;

						// A change of bit 15 closes the scan; the sample that caused the change is
						// stored last but left out of the copy, and bufferIndex restarts at 0, so
						// that sample belongs to neither scan.
						if (prevSOS != currSOS)
						{
							// At least one sample must come before the changing one, so the first
							// valid sample after NewScan only sets prevSOS.
							if (1 < bufferIndex)
							{
								// The direction comes from the previous bit 15: -32768 gives 1 and
								// 0 gives 0.
								scanDir = (ushort)((prevSOS >> 15) & 1);

								scan = new ushort[bufferIndex - 1];
								Array.Copy(tmpArray, scan, bufferIndex - 1);

								// clear bit: set even or clear, set odd or set
								scan[scan.Length - 1] &= (0xffff - 0x0001);
								// Bit 0 of the last sample is overwritten with the direction, e.g.
								// 0x0A5 with direction 0 becomes 0x0A4.
								scan[scan.Length - 1] |= scanDir;

								scansArray.Add(scan);

								bytesProcessed += (ulong)(scan.Length * 2);

								scanIndex += 1;
							}

							prevSOS = currSOS;
							bufferIndex = 0;
						}

					}
					else
						bytesFoundInvalid += 2;

					byteIndex += 2;
				} while (byteIndex < dataLen - 1);
			}

			// Returns the last scan completed within this buffer, or null if none completed.
			return scan;
		}
	}
}
