/*
 * eeproms groups five EEPROM images; each eeprom_content records the selected ID, start address,
 * requested byte count, capacity and the bytes read, all left at default values until assigned.
 */
using System;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
	internal class eeproms
	{
		public eeprom_content hDS2432;
		public eeprom_content hEEPROM_1;
		public eeprom_content hEEPROM_2;
		public eeprom_content hEEPROM_3;
		public eeprom_content hEEPROM_4;
	}

	internal class eeprom_content
	{
		public int m_SelEEPromID;

		public int m_BegRdByteAddr;
		public int m_ReqByteCntRpt;
		public Int32 m_Capacity;
		public byte[] m_hEEPromRdBytes;
	}
}
