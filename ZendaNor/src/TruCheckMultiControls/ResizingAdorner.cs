/*
 * Puts a dashed outline, eight resize handles and one move handle over an element, and moves or
 * resizes that element when the handles are dragged or arrow keys are pressed. The adorner keeps
 * its own copy of the element's bounds in topLeftPt and bottomRightPt. The drag handlers change
 * those points within the parent's actual size, and ArrangeOverride writes topLeftPt back as
 * Canvas.Top and Canvas.Left. Moving arranges the element directly, while resizing sets its Width
 * and Height. Each drag first runs EnforceSize to give the element fixed sizes and limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TruCheckMultiControls
{
    /// <summary>
    /// Provides functionality for an adorner Handles to the Adorning element. 
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        /// <summary>
        /// The element's bounds in parent coordinates. Both drag handlers read and update them, and
        /// ArrangeOverride places the element from topLeftPt. The TopLeft and BottomRight setters
        /// can replace them.
        /// </summary>
        private Point topLeftPt;
        private Point bottomRightPt;

        /// <summary>
        /// Move handle, drawn by TransparentThumb. Its drags shift the whole element instead of
        /// resizing it.
        /// </summary>
        private Thumb centerThumb;

        /// <summary>
        /// Corner handles, each a CornerThumb created by BuildAdornerCorner. HandleThumbDragDelta
        /// tells them apart by reference.
        /// </summary>
        private Thumb topLeft;
        private Thumb topRight;
        private Thumb bottomLeft;
        private Thumb bottomRight;

        private Thumb topCenter;
        private Thumb bottomCenter;
        private Thumb leftCenter;
        private Thumb rightCenter;

        /// <summary>
        /// Holds the outline and all nine thumbs in the order the constructor adds them.
        /// VisualChildrenCount and GetVisualChild expose this collection so WPF renders and
        /// hit-tests its members.
        /// </summary>
        private VisualCollection visualChildren;

        /// <summary>
        /// Dashed outline drawn over the element's full desired size.
        /// </summary>
        private Rectangle adornRect = new Rectangle();

        // Needed to initalize the adorner with the element it will be adorning:
        public ResizingAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Dash pattern of 5 on and 2.3 off, measured in multiples of the stroke thickness.
            DoubleCollection dashes = new DoubleCollection();
            dashes.Add(5);
            dashes.Add(2.3);
            topLeftPt = new Point(8, 8);
            // Default bounds are a 512 by 384 box offset 8 from the parent's corner.
            bottomRightPt = new Point(8+512, 8+384);
            visualChildren = new VisualCollection(this);
            adornRect.Stroke = System.Windows.Media.Brushes.Firebrick;
            adornRect.StrokeDashArray = dashes;
            // The outline is added first, so the handles added after it are drawn on top of it.
            visualChildren.Add(adornRect);
            // Each handle gets a cursor for the direction it resizes: diagonal for corners,
            // vertical for top and bottom, horizontal for left and right.
            BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE);
            BuildAdornerCorner(ref topRight, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW);
            BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE);
            BuildAdornerCorner(ref topCenter, Cursors.SizeNS);
            BuildAdornerCorner(ref leftCenter, Cursors.SizeWE);
            BuildAdornerCorner(ref rightCenter, Cursors.SizeWE);
            BuildAdornerCorner(ref bottomCenter, Cursors.SizeNS);

            centerThumb = new TransparentThumb();
            centerThumb.Cursor = Cursors.SizeAll;
            visualChildren.Add(centerThumb);
            // The move handle has its own handler; all eight resize handles share
            // HandleThumbDragDelta.
            centerThumb.DragDelta += new DragDeltaEventHandler(CenterThumb_DragDelta);

            topLeft.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            topRight.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            bottomLeft.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            bottomRight.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);

            topCenter.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            leftCenter.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            rightCenter.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
            bottomCenter.DragDelta += new DragDeltaEventHandler(HandleThumbDragDelta);
        }

        /// <summary>
        /// Write-only; it replaces the outline's brush and leaves the dash pattern as it is.
        /// </summary>
        public System.Windows.Media.Brush Stroke
        {
            set { adornRect.Stroke = value; }
        }

        /// <summary>
        /// Write-only; the stored point changes at once, but the element is only placed there at
        /// the next ArrangeOverride or drag.
        /// </summary>
        public Point TopLeft
        {
            set { topLeftPt = value; }
        }

        public Point BottomRight
        {
            set { bottomRightPt = value; }
        }

        /// <summary>
        /// Process keyboard input to allow accessible movement of the adorner. (Demo purposes)
        /// </summary>
        public void ProcessKeyboardInput(Key keyPressed)
        {
            // Arrow keys map to one-unit drags: Up and Down use the top and bottom handles, Left
            // and Right the side handles. Any other key leaves dragData null and does nothing.
            Thumb thumbToDrag = null;
            DragDeltaEventArgs dragData = null;

            switch (keyPressed)
            {
                case Key.Up:
                    dragData = new DragDeltaEventArgs(0, -1);
                    thumbToDrag = topCenter;
                    break;
                case Key.Down:
                    dragData = new DragDeltaEventArgs(0, 1);
                    thumbToDrag = bottomCenter;
                    break;
                case Key.Left:
                    dragData = new DragDeltaEventArgs(-1, 0);
                    thumbToDrag = leftCenter;
                    break;
                case Key.Right:
                    dragData = new DragDeltaEventArgs(1, 0);
                    thumbToDrag = rightCenter;
                    break;
            }

            if (dragData != null)
            {
                // Move unless the Ctrl key is held; with Ctrl, resize.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    CenterThumb_DragDelta(this.centerThumb, dragData);    // Move the element.
                }
                else
                {
                    // With Ctrl, each arrow pushes the matching edge outward: Up lowers the top
                    // from 8 to 7 and Down raises the bottom. So keyboard resizing only ever
                    // enlarges the element.
                    HandleThumbDragDelta(thumbToDrag, dragData);    // Do the resize.
                }
            }
        }

        // Handler for thumb-drag-move functionality.
        private void CenterThumb_DragDelta(object sender, DragDeltaEventArgs args)
        {
            Thumb thumb = sender as Thumb;
            Point zTopLeftPt = new Point();
            Point zBottomRightPt = new Point();

            FrameworkElement element = AdornedElement as FrameworkElement;
            FrameworkElement parent = element.Parent as FrameworkElement;

            if (element == null || thumb == null)
                return;

            // Runs first so the element has a fixed Width and Height before it is arranged into
            // the rect built from the stored points.
            EnforceSize(element);
            
            // Both corners shift by the same delta, so the size stays the same and only the
            // position changes.
            zTopLeftPt.Y = topLeftPt.Y + args.VerticalChange;
            zTopLeftPt.X = topLeftPt.X + args.HorizontalChange;
            zBottomRightPt.Y = bottomRightPt.Y + args.VerticalChange;
            zBottomRightPt.X = bottomRightPt.X + args.HorizontalChange;

            // Each axis is checked on its own. A move that would push an edge past the parent
            // keeps that axis unchanged but still applies the other. For example, with topLeftPt
            // (8,8) a drag of (-10,5) gives X -2, so X stays 8 and Y becomes 13.
            if (zTopLeftPt.X >= 0 && zBottomRightPt.X <= parent.ActualWidth)
            {
                topLeftPt.X = zTopLeftPt.X;
                bottomRightPt.X = zBottomRightPt.X;
            }
            if (zTopLeftPt.Y >= 0 && zBottomRightPt.Y <= parent.ActualHeight)
            {
                topLeftPt.Y = zTopLeftPt.Y;
                bottomRightPt.Y = zBottomRightPt.Y;
            }

            // Arranges the element straight into the new rect; ArrangeOverride also writes
            // topLeftPt to Canvas.Top and Canvas.Left.
            element.Arrange(new Rect(topLeftPt, bottomRightPt));
        }

        // Handler for resizing from any of the corner or edge handles.
        private void HandleThumbDragDelta(object sender, DragDeltaEventArgs args)
        {
            Thumb thumb = sender as Thumb;
            double temp, zWidth, zHeight;
            Point zTopLeftPt = new Point();
            Point zBottomRightPt = new Point();

            FrameworkElement element = AdornedElement as FrameworkElement;
            FrameworkElement parent = element.Parent as FrameworkElement;

            if (element == null || thumb == null)
                return;

            EnforceSize(element);
            // Starts from copies of the stored corners, so an axis whose check fails below keeps
            // its old values.
            zTopLeftPt.X = topLeftPt.X;
            zTopLeftPt.Y = topLeftPt.Y;
            zBottomRightPt.X = bottomRightPt.X;
            zBottomRightPt.Y = bottomRightPt.Y;

            // Each handle moves only the edges it touches. Edge handles change one coordinate and
            // corner handles change one X and one Y. The sender is matched by reference against
            // the handle fields.
            if (thumb.Equals(topCenter))
            {
                zTopLeftPt.Y = topLeftPt.Y + args.VerticalChange;
            }
            else if (thumb.Equals(rightCenter))
            {
                zBottomRightPt.X = bottomRightPt.X + args.HorizontalChange;
            }
            else if (thumb.Equals(bottomCenter))
            {
                zBottomRightPt.Y = bottomRightPt.Y + args.VerticalChange;
            }
            else if (thumb.Equals(leftCenter))
            {
                zTopLeftPt.X = topLeftPt.X + args.HorizontalChange;
            }
            else if (thumb.Equals(topLeft))
            {
                zTopLeftPt.Y = topLeftPt.Y + args.VerticalChange;
                zTopLeftPt.X = topLeftPt.X + args.HorizontalChange;
            }
            else if (thumb.Equals(topRight))
            {
                zTopLeftPt.Y = topLeftPt.Y + args.VerticalChange;
                zBottomRightPt.X = bottomRightPt.X + args.HorizontalChange;
            }
            else if (thumb.Equals(bottomRight))
            {
                zBottomRightPt.Y = bottomRightPt.Y + args.VerticalChange;
                zBottomRightPt.X = bottomRightPt.X + args.HorizontalChange;
            }
            else if (thumb.Equals(bottomLeft))
            {
                zTopLeftPt.X = topLeftPt.X + args.HorizontalChange;
                zBottomRightPt.Y = bottomRightPt.Y + args.VerticalChange;
            }

            // If a drag carries an edge past the opposite one, the two values swap so the top-left
            // point stays the smaller. For example, with left 100 and right 120, dragging the
            // right handle by -30 gives 90, so the box becomes 90 to 100.
            if (zTopLeftPt.X > zBottomRightPt.X)
            {
                temp = zTopLeftPt.X;
                zTopLeftPt.X = zBottomRightPt.X;
                zBottomRightPt.X = temp;
            }

            if (zTopLeftPt.Y > zBottomRightPt.Y)
            {
                temp = zTopLeftPt.Y;
                zTopLeftPt.Y = zBottomRightPt.Y;
                zBottomRightPt.Y = temp;
            }

            zWidth = Math.Abs(zTopLeftPt.X - zBottomRightPt.X);
            zHeight = Math.Abs(zTopLeftPt.Y - zBottomRightPt.Y);

            // The new horizontal extent is kept only if it stays inside the parent and is at least
            // 8 wide; otherwise X and Width keep their old values. The vertical check below works
            // independently.
            if (zTopLeftPt.X >= 0 && zWidth >= 8 && zBottomRightPt.X <= parent.ActualWidth)
            {
                topLeftPt.X = zTopLeftPt.X;
                bottomRightPt.X = zBottomRightPt.X;
                // Only the size is set here; unlike the move handler, this method does not arrange
                // the element.
                element.Width = zWidth;
            }

            if (zTopLeftPt.Y >= 0 && zHeight >= 8 && zBottomRightPt.Y <= parent.ActualHeight)
            {
                topLeftPt.Y = zTopLeftPt.Y;
                bottomRightPt.Y = zBottomRightPt.Y;
                element.Height = zHeight;
            }
        }


        /// <summary>
        /// Arrange the Adorners.
        /// </summary>
        /// <param name="finalSize">The final area to within which the adorner should be arranged.</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Handles are placed from the adorned element's desired size, and each handle is sized
            // to the adorner's own DesiredSize.
            double desiredWidth = AdornedElement.DesiredSize.Width;
            double desiredHeight = AdornedElement.DesiredSize.Height;
            double adornerWidth = this.DesiredSize.Width;
            double adornerHeight = this.DesiredSize.Height;

            // Position the adorned element on the canvas at the adorner's top-left point.
            Canvas.SetTop(AdornedElement, topLeftPt.Y);
            Canvas.SetLeft(AdornedElement, topLeftPt.X);

            // Each corner handle is centred on its corner by an offset of half its size. For
            // example, with an element 200 wide and a handle width of 10, topRight spans X 195 to
            // 205.
            topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            topRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            bottomLeft.Arrange(new Rect(-adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
            bottomRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));

            // Edge handles sit at the start of their edge, at X or Y of 0, not at its midpoint,
            // and straddle the edge by half their size.
            topCenter.Arrange(new Rect(0, -adornerHeight / 2, adornerWidth, adornerHeight));
            leftCenter.Arrange(new Rect(-adornerWidth / 2, 0, adornerWidth, adornerHeight));
            rightCenter.Arrange(new Rect(desiredWidth - adornerWidth / 2, 0, adornerWidth, adornerHeight));
            bottomCenter.Arrange(new Rect(0, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));

            // The move handle is the element size less 8, clamped to 4..20. For example, a
            // 100-wide element gives 20 and a 10-wide element gives 4.
            centerThumb.Width = Math.Max(4, Math.Min(20, desiredWidth - 8));
            centerThumb.Height = Math.Max(4, Math.Min(20, desiredHeight - 8));
            // Placed 4 in from the left edge and centred vertically on the top edge.
            centerThumb.Arrange(new Rect(4, centerThumb.Height / -2, centerThumb.Width, centerThumb.Height));

            adornRect.Width = desiredWidth;
            adornRect.Height = desiredHeight;
            adornRect.Arrange(new Rect(0, 0, desiredWidth, desiredHeight));

            // The adorner reports the size it was given, unchanged.
            return finalSize;
        }

        /// <summary>
        /// Creates a 5 by 5 CornerThumb with the given cursor and adds it to the visual children.
        /// The ref parameter fills the caller's field, and a field that already holds a thumb is
        /// left as it is.
        /// </summary>
        private void BuildAdornerCorner(ref Thumb cornerThumb, Cursor customizedCursor)
        {
            if (cornerThumb != null) 
                return;

            cornerThumb = new CornerThumb();

            // Set some arbitrary visual characteristics.
            cornerThumb.Cursor = customizedCursor;
            cornerThumb.Height = cornerThumb.Width = 5;

            visualChildren.Add(cornerThumb);
        }

        private void EnforceSize(FrameworkElement adornedElement)
        {
            FrameworkElement parent = adornedElement.Parent as FrameworkElement;
            
            // An unset Width or Height is NaN. Double.Equals treats NaN as equal to itself, where
            // == would not, so an unset size is replaced by the desired size.
            if (adornedElement.Width.Equals(Double.NaN))
                adornedElement.Width = adornedElement.DesiredSize.Width;

            if (adornedElement.Height.Equals(Double.NaN))
                adornedElement.Height = adornedElement.DesiredSize.Height;

            if (parent != null)
            {
                // Caps growth at the parent's right and bottom edges measured from the current
                // top-left. For example, a parent 600 wide with topLeftPt.X at 100 gives MaxWidth
                // 500.
                adornedElement.MaxHeight = parent.ActualHeight - topLeftPt.Y;
                adornedElement.MaxWidth = parent.ActualWidth - topLeftPt.X;
            }
        }

        // Override the VisualChildrenCount property to enforce the child collection.
        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        // Override GetVisualChild to get the adorner child collection.
        protected override Visual GetVisualChild(int index)
        {
            // Index order follows the constructor: the outline first, then the eight resize
            // handles, then the move handle.
            return visualChildren[index];
        }
    }
}
