/*
 * Keeps callback delegates that are handed to native code alive, and exposes a kernel32 memory
 * copy. Callers assign each delegate property first, then call AllocGCHandles. That takes a
 * GCHandle on every delegate so the garbage collector cannot reclaim it while native code still
 * holds a function pointer to it. FreeGCHandles releases all twelve handles and must follow a
 * matching AllocGCHandles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TruCheckCoreManaged;
namespace TruCheckUSB
{
    /// <summary>
    /// Class to set up function pointer delegates and any other
    /// items that need to be tied back to the core code
    /// </summary>
    static class InteropManager
    {
        #region P/Invoke calls
        /// <summary>
        /// RtlMoveMemory copies length bytes from source to dest and handles overlapping ranges;
        /// the three overloads differ only in whether each side is a raw byte pointer or an IntPtr.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public unsafe static extern void CopyMemory(Byte* dest, Byte* source, UInt32 length);
        /// <summary>
        /// A Byte* argument needs an unsafe context at the call site, as with the overload above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public unsafe static extern void CopyMemory(IntPtr dest, Byte* source, UInt32 length);
        /// <summary>
        /// This overload needs no unsafe code, but the caller must still make sure length bytes are
        /// valid at both addresses.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr source, UInt32 length);
        #endregion


        #region variables
        #region Delegate pointer members
        /// <summary>
        /// These must be assigned before AllocGCHandles runs, because each handle refers to the
        /// delegate instance held at that moment, so a later reassignment is not kept alive by it.
        /// </summary>
        public static FncDrawLineDelegate fncDrawLineDelegate { get; set; }
        public static FncClearGridDelegate fncClearGridDelegate { get; set; }
        public static FncCodeAreaDelegate fncSetCodeAreaDelegate { get; set; }
        public static FncDrawACircleDelegate fncDrawACircleDelegate { get; set; }
        public static FncPixelOnScreenDelegate fncPixelOnScreenDelegate { get; set; }
        public static FncSetCameraLightsDelegate fncSetCameraLightsDelegate { get; set; }
        public static FncDrawSegmentLineDelegate fncDrawSegmentLineDelegate { get; set; }
        public static FncSetVideoExposureDelegate fncSetVideoExposureDelegate { get; set; }
        public static FncCaptureVideoImageDelegate fncCaptureVideoImageDelegate { get; set; }
        public static FncCaptureShadeCorrectedImageDelegate fncCaptureShadeCorrectedImageDelegate { get; set; }
        public static FncSaveDebugInfoDelegate fncSaveDebugInfoDelegate { get; set; }
        public static FncStoreImageUsedToDecodeDelegate fncStoreImageUsedToDecodeDelegate { get; set; }

        /// <summary>
        /// A default GCHandle is unallocated; AllocGCHandles fills each one from the property of
        /// the matching name.
        /// </summary>
        static private GCHandle fncDrawLine, 
                                fncClearGrid,
                                fncSetCodeArea,
                                fncDrawACircle,
                                fncPixelOnScreen,
                                fncSetCameraLights,
                                fncDrawSegmentLine,
                                fncSetVideoExposure,
                                fncCaptureVideoImage,
                                fncCaptureShadeCorrectedImage,
                                fncSaveDebugInfo,
                                fncStoreImageUsedToDecode;
        #endregion Delegate pointer members

        /// <summary>
        /// Clean up any unmanaged memory; may need to handle pointers to pointers in loop
        /// </summary>
        static readonly List<IntPtr> memList = new List<IntPtr>();
        static IntPtr histogramImageMem = IntPtr.Zero;
        #endregion Variables

        #region Methods
        /// <summary>
        /// Allocate defaults if needed &Get any GCHandles for llm fnc pointers
        /// </summary>
        static public void AllocGCHandles()
        {
            //Gets the handles (note that this may expand in the future if more)
            fncDrawLine = GCHandle.Alloc(fncDrawLineDelegate);
            // Call this once per FreeGCHandles: a second call overwrites these fields, and the
            // earlier handles can then no longer be freed.
            fncClearGrid = GCHandle.Alloc(fncClearGridDelegate);
            fncSetCodeArea = GCHandle.Alloc(fncSetCodeAreaDelegate);
            fncDrawACircle = GCHandle.Alloc(fncDrawACircleDelegate);
            fncPixelOnScreen = GCHandle.Alloc(fncPixelOnScreenDelegate);
            fncSetCameraLights = GCHandle.Alloc(fncSetCameraLightsDelegate);
            fncDrawSegmentLine = GCHandle.Alloc(fncDrawSegmentLineDelegate);
            fncSetVideoExposure = GCHandle.Alloc(fncSetVideoExposureDelegate);
            fncCaptureVideoImage = GCHandle.Alloc(fncCaptureVideoImageDelegate);
            fncCaptureShadeCorrectedImage = GCHandle.Alloc(fncCaptureShadeCorrectedImageDelegate);
            fncSaveDebugInfo = GCHandle.Alloc(fncSaveDebugInfoDelegate);
            fncStoreImageUsedToDecode = GCHandle.Alloc(fncStoreImageUsedToDecodeDelegate);
        }

        /// <summary>
        /// Free any GCHandles for llm fnc pointers
        /// </summary>
        static public void FreeGCHandles()
        {
            // Freeing an unallocated or already freed handle throws InvalidOperationException, and
            // a throw here leaves the handles on the lines after it still allocated.
            fncDrawLine.Free();
            fncClearGrid.Free();
            fncSetCodeArea.Free();
            fncDrawACircle.Free();
            fncPixelOnScreen.Free();
            fncSetCameraLights.Free();
            fncDrawSegmentLine.Free();
            fncSetVideoExposure.Free();
            fncCaptureVideoImage.Free();
            fncCaptureShadeCorrectedImage.Free();
            fncSaveDebugInfo.Free();
            fncStoreImageUsedToDecode.Free();
        }

        #endregion Methods
    }
}
