/*
 * Camera wrapper over a native camera base: the constructor clears the native pointer and
 * m_isLocal, and Dispose routes explicit disposal and finalization to separate cleanup methods
 * before the base disposes.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using FlyCapture2;

// FlyCapture2 managed namespace
namespace FlyCapture2Managed
{
    public unsafe partial class ManagedCamera : ManagedCameraBase
    {
        public ManagedCamera()
            : base()
        {
            m_pNativeCamBase = null;
            m_isLocal = false;
        }

        //
        // Dispose both managed and unmanaged resources
        //
        override protected void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            try
            {
                if ( disposing )
                {
                    DestroyManagedCamera();
                }
                else
                {
                    FinalizeManagedCamera();
                }
            }
            finally
            {
                // Sits in finally so the base class still disposes even when the camera-specific
                // cleanup throws.
                base.Dispose( disposing );
            }
        }
    }
}
