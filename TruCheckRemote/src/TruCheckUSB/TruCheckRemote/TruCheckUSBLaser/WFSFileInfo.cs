using System;
using CyUSB;

using TruCheckUSB.TruCheckAPI.TruCheckAPI_Core;
using TruCheckUSB.TruCheckRemote;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class WFSFileInfo
    {
        public string m_hStrFileName; // file name - no path
        public string m_hStrFilePath; // path
        /// <summary>
        /// Held as ValueType, the same type mGetCalendarDate returns its DateTime as.
        /// </summary>
        public ValueType m_hUTC_file_timestamp;
        /// <summary>
        /// Stored as long here, while WFSFatRecord keeps the length as int.
        /// </summary>
        public long m_file_len; // file size in bytes
        public int m_rmt_fs_addr; // address of the file on the file-system
        public int m_saved_segments;
        public long m_file_checksum;
    }


}
