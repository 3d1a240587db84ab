using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Security.Cryptography;
using System.Diagnostics;
using Forms = System.Windows.Forms;

using TruCheckMultiControls;

using TruCheckUSB.TruCheckRemote;
using TruCheckUSB.TruCheckRemote.TruCheckUSBCamera;
using TruCheckUSB;
using System.Runtime.Serialization.Formatters.Binary;

using System.Drawing.Imaging;

namespace TruCheckUSB
{
    /// <summary>
    /// The named template parts are looked up in OnApplyTemplate: the presenter receives the
    /// scale-then-translate transform group, selectionCanvas hosts the rubber-band rectangle and
    /// its adorner, and gridCanvas is hidden during zoom animations and shown again when they
    /// complete.
    /// </summary>
    [TemplatePart(Name = "selectionCanvas", Type = typeof(Canvas)),
    TemplatePart(Name = "contentPresenter", Type = typeof(ZoomContentPresenter)),
    TemplatePart(Name = "gridCanvas", Type = typeof(Canvas))]
    class CameraPanel : RemotePanel
    {
        #region Private Member Variables

        /// <summary>
        /// Last image-pixel bounds of the selection reported by the Code* properties; each getter
        /// recomputes its field on the dispatcher before returning it, so a value stored through a
        /// setter lasts only until the next get.
        /// </summary>
        private int codeTop;
        private int codeLeft;
        private int codeRight;
        private int codeBottom;

        /// <summary>
        /// Scan angle chosen by SetScanAngle; SetAngle has separate layouts for 1 to 4 and uses its
        /// default layout for every other value, including the initial 0.
        /// </summary>
        private int angleCurrent = 0;
        /// <summary>
        /// Number of Zoom animations started by StartAnimation that have not yet completed; the
        /// Zoom getter keeps pumping the dispatcher while this is not zero.
        /// </summary>
        private int zoomAnimCount;

        /// <summary>
        /// Cleared when neither IO driver initialises or when InitDevice fails; while false,
        /// DeviceSerial reports N/A and memory reads and writes are skipped.
        /// </summary>
        private bool ioPresent = true;
        private bool drawAngles = false;
        private bool inLiveMode = false;
        /// <summary>
        /// Set by a failed InitDevice or a device-removed message; while set, BeginScan does
        /// nothing, SetExposureTime returns 0 and GetImageMem returns IntPtr.Zero.
        /// </summary>
        private bool noHardware = false;
        /// <summary>
        /// Set by SetEEPROMData when it is called with advWrite; once set,
        /// WriteCalibrationDataToEEPROM no longer writes its EEPROM string.
        /// </summary>
        private bool eepromWritten = false;
        /// <summary>
        /// Cleared only when all three camera drivers fail InitCamera; InitDevice then logs the
        /// camera step as failed.
        /// </summary>
        private bool cameraPresent = true;
        /// <summary>
        /// Chooses between the focus circle and the two-line target cross as the centre marker;
        /// written by SetupFocusCircle and read by SetCenter.
        /// </summary>
        private bool drawFocusCircle = false;
        /// <summary>
        /// True while selectionRectangle and its adorner are attached to SelectionCanvas; the
        /// rectangle object can still exist while this is false, which is how LiveMode reattaches
        /// it later.
        /// </summary>
        private bool selectionAdorned = false;
        private bool errorLoadingShadingFile = false;

        /// <summary>
        /// Guards against overlapping zooms: ZoomToFit, ZoomToRect and ZoomToSymbol do nothing
        /// while it is true, and zoomAnimation_Completed clears it.
        /// </summary>
        public bool currentlyZooming = false;
        /// <summary>
        /// True after a rectangle or symbol zoom and false after a fit; the RenderTargetBitmap
        /// DrawScaledImage uses it to alternate between zooming onto a code region and returning to
        /// fit.
        /// </summary>
        private bool isZoomed = false;
        /// <summary>
        /// Set by ResetZoom and cleared by the RenderTargetBitmap DrawScaledImage; while set,
        /// zoomAnimation_Completed clears the grid canvas instead of asking zendaNor to redraw the
        /// grids.
        /// </summary>
        private bool zoomInactive = false;

        /// <summary>
        /// Start point and the two end points of the angle guide lines, written by SetAngle in
        /// CanvasControl coordinates and read by SetupFocusCircle.
        /// </summary>
        private double start_x;
        private double end_x1, end_x2;
        private double start_y;
        private double end_y1, end_y2;
        /// <summary>
        /// Inverse of the current zoom, kept so overlays sized as n * scaleFactor appear n screen
        /// pixels wide; at zoom 0.5 it is 2, so a stroke of 2 * scaleFactor is 4 content units and
        /// 2 pixels on screen.
        /// </summary>
        private double scaleFactor;

        /// <summary>
        /// Reusable pen and points for DrawElementAsVisual; each drawing receives a
        /// CloneCurrentValue copy of the pen, so reusing it for the next element leaves earlier
        /// visuals unchanged.
        /// </summary>
        private Pen visualTmpPen;
        private Grid controlGrid;  
        private Brush strokeBrush;
        private Image scaledImage;
        private Ellipse focusCircle;
        /// <summary>
        /// Gray8 bitmap shown through PanelImage; BeginScan locks it and hands its back buffer to
        /// camera_FrameEvent through displayImageBuffer.
        /// </summary>
        private WriteableBitmap displayImage;
        /// <summary>
        /// Bgra32 bitmap filled instead of displayImage when focusImage is true, and shown by
        /// SetFocusIndicatorImage through tempImage.
        /// </summary>
        private WriteableBitmap focusImageBmp;
        private Image tempImage;
        
        private Point mouseDownPt;
        private Point visualTmpPt1, visualTmpPt2;
        private Point panelContentCenter;

        /// <summary>
        /// Scale and translation that fit the whole content into the panel, recomputed by
        /// CalculateFitValuesAndTargetCenter on every resize; ZoomToFit and ResetZoom animate to
        /// them, using the X scale for both axes.
        /// </summary>
        private Vector fitToWindowScaleValue;
        private Vector fitToWindowTranslateValue;

        /// <summary>
        /// Holds scaleTransform then translateTransform and is attached to PanelContent; the Zoom
        /// and Translate property callbacks write every new value into these two transforms.
        /// </summary>
        private TransformGroup transformGroup;
        public ScaleTransform scaleTransform;
        public TranslateTransform translateTransform;

        private Line angleLine1;
        private Line angleLine2;
        private Line targetLine1;
        private Line targetLine2;

        private System.Drawing.Bitmap demoImage = null;
        /// <summary>
        /// Manual-reset event that is signalled while no capture is in flight: created signalled,
        /// reset by BeginScan, and set again by camera_FrameEvent or after a failed CaptureImage.
        /// Waiting on it does not reset it.
        /// </summary>
        private ManualResetEvent imageCaptureSyncEvent;
        /// <summary>
        /// Back buffer of whichever bitmap BeginScan has locked; camera_FrameEvent copies a frame
        /// only when this is non-zero.
        /// </summary>
        private IntPtr displayImageBuffer;
        private Rectangle selectionRectangle;
        private UsbIO usbIO;
        private UsbCamera usbCamera;
        /// <summary>
        /// Decides what a drag does: Selection draws the calibration rectangle, Zoom zooms onto the
        /// dragged area, and None passes mouse events to the base class. LiveMode and InMultiMode
        /// switch it.
        /// </summary>
        private MouseMode mouseMode = MouseMode.Selection;
        private ResizingAdorner selectionAdorner;
        private CanvasVisualHost gridVisualHost;

        /// <summary>
        /// Camera image pointer saved after a lit scan by SaveImageUsedToDecode;
        /// SaveDebugDataThreadStart wraps it as an 8-bit bitmap for the diagnostic archive.
        /// </summary>
        private IntPtr ImageUsedToDecode;
        public bool focusImage = false;

        /// <summary>
        /// Lighting choices offered by the current unit, filled by
        /// SetupClassPropertiesBasedOnSettings and queried by HasPanel. Entries are only ever
        /// added, so repeated setup calls can leave duplicates, which Contains does not mind.
        /// </summary>
        private List<SelectedLighting> lightingPanels = new List<SelectedLighting>();
        public ZendaNor zendaNor;

        /// <summary>
        /// Translation target of the last verified-code zoom; its negation is what DoZoomAnimation
        /// receives.
        /// </summary>
        public Vector scaledTargetCenterPos;
        /// <summary>
        /// Content coordinate under the panel centre after the last zoom, computed in
        /// zoomAnimation_Completed and handed to zendaNor to place the grids.
        /// </summary>
        public Vector finalTranslate;

        #endregion
        /// <summary>
        /// Rows of { numeric RemoteType value, model code held in the EEPROM string, vertical-flip
        /// flag }. ValidateEEPROMData maps a code to type and flip, and
        /// WriteCalibrationDataToEEPROM maps the type back to the first matching code. Length
        /// counts every cell, so Length / 3 gives the 16 rows.
        /// </summary>
        private static string[,] remoteProperties = {  { "0", "C", "false" },{ "4", "C", "false" },{ "1", "D", "true" }, { "2", "D1", "true" },
            { "8", "VD2", "true" },{ "5", "P", "false" }, { "6", "O", "false" }, { "7", "OL", "true" },{ "9", "OD", "true" },
            { "10", "E", "false" }, { "11", "EW", "false" },{ "12", "ES", "false" },{ "13", "J", "false" },{ "14", "HR", "false" },
            { "15", "OX", "false" }, { "16", "ET", "false" }                                                                   };
  
        /// <summary>
        /// Writer for hwstatus.txt, opened by InitDevice and closed at the end of LoadRemoteConfig;
        /// AddToHwLog writes to it only when detailed logging is on.
        /// </summary>
        StreamWriter hwStatus;
        static int image_count = 0;

        #region Static Properties

        /// <summary>
        /// Current rubber-band rectangle in panel coordinates, updated on each preview mouse move
        /// during a drag and reset to an empty Rect on mouse up.
        /// </summary>
        private static readonly DependencyProperty SelRectProperty =
            DependencyProperty.Register("SelRect", typeof(Rect), typeof(CameraPanel),
            new UIPropertyMetadata(new Rect()));

