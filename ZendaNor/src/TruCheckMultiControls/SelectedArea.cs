/*
 * SelectedArea wraps a SelectionRectangle and the ResizingAdorner built over it, and keeps their
 * brushes, group color and Canvas position in step. SetVertices puts the two corners in order and
 * places the rectangle on a Canvas. X, Y, Width and Height read that placement back, multiplied by
 * scale factors that all instances share. Selected switches the fill between two stored brushes,
 * and GroupID, SetGradeColor and RestoreAreaColor replace those brushes. Serialization stores the
 * IDs and corners taken from the rectangle's current position, and Clone makes a shifted copy.
 */
using System;
using System.Linq;
using System.Windows.Controls;


namespace TruCheckMultiControls
{
    /// <summary>
    /// This class stores selected area specific data
    /// </summary>
    [Serializable]
    public class SelectedArea:System.Runtime.Serialization.ISerializable, ICloneable
    {
        private int _areaID;                                
        private int _areaGroupID;                             
        private bool _selected;                  // used to indicate a selected area

        /// <summary>
        /// Cached corners in unscaled canvas units, written by SetVertices and refreshed from the
        /// rectangle by GetObjectData; the X and Y getters read the Canvas directly instead of
        /// these.
        /// </summary>
        private System.Windows.Point _topLeft;    
        private System.Windows.Point _bottomRight;  

        /// <summary>
        /// Static, so setting ScaleFactorX or ScaleFactorY changes the reported X, Y, Width and
        /// Height of every instance at once; 1.0 leaves the canvas values unscaled.
        /// </summary>
        private static double _scaleFactorX = 1.0;
        private static double _scaleFactorY = 1.0;

        /// <summary>
        /// The fill brush is shown while Selected is true and the unfill brush while it is false;
        /// the stroke brush is given to both the rectangle and its adorner.
        /// </summary>
        private System.Windows.Media.Brush _defaultFillBrush;
        private System.Windows.Media.Brush _defaultUnfillBrush;
        private System.Windows.Media.Brush _defaultStrokeBrush;

        // area shape
        private SelectionRectangle _aoiRect;
        private ResizingAdorner _aoiRectAdorner;

        /// <summary>
        /// WPF reads dash array values as multiples of StrokeThickness, so at the highlight
        /// thickness of 5 this draws dashes 12.5 long with gaps 6.25 long.
        /// </summary>
        private System.Windows.Media.DoubleCollection _strokeDashCollection;


        public static double ScaleFactorX { set { SelectedArea._scaleFactorX = value; } }
        public static double ScaleFactorY { set { SelectedArea._scaleFactorY = value; } }

        /// <summary>
        /// Starts with a red stroke and a transparent fill and unfill; the adorner's stroke is not
        /// set here and is only given one by GroupID, SetGradeColor or RestoreAreaColor.
        /// </summary>
        public SelectedArea()
        {
            _strokeDashCollection = new System.Windows.Media.DoubleCollection();
            _strokeDashCollection.Add(2.5);
            _strokeDashCollection.Add(1.25);

            _selected = false;
            _topLeft = new System.Windows.Point(0, 0);
            _bottomRight = new System.Windows.Point(0, 0); 
            

            _aoiRect = new SelectionRectangle();
            _aoiRectAdorner = new ResizingAdorner(_aoiRect);
            
            _defaultFillBrush = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
            _defaultUnfillBrush = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
            _defaultStrokeBrush = System.Windows.Media.Brushes.Red;

            _aoiRect.Fill= _defaultFillBrush;
            _aoiRect.Stroke = _defaultStrokeBrush;
            
        }

        public int X
        {
            // Canvas.Left is set in this class by SetVertices and the deserializing constructor;
            // the product is truncated, so a left of 100.7 with scale 1.0 gives 100, and a left of
            // 100 with scale 1.5 gives 150.
            get { return (int)(System.Windows.Controls.Canvas.GetLeft(_aoiRect)*_scaleFactorX); }
        }

        public int Y
        {
            get { return (int)(System.Windows.Controls.Canvas.GetTop(_aoiRect)*_scaleFactorY); }
        }

