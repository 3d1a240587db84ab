
/*
 * Gathers per-device state: the CyUSB device handle, EEPROM images, identity, control block and
 * motor settings, plus scanner and A/D converter parameters and a notify message.
 */
using CyUSB;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class RemoteConfiguration
	{
		/// <summary>
		/// Only the three metric objects are created here; mCSObj, m_hFiles and m_hDevUSB stay null
		/// until assigned.
		/// </summary>
		public RemoteConfiguration()
		{
			m_hID = new ConfigMetrics();
			m_hCDB = new ControlData();
			m_hMtrCfg = new MotorMetrics();
		}

		public object mCSObj;

		public eeproms m_hFiles;

		public ControlData m_hCDB;
		public MotorMetrics m_hMtrCfg;
		public ConfigMetrics m_hID;

		public USBDevice m_hDevUSB;

		public byte m_DiagByte;
		public double m_ScannerFreqHz;
		public double m_A2D_SmplFreqHz;
		public double m_A2D_MinValVolts;
		public double m_A2D_MaxValVolts;
		public double m_A2D_OffsetVolts;
		public double m_A2D_Gain;
		public double m_dom_utc_jd;
		public double m_dofu_utc_jd;
		public string m_hStrNotifyMsg;
	}
}