        /// <summary>
        /// Image element created in the constructor and placed in controlGrid under CanvasControl,
        /// so the frame and its overlays share the presenter's transforms.
        /// </summary>
        private static readonly DependencyProperty ImageControlProperty =
            DependencyProperty.Register("ImageControl", typeof(Image), typeof(CameraPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty PanelContentProperty =
            DependencyProperty.Register("PanelContent", typeof(ZoomContentPresenter), typeof(RemotePanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Bitmap bound to ImageControl.Source; replacing it changes the displayed frame, and
        /// PanelImage_PropertyChanged does no extra work.
        /// </summary>
        public static readonly DependencyProperty PanelImageProperty =
            DependencyProperty.Register("PanelImage", typeof(BitmapSource), typeof(CameraPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PanelImage_PropertyChanged));

        private static readonly DependencyProperty SelectionCanvasProperty =
            DependencyProperty.Register("SelectionCanvas", typeof(Canvas), typeof(CameraPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty GridCanvasProperty =
            DependencyProperty.Register("GridCanvas", typeof(Canvas), typeof(CameraPanel),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Current scale of the presenter content, default 1.0; Zoom_PropertyChanged copies each
        /// new value, whether animated or set directly, into scaleTransform.
        /// </summary>
        private static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(CameraPanel),
            new UIPropertyMetadata(1.0, Zoom_PropertyChanged));

        /// <summary>
        /// Translation in screen units applied after scaling; TranslateX_PropertyChanged and
        /// TranslateY_PropertyChanged copy it into translateTransform.
        /// </summary>
        private static readonly DependencyProperty TranslateXProperty =
            DependencyProperty.Register("TranslateX", typeof(double), typeof(CameraPanel),
            new UIPropertyMetadata(0.0, TranslateX_PropertyChanged));

        private static readonly DependencyProperty TranslateYProperty =
            DependencyProperty.Register("TranslateY", typeof(double), typeof(CameraPanel),
            new UIPropertyMetadata(0.0, TranslateY_PropertyChanged));

        /// <summary>
        /// Setting this loads an application resource image through ImageUriChanged and makes it
        /// the PanelImage.
        /// </summary>
        public static readonly DependencyProperty ImageUriProperty =
            DependencyProperty.Register("ImageUri", typeof(String), typeof(CameraPanel),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageUriChanged));

        /// <summary>
        /// Fit, UserCustom or VerifiedCode; the property has no change callback, so the
        /// ZoomModeChanged event is raised only by the ZoomMode setter.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(ZoomModes), typeof(CameraPanel),
            new FrameworkPropertyMetadata(ZoomModes.Fit));

        #endregion

        /// <summary>
        /// Raised with the new mode each time the ZoomMode setter runs, even when the value does
        /// not change.
        /// </summary>
        public event ZoomModeChangedHandler ZoomModeChanged;

        #region Constructor

        static CameraPanel()
        {
            // Points the default style lookup at CameraPanel so its theme template, with the three
            // named parts, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CameraPanel), new FrameworkPropertyMetadata(typeof(CameraPanel)));
        }

        /// <summary>
        /// Builds the overlay shapes and the image and canvas controls; the template parts are not
        /// available yet, so these are joined into the visual tree later in OnApplyTemplate.
        /// </summary>
        public CameraPanel()
        {
            angleLine1 = new Line();
            angleLine2 = new Line();
            targetLine1 = new Line();
            targetLine2 = new Line();
            visualTmpPt1 = new Point();
            visualTmpPt2 = new Point();
            focusCircle = new Ellipse();
            visualTmpPen = new Pen();
            strokeBrush = Brushes.Red;

            base.typeOfRemote = RemoteType.GovScanner;
            controlGrid = new Grid();
            transformGroup = new TransformGroup();
            scaleTransform = new ScaleTransform();
            gridVisualHost = new CanvasVisualHost();
            translateTransform = new TranslateTransform();
            // Created signalled so that the first BeginScan, and any memory transfer before a
            // capture, does not block.
            imageCaptureSyncEvent = new ManualResetEvent(true);

            // The DataContext is the panel itself, so the Source binding follows PanelImage and
            // the Margin binding keeps the image inside the panel border.
            this.SetValue(ImageControlProperty, new Image());
            this.ImageControl.DataContext = this;
            this.ImageControl.SetBinding(Image.SourceProperty, "PanelImage");
            this.ImageControl.SetBinding(FrameworkElement.MarginProperty, "BorderThickness");

            // CanvasControl carries overlays drawn in image coordinates; its transparent
            // background makes empty areas hit-testable and ClipToBounds keeps overlays inside it.
            this.SetValue(CanvasControlProperty, new Canvas());
            this.CanvasControl.Background = Brushes.Transparent;
            this.CanvasControl.DataContext = this;
            this.CanvasControl.ClipToBounds = true;
            this.CanvasControl.SetBinding(FrameworkElement.MarginProperty, "BorderThickness");

            image_count = 0;
        }

        #endregion

        #region Public Properties

        public WriteableBitmap DisplayImage
        {
            get { return this.displayImage; }
        }

        public Image ScaledImage
        {
            get { return scaledImage; }
        }

        #endregion
        #region Methods

        #region Public Methods

        /// <summary>
        /// Runs the camera's white-balance routine on the serial-named _a.dat file with oldwcal.dat
        /// as the old reference. The camera calls FncCaptureImage whenever it needs a frame; the
        /// handler is attached only for this call and removed in finally even if the routine
        /// throws, so later captures do not trigger it. The camera's result is returned unchanged.
        /// </summary>
        public int WhiteBalanceCalibration()
        {
            int returnValue;
            // Example: with workingDir "data/" and a serial-derived name "X", this is
            // "data/X_a.dat".
            string wilFilePath = String.Format("{0}{1}_a.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));
            string oldWilFilePath = workingDir + "oldwcal.dat";

            usbCamera.FncCaptureImage += usbCamera_FncCaptureImage;
            try
            {
                returnValue = usbCamera.WhiteBalanceCalibration(wilFilePath, oldWilFilePath);
            }
            finally
            {
                usbCamera.FncCaptureImage -= usbCamera_FncCaptureImage;
            }

            return returnValue;
        }

        /// <summary>
        /// Detaches the selection rectangle and its adorner and forgets them. An exception is only
        /// written to the console, and the finally block still clears selectionAdorned,
        /// selectionAdorner and selectionRectangle, so afterwards there is no selection to restore,
        /// save or report through the Code* properties.
        /// </summary>
        public void RemoveSelectionRectangle()
        {
            try
            {
                this.SelectionCanvas.Children.Remove(this.selectionRectangle);
                AdornerLayer adl = AdornerLayer.GetAdornerLayer(this.SelectionCanvas);
                // The adorner layer can be missing when the canvas is not under one, and the
                // adorner is null when no rectangle was ever drawn.
                if (adl != null && selectionAdorner != null )
                    adl.Remove(selectionAdorner);
              
            }

            catch (Exception ex)
            {
                Console.WriteLine("Exception was: {0}", ex.Message);
            }
            finally
            {
                selectionAdorned = false;
                selectionAdorner = null;
                selectionRectangle = null;
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// In every mouse mode except None, a left press records the drag start, captures the mouse
        /// so the drag keeps reporting outside the panel, and subscribes the preview move handler
        /// that updates SelRect. Any button press in these modes also discards an existing
        /// selection rectangle.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (mouseMode != MouseMode.None)
            {
                if (e.ChangedButton == MouseButton.Left)
                {

                    mouseDownPt = e.GetPosition(this);

                    this.CaptureMouse();
                    this.PreviewMouseMove += CameraPanel_PreviewMouseMove;
                }

                if (selectionAdorned == true)
                {
                    RemoveSelectionRectangle();
                }
            }
            else
                base.OnMouseDown(e);
        }

        /// <summary>
        /// Clamps the pointer to 0..ActualWidth-1 and 0..ActualHeight-1, then builds a normalised
        /// rectangle with the press point. Example: pressed at (100,50) and now at (40,120) gives
        /// Rect(40,50,60,70), whichever direction the user drags.
        /// </summary>
        void CameraPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPt = e.GetPosition(this);
            currentPt.X = Math.Max(currentPt.X, 0.0);
            currentPt.Y = Math.Max(currentPt.Y, 0.0);
            currentPt.X = Math.Min(currentPt.X, this.ActualWidth - 1.0);
            currentPt.Y = Math.Min(currentPt.Y, this.ActualHeight - 1.0);

            SelRect = new Rect(Math.Min(mouseDownPt.X, currentPt.X),
                               Math.Min(mouseDownPt.Y, currentPt.Y),
                               Math.Abs(mouseDownPt.X - currentPt.X),
                               Math.Abs(mouseDownPt.Y - currentPt.Y));
        }

        /// <summary>
        /// Ends the drag by unsubscribing and releasing capture, acts on SelRect according to
        /// mouseMode, then clears it. Removing the handler does no harm when no left press added
        /// it.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (mouseMode != MouseMode.None)
            {
                this.PreviewMouseMove -= CameraPanel_PreviewMouseMove;
                this.ReleaseMouseCapture();

                switch (mouseMode)
                {
                    case MouseMode.Selection:
                        // A new rectangle is made only when none is shown and the drag is larger
                        // than 8 by 8; smaller drags, including plain clicks, leave no selection.
                        if (e.ChangedButton == MouseButton.Left && selectionAdorned == false)
                        {
                            if (SelRect.Width > 8)
                            {
                                if (SelRect.Height > 8)
                                {
                                    selectionAdorned = true;
                                    
                                    selectionRectangle = new Rectangle();
                                    selectionAdorner = new ResizingAdorner(selectionRectangle);
                                    selectionAdorner.TopLeft = new Point(SelRect.X, SelRect.Y);
                                    selectionAdorner.BottomRight = new Point(SelRect.X + SelRect.Width, SelRect.Y + SelRect.Height);
                                    selectionRectangle.Width = SelRect.Width;
                                    selectionRectangle.Height = SelRect.Height;
                                    // Arrange places the rectangle at SelRect's position before it
                                    // is added to the canvas together with its resizing adorner.
                                    selectionRectangle.Arrange(SelRect);
                                    SelectionCanvas.Children.Add(selectionRectangle);
                                    AdornerLayer.GetAdornerLayer(this.SelectionCanvas).Add(selectionAdorner);
                                }
                            }
                        }
                        break;

                    // A left drag zooms onto the dragged area about the content centre; any other
                    // button returns to fit. ZoomToRect ignores areas of 2 pixels or less in
                    // either direction.
                    case MouseMode.Zoom:
                        if (e.ChangedButton == MouseButton.Left)
                        {
                            ZoomToRect(SelRect, panelContentCenter);
                        }
                        else
                        {
                            ZoomToFit(true);
                        }
                        break;
                }

                SelRect = new Rect();
            }
            else
                base.OnMouseUp(e);

        }

        /// <summary>
        /// Every resize recomputes the fit values and jumps to fit without animation, so a custom
        /// zoom does not survive a resize.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CalculateFitValuesAndTargetCenter(sizeInfo.NewSize, true);
            InvalidateVisual();
        }

 

        /// <summary>
        /// Fetches the three named template parts and assembles the content: controlGrid holds the
        /// image with CanvasControl on top, and the grid visual host goes first in CanvasControl so
        /// later overlays draw above the grids. Setting PanelContent also attaches the transform
        /// group, so this has to run before any zoom.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            PanelContent = this.GetTemplateChild("contentPresenter") as ZoomContentPresenter;
            SelectionCanvas = this.GetTemplateChild("selectionCanvas") as Canvas;
            GridCanvas = this.GetTemplateChild("gridCanvas") as Canvas;

            CanvasControl.Children.Insert(0, gridVisualHost);
   
    
       
            PanelContent.Content = controlGrid;
            controlGrid.Children.Add(this.ImageControl);
            controlGrid.Children.Add(this.CanvasControl);
            // LowQuality scaling trades resampling quality for speed while the image is scaled.
            RenderOptions.SetBitmapScalingMode(this.ImageControl, BitmapScalingMode.LowQuality);

            
        }

        #endregion

        #region Private Zoom And Pan Methods

        /// <summary>
        /// Animates back to the fit scale and translation over 500 ms, or over 1 ms when animate is
        /// false. Does nothing while another zoom is running; otherwise ZoomMode becomes Fit and
        /// isZoomed false.
        /// </summary>
        private void ZoomToFit(bool animate)
        {
            if (currentlyZooming == false)
            {
                ZoomMode = ZoomModes.Fit;
                currentlyZooming = true;
                if (animate)
                    DoZoomAnimation(fitToWindowScaleValue.X, fitToWindowTranslateValue.X, fitToWindowTranslateValue.Y, 500);
                else
                    DoZoomAnimation(fitToWindowScaleValue.X, fitToWindowTranslateValue.X, fitToWindowTranslateValue.Y, 1);
                isZoomed = false;
            }
        }

        /// <summary>
        /// Zooms so that zoomRect, in panel coordinates, fills the panel and its centre ends at
        /// targetZoomOrigin. Example with Zoom 0.5, no border, an 800 by 600 panel and a 200 by 100
        /// rect: the factor is 0.5 * min(800/200, 600/100) = 0.5 * 4 = 2. isZoomed is set even when
        /// the rect is too small and no zoom starts.
        /// </summary>
        private void ZoomToRect(Rect zoomRect, Point targetZoomOrigin)
        {
            if (currentlyZooming == false)
            {
                if (zoomRect.Width > 2 && zoomRect.Height > 2)
                {
                    currentlyZooming = true;
                    GridCanvas.Visibility = Visibility.Hidden;
                    ZoomMode = ZoomModes.UserCustom;

                    //determine the zoom factor taking into account the existing zoom factor
                    double panelScaleFactor = Zoom *
                                       Math.Min((this.ActualWidth - (this.BorderThickness.Left + this.BorderThickness.Right)) / zoomRect.Width,
                                                (this.ActualHeight - (this.BorderThickness.Top + this.BorderThickness.Bottom)) / zoomRect.Height);

                    //determine the center position in Target coordinates. Make sure that panelContentCenter 
                    //is in target coordinates to use it as reference.
                    Point rectCenter = new Point(zoomRect.X + zoomRect.Width / 2, zoomRect.Y + zoomRect.Height / 2);

                    //determine the distance from both centers
                    Vector newScreenCenterToRectCenter = rectCenter - panelContentCenter;
                    Vector targetZoomOriginToPanelContentCenter = targetZoomOrigin - panelContentCenter;

                    //we will need the translate values to be the final values, so they must be taken into account here
                    Vector currentTranslation = new Vector(TranslateX, TranslateY);

                    // The rect centre's offset from the content centre is freed of the current
                    // translation and divided by the current zoom to get an unscaled offset, then
                    // rescaled by the new factor with the translation added back; its difference
                    // from targetZoomOrigin is the extra translation. Example: offset (100,0),
                    // translation (0,0), Zoom 0.5, new factor 2 gives (100/0.5)*2 = 400, so
                    // TranslateX becomes -400 when the origin is the centre.
                    Vector screenCenterToRectCenterInitialScaling = (newScreenCenterToRectCenter - currentTranslation) / Zoom;
                    Vector screenCenterToRectCenterFinalScaling = screenCenterToRectCenterInitialScaling * panelScaleFactor + currentTranslation;
                    Vector zoomOriginToUpscaledScreenCenter = targetZoomOriginToPanelContentCenter - screenCenterToRectCenterFinalScaling;

                    //start the animation
                    DoZoomAnimation(panelScaleFactor, TranslateX + zoomOriginToUpscaledScreenCenter.X,
                                    TranslateY + zoomOriginToUpscaledScreenCenter.Y, 500);
                }
                isZoomed = true;
            }
        }

        /// <summary>
        /// Multi-mode version of ZoomToRect: the factor and translation are worked out against a
        /// fixed 512 by 384 view instead of the panel's real size, and zoomRect arrives already
        /// mapped into that view by DrawScaledImage. The scale transform is set directly before the
        /// animation starts, and isZoomed is set as in ZoomToRect.
        /// </summary>
        private void ZoomToSymbol(Rect zoomRect, Point targetZoomOrigin)
        {
            if (currentlyZooming == false)
            {
                if (zoomRect.Width > 2 && zoomRect.Height > 2)
                {
                    currentlyZooming = true;
                    GridCanvas.Visibility = Visibility.Hidden;
                    ZoomMode = ZoomModes.UserCustom;

                    //determine the zoom factor taking into account the existing zoom factor
                    double panelScaleFactor = 512.0 / zendaNor.ImageWidth *
                                       Math.Min((512.0 - (this.BorderThickness.Left + this.BorderThickness.Right)) / zoomRect.Width,
                                                (384.0 - (this.BorderThickness.Top + this.BorderThickness.Bottom)) / zoomRect.Height);

                    // Offset of the rect centre from the view centre at (255,191) in the 512 by
                    // 384 space.
                    double topLeftCornerX = (zoomRect.Left + zoomRect.Right) / 2.0 - 255;
                    double topLeftCornerY = (zoomRect.Top + zoomRect.Bottom) / 2.0 - 191;

                    double widthScaleX = -(zendaNor.ImageWidth - 512.0 - 2.0) / 2.0 * 512.0 / zendaNor.ImageWidth;
                    double heightScaleY = -(zendaNor.ImageHeight - 384.0 - 2.0) / 2.0 * 382.0 / zendaNor.ImageHeight;

                    double transformX = ((widthScaleX - topLeftCornerX) / (512.0 / zendaNor.ImageWidth)) * panelScaleFactor;
                    double transformY = ((heightScaleY - topLeftCornerY) / (382.0 / zendaNor.ImageHeight)) * panelScaleFactor;

                    scaleTransform.ScaleX = panelScaleFactor;
                    scaleTransform.ScaleY = panelScaleFactor;
                    
                    DoZoomAnimation(panelScaleFactor, transformX, transformY, 500);
                }
                isZoomed = true;
            }
        }

        /// <summary>
        /// Hides the grids, then animates both translations and the zoom over the same duration in
        /// milliseconds. Only the zoom animation is counted and reports completion, and that
        /// completion is what shows the grid canvas again.
        /// </summary>
        private void DoZoomAnimation(double targetZoom, double transformX, double transformY, double duration)
        {
            GridCanvas.Visibility = Visibility.Hidden;
            StartAnimation(TranslateXProperty, transformX, duration);
            StartAnimation(TranslateYProperty, transformY, duration);
            StartAnimation(ZoomProperty, targetZoom, duration);
        }

        /// <summary>
        /// Starts a DoubleAnimation on one of the three zoom properties. NaN or infinite targets,
        /// such as those from dividing by a zero width or height, are dropped so the property keeps
        /// its current value.
        /// </summary>
        private void StartAnimation(DependencyProperty dp, double toValue, double duration)
        {
            if (Double.IsNaN(toValue) || Double.IsInfinity(toValue))
                return;

            DoubleAnimation doubleAnimation = new DoubleAnimation(toValue, new Duration(TimeSpan.FromMilliseconds(duration)));

            //when the animations are launched, a zoom animation and a zoom translation are performed. Since only once
            //notification of compleion is needed, the zoom will notify its completion and the zoom translation will be
            //set at the same time.
            if (dp == ZoomProperty)
            { 
                // Each zoom animation raises zoomAnimCount and its Completed handler lowers it,
                // acting only when the count reaches zero, so overlapping zooms lead to a single
                // completion.
                zoomAnimCount++;
                doubleAnimation.Completed += (s, args) =>
                {
                    zoomAnimCount--;
                    if (zoomAnimCount <= 0)
                    {
                        // Holds Zoom at the value it reached using a second animation of the same
                        // duration; zoomAnimation_Completed runs when that one ends, so for a 500
                        // ms zoom the grids reappear about 1000 ms after the start.
                        double tempZoomValue = Zoom;
                        DoubleAnimation toZoom = new DoubleAnimation(Zoom, new Duration(TimeSpan.FromMilliseconds(duration)));
                        toZoom.SetValue(ZoomProperty, tempZoomValue);
                        toZoom.Completed += zoomAnimation_Completed;
                        BeginAnimation(ZoomProperty, toZoom);
                        SetValue(ZoomProperty, tempZoomValue);
                    }
                };
            }
            BeginAnimation(dp, doubleAnimation);
        }

        /// <summary>
        /// Last step of every counted zoom. Without zendaNor it only clears currentlyZooming.
        /// Otherwise it computes the content point under the panel centre: with ActualWidth 514 and
        /// a margin of 1, the centre is 514/2 - 1 - 1 = 255, and with TranslateX -100 at Zoom 2,
        /// finalTranslate.X = 255 + 50 - 0.5 = 304.5. The grids are then redrawn there, or cleared
        /// after ResetZoom, and made visible.
        /// </summary>
        private void zoomAnimation_Completed(object sender, EventArgs e)
        {
            if (zendaNor == null)
            {
                currentlyZooming = false;
                return;
            }

            Point PanelContentCenterTmp = new Point(this.ActualWidth / 2 - this.CanvasControl.Margin.Left - 1, this.ActualHeight / 2 - this.CanvasControl.Margin.Top - 1);
            this.finalTranslate = new Vector();
            this.finalTranslate.X = (PanelContentCenterTmp.X) - (TranslateX / Zoom) - 0.5;
            this.finalTranslate.Y = (PanelContentCenterTmp.Y) - (TranslateY / Zoom) - 0.5;

            if (zoomInactive == false)
            {
                zendaNor.ReDrawScaledGridsSeparately(finalTranslate.X, finalTranslate.Y);
            }
            else
            {
                GridCanvas.Children.Clear();
            }

            GridCanvas.Visibility = Visibility.Visible;
            currentlyZooming = false;
        }

        /// <summary>
        /// Derives the fit scale per axis from the space inside the border: a 514-wide panel with
        /// 1-pixel borders showing 1024-wide content gives 512 / 1024 = 0.5. The fit translation
        /// recentres content whose natural size differs from the presenter's desired size, scaled
        /// by the same factor. It also resets scaleFactor to the inverse of the X fit scale and
        /// rebuilds the centre cross lines.
        /// </summary>
        private void CalculateFitValuesAndTargetCenter(Size newSize, bool zoomToFit)
        {

            fitToWindowScaleValue.X = (newSize.Width - (this.BorderThickness.Left + this.BorderThickness.Right)) / this.PanelContent.ContentSize.Width;
            fitToWindowScaleValue.Y = (newSize.Height - (this.BorderThickness.Top + this.BorderThickness.Bottom)) / this.PanelContent.ContentSize.Height;

            fitToWindowTranslateValue.X = -((PanelContent.ContentSize.Width - this.PanelContent.DesiredSize.Width) / 2) * fitToWindowScaleValue.X;
            fitToWindowTranslateValue.Y = -((PanelContent.ContentSize.Height - this.PanelContent.DesiredSize.Height) / 2) * fitToWindowScaleValue.Y;
       
            // Centre of the presenter in its own coordinates; ZoomToRect and DrawScaledImage
            // measure their offsets from it.
            panelContentCenter = new Point(this.PanelContent.DesiredSize.Width / 2, this.PanelContent.DesiredSize.Height / 2);

            this.scaleFactor = 1 / fitToWindowScaleValue.X;

            if (zoomToFit)
                ZoomToFit(false);

            // The cross arms are 10 screen pixels long at the fit scale: with scaleFactor 2 each
            // arm spans 20 content units. These lines are not added to the canvas here;
            // ClearCanvas and SetupFocusCircle add them.
            targetLine1 = new Line()
            {
                Stroke = strokeBrush,
                StrokeThickness = 2 * scaleFactor,
                X1 = this.PanelContent.ContentSize.Width / 2 - 10 * scaleFactor,
                Y1 = this.PanelContent.ContentSize.Height / 2,
                X2 = this.PanelContent.ContentSize.Width / 2 + 10 * scaleFactor,
                Y2 = this.PanelContent.ContentSize.Height / 2
            };

            targetLine2 = new Line()
            {
                Stroke = strokeBrush,
                StrokeThickness = 2 * scaleFactor,
                X1 = this.PanelContent.ContentSize.Width / 2,
                Y1 = this.PanelContent.ContentSize.Height / 2 - 10 * scaleFactor,
                X2 = this.PanelContent.ContentSize.Width / 2,
                Y2 = this.PanelContent.ContentSize.Height / 2 + 10 * scaleFactor
            };
        }

        public void ResetZoom()
        {
            zoomInactive = true;

            if (((Double)this.GetValue(CameraPanel.TranslateYProperty) != fitToWindowTranslateValue.Y) ||
                ((Double)this.GetValue(CameraPanel.TranslateXProperty) != fitToWindowTranslateValue.X) ||
                ((Double)this.GetValue(CameraPanel.ZoomProperty) != fitToWindowScaleValue.X))
            {
                DoubleAnimation animation = new DoubleAnimation(fitToWindowTranslateValue.X, new Duration(TimeSpan.FromMilliseconds(1)));
                this.BeginAnimation(CameraPanel.TranslateXProperty, animation);
                animation = new DoubleAnimation(fitToWindowTranslateValue.Y, new Duration(TimeSpan.FromMilliseconds(1)));
                this.BeginAnimation(CameraPanel.TranslateYProperty, animation);
                animation = new DoubleAnimation(fitToWindowScaleValue.X, new Duration(TimeSpan.FromMilliseconds(1)));
                this.BeginAnimation(CameraPanel.ZoomProperty, animation);
            }

            isZoomed = false;
        }

        #endregion

        #region USB Public Properties

        public bool TransparencyOn
        {
            set { }//no transparency available on USB
        }

        /// <summary>
        /// Forwarded to the camera; while its UpdateImage is false, camera_FrameEvent does not copy
        /// frames into the display buffer.
        /// </summary>
        public bool UpdateImage
        {
            set { usbCamera.UpdateImage = value; }
        }

        /// <summary>
        /// Values 0 and 1 show the cross in red or green, and 2 and 3 show the focus circle in red
        /// or green. Any other value leaves the brush and the marker choice as they are, though the
        /// current brush is still reapplied to the circle and cross.
        /// </summary>
        public void SetCrossColor(int value)
        {
            switch (value)
            {
                case 0:
                    strokeBrush = Brushes.Red;
                    SetupFocusCircle(false);
                    break;
                case 1:
                    strokeBrush = Brushes.Green;
                    SetupFocusCircle(false);
                    break;
                case 2:
                    strokeBrush = Brushes.Red;
                    SetupFocusCircle(true);
                    break;
                case 3:
                    strokeBrush = Brushes.Green;
                    SetupFocusCircle(true);
                    break;
            }
            focusCircle.Stroke = strokeBrush;
            targetLine1.Stroke = strokeBrush;
            targetLine2.Stroke = strokeBrush;
        }

        /// <summary>
        /// Shows focusImageBmp through tempImage on the dispatcher thread; removing and re-adding
        /// the image moves it to the end of CanvasControl's children so it draws above the earlier
        /// overlays. tempImage exists only after a successful InitDevice.
        /// </summary>
        public void SetFocusIndicatorImage(int row, int col)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    CanvasControl.Children.Remove(tempImage);
                    tempImage.Source = focusImageBmp;
                    CanvasControl.Children.Add(tempImage);
                }));       
        }

        /// <summary>
        /// Swaps circle and cross only when the current state differs, using Contains on the circle
        /// to tell, so repeated calls add no duplicates. It then draws or removes the two angle
        /// guide lines according to drawAngles.
        /// </summary>
        private void SetupFocusCircle(bool drawCircle)
        {
            drawFocusCircle = drawCircle;

            if (drawFocusCircle)
            {
                if (!this.CanvasControl.Children.Contains(focusCircle))
                {
                    this.CanvasControl.Children.Add(focusCircle);
                    this.CanvasControl.Children.Remove(targetLine1);
                    this.CanvasControl.Children.Remove(targetLine2);
                }
            }
            else
            {
                if (this.CanvasControl.Children.Contains(focusCircle))
                {
                    this.CanvasControl.Children.Remove(focusCircle);
                    this.CanvasControl.Children.Add(targetLine1);
                    this.CanvasControl.Children.Add(targetLine2);
                }
            }

            // The angle lines are recomputed from the current canvas size and removed before being
            // re-added, so they end up last in the children and draw above the other overlays.
            if (drawAngles)
            {
                SetAngle();
                angleLine1.Stroke = Brushes.Yellow;
                angleLine1.StrokeThickness = 2 * scaleFactor;
                angleLine1.X1 = start_x;
                angleLine1.Y1 = start_y;
                angleLine1.X2 = end_x1;
                angleLine1.Y2 = end_y1;

                angleLine2.Stroke = Brushes.Red;
                angleLine2.StrokeThickness = 2 * scaleFactor;
                angleLine2.X1 = start_x;
                angleLine2.Y1 = start_y;
                angleLine2.X2 = end_x2;
                angleLine2.Y2 = end_y2;

                if (this.CanvasControl.Children.Contains(angleLine1))
                    this.CanvasControl.Children.Remove(angleLine1);
                if (!this.CanvasControl.Children.Contains(angleLine1))
                    this.CanvasControl.Children.Add(angleLine1);

                if (this.CanvasControl.Children.Contains(angleLine2))
                    this.CanvasControl.Children.Remove(angleLine2);
                if (!this.CanvasControl.Children.Contains(angleLine2))
                    this.CanvasControl.Children.Add(angleLine2);
            }
            else
            {
                if (this.CanvasControl.Children.Contains(angleLine1))
                    this.CanvasControl.Children.Remove(angleLine1);
                if (this.CanvasControl.Children.Contains(angleLine2))
                    this.CanvasControl.Children.Remove(angleLine2);
            }
        }

        /// <summary>
        /// Rebuilds the focus circle centred on (col,row) in canvas coordinates with a diameter of
        /// 10 screen pixels: with scaleFactor 2 it is 20 units wide and its top-left is at
        /// (col-10,row-10). It is put on the canvas only when the circle marker is selected, but
        /// the new circle is kept for SetupFocusCircle to add later.
        /// </summary>
        public void SetCenter(int row, int col)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (this.CanvasControl.Children.Contains(focusCircle))
                    this.CanvasControl.Children.Remove(focusCircle);

                focusCircle = new Ellipse()
                {
                    Width = 10 * scaleFactor,
                    Height = 10 * scaleFactor,
                    Stroke = strokeBrush,
                    StrokeThickness = 2 * scaleFactor
                };

                Canvas.SetTop(focusCircle, row - 5 * scaleFactor);
                Canvas.SetLeft(focusCircle, col - 5 * scaleFactor);
                Panel.SetZIndex(focusCircle, 2);
                if (drawFocusCircle)
                    this.CanvasControl.Children.Add(focusCircle);
            }));
        }

        /// <summary>
        /// Only red and green change the brush; other colours are ignored. Overlays already drawn
        /// keep their stroke until SetCrossColor or a rebuild uses the new brush.
        /// </summary>
        public void SetPenColor(Color value)
        {
            if (value == Colors.Red)
            {
                this.strokeBrush = Brushes.Red;
            }
            else if (value == Colors.Green)
            {
                this.strokeBrush = Brushes.Green;
            }
        }

        /// <summary>
        /// Takes effect the next time SetupFocusCircle runs, for example through SetCrossColor.
        /// </summary>
        public void SetScanAngle(int angle)
        {
            angleCurrent = angle;
        }

        /// <summary>
        /// Like SetScanAngle, this only takes effect when SetupFocusCircle next runs.
        /// </summary>
        public void SetAverageAngles(bool value)
        {
            drawAngles = value;
        }

        private void SetAngle()
        {
            double ratio = Math.PI * 4 / 10; // 72°
            double offset = Math.PI / 4;     // 45°
            double width = this.CanvasControl.ActualWidth;
            double height = this.CanvasControl.ActualHeight;

            if (angleCurrent == 1)
            {
                double fixedAngle;

                fixedAngle = angleCurrent * ratio + offset;
                fixedAngle = Math.PI - fixedAngle;
                start_x = width / 3;
                start_y = height / 6;
                /*y1-end point for line1*/
                end_y1 = start_y + height / 3;
                end_x1 = start_x + Math.Abs(end_y1 - start_y) * Math.Tan(fixedAngle);

                /*x2-end point for line2*/
                end_x2 = start_x - height / 4;
                end_y2 = start_y + Math.Abs(start_x - end_x2) * Math.Tan(fixedAngle);
            }
            else if (angleCurrent == 2)
            {
                double fixedAngle;

                fixedAngle = angleCurrent * ratio + offset;
                fixedAngle = Math.PI - fixedAngle;
                start_x = width - width / 4;
                start_y = height / 6;
                /*y1-end point for line1*/
                end_y1 = start_y + height / 3;
                end_x1 = start_x + Math.Abs(end_y1 - start_y) * Math.Tan(fixedAngle);

                /*x2-end point for line2*/
                end_x2 = start_x - height / 4;
                end_y2 = start_y + Math.Abs(start_x - end_x2) * Math.Tan(fixedAngle);
            }
            else if (angleCurrent == 3)
            {
                double fixedAngle;

                fixedAngle = angleCurrent * ratio + offset;
                fixedAngle = -fixedAngle;

                start_x = width - width / 4;
                start_y = height - height / 4;

                /*x1-end point for line1*/
                end_x1 = start_x - width / 3;
                end_y1 = start_y - Math.Abs(start_x - end_x1) / Math.Tan(fixedAngle);

                /*y2-end point for line2*/
                end_y2 = start_y - height / 3;
                end_x2 = start_x + Math.Abs(start_y - end_y2) / Math.Tan(fixedAngle);
            }
            else if (angleCurrent == 4)
            {
                double fixedAngle;

                // For angle 4: 4 * 72° + 45° = 333°, tan about -0.51, used without mirroring.
                fixedAngle = angleCurrent * ratio + offset;
                start_x = width / 4;
                start_y = height - height / 6;
                /*y1-end point for line1*/
                end_y1 = start_y - height / 3;
                end_x1 = start_x + Math.Abs(end_y1 - start_y) * Math.Tan(fixedAngle);

                /*x2-end point for line2*/
                end_x2 = start_x + height / 3;
                end_y2 = start_y + Math.Abs(start_x - end_x2) * Math.Tan(fixedAngle);
            }
            else
            {
                double fixedAngle;

                fixedAngle = angleCurrent * ratio + offset;
                start_x = width / 8;
                start_y = height / 2;
                /*y1-end point for line1*/
                end_y1 = start_y - height / 4;
                end_x1 = start_x + Math.Abs(end_y1 - start_y) * Math.Tan(fixedAngle);

                /*x2-end point for line2*/
                end_x2 = start_x + height / 4;
                end_y2 = start_y + Math.Abs(start_x - end_x2) * Math.Tan(fixedAngle);
            }
        }

        public void SetLaserState(bool onOrOff)
        {
            usbIO.SetLaserState(onOrOff);
        }

        /// <summary>
        /// 255 selects Optimize_EQ; any other byte is cast to SelectedLighting, and a value with no
        /// named member falls into the default branch of SetLighting, which writes a light mask of
        /// 0.
        /// </summary>
        public void SetLighting(byte lights)
        {
            if (lights == 255)
            {
                SetLighting(SelectedLighting.Optimize_EQ);
            }
            else
            {
                SetLighting((SelectedLighting)Enum.ToObject(typeof(SelectedLighting), lights));
            }
        }

        public bool HasPanel(SelectedLighting panel)
        {
            return lightingPanels.Contains(panel);
        }

        public Int16 GetLighting()
        {
            return usbIO.Lights;
        }

        public void AddImagerFrameEvent(ImagerFrameHandler handler)
        {
            usbCamera.AddImagerFrameEvent(handler);
        }

        /// <summary>
        /// Puts the rendered diagnostic image under the other overlays and picks a zoom from the
        /// code region, all on the dispatcher thread. A region covering the whole image leads to
        /// fit unless the user has zoomed by hand. Otherwise single mode alternates between zooming
        /// onto the region and fitting, and multi mode zooms through ZoomToSymbol at a fixed tile
        /// size.
        /// </summary>
        public void DrawScaledImage(RenderTargetBitmap diagImage, int codeX, int codeY, int codeWidth, int codeHeight)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                zoomInactive = false;
                scaledImage = new Image()
                {
                    Source = diagImage
                };

                Rect tempRect;
                double tempZoomFactor;

                // Index 0 places the image before the grid host and every overlay, so it draws
                // beneath all of them.
                CanvasControl.Children.Insert(0, scaledImage);
                if (codeX == 0 && codeWidth == ImageWidth && codeY == 0 && codeHeight == ImageHeight)
                {
                    if (ZoomMode != ZoomModes.UserCustom)
                        ZoomToFit(true);
                }
                else
                {
                    if (!zendaNor.InMultiMode)
                    {
                        if (isZoomed)
                            ZoomToFit(true);
                        else
                        {
                            tempRect = new Rect(codeX, codeY, codeWidth, codeHeight);
                            // Image pixels become panel units through the fit scale: region
                            // (100,200,300,150) at fit 0.5 becomes (50,100,150,75).
                            tempRect.Scale(fitToWindowScaleValue.X, fitToWindowScaleValue.Y);
                            ZoomToRect(tempRect, panelContentCenter);
                        }
                    }
                    else
                    {
                        // In multi mode the zoom is first forced to the scale that fits the
                        // content width into a 512-pixel tile, and the region is mapped into a 512
                        // by 384 space before ZoomToSymbol.
                        tempZoomFactor = (512 - (this.BorderThickness.Left + this.BorderThickness.Right)) / this.PanelContent.ContentSize.Width;
                        this.Zoom = tempZoomFactor;
                        scaleTransform.ScaleX = tempZoomFactor;
                        scaleTransform.ScaleY = tempZoomFactor;
                        tempRect = new Rect(codeX, codeY, codeWidth, codeHeight);
                        tempRect.Scale(512 / this.PanelContent.ContentSize.Width, 384 / this.PanelContent.ContentSize.Height);
                        ZoomToSymbol(tempRect, panelContentCenter);
                    }
                }
            }));
        }

        /// <summary>
        /// GDI bitmap version: converts the bitmap for WPF, inserts it under the overlays and, for
        /// a partial region, zooms once onto the verified code. While ZoomMode is VerifiedCode,
        /// further verified-code zooms are skipped until something sets another mode.
        /// </summary>
        public void DrawScaledImage(System.Drawing.Bitmap diagImage, int codeX, int codeY, int codeWidth, int codeHeight)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                scaledImage = new Image()
                {
                    Source = ImageHelper.ConvertBitmapToBitmapSource(diagImage)
                };

                CanvasControl.Children.Insert(0, scaledImage);
                if (codeX == 0 && codeWidth == ImageWidth && codeY == 0 && codeHeight == ImageHeight)
                {
                    if (ZoomMode != ZoomModes.UserCustom)
                        ZoomToFit(true);
                }
                else
                {
                    if (this.ZoomMode != ZoomModes.VerifiedCode)
                    {
                        ZoomMode = ZoomModes.VerifiedCode;
                        Rect tempRect = new Rect(codeX, codeY, codeWidth, codeHeight);
                        tempRect.Scale(fitToWindowScaleValue.X, fitToWindowScaleValue.Y);
                        // The new zoom makes the region fill the presenter on its tighter axis:
                        // with fit 0.5, a 1024 by 768 presenter and a scaled region of 150 by 75,
                        // this is min(0.5 * 1024/150, 0.5 * 768/75) = min(3.41, 5.12) = 3.41.
                        double tempZoomFactor = Math.Min(fitToWindowScaleValue.X * (PanelContent.DesiredSize.Width / tempRect.Width),
                        fitToWindowScaleValue.Y * (PanelContent.DesiredSize.Height / tempRect.Height));
                        Point verifiedCodeCenter = new Point(tempRect.X + tempRect.Width / 2, tempRect.Y + tempRect.Height / 2);
                        Vector tempPt = verifiedCodeCenter - panelContentCenter;
                        // The offset from the content centre divided by the current zoom, minus
                        // the fit translation in unscaled units, gives the region centre relative
                        // to the content; scaling that by the new zoom and negating it moves the
                        // point to the centre of the view.
                        Vector verifiedCodeCenterPos = (tempPt / this.Zoom - (this.fitToWindowTranslateValue / this.fitToWindowScaleValue.X));
                        scaledTargetCenterPos = (verifiedCodeCenterPos) * tempZoomFactor;
                        DoZoomAnimation(tempZoomFactor, -scaledTargetCenterPos.X, -scaledTargetCenterPos.Y, 500);
                    }
                }
            }));
        }

        /// <summary>
        /// Removes every overlay, grid visuals included, then restores the empty grid host at index
        /// 0; in live mode the centre cross is added back. The focus circle, angle lines and
        /// diagnostic images are not restored.
        /// </summary>
        public void ClearCanvas()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                gridVisualHost.Clear();
                CanvasControl.Children.Clear();
                CanvasControl.Children.Insert(0, gridVisualHost);
                if (LiveMode)
                {
                    CanvasControl.Children.Add(targetLine1);
                    CanvasControl.Children.Add(targetLine2);
                }
            }));
        }

        #endregion

        #region Override USB Public Properties

        /// <summary>
        /// The image size comes from the camera; after a failed InitDevice it is the 1024 by 768
        /// placeholder set there, and LoadInfoFromDebugStream or ScanImage can overwrite it.
        /// </summary>
        public override UInt32 ImageWidth
        {
            get { return (UInt32)usbCamera.ImageWidth; }
        }

        public override UInt32 ImageHeight
        {
            get { return (UInt32)usbCamera.ImageHeight; }
        }

        public override bool MirrorMode
        {
            set { usbCamera.MirrorMode = value; }
        }
        
        /// <summary>
        /// Stores the base class standby flag and drives the IO board's on LED with the same value.
        /// </summary>
        public override bool StandBy
        {
            set
            {
                standby = value;
                this.usbIO.OnLed = value;
            }
        }

        public override bool ImageCorrection
        {
            get { return usbCamera.UseShadingCorrection; }
            set { usbCamera.UseShadingCorrection = value; }
        }

        public override UInt16 BlackLevel
        {
            set { usbCamera.BlackLevel = value; }
        }

        /// <summary>
        /// The board serial is read from the IO board on every access, or is N/A when no IO board
        /// is present; the serial-based file names are built from it through
        /// CreateFileNameFromSerial.
        /// </summary>
        public override string DeviceSerial
        {
            get
            {
                if (this.ioPresent == true)
                {
                    return this.usbIO.GetBoardSerial();
                }
                else
                {
                    return "N/A";
                }
            }
        }

        /// <summary>
        /// Re-reads the camera serial on every access and caches it in secondaryDeviceSerial.
        /// </summary>
        public override string SecondaryDeviceSerial
        {
            get
            {
                this.secondaryDeviceSerial = this.usbCamera.ReadSerialNumber();
                return secondaryDeviceSerial;
            }
        }

        #endregion

        #region Override USB Public Methods

        public override void Abort()
        {
        }

        /// <summary>
        /// Performs one acquisition and returns only after it is shown. It waits for any earlier
        /// capture to finish and resets the event, then switches the LEDs on and captures on a pool
        /// thread. Meanwhile, on the bitmap's dispatcher, it locks the target bitmap, publishes its
        /// back buffer and waits until camera_FrameEvent or a failed capture sets the event. Only
        /// then is the frame marked dirty and unlocked, so WPF does not pick up the back buffer
        /// while it is being written.
        /// </summary>
        public override void BeginScan()
        {
            if (noHardware == false)
            {
                System.Diagnostics.Trace.IndentLevel = 3;
                System.Diagnostics.Trace.WriteLine("Begin ia / Checking icse");
                System.Diagnostics.Trace.Flush();
                // Waiting and then resetting claims the event; a second caller blocks here until
                // the current frame has been delivered.
                imageCaptureSyncEvent.WaitOne();
                imageCaptureSyncEvent.Reset();

                System.Diagnostics.Trace.IndentLevel = 4;
                System.Diagnostics.Trace.WriteLine("icse available");
                System.Diagnostics.Trace.Flush();
                ThreadPool.QueueUserWorkItem((state) =>
                {

                    System.Diagnostics.Trace.IndentLevel = 4;
                    System.Diagnostics.Trace.WriteLine("Turn on LEDs");
                    System.Diagnostics.Trace.Flush();
                    // The LEDs go on first and stay on for PreImageLEDOnTime milliseconds before
                    // the capture; camera_FrameEvent switches them off unless live multi-mode is
                    // active.
                    usbIO.LEDControl(true);
                    Thread.Sleep(usbCamera.PreImageLEDOnTime);
                    System.Diagnostics.Trace.IndentLevel = 4;
                    System.Diagnostics.Trace.WriteLine("Begin img cap");
                    System.Diagnostics.Trace.Flush();
                    // A non-zero result is a failed capture; the event is set here so that the UI
                    // update waiting below is released.
                    if (usbCamera.CaptureImage(1) != 0)
                    {
                        System.Diagnostics.Trace.IndentLevel = 4;
                        System.Diagnostics.Trace.WriteLine("Failed img cap / Set icse");
                        System.Diagnostics.Trace.Flush();
                        imageCaptureSyncEvent.Set();
                    }
                });
                // focusImage selects the Bgra32 focus bitmap as the target, and camera_FrameEvent
                // uses the same flag to decide how to copy.
                if (focusImage == false)
                {
                    displayImage.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Diagnostics.Trace.IndentLevel = 4;
                        System.Diagnostics.Trace.WriteLine("Begin UI img update");
                        System.Diagnostics.Trace.Flush();
                        displayImage.Lock();
                        displayImageBuffer = displayImage.BackBuffer;

                        //wait for the image grab to finish
                        WaitUntilImageAcquired();

                        // The whole image area is marked dirty, ImageWidth by ImageHeight pixels,
                        // before the lock is released.
                        displayImage.AddDirtyRect(new System.Windows.Int32Rect(0, 0, (int)ImageWidth, (int)ImageHeight));
                        displayImage.Unlock();
                        System.Diagnostics.Trace.IndentLevel = 4;
                        System.Diagnostics.Trace.WriteLine("Done UI img update");
                        System.Diagnostics.Trace.Flush();
                    }));
                }
                else
                {
                    focusImageBmp.Dispatcher.Invoke(new Action(() =>
                    {
                        System.Diagnostics.Trace.IndentLevel = 4;
                        System.Diagnostics.Trace.WriteLine("Begin UI img update");
                        System.Diagnostics.Trace.Flush();
                        focusImageBmp.Lock();
                        displayImageBuffer = focusImageBmp.BackBuffer;

                        //wait for the image grab to finish
                        WaitUntilImageAcquired();
                        focusImageBmp.AddDirtyRect(new System.Windows.Int32Rect(0, 0, (int)ImageWidth, (int)ImageHeight));
                        focusImageBmp.Unlock();

                        System.Diagnostics.Trace.IndentLevel = 4;
                        System.Diagnostics.Trace.WriteLine("Done UI img update");
                        System.Diagnostics.Trace.Flush();
                    }));
                }

                System.Diagnostics.Trace.IndentLevel = 3;
                System.Diagnostics.Trace.WriteLine("Done ia");
                System.Diagnostics.Trace.Flush();

                // After a scan with any light on, the camera's image memory is remembered as the
                // image used for decoding.
                if (this.usbIO.Lights != 0)
                    SaveImageUsedToDecode();
            }
        }

        public override void RefreshContent()
        {
        }
        #endregion
        #region Override Governable USB Public Methods

        /// <summary>
        /// Stores the shading file in device memory as advcal1.gz with its SHA-1 hash as
        /// advhash.dat, keeps the hash locally as _b.dat for LoadAdvancedCal to compare against,
        /// and packs oldwcal.dat as advcal.gz. Does nothing without on-board memory. Any exception
        /// is swallowed, yet the finally block still sends both archives and deletes the temporary
        /// files and oldwcal.dat.
        /// </summary>
        public override void SaveAdvancedCal()
        {
            string wilFilePath = String.Format("{0}{1}_a.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));     //wil file
            string oldWilFilePath = workingDir + "oldwcal.dat";                                                         //old wil refernce file
            string oldFilePath = String.Format("{0}{1}_b.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));    //local copy of the hash
            string hashFilePath = workingDir + "advhash.dat";                                                           //hash 

            if (usbIO.HasOnBoardMemory == true)
            {
                try                                                             
                {

                    if (File.Exists(wilFilePath) == true)
                    {
                        System.IO.FileStream outputStream = System.IO.File.Open(workingDir + "advcal1.gz", FileMode.Create);
                        GZipStream mystream = new GZipStream(outputStream, System.IO.Compression.CompressionMode.Compress);
                        byte[] file = System.IO.File.ReadAllBytes(wilFilePath);
                        mystream.Write(file, 0, file.Length);
                        mystream.Close();


                        // The hash is taken over the uncompressed file bytes, so it stays equal as
                        // long as the shading file content is unchanged.
                        SHA1Managed sha1Obj = new SHA1Managed();
                        byte[] hash = sha1Obj.ComputeHash(file);
                        FileStream hashStream = System.IO.File.Open(hashFilePath, FileMode.Create);
                        hashStream.Write(hash, 0, hash.Length);
                        hashStream.Close();

                        // This local _b.dat copy is what LoadAdvancedCal compares with the
                        // advhash.dat it reads back from memory.
                        File.Copy(hashFilePath, oldFilePath, true);

                        WriteFilesToMemory(workingDir, new string[] {"advhash.dat"}, false);

                        if (File.Exists(hashFilePath) == true)
                            File.Delete(hashFilePath);
                    }

                    //note the processing of the OLD wil file, which is only a wcal and not a gain
                    //adjustment or any other type of adjustment

                    if (File.Exists(oldWilFilePath) == true) 
                    {
                        FileStream inputStreamForOld = File.Open(workingDir + "advcal.gz", FileMode.Create);
                        GZipStream mystreamForOld = new GZipStream(inputStreamForOld, System.IO.Compression.CompressionMode.Compress);
                        byte[] fileForOld= File.ReadAllBytes(oldWilFilePath);
                        mystreamForOld.Write(fileForOld, 0, fileForOld.Length);
                        mystreamForOld.Close();
                    }
                }
                catch
                {
                }
                finally
                {

                    WriteFilesToMemory(workingDir, new string[] { "advcal.gz", "advcal1.gz" }, true);

                    //try delete these at this time since otherwise they will sit around

                    if (File.Exists(workingDir + "advcal.gz") == true)
                        File.Delete(workingDir + "advcal.gz");

                    if (File.Exists(workingDir + "advcal1.gz") == true)
                        File.Delete(workingDir + "advcal1.gz");

                    if (File.Exists(workingDir + "oldwcal.dat") == true)    //though not used, kill as part of cleaning process
                        File.Delete(workingDir + "oldwcal.dat");
                }
            } 
        }
        /// <summary>
        /// Writes settings and calibration locally, copies the three serial-named files to their
        /// legacy names, sends the legacy-named files to memory and keeps a _s.bak backup of the
        /// settings. The selection rectangle is stored first so its position becomes part of the
        /// settings.
        /// </summary>
        public override void SaveRemoteConfig()
        {
            //preserve original names for advanced WIL file option since format of that is unique
            String[] remoteConfigFiles = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat",
                                           CreateFileNameFromSerial(DeviceSerial) + "_c.dat",
                                           CreateFileNameFromSerial(DeviceSerial) + "_z.dat" };
            
            String[] oldRemoteConfigFilePaths = { CreateLegacyFileNameFromSerial(DeviceSerial) + "_s.dat",
                                                  CreateLegacyFileNameFromSerial(DeviceSerial) + "_c.dat",
                                                  CreateLegacyFileNameFromSerial(DeviceSerial) + "_z.dat" };

            //save offsets from selection if used in calibration
            //Why the dispatcher and memory barrier?  The selectionRectangle fields are not thread-safe.
            if (selectionRectangle != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    // Top goes into beginPos and Left into scanLength;
                    // SetupClassPropertiesBasedOnSettings reads them back as Rect(scanLength,
                    // beginPos, ...), so the round trip keeps X and Y in place.
                    remoteSettings.beginPos = Canvas.GetTop(selectionRectangle);
                    remoteSettings.scanLength = Canvas.GetLeft(selectionRectangle);
                    remoteSettings.cutoutWidth = selectionRectangle.Width;
                    remoteSettings.cutoutHeight = selectionRectangle.Height;
                }
                ));
            }
            else      //no selection rect:  this is for legacy configs
            {
                // A width and height of -1 fail the greater-than-8 test on load, so no rectangle
                // is rebuilt from these settings.
                remoteSettings.beginPos = 0;
                remoteSettings.scanLength = 0;
                remoteSettings.cutoutWidth = -1;
                remoteSettings.cutoutHeight = -1;
            }

            WriteRemoteConfigToLocalFile();             //config i.e.settings
            WriteCalibrationSettings();                 //cal settings
 
            //this is where we replicate the config and cal files with "old" names
            for (int fileIndex = 0; fileIndex < remoteConfigFiles.Length; fileIndex++)
            {
                if ((System.IO.File.Exists(workingDir + remoteConfigFiles[fileIndex])))
                {
                    // When the legacy and new names coincide the copy is skipped, since copying a
                    // file onto itself would throw.
                    if (remoteConfigFiles[fileIndex] != oldRemoteConfigFilePaths[fileIndex])
                        System.IO.File.Copy(workingDir + remoteConfigFiles[fileIndex], workingDir + oldRemoteConfigFilePaths[fileIndex], true);
                }
            }
            WriteFilesToMemory(workingDir, oldRemoteConfigFilePaths, false);

            if (System.IO.File.Exists(workingDir + remoteConfigFiles[0]))      //backup settings
                System.IO.File.Copy(workingDir + remoteConfigFiles[0], workingDir + CreateFileNameFromSerial(DeviceSerial) + "_s.bak", true);

        }

        /// <summary>
        /// Writes a one-byte override.dat holding 1 and sends it to memory; while that flag stays
        /// set, LoadRemoteConfig reads settings from the local files instead of memory.
        /// </summary>
        public override void SetConfigOverrideFlag()
        {
            string[] files = { "override.dat" };
            FileStream fileTemp = System.IO.File.Create(workingDir + files[0]);
            byte[] data = new byte[] { 1 };
            fileTemp.Write(data, 0, data.Length);
            fileTemp.Close();
            WriteFilesToMemory(workingDir, files, false);
        }

        /// <summary>
        /// Same as SetConfigOverrideFlag but stores 0, which GetConfigOverrideFlag reads as false.
        /// </summary>
        public override void ClearConfigOverrdeFlag()
        {
            string[] files = { "override.dat" };
            FileStream fileTemp = System.IO.File.Create(workingDir + files[0]);
            byte[] data = { 0 };
            fileTemp.Write(data, 0, data.Length);
            fileTemp.Close();
            WriteFilesToMemory(workingDir, files, false);
        }

        /// <summary>
        /// Fetches override.dat from memory and reports whether its first byte is above 0. A
        /// missing or empty file gives false, because an empty read leaves the byte at 0. Without
        /// an IO board no fetch happens and any local override.dat is read as is.
        /// </summary>
        public override bool GetConfigOverrideFlag()
        {
            string[] files = { "override.dat" };
            ReadFilesFromMemory(workingDir, files, 0, false);
            if (File.Exists(workingDir + files[0]))
            {
                using (FileStream fileTemp = System.IO.File.OpenRead(workingDir + files[0]))
                {
                    byte[] data = new byte[1];
                    fileTemp.Read(data, 0, data.Length);
                    if (data[0] > 0)
                        return true;
                    else
                        return false;
                }
            }
            else
                return false;

        }
        
        /// <summary>
        /// Writes the current settings and calibration, copies them to def_s.dat and def_c.dat,
        /// sends those to memory as the unit's defaults and deletes the local copies. The _z.dat
        /// configuration is not part of the defaults.
        /// </summary>
        public override void SaveDefaultConfig()
        {
            String[] defaultRemoteConfigFiles = { "def_s.dat", "def_c.dat" };
            String[] remoteConfigFiles = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat",
                                           CreateFileNameFromSerial(DeviceSerial) + "_c.dat",
                                           CreateFileNameFromSerial(DeviceSerial) + "_z.dat" };
            WriteRemoteConfigToLocalFile();
            WriteCalibrationSettings();
            System.IO.File.Copy(workingDir + remoteConfigFiles[0], workingDir + defaultRemoteConfigFiles[0], true);
            System.IO.File.Copy(workingDir + remoteConfigFiles[1], workingDir + defaultRemoteConfigFiles[1], true);
            WriteFilesToMemory(workingDir, defaultRemoteConfigFiles, false);
            System.IO.File.Delete(workingDir + defaultRemoteConfigFiles[0]);
            System.IO.File.Delete(workingDir + defaultRemoteConfigFiles[1]);
        }

        #endregion
        #region Override IUsbDevice Public Methods
        /// <summary>
        /// Adds the element straight to the overlay canvas, so the caller has to be on the UI
        /// thread.
        /// </summary>
        internal override void DrawElement(System.Windows.UIElement elementToDraw)
        {
            this.CanvasControl.Children.Add(elementToDraw);
        }

        /// <summary>
        /// Renders a GridCircle or GridLine into its own DrawingVisual and adds it to the grid host
        /// on the dispatcher thread. Circles are drawn about (Left + Width/2, Top + Width/2) with
        /// radius Width/2, so Height is not used. Any other GridBase type yields an empty visual
        /// that is still added.
        /// </summary>
        internal void DrawElementAsVisual(GridBase elementToDraw)
        {
            this.CanvasControl.Dispatcher.Invoke(new Action(() =>
            {
                Type type = elementToDraw.GetType();
                DrawingVisual shapeVisual = new DrawingVisual();
                using (DrawingContext dc = shapeVisual.RenderOpen())
                {
                    if (type == typeof(GridCircle))
                    {
                        GridCircle gridCircle = elementToDraw as GridCircle;
                        double radius = gridCircle.Width / 2.0;
                        visualTmpPt1.Y = gridCircle.Top + radius;
                        visualTmpPt1.X = gridCircle.Left + radius;
                        visualTmpPen.Brush = gridCircle.Stroke;
                        visualTmpPen.Thickness = gridCircle.StrokeThickness;
                        // CloneCurrentValue gives this visual its own pen, so changing
                        // visualTmpPen for the next element leaves it untouched.
                        dc.DrawEllipse(gridCircle.Fill, visualTmpPen.CloneCurrentValue(), visualTmpPt1, radius, radius);
                    }
                    else if (type == typeof(GridLine))
                    {
                        GridLine gridLine = elementToDraw as GridLine;
                        visualTmpPt1.Y = gridLine.Y1;
                        visualTmpPt1.X = gridLine.X1;
                        visualTmpPt2.Y = gridLine.Y2;
                        visualTmpPt2.X = gridLine.X2;
                        visualTmpPen.Brush = gridLine.Stroke;
                        visualTmpPen.Thickness = gridLine.StrokeThickness;
                        dc.DrawLine(visualTmpPen.CloneCurrentValue(), visualTmpPt1, visualTmpPt2);
                    }
                }
                gridVisualHost.Add(shapeVisual);
            }));
        }
        #endregion
        #region Override Governable IUsbDevice Methods

        /// <summary>
        /// Makes sure a usable shading file exists locally, then loads it into the camera. The two
        /// MD types return true at once with nothing loaded. A local _a.dat is kept when its hash
        /// matches the one in memory, or when a local override flag is set, and when its size is
        /// 1052676 bytes or two bytes per pixel (1572864 for 1024 by 768). Otherwise it is rebuilt
        /// from advcal1.gz in memory, or from the older advcal.gz when that is missing or empty.
        /// Returns false only if the download and unpack throws.
        /// </summary>
        public override bool LoadAdvancedCal()
        {
            bool status = true;
            bool loadOldStyleFile = false;

            string wilFilePath = String.Format("{0}{1}_a.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));  //wil file
            string oldWilFilePath = workingDir + "oldwcal.dat";
            string oldFilePath = String.Format("{0}{1}_b.dat", workingDir, CreateFileNameFromSerial(DeviceSerial)); //local copy of the hash

            // If dpm does not support advcal then return true because other code will request the non-advcal in this case
            if (typeOfRemote == RemoteType.MDDataMatrix || typeOfRemote == RemoteType.MDMiniDMQFl)
                return true;

            bool alreadyStoredInRemote = false;
            bool overRide = false;
            bool oldStyleHash = false;
            bool localOverride = GetLocalOverrideFlag();

            this.AddToHwLog(String.Format("Looking for {0}", CreateFileNameFromSerial(DeviceSerial) + "_a.dat on local drive"));
            if (File.Exists(wilFilePath))
            {
                if (File.Exists(oldFilePath) || localOverride)
                {

                    // Compares the local _b.dat hash byte by byte with the advhash.dat fetched
                    // from memory. Equal content means the stored file is current; a different but
                    // non-empty hash marks the device as using old-style hashes; no hash at all
                    // leaves oldStyleHash false, so a new hash is written after the download.
                    if (localOverride == false)
                    {
                        this.AddToHwLog("Found. Looking for hash");
                        // Reached only when _b.dat exists, because without an override the outer
                        // test requires it.
                        byte[] oldSha1 = File.ReadAllBytes(oldFilePath);
                        byte[] newSha1;
                        ReadFilesFromMemory(workingDir, new string[] { "advhash.dat" }, 8, false);

                        if (File.Exists(workingDir + "advhash.dat") == true)
                            newSha1 = File.ReadAllBytes(workingDir + "advhash.dat");
                        else
                            newSha1 = new byte[0] { };

                        alreadyStoredInRemote = true;
                        oldStyleHash = true;
                        if (oldSha1.Length == newSha1.Length)
                        {
                            for (int i = 0; i < oldSha1.Length; i++)
                            {
                                if (oldSha1[i] != newSha1[i])
                                {
                                    alreadyStoredInRemote = false;
                                }
                            }
                        }
                        else
                        {
                            if (newSha1.Length > 0)
                            {
                                oldStyleHash = true;
                                alreadyStoredInRemote = false;
                            }
                            else
                            {
                                oldStyleHash = false;
                                alreadyStoredInRemote = false;
                            }
                        }
                    }
                    else
                    {
                        this.AddToHwLog("Override in use, will not look for hash");
                        alreadyStoredInRemote = true;       //with an override flag in place the device never reads the Wil file from remote
                        overRide = true;
                    }

                    if (File.Exists(workingDir + "advhash.dat") == true)
                        File.Delete(workingDir + "advhash.dat");


                    if (alreadyStoredInRemote)
                    {
                        this.AddToHwLog("Found. Will not load it from remote.");
                        FileInfo info = new FileInfo(wilFilePath);
                        // Setting overRide here is what skips the download below; a wrong size
                        // leaves it false, so the file is fetched again from memory.
                        if (info.Length == 1052676 /*OLD WIL CHECK*/ || info.Length == ImageWidth * ImageHeight * 2) {/*Current WIL Check*/
                            this.AddToHwLog(string.Format("Size was {0}. Valid sizes are 1052676 and {1}. Size is valid.", info.Length, ImageWidth * ImageHeight * 2));
                            overRide = true;
                        }
                        else {
                            this.AddToHwLog(string.Format("Size was {0}. Valid sizes are 1052676 and {1}. Size is NOT valid.", info.Length, ImageWidth * ImageHeight * 2));
                        }
                    }
                }
            }

            // Reached when no usable local file was confirmed; without on-board memory, whatever
            // local file exists is loaded as it is.
            if (overRide == false && usbIO.HasOnBoardMemory == true)
            {
                this.AddToHwLog("Not Found. Will load it from remote. Requesting advcal1.gz");
                ReadFilesFromMemory(workingDir, new string[] { "advcal1.gz" }, 105267, true);
                try
                {
                    if (File.Exists(workingDir + "advcal1.gz"))
                    {
                        this.AddToHwLog("Success. advcal1.gz now found on local drive.");
                        FileInfo info = new FileInfo(workingDir + "advcal1.gz");
                        if (info.Length != 0)
                        {
                            FileStream input = File.OpenRead(workingDir + "advcal1.gz");
                            byte[] tempLocalUnzippedWIL = new byte[2048];
                            FileStream outputStream = new FileStream(wilFilePath, FileMode.Create);
                            // Decompresses in 2048-byte chunks until Read returns 0, overwriting
                            // _a.dat.
                            using (GZipStream Decompress = new GZipStream(input, CompressionMode.Decompress))
                            {
                                int numRead;
                                do
                                {
                                    numRead = Decompress.Read(tempLocalUnzippedWIL, 0, tempLocalUnzippedWIL.Length);
                                    outputStream.Write(tempLocalUnzippedWIL, 0, numRead);
                                }
                                while (numRead != 0);
                                Decompress.Close();
                            }

                            outputStream.Close();

                            // Only when the device held no hash, a SHA-1 hash is written to
                            // advhash.dat, copied to _b.dat and sent to memory, so the next load
                            // can take the comparison path.
                            if (oldStyleHash == false) //Write hash locally to speed up the future checks
                            {
                                string myFile = String.Format("{0}{1}_b.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));
                                using (SHA1Managed mySha1 = new SHA1Managed())
                                {
                                    byte[] hash = mySha1.ComputeHash(tempLocalUnzippedWIL);
                                    FileStream outFile = System.IO.File.Open(workingDir + "advhash.dat", FileMode.Create);
                                    outFile.Write(hash, 0, hash.Length);
                                    outFile.Close();
                                    System.IO.File.Copy(workingDir + "advhash.dat", myFile, true);
                                    WriteFilesToMemory(workingDir, new string[] { "advhash.dat" }, false);
                                }
                            }



                        }
                        else
                        {
                            this.AddToHwLog("Length was 0. Will not try to get old file instead.");
                            loadOldStyleFile = true;
                        }
                    }
                    else
                    {
                        this.AddToHwLog("Not found. Will not try to get old file instead.");
                        loadOldStyleFile = true;
                    }

                    if (loadOldStyleFile)
                    {
                        this.AddToHwLog("New file was not found or was invalid. Loading old style file instead. Requesting advcal.gz");
                        // The size passed to the reader scales with the sensor: 0.35 * 1024 * 768
                        // * 2 is 550502 after truncation.
                        ReadFilesFromMemory(workingDir, new string[] { "advcal.gz" }, (long)(0.35 * ImageWidth * ImageHeight * 2), true);
                        FileStream input = File.OpenRead(workingDir + "advcal.gz");
                        this.AddToHwLog("Success. advcal.gz now found on local drive.");
                        byte[] tempLocalUnzippedWILForOldStyleFile = new byte[2048];
                        FileStream outputStream = new FileStream(wilFilePath, FileMode.Create);
                        GZipStream Decompress = new GZipStream(input, CompressionMode.Decompress);
                        int numRead;
                        do
                        {
                            numRead = Decompress.Read(tempLocalUnzippedWILForOldStyleFile, 0, tempLocalUnzippedWILForOldStyleFile.Length);
                            outputStream.Write(tempLocalUnzippedWILForOldStyleFile, 0, numRead);
                        }
                        while (numRead != 0);
                        Decompress.Close();
                        outputStream.Close();
                        input.Close();
                    }
                    // With old-style hashes, _b.dat is replaced by advhash.dat whenever one is
                    // present.
                    if (oldStyleHash)
                    {
                        if (File.Exists(oldFilePath) == true)
                            File.Delete(oldFilePath);
                        if (File.Exists(workingDir + "advhash.dat") == true)
                            File.Move(workingDir + "advhash.dat", oldFilePath);
                    }
                    
                }
                catch (Exception f)
                {
                    this.AddToHwLog("An exception was thrown trying to read and process advcal1.gz or advcal.gz.");
                    this.AddToHwLog(String.Format("Exception was {0}", f));
                    status = false;
                }
                finally
                {
                    // The downloaded archives are removed whether unpacking succeeded or not.
                    if (File.Exists(workingDir + "advcal.gz") == true)
                        File.Delete(workingDir + "advcal.gz");

                    if (File.Exists(workingDir + "advcal1.gz") == true)
                        File.Delete(workingDir + "advcal1.gz");
                }
            }

            // The suppression flag is passed on before loading; the camera loads from _a.dat and
            // oldwcal.dat even after a failed download.
            usbCamera.suppressAdvancedCalibrationErrorMessage = supressWidRelatedMessageBoxErrorMessages;
            usbCamera.LoadShadeArrayFromFile(wilFilePath, oldWilFilePath);

            return status;
        }

        /// <summary>
        /// Loads licenses, then settings, calibration and configuration, then the shading file,
        /// logging each step to hwstatus.txt. Returns true only when each of the three
        /// configuration files was read, either from memory under its legacy name or from the local
        /// file under its new name; the license and shading results do not affect the result.
        /// </summary>
        public override bool LoadRemoteConfig()
        {
            Array arr = Enum.GetValues(typeof(AddOnFeatures));
            bool status = false;
            this.AddToHwLog(string.Format("Begining to load files for a device with serial {0}", DeviceSerial));

            String commonFilePrefix = CreateFileNameFromSerial(DeviceSerial);
            this.AddToHwLog(String.Format("File prefix {0}", commonFilePrefix));

            String[] licenseFiles = new String[arr.Length];
            String[] remoteFiles = { commonFilePrefix + "_s.dat", commonFilePrefix + "_c.dat", commonFilePrefix + "_z.dat" };
            String[] oldMachineSpecificConfigFiles = new String[1];
            String[] oldRemoteConfigFiles = {   CreateLegacyFileNameFromSerial(DeviceSerial) + "_s.dat",
                                                CreateLegacyFileNameFromSerial(DeviceSerial) + "_c.dat",
                                                CreateLegacyFileNameFromSerial(DeviceSerial) + "_z.dat" };
            bool overRide;
            String tempLicStr;

            if (GetLocalOverrideFlag())
                overRide = true;
            else
                overRide = false;

            // One license file per AddOnFeatures value, named with the value in two hex digits:
            // value 10 gives lic0A.wlc.
            for (int i = 0; i < arr.Length; i++)
              licenseFiles[i] = String.Format("lic{0:X2}.wlc", (int)arr.GetValue(i));
  
            this.AddToHwLog("Reading License files from remote");
            if (overRide == false)       //leave the override flag alone since it sticks -- file exists on remote
                ReadFilesFromMemory(workingDir, licenseFiles, 128, false);

            //activate the features
            for (int i = 0; i < arr.Length; i++)
            {
                this.AddToHwLog(String.Format("Looking for {0} on local drive", licenseFiles[i]));
                if (File.Exists(workingDir + licenseFiles[i]) == true)
                {
                    this.AddToHwLog("Found");
                }
                else
                {
                    this.AddToHwLog("Not Found");
                }
                // ActivateFeature runs for every feature, whether or not its file was found.
                ActivateFeature(workingDir + licenseFiles[i], out tempLicStr, false);
            }

            // After a file-system format no settings are loaded; the flag is consumed here and the
            // type is still derived from the current settings.
            if (formatFileSystem)
            {
                this.AddToHwLog("FFS is use. Will not attempt to load settings.");
                formatFileSystem = false;   //don't need to load settings
                SetupClassPropertiesBasedOnSettings(); //This gets stuff like typeOfRemote set
            }
            else
            {
                this.AddToHwLog("Reading settings files from remote");
                // Memory is used as the source only when neither the local nor the device override
                // flag is set.
                if (overRide == false && GetConfigOverrideFlag()==false)
                {
                    bool[] readFromOldConfigFile = new bool[remoteFiles.Length];

                    for (int i = 0; i < oldRemoteConfigFiles.Length; i++)
                    {
                        readFromOldConfigFile[i] = false;
                        // A one-element array is reused so each legacy file is fetched and parsed
                        // on its own; index i pairs each legacy name with the new name in
                        // remoteFiles.
                        oldMachineSpecificConfigFiles[0] = oldRemoteConfigFiles[i];
                        
                        this.AddToHwLog(String.Format("Attempting to load {0} from remote.",oldMachineSpecificConfigFiles[0]));
                        ReadFilesFromMemory(workingDir, oldMachineSpecificConfigFiles, 10240, false);
                        
                        if (File.Exists(workingDir + oldMachineSpecificConfigFiles[0]) == true)
                        {
                            if (oldMachineSpecificConfigFiles[0].EndsWith("_s.dat") == true)
                            {
                                this.AddToHwLog("Loading settings from local files with old name");
                                readFromOldConfigFile[i] = ReadRemoteSettingsFromLocalFile(workingDir + oldMachineSpecificConfigFiles[0]);
                                if (readFromOldConfigFile[i] == true)
                                    this.AddToHwLog("Success");
                                else
                                    this.AddToHwLog("Failed to parse legacy file which was read from Remote");
                            }
                            else if (oldMachineSpecificConfigFiles[0].EndsWith("_c.dat") == true)
                            {
                                this.AddToHwLog("Loading cal from local files with old name");
                                readFromOldConfigFile[i] = ReadCalibrationSettings(workingDir + oldMachineSpecificConfigFiles[0]);
                                if (readFromOldConfigFile[i] == true)
                                    this.AddToHwLog("Success");
                                else
                                    this.AddToHwLog("Failed");
                            }
                            else if (oldMachineSpecificConfigFiles[0].EndsWith("_z.dat") == true)
                            {
                                this.AddToHwLog("Loading config from local files with old name");
                                readFromOldConfigFile[i] = ReadRemoteConfigFromLocalFile(workingDir + oldMachineSpecificConfigFiles[0]);
                                if (readFromOldConfigFile[i] == true)
                                    this.AddToHwLog("Success");
                                else
                                    this.AddToHwLog("Failed");
                            }
                            else
                                readFromOldConfigFile[i] = true;
                        }
                        else
                            readFromOldConfigFile[i] = false;

                        if (readFromOldConfigFile[i] == false)      //no configs read with old name....read w/new name
                        {
                            if (oldMachineSpecificConfigFiles[0].EndsWith("_s.dat") == true)
                            {
                                this.AddToHwLog("Loading settings from local file with new name");
                                readFromOldConfigFile[i] = ReadRemoteSettingsFromLocalFile(workingDir + remoteFiles[i]);
                            }
                            else if (oldMachineSpecificConfigFiles[0].EndsWith("_c.dat") == true)
                            {
                                this.AddToHwLog("Loading cal from local file with new name");
                                readFromOldConfigFile[i] = ReadCalibrationSettings(workingDir + remoteFiles[i]);
                            }
                            else if (oldMachineSpecificConfigFiles[0].EndsWith("_z.dat") == true) 
                            { this.AddToHwLog("Loading config from local files"); readFromOldConfigFile[i] = ReadRemoteConfigFromLocalFile(workingDir + remoteFiles[i]); }
                        }
                    }

                    // Starts true and ANDs in each file's result, so one failed file fails the
                    // whole load.
                    status = true;
                    foreach (bool rff in readFromOldConfigFile)
                        status &= rff;
                }
                else
                {
                    this.AddToHwLog("Override flag set. Will not read from remote.");
                    status = true;
                    status &= ReadRemoteSettingsFromLocalFile();                  
                    status &= ReadCalibrationSettings(); 
                    status &= ReadRemoteConfigFromLocalFile();
                }

                this.AddToHwLog("dealing with advanced cal files");
                // Type, wavelength, flipping and lighting panels have to be set before
                // LoadAdvancedCal, which checks typeOfRemote; its return value is not used here.
                SetupClassPropertiesBasedOnSettings(); //This gets stuff like typeOfRemote set
                LoadAdvancedCal();

                if (status == true)
                {
                    // On success the settings are written back locally with the current board
                    // serial.
                    remoteSettings.boardSerial = DeviceSerial;
                    WriteRemoteConfigToLocalFile();
                }
            }
            this.AddToHwLog("");
            this.AddToHwLog("");
            // Closing the log ends hwstatus.txt for this load; later AddToHwLog calls hit the
            // closed writer, and its catch absorbs the error.
            if(this.hwStatus != null)
                this.hwStatus.Close();
            return status;
        }

        /// <summary>
        /// Restores the defaults stored by SaveDefaultConfig: fetches def_s.dat and def_c.dat,
        /// copies them over the serial-named settings and calibration files, reads configuration,
        /// calibration and settings back, and deletes the fetched copies. Returns false without
        /// device memory or when either file is missing; the _z.dat configuration comes from the
        /// existing local file.
        /// </summary>
        public override bool LoadDefaultConfig()
        {
            bool status = false;
            String[] localFile = { "def_s.dat", "def_c.dat" };
            String[] remoteFile = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat", CreateFileNameFromSerial(DeviceSerial) + "_c.dat", CreateFileNameFromSerial(DeviceSerial) + "_z.dat" };
            if (this.memoryPresent)
            {
                ReadFilesFromMemory(workingDir, localFile, 10240, false);
                status = (System.IO.File.Exists(workingDir + localFile[0]) && System.IO.File.Exists(workingDir + localFile[1]));
                if (status)
                {
                    System.IO.File.Copy(workingDir + localFile[0], workingDir + remoteFile[0], true);
                    System.IO.File.Copy(workingDir + localFile[1], workingDir + remoteFile[1], true);
                    status = ReadRemoteConfigFromLocalFile();
                    status &= ReadCalibrationSettings();
                    status &= ReadRemoteSettingsFromLocalFile();
                    System.IO.File.Delete(workingDir + localFile[0]);
                    System.IO.File.Delete(workingDir + localFile[1]);
                }
            }
            return status;
        }

        /// <summary>
        /// Probes the hardware, opens hwstatus.txt (appending with detailed logging, overwriting
        /// otherwise), then checks core, IO, camera and image size in that order, logging each
        /// step. Returns false at once when the log cannot be opened.
        /// </summary>
        public override bool InitDevice(bool coreValid, bool formatFS, bool detailedLogging)
        {
            bool initStatus = true;
            this.formatFileSystem = formatFS;
            this.useDetailedLogging = detailedLogging;
            this.InitHardwareObjects();
            try
            {
                if (detailedLogging)
                {
                    hwStatus = new StreamWriter("hwstatus.txt", true);
                }
                else
                {
                    hwStatus = new StreamWriter("hwstatus.txt", false);
                }
                
            }
            catch
            {
                try
                {
                    String path = Directory.GetCurrentDirectory();
                    System.Windows.MessageBox.Show("Could not access the data directory. Please have your system administrator grant you read/write permissions to " + path, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch
                {
                    System.Windows.MessageBox.Show("Could not access the data directory. Please have your system administrator grant you read/write permissions to the \"Ralmevio Inc\" directory in the ProgramData folder.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            hwStatus.WriteLine(System.DateTime.Now.ToString());
            hwStatus.Write("Initializing TruCheckUSB Auth.....");
            if (coreValid)
            {
                hwStatus.WriteLine(" done");
                hwStatus.Write("Initializing TruCheckUSB IO.......");
                if (this.ioPresent)
                {
                    usbIO.LEDControl(false);
                    hwStatus.WriteLine(" done");
                    hwStatus.Write("Initializing TruCheckUSB Camera...");
                    if (this.cameraPresent)
                    {
                        // Both dimensions have to be below 1024 and 768 for this to fail: 640 by
                        // 480 fails, 1024 by 480 passes.
                        if (this.ImageWidth < 1024 && this.ImageHeight < 768)
                        {
                            System.Windows.Forms.MessageBox.Show(new Forms.Form { TopMost = true },
                                                                        "There was an error initializing the TruCheck unit.\nPlease power cycle the unit and try again.\n",
                                                                        "Error", Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Hand);
                            hwStatus.WriteLine(" failed. (Image size not valid)");
                            initStatus = false;
                        }
                        else
                        {
                            // Its result is not checked; when the assembly number is 0 it also
                            // sets the type and flipping from the EEPROM string.
                            ReadCalibrationDataFromEEPROM();
                            hwStatus.WriteLine(" done");
                        }
                    }
                    else
                    {
                        hwStatus.WriteLine(" failed.");
                        initStatus = false;
                    }
                }
                else
                {
                    hwStatus.WriteLine(" failed. (Error Code: " + usbIO.ErrorString + ")");
                    initStatus = false;
                }
            }
            else
            {
                hwStatus.WriteLine(" failed");
                initStatus = false;
            }

            // On failure the panel runs without hardware at a placeholder size of 1024 by 768 and
            // creates no display bitmaps; BeginScan returns early while noHardware is set, so they
            // are not needed.
            if (initStatus == false)
            {
                this.ioPresent = false;
                this.noHardware = true;
                this.usbCamera.ImageWidth = 1024;
                this.usbCamera.ImageHeight = 768;
            }
            else
            {
                // displayImage receives raw 8-bit frames; focusImageBmp receives the 32-bit pixels
                // that camera_FrameEvent builds.
                displayImage = new WriteableBitmap((Int32)ImageWidth, (Int32)ImageHeight, 96d, 96d, PixelFormats.Gray8, BitmapPalettes.Gray256);
                focusImageBmp = new WriteableBitmap((Int32)ImageWidth, (Int32)ImageHeight, 96d, 96d, PixelFormats.Bgra32, null);
                tempImage = new Image();
                PanelImage = displayImage;   //connect the display image with the panel
            }

            usbIO.SetHWLogging(detailedLogging);

            return initStatus;
        }
        /// <summary>
        /// Writes only when the log is open and detailed logging was requested; write errors are
        /// ignored, so logging never stops a load.
        /// </summary>
        public void AddToHwLog(String str)
        {
            try
            {
                if (this.hwStatus != null && this.useDetailedLogging)
                {
                    hwStatus.WriteLine(str);
                }
            }
            catch
            {
            }
        }

        public void SetPanelImage()
        {
            PanelImage = displayImage;
        }

        /// <summary>
        /// Disposes the demo bitmap, if any, and both hardware objects.
        /// </summary>
        public override void UnInitDevice()
        {
            if (demoImage != null)
                demoImage.Dispose();
            this.usbIO.Dispose();
            this.usbCamera.Dispose();
        }

        #endregion
        #endregion
        #region Diagnostic area

        protected override void LoadInfoFromDebugStream(Stream debugStream)
        {
            this.ScanImage = new System.Drawing.Bitmap(debugStream);
            usbCamera.ImageWidth = this.ScanImage.Width;
            usbCamera.ImageHeight = this.ScanImage.Height;
        }

        /// <summary>
        /// Builds a diagnostic archive on a worker thread. parameters is a string array: element 0
        /// is the archive version for WidFileInterop and element 1 the archive path. It writes the
        /// current frame to tmtest.bmp, saves the selection, settings and calibration, adds the
        /// config files, logs and image, steps frmStatus after each, and closes the dialog.
        /// </summary>
        protected override void SaveDebugDataThreadStart(object parameters)
        {
            bool first = true;
            String commonPrefix = CreateFileNameFromSerial(DeviceSerial);
            string[] incomingData = parameters as string[];
            String[] fileNames = { commonPrefix + "_s.dat", commonPrefix + "_c.dat", commonPrefix + "_z.dat", "fsdetail.txt" };
            if (noHardware)
            {
                // Without hardware the demo image is saved; otherwise the decode image memory is
                // wrapped as an 8-bit indexed bitmap whose stride equals the width.
                ScanImage.Save("tmtest.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
            }
            else
            {
                using (System.Drawing.Bitmap myImage = new System.Drawing.Bitmap((int)ImageWidth, (int)ImageHeight, (int)ImageWidth, System.Drawing.Imaging.PixelFormat.Format8bppIndexed, GetImageUsedToDecode()))
                {
                  

                    ColorPalette myPalette = myImage.Palette;
                    // Indexed bitmaps need a palette: entry i becomes the gray (i,i,i), so each
                    // byte shows as its own gray level.
                    for (int i = 0; i < myPalette.Entries.Length; i++)
                    {
                        myPalette.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    }
                    myImage.Palette = myPalette;
                    myImage.Save("tmtest.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                }

            }


            

            //save offsets from selection if used in calibration
            if (selectionRectangle != null)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    remoteSettings.beginPos = Canvas.GetTop(selectionRectangle);
                    remoteSettings.scanLength = Canvas.GetLeft(selectionRectangle);
                    remoteSettings.cutoutWidth = selectionRectangle.Width;
                    remoteSettings.cutoutHeight = selectionRectangle.Height;
                }
                ));
            }
            else      //no selection rect:  this is for legacy configs
            {
                remoteSettings.beginPos = 0;
                remoteSettings.scanLength = 0;
                remoteSettings.cutoutWidth = -1;
                remoteSettings.cutoutHeight = -1;
            }





            WriteRemoteConfigToLocalFile();
            WriteCalibrationSettings();

            WidFileInterop.SetWidFileVersion(incomingData[0]);
            // Config files are copied to the current directory, added by name and deleted again;
            // first is true only for the first file actually added.
            for (int count = 0; count < fileNames.Length; count++)
            {
                if ((System.IO.File.Exists(workingDir + fileNames[count])))
                {
                    System.IO.File.Copy(workingDir + fileNames[count], fileNames[count], true);
                    WidFileInterop.AddFileToWid(first, incomingData[1], fileNames[count]);
                    frmStatus.PerformStep();
                    System.IO.File.Delete(fileNames[count]);
                    first = false;
                }
            }
            // These files are added without checking that they exist; tmtest.bmp is deleted
            // afterwards.
            WidFileInterop.AddFileToWid(false, incomingData[1], "traceLog.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, incomingData[1], "crashlog.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, incomingData[1], "hwstatus.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, incomingData[1], "calibrationlog.xml");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, incomingData[1], "tmtest.bmp");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, incomingData[1], "debug.tos");
            frmStatus.PerformStep();
            if (System.IO.File.Exists("tmtest.bmp"))
                System.IO.File.Delete("tmtest.bmp");
            frmStatus.CloseDialog();
            frmStatus = null;
        }

        protected override void SaveFileToRemoteMemory(string path, string fileName)
        {
            WriteFilesToMemory(path, new String[] { fileName }, false);
        }


        /// <summary>
        /// Returns true when the file exists locally after the fetch, which also holds when it was
        /// already there beforehand.
        /// </summary>
        protected override bool LoadFileFromRemoteMemory(string path, string fileName, int approxSize)
        {
            bool status = false;

            ReadFilesFromMemory(path, new String[] { fileName }, approxSize, false);
            if (File.Exists(path + fileName))
                status = true;

            return status;
        }

        #endregion
        #region Public Diagnostic properties

        /// <summary>
        /// Top of the selection in image pixels: the canvas top divided by Zoom, read on the
        /// dispatcher because the rectangle belongs to the UI thread. At Zoom 0.5 a top of 100
        /// gives 200. Without a selection it is 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override int CodeTop
        {
            get { this.Dispatcher.Invoke(new Action(() =>
            {
                codeTop = (selectionRectangle == null) ? 0 : (int)(Canvas.GetTop(selectionRectangle) / Zoom);
            }));
            return codeTop; }
            set { codeTop = value; }
        }

        /// <summary>
        /// Left edge in image pixels, computed like CodeTop; 0 without a selection.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override int CodeLeft
        {
            get { this.Dispatcher.Invoke(new Action(() =>
            {
                codeLeft = (selectionRectangle == null) ? 0 : (int)(Canvas.GetLeft(selectionRectangle) / Zoom);
            }));
            return codeLeft; }
            set { codeLeft = value; }
        }

        /// <summary>
        /// Right edge is left plus width, divided by Zoom; without a selection it is the full image
        /// width, so the four Code* properties then describe the whole image.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override int CodeRight
        {
            get
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    codeRight = (selectionRectangle == null) ? (int)ImageWidth :
                                    (int)((Canvas.GetLeft(selectionRectangle) + selectionRectangle.Width) / Zoom);

                }));
                return codeRight;
            }
            set { codeRight = value; }
        }

        /// <summary>
        /// Bottom edge is top plus height, divided by Zoom; without a selection it is the full
        /// image height.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override int CodeBottom
        {
            get { this.Dispatcher.Invoke(new Action(() =>
            {
                codeBottom = (selectionRectangle == null) ? (int)ImageHeight :
                                (int)((Canvas.GetTop(selectionRectangle) + selectionRectangle.Height) / Zoom);
            }));
            return codeBottom; }
            set { codeBottom = value; }
        }

        /// <summary>
        /// Switches between live selection and inspection. Outside multi mode, going live resets
        /// the zoom to fit, enables selection dragging and reattaches a stored rectangle; leaving
        /// live enables drag-to-zoom and detaches the rectangle but keeps it for next time. In
        /// multi mode only the flag changes.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override bool LiveMode
        {
            get { return inLiveMode; }
            set
            {
                inLiveMode = value;
                if (!InMultiMode)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (inLiveMode)
                        {
                            this.ResetZoom();
                            mouseMode = MouseMode.Selection;
                            if (!selectionAdorned && selectionRectangle != null)
                            {
                                selectionAdorned = true;
                                SelectionCanvas.Children.Add(selectionRectangle);
                                AdornerLayer.GetAdornerLayer(this.SelectionCanvas).Add(selectionAdorner);
                            }
                        }
                        else
                        {
                            mouseMode = MouseMode.Zoom;
                            if (selectionAdorned == true)
                            {
                                selectionAdorned = false;
                                SelectionCanvas.Children.Remove(selectionRectangle);
                                AdornerLayer.GetAdornerLayer(this.SelectionCanvas).Remove(selectionAdorner);
                            }
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Any assignment, true or false, puts the mouse into zoom mode before the base flag is
        /// stored.
        /// </summary>
        public override bool InMultiMode
        {
            get { return base.InMultiMode; }
            set { 
                this.mouseMode = MouseMode.Zoom; 
                base.InMultiMode = value; 
            }
        }

        #endregion
        #region Public Diagnostic Methods

        /// <summary>
        /// Demo image shown instead of camera frames. Setting it converts and displays the bitmap,
        /// adopts its size as the camera size, runs an empty Background-priority dispatcher call,
        /// then recomputes the fit values and jumps to fit.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override System.Drawing.Bitmap ScanImage
        {
            get
            {
                return this.demoImage;
            }
            set
            {
                this.demoImage = value;
                PanelImage = ImageHelper.ConvertBitmapToBitmapSource(this.demoImage);
                usbCamera.ImageWidth = this.demoImage.Width;
                usbCamera.ImageHeight = this.demoImage.Height;
                //Hack to get the image referesh properly
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Forms.MethodInvoker(() => { }));
                CalculateFitValuesAndTargetCenter(new Size(this.ActualWidth, this.ActualHeight), true);
            }
        }

        /// <summary>
        /// Mirrors the demo image horizontally in place and converts it again for display;
        /// ScanImage has to be set first.
        /// </summary>
        public void FlipImageInBuffer()
        {
            this.demoImage.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            this.PanelImage = ImageHelper.ConvertBitmapToBitmapSource(this.demoImage);
        }

        /// <summary>
        /// Turns a lighting choice into the bit mask written to usbIO.Lights. Only AutoLightSelect
        /// can enable shading correction, following remoteSettings.useAdvancedCorrection; every
        /// fixed choice disables it. Optimize_EQ and unnamed values write 0.
        /// </summary>
        public override void SetLighting(SelectedLighting lighting)
        {
            Int16 codeLights;
            switch (lighting)
            {
                case SelectedLighting.AutoLightSelect:
                    // The listed types use mask 128 for automatic lighting; all others use 15, the
                    // same mask as AllLightsOn.
                    if (typeOfRemote == RemoteType.GovScannerNew || typeOfRemote == RemoteType.GovScannerUSBEW || 
                        typeOfRemote == RemoteType.GovScannerExtendedURBlueOptimized ||
                        typeOfRemote == RemoteType.Gov2DUSBReader || typeOfRemote == RemoteType.EqScanner11 ||
                        typeOfRemote == RemoteType.EqScanner12)
                    {
                        codeLights = 128;

                    }
                    else
                    {
                        codeLights = 15;
                    }
                    usbCamera.UseShadingCorrection = remoteSettings.useAdvancedCorrection;
                    break;

                case SelectedLighting.AllLightsOn:
                    codeLights = 15;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_D_D1_OD:
                    codeLights = (Int16)0x3;  //0x3u    3
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_D1_OD:
                    codeLights = (Int16)0xA;  //0xAu    10
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_D:
                    codeLights = (Int16)0x1;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_D1:
                    codeLights = (Int16)0x2;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_OD:
                    codeLights = (Int16)0x8;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_VD2:
                    codeLights = (Int16)0x4;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_OL:
                    codeLights = (Int16)0x20;
                    usbCamera.UseShadingCorrection = false;
                    break;

                case SelectedLighting.AllOffExcept_CU:
                    codeLights = (Int16)0x80;
                    usbCamera.UseShadingCorrection = false;
                    break;
                case SelectedLighting.Optimize_EQ:
                default:
                    codeLights = (Int16)0x0;
                    usbCamera.UseShadingCorrection = false;
                    break;
            }

            usbIO.Lights = codeLights;
        }

        /// <summary>
        /// Accepts only strings and throws for anything else. The string is written only when it
        /// has the nine space-separated fields ValidateEEPROMData expects, which may also set the
        /// unit type; advWrite then blocks later automatic EEPROM writes.
        /// </summary>
        public override void SetEEPROMData(object data, bool advWrite)
        {
            if (data.GetType() == typeof(String))
            {

                if (ValidateEEPROMData(data as String))
                {
                    usbCamera.WriteEEPROM(data as String);
                    if (advWrite)
                    {
                        eepromWritten = true;
                    }
                }
            }
            else
            {
                throw new Exception(String.Format("Can't convert data from {0} to {1}", data.GetType(), typeof(String)));
            }
        }
        
        /// <summary>
        /// The camera receives the address of time, and whatever value it holds after the call is
        /// returned. Without hardware it returns 0 and leaves the camera alone.
        /// </summary>
        public override unsafe double SetExposureTime(double time)
        {
            if (noHardware == true)
            {
                return 0;
            }
            else
            {
                usbCamera.SetExposureTime(time, &time);
                return time;
            }
        }

        public override Object GetEEPROMData()
        {
            return usbCamera.ReadEEPROM();
        }

        
        /// <summary>
        /// IntPtr.Zero stands for no image when there is no hardware.
        /// </summary>
        public override IntPtr GetImageMem()
        {
            if (noHardware)
                return IntPtr.Zero;
            else
                return usbCamera.GetImageMem();
        }

        /// <summary>
        /// Called by BeginScan after each scan with lights on.
        /// </summary>
        public void SaveImageUsedToDecode()
        {
            this.ImageUsedToDecode = usbCamera.GetImageMem();
        }

        public IntPtr GetImageUsedToDecode()
        {
            return this.ImageUsedToDecode;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Derives the unit type, wavelength, vertical flipping and offered lighting choices from
        /// the assembly number in remoteConfig, then rebuilds a stored selection rectangle. Unknown
        /// numbers and 0 each show a warning and fall back to GovScanner settings.
        /// </summary>
        private void SetupClassPropertiesBasedOnSettings()
        {
            //this helps if setting are left as default
            if (remoteSettings.wavelength == -1)
                remoteSettings.wavelength = 660;

            // Each group of assembly numbers selects one RemoteType and sets wavelength to 660,
            // 395 or 0 as listed, replacing the 660 default applied above.
            switch (remoteConfig.Assembly)
            {
                case 4655:
                case 5241:
                case 5285:
                case 5287:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerU;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5243:
                case 5245:
                case 5608:
                case 5622:
                    remoteSettings.wavelength = 0;
                    typeOfRemote = RemoteType.GovScannerU;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4687:
                case 5242:
                case 5609:
                case 5610:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScannerURBlueOptimized;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 6567:
                case 6568:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerEvolutionHighRate;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5244:
                case 5246:
                case 5611:
                case 5612:
                    remoteSettings.wavelength = 0;
                    typeOfRemote = RemoteType.EqScannerURBlueOptimized;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4335:
                case 4389:
                case 5613:
                case 5614:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovExtendedScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4668:
                case 5069:
                case 5615:
                case 5616:
                    remoteSettings.wavelength = 0;
                    typeOfRemote = RemoteType.GovExtendedScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4333:
                case 4504:
                case 4633:
                case 4644:
                case 4945:
                case 4957:
                case 4958:
                case 4965:
                case 4984:
                case 4986:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4334:
                case 4904:
                case 5370:
                case 5380:
                case 5524:
                case 5525:
                    remoteSettings.wavelength = 660;
                    // Groups like this one offer the full set of fixed lighting choices through
                    // HasPanel; most other groups offer only AutoLightSelect.
                    typeOfRemote = RemoteType.GovScannerNew;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllLightsOn);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_VD2);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 5247:
                case 5583:
                case 5584:
                case 6003:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerHR;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4634:
                case 5585:
                case 5586:
                case 6105:
                case 6405:
                case 6406:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner11;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4632:
                case 5001:
                case 5195:
                case 5196:
                case 5237:
                case 5238:
                case 6720:
                case 6721:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner2;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5147:
                case 5213:
                case 5214:
                case 5236:
                case 5589:
                case 5590:
                case 6722:
                case 6723:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner7;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5460:
                case 5461:
                case 5591:
                case 5592:
                case 6407:
                case 6408:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner2VD;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5334:
                case 5336:
                case 5554:
                case 5593:
                case 5594:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner2UV;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4949:
                case 5248:
                case 5595:
                case 5596:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerUSBEW;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 5139:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner3;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 4660:
                case 5207:
                case 5597:
                case 5598:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner14;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5183:
                case 5206:
                case 5599:
                case 5600:
                case 6403:
                case 6404:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.BimReader;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5279:
                case 5280:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerExtended;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 6599:
                case 6600:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.FocusHR;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5205:
                case 5299:
                case 5305:
                case 5601:
                case 5602:
                    remoteSettings.wavelength = 395;
                    typeOfRemote = RemoteType.EqScanner14;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 6668:
                case 6669:
                case 6670:
                case 6671:
                    remoteSettings.wavelength = 395;
                    typeOfRemote = RemoteType.EqScanner14;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5338:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqBarcodeScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5603:
                case 5604:
                case 5647:
                case 5691:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerExtendedURBlueOptimized;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllLightsOn);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_VD2);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 5566:
                case 5567:
                case 5568:
                case 5571:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner2;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5530:
                case 5804:
                case 5807:
                case 5808:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerEvolutionURBlueOptimized;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5529:
                case 5803:
                case 5805:
                case 5806:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.TruseScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5885:
                case 5886:
                case 5887:
                case 5888:
                case 6724:
                case 6725:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerEvolutionSmall;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 5960:
                case 5964:
                case 5982:
                case 5987:
                case 6578:
                case 6579:
                case 6582:
                case 6583:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.Gov2DUSBReader;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllLightsOn);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_VD2);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 5983:
                case 5984:
                case 5985:
                case 5986:
                case 6228:
                case 6590:
                case 6591:
                case 6592:
                case 6593:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner11;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllLightsOn);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_VD2);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 5827:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.Bim4Port;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 6314:
                case 6315:
                case 6316:
                case 6317:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScanner12;
                    usbCamera.EnableVerticalFlipping = true;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    lightingPanels.Add(SelectedLighting.AllLightsOn);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_D1);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OD);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_VD2);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 6570:
                case 6571:
                case 6572:
                case 6644:
                    remoteSettings.wavelength = 660;
                    // These two types offer no AutoLightSelect, and LoadAdvancedCal loads no
                    // shading file for them.
                    typeOfRemote = RemoteType.MDDataMatrix;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AllOffExcept_CU);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 6569:
                case 6685:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.MDMiniDMQFl;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AllOffExcept_CU);
                    lightingPanels.Add(SelectedLighting.AllOffExcept_OL);
                    break;
                case 6726:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.EqScannerUSBLR;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 6727:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerUSBLRUV;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 9876:
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScannerEW;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                // The default label comes before case 0 in the source, but C# matches case 0
                // explicitly, so an assembly of 0 gets the not-initialised message.
                default:    //no wavelength info
                    MessageBox.Show("TruCheck Imager Assembly#" + System.Convert.ToString(remoteConfig.Assembly) + "not recognized by this version of TruCheck software.You should upgrade this software to the newest version at http://www.cognex.com/support ",
                            "Camera Version Not Recognized", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
                case 0:     //assembly number was never written to the unit
                    MessageBox.Show("TruCheck Imager Assembly number is not initialized on this verifier unit." +
                                    "Working as a Standard TruCheck 2D USB verifier. Please contact support to properly configure this unit.",
                            "Camera Model Not Initialized", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    remoteSettings.wavelength = 660;
                    typeOfRemote = RemoteType.GovScanner;
                    usbCamera.EnableVerticalFlipping = false;
                    lightingPanels.Add(SelectedLighting.AutoLightSelect);
                    break;
            }

            // A saved rectangle is rebuilt only with a non-negative position and both sides over
            // 8, the same limit as a mouse selection; the -1 sizes stored when there was no
            // selection fail this test. It is created on the UI thread but not added to the
            // canvas; LiveMode adds it.
            if (remoteSettings.scanLength >= 0 && remoteSettings.cutoutWidth > 8 &&
                remoteSettings.beginPos >= 0 && remoteSettings.cutoutHeight > 8)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Rect tempRect = new Rect(remoteSettings.scanLength, remoteSettings.beginPos, remoteSettings.cutoutWidth, remoteSettings.cutoutHeight);
                    selectionRectangle = new Rectangle();
                    selectionAdorner = new ResizingAdorner(selectionRectangle);
                    selectionAdorner.TopLeft = new Point(tempRect.X, tempRect.Y);
                    selectionAdorner.BottomRight = new Point(tempRect.X + tempRect.Width, tempRect.Y + tempRect.Height);
                    selectionRectangle.Width = tempRect.Width;
                    selectionRectangle.Height = tempRect.Height;
                    selectionRectangle.Arrange(tempRect);
                }));
            }
        }


        /// <summary>
        /// Blocks until the capture event is signalled and leaves it signalled, so when no capture
        /// is in progress it returns at once.
        /// </summary>
        private void WaitUntilImageAcquired()
        {
           
            imageCaptureSyncEvent.WaitOne();
           

        }

        /// <summary>
        /// Tries the camera drivers in the order IDSCamera, STCamera, PTGCamera, disposing each one
        /// whose InitCamera(1) returns non-zero; cameraPresent is cleared only if all three fail.
        /// The IO board is tried as MccIO, then PicIO, and memoryPresent is assigned only when the
        /// MccIO attempt fails. Event handlers and the frame callback are attached to whichever
        /// objects remain.
        /// </summary>
        private void InitHardwareObjects()
        {

            this.usbCamera = new IDSCamera();
            if (this.usbCamera.InitCamera(1) != 0)
            {
                this.usbCamera.Dispose();
                this.usbCamera = new STCamera();
                // The static myCam field is set only for STCamera.
                STCamera.myCam = (STCamera)usbCamera;
                secondaryDeviceSerial = "N/A";
                if (this.usbCamera.InitCamera(1) != 0)
                {
                    this.usbCamera.Dispose();
                    this.usbCamera = new PTGCamera();
                    if (this.usbCamera.InitCamera(1) != 0)
                        this.cameraPresent = false;
                }
                else
                {
                    // The camera serial is read here only for STCamera; the other paths leave
                    // secondaryDeviceSerial as N/A or unchanged.
                    secondaryDeviceSerial = usbCamera.ReadSerialNumber();
                }
            }

            this.usbIO = new MccIO();
            if (!this.usbIO.InitIO())
            {
                this.usbIO.Dispose();
                this.usbIO = new PicIO();
                if (!this.usbIO.InitIO())
                {
                    this.ioPresent = false;
                    this.memoryPresent = false;
                }
                else
                {
                    this.memoryPresent = true;
                }
            }

            this.usbIO.DeviceEvent += usbIO_DeviceEvent;
            this.usbIO.TriggerEvent += usbIO_TriggerEvent;

            this.usbCamera.SetCallbackFrame(this.camera_FrameEvent);
        }

        /// <summary>
        /// Reads the EEPROM string and reports whether it has the expected nine fields; validating
        /// it may set the unit type as a side effect. A null or unreadable value makes it return
        /// false instead of throwing.
        /// </summary>
        private bool ReadCalibrationDataFromEEPROM()
        {
            bool status = false;
            try
            {
                char[] split = { ' ' };
                (this.GetEEPROMData() as String).Split(split);
                if (this.ValidateEEPROMData(this.GetEEPROMData() as String))
                {
                    status = true;
                }
            }
            catch
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Parses fields 2, 3, 6, 7 and 8 of a split EEPROM string, the positions where
        /// WriteCalibrationDataToEEPROM puts v0, v1, shutter, white_mean and the factor. A factor
        /// of 0 keeps the stored milFactor, or 893 if that is also 0. Parse errors are swallowed,
        /// keeping whatever was assigned before the failing field.
        /// </summary>
        private void SetQ45CalibrationFromEEPROMString(String[] calValues)
        {
            try
            {
                RemoteCalibration[0].v0 = Convert.ToInt16(calValues[2], SystemSettings.NFI);
                RemoteCalibration[0].v1 = Convert.ToInt16(calValues[3], SystemSettings.NFI);
                RemoteCalibration[0].shutter = Convert.ToDouble(calValues[6], SystemSettings.NFI);
                RemoteCalibration[0].white_mean = Convert.ToInt16(calValues[7], SystemSettings.NFI);
 
                short tempFactor = Convert.ToInt16(calValues[8], SystemSettings.NFI);
                if (tempFactor == 0)
                {
                    if (remoteSettings.milFactor == 0)
                        remoteSettings.milFactor = 893;
                }
                else
                    remoteSettings.milFactor = tempFactor;
                this.SetExposureTime(Convert.ToDouble(calValues[6], SystemSettings.NFI));
                 
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Accepts exactly nine space-separated fields; consecutive spaces produce empty fields and
        /// change the count. When the unit has no assembly number, field 0 also sets type and
        /// flipping: C means GovExtendedScanner for a 1600-wide image and GovScanner otherwise, any
        /// other code is looked up in remoteProperties, and an unknown code changes nothing.
        /// </summary>
        private bool ValidateEEPROMData(String data)
        {
            bool status = false;
            char[] split = { ' ' };
            String[] toSplit = data.Split(split);
            if (toSplit.Length == 9)
            {
                if (remoteConfig.Assembly == 0)
                {
                    if (toSplit[0].Equals("C"))
                    {
                        if (ImageWidth == 1600)
                        {
                            this.typeOfRemote = RemoteType.GovExtendedScanner;
                        }
                        else
                        {
                            this.typeOfRemote = RemoteType.GovScanner;
                        }
                        usbCamera.EnableVerticalFlipping = false;
                    }
                    else
                    {
                        for (int i = 0; i < (remoteProperties.Length / 3); i++)
                        {
                            if (toSplit[0].Equals(remoteProperties[i, 1]))
                            {
                                typeOfRemote = (RemoteType)Convert.ToInt16(remoteProperties[i, 0], SystemSettings.NFI);
                                usbCamera.EnableVerticalFlipping = Convert.ToBoolean(remoteProperties[i, 2], SystemSettings.NFI);
                                break;
                            }
                        }
                    }
                }
                status = true;
            }

            return status;
        }

        /// <summary>
        /// Memory transfers start only after any capture in progress has finished, and are skipped
        /// without an IO board.
        /// </summary>
        private void ReadFilesFromMemory(String wDir, String[] remoteConfigFiles, long approxFileSize, bool showProgress)
        {
            if (this.ioPresent)
            {
                this.WaitUntilImageAcquired();
                this.usbIO.ShowProgress = showProgress;
                this.usbIO.ReadFilesFromMemory(wDir, remoteConfigFiles, approxFileSize);
            }
        }

        private void WriteFilesToMemory(String wDir, String[] remoteConfigFiles, bool showProgress)
        {
            if (this.ioPresent)
            {
                this.WaitUntilImageAcquired();
                this.usbIO.ShowProgress = showProgress;
                this.usbIO.WriteFilesToMemory(wDir, remoteConfigFiles);
            }
        }

        /// <summary>
        /// Serialises RemoteCalibration to the serial-named _c.dat with BinaryFormatter, then
        /// refreshes the EEPROM string. Any failure, including one in the EEPROM step, shows one
        /// error box; nothing happens when RemoteCalibration is null.
        /// </summary>
        private void WriteCalibrationSettings()
        {
            try
            {
                if (this.RemoteCalibration != null)
                {
                    String tempFileName = String.Format("{0}{1}_c.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));
                    BinaryFormatter bf = new BinaryFormatter();
                    using (FileStream fs = new FileStream(tempFileName, FileMode.Create))
                    {
                        bf.Serialize(fs, RemoteCalibration);
                        fs.Close();
                    }
                    WriteCalibrationDataToEEPROM();
                }
            }
            catch
            {
                MessageBox.Show("Unable to save calibration data", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds the nine-field EEPROM string from the type code and calibration entry 0: code, 0,
        /// v0, v1, -16 twice (because {3} appears twice), shutter, white_mean and factor. Example
        /// for code D with v0 10, v1 20, shutter 12, white_mean 200 and factor 0: "D 0 10 20 -16
        /// -16 12 200 893". The first row matching typeOfRemote supplies the code.
        /// </summary>
        private void WriteCalibrationDataToEEPROM()
        {
            String returnString = "";
            RemoteType tempType;
            String tempModelType = "";
            for (int i = 0; i < (remoteProperties.Length / 3); i++)
            {
                tempType = (RemoteType)Convert.ToInt16(remoteProperties[i, 0], SystemSettings.NFI);
                if (tempType == typeOfRemote)
                {
                    tempModelType = remoteProperties[i, 1];
                    break;
                }
            }
            returnString = String.Format("{0} 0 {1} {2} {3} {3} {4} {5} {6}", tempModelType, Convert.ToString(RemoteCalibration[0].v0, SystemSettings.NFI),
                                    Convert.ToString(RemoteCalibration[0].v1, SystemSettings.NFI), Convert.ToString(-16, SystemSettings.NFI),
                                    Convert.ToString(RemoteCalibration[0].shutter, SystemSettings.NFI), Convert.ToString(RemoteCalibration[0].white_mean, SystemSettings.NFI),
                                    Convert.ToString((remoteSettings.milFactor == 0) ? 893 : remoteSettings.milFactor, SystemSettings.NFI));
            if (this.eepromWritten != true)
                SetEEPROMData(returnString, false);
        }

        /// <summary>
        /// Reads calibration from the serial-named _c.dat in the working directory.
        /// </summary>
        private bool ReadCalibrationSettings()
        {
            bool status = true;
            String tempFileName = String.Format("{0}{1}_c.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));

            status = ReadCalibrationSettings(tempFileName);

            return status;
        }

        /// <summary>
        /// A usbdpmcal.txt or usbcal.dat in the working directory, checked in that order, is first
        /// moved onto filename. The file is deserialised as a CalibrationSettings array through
        /// CrossVersionDeserializationBinder; when the binder reports an updated version, nocal.dat
        /// with NC is written and filesUpdated set. Returns false on any error. The finally block
        /// re-reads the EEPROM and copies correctionV0 from entry 0 to entry 1, so the array needs
        /// at least two entries.
        /// </summary>
        private bool ReadCalibrationSettings(String filename)
        {
            bool status = true;
            try
            {
                if (System.IO.File.Exists(workingDir + "usbdpmcal.txt"))
                {
                    System.IO.File.Copy(workingDir + "usbdpmcal.txt", filename, true);
                    System.IO.File.Delete(workingDir + "usbdpmcal.txt");
                }
                else if (System.IO.File.Exists(workingDir + "usbcal.dat"))
                {
                    System.IO.File.Copy(workingDir + "usbcal.dat", filename, true);
                    System.IO.File.Delete(workingDir + "usbcal.dat");
                }

                using (FileStream fs = new FileStream(filename, FileMode.Open))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new CrossVersionDeserializationBinder();
                    RemoteCalibration = (bf.Deserialize(fs) as CalibrationSettings[]);

                    if ((((CrossVersionDeserializationBinder)bf.Binder).ObjectVersionUpdated))
                    {

                        StreamWriter s = new StreamWriter(new FileStream(workingDir + "nocal.dat", System.IO.FileMode.Create));
                        s.WriteLine("NC");
                        s.Close();
                        filesUpdated = true;
                    }
                    fs.Close();
                }

            }

            catch
            {
                status = false;
            }

            finally
            {
                ReadCalibrationDataFromEEPROM();
                RemoteCalibration[1].correctionV0 = RemoteCalibration[0].correctionV0;
            }
            return status;
        }

        #endregion
        #region Private Properties

        private Rect SelRect
        {
            get { return (Rect)GetValue(SelRectProperty); }
            set { SetValue(SelRectProperty, value); }
        }

        private Image ImageControl
        {
            get { return (Image)GetValue(ImageControlProperty); }
        }

        /// <summary>
        /// Setting this attaches the transform group, with scale before translation so the
        /// translation is in screen units, and centres scaling on the content. OnApplyTemplate sets
        /// it once; each set adds both transforms to the group again.
        /// </summary>
        private ZoomContentPresenter PanelContent
        {
            get { return (ZoomContentPresenter)GetValue(PanelContentProperty); }
            set
            {
                ZoomContentPresenter content = (ZoomContentPresenter)value;

                transformGroup.Children.Add(scaleTransform);
                transformGroup.Children.Add(translateTransform);
                content.RenderTransform = transformGroup;
                content.RenderTransformOrigin = new Point(0.5, 0.5);

                SetValue(PanelContentProperty, content);
            }
        }

        public Canvas SelectionCanvas
        {
            get { return (Canvas)GetValue(SelectionCanvasProperty); }
            set { SetValue(SelectionCanvasProperty, value); }
        }

        public Canvas GridCanvas
        {
            get { return (Canvas)GetValue(GridCanvasProperty); }
            set { SetValue(GridCanvasProperty, value); }
        }

        /// <summary>
        /// Reading waits until the counted zoom animations finish by repeatedly dispatching an
        /// empty Background-priority operation so that queued animation work can run. Writing also
        /// updates scaleFactor to 1 / value; a value of 0 makes it infinite.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double Zoom
        {
            get 
            {
                while (zoomAnimCount != 0)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Forms.MethodInvoker(() => { }));
                }
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                scaleFactor = 1 / value;

                SetValue(ZoomProperty, value);
            }
        }

        private double TranslateX
        {
            get { return (double)GetValue(TranslateXProperty); }
            set { SetValue(TranslateXProperty, value); }
        }

        private double TranslateY
        {
            get { return (double)GetValue(TranslateYProperty); }
            set { SetValue(TranslateYProperty, value); }
        }

        #endregion
        /// <summary>
        /// A hardware trigger is passed on to OnStartButton as a trigger event.
        /// </summary>
        private void usbIO_TriggerEvent(object sender, EventArgs e)
        {
            OnStartButton(this, StartButtonEvent.Trigger);
        }

        /// <summary>
        /// Removal marks the panel as having no hardware, so BeginScan and SetExposureTime do
        /// nothing afterwards; every message, removal or not, is passed on through OnDeviceChanged.
        /// </summary>
        private void usbIO_DeviceEvent(DeviceMessage m)
        {
            if (m == DeviceMessage.Removed)
            {
                this.noHardware = true;
                this.usbCamera.SetNoHardware();
            }
            OnDeviceChanged(m);
        }
        #region Camera Events
        /// <summary>
        /// Called by the camera for each frame. The LEDs are switched off unless the panel is in
        /// live mode and multi mode at once. When updates are enabled and the camera is open, the
        /// frame goes into the buffer BeginScan published: a 1024 by 768 gray frame is 786432
        /// bytes. The capture event is set in every case, which releases the waiting UI update.
        /// </summary>
        unsafe private void camera_FrameEvent(IntPtr memPtr)
        {
            if (this.inLiveMode == false || this.InMultiMode == false)
            {
                usbIO.LEDControl(false);
            }

            if (this.usbCamera.UpdateImage && this.usbCamera.IsCameraOpen())
            {
                //copy the image into our buffer
                if (!focusImage)
                {
                    if (displayImageBuffer != IntPtr.Zero)
                    {
                        InteropManager.CopyMemory(displayImageBuffer, memPtr, ImageWidth * ImageHeight);
                    }
                }
                else
                {

                    // For the focus bitmap each gray byte becomes one 32-bit pixel at the same
                    // index, with the gray value placed by the shifts below.
                    if (displayImageBuffer != IntPtr.Zero)
                    {
                        unsafe
                        {
                            for (int i = 0; i < ImageWidth * ImageHeight; i++)
                            {
                                byte B = ((byte*)memPtr.ToPointer())[i];
                                int R = (int)B;
                                int G = (int)B;
                                int A = 0;
                                int X = 0;
                                ((int*)displayImageBuffer.ToPointer())[i] = ((R << 24) + (G << 16) + (A << 8) + X);
                            }
                        }
                    }
                }

            }
            System.Diagnostics.Trace.IndentLevel = 4;
            System.Diagnostics.Trace.WriteLine("Done img cap / Set icse");
            System.Diagnostics.Trace.Flush();
            this.imageCaptureSyncEvent.Set();
        }

        /// <summary>
        /// Capture request from the white-balance routine. With lights it enables image updates and
        /// restores the last chosen lighting; without lights it disables updates and passes 0xFF,
        /// which SetLighting maps to Optimize_EQ and a mask of 0. It then runs one full BeginScan.
        /// </summary>
        void usbCamera_FncCaptureImage(bool turnOnLights)
        {
            if (turnOnLights)
            {
                this.UpdateImage = true;
                SetLighting(remoteSettings.lastSelectedLights);
            }
            else
            {
                this.UpdateImage = false;
                SetLighting((byte)0xFF);
            }

            BeginScan();
        }
        #endregion
        #region DependancyProperties

        private static void PanelImage_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Pushes each Zoom value, including every animation step, to both scale axes.
        /// </summary>
        private static void Zoom_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraPanel cameraPanel = (CameraPanel)d;

            if (cameraPanel.scaleTransform != null)
            {
                double zoom = (double)e.NewValue;
                cameraPanel.scaleTransform.ScaleX = zoom;
                cameraPanel.scaleTransform.ScaleY = zoom;
            }
        }

        /// <summary>
        /// Pushes each TranslateX value, including animation steps, into the translate transform;
        /// TranslateY_PropertyChanged does the same for Y.
        /// </summary>
        private static void TranslateX_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraPanel cameraPanel = (CameraPanel)d;

            if (cameraPanel.translateTransform != null)
                cameraPanel.translateTransform.X = (double)e.NewValue;
        }

        private static void TranslateY_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraPanel cameraPanel = (CameraPanel)d;

            if (cameraPanel.translateTransform != null)
                cameraPanel.translateTransform.Y = (double)e.NewValue;
        }



        /// <summary>
        /// Public to read, set only inside the panel; the setter raises ZoomModeChanged.
        /// </summary>
        public ZoomModes ZoomMode
        {
            get { return (ZoomModes)GetValue(ZoomModeProperty); }
            private set
            {
                SetValue(ZoomModeProperty, value);
                if (ZoomModeChanged != null)
                    ZoomModeChanged(value);
            }
        }

        public BitmapSource PanelImage
        {
            get { return (BitmapSource)GetValue(PanelImageProperty); }
            set { SetValue(PanelImageProperty, value); }
        }

        public String ImageUri
        {
            get { return (String)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }
        #endregion

        /// <summary>
        /// Prefixes the new path with the application pack scheme, loads it as a BitmapImage and
        /// shows it as PanelImage.
        /// </summary>
        private static void ImageUriChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var image = new BitmapImage(new Uri("pack://application:,,," + e.NewValue as string));
            CameraPanel camPanel = sender as CameraPanel;
            camPanel.SetValue(CameraPanel.PanelImageProperty, image);
        }

    }
}
