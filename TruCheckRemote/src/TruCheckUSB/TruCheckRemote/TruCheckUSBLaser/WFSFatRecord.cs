/*
 * Serializes one FAT record: file name and directory, timestamp, size, the file segment the record
 * covers and the addresses of neighboring records, ending with a checksum over every preceding
 * byte. GetBytes writes the fields with BinaryWriter in a fixed order, and CreateFromMemory reads
 * them back in that order, returning null for unknown revisions or checksum mismatches. Revision 0
 * records use a byte sum and are upgraded to revision 1, which uses CRC32. Both directions depend
 * on ComputeSizeInBytes matching, byte for byte, what BinaryWriter produces.
 */
using System.IO;
using System.Text;

using TruCheckUSB.TruCheckAPI.TruCheckAPI_Core;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    /// <summary>
    /// This uses the instance method crc32.ComputeInt32Hash(bytes)
    /// </summary>
    class WFSFatRecord
    {
        /// <summary>
        /// Shared by all instances and used for revision 1 checksums when reading and when writing.
        /// </summary>
        static CRC32 crc32 = new CRC32();

        /// <summary>
        /// Selects the checksum scheme. Revisions 0 and 1 share one layout, and anything above 1 is
        /// rejected on read.
        /// </summary>
        public byte m_FatRev;
        public string m_hStrFileName; // file name - no path
        public string m_hStrDirectory; // path
        public double m_UTC_JD_Mod;
        public int m_FileLength; // file size in bytes
        public int m_FileSegmentAddr; // address of the file on the file-system
        public int m_FileSegmentLen; // size of the segment for this FatRec
        public byte m_FileSegmentIndx;
        public byte m_FileSegmentCount;
        /// <summary>
        /// Stored addresses of neighboring records. Reading does not rebuild the object links in
        /// m_NextFatRec and its siblings from them; those links start null.
        /// </summary>
        public int m_NextFatRecAddr;
        public int m_PrevFatRecAddr;
        public int m_NextFileFatRecAddr;
        public int m_PrevFileFatRecAddr;
        public long m_FileChecksum;
        public int m_FatChecksum;

        /// <summary>
        /// These are *NOT* persisted to the file-system - they are runtime helpers
        /// </summary>
        public bool m_bDirty;
        public int m_FatAddr;
        public int m_FatByteCnt;
        public int m_FileBytesProcessed;
        public FileInfo m_hFileDetail; // retain full file info
        public WFSFatRecord m_NextFatRec, m_PrevFatRec, m_NextFileFatRec, m_PrevFileFatRec;

        /// <summary>
        /// Revision 1 takes CRC32 over the range, and every other revision sums the bytes as
        /// unsigned values, so bytes 1, 2, 3 give 6.
        /// </summary>
        public static int ComputeChecksum(byte[] memBytes, int offset, int count, byte rev)
        {
            int temp = 0;
            if (rev != 1)
            {
                for (int i = offset, B = offset + count; i < B; i++)
                {
                    temp += memBytes[i];
                }
            }
            else
            {
                temp = (int)crc32.ComputeInt32Hash(memBytes, offset, count);
            }
            return temp;
        }

        public static WFSFatRecord CreateFromMemory(byte[] memBytes)
        {
            WFSFatRecord retVal = new WFSFatRecord();
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(memBytes));
                byte rev = reader.ReadByte();
                retVal.m_FatRev = rev;
                if (rev <= 1)
                {
                    retVal.m_hStrFileName = reader.ReadString();
                    retVal.m_hStrDirectory = reader.ReadString();
                    retVal.m_UTC_JD_Mod = reader.ReadDouble();
                    retVal.m_FileLength = reader.ReadInt32();
                    retVal.m_FileSegmentAddr = reader.ReadInt32();
                    retVal.m_FileSegmentLen = reader.ReadInt32();
                    retVal.m_FileSegmentIndx = reader.ReadByte();
                    retVal.m_FileSegmentCount = reader.ReadByte();
                    retVal.m_NextFatRecAddr = reader.ReadInt32();
                    retVal.m_PrevFatRecAddr = reader.ReadInt32();
                    retVal.m_NextFileFatRecAddr = reader.ReadInt32();
                    retVal.m_PrevFileFatRecAddr = reader.ReadInt32();
                    retVal.m_FileChecksum = reader.ReadInt64();
                    retVal.m_FatChecksum = reader.ReadInt32();

                    retVal.m_NextFatRec = null;
                    retVal.m_PrevFatRec = null;
                    retVal.m_NextFileFatRec = null;
                    retVal.m_PrevFileFatRec = null;

                    // Must run after both strings are read, since their lengths are part of the
                    // size. The last 4 bytes are the stored checksum and are excluded.
                    int computesize = retVal.ComputeSizeInBytes() - 4;
                    //if checksums match 
                    if (ComputeChecksum(memBytes, 0, computesize, retVal.m_FatRev) == retVal.m_FatChecksum)
                    {
                        // A valid revision 0 record is upgraded in memory only: memBytes is
                        // unchanged, and m_bDirty is not set here.
                        if (retVal.m_FatRev == 0)
                        {
                            retVal.m_FatRev = 1;
                            int temp = (int)crc32.ComputeInt32Hash(memBytes, 0, computesize);
                            retVal.m_FatChecksum = temp;
                        }
                    }
                    else retVal = null;
                }
                else
                {
                    retVal = null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Both strings start null, and ComputeSizeInBytes and GetBytes throw on a null name or
        /// directory, so both must be set first.
        /// </summary>
        public WFSFatRecord()
        {
            m_FatRev = 1;
            m_FatChecksum = 0;
            m_FileChecksum = 0;
        }


        /// <summary>
        /// Matches BinaryWriter's string format, which uses one prefix byte per 7 bits of the byte
        /// count; a 200-byte string therefore takes 2 + 200 = 202 bytes.
        /// </summary>
        private static int StringSizeInBytes(string s)
        {
            int byteCount = Encoding.UTF8.GetByteCount(s);
            int prefix = 1;
            for (uint v = (uint)byteCount; v >= 0x80; v >>= 7)
            {
                prefix++;
            }
            return prefix + byteCount;
        }

        /// <summary>
        /// Counts each string as BinaryWriter writes it: a 7-bit encoded length prefix plus its
        /// UTF-8 bytes. E.g. "a.txt" in "dir": 53
        /// fixed bytes plus 8 characters gives 61. For revs above 1 the last m_FatByteCnt is
        /// returned unchanged.
        /// </summary>
        public int ComputeSizeInBytes()
        {
            if (m_FatRev <= 1)
            {
                m_FatByteCnt = 1; //for FatRev
                m_FatByteCnt += StringSizeInBytes(m_hStrFileName); //length prefix plus UTF-8 bytes of m_hStrFileName;
                m_FatByteCnt += StringSizeInBytes(m_hStrDirectory); //length prefix plus UTF-8 bytes of m_hStrDirectory;
                m_FatByteCnt += 8; //double m_UTC_JD_Mod;
                m_FatByteCnt += 4; //int m_FileLength;
                m_FatByteCnt += 4; //int m_FileSegmentAddr;
                m_FatByteCnt += 4; //int m_FileSegmentLen;
                m_FatByteCnt += 1; //byte m_FileSegmentIndx;
                m_FatByteCnt += 1; //byte m_FileSegmentCount;
                m_FatByteCnt += 4; //int m_NextFatRecAddr;
                m_FatByteCnt += 4; //int m_PrevFatRecAddr;
                m_FatByteCnt += 4; //int m_NextFileFatRecAddr;
                m_FatByteCnt += 4; //int m_PrevFileFatRecAddr;
                m_FatByteCnt += 8; //long m_FileChecksum;
                m_FatByteCnt += 4; //int m_FatChecksum;
            }
            return m_FatByteCnt;
        }

        /// <summary>
        /// Writes the fields in the order CreateFromMemory reads them, checksums the first memSize
        /// - 4 bytes already in the buffer, then appends the result and stores it in m_FatChecksum.
        /// The stream starts with capacity memSize, so GetBuffer returns an array of exactly that
        /// length when the computed size matches what is written.
        /// </summary>
        public byte[] GetBytes()
        {
            int memSize = ComputeSizeInBytes();
            MemoryStream memStrm = new MemoryStream(memSize);
            BinaryWriter strmWrite = new BinaryWriter(memStrm);
            strmWrite.Write(m_FatRev);
            strmWrite.Write(m_hStrFileName);
            strmWrite.Write(m_hStrDirectory);
            strmWrite.Write(m_UTC_JD_Mod);
            strmWrite.Write(m_FileLength);
            strmWrite.Write(m_FileSegmentAddr);
            strmWrite.Write(m_FileSegmentLen);
            strmWrite.Write(m_FileSegmentIndx);
            strmWrite.Write(m_FileSegmentCount);
            strmWrite.Write(m_NextFatRecAddr);
            strmWrite.Write(m_PrevFatRecAddr);
            strmWrite.Write(m_NextFileFatRecAddr);
            strmWrite.Write(m_PrevFileFatRecAddr);
            strmWrite.Write(m_FileChecksum);
            int temp = ComputeChecksum(memStrm.GetBuffer(), 0, memSize - 4, m_FatRev);
            m_FatChecksum = temp;
            strmWrite.Write(temp);

            return memStrm.GetBuffer();
        }
    }
}