        public int Width
        {
            // Truncated like X, so a width of 33.9 at scale 1.0 reports 33.
            get { return (int)(_aoiRect.Width*_scaleFactorX); }
        }

        public int Height
        {
            get { return(int) (_aoiRect.Height*_scaleFactorY); }
        }
        
        public int AreaID
        {
            set { _areaID = value;} 
            get { return _areaID; }
        }

        /// <summary>
        /// Recolors the stroke of both the rectangle and the adorner from GetIDColor, for example
        /// group 11 gives 11 % 9 = 2, which is Green.
        /// </summary>
        public int GroupID
        {
            set 
            {
                _areaGroupID = value;
                _defaultStrokeBrush = new System.Windows.Media.SolidColorBrush(GetIDColor(_areaGroupID));
                _aoiRect.GroupID = _areaGroupID;
                _aoiRect.Stroke = _defaultStrokeBrush;
                _aoiRectAdorner.Stroke = _defaultStrokeBrush;

                // When the area is not selected the fill brush is left unchanged, so a later
                // Selected = true shows whatever fill was stored before.
                if (_selected) // if this area is already selected it is filled, so re-color the fill
                {
                    _defaultFillBrush = new System.Windows.Media.SolidColorBrush(GetIDColor(_areaGroupID));
                    _defaultFillBrush.Opacity = 0.05;
                    _aoiRect.Fill = _defaultFillBrush;
                }
            }
            get { return _areaGroupID; }
        }

        public bool Selected
        {
            set
            {
                _selected = value;
                // After SetGradeColor both brushes are the same object, so selecting or
                // deselecting no longer changes what is shown until RestoreAreaColor runs.
                if (value) // we selected it, so we need to fill it
                {
                    _aoiRect.Fill = _defaultFillBrush;
                }
                else    // we unselect it, so we need to unfill it
                {
                    _aoiRect.Fill = _defaultUnfillBrush;
                }
            }
            get { return _selected; }
        }

        public bool ShowGroupText
        {
            set { _aoiRect.ShowGroupText = value; }
        }

        public bool HighlightArea
        {
            set
            {
                 // Highlighting swaps to a thick dashed outline; turning it off restores a thin
                 // solid outline with thickness 1 rather than any earlier value.
                 if (value)
                 {
                     _aoiRect.StrokeThickness = 5;
                     _aoiRect.StrokeDashArray = _strokeDashCollection;
                 }
                 else
                 {
                     _aoiRect.StrokeThickness = 1;
                     _aoiRect.StrokeDashArray = null;
                 }
            }
        }

        public string SettingsContext
        {
            set { _aoiRect.SettingsContext = value; }
            get { return _aoiRect.SettingsContext; }
        }

        public ResizingAdorner AoiAdorner
        {
            get { return _aoiRectAdorner; }
        }

        public System.Windows.Shapes.Shape AoiRect
        {
            get { return _aoiRect; }
        }

        /// <summary>
        /// Method used to fill SelectedArea with the appropriate grade color
        /// </summary>
        /// <param name="gradeColor"></param>
        public void SetGradeColor(System.Windows.Media.Color gradeColor)
        {
            _defaultFillBrush = new System.Windows.Media.SolidColorBrush(gradeColor);
            _defaultFillBrush.Opacity = .25;
            _aoiRect.Fill = _defaultFillBrush;
            // The unfill brush becomes the grade brush too, so the grade color stays visible
            // whether or not the area is selected.
            _defaultUnfillBrush = _defaultFillBrush;

            _defaultStrokeBrush = new System.Windows.Media.SolidColorBrush(gradeColor);
            _aoiRect.Stroke = _defaultStrokeBrush;
            _aoiRectAdorner.Stroke = _defaultStrokeBrush;

        }

        public bool ShowCUText
        {
            set { _aoiRect.ShowCUText = value; }
        }

        public void SetCUText(int contrastUniformityValue)
        {
            _aoiRect.ContrastUniformity = contrastUniformityValue;
        }

