/*
 * Models a command control block with opcode, version, timestamp, loop settings, payload with its
 * item and byte indexes, checksum and timeout. A 32-bit flag word is changed and tested one bit at
 * a time by the set, clear and get methods, so setting one flag leaves the others untouched.
 * ToString dumps every field, then the payload in hex, for debugging.
 */
using System;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class ControlData
	{
		public ControlData()
		{
		}

		public short m_OpCode;
		public double m_UTC_JD;
		/// <summary>
		/// Bit map used by the methods below: 0x2 success, 0x4 immediate, 0x8 ack, 0x10 loop, and
		/// the sign bit 0x80000000 for WSM, so a set WSM bit makes the value negative.
		/// </summary>
		public int m_Flags;
		public int m_rptCmdLoopCnt;
		public int m_loopDly_mSec;
		public short m_Ver;
		public short m_PayLoadItemIndex;
		public Int32 m_PayLoadByteCnt;
		public Int32 m_PayLoadByteIndex;
		public byte[] m_hPayLoad;
		public Int32 m_checksum;

		public Int32 m_xmitTimeout_mSec;

		public void mSetImmed()
		{
			m_Flags |= 0x4;
		}

		public void mSetSuccess()
		{
			m_Flags |= 0x2;
		}


		public void mSetAck()
		{
			m_Flags |= 0x8;
		}

		public void mSetLoop()
		{
			m_Flags |= 0x10;
		}

		public void mSetWSM()
		{
			// 0x80000000 is a uint literal outside int range, so unchecked is needed to cast it to
			// int.MinValue.
			m_Flags |= unchecked((int)0x80000000);
		}

		public void mClrImmed()
		{
			m_Flags &= unchecked(~(0x4));
		}

		public void mClrSuccess()
		{
			m_Flags &= unchecked(~(0x2));
		}


		public void mClrAck()
		{
			m_Flags &= unchecked(~(0x8));
		}

		public void mClrLoop()
		{
			m_Flags &= unchecked(~(0x10));
		}

		public void mClrWSM()
		{
			// Masking with 0x7fffffff clears only the sign bit, which is the WSM flag.
			m_Flags &= 0x7fffffff;
		}

		public bool mGetImmed()
		{
			bool mGetImmed;
			mGetImmed = false;
			if (0 != (m_Flags & 0x4))
			{
				mGetImmed = true;
			}
			return mGetImmed;
		}

		public bool mGetSuccess()
		{
			bool mGetSuccess;
			mGetSuccess = false;
			if (0 != (m_Flags & 0x2))
			{
				mGetSuccess = true;
			}
			return mGetSuccess;
		}

		public bool mGetAck()
		{

			bool mGetAck;
			mGetAck = false;
			if (0 != (m_Flags & 0x8))
			{
				mGetAck = true;
			}
			return mGetAck;
		}

		public bool mGetLoop()
		{

			bool mGetLoop;
			mGetLoop = false;
			if (0 != (m_Flags & 0x10))
			{
				mGetLoop = true;
			}
			return mGetLoop;
		}

		public bool mGetWSM()
		{
			bool mGetWSM;
			mGetWSM = false;
			if (0 != (m_Flags & unchecked((int)0x80000000)))
			{
				mGetWSM = true;
			}
			return mGetWSM;
		}

		public override string ToString()
		{
			string debugControl = "";
			debugControl = debugControl + "\r\n" + "Version = " + m_Ver;
			debugControl = debugControl + "\r\n" + "OpCode = " + m_OpCode;
			debugControl = debugControl + "\r\n" + "Flags = " + m_Flags;
			debugControl = debugControl + "\r\n" + "UTC_JD = " + m_UTC_JD;
			debugControl = debugControl + "\r\n" + "Checksum = " + m_checksum;
			debugControl = debugControl + "\r\n" + "Loop Count = " + m_rptCmdLoopCnt;
			debugControl = debugControl + "\r\n" + "Loop Delay = " + m_loopDly_mSec;
			debugControl = debugControl + "\r\n" + "Item Index = " + m_PayLoadItemIndex;
			debugControl = debugControl + "\r\n" + "Byte Count = " + m_PayLoadByteCnt;
			debugControl = debugControl + "\r\n" + "Byte Index = " + m_PayLoadByteIndex;
			debugControl = debugControl + "\r\n" + "Transmit Timeout = " + m_xmitTimeout_mSec;
			// m_hPayLoad must be non-null here, because foreach over null throws
			// NullReferenceException.
			Int32 n = 0;
			foreach (byte m in m_hPayLoad)
			{
				debugControl = debugControl + (m).ToString("X2") + " ";
				// This tests n modulo 10, so a line break follows the bytes at positions 0, 10, 20
				// and so on: the first payload row holds one byte and later rows hold ten.
				if (0 == n - ((int)n / 10) * 10)
				{
					debugControl = debugControl + "\r\n";
				}
				n += 1;
			}
			return debugControl;
		}

	}
}
