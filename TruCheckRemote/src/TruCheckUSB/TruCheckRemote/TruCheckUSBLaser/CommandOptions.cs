/*
 * Holds per-command options: ack, immediate and m_bRalmevioMfg flags, repeat count, repeat delay
 * and transmit timeout in milliseconds.
 */
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class CommandOptions
	{
		public CommandOptions()
		{
		}

		public bool m_bAck;
		public bool m_bImmed;
		public bool m_bRalmevioMfg;
		public int m_repeat;
		public int m_repeatDly_mSec;
		public int m_xmitTimeout_mSec;
	}
}
