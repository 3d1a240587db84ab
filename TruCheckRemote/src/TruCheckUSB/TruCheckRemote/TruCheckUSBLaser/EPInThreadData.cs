/*
 * Holds the buffers, overlap blocks, wait handles and ISO packet info arrays for CyUSB IN
 * transfers, and follows the dispose pattern: Dispose runs ReleaseResources through Dispose(true)
 * and then suppresses finalization.
 */
using System;
using System.Threading;
using CyUSB;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal partial class EPInThreadData : IDisposable
	{
		/// <summary>
		/// With disposing false nothing is released, so only an explicit Dispose call frees the
		/// resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ReleaseResources();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public int bufferSize;
		public int isoPacketBlockSize;
		public bool success;
		public int queueSize;
		public int packetsPerTransfer;

		public bool[] eventSuccess;
		public WaitHandle[] hEvents;
		public ValueType[][] gcHandles;
		public byte[][] ovLaps;
		public byte[][] cmdBufs;
		public byte[][] xferBufs;
		public ISO_PKT_INFO[][] isoPktBufs;
	};
}
