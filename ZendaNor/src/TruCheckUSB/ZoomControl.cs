using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TruCheckUSB
{
    /// <summary>
    /// How the camera panel's image is zoomed: fitted to the panel, zoomed by the user to a
    /// rectangle, or zoomed in on the verified code. ZoomedIn is the name the main window's magnify
    /// button reads for that last state.
    /// </summary>
    public enum ZoomModes
    {
        Fit,
        UserCustom,
        VerifiedCode,
        ZoomedIn = VerifiedCode
    }

    public delegate void ZoomModeChangedHandler(ZoomModes zoomMode);

    /// <summary>
    /// What a left-button drag on the camera panel does: nothing, draw the selection rectangle, or
    /// zoom to the dragged rectangle.
    /// </summary>
    internal enum MouseMode
    {
        None,
        Selection,
        Zoom
    }

    /// <summary>
    /// Presents its content at the content's own size (ContentSize), in its top left corner, while
    /// taking only the room its parent offers. The owner scales and moves it with a render
    /// transform; for example a 640 x 480 image in a 320 x 240 presenter fits at scale 0.5.
    /// </summary>
    public class ZoomContentPresenter : ContentPresenter
    {
        public Size ContentSize { get; private set; }

        protected override Size MeasureOverride(Size constraint)
        {
            ContentSize = base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(double.IsInfinity(constraint.Width) ? ContentSize.Width : constraint.Width,
                            double.IsInfinity(constraint.Height) ? ContentSize.Height : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            base.ArrangeOverride(ContentSize);
            return arrangeSize;
        }
    }

    /// <summary>
    /// Holds drawn visuals (the grid overlay shapes) as children of a canvas.
    /// </summary>
    internal class CanvasVisualHost : FrameworkElement
    {
        private readonly VisualCollection visuals;

        public CanvasVisualHost()
        {
            visuals = new VisualCollection(this);
        }

        public void Add(DrawingVisual visual)
        {
            visuals.Add(visual);
        }

        public void Clear()
        {
            visuals.Clear();
        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
    }

    /// <summary>
    /// Fill scales the content to fit the control and centres it; Custom keeps the zoom and pan
    /// the user chose.
    /// </summary>
    public enum ZoomControlModes
    {
        Fill,
        Custom
    }

    /// <summary>
    /// Shows its content zoomed and panned: the mouse wheel zooms about the pointer, a left-button
    /// drag pans, and both switch to Custom. Setting Mode to Fill, or the button showing FitText,
    /// fits the content again.
    /// </summary>
    public class ZoomControl : ContentControl
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(ZoomControlModes), typeof(ZoomControl),
            new FrameworkPropertyMetadata(ZoomControlModes.Fill, (d, e) => ((ZoomControl)d).Fill()));

        public static readonly DependencyProperty FitTextProperty =
            DependencyProperty.Register("FitText", typeof(string), typeof(ZoomControl),
            new FrameworkPropertyMetadata("Fit"));

        private readonly ScaleTransform scale = new ScaleTransform();
        private readonly TranslateTransform translate = new TranslateTransform();
        private ZoomContentPresenter presenter;
        private Point lastDragPoint;

        public ZoomControl()
        {
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ZoomContentPresenter), "PART_Presenter");
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            FrameworkElementFactory fitButton = new FrameworkElementFactory(typeof(Button), "PART_Fit");
            fitButton.SetValue(ContentProperty, new TemplateBindingExtension(FitTextProperty));
            fitButton.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            fitButton.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
            fitButton.SetValue(MarginProperty, new Thickness(4));
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));
            root.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            root.AppendChild(content);
            root.AppendChild(fitButton);
            Template = new ControlTemplate(typeof(ZoomControl)) { VisualTree = root };

            // A background makes the empty parts of the control take the mouse too.
            Background = Brushes.Transparent;
            ClipToBounds = true;
            // New content or a new size is fitted again while the mode is Fill.
            LayoutUpdated += (s, e) => Fill();
        }

        public ZoomControlModes Mode
        {
            get { return (ZoomControlModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public string FitText
        {
            get { return (string)GetValue(FitTextProperty); }
            set { SetValue(FitTextProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            presenter = (ZoomContentPresenter)GetTemplateChild("PART_Presenter");
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(scale);
            transform.Children.Add(translate);
            presenter.RenderTransform = transform;
            ((Button)GetTemplateChild("PART_Fit")).Click += (s, e) => Mode = ZoomControlModes.Fill;
        }

        /// <summary>
        /// In Fill mode, scales the content to the tighter of the two axes and centres it: a
        /// 640 x 480 image in a 400 x 400 control gets scale 0.625 and a top offset of 50.
        /// </summary>
        private void Fill()
        {
            if (Mode != ZoomControlModes.Fill || presenter == null ||
                presenter.ContentSize.Width <= 0 || presenter.ContentSize.Height <= 0)
                return;

            double s = Math.Min(ActualWidth / presenter.ContentSize.Width, ActualHeight / presenter.ContentSize.Height);
            scale.ScaleX = s;
            scale.ScaleY = s;
            translate.X = (ActualWidth - presenter.ContentSize.Width * s) / 2;
            translate.Y = (ActualHeight - presenter.ContentSize.Height * s) / 2;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // The content point under the pointer stays under it: p' = p - (p - t) * factor.
            Point p = e.GetPosition(this);
            double factor = e.Delta > 0 ? 1.25 : 1 / 1.25;
            Mode = ZoomControlModes.Custom;
            scale.ScaleX *= factor;
            scale.ScaleY *= factor;
            translate.X = p.X - (p.X - translate.X) * factor;
            translate.Y = p.Y - (p.Y - translate.Y) * factor;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            lastDragPoint = e.GetPosition(this);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                Point p = e.GetPosition(this);
                Mode = ZoomControlModes.Custom;
                translate.X += p.X - lastDragPoint.X;
                translate.Y += p.Y - lastDragPoint.Y;
                lastDragPoint = p;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }
    }
}
