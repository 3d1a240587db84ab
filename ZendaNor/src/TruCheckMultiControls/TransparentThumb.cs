/*
 * Draws the move handle as a half-transparent white rounded rectangle with a move icon over it,
 * both filling the thumb's DesiredSize. The icon is converted once, in the constructor, from an
 * embedded GDI bitmap resource into a WPF ImageSource that each render reuses.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TruCheckMultiControls
{
    /// <summary>
    /// Provides functionality for a Move adorner to Adorning element. 
    /// This is a private class.
    /// </summary>
    internal class TransparentThumb : Thumb
    {
        private ImageSource _iconSource;

        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates; the handle is not released by the
        /// conversion to ImageSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public TransparentThumb()
        {
            using (var moveIcon = TruCheckUSB.Properties.Resources.MoveIcon)
            {
                IntPtr hBitmap = moveIcon.GetHbitmap();
                try
                {
                    _iconSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                                                        IntPtr.Zero,
                                                                        Int32Rect.Empty,
                                                                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // Runs in finally, so the handle is freed even if the conversion throws.
                    DeleteObject(hBitmap);
                }
            }

        }
        protected override Visual GetVisualChild(int index)
        {
            return null;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            SolidColorBrush cBrush = new SolidColorBrush(Colors.White);
            cBrush.Opacity = 0.5;
            drawingContext.DrawRoundedRectangle(cBrush, null, new Rect(DesiredSize), 2, 2);
            drawingContext.DrawImage(_iconSource, new Rect(DesiredSize));


        }

    }
}
