/*
 * Groups a WFSFatRecord with two integer memory fields and holds data only.
 */
using CyUSB;

using TruCheckUSB.TruCheckAPI.TruCheckAPI_Core;
using TruCheckUSB.TruCheckRemote;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser

{
    class WFSMemoryMap
    {
        public WFSFatRecord m_hFatRec;
        public int mMemAddrLoc;
        public int mMemConsumed;
    }
}
