using System;
using System.IO;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    // The table and the files on the remote: read from it, written to it, through its EEPROMs.
    partial class LzrRmtFS
    {
        /// <summary>Told of each EEPROM transfer: read or write, chip, address, bytes, bytes still to go.</summary>
        public delegateRmtFileSysXact m_hXactCallBack;

        /// <summary>
        /// Reads the table from the remote: the chain of records that starts at logical address 0
        /// and ends at the first record that does not check out (an erased or formatted start
        /// leaves the table empty). False when the remote does not answer.
        /// </summary>
        public bool mLoadFat(TruRemoteControl hRmt)
        {
            WFSFatRecord hFatRec;
            byte[] dta;
            int nAddr = 0;

            mFatImageReset();
            m_hRmtFileSysFat = new System.Collections.ArrayList();
            while (nAddr >= 0 && nAddr < mCapacity())
            {
                dta = mRmtXfer(hRmt, nAddr, null, Math.Min(256, mCapacity() - nAddr));
                if (dta == null) return false;
                try
                {
                    hFatRec = WFSFatRecord.CreateFromMemory(dta);
                }
                catch (EndOfStreamException)
                {
                    hFatRec = null;
                }
                if (hFatRec == null) break;
                hFatRec.m_FatAddr = nAddr;
                m_hRmtFileSysFat.Add(hFatRec);
                mSeqMemMapFat(hFatRec, true);
                mSeqMemMapFat(hFatRec, false);
                nAddr = hFatRec.m_NextFatRecAddr;
            }
            mPrepFatLinks(false);
            m_bInit = true;
            return true;
        }

        /// <summary>
        /// Stores the local file as one segment, its record followed by its data, in the lowest gap
        /// of the storage map that holds both, then writes back the records that changed. False when
        /// the file is missing, does not fit, or the remote does not take it.
        /// </summary>
        public bool mWriteFile(TruRemoteControl hRmt, string hStrFilePath)
        {
            WFSFatRecord hFatRec = mEstFatEntry(hStrFilePath);
            int nAddr = 0;

            if (hFatRec == null) return false;
            hFatRec.m_FileSegmentIndx = 1;
            hFatRec.m_FileSegmentCount = 1;
            hFatRec.m_FileSegmentLen = hFatRec.m_FileLength;
            if (m_hStorageMediumMap != null)
            {
                foreach (WFSMemoryMap pMemMap in m_hStorageMediumMap)
                {
                    if (pMemMap.mMemAddrLoc - nAddr >= hFatRec.m_FatByteCnt + hFatRec.m_FileLength) break;
                    nAddr = Math.Max(nAddr, pMemMap.mMemAddrLoc + pMemMap.mMemConsumed);
                }
            }
            if (nAddr + hFatRec.m_FatByteCnt + hFatRec.m_FileLength > mCapacity()) return false;
            hFatRec.m_FatAddr = nAddr;
            hFatRec.m_FileSegmentAddr = nAddr + hFatRec.m_FatByteCnt;
            if (mRmtXfer(hRmt, hFatRec.m_FileSegmentAddr, File.ReadAllBytes(hStrFilePath), hFatRec.m_FileLength) == null) return false;
            m_hRmtFileSysFat.Add(hFatRec);
            mPrepFatLinks(true);
            mSeqMemMapFat(hFatRec, true);
            mSeqMemMapFat(hFatRec, false);
            return mFlushFat(hRmt);
        }

        /// <summary>
        /// Reads the file mOpenFileRd opened, segment by segment, into hStrFilePath. True when its
        /// bytes add up to the checksum its record holds; nothing is written otherwise.
        /// </summary>
        public bool mReadFile(TruRemoteControl hRmt, string hStrFilePath)
        {
            MemoryStream hFileBytes = new MemoryStream();
            byte[] dta;

            for (WFSFatRecord hSeg = m_hOpenFatRec; hSeg != null && hSeg != m_hOpenFatRec.m_NextFileFatRec; hSeg = hSeg.m_NextFatRec)
            {
                dta = mRmtXfer(hRmt, hSeg.m_FileSegmentAddr, null, hSeg.m_FileSegmentLen);
                if (dta == null) return false;
                hFileBytes.Write(dta, 0, dta.Length);
                foreach (byte b in dta) m_RdBkCheckSum += b;
                m_hOpenFatRec.m_FileBytesProcessed += dta.Length;
            }
            if (m_RdBkCheckSum != m_hOpenFatRec.m_FileChecksum) return false;
            File.WriteAllBytes(hStrFilePath, hFileBytes.ToArray());
            return true;
        }

        /// <summary>Writes every record changed since it was read or written back to the remote.</summary>
        public bool mFlushFat(TruRemoteControl hRmt)
        {
            foreach (WFSFatRecord hFatRec in m_hRmtFileSysFat)
            {
                if (hFatRec.m_bDirty)
                {
                    if (mRmtXfer(hRmt, hFatRec.m_FatAddr, hFatRec.GetBytes(), hFatRec.m_FatByteCnt) == null) return false;
                    hFatRec.m_bDirty = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads (hBytes null) or writes ByteCnt bytes at a logical address, split where a chip ends
        /// and into blocks of at most 1024 bytes. Returns the bytes, or null when the remote fails.
        /// </summary>
        byte[] mRmtXfer(TruRemoteControl hRmt, int logicalAddr, byte[] hBytes, int ByteCnt)
        {
            sbyte DevId = 0;
            int DevByteAddr = 0, DevBytesAvail = 0, Cnt = 0;
            byte[] hPart;
            byte[] hRetVal = hBytes ?? new byte[ByteCnt];

            for (int Done = 0; Done < ByteCnt; Done += Cnt)
            {
                if (!mGetPhyLoc(logicalAddr + Done, ref DevId, ref DevByteAddr, ref DevBytesAvail)) return null;
                Cnt = Math.Min(Math.Min(DevBytesAvail, ByteCnt - Done), 1024);
                if (hBytes == null)
                {
                    hPart = hRmt.mEEPROM_Rd(DevId, DevByteAddr, Cnt, null);
                    if (hPart == null || hPart.Length != Cnt) return null;
                    Array.Copy(hPart, 0, hRetVal, Done, Cnt);
                }
                else
                {
                    hPart = new byte[Cnt];
                    Array.Copy(hBytes, Done, hPart, 0, Cnt);
                    if (!hRmt.mEEPROM_Wrt(DevId, DevByteAddr, hPart, null)) return null;
                }
                if (m_hXactCallBack != null)
                {
                    m_hXactCallBack(hRmt, hBytes == null ? "read" : "write", (byte)DevId, (short)DevByteAddr, Cnt, ByteCnt - Done - Cnt);
                }
            }
            return hRetVal;
        }

        /// <summary>Logical bytes on all chips: their capacity less what lies below the table's start.</summary>
        int mCapacity()
        {
            return m_MaxDevCount * m_DevCapacityBytes - m_FirstFatEntryAddr;
        }
    }
}
