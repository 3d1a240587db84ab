/*
 * Draws a selection box as a WPF shape whose geometry is one GeometryGroup holding a rectangle
 * plus text geometries for a group label, a reader-context label and a contrast-uniformity number.
 * Each text setter builds fresh glyph geometry and swaps it into that group, and the two show
 * flags add or remove those text children. DefiningGeometry then sizes the rectangle and moves the
 * labels to the box's right edge each time WPF reads it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;

namespace TruCheckMultiControls
{
    /// <summary>
    /// An extended shape
    /// </summary>
    internal class SelectionRectangle : System.Windows.Shapes.Shape
    {
        
        /// <summary>
        /// Set true in the constructor, so the group and context labels are drawn unless
        /// ShowGroupText turns them off.
        /// </summary>
        bool _showGroupText;
        /// <summary>
        /// Left false by default, so the contrast-uniformity number stays hidden until ShowCUText
        /// is set to true.
        /// </summary>
        bool _showCUText;
        /// <summary>
        /// Holds the full label text, whose length DefiningGeometry uses to right-align the label.
        /// </summary>
        string _groupID;
        string _context;
        string _contrastUniformity;

        Geometry _textGeometry;
        Geometry _cuTextGeometry;
        Geometry _contextGeometry;
        
        FormattedText _groupText;
        FormattedText _cuText;

        /// <summary>
        /// This group is the geometry handed to WPF; the rectangle and every text geometry
        /// currently shown are its children.
        /// </summary>
        GeometryGroup _shapeGeometry;
        RectangleGeometry _rectGeometry;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SelectionRectangle()
        {
            _showGroupText = true;
            _rectGeometry = new RectangleGeometry();
            _shapeGeometry = new GeometryGroup();
            // GroupID and SettingsContext run here so that _textGeometry and _contextGeometry
            // exist before ShowGroupText or DefiningGeometry use them.
            GroupID = 0;
            SettingsContext = "2D";
            _shapeGeometry.Children.Add(_rectGeometry);
        }

        public bool ShowGroupText
        {
            set
            {
                _showGroupText = value;
                if (_showGroupText)
                {
                    // The Contains checks keep a child from being added twice when the flag is set
                    // to true repeatedly.
                    if (!_shapeGeometry.Children.Contains(_textGeometry))
                        _shapeGeometry.Children.Add(_textGeometry);
                    if (!_shapeGeometry.Children.Contains(_contextGeometry))
                        _shapeGeometry.Children.Add(_contextGeometry);
                }
                else
                {
                    _shapeGeometry.Children.Remove(_textGeometry);
                    _shapeGeometry.Children.Remove(_contextGeometry);
                }
            }
        }

        public bool ShowCUText
        {
            set
            {
                _showCUText = value;
                if (_showCUText)
                {
                    if (!_shapeGeometry.Children.Contains(_cuTextGeometry))
                        _shapeGeometry.Children.Add(_cuTextGeometry);
                }
                else
                    _shapeGeometry.Children.Remove(_cuTextGeometry);
            }
        }

        /// <summary>
        /// Hides the inherited Width with a plain pass-through to base.Width, so reads and writes
        /// behave the same as on the base class.
        /// </summary>
        public new double Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        /// <summary>
        /// Group ID setter
        /// </summary>
        public int GroupID
        {
            set
            {
                // For example, a value of 5 gives the label "Group 5".
                _groupID = "Group " + Convert.ToString(value);
                _groupText = new FormattedText(_groupID, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Sans Serif"), 12, Brushes.Black);

                // The old geometry is removed first so the group holds only the current label; the
                // new one is added only while group text is shown.
                if (_textGeometry != null)
                    _shapeGeometry.Children.Remove(_textGeometry);

                _textGeometry = _groupText.BuildGeometry(new Point(0, 0));

                if (_showGroupText)
                    _shapeGeometry.Children.Add(_textGeometry);
            }
        }

        /// <summary>
        /// Contrast Uniformity setter
        /// </summary>
        public int ContrastUniformity
        {
            set
            {
                // For example, 42 becomes the text "42"; the same remove-then-rebuild order as
                // GroupID keeps a single copy in the group.
                _contrastUniformity = Convert.ToString(value);
                _cuText = new FormattedText(_contrastUniformity, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Sans Serif"), 12, Brushes.Black);

                if (_cuTextGeometry != null)
                    _shapeGeometry.Children.Remove(_cuTextGeometry);

                _cuTextGeometry = _cuText.BuildGeometry(new Point(0, 0));

                if (_showCUText)
                    _shapeGeometry.Children.Add(_cuTextGeometry);
            }
        }

        public string SettingsContext
        {
            get { return _context; }
            set
            {
                _context = value;
                FormattedText temp = new FormattedText(_context, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Sans Serif"), 12, Brushes.Black);

                if (_contextGeometry != null)
                    _shapeGeometry.Children.Remove(_contextGeometry);

                _contextGeometry = temp.BuildGeometry(new Point(0, 0));
                // DefiningGeometry replaces this translation on each read while group text is
                // shown.
                _contextGeometry.Transform = new TranslateTransform(Width - (_context.Length * 8), Height - 16);

                if (_showGroupText)
                    _shapeGeometry.Children.Add(_contextGeometry);
            }
        }

        /// <summary>
        /// Define the geometry of the shape to be drawn.
        /// </summary>
        protected override Geometry DefiningGeometry 
        { 
            get
            {
                if (_showGroupText)
                {
                    // A Height above 10 keeps the label at the top; a shorter box, say Height 6,
                    // gives -4 and lifts the label above the rectangle.
                    double textY = Height > 10 ? 0 : (Height - 10);
                    double textY2 = Height - 16;
                    // Right-aligns at about 7 units per character: "Group 12" has 8 characters, so
                    // with Width 100 it starts at 100 - 56 + 2 = 46. The context label sits 17
                    // units in from the right and 16 above the bottom.
                    _textGeometry.Transform = new TranslateTransform(Width - (_groupID.Length * 7) + 2, textY);
                    _contextGeometry.Transform = new TranslateTransform(Width - 17, textY2);
                }
                // The rectangle is rebuilt on every read, so a new Width or Height shows once WPF
                // asks for the geometry again.
                _rectGeometry.Rect = new Rect(0, 0, Width, Height);
                return _shapeGeometry;
            }
        }
    }
}
