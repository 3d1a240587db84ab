/*
 * GigE camera wrapper with the same lifecycle as the general camera: the constructor clears the
 * native pointer and m_isLocal, and Dispose runs one cleanup method when disposing and another
 * when finalizing, then calls the base Dispose from finally.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using FlyCapture2;

// FlyCapture2 managed namespace
namespace FlyCapture2Managed
{
    public unsafe partial class ManagedGigECamera : ManagedCameraBase
    {
        public ManagedGigECamera()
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
                if( disposing )
                {
                    DestroyManagedGigECamera();
                }
                else
                {
                    FinalizeManagedGigECamera();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }

        public void WriteGVCPRegister( UInt32 address, UInt32 value )
        {
            // Two-argument overload that fixes the third argument to false.
            this.WriteGVCPRegister( address, value, false );
        }
    }
}
