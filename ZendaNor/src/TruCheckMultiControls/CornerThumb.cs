/*
 * Draws a small resize handle as a half-transparent rounded rectangle with a red one-pixel border,
 * filled red by default or with the color ThumbColor last set. ResizingAdorner creates these for
 * its corner and edge handles.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TruCheckMultiControls
{
    /// <summary>
    /// Provides functionality for an adorner Handles to the Adorning element. 
    /// This is a private class.
    /// </summary>
    internal class CornerThumb : Thumb
    {
        private Brush thumbBrush;
        public CornerThumb()
        {
            thumbBrush = new SolidColorBrush(Colors.Red);
            thumbBrush.Opacity = 0.5;

        }

        public Color ThumbColor
        {
            set
            {
                // Each set replaces the brush and applies the 0.5 opacity again, so the fill stays
                // half transparent whatever color is passed.
                thumbBrush = new SolidColorBrush(value);
                thumbBrush.Opacity = 0.5;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return null;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double cornerSize = DesiredSize.Width / 2;

            System.Windows.Rect rect = new System.Windows.Rect(DesiredSize);
            drawingContext.DrawRoundedRectangle(thumbBrush, new Pen(System.Windows.Media.Brushes.Red, 1), rect, 2, 2);
        }
    }
}