        public void RestoreAreaColor()
        {
            // Brings back the group color scheme with a faint 0.05 opacity fill and a transparent
            // unfill, undoing SetGradeColor.
            _defaultUnfillBrush = System.Windows.Media.Brushes.Transparent;
            _defaultFillBrush = new System.Windows.Media.SolidColorBrush(GetIDColor(_areaGroupID));
            _defaultFillBrush.Opacity = .05;
            // The fill is applied at once even when the area is not selected; the transparent
            // unfill only comes back on the next Selected = false.
            _aoiRect.Fill = _defaultFillBrush;

            _defaultStrokeBrush = new System.Windows.Media.SolidColorBrush(GetIDColor(_areaGroupID));
            _aoiRect.Stroke = _defaultStrokeBrush;
            _aoiRectAdorner.Stroke = _defaultStrokeBrush;
        }

        /// <summary>
        /// Method uses two points to define the selected area. The point order need not matter, the method
        /// will determine appropriate order to work internally with the class.
        /// </summary>
        /// <param name="topLeft">The top left corner of the area on the canvas. </param>
        /// <param name="bottomRight">The bottom right corner of the area on the canvas. </param>
        public void SetVertices(System.Windows.Point topLeft, System.Windows.Point bottomRight)
        {
            // Each axis is ordered on its own, so corners (50,80) and (10,20) become top-left
            // (10,20) and bottom-right (50,80), giving width 40 and height 60.
            double swap = 0.0;
            if (topLeft.X > bottomRight.X)
            {
                swap = topLeft.X;
                topLeft.X = bottomRight.X;
                bottomRight.X = swap;
            }
            if (topLeft.Y > bottomRight.Y)
            {
                swap = topLeft.Y;
                topLeft.Y = bottomRight.Y;
                bottomRight.Y = swap;
            }
            _topLeft = topLeft;
            _bottomRight = bottomRight;

            _aoiRectAdorner.TopLeft = topLeft;
            _aoiRectAdorner.BottomRight = bottomRight;
            _aoiRect.Width = Math.Abs(topLeft.X - bottomRight.X);
            _aoiRect.Height = Math.Abs(topLeft.Y - bottomRight.Y);
            // The area is arranged directly at the normalized corners, and Canvas.Left and
            // Canvas.Top are set to the top left corner.
            _aoiRect.Arrange(new System.Windows.Rect(_topLeft, _bottomRight));
            // Canvas.Top and Canvas.Left are what X, Y, GetObjectData and Clone read back, so they
            // must match the normalized corners.
            Canvas.SetTop(_aoiRect, _topLeft.Y);
            Canvas.SetLeft(_aoiRect, _topLeft.X);

            
        }

        /// <summary>
        /// Overriden Equal method to evaluate correct equals. Compares _aoiRect X and Y positions and
        /// width/height.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            bool retVal = false;
            if (obj != null)
            {
                // Any other type, and null, gives false.
                if (obj is SelectionRectangle || obj is SelectedArea)
                {
                    if (obj is SelectedArea)
                    {
                        SelectedArea SA = obj as SelectedArea;
                        // The compared values are scaled and truncated, so two areas whose
                        // positions differ by less than one scaled unit count as equal.
                        retVal = (this.X == SA.X && this.Y == SA.Y && this.Width == SA.Width && this.Height == SA.Height);
                    }
                    else if (obj is SelectionRectangle)
                    {
                        SelectionRectangle SR = obj as SelectionRectangle;
                        // A rectangle matches only the exact instance this area wraps, which lets
                        // a caller find an area from its rectangle.
                        retVal = ((object)this._aoiRect == (object)SR);
                    }
                }
            }

            return retVal;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ISerializable Members

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {   // retrieve the points from the location of the AoiRectangle (unadorned)
            // The corners are rebuilt from the live Canvas position and size, so moves made on the
            // canvas since the last SetVertices are saved; the values stay unscaled.
            _topLeft = new System.Windows.Point(Canvas.GetLeft(_aoiRect), Canvas.GetTop(_aoiRect));
            _bottomRight = new System.Windows.Point(_topLeft.X + _aoiRect.Width, _topLeft.Y + _aoiRect.Height);
            info.AddValue("_areaID", _areaID, typeof(int));
            info.AddValue("_areaGroupID", _areaGroupID, typeof(int));
            info.AddValue("_topLeft", _topLeft, typeof(System.Windows.Point));
            info.AddValue("_bottomRight", _bottomRight, typeof(System.Windows.Point));
        }


