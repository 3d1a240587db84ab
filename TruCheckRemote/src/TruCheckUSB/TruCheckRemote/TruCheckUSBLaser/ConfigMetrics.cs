/*
 * Holds a device's identity data: unique ID, serial, firmware revision, assembly and board numbers
 * with their revisions, and byte arrays for the message authentication code, the page data SHA-1
 * and the set-secret response.
 */
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	public class ConfigMetrics
	{
		public ConfigMetrics()
		{
		}

		//Caluculated from RdIDROM command
		public double m_unique_id;
		public string m_hStrUniqueID;
		public string m_hStrSN;
		public string m_hStrFwRev;
		public int m_Assy;
		public int m_AssyRev;
		public int m_MainPca;
		public int m_MainPcaRev;
		public int m_CarriagePca;
		public int m_CarriagePcaRev;

		public byte[] m_hMsgAuthCode;

		public byte[] m_hPageDataSHA1;
		public byte[] m_hSetSecretResponse;

		public string m_hStrPrvAcqDesc;
	}
}
