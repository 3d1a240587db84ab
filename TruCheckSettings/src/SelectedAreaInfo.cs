using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TruCheckUSB
{
    /// <summary>
    /// Container class that stores the selected rectangular area within a Datamatrix 
    /// symbol. Also contains the chosen settings to be used for Reporting.
    /// </summary>
    public class SelectedAreaInfo
    {
        /// <summary>
        /// How an area is read, as the values SystemSettings.currentMode holds: 1 the 1D context,
        /// 2 the 2D context, 3 both (1D/2D).
        /// </summary>
        public enum READER_MODE : short
        {
            SINGLE = 1,
            FIRST_READ_WINS = 2,
            MULTIPLE = 3
        }

        /// <summary>
        /// Overlay shapes in the order they are drawn. Later elements paint over earlier ones.
        /// </summary>
        private List<GridBase> gridElements;

        /// <summary>
        /// The Top left corner of the rectangular selection.
        /// The value is relative to the upper left corner of the image,
        /// with the horizontal pixels numbered from left to right, 0 - N.
        /// The vertical pixels are numbered from top to bottom, 0 - N.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// The Left corner of the rectangular selection.
        /// The value is relative to the upper left corner of the image,
        /// with the horizontal pixels numbered from left to right, 0 - N.
        /// The vertical pixels are numbered from top to bottom, 0 - N.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Width of the rectangular selection in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height of the rectangular selection in pixels.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// System settings to use when verifying the data matrix
        /// </summary>
        public SystemSettings Settings { get; set; }

        /// <summary>
        /// Stored as given. Nothing in this class reads it.
        /// </summary>
        public int decodeType { get; set; }

        /// <summary>
        /// Default constructor that sets Top, Left, Width and Height to -1.
        /// </summary>
        public SelectedAreaInfo()
        {
            Top = Left = Width = Height = -1;
            Settings = null;
            gridElements = new List<GridBase>();
        }

        public void ClearGridElements()
        {
            this.gridElements.Clear();
        }

        internal void AddElementToGrid(GridBase element)
        {
            this.gridElements.Add(element);
        }

        public RenderTargetBitmap GetGridBitmapSource()
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                foreach (var element in this.gridElements)
                {
                    Type t = element.GetType();
                    // The check matches the exact type, so a subclass of GridCircle or GridLine is
                    // skipped rather than drawn.
                    if (t == typeof(GridCircle))
                    {
                        GridCircle temp = element as GridCircle;
                        // Only Width sets the size, so Height is ignored and the circle is always
                        // drawn round. For example, Left 10, Top 20 and Width 8 give a centre at
                        // (14, 24) with radius 4.
                        double radius = temp.Width / 2.0;
                        drawingContext.DrawEllipse(temp.Fill, new Pen(temp.Stroke, temp.StrokeThickness), new Point(temp.Left + radius, temp.Top + radius),
                                                   radius, radius);
                    }
                    else if (t == typeof(GridLine))
                    {
                        GridLine temp = element as GridLine;
                        drawingContext.DrawLine(new Pen(temp.Stroke, temp.StrokeThickness), new Point(temp.X1, temp.Y1), new Point(temp.X2, temp.Y2));
                    }
                }
                drawingContext.Close();
            }
            // The bitmap takes the selection's Width and Height. While these are still the
            // constructor's -1, the constructor throws, so they must be set before this is called.
            RenderTargetBitmap bmpCopied = new RenderTargetBitmap(Width,
                                                        Height,
                                                        96,
                                                        96,
                                                        PixelFormats.Pbgra32);
            bmpCopied.Render(drawingVisual);
            // Freezing makes the bitmap read-only so it can be passed to other threads.
            bmpCopied.Freeze();

            return bmpCopied;
        }
    }
}
