using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;

namespace TruCheckUSB
{
    //a class for a graphic element (e.g. vector, text, or symbol) within an Image Report Object
    internal class SRPElementShape : System.Windows.Shapes.Shape
    {
        //data members
        bool isFirstPt = true;
        /// <summary>
        /// This single point is reused for every added vertex, which works because Point is a value
        /// type and gets copied into the figure and the segment.
        /// </summary>
        System.Windows.Point lineSegPt = new System.Windows.Point();   //temporary variable
        readonly System.Windows.Controls.ToolTip elToolTip;
        readonly System.Windows.Media.PathFigure elementFigure;
        readonly System.Windows.Media.PathGeometry elementGeometry;

        //constructor
        public SRPElementShape()
        {
            // The tooltip starts with a single space instead of empty content.
            elToolTip = new System.Windows.Controls.ToolTip { Content = " " };
            elementFigure = new System.Windows.Media.PathFigure { IsClosed = false };
            elementGeometry = new System.Windows.Media.PathGeometry();
            elementGeometry.Figures.Add(elementFigure);
        }

        //method to set the tool tip text
        public void SetToolTipText(string text)
        {
            elToolTip.Content = text;
            // The tooltip is attached only once text is set, so a shape that never gets text shows
            // no tooltip.
            ToolTip = elToolTip;
        }

        //method to add a line segment to the end of the current shape
        public void AddLineSegmentTo(double x1, double y1)
        {
            lineSegPt.X = x1;
            lineSegPt.Y = y1;
            // The first call only positions the start of the figure, so at least two calls are
            // needed before any line becomes visible.
            if (isFirstPt)
            {
                isFirstPt = false;
                elementFigure.StartPoint = lineSegPt;
            }
            else
                elementFigure.Segments.Add(new LineSegment(lineSegPt, true));	//draws the line segment
        }

        //method to freeze the shape geometry:  allows the shape to be bound to an element on the GUI
        public void FreezeGeometry()
        {
            // After freezing, the figure can no longer be changed, so any later AddLineSegmentTo
            // call would fail.
            elementGeometry.Freeze();
        }

        //method to return the shape geometry
        public Geometry ShapeGeometry
        {
            get { return elementGeometry; }
        }

        //required implementation of abstract class property
        protected override Geometry DefiningGeometry
        {
            get { return elementGeometry; }
        }

    } //end class
}
