/*
 * Keeps an in-memory image of a remote file system's allocation table and maps one flat logical
 * address space onto several devices. The table is a list of WFSFatRecord entries, and the storage
 * map is a list of WFSMemoryMap entries sorted by address. The table's list order is the record
 * chain: mPrepFatLinks rebuilds the record-to-record links and the file-to-file links from that
 * order, and the lookup and purge methods depend on those links. mOpenFileRd sets the open record,
 * the pending record and the pending remote address that later transfers start from. mPurgeFile
 * removes a file's records, relinks the rest and rebuilds the storage map from scratch, while
 * mEstFatEntry builds a new, unplaced record for a local file and mFatImageReset returns
 * everything to the constructed state.
 */
using System;
using System.Windows.Forms;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    partial class LzrRmtFS : IDisposable
    {
        /// <summary>
        /// Within this class it is only ever set to false, by the constructor and by
        /// mFatImageReset.
        /// </summary>
        public bool m_bInit;
        WFSFatRecord m_hOpenFatRec;
        /// <summary>
        /// Record where the next remote transfer starts; it is set together with
        /// m_PendingRmtFileSysAddr and m_PendingDiskFilePos.
        /// </summary>
        WFSFatRecord m_hPendingFat;

        /// <summary>
        /// mPrepFatLinks sets this, and only the constructor and mFatImageReset clear it; while it
        /// is true, mOpenFileRd skips relinking.
        /// </summary>
        bool m_bFatLinksCurrent;

        /// <summary>
        /// Logical remote address of the pending transfer; after a failed open it is int.MaxValue,
        /// meaning no file is pending.
        /// </summary>
        int m_PendingRmtFileSysAddr;
        int m_PendingDiskFilePos;

        byte m_FirstDevFirstEntry;
        /// <summary>
        /// mGetPhyLoc tries at most this many devices, while mCalcRmtFileSysAddr checks against its
        /// own fixed limit of 4.
        /// </summary>
        byte m_MaxDevCount;
        /// <summary>
        /// Bytes reserved at the start of the first device before logical address 0. With four
        /// 32768-byte devices, the logical space runs from 0 to 126975.
        /// </summary>
        short m_FirstFatEntryAddr;
        int m_DevCapacityBytes;

        /// <summary>
        /// Read-back checksum; each open and each reset set it to zero.
        /// </summary>
        long m_RdBkCheckSum;

        /// <summary>
        /// WFSMemoryMap entries, kept in ascending address order by mSeqMemMapFat. It is null until
        /// the first entry is mapped, and a purge throws it away and rebuilds it.
        /// </summary>
        System.Collections.ArrayList m_hStorageMediumMap;

        /// <summary>
        /// WFSFatRecord entries whose list order defines the chain that mPrepFatLinks turns into
        /// links; null means no image is loaded.
        /// </summary>
        System.Collections.ArrayList m_hRmtFileSysFat;

        public LzrRmtFS()
        {
            m_hStorageMediumMap = null;
            m_hRmtFileSysFat = null;

            // Device ids start at 1, which matches the range 1 to 4 that mCalcRmtFileSysAddr
            // accepts.
            m_FirstDevFirstEntry = 1;
            m_FirstFatEntryAddr = 4096;
            m_DevCapacityBytes = 32 * 1024;
            m_MaxDevCount = 4;

            m_hOpenFatRec = null;
            m_hPendingFat = null;

            m_PendingRmtFileSysAddr = 0;
            m_PendingDiskFilePos = 0;

            m_RdBkCheckSum = 0;
            m_bInit = false;
            m_bFatLinksCurrent = false;

        }

        /// <summary>
        /// Empty; Dispose(true) calls it, so disposing releases nothing.
        /// </summary>
        void destructor()
        {
        }

        /// <summary>
        /// Both lists are emptied before they are dropped, so any other holder of the same list
        /// objects also sees them empty.
        /// </summary>
        public void mFatImageReset()
        {
            System.Collections.ArrayList hX;

            hX = m_hRmtFileSysFat;
            if (hX != null) hX.Clear();
            hX = m_hStorageMediumMap;
            if (hX != null) hX.Clear();

            m_hRmtFileSysFat = null;
            m_hStorageMediumMap = null;

            m_bInit = false;
            m_hOpenFatRec = null;
            m_hPendingFat = null;

            m_PendingRmtFileSysAddr = 0;
            m_PendingDiskFilePos = 0;

            m_RdBkCheckSum = 0;
            m_bFatLinksCurrent = false;
        }

        /// <summary>
        /// Finds a record by file name only and takes the first match in list order; the path's
        /// directory is not compared. On a match, the record becomes both open and pending, the
        /// remote address is set to its data segment, and the local position and byte counter are
        /// set to 0. With no match or no image loaded, both records are cleared and the remote
        /// address becomes int.MaxValue.
        /// </summary>
        public bool mOpenFileRd(string hStrFilePath)
        {
            WFSFatRecord hCompFat;
            int Entry;
            bool bRetVal = false;
            System.IO.FileInfo hFileRef;

            hFileRef = new System.IO.FileInfo(hStrFilePath);
            m_RdBkCheckSum = 0;

            if (m_hRmtFileSysFat != null)
            {
                // Relinks with bMarkDirty false, so address fields corrected here do not flag any
                // record as dirty.
                if (!m_bFatLinksCurrent) mPrepFatLinks(false);

                m_hOpenFatRec = null;
                for (Entry = 0; Entry < m_hRmtFileSysFat.Count; Entry++)
                {
                    hCompFat = (WFSFatRecord)(m_hRmtFileSysFat[Entry]);
                    if (hCompFat.m_hStrFileName == (hFileRef.Name))
                    {
                        m_hOpenFatRec = hCompFat;
                        m_hPendingFat = hCompFat;
                        m_PendingRmtFileSysAddr = hCompFat.m_FileSegmentAddr;
                        m_PendingDiskFilePos = 0;
                        // The record keeps the FileInfo built from the path passed in, whose
                        // directory may differ from the record's stored m_hStrDirectory.
                        hCompFat.m_hFileDetail = hFileRef;
                        m_hOpenFatRec.m_FileBytesProcessed = 0;
                        bRetVal = true;
                        break;
                    }
                }
            }

            if (!bRetVal)
            {
                m_hOpenFatRec = null;
                m_hPendingFat = null;
                m_PendingRmtFileSysAddr = int.MaxValue;
                m_PendingDiskFilePos = 0;
            }
            return bRetVal;
        }

        /// <summary>
        /// Purges the first record whose name matches the path's file name. Returns false when no
        /// image is loaded or nothing matches.
        /// </summary>
        public bool mDeleteFile(string hStrFilePath)
        {
            int Entry;
            bool bRetVal = false;
            WFSFatRecord hCompFat = null;
            System.IO.FileInfo hFileRef;

            hFileRef = new System.IO.FileInfo(hStrFilePath);

            if (m_hRmtFileSysFat != null)
            {
                // Relinks with dirty marking first, because mPurgeFile follows m_NextFatRec and
                // m_NextFileFatRec, and these must match the current list order.
                mPrepFatLinks(true);
                for (Entry = 0; Entry < m_hRmtFileSysFat.Count; Entry++)
                {
                    hCompFat = (WFSFatRecord)(m_hRmtFileSysFat[Entry]);
                    if (hCompFat.m_hStrFileName == (hFileRef.Name))
                    {
                        bRetVal = mPurgeFile(hCompFat);
                        break;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Turns a logical address into a device id, a byte address on that device and the bytes
        /// left to the device's end. Device 1 holds logical 0 to 28671 at bytes 4096 to 32767, and
        /// each later device i+1 starts at i*32768-4096. For example, logical 30000 gives device 2,
        /// byte 1328, with 31440 bytes available.
        /// </summary>
        unsafe bool mGetPhyLoc(int logicalAddr, ref sbyte DevId, ref Int32 DevByteAddr, ref Int32 DevBytesAvail)
        {
            byte i;
            int nFromAddr, nThruAddr;
            Int16 nFirstUsable;
            int nAvailable;
            bool bRetVal = false;

            for (i = 0; i < m_MaxDevCount; i++)
            {
                DevId = (sbyte)(m_FirstDevFirstEntry + i);
                nAvailable = m_DevCapacityBytes;
                nFromAddr = i * nAvailable - m_FirstFatEntryAddr; //Initial start reduced by fat table overhead
                nThruAddr = nFromAddr + nAvailable - 1; //Initial span extended to account for fat table overhead
                DevByteAddr = logicalAddr - nFromAddr;
                if (i == 0)
                { //Note fat recs always low in memory for first usb controlled device so that file proximity is maximized
                    //as long as only one instance of windows app addresses the firmware because (fat recs always cause a second 
                    //physical file spread in memory when requested in ascending memory sequence alternating with file data retreival
                    //using the same read file op
                    DevId = (sbyte)m_FirstDevFirstEntry;
                    nFromAddr = 0;
                    nFirstUsable = m_FirstFatEntryAddr;
                    // With the defaults this is 28671: the device's 32768 bytes minus the 4096
                    // reserved bytes, minus one for an inclusive end.
                    nThruAddr = -1 - nFirstUsable + m_DevCapacityBytes;
                    DevByteAddr = nFirstUsable + logicalAddr;
                }

                if (logicalAddr >= nFromAddr && logicalAddr <= nThruAddr)
                { //Logical addrss falls into matching address range for the target device/chip
                    DevBytesAvail = nThruAddr - logicalAddr + 1; //Number of bytes remaining in address range matching target device
                    bRetVal = true;
                    break;
                }
            }

            if (!bRetVal)
            {
                // Sentinel results for an address past the last device.
                DevId = (sbyte)(-1);
                DevByteAddr = int.MaxValue;
                DevBytesAvail = 0;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reverses mGetPhyLoc for device ids 1 to 4; any other id gives -1. Device 1 byte 4096
        /// gives 0, and device 2 byte 1328 gives 30000.
        /// </summary>
        int mCalcRmtFileSysAddr(byte DevId, int DevByteAddr)
        { //Returns the remote file system address for the device and device address specified
            int nLogicalAddr;

            if (DevId != 0 && DevId < 5)
            {
                nLogicalAddr = m_DevCapacityBytes * (DevId - 1) - (m_FirstFatEntryAddr) + DevByteAddr;
            }
            else
            {
                nLogicalAddr = -1;
            }
            return nLogicalAddr;
        }

        /// <summary>
        /// Adds one storage-map entry for a record, covering either its FAT bytes (bMapFat true) or
        /// its data segment. Returns false only for a null record; a data segment of length 0
        /// returns true and adds nothing.
        /// </summary>
        bool mSeqMemMapFat(WFSFatRecord hFatRec, bool bMapFat)
        {
            WFSMemoryMap pMemMap;
            int Cnt;
            bool bRetVal = false;

            if (hFatRec != null)
            {
                if (m_hStorageMediumMap == null) m_hStorageMediumMap = new System.Collections.ArrayList();
                // A FAT byte count of 0 is taken to mean the size was never computed, so it is
                // filled in before it is mapped.
                if (hFatRec.m_FatByteCnt == 0) hFatRec.ComputeSizeInBytes();
                pMemMap = new WFSMemoryMap();
                pMemMap.m_hFatRec = hFatRec;
                if (bMapFat)
                {
                    pMemMap.mMemAddrLoc = hFatRec.m_FatAddr;
                    pMemMap.mMemConsumed = hFatRec.m_FatByteCnt;
                }
                else
                {
                    pMemMap.mMemAddrLoc = hFatRec.m_FileSegmentAddr;
                    Cnt = hFatRec.m_FileSegmentLen;
                    pMemMap.mMemConsumed = Cnt;
                    if (Cnt == 0)
                    {
                        bRetVal = true;
                        return bRetVal;
                    }
                }

                // An entry below the first one goes to the front. Otherwise it goes into the first
                // gap where it is strictly above the entry before and strictly below the entry
                // after, and it is appended if no such gap exists. With a single existing entry,
                // an equal address goes after it.
                if (m_hStorageMediumMap.Count == 0)
                {
                    m_hStorageMediumMap.Add(pMemMap);
                    bRetVal = true;
                }
                else if (m_hStorageMediumMap.Count == 1)
                {
                    if (((WFSMemoryMap)(m_hStorageMediumMap[0])).mMemAddrLoc > pMemMap.mMemAddrLoc)
                    {
                        m_hStorageMediumMap.Insert(0, pMemMap);
                    }
                    else
                    {
                        m_hStorageMediumMap.Add(pMemMap);
                    }
                    bRetVal = true;
                }
                else
                {
                    if (pMemMap.mMemAddrLoc < ((WFSMemoryMap)(m_hStorageMediumMap[0])).mMemAddrLoc)
                    {
                        m_hStorageMediumMap.Insert(0, pMemMap);
                        bRetVal = true;
                        return bRetVal;
                    }
                    for (Cnt = 1; Cnt < m_hStorageMediumMap.Count; Cnt++)
                    {
                        if (pMemMap.mMemAddrLoc > ((WFSMemoryMap)(m_hStorageMediumMap[Cnt - 1])).mMemAddrLoc
                            && pMemMap.mMemAddrLoc < ((WFSMemoryMap)(m_hStorageMediumMap[Cnt])).mMemAddrLoc)
                        {
                            m_hStorageMediumMap.Insert(Cnt, pMemMap);
                            bRetVal = true;
                            return bRetVal;
                        }
                    }
                    m_hStorageMediumMap.Add(pMemMap);
                    bRetVal = true;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Removes every record of the file that starts at hFatRecRoot, following m_NextFatRec
        /// until it reaches the next file's first record or the end of the chain. It then repairs
        /// the head of the list, relinks with dirty marking and rebuilds the storage map. Returns
        /// false only for a null root or a missing or empty image.
        /// </summary>
        bool mPurgeFile(WFSFatRecord hFatRecRoot)
        {
            WFSFatRecord hBackAnchor;
            WFSFatRecord hFwdAnchor;
            int Entry, MaxLoop;
            WFSFatRecord hFileFatList;
            Int64 n64Tmp;
            WFSFatRecord hFySegFat;
            bool bRetVal = false;
            System.Collections.ArrayList hXX;

            MaxLoop = 500 * 1024;
            if (hFatRecRoot != null)
            {
                hXX = m_hRmtFileSysFat;
                if (hXX == null || hXX.Count == 0) return bRetVal;
                // The pending record now points at the head of the list as it was before any
                // records are removed.
                m_hPendingFat = (WFSFatRecord)(m_hRmtFileSysFat[0]);
                hFwdAnchor = hFatRecRoot.m_NextFileFatRec;
                hBackAnchor = hFatRecRoot.m_PrevFileFatRec;

                hFySegFat = hFatRecRoot;
                while (hFySegFat != hFwdAnchor)
                {
                    // MaxLoop counts down from 512000 so that a chain which links back on itself
                    // cannot loop forever. Removing a record that is no longer in the list has no
                    // effect.
                    if (MaxLoop-- == 0) break;
                    hFileFatList = hFySegFat.m_NextFatRec;
                    m_hRmtFileSysFat.Remove(hFySegFat);
                    if (hFileFatList == null) break;
                    hFySegFat = hFileFatList;
                }

                // With no file before or after, the table would be left empty, so an unnamed
                // record with no links is inserted and becomes pending.
                if (hBackAnchor == null && hFwdAnchor == null)
                {
                    hFatRecRoot = new WFSFatRecord();
                    m_hRmtFileSysFat.Insert(0, hFatRecRoot);
                    hFatRecRoot.m_bDirty = true;
                    hFatRecRoot.m_hStrFileName = "";
                    hFatRecRoot.m_hStrDirectory = "";
                    hFatRecRoot.m_NextFileFatRec = null;
                    hFatRecRoot.m_NextFatRec = null;
                    hFatRecRoot.m_NextFileFatRecAddr = int.MaxValue;
                    hFatRecRoot.m_NextFatRecAddr = int.MaxValue;
                    hFatRecRoot.m_PrevFileFatRec = null;
                    hFatRecRoot.m_PrevFatRec = null;
                    hFatRecRoot.m_PrevFileFatRecAddr = int.MaxValue;
                    hFatRecRoot.m_PrevFatRecAddr = int.MaxValue;
                    m_hPendingFat = hFatRecRoot;
                }
                else if (hFwdAnchor != null)
                {
                    if (hFatRecRoot.m_FatAddr == 0)
                    {  //The purged file held the first FAT slot - a phantom file rec is inserted ahead of the next file
                        hFatRecRoot = new WFSFatRecord();
                        m_hRmtFileSysFat.Insert(0, hFatRecRoot);
                        hFatRecRoot.m_bDirty = true;
                        hFatRecRoot.m_hStrFileName = "";
                        hFatRecRoot.m_hStrDirectory = "";
                        hFatRecRoot.m_NextFileFatRec = hFwdAnchor;
                        hFatRecRoot.m_NextFatRec = hFwdAnchor;
                        n64Tmp = hFwdAnchor.m_FatAddr;
                        hFatRecRoot.m_NextFileFatRecAddr = (int)n64Tmp;
                        hFatRecRoot.m_NextFatRecAddr = (int)n64Tmp;
                        hFwdAnchor.m_PrevFileFatRec = hFatRecRoot;
                        hFwdAnchor.m_PrevFatRec = hFatRecRoot;
                        n64Tmp = hFatRecRoot.m_FatAddr;
                        hFwdAnchor.m_PrevFileFatRecAddr = (int)n64Tmp;
                        hFwdAnchor.m_PrevFatRecAddr = (int)n64Tmp;
                        hFatRecRoot.ComputeSizeInBytes();
                    }
                }
                mPrepFatLinks(true);
                bRetVal = true;
                // The map is rebuilt from scratch because mSeqMemMapFat only adds entries, and the
                // purged records' entries would otherwise stay. Each remaining record adds its FAT
                // bytes and, if non-empty, its data segment.
                m_hStorageMediumMap = null;
                hXX = m_hRmtFileSysFat;
                if (hXX != null && hXX.Count != 0)
                {
                    for (Entry = 0; Entry < m_hRmtFileSysFat.Count; Entry++)
                    {
                        hFySegFat = (WFSFatRecord)(m_hRmtFileSysFat[Entry]);
                        mSeqMemMapFat(hFySegFat, true);
                        mSeqMemMapFat(hFySegFat, false);
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds a new FAT record for an existing local file: name, directory, creation time as a
        /// modified Julian date, length and a checksum of the contents. A null or empty path or a
        /// missing file returns null. A record whose computed size exceeds 256 bytes also returns
        /// null, after a warning box.
        /// </summary>
        WFSFatRecord mEstFatEntry(string hStrFilePath)
        {
            WFSFatRecord hFatRec = null;
            System.IO.FileInfo hFileRef;
            int Idx;
            byte[] dta;
            System.IO.FileStream hFileStream;
            string hStrX;
            System.DateTime hFileChangeTime;
            JulianDate hJDtmp = new JulianDate();

            if (hStrFilePath != null && hStrFilePath.Length != 0)
            {

                hFileRef = new System.IO.FileInfo(hStrFilePath);
                if (hFileRef.Exists)
                {
                    hFatRec = new WFSFatRecord();
                    hFatRec.m_FatRev = 1;
                    hFatRec.m_hFileDetail = hFileRef;
                    hFatRec.m_hStrFileName = hFileRef.Name;
                    if (hFileRef.DirectoryName != null)
                    {
                        hStrX = hFileRef.DirectoryName;
                    }
                    else
                    {
                        hStrX = "";
                    }
                    hFatRec.m_hStrDirectory = hStrX;
                    // The creation time is stored, not the last-write time.
                    hFileChangeTime = hFileRef.CreationTimeUtc;
                    hFatRec.m_UTC_JD_Mod = hJDtmp.mGetModJulianDate(hFileChangeTime);
                    hFatRec.m_FileLength = (int)(hFileRef.Length);
                    hFatRec.m_FileSegmentAddr = 0;
                    hFatRec.m_FileSegmentLen = 0;
                    hFatRec.m_FileSegmentCount = 0;
                    hFatRec.m_FileSegmentIndx = 0;
                    hFatRec.m_NextFatRecAddr = int.MaxValue;
                    hFatRec.m_PrevFatRecAddr = int.MaxValue;
                    hFatRec.m_NextFileFatRecAddr = int.MaxValue;
                    hFatRec.m_PrevFileFatRecAddr = int.MaxValue;
                    hFatRec.m_FileChecksum = 0;
                    hFatRec.m_FatChecksum = 0;
                    hFatRec.m_bDirty = true;
                    // int.MaxValue here and in the link address fields means not yet placed or no
                    // neighbour; mPrepFatLinks uses the same value at the chain ends.
                    hFatRec.m_FatAddr = int.MaxValue;
                    hFatRec.m_FatByteCnt = 0;
                    hFatRec.m_NextFatRec = null;
                    hFatRec.m_PrevFatRec = null;
                    hFatRec.m_NextFileFatRec = null;
                    hFatRec.m_PrevFileFatRec = null;
                    hFatRec.m_FileBytesProcessed = 0;
                    Idx = hFatRec.ComputeSizeInBytes();
                    if (Idx > 256)
                    {
                        MessageBox.Show("Directory location or file name lengths exceed the remote file system tracking capacity - Write Aborted", "Remote Write Overflow", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }

                    hFileStream = hFatRec.m_hFileDetail.OpenRead();
                    // The file is read in 512-byte blocks and every byte is added into
                    // m_FileChecksum. The loop stops at the first read that returns fewer than 512
                    // bytes.
                    do
                    {
                        dta = new byte[512]; //For file checksum computation - length is unknown
                        Idx = hFileStream.Read(dta, 0, 512);
                        for (int i = 0; i < Idx; i++) hFatRec.m_FileChecksum = dta[i] + hFatRec.m_FileChecksum;
                    }
                    while (Idx == 512);
                    hFileStream.Close();

                    hFatRec.ComputeSizeInBytes();
                }
            }
            return hFatRec;
        }

        /// <summary>
        /// Rebuilds all links from list order in two passes. The first pass points each record's
        /// m_PrevFatRec and m_NextFatRec at its list neighbours and sets the matching address
        /// fields to their m_FatAddr, or int.MaxValue at the ends. A record is marked dirty only
        /// when bMarkDirty is set and one of its addresses actually changed.
        /// </summary>
        void mPrepFatLinks(bool bMarkDirty)
        {
            WFSFatRecord hBack;
            WFSFatRecord hThis;
            WFSFatRecord hNext;
            int n;
            WFSFatRecord hNextFileFat;
            WFSFatRecord hStrtSegFatRec = null;
            WFSFatRecord hFyFatRec = null;
            WFSFatRecord hLoopFat;
            int nfte;
            int nptfte;

            System.Collections.ArrayList hX;

            hX = m_hRmtFileSysFat;
            if (hX == null || hX.Count == 0)
            {
                m_bFatLinksCurrent = true;
                return;
            }
            for (n = 0; n < m_hRmtFileSysFat.Count; n++)
            {
                hBack = null;
                if (n > 0) hBack = (WFSFatRecord)(m_hRmtFileSysFat[n - 1]);
                hThis = (WFSFatRecord)(m_hRmtFileSysFat[n]);
                hNext = null;
                if (m_hRmtFileSysFat.Count > n + 1) hNext = (WFSFatRecord)(m_hRmtFileSysFat[n + 1]);
                if (hBack != null)
                {
                    hBack.m_NextFatRec = hThis;
                    nptfte = hThis.m_FatAddr;
                    if (hBack.m_NextFatRecAddr != nptfte)
                    {
                        hBack.m_NextFatRecAddr = nptfte;
                        if (bMarkDirty) hBack.m_bDirty = true;
                    }
                    hThis.m_PrevFatRec = hBack;
                    nfte = hBack.m_FatAddr;
                    if (hThis.m_PrevFatRecAddr != nfte)
                    {
                        hThis.m_PrevFatRecAddr = nfte;
                        if (bMarkDirty) hThis.m_bDirty = true;
                    }
                }
                else
                {
                    hThis.m_PrevFatRec = null;
                    if (hThis.m_PrevFatRecAddr != int.MaxValue)
                    {
                        hThis.m_PrevFatRecAddr = int.MaxValue;
                        if (bMarkDirty) hThis.m_bDirty = true;
                    }
                }
                if (hNext != null)
                {
                    hThis.m_NextFatRec = hNext;
                    nfte = hNext.m_FatAddr;
                    if (hThis.m_NextFatRecAddr != nfte)
                    {
                        hThis.m_NextFatRecAddr = nfte;
                        if (bMarkDirty) hThis.m_bDirty = true;
                    }
                    hNext.m_PrevFatRec = hThis;
                    nfte = hThis.m_FatAddr;
                    if (hNext.m_PrevFatRecAddr != nfte)
                    {
                        hNext.m_PrevFatRecAddr = nfte;
                        if (bMarkDirty) hNext.m_bDirty = true;
                    }
                }
                else
                {
                    hThis.m_NextFatRec = null;
                    if (hThis.m_NextFatRecAddr != int.MaxValue)
                    {
                        hThis.m_NextFatRecAddr = int.MaxValue;
                        if (bMarkDirty) hThis.m_bDirty = true;
                    }
                }
            }

            hBack = null;
            hStrtSegFatRec = null;
            hFyFatRec = null;
            // A file starts at index 0, or at a record with segment index 1 and a non-empty name.
            // For the list [A1, A2, B1, C1], with A1, B1 and C1 as starts: A1 and A2 get previous
            // null and next B1, B1 gets A1 and C1, and C1 gets B1 and null. This pass never marks
            // records dirty.
            for (n = 0; n < m_hRmtFileSysFat.Count; n++)
            {
                hLoopFat = (WFSFatRecord)(m_hRmtFileSysFat[n]);
                if (n == 0 || (hLoopFat.m_FileSegmentIndx == 1 && hLoopFat.m_hStrFileName.Length != 0))
                {  //New file encountered - previous file chain needs to be wrapped
                   //or initialized
                    hBack = hStrtSegFatRec;
                    if (hLoopFat == hStrtSegFatRec) hBack = null;
                    hStrtSegFatRec = hLoopFat;
                    hFyFatRec = null;
                    hNextFileFat = null;
                    Int32 Enty = m_hRmtFileSysFat.IndexOf(hLoopFat);
                    if (Enty > -1 && m_hRmtFileSysFat.Count > (Enty + 1))
                        hNextFileFat = (WFSFatRecord)(m_hRmtFileSysFat[Enty + 1]);
                    if (hNextFileFat != null)
                    {
                        // The next file's start is found by walking the m_NextFatRec links set in
                        // the first pass, so the first pass must run before this one.
                        do
                        {
                            if (hNextFileFat.m_FileSegmentIndx == 1 && hNextFileFat.m_hStrFileName.Length != 0)
                            {
                                hFyFatRec = hNextFileFat;
                                break;
                            }
                            hNextFileFat = hNextFileFat.m_NextFatRec;
                        }
                        while (hNextFileFat != null);
                    }
                }
                // Every record, whether a start or a continuation, gets the current file's
                // previous and next file starts plus their FAT addresses, or int.MaxValue when
                // there is none.
                hLoopFat.m_PrevFileFatRec = hBack;
                if (hBack != null)
                {
                    nptfte = hBack.m_FatAddr;
                }
                else
                {
                    nptfte = int.MaxValue;
                }
                hLoopFat.m_PrevFileFatRecAddr = nptfte;
                hLoopFat.m_NextFileFatRec = hFyFatRec;
                if (hFyFatRec != null)
                {
                    nfte = hFyFatRec.m_FatAddr;
                }
                else
                {
                    nfte = int.MaxValue;
                }
                hLoopFat.m_NextFileFatRecAddr = nfte;
            }

            m_bFatLinksCurrent = true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destructor();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    } //Class LzrRmtFS

}