        /// <summary>
        /// Rebuilds the dash pattern, rectangle and adorner the same way the default constructor
        /// does, then restores the IDs and geometry from the stored values.
        /// </summary>
        public SelectedArea(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
                _strokeDashCollection = new System.Windows.Media.DoubleCollection();
                _strokeDashCollection.Add(2.5);
                _strokeDashCollection.Add(1.25);

                _aoiRect = new SelectionRectangle();
                _aoiRectAdorner = new ResizingAdorner(_aoiRect);
                _aoiRect.Fill = (System.Windows.Media.Brush)System.Windows.Media.Brushes.Transparent;
                AreaID = (int)info.GetValue("_areaID", typeof(int));
                // This must come after the rectangle and adorner exist, because the GroupID setter
                // writes to both; here _selected is false, so only the stroke is recolored and the
                // fill stays transparent.
                GroupID = (int)info.GetValue("_areaGroupID", typeof(int));
                _topLeft = (System.Windows.Point)info.GetValue("_topLeft", typeof(System.Windows.Point));
                _bottomRight = (System.Windows.Point)info.GetValue("_bottomRight", typeof(System.Windows.Point));

                // GetObjectData always writes the top-left corner first and adds a size that
                // cannot be negative, so the corners are used as stored without reordering.
                _aoiRectAdorner.TopLeft = _topLeft;
                _aoiRectAdorner.BottomRight = _bottomRight;
                _aoiRect.Width = Math.Abs(_topLeft.X - _bottomRight.X);
                _aoiRect.Height = Math.Abs(_topLeft.Y - _bottomRight.Y);

                Canvas.SetTop(_aoiRect, _topLeft.Y);
                Canvas.SetLeft(_aoiRect, _topLeft.X);

        }
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // Only the group and geometry are copied; the area ID is set to 99999, and selection
            // state and grade colors keep their default values.
            SelectedArea sa = new SelectedArea();
            sa._areaID = 99999;
            sa.GroupID = this._areaGroupID;
            // The copy is shifted by 10 units right and down with the same size, so a rectangle at
            // (30,40) sized 20 by 10 is copied to corners (40,50) and (60,60).
            sa._topLeft.Y = Canvas.GetTop(this._aoiRect)+10;
            sa._topLeft.X = Canvas.GetLeft(this._aoiRect)+10;
            sa._bottomRight.Y = sa._topLeft.Y + _aoiRect.Height;
            sa._bottomRight.X = sa._topLeft.X + _aoiRect.Width;

            // Passing the copy's own corners through SetVertices sizes and places its rectangle
            // and adorner on the Canvas.
            sa.SetVertices(sa._topLeft, sa._bottomRight);

            return sa;
        }


        #endregion

        private static System.Windows.Media.Color GetIDColor(int id)
        {
            System.Windows.Media.Color retColor;
            // For non-negative ids the remainder cycles 0 to 8, so ids 1 and 10 both give Red; a
            // negative id gives a negative remainder, for example -2, which falls to the default
            // Red.
            switch (id % 9)
            {
                case 0:
                    retColor = System.Windows.Media.Colors.Orange;
                    break;
                case 1:
                    retColor = System.Windows.Media.Colors.Red;
                    break;
                case 2:
                    retColor = System.Windows.Media.Colors.Green;
                    break;
                case 3:
                    retColor = System.Windows.Media.Colors.Blue;
                    break;
                case 4:
                    retColor = System.Windows.Media.Colors.Cyan;
                    break;
                case 5:
                    retColor = System.Windows.Media.Colors.DarkGoldenrod;
                    break;
                case 6:
                    retColor = System.Windows.Media.Colors.Magenta;
                    break;
                case 7:
                    retColor = System.Windows.Media.Colors.Firebrick;
                    break;
                case 8:
                    retColor = System.Windows.Media.Colors.Khaki;
                    break;
                case 9:
                    retColor = System.Windows.Media.Colors.Violet;
                    break;
                default:
                    retColor = System.Windows.Media.Colors.Red;
                    break;
            }
            return retColor;
        }

    }

}
