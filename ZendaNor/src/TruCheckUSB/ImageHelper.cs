/*
 * Converts a GDI+ bitmap into a frozen WPF BitmapSource through a temporary GDI bitmap handle,
 * which it frees after the copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace TruCheckUSB
{
    public static class ImageHelper
    {
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public static BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap source)
        {
            // A null source yields a zero handle, so the conversion is skipped and the method
            // returns null.
            IntPtr ip = source != null ? source.GetHbitmap() : IntPtr.Zero;
            BitmapSource bitmapSource = null;

            if (ip != IntPtr.Zero) 
            {
                try
                {
                    bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    ip, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    // A frozen BitmapSource can be read from any thread, not only the one that
                    // created it.
                    bitmapSource.Freeze();
                }
                finally 
                {
                    // GetHbitmap creates a GDI object the caller must free; the finally frees it
                    // even if the conversion throws.
                    DeleteObject(ip);
                }
            }

            return bitmapSource;
        }

          
    }
}
