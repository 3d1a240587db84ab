/*
 * Shows one scanned profile of a selected symbol area as a WPF control. It draws tinted scan lines
 * over the area image, a strip of black and white elements, a strip of nominal widths, a grayscale
 * strip and a waveform of sample values, all coloured by grades read from tcObj. tcObj holds
 * state: SetCurrentSRPIndex and SetCurrentSRPElementIndex choose which profile and element later
 * Get calls read, so many methods move that cursor and then set it back. One drawing pass runs
 * SetSRPBounds, then UpdateSRPImages, then CreateSRPVisuals, which calls AddBWRects for each
 * element and then AddQZColorOverlay and AddWaveFormRepresentation. These steps share working
 * fields such as ptIndex, elIndex, elProperties, srpStart and srpEnd instead of passing
 * parameters. TCCoreObj must be set before SetupForArea, and the scan, zoom and checkbox handlers
 * redraw through UpdateSRPImages at currentScaleFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace TruCheckUSB
{
    public partial class SRPViewer : UserControl
    {
        /// <summary>
        /// Left margin in pixels before the first drawn sample. It is added to every X position and
        /// to the canvas widths, and UpdateSRPImages sizes the strip bitmap as sample width +
        /// lOffset + srpOffset - 8.
        /// </summary>
        private const int lOffset = 12;
        /// <summary>
        /// Top inset of the strip rectangles inside bwCanvas and theoreticalCanvas. Those canvases
        /// are sized scanAndBWHeight + 2 * bwOffset, which is 44 pixels.
        /// </summary>
        private const int bwOffset = 5;
        private const int imgOffset = 5;
        /// <summary>
        /// Headroom above the waveform. srpZeroVal = srpOffset + GetSettingV1(), and a sample is
        /// plotted at Y = srpZeroVal - value, so a value equal to V1 lands srpOffset (20) pixels
        /// below the top.
        /// </summary>
        private const int srpOffset = 20;
        /// <summary>
        /// Height in pixels of every strip rectangle and of the rendered grayscale strip bitmap.
        /// </summary>
        private const int scanAndBWHeight = 34;

        /// <summary>
        /// Zero-based index of the shown profile within the current area. It indexes scanLineArray
        /// and is displayed plus one.
        /// </summary>
        private int currSrpIndex = 0;
        private int currAreaIndex = 0;
        /// <summary>
        /// Overlay whose edge markers are shown while the mouse is over it, so they can be hidden
        /// again when the mouse moves to another overlay or leaves.
        /// </summary>
        private SRPColorRectangleOverlay currentMousedOverElement = null;
        /// <summary>
        /// Overlay made for the previous element in AddBWRects. The next element's left edge marker
        /// is also stored as this overlay's right edge marker.
        /// </summary>
        private SRPColorRectangleOverlay lastColorRect = null;

        /// <summary>
        /// Copied from the first profile's ladderOrientation in SetupForArea. When true the area
        /// image is shown rotated 90 degrees and scan line rows are measured from the area's left
        /// instead of its top.
        /// </summary>
        private bool inLadderMode = false;
        /// <summary>
        /// Slope of the area's scan lines, as a Y change per X pixel, used to place each line's end
        /// point.
        /// </summary>
        private float currAreaSlope = 0f;

        /// <summary>
        /// Static, so it is shared by every instance. TryEnter skips a redraw while another thread
        /// holds it. Monitor is re-entrant on one thread, so the button handlers can hold it and
        /// still call UpdateSRPImages, which takes it again.
        /// </summary>
        private static readonly object syncObject = new object();

        private TruCheckCoreManaged.TcCoreManaged tcObj = null;
        private ZendaNor control = null;

        /// <summary>
        /// Last visibility chosen through HideScanLines or ShowScanLines. CreateScanLinesArray
        /// applies it to newly built lines so the choice survives a rebuild.
        /// </summary>
        private Visibility currentScanLineVisibility = Visibility.Visible;
        /// <summary>
        /// One Line per profile in the area, indexed by profile number. An entry stays null when
        /// tcObj could not select that profile, and every user checks for null.
        /// </summary>
        private Line[] scanLineArray = null;
        /// <summary>
        /// One ScaleTransform shared by all scan lines. It maps area-image pixels to the displayed
        /// image size and is replaced when the image is resized.
        /// </summary>
        private ScaleTransform scanLineST;

        /// <summary>
        /// Visual that AddWaveFormRepresentation paints the grayscale strip into through imgDC.
        /// UpdateSRPImages renders it into scanImageSource.
        /// </summary>
        private readonly DrawingVisual imgVisual = new DrawingVisual();
        private RenderTargetBitmap scanImageSource = null;

        public bool srpAvailable = false;

        /// <summary>
        /// The fields from here to insetImageSource are working state for one drawing pass.
        /// CreateSRPVisuals and the helpers it calls read and overwrite them, so each helper
        /// depends on their values at the moment it is called.
        /// </summary>
        private DrawingContext imgDC;
        /// <summary>
        /// During the element loop this is the X pixel where the next strip rectangle starts.
        /// AddWaveFormRepresentation reuses it as a fractional sample position and finally sets it
        /// to srpStart + (srpEnd - srpStart) * scale, which CreateSRPVisuals then uses for the
        /// canvas widths.
        /// </summary>
        private double ptIndex;
        /// <summary>
        /// X pixel in theoreticalCanvas for the next nominal-width rectangle. It advances by
        /// nominal widths where they exist, so it can drift away from ptIndex.
        /// </summary>
        private double idealIndex;
        private int lastEl;
        private int firstEl;
        private int sampleIndex;
        private int sampleIndexStart;
        private int srpZeroVal;
        /// <summary>
        /// Index of the element being drawn. GetEdgeState, CreateCurrentElementToolTip and
        /// AddQZColorOverlay read it.
        /// </summary>
        private int elIndex;
        private TruCheckCoreManaged.SRPElementPropertiesManaged elProperties;
        private TruCheckCoreManaged.SRPPropertiesManaged srpProperties;
        private TruCheckCoreManaged.SRPAreaPropertiesManaged areaProperties;
        private double sampleCount;
        /// <summary>
        /// X pixel where the left quiet zone overlay starts, chosen in AddBWRects so that an
        /// overlay as wide as the requirement ends at the element's right end.
        /// </summary>
        private double leftQZAnchorPoint;
        private int leftQZIndex;
        private double rightQZAnchorPoint;
        private int rightQZIndex;
        private bool hasLeftQZ;
        private bool hasRightQZ;
        /// <summary>
        /// srpStart and srpEnd are the sample range that is drawn, set by SetSRPStartEnd.
        /// srpQZStart and srpQZEnd mark the span from the start of the left quiet zone requirement
        /// to the end of the right one, which the reset-zoom and load paths fit to the view.
        /// </summary>
        private double srpStart;
        private double srpEnd;
        private double srpQZStart;
        private double srpQZEnd;
        private Edge thisEdge;
        private string elementToolTip;
        private double thisElementStart;
        private double thisElementEnd;
        private ImageSource insetImageSource;

        /// <summary>
        /// Write-only setters. Changing the index does not redraw; a later UpdateSRPImages uses it.
        /// </summary>
        public int SRPIndex { set { currSrpIndex = value; } }
        public int AreaIndex { set { currAreaIndex = value; } }
        /// <summary>
        /// Area-relative pixel bounds used by CreateScanLinesArray to move element positions into
        /// area pixels and clip them to 0..AreaWidth.
        /// </summary>
        public int AreaLeft { get; set; }
        public int AreaWidth { get; set; }

        /// <summary>
        /// Must be set before SetupForArea or any redraw, because the constructor leaves tcObj null
        /// and almost every method calls through it.
        /// </summary>
        internal TruCheckCoreManaged.TcCoreManaged TCCoreObj { set { tcObj = value; } }

        /// <summary>
        /// Keeps the owning control for localized strings and tab switching, and wires the hover
        /// handlers that show edge markers on bwCanvas.
        /// </summary>
        public SRPViewer(ZendaNor con)
        {
            control = con;

            this.InitializeComponent();

            tcObj = null;
            currSrpIndex = 0;

            inLadderMode = false;

            // Starting height only; CreateSRPVisuals resets srpCanvas.Height to srpZeroVal on each
            // pass.
            srpCanvas.Height = 255;

            // Identity scale until panelImage_SizeChanged computes the real image-to-display
            // ratio.
            scanLineST = new ScaleTransform(1d, 1d);

            bwCanvas.MouseMove += new MouseEventHandler(bwCanvas_MouseMove);
            bwCanvas.MouseLeave += new MouseEventHandler(bwCanvas_MouseLeave);

            lastColorRect = null;

            // One pixel per sample until a fit computes a scale from the scroll viewer width.
            currentScaleFactor = 1;
        }

        /// <summary>
        /// Prepares the viewer for one area. It stores the area image and properties, picks the
        /// preferred profile, rotates the image for ladder orientation, builds the scan line
        /// overlays and, unless several areas are being set up, draws at once through
        /// UserControl_Loaded. If the image or the area properties are null, only insetImageSource
        /// and areaProperties change.
        /// </summary>
        public void SetupForArea(int areaIndex, ImageSource areaImageSource, Int32Rect areaRect, bool inMultiMode)
        {
            int srpCount = tcObj.GetAreaSRPCount(areaIndex);

            insetImageSource = areaImageSource;
            areaProperties = tcObj.GetAreaProperties(areaIndex);

            if (areaImageSource != null && areaProperties != null)
            {
                currSrpIndex = areaProperties.preferedScan;
                currAreaIndex = areaIndex;

                panelImage.Source = null;
                panelCanvas.Children.Clear();

                // Profile 0 is selected only to read ladderOrientation, which then decides the
                // rotation of the whole area image. If it cannot be selected, panelImage stays
                // empty.
                if (tcObj.SetCurrentSRPIndex(areaIndex, 0))
                {
                    srpProperties = tcObj.GetSRPProperties();

                    inLadderMode = srpProperties.ladderOrientation;

                    if (inLadderMode)
                        panelImage.Source = new TransformedBitmap(areaImageSource as BitmapSource, new RotateTransform(90d));
                    else
                        panelImage.Source = areaImageSource;
                }

                zoomControl.Mode = ZoomControlModes.Fill;

                // CreateScanLinesArray selects every profile in turn, so the next line moves tcObj
                // back to the preferred profile before any drawing.
                CreateScanLinesArray(areaIndex, srpCount, areaProperties);

                tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

                // In multi mode no drawing happens here, and the profile is drawn only when
                // UserControl_Loaded or another redraw runs later.
                if (!inMultiMode)
                {
                    this.UserControl_Loaded(null, null);
                }
            }
        }

        /// <summary>
        /// Redraws the lower panes for currSrpIndex at scaleFactor pixels per sample. It returns
        /// the drawn sample width in pixels, or 0 when the profile cannot be selected or another
        /// thread holds syncObject.
        /// </summary>
        private int UpdateSRPImages(double scaleFactor)
        {
            int sampleWidth = 0;

            if (Monitor.TryEnter(syncObject))
            {
                try
                {
                    scanIndex.Text = (currSrpIndex + 1).ToString();
                    scanCount.Text = (tcObj.GetAreaSRPCount(currAreaIndex)).ToString();

                    // The drawing helpers only add children, so all three canvases are cleared
                    // first; otherwise old shapes would stay under the new ones.
                    bwCanvas.Children.Clear();
                    theoreticalCanvas.Children.Clear();
                    srpCanvas.Children.Clear();

                    if (tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex))
                    {
                        this.HighlightCurrentScanLine();

                        // Recomputes srpStart and srpEnd, including elements outside the quiet
                        // zones, before CreateSRPVisuals reads them.
                        SetSRPBounds(true);

                        sampleWidth = CreateSRPVisuals(scaleFactor);

                        srpAvailable = true;
                    }
                    else
                    {
                        sampleWidth = 0;
                        srpAvailable = false;
                    }

                    // The strip bitmap is 34 pixels high at 96 DPI. Example: a sampleWidth of 400
                    // gives 400 + 12 + 20 - 8 = 424 pixels wide, and a width of 0 gives 24.
                    scanImageSource = new RenderTargetBitmap(sampleWidth + lOffset + srpOffset - 8, scanAndBWHeight, 96, 96, PixelFormats.Pbgra32);
                    scanImageSource.Render(imgVisual);

                    scanImage.Source = scanImageSource;

                    // With no area image, the upper panel shows the grayscale strip instead.
                    if (insetImageSource == null)
                        panelImage.Source = scanImageSource;
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }

            return sampleWidth;
        }

        /// <summary>
        /// Removes the current scan lines from panelCanvas and builds new ones, so that their
        /// colours follow the checkbox settings read by GetCurrentElementBrush.
        /// </summary>
        private void UpdateScanLinesArray()
        {
            if (scanLineArray != null)
            {
                for (int i = 0; i < tcObj.GetAreaSRPCount(currAreaIndex); ++i)
                    panelCanvas.Children.Remove(scanLineArray[i]);
            }

            CreateScanLinesArray(currAreaIndex, tcObj.GetAreaSRPCount(currAreaIndex), tcObj.GetAreaProperties(currAreaIndex));
        }

        /// <summary>
        /// The choice is stored as well as applied, so lines built later stay hidden.
        /// </summary>
        public void HideScanLines()
        {
            currentScanLineVisibility = Visibility.Hidden;

            if (scanLineArray != null)
            {
                foreach (Line l in scanLineArray)
                    if (l != null)
                        l.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The choice is stored as well as applied, so lines built later are shown.
        /// </summary>
        public void ShowScanLines()
        {
            currentScanLineVisibility = Visibility.Visible;

            if (scanLineArray != null)
            {
                foreach (Line l in scanLineArray)
                    if (l != null)
                        l.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs synchronously on the control's dispatcher. It selects the given area and profile,
        /// redraws at one pixel per sample and writes srpCanvas's waveform shapes and lines as a
        /// JPEG over a dark gray background. The viewer stays on that profile afterwards.
        /// </summary>
        public void SaveSRPBitmap(int areaIndex, int srpIndex, string filename)
        {
            srpCanvas.Dispatcher.Invoke(new Action(() =>
            {
                currSrpIndex = srpIndex;
                currAreaIndex = areaIndex;

                tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

                SetSRPBounds(false);

                // UpdateSRPImages returns the width in samples at scale 1, and the same margin as
                // the strip is added. Example: 300 samples give a 324-pixel-wide image.
                int sampleWidth = (int)this.UpdateSRPImages(1) + lOffset + srpOffset - 8;

                // If the profile could not be drawn, no file is written.
                if (srpAvailable)
                {
                    RenderTargetBitmap saveSrpImage = new RenderTargetBitmap(sampleWidth, (int)srpCanvas.Height, 96, 96, PixelFormats.Pbgra32);

                    DrawingVisual drawingVisual = new DrawingVisual();

                    using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                    {
                        // The background fills srpCanvas's Width and Height, which
                        // CreateSRPVisuals set to the final ptIndex + lOffset and to srpZeroVal.
                        drawingContext.DrawRectangle(Brushes.DarkGray, null, new Rect(0, 0, srpCanvas.Width, srpCanvas.Height));

                        // Only SRPElementShape and Line children are copied. The filled rectangles
                        // that AddBWRects puts on srpCanvas do not appear in the saved image.
                        foreach (UIElement el in srpCanvas.Children)
                        {
                            if (el is SRPElementShape)
                            {
                                SRPElementShape element = el as SRPElementShape;

                                // Each shape's geometry and stroke are drawn as they are, so
                                // Canvas.Left and Canvas.Top are not applied; the waveform shapes
                                // and lines are added without them.
                                drawingContext.DrawGeometry(null, new Pen(element.Stroke, element.StrokeThickness), element.ShapeGeometry);
                            }
                            else if (el is Line)
                            {
                                Line element = el as Line;

                                drawingContext.DrawLine(new Pen(element.Stroke, element.StrokeThickness), new Point(element.X1, element.Y1), new Point(element.X2, element.Y2));
                            }
                        }
                    }

                    saveSrpImage.Render(drawingVisual);

                    // File.Create replaces any existing file with this name.
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(saveSrpImage));

                    using (System.IO.FileStream fileStream = System.IO.File.Create(filename))
                    {
                        encoder.Save(fileStream);
                        fileStream.Close();
                    }
                }
            }));
        }

        /// <summary>
        /// Builds one Line per profile over the area image. Each line is stroked with a tiled
        /// DrawingBrush made of 5-pixel-high rectangles, one per element in area pixels, so the
        /// grade colours appear along the line. It leaves tcObj on the last profile it could
        /// select, and callers that need another profile select it again.
        /// </summary>
        private void CreateScanLinesArray(int areaIndex, int areaSrpCount, TruCheckCoreManaged.SRPAreaPropertiesManaged areaProperties)
        {
            scanLineArray = new Line[areaSrpCount];

            for (int i = 0; i < areaSrpCount; ++i)
            {
                if (tcObj.SetCurrentSRPIndex(areaIndex, i))
                {
                    // imageRow is a row of the full image. Subtracting the area's top, or its left
                    // in ladder mode, makes it relative to the area image shown in panelImage.
                    int areaScanOffset = inLadderMode ? areaProperties.left : areaProperties.top;

                    srpProperties = tcObj.GetSRPProperties();

                    DrawingBrush drawingBrush = new DrawingBrush();

                    currAreaSlope = areaProperties.scanLineSlope;

                    // Coordinates are in unscaled area-image pixels, because RenderTransform
                    // scales them by scanLineST afterwards. Example: ActualWidth 600 and ScaleX 2
                    // give X2 = 300, and a slope of 0.01 puts Y2 3 pixels below Y1.
                    scanLineArray[i] = new Line()
                    {
                        X1 = 0d,
                        Y1 = srpProperties.imageRow - areaScanOffset,
                        X2 = panelCanvas.ActualWidth / scanLineST.ScaleX,
                        Y2 = (srpProperties.imageRow - areaScanOffset) + (currAreaSlope * (panelCanvas.ActualWidth / scanLineST.ScaleX))
                    };

                    // The overall grade colour is set first, but the element brush built below
                    // replaces it.
                    scanLineArray[i].Stroke = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[0].letterGrade));

                    DrawingGroup drawingGroup = new DrawingGroup();

                    // Each element's colour rectangles are built in area-pixel units. This moves
                    // tcObj's element cursor for the current profile.
                    for (int j = 0; j < tcObj.GetSRPElementCount(); j++)
                    {
                        tcObj.SetCurrentSRPElementIndex(j);
                        elProperties = tcObj.GetSRPElementProperties();

                        // Elements with no positive width are left out.
                        if (elProperties.elementRight <= elProperties.elementLeft)
                            continue;

                        // Divides sample positions by samplesPerPixel to get image pixels, then
                        // shifts them by the camera offset, minus AreaLeft, plus 23, and gives
                        // right the same shift. Example: left 200, right 260, 2 samples per pixel,
                        // camera offset 10, AreaLeft 50 give left 83 and right 113.
                        float left = (elProperties.elementLeft / srpProperties.samplesPerPixel) + areaProperties.cameraLeftOffset - AreaLeft + 23;
                        float right = (left - (elProperties.elementLeft / srpProperties.samplesPerPixel)) + (elProperties.elementRight / srpProperties.samplesPerPixel);

                        // Each element is clipped to 0..AreaWidth, and elements that lie wholly
                        // outside are skipped.
                        if (left < 0)
                            left = 0;

                        if (right < 0)
                            continue;

                        if (right > AreaWidth)
                            right = AreaWidth;

                        if (left > AreaWidth)
                            continue;

                        // Moves left so that the zone is as wide as the requirement in pixels.
                        // Example: a requirement of 40 samples at 2 per pixel is 20 pixels; an
                        // element spanning 83..113 (30 pixels) gives left = 83 - (20 - 30) = 93,
                        // and the extra part 83..93 is filled with the element brush.
                        if (elProperties.isLeftQZ == true)
                        {
                            double oldLeft = left;
                            left -= ((srpProperties.leftQuietZoneRequirement / srpProperties.samplesPerPixel) - (right - left));

                            if (left < 0)
                                left = 0;

                            if (oldLeft < left)
                            {
                                GeometryGroup geom = new GeometryGroup();
                                geom.Children.Add(new RectangleGeometry(new Rect(oldLeft, 0.0, left - oldLeft, 5.0)));

                                GeometryDrawing gd = new GeometryDrawing();
                                gd.Geometry = geom;
                                gd.Brush = GetCurrentElementBrush(j, 127);

                                drawingGroup.Children.Add(gd);
                            }
                        }

                        // Same rule on the right side, using the width after any left-side change.
                        // When the element is wider than required, right moves in and the part
                        // past it gets the element brush.
                        if (elProperties.isRightQZ == true)
                        {
                            double oldRight = right;
                            right += ((srpProperties.rightQuietZoneRequirement / srpProperties.samplesPerPixel) - (right - left));

                            if (right > AreaWidth)
                                right = AreaWidth;

                            if (right < oldRight)
                            {
                                GeometryGroup geom = new GeometryGroup();
                                geom.Children.Add(new RectangleGeometry(new Rect(right, 0.0, oldRight - right, 5.0)));

                                GeometryDrawing gd = new GeometryDrawing();
                                gd.Geometry = geom;
                                gd.Brush = GetCurrentElementBrush(j, 127);

                                drawingGroup.Children.Add(gd);
                            }
                        }

                        // The element's own rectangle. For a quiet zone element its brush is
                        // replaced by the pass or fail colour of that zone.
                        float width = right - left;

                        if (width > 0)
                        {
                            GeometryGroup geom = new GeometryGroup();
                            geom.Children.Add(new RectangleGeometry(new Rect(left, 0.0, width, 5.0)));

                            GeometryDrawing gd = new GeometryDrawing();
                            gd.Geometry = geom;
                            gd.Brush = GetCurrentElementBrush(j, 127);

                            if (elProperties.isLeftQZ == true)
                                gd.Brush = GetLeftQZBrush();

                            if (elProperties.isRightQZ == true)
                                gd.Brush = GetRightQZBrush();

                            drawingGroup.Children.Add(gd);
                        }
                    }

                    drawingBrush.Drawing = drawingGroup;
                    drawingBrush.TileMode = TileMode.Tile;

                    scanLineArray[i].Stroke = drawingBrush;

                    // A dash of 5 and a gap of 0 draws solid. HighlightCurrentScanLine and
                    // UnHighlightCurrentScanLine write both entries, so the array needs at least
                    // two.
                    DoubleCollection dashOffsets = new DoubleCollection();
                    dashOffsets.Add(5d);
                    dashOffsets.Add(0d);

                    // Un-highlighted look; UnHighlightCurrentScanLine sets the same values back.
                    scanLineArray[i].Opacity = 0.35;
                    scanLineArray[i].StrokeThickness = 2d;
                    scanLineArray[i].StrokeDashArray = dashOffsets;
                    scanLineArray[i].RenderTransform = scanLineST;

                    panelCanvas.Children.Add(scanLineArray[i]);
                    // New lines take the last visibility chosen through HideScanLines or
                    // ShowScanLines.
                    scanLineArray[i].Visibility = currentScanLineVisibility;
                }
                else
                {
                    // A profile that cannot be selected gets no line; the other methods skip null
                    // entries.
                    scanLineArray[i] = null;
                }
            }
        }

        /// <summary>
        /// Keeps the scan lines on the image when it is resized. The scale is displayed size over
        /// pixel size, for example 0.5 when an 800-pixel image is shown 400 pixels wide. Line
        /// coordinates stay in image pixels, and only the end point is moved so the line reaches
        /// the canvas edge.
        /// </summary>
        private void panelImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BitmapSource bitmapSource;

            if ((bitmapSource = panelImage.Source as BitmapSource) != null)
            {
                double scaleX = e.NewSize.Width / bitmapSource.PixelWidth;
                double scaleY = e.NewSize.Height / bitmapSource.PixelHeight;

                // A new transform object is made, and lines built later by CreateScanLinesArray
                // pick up this one.
                scanLineST = new ScaleTransform(scaleX, scaleY);

                panelCanvas.Width = e.NewSize.Width;
                panelCanvas.Height = e.NewSize.Height;

                if (scanLineArray != null)
                {
                    for (int i = 0; i < scanLineArray.Length; ++i)
                    {
                        if (scanLineArray[i] == null)
                            continue;

                        scanLineArray[i].RenderTransform = scanLineST;
                        scanLineArray[i].Y2 = scanLineArray[i].Y1 + currAreaSlope * (panelCanvas.Width / scaleX);
                        scanLineArray[i].X2 = panelCanvas.Width / scaleX;
                    }
                }
            }
        }

        /// <summary>
        /// Builds every lower-pane visual for the current profile. SetSRPBounds must have run
        /// first. It returns (srpEnd - srpStart) * scaleFactor truncated, for example (440 - 40) *
        /// 1.5 = 600, or 0 when there are no elements or the starting element's right end is
        /// negative.
        /// </summary>
        private int CreateSRPVisuals(double scaleFactor)
        {
            sampleIndex = 0;
            ptIndex = lOffset;
            idealIndex = lOffset;

            // Baseline Y of the waveform. A sample of 0 plots at srpZeroVal (the canvas bottom)
            // and a sample equal to V1 plots srpOffset pixels from the top.
            srpZeroVal = (int)(srpOffset + tcObj.GetSettingV1());

            // 34 + 2 * 5 = 44 pixels, leaving bwOffset above and below the rectangles.
            bwCanvas.Height = scanAndBWHeight + (bwOffset * 2);
            theoreticalCanvas.Height = scanAndBWHeight + (bwOffset * 2);

            srpCanvas.Height = srpZeroVal;

            hasLeftQZ = false;
            hasRightQZ = false;

            // RenderOpen throws away the visual's previous drawing. The context is kept in imgDC
            // so AddWaveFormRepresentation can paint the grayscale gradient into it.
            using (DrawingContext scanDC = imgVisual.RenderOpen())
            {

                imgDC = scanDC;

                srpProperties = tcObj.GetSRPProperties();

                UpdateGradeTextBoxes(srpProperties);

                // Decodability colouring can be switched on only when tcObj reports it as
                // available for profiles.
                if (tcObj.GetSRPDecImplemented() == false)
                    cbColorDecodability.IsEnabled = false;
                else
                    cbColorDecodability.IsEnabled = true;


                // An early return leaves the cleared canvases empty; the using block still closes
                // the context.
                if (tcObj.GetSRPElementCount() == 0)
                    return 0;

                tcObj.SetCurrentSRPElementIndex(firstEl);
                elProperties = tcObj.GetSRPElementProperties();
                sampleIndex = (int)(elProperties.elementLeft + 1);
                sampleIndexStart = sampleIndex;


                // A negative right end on the element at firstEl is taken as no usable data, so
                // nothing is drawn.
                if (elProperties.elementRight < 0)
                    return 0;

                firstEl = 0;
                lastEl = tcObj.GetSRPElementCount() - 1;

                tcObj.SetCurrentSRPElementIndex(firstEl);
                elProperties = tcObj.GetSRPElementProperties();

                // Moves firstEl forward to the first element whose right end reaches srpStart,
                // stopping at the last element. Example: right ends 30 and 55 with srpStart 40
                // give firstEl 1.
                while (srpStart > elProperties.elementRight)
                {
                    if (firstEl == (tcObj.GetSRPElementCount() - 1))
                        break;

                    ++firstEl;
                    tcObj.SetCurrentSRPElementIndex(firstEl);
                    elProperties = tcObj.GetSRPElementProperties();
                }

                lastEl = firstEl;

                // lastEl moves forward from firstEl in the same way until an element's right end
                // reaches srpEnd.
                while (srpEnd > elProperties.elementRight)
                {
                    if (lastEl == (tcObj.GetSRPElementCount() - 1))
                        break;

                    ++lastEl;
                    tcObj.SetCurrentSRPElementIndex(lastEl);
                    elProperties = tcObj.GetSRPElementProperties();
                }

                // Each element is clipped to srpStart..srpEnd, and elements with nothing inside
                // that range are skipped. Example: an element at 30..55 with srpStart 40 keeps 15
                // samples, which at scale 2 is 30 pixels added to ptIndex.
                for (elIndex = firstEl; elIndex <= lastEl; ++elIndex)
                {
                    tcObj.SetCurrentSRPElementIndex(elIndex);
                    elProperties = tcObj.GetSRPElementProperties();

                    thisElementStart = elProperties.elementLeft;
                    thisElementEnd = elProperties.elementRight;

                    if (srpStart > thisElementStart)
                        thisElementStart = srpStart;

                    if (srpEnd < thisElementEnd)
                        thisElementEnd = srpEnd;

                    sampleCount = thisElementEnd - thisElementStart;

                    if (sampleCount > 0)
                    {
                        // Built before AddBWRects because it reads elIndex and elProperties, and
                        // AddBWRects attaches it to the overlay.
                        elementToolTip = CreateCurrentElementToolTip();

                        AddBWRects(scaleFactor);

                        ptIndex += sampleCount * scaleFactor;
                    }
                }

                // The quiet zone overlays need anchors found during the loop, so they come after
                // it. The gradient must be finished and the context closed before UpdateSRPImages
                // renders imgVisual.
                AddQZColorOverlay(scaleFactor);
                AddWaveFormRepresentation(scaleFactor);
                imgDC.Close();
            }

            // ptIndex now holds the value AddWaveFormRepresentation leaves, srpStart + (srpEnd -
            // srpStart) * scale. Example: 40 + 600 + 12 = 652 pixels.
            bwCanvas.Width = ptIndex + lOffset;
            theoreticalCanvas.Width = ptIndex + lOffset;
            srpCanvas.Width = ptIndex + lOffset;

            return (int)((srpEnd - srpStart) * scaleFactor);
        }

        /// <summary>
        /// Fills the grade table from the profile's grades array, which is indexed by parameter
        /// type. Each row gets a letter, a colour and a raw value, with -1 shown as "-". The decode
        /// value is left blank, and each value box copies its letter box's colour.
        /// </summary>
        private void UpdateGradeTextBoxes(TruCheckCoreManaged.SRPPropertiesManaged srpProperties)
        {
            tbQZ.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_QUIET_ZONE_GRADE].letterGrade));
            tbSC.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_SYMBOL_CONTRAST_GRADE].letterGrade));
            tbMOD.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_MODULATION_GRADE].letterGrade));
            tbDEF.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DEFECTS_GRADE].letterGrade));
            tbDEC.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODABILITY_GRADE].letterGrade));
            tbEdge.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_EDGE_CONTRAST_GRADE].letterGrade));
            tbMinEC.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_EDGE_CONTRAST_GRADE].letterGrade));
            tbDecode.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODE_GRADE].letterGrade));
            tbMinRefl.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_REFLECTANCE_GRADE].letterGrade));

            tbScanGrade.Text = Convert.ToString(GetLetterGradeFromValue(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_OVERALL_SYMBOL_GRADE].letterGrade));

            tbQZ.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_QUIET_ZONE_GRADE].letterGrade));
            tbSC.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_SYMBOL_CONTRAST_GRADE].letterGrade));
            tbMOD.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_MODULATION_GRADE].letterGrade));
            tbDEF.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DEFECTS_GRADE].letterGrade));
            tbDEC.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODABILITY_GRADE].letterGrade));
            tbEdge.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_EDGE_CONTRAST_GRADE].letterGrade));
            tbMinEC.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_EDGE_CONTRAST_GRADE].letterGrade));
            tbDecode.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODE_GRADE].letterGrade));
            tbMinRefl.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_REFLECTANCE_GRADE].letterGrade));

            tbScanGrade.Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_OVERALL_SYMBOL_GRADE].letterGrade));

            tbQZValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_QUIET_ZONE_GRADE].paramValue);
            tbSCValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_SYMBOL_CONTRAST_GRADE].paramValue);
            tbMODValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_MODULATION_GRADE].paramValue);
            tbDEFValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DEFECTS_GRADE].paramValue);
            tbDECValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODABILITY_GRADE].paramValue);
            tbEdgeValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_EDGE_CONTRAST_GRADE].paramValue);
            tbMinECValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_EDGE_CONTRAST_GRADE].paramValue);
            tbDecodeValue.Text = "";
            tbMinReflValue.Text = GetSanitizedString(srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_MINIMUM_REFLECTANCE_GRADE].paramValue);

            tbQZValue.Background = tbQZ.Background;
            tbSCValue.Background = tbSC.Background;
            tbMODValue.Background = tbMOD.Background;
            tbDEFValue.Background = tbDEF.Background;
            tbDECValue.Background = tbDEC.Background;
            tbEdgeValue.Background = tbEdge.Background;
            tbMinECValue.Background = tbMinEC.Background;
            tbDecodeValue.Background = tbDecode.Background;
            tbMinReflValue.Background = tbMinRefl.Background;
        }

        /// <summary>
        /// Steps to the previous profile, wrapping from the first to the last; for example, with 5
        /// profiles index 0 becomes 4. The view is re-fitted only when samplesPerPixel changes;
        /// otherwise the current zoom is kept.
        /// </summary>
        private void btnSrpPrev_Click(object sender, RoutedEventArgs e)
        {
            if (Monitor.TryEnter(syncObject))
            {
                try
                {
                    int scanCount = tcObj.GetAreaSRPCount(currAreaIndex);

                    if (scanCount > 0)
                    {
                        // Runs before currSrpIndex changes, because it looks up the line by that
                        // index.
                        this.UnHighlightCurrentScanLine();

                        // The samplesPerPixel of the profile being left is kept so it can be
                        // compared with the new one.
                        srpProperties = tcObj.GetSRPProperties();

                        int oldSamplesPerPixel = srpProperties.samplesPerPixel;

                        currSrpIndex--;

                        if (currSrpIndex < 0)
                            currSrpIndex = scanCount - 1;

                        tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

                        srpProperties = tcObj.GetSRPProperties();

                        if (srpProperties.samplesPerPixel != oldSamplesPerPixel)
                        {
                            SetSRPBounds(true);

                            // Fits the whole drawn range to the viewer; for example, 800 pixels
                            // over 400 samples gives 2 pixels per sample.
                            currentScaleFactor = lowerPaneScrollbar.ActualWidth / (srpEnd - srpStart);
                            int wPixels = UpdateSRPImages(currentScaleFactor);

                            // Scrolls past the left margin so the first sample sits at the
                            // viewer's edge.
                            if (wPixels > 1)
                                lowerPaneScrollbar.ScrollToHorizontalOffset(lOffset);
                        }
                        else
                        {
                            UpdateSRPImages(currentScaleFactor);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

        /// <summary>
        /// Steps to the next profile, wrapping from the last back to 0, with the same re-fit rule
        /// as the previous button.
        /// </summary>
        private void btnSrpNext_Click(object sender, RoutedEventArgs e)
        {
            if (Monitor.TryEnter(syncObject))
            {
                try
                {
                    int scanCount = tcObj.GetAreaSRPCount(currAreaIndex);

                    if (scanCount > 0)
                    {
                        this.UnHighlightCurrentScanLine();

                        srpProperties = tcObj.GetSRPProperties();

                        int oldSamplesPerPixel = srpProperties.samplesPerPixel;

                        currSrpIndex++;

                        if (scanCount <= currSrpIndex)
                            currSrpIndex = 0;

                        tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

                        srpProperties = tcObj.GetSRPProperties();

                        if (srpProperties.samplesPerPixel != oldSamplesPerPixel)
                        {
                            SetSRPBounds(true);

                            currentScaleFactor = lowerPaneScrollbar.ActualWidth / (srpEnd - srpStart);
                            int wPixels = UpdateSRPImages(currentScaleFactor);

                            if (wPixels > 1)
                                lowerPaneScrollbar.ScrollToHorizontalOffset(lOffset);
                        }
                        else
                        {
                            UpdateSRPImages(currentScaleFactor);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

        /// <summary>
        /// Shows profile number scan of the current area. The value is used as given, so it must be
        /// a valid index. It takes no lock, unlike the buttons, and re-fits only when
        /// samplesPerPixel changes.
        /// </summary>
        public void JumpToScan(int scan)
        {
            
            this.UnHighlightCurrentScanLine();

            srpProperties = tcObj.GetSRPProperties();

            int oldSamplesPerPixel = srpProperties.samplesPerPixel;

            currSrpIndex = scan;

            tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

            srpProperties = tcObj.GetSRPProperties();

            if (srpProperties.samplesPerPixel != oldSamplesPerPixel)
            {
                SetSRPBounds(true);

                currentScaleFactor = lowerPaneScrollbar.ActualWidth / (srpEnd - srpStart);
                int wPixels = UpdateSRPImages(currentScaleFactor);

                if (wPixels > 1)
                    lowerPaneScrollbar.ScrollToHorizontalOffset(lOffset);
            }
            else
            {
                UpdateSRPImages(currentScaleFactor);
            }  
               
        }

        /// <summary>
        /// Puts the current line back to the normal look of 0.35 opacity and 2 pixels wide.
        /// </summary>
        private void UnHighlightCurrentScanLine()
        {
            if ((scanLineArray != null) && (scanLineArray[currSrpIndex] != null))
            {
                scanLineArray[currSrpIndex].Opacity = 0.35d;
                scanLineArray[currSrpIndex].StrokeThickness = 2d;
                scanLineArray[currSrpIndex].StrokeDashArray[0] = 5d;
                scanLineArray[currSrpIndex].StrokeDashArray[1] = 0d;
            }
        }

        /// <summary>
        /// Marks the current line at 0.65 opacity and 4 pixels wide.
        /// </summary>
        private void HighlightCurrentScanLine()
        {
            if ((scanLineArray != null) && (scanLineArray[currSrpIndex] != null))
            {
                scanLineArray[currSrpIndex].Opacity = 0.65d;
                scanLineArray[currSrpIndex].StrokeThickness = 4d;
                scanLineArray[currSrpIndex].StrokeDashArray[0] = 5d;
                scanLineArray[currSrpIndex].StrokeDashArray[1] = 0d;
            }
        }

        /// <summary>
        /// Maps a grade on the 0..40 scale to a letter: 35..40 is A, 25..34 B, 15..24 C, 5..14 D
        /// and 0..4 F. Example: 30 gives "B", and -1 or 41 gives an empty string.
        /// </summary>
        public static string GetLetterGradeFromValue(int gradeValue)
        {
            string letterGrade;

            if ((gradeValue >= 35) && (gradeValue <= 40))
                letterGrade = "A";
            else if ((gradeValue >= 25) && (gradeValue < 35))
                letterGrade = "B";
            else if ((gradeValue >= 15) && (gradeValue < 25))
                letterGrade = "C";
            else if ((gradeValue >= 5) && (gradeValue < 15))
                letterGrade = "D";
            else if ((gradeValue >= 0) && (gradeValue < 5))
                letterGrade = "F";
            else
                letterGrade = "";

            return letterGrade;
        }

        /// <summary>
        /// Maps a grade to a colour using the same bands as GetLetterGradeFromValue. -1 gets the A
        /// colour, and values above 40 or below -1 get purple. Example: 20 gives yellow.
        /// </summary>
        public static Color GetColorFromGrade(int grade)
        {
            Color color = Colors.Purple;

            if (grade == -1)
            {
                color = Color.FromArgb(255, 19, 210, 50);//Colors.Chartreuse;
            }
            else if ((grade > 40) || (grade < -1))
            {
                color = Colors.Purple;
            }
            else if (grade >= 35)
            {
                color = Color.FromArgb(255, 19, 210, 50);//Colors.Chartreuse;
            }
            else if (grade >= 25)
            {
                color = Color.FromArgb(255, 137, 226, 50);//Colors.GreenYellow;
            }
            else if (grade >= 15)
            {
                color = Color.FromArgb(255, 255, 255, 0);//Colors.Yellow;
            }
            else if (grade >= 5)
            {
                color = Color.FromArgb(255, 255, 64, 96);//Colors.DeepPink;
            }
            else
            {
                color = Color.FromArgb(255, 255, 50, 50);//Colors.Red;
            }

            return color;
        }

        /// <summary>
        /// -1 is shown as "-" and any other value as its number.
        /// </summary>
        private String GetSanitizedString(int val)
        {
            if (val == -1)
                return "-";

            return val.ToString();
        }

        /// <summary>
        /// Picks the colour for the current element. It starts at 40 and lowers to the smallest
        /// non-negative grade among the checked options plus minimum reflectance and contrast,
        /// which always count. It forces 0 when the overall decode grade is not 40 or a failed
        /// center quiet zone covers the element. Example: defect 30 and modulation 20 give 20,
        /// which is yellow. Elements in or beyond the left or right quiet zone get black with alpha
        /// outsideElementOpacity.
        /// </summary>
        private Brush GetCurrentElementBrush(int elementIndex, byte outsideElementOpacity)
        {
            int grade = 40;

            bool colorByDefect = (cbColorDefect.IsChecked == true);
            bool colorByChroma = (cbColorDecodability.IsChecked == true);
            bool colorByModulation = (cbColorModulation.IsChecked == true);

            // Overwrites the srpProperties field with a fresh copy from tcObj.
            srpProperties = tcObj.GetSRPProperties();

            if (colorByDefect)
            {
                // Reads tcObj's current element, so the caller must have selected elementIndex
                // first.
                int temp = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DEFECTS);

                if (temp >= 0 && temp < grade)
                    grade = temp;
            }

            if (colorByChroma)
            {
                // Edges at both ends of the element. When neither is printable, 40 is used so
                // edges do not lower the grade.
                Edge lEdge = GetEdgeState(elementIndex);
                Edge rEdge = GetEdgeState(elementIndex + 1);

                // GetEdgeState moves the element cursor, so the element is selected again before
                // later grade reads.
                tcObj.SetCurrentSRPElementIndex(elementIndex);

                int temp;

                if ((lEdge.grade < 0) && (rEdge.grade < 0))
                    temp = 40;
                else if (lEdge.grade < 0)
                    temp = rEdge.grade;
                else if (rEdge.grade < 0)
                    temp = lEdge.grade;
                else
                    temp = Math.Min(rEdge.grade, lEdge.grade);

                if (temp >= 0 && temp < grade)
                    grade = temp;

                tcObj.SetCurrentSRPElementIndex(elementIndex);
            }

            if (colorByChroma)
            {
                int temp = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODABILITY);

                if (temp >= 0 && temp < grade)
                    grade = temp;
            }

            if (colorByModulation)
            {
                int temp = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_MODULATION);

                if (temp >= 0 && temp < grade)
                    grade = temp;
            }

            {
                int temp = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_MIN_REFLECTANCE);

                if (temp >= 0 && temp < grade)
                    grade = temp;

                temp = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_CONTRAST);

                if (temp >= 0 && temp < grade)
                    grade = temp;
            }

            // Any overall decode grade other than 40 paints every element grade 0.
            if ((ushort)srpProperties.grades[(int)TruCheckCoreManaged.SRPParameterTypeManaged.SRPPGT_ELEMENT_DECODE_GRADE].letterGrade != 40)
                grade = 0;

            // Overwrites the elProperties field with the current element's properties, which
            // callers may rely on afterwards.
            elProperties = tcObj.GetSRPElementProperties();

            if (elProperties.isCenterQZ == true && srpProperties.centerQuietZonePassed == false)
            {
                grade = 0;
            }

            // 127 is passed for the strip and scan line brushes and 255 for the waveform strokes.
            if (elProperties.isLeftOfLeftQZ == true || elProperties.isLeftQZ == true)
                return new SolidColorBrush(Color.FromArgb(outsideElementOpacity, 0, 0, 0));
            else if (elProperties.isRightOfRightQZ == true || elProperties.isRightQZ == true)
                return new SolidColorBrush(Color.FromArgb(outsideElementOpacity, 0, 0, 0));
            else
                return new SolidColorBrush(GetColorFromGrade(grade));
        }

        /// <summary>
        /// A passed left quiet zone gets the grade 40 colour and a failed one the grade 0 colour.
        /// </summary>
        private Brush GetLeftQZBrush()
        {
            if (!srpProperties.leftQuietZonePassed)
                return new SolidColorBrush(GetColorFromGrade(0));
            else
                return new SolidColorBrush(GetColorFromGrade(40));
        }

        /// <summary>
        /// A passed right quiet zone gets the grade 40 colour and a failed one the grade 0 colour.
        /// </summary>
        private Brush GetRightQZBrush()
        {
            if (!srpProperties.rightQuietZonePassed)
                return new SolidColorBrush(GetColorFromGrade(0));
            else
                return new SolidColorBrush(GetColorFromGrade(40));
        }

        /// <summary>
        /// Result of GetEdgeState. grade and score are -1 when printable is false.
        /// </summary>
        private class Edge
        {
            public int grade;
            public float score;
            public bool printable;
        }

        //If one edge has a print grade that the other does not, print grade of the pair is that given by the edge that has achieved a printable grade
        //If neither edge has a printable grade, pair of edges is flagged as unprintable and has a score of -1
        private Edge GetEdgeState(int edgeIndex)
        {
            // Reads the decode grade and value of elements edgeIndex-4, -2, 0 and +2, and a
            // negative grade is replaced by grade 5 and value 101. Example: values 50, 30, 40, 60
            // with both middle ones printable and grades 25 and 35 meet both tests, giving score
            // 30 and grade 25. The element cursor is left at edgeIndex+2, so callers select their
            // element again.
            tcObj.SetCurrentSRPElementIndex(edgeIndex - 4);
            int temp1Grade = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            float temp1GVal = tcObj.GetSRPCurrentElementGradeVal(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);

            if (temp1Grade < 0)
            {
                temp1Grade = 5;
                temp1GVal = 101;
            }

            tcObj.SetCurrentSRPElementIndex(edgeIndex - 2);
            int temp2Grade = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            float temp2GVal = tcObj.GetSRPCurrentElementGradeVal(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            bool temp2Printable = tcObj.GetSRPCurrentElementGradePrintable(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            if (temp2Grade < 0)
            {
                temp2Grade = 5;
                temp2GVal = 101;
                temp2Printable = false;
            }

            tcObj.SetCurrentSRPElementIndex(edgeIndex);
            int temp3Grade = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            float temp3GVal = tcObj.GetSRPCurrentElementGradeVal(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            bool temp3Printable = tcObj.GetSRPCurrentElementGradePrintable(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            if (temp3Grade < 0)
            {
                temp3Grade = 5;
                temp3GVal = 101;
                temp3Printable = false;
            }

            tcObj.SetCurrentSRPElementIndex(edgeIndex + 2);
            int temp4Grade = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            float temp4GVal = tcObj.GetSRPCurrentElementGradeVal(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE);
            if (temp4Grade < 0)
            {
                temp4Grade = 5;
                temp4GVal = 101;
            }

            Edge retVal = new Edge();

            if (temp1GVal >= temp3GVal && temp2Printable == true && temp2GVal <= temp4GVal && temp3Printable == true)
            {
                retVal.score = temp2GVal < temp3GVal ? temp2GVal : temp3GVal;
                retVal.grade = temp2Grade < temp3Grade ? temp2Grade : temp3Grade;
                retVal.printable = true;
            }
            else if (temp1GVal >= temp3GVal && temp2Printable == true)
            {
                retVal.score = temp2GVal;
                retVal.grade = temp2Grade;
                retVal.printable = true;
            }
            else if (temp2GVal <= temp4GVal && temp3Printable == true)
            {
                retVal.score = temp3GVal;
                retVal.grade = temp3Grade;
                retVal.printable = true;
            }
            else
            {
                retVal.score = -1;
                retVal.grade = -1;
                retVal.printable = false;
            }

            return retVal;
        }

        /// <summary>
        /// Interpolates linearly between the samples at floor(sampleLocation) and the next index.
        /// Example: 10.25 between samples 100 and 140 gives 0.75 * 100 + 0.25 * 140 = 110. It
        /// re-reads the profile properties on every call.
        /// </summary>
        private unsafe double GetInterpolatedValue(double sampleLocation)
        {
            int int0 = (int)sampleLocation; // Min index

            int int1 = (int)sampleLocation + 1; // max index

            srpProperties = tcObj.GetSRPProperties();

            short i0 = srpProperties.samples[int0];
            short i1 = srpProperties.samples[int1];

            double result = (int1 - sampleLocation) * i0 + (sampleLocation - int0) * i1;

            return result;
        }

        /// <summary>
        /// Adds one element's visuals at ptIndex: a black or white strip rectangle, a full-height
        /// shaded band behind the waveform, a nominal-width rectangle at idealIndex and a coloured
        /// overlay for elements between the quiet zones. For quiet zone elements it records the
        /// anchors that AddQZColorOverlay uses. It relies on elIndex, elProperties, sampleCount and
        /// elementToolTip being set by CreateSRPVisuals.
        /// </summary>
        private void AddBWRects(double scaleFactor)
        {
            Rectangle BWRect = new Rectangle()
            {
                Fill = elProperties.black ? Brushes.Black : Brushes.White,
                Width = sampleCount * scaleFactor,
                Height = scanAndBWHeight
            };

            Canvas.SetTop(BWRect, bwOffset);
            Canvas.SetLeft(BWRect, ptIndex);
            bwCanvas.Children.Add(BWRect);

            Rectangle SRPFill = new Rectangle()
            {
                Fill = elProperties.black ? new SolidColorBrush(Color.FromArgb(255, 180, 180, 180)) : Brushes.White,
                Width = sampleCount * scaleFactor,
                Height = srpCanvas.Height + 50
            };

            // Starting 15 pixels above the top and 50 pixels taller than the canvas makes the band
            // cover the canvas's full height. Because it is added before the waveform, it lies
            // underneath.
            Canvas.SetTop(SRPFill, -15);
            Canvas.SetLeft(SRPFill, ptIndex);
            srpCanvas.Children.Add(SRPFill);

            // GetEdgeState moves the element cursor, so the element is selected again right after.
            thisEdge = GetEdgeState(elIndex);

            tcObj.SetCurrentSRPElementIndex(elIndex);

            // Elements with a nominal width, except quiet zones, are drawn at that width and
            // labelled, for example "3.0 module bar". All others use their measured width, which
            // keeps the two strips roughly in step.
            if ((elProperties.hasTheoreticalWidth == true) && (elProperties.isLeftQZ == false && elProperties.isRightQZ == false))
            {
                string toolTip;
                if (elProperties.black)
                    toolTip = string.Format("{0:F1} module bar", elProperties.theoreticalModuleCount);
                else
                    toolTip = string.Format("{0:F1} module space", elProperties.theoreticalModuleCount);

                Rectangle theoreticalElementRect = new Rectangle()
                {
                    Fill = elProperties.black ? Brushes.Black : Brushes.White,
                    Width = elProperties.theoreticalElementWidth * scaleFactor,
                    Height = scanAndBWHeight,
                    ToolTip = toolTip
                };

                Canvas.SetTop(theoreticalElementRect, bwOffset);
                Canvas.SetLeft(theoreticalElementRect, idealIndex);

                theoreticalCanvas.Children.Add(theoreticalElementRect);

                idealIndex += elProperties.theoreticalElementWidth * scaleFactor;
            }
            else
            {
                Rectangle theoreticalElementRect = new Rectangle()
                {
                    Fill = elProperties.black ? Brushes.Black : Brushes.White,
                    Width = sampleCount * scaleFactor,
                    Height = scanAndBWHeight
                };

                Canvas.SetTop(theoreticalElementRect, bwOffset);
                Canvas.SetLeft(theoreticalElementRect, idealIndex);
                theoreticalCanvas.Children.Add(theoreticalElementRect);

                idealIndex += sampleCount * scaleFactor;
            }

            // The brush reads tcObj's current element, so it is selected again and its properties
            // reloaded first.
            tcObj.SetCurrentSRPElementIndex(elIndex);
            elProperties = tcObj.GetSRPElementProperties();

            Brush overlayBrush = GetCurrentElementBrush(elIndex, 127);
            // 0.4 opacity is applied on top of the brush colour's alpha of 127, so the strip stays
            // visible through the overlay.
            overlayBrush.Opacity = 0.4d;

            SRPColorRectangleOverlay colorOverlay = new SRPColorRectangleOverlay()
            {
                Fill = overlayBrush,
                Height = scanAndBWHeight
            };

            // Elements beyond the quiet zones get an empty tooltip from
            // CreateCurrentElementToolTip, and no tooltip is attached.
            if (!elementToolTip.Equals(""))
                colorOverlay.ToolTip = elementToolTip;

            // Quiet zone elements get no per-element overlay here. The left anchor makes a
            // requirement-wide overlay end where the element ends. Example: ptIndex 12, 100
            // samples, requirement 60 and scale 2 give an anchor at 92, and 92 + 120 = 212 = 12 +
            // 200.
            if (elProperties.isLeftQZ)
            {
                leftQZAnchorPoint = ptIndex + ((sampleCount - srpProperties.leftQuietZoneRequirement) * scaleFactor);
                leftQZIndex = elIndex;
                hasLeftQZ = true;
            }
            else if (elProperties.isRightQZ)
            {
                // The right quiet zone overlay starts where that element starts.
                rightQZAnchorPoint = ptIndex;
                rightQZIndex = elIndex;
                hasRightQZ = true;
            }
            else if (elProperties.isLeftOfLeftQZ == false && elProperties.isRightOfRightQZ == false)
            {
                // Only elements between the quiet zones get a hoverable overlay on bwCanvas; other
                // overlays are built but never added.
                colorOverlay.Width = sampleCount * scaleFactor;

                /* Active rect here */
                Canvas.SetTop(colorOverlay, bwOffset);
                Canvas.SetLeft(colorOverlay, ptIndex);

                bwCanvas.Children.Add(colorOverlay);
            }

            // With decodability colouring on and a printable edge, a hidden 6-pixel marker is
            // centred on the element's left boundary. It is stored as this overlay's left edge and
            // the previous overlay's right edge, so hovering either one shows it.
            if (cbColorDecodability.IsChecked != null)
            {
                if (cbColorDecodability.IsChecked.Value && thisEdge.printable)
                {
                    SolidColorBrush edgeBrush = new SolidColorBrush(GetColorFromGrade(thisEdge.grade));
                    Rectangle edgeRect = new Rectangle()
                    {
                        Fill = edgeBrush,
                        Stroke = Brushes.Black,
                        Width = 6,
                        Height = scanAndBWHeight,
                        ToolTip = "DEC: " + Convert.ToString(thisEdge.score),
                        Visibility = Visibility.Hidden
                    };

                    double edgeLeft = ptIndex - 3;

                    Canvas.SetTop(edgeRect, bwOffset);
                    Canvas.SetLeft(edgeRect, edgeLeft);
                    bwCanvas.Children.Add(edgeRect);
                    colorOverlay.leftEdge = edgeRect;

                    if (lastColorRect != null)
                        lastColorRect.rightEdge = edgeRect;
                }
            }

            // Set for every element, including ones whose overlay was not added, so markers always
            // link neighbouring elements.
            lastColorRect = colorOverlay;
        }

        /// <summary>
        /// Draws the left and right quiet zone pass or fail overlays, each as wide as its
        /// requirement times the scale, at the anchors that AddBWRects recorded. elIndex and the
        /// element cursor are set first because the tooltip reads them, and an overlay is skipped
        /// if its stored element is no longer flagged as that quiet zone.
        /// </summary>
        private void AddQZColorOverlay(double scaleFactor)
        {
            if (hasLeftQZ)
            {
                tcObj.SetCurrentSRPElementIndex(leftQZIndex);
                elProperties = tcObj.GetSRPElementProperties();
                elIndex = leftQZIndex;

                if (elProperties.isLeftQZ)
                {
                    Brush qzBrush = GetLeftQZBrush();
                    qzBrush.Opacity = 0.4;

                    SRPColorRectangleOverlay qzRect = new SRPColorRectangleOverlay()
                    {
                        Fill = qzBrush,
                        Height = scanAndBWHeight,
                        Width = srpProperties.leftQuietZoneRequirement * scaleFactor,
                        ToolTip = CreateCurrentElementToolTip()
                    };

                    Canvas.SetTop(qzRect, bwOffset);
                    Canvas.SetLeft(qzRect, leftQZAnchorPoint);

                    bwCanvas.Children.Add(qzRect);
                }
            }

            if (hasRightQZ)
            {
                tcObj.SetCurrentSRPElementIndex(rightQZIndex);
                elProperties = tcObj.GetSRPElementProperties();
                elIndex = rightQZIndex;

                if (elProperties.isRightQZ)
                {
                    Brush qzBrush = GetRightQZBrush();
                    qzBrush.Opacity = 0.4;

                    SRPColorRectangleOverlay qzRect = new SRPColorRectangleOverlay()
                    {
                        Fill = qzBrush,
                        Height = scanAndBWHeight,
                        Width = srpProperties.rightQuietZoneRequirement * scaleFactor,
                        ToolTip = CreateCurrentElementToolTip()
                    };

                    Canvas.SetTop(qzRect, bwOffset);
                    Canvas.SetLeft(qzRect, rightQZAnchorPoint);

                    bwCanvas.Children.Add(qzRect);
                }
            }
        }

        /// <summary>
        /// Draws the waveform from srpStart to srpEnd one pixel at a time, in steps of
        /// 1/scaleFactor samples. Each time an element boundary or quiet zone limit is crossed, the
        /// current polyline is closed and a new one starts, so each piece gets its own colour over
        /// a 4-pixel black border. It also builds the grayscale strip gradient and adds horizontal
        /// lines for the threshold, V0 and V1.
        /// </summary>
        private void AddWaveFormRepresentation(double scaleFactor)
        {
            int elCount = tcObj.GetSRPElementCount();

            double lQZRStart;
            double lQZREnd;
            double rQZLStart;
            double rQZLEnd;

            // Quiet zone stage: 0 before the left requirement region, 1 inside it, 2 between the
            // zones, 3 inside the right requirement region and 4 after it. When a zone is missing
            // its limits are 0, so that stage is passed at the first point.
            int isUsingLeftZone = 0;
            
            SRPElementShape thisSegment = new SRPElementShape()
            {
                Height = srpZeroVal + srpOffset,
                StrokeThickness = 2
            };

            SRPElementShape thisSegmentBorder = new SRPElementShape()
            {
                Height = srpZeroVal + srpOffset,
                StrokeThickness = 4
            };
            
            if (hasLeftQZ)
            {
                tcObj.SetCurrentSRPElementIndex(leftQZIndex);
                elProperties = tcObj.GetSRPElementProperties();
                // The left requirement region is the last leftQuietZoneRequirement samples of the
                // left quiet zone element, and the right region below is the first
                // rightQuietZoneRequirement samples of the right one.
                lQZRStart = elProperties.elementRight - srpProperties.leftQuietZoneRequirement;
                lQZREnd = elProperties.elementRight;
            }
            else
            {
                lQZRStart = 0;
                lQZREnd = 0;
            }

            if (hasRightQZ)
            {
                tcObj.SetCurrentSRPElementIndex(rightQZIndex);
                elProperties = tcObj.GetSRPElementProperties();
                rQZLStart = elProperties.elementLeft;
                rQZLEnd = elProperties.elementLeft + srpProperties.rightQuietZoneRequirement;
            }
            else
            {
                rQZLStart = 0;
                rQZLEnd = 0;
            }

            // The element walk starts at 0 and is moved forward only when a boundary is crossed.
            elIndex = 0;
            tcObj.SetCurrentSRPElementIndex(elIndex);
            elProperties = tcObj.GetSRPElementProperties();

            thisSegment.Stroke = GetCurrentElementBrush(elIndex, 255);
            thisSegmentBorder.Stroke = Brushes.Black;

            // Adding 0.5 before the int cast rounds non-negative values to the nearest whole
            // number.
            int scanValue = (int)(GetInterpolatedValue(srpStart) + 0.5);

            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0d, 0.5d);
            brush.EndPoint = new Point(1d, 0.5d);

            // A gradient stop is added once for each whole sample index above lastGradient. Its
            // offset is the fraction of the drawn span; for example, index 140 in 40..440 gives
            // 0.25. The gray level is the sample cast to a byte.
            int lastGradient = (int)srpStart + 1;
            ptIndex = srpStart;

            while (ptIndex <= srpEnd)
            {
                scanValue = (int)(GetInterpolatedValue(ptIndex) + 0.5);
                int index = (int)ptIndex;

                if (index > lastGradient)
                {
                    short val;
                    unsafe
                    {
                        val = srpProperties.samples[index];                        
                    }

                    brush.GradientStops.Add(new GradientStop(Color.FromArgb(255, (byte)val, (byte)val, (byte)val), ((double)(index - srpStart) / (srpEnd - srpStart))));

                    lastGradient = index;
                }

                // X = (position - srpStart) * scale + lOffset, so position 140 with srpStart 40
                // and scale 2 plots at 212. Y = srpZeroVal - value, so higher samples plot higher.
                thisSegment.AddLineSegmentTo(((double)ptIndex * scaleFactor) - (srpStart * scaleFactor) + lOffset, (double)(srpZeroVal) - scanValue);
                thisSegmentBorder.AddLineSegmentTo(((double)ptIndex * scaleFactor) - (srpStart * scaleFactor) + lOffset, (double)(srpZeroVal) - scanValue);

                // A piece ends when the current element ends, outside the two requirement regions,
                // or when the next quiet zone limit is reached.
                if ((elProperties.elementRight <= ptIndex && isUsingLeftZone == 0) ||
                    (elProperties.elementRight <= ptIndex && isUsingLeftZone == 2) ||
                    (elProperties.elementRight <= ptIndex && isUsingLeftZone == 4) ||
                    (lQZRStart <= ptIndex && isUsingLeftZone == 0) ||
                    (lQZREnd <= ptIndex && isUsingLeftZone == 1) ||
                    (rQZLStart <= ptIndex && isUsingLeftZone == 2) ||
                    (rQZLEnd <= ptIndex && isUsingLeftZone == 3))
                {
                    // The piece being closed is coloured by the element that was current while it
                    // was drawn, before elIndex moves on.
                    if ((elProperties.elementRight <= ptIndex && isUsingLeftZone == 0) ||
                        (elProperties.elementRight <= ptIndex && isUsingLeftZone == 2) ||
                        (elProperties.elementRight <= ptIndex && isUsingLeftZone == 4))
                        thisSegment.Stroke = GetCurrentElementBrush(elIndex, 255);

                    if (lQZRStart <= ptIndex && isUsingLeftZone == 0)
                    {
                        thisSegment.Stroke = GetCurrentElementBrush(elIndex, 255);
                        isUsingLeftZone = 1;
                    }

                    if (lQZREnd <= ptIndex && isUsingLeftZone == 1)
                    {
                        thisSegment.Stroke = GetLeftQZBrush();
                        isUsingLeftZone = 2;
                    }

                    if (rQZLStart <= ptIndex && isUsingLeftZone == 2)
                    {
                        thisSegment.Stroke = GetCurrentElementBrush(elIndex, 255);
                        isUsingLeftZone = 3;
                    }

                    if (rQZLEnd <= ptIndex && isUsingLeftZone == 3)
                    {
                        thisSegment.Stroke = GetRightQZBrush();
                        isUsingLeftZone = 4;
                    }

                    thisSegmentBorder.Stroke = Brushes.Black;

                    /* Advance to the element containing the current point */
                    while (elProperties.elementRight <= ptIndex && elIndex < elCount - 1)
                    {
                        ++elIndex;
                        tcObj.SetCurrentSRPElementIndex(elIndex);
                        elProperties = tcObj.GetSRPElementProperties();
                    }

                    // The border is added before the coloured line so the coloured line is drawn
                    // on top of it.
                    thisSegmentBorder.FreezeGeometry();
                    srpCanvas.Children.Add(thisSegmentBorder);
                    thisSegment.FreezeGeometry();
                    srpCanvas.Children.Add(thisSegment);

                    thisSegment = new SRPElementShape()
                    {
                        Height = srpZeroVal + srpOffset,
                        StrokeThickness = 2
                    };

                    thisSegmentBorder = new SRPElementShape()
                    {
                        Height = srpZeroVal + srpOffset,
                        StrokeThickness = 4
                    };

                    // The new piece starts at the point where the old one ended, so the curve
                    // stays joined.
                    thisSegment.AddLineSegmentTo(((double)ptIndex * scaleFactor) - (srpStart * scaleFactor) + lOffset, (double)(srpZeroVal) - scanValue);
                    thisSegmentBorder.AddLineSegmentTo(((double)ptIndex * scaleFactor) - (srpStart * scaleFactor) + lOffset, (double)(srpZeroVal) - scanValue);
                }

                // One step per pixel; at scale 2 that is half a sample.
                ptIndex += (1.0 / scaleFactor);

            }/* End of while (ptIndex <= srpEnd) */

            // Gives CreateSRPVisuals the end value it uses for the canvas widths.
            ptIndex = srpStart + ((srpEnd - srpStart) * scaleFactor);

            thisSegmentBorder.Stroke = Brushes.Black;
            thisSegmentBorder.FreezeGeometry();
            srpCanvas.Children.Add(thisSegmentBorder);
            thisSegment.Stroke = GetCurrentElementBrush(elIndex, 255);
            thisSegment.FreezeGeometry();
            srpCanvas.Children.Add(thisSegment);

            // Paints the gradient across the strip area of imgVisual, starting at lOffset and as
            // wide as the drawn samples.
            imgDC.DrawRectangle(brush, null, new Rect(lOffset, bwOffset, (srpEnd - srpStart) * scaleFactor, scanAndBWHeight));

            // Threshold line, placed on the same Y scale as the samples.
            srpCanvas.Children.Add(new Line()
            {
                X1 = lOffset,
                Y1 = srpZeroVal - srpProperties.threshold,
                X2 = (srpEnd - srpStart) * scaleFactor + lOffset,
                Y2 = srpZeroVal - srpProperties.threshold,
                Stroke = Brushes.Black
            });

            srpCanvas.Children.Add(new Line()
            {
                X1 = lOffset,
                Y1 = (srpZeroVal - tcObj.GetSettingV0()),
                X2 = (srpEnd - srpStart) * scaleFactor + lOffset,
                Y2 = (srpZeroVal - tcObj.GetSettingV0()),
                Stroke = Brushes.Black
            });

            srpCanvas.Children.Add(new Line()
            {
                X1 = lOffset,
                Y1 = (srpZeroVal - tcObj.GetSettingV1()),
                X2 = (srpEnd - srpStart) * scaleFactor + lOffset,
                Y2 = (srpZeroVal - tcObj.GetSettingV1()),
                Stroke = Brushes.Black
            });
        }

        /// <summary>
        /// Selects the current profile and recomputes srpStart, srpEnd, srpQZStart and srpQZEnd. If
        /// the profile cannot be selected, the old bounds stay. It reloads the area and profile
        /// properties and finishes with the element cursor on firstEl.
        /// </summary>
        private void SetSRPBounds(bool includeOutsideQZ)
        {
            if (!tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex))
                return;

            int elCount = tcObj.GetSRPElementCount();

            areaProperties = tcObj.GetAreaProperties(currAreaIndex);
            srpProperties = tcObj.GetSRPProperties();

            SetSRPStartEnd(currSrpIndex, includeOutsideQZ);

            tcObj.SetCurrentSRPElementIndex(firstEl);
            elProperties = tcObj.GetSRPElementProperties();
        }

        /// <summary>
        /// srpStart is the first element's left + 1, but at least 32. srpEnd is the right end - 1
        /// of the last element whose right end is positive, but at most numberOfSamples - 32. The
        /// quiet zone span runs from the left zone element's right end minus its requirement to the
        /// right zone element's left end plus its requirement. Example: a left zone element at
        /// 50..150 with requirement 80 gives srpQZStart 70.
        /// </summary>
        private void SetSRPStartEnd(int index, bool includeOutsideQZ)
        {
            int checkSRPIndex = 0;

            tcObj.SetCurrentSRPIndex(currAreaIndex, index);
            tcObj.SetCurrentSRPElementIndex(checkSRPIndex);
            elProperties = tcObj.GetSRPElementProperties();

            // Without element data, all four bounds keep their earlier values.
            if (elProperties == null)
                return;

            srpStart = elProperties.elementLeft + 1;

            if (srpStart < 32)
                srpStart = 32;

            // Skips the elements that lie beyond the left quiet zone to reach the left zone
            // element.
            while (elProperties.isLeftOfLeftQZ == true)
            {
                checkSRPIndex++;
                tcObj.SetCurrentSRPElementIndex(checkSRPIndex);
                elProperties = tcObj.GetSRPElementProperties();
            }

            if (srpProperties.leftQuietZoneRequirement > 0)
            {
                srpQZStart = elProperties.elementRight - srpProperties.leftQuietZoneRequirement;
            }
            else
            {
                srpQZStart = elProperties.elementLeft;
            }

            checkSRPIndex = tcObj.GetSRPElementCount() - 1;
            tcObj.SetCurrentSRPElementIndex(checkSRPIndex);
            elProperties = tcObj.GetSRPElementProperties();

            // Trailing elements whose right end is 0 or less are skipped as empty.
            while (elProperties.elementRight <= 0)
            {
                if (checkSRPIndex == 0)
                    break;

                checkSRPIndex--;
                tcObj.SetCurrentSRPElementIndex(checkSRPIndex);
                elProperties = tcObj.GetSRPElementProperties();
            }

            srpEnd = elProperties.elementRight - 1;

            if (srpEnd > (srpProperties.numberOfSamples - 32))
                srpEnd = srpProperties.numberOfSamples - 32;

            // Walks back over elements beyond the right quiet zone to reach the right zone
            // element.
            while (elProperties.isRightOfRightQZ == true)
            {
                if (checkSRPIndex == 0)
                    break;

                checkSRPIndex--;
                tcObj.SetCurrentSRPElementIndex(checkSRPIndex);
                elProperties = tcObj.GetSRPElementProperties();
            }
    
            if (srpProperties.rightQuietZoneRequirement > 0)
            {
                srpQZEnd = elProperties.elementLeft + srpProperties.rightQuietZoneRequirement;
            }
            else
            {
                srpQZEnd = elProperties.elementRight;
            }

            if (srpQZStart < 32)
                srpQZStart = 32;

            if (srpQZStart > (srpProperties.numberOfSamples - 32))
                srpQZStart = srpProperties.numberOfSamples - 32;

            // index may differ from currSrpIndex, so the current profile is selected again.
            tcObj.SetCurrentSRPIndex(currAreaIndex, currSrpIndex);

            // Without the outside elements, the drawn range is the quiet zone span widened by one
            // sample on each side.
            if (!includeOutsideQZ)
            {
                srpStart = srpQZStart - 1;
                srpEnd = srpQZEnd + 1;
            }
        }

        /// <summary>
        /// Builds the hover text for the element in elProperties and elIndex. The first line gives
        /// the bar maximum or space minimum as a percentage of V0..V1; for example, V0 0, V1 200
        /// and elementMax 50 give 25%. Then come DEF, MOD and Gbar lines and a DEC line. Quiet zone
        /// elements get only quiet zone text, and elements beyond the zones get an empty string.
        /// </summary>
        private String CreateCurrentElementToolTip()
        {
            String toolTip = "";

            if (elProperties.black)
            {
                toolTip += "Bar min: " + Convert.ToString((((elProperties.elementMax - tcObj.GetSettingV0()) * 100) / (tcObj.GetSettingV1() - tcObj.GetSettingV0()))) + "%\n";
            }
            else
            {
                toolTip += "Space Max: " + Convert.ToString((((elProperties.elementMin - tcObj.GetSettingV0()) * 100) / (tcObj.GetSettingV1() - tcObj.GetSettingV0()))) + "%\n";
            }

            int i;
            int grade;
            int paramVal;

            bool first = true;

            TruCheckCoreManaged.SRPParameterTypeManaged gradeType;

            // Walks tcObj's grade list for the current element. Decode, chroma growth and
            // decodability entries are skipped here, because decodability is combined with the
            // edges below.
            for (i = 0; i < tcObj.GetCurrentNumberOfElementGrades(); i++)
            {
                tcObj.SetCurrentGradeParamIndex(i);
                gradeType = tcObj.GetCurrentGradeType();
                paramVal = tcObj.GetCurrentGradeParamValue();
                grade = tcObj.GetCurrentGradeValueGrade();

                switch (gradeType)
                {
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODE:
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_CHROMA_GROWTH:
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODABILITY:
                        continue;
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DEFECTS:
                        {
                            if (first == false)
                                toolTip += "\n";

                            first = false;

                            toolTip += "DEF: ";
                            toolTip += GetLetterGradeFromValue(grade) + " ";
                            toolTip += Convert.ToString(paramVal);
                        };
                        continue;
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_MODULATION:
                        {

                            if (first == false)
                                toolTip += "\n";

                            first = false;

                            toolTip += "MOD: ";
                            toolTip += GetLetterGradeFromValue(grade) + " ";
                            toolTip += Convert.ToString(paramVal);
                        };

                        continue;
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_MIN_REFLECTANCE:
                    case TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_CONTRAST:
                        {
                            if (first == false)
                                toolTip += "\n";

                            first = false;

                            toolTip += "Gbar: ";
                            toolTip += GetLetterGradeFromValue(grade);
                        };
                        continue;
                }
            }

            Edge lEdge = GetEdgeState(elIndex);
            Edge rEdge = GetEdgeState(elIndex + 1);

            tcObj.SetCurrentSRPElementIndex(elIndex);
            grade = tcObj.GetSRPCurrentElementGrade(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODABILITY);
            float score = tcObj.GetSRPCurrentElementGradeVal(TruCheckCoreManaged.SRPParameterTypeManaged.SRPPT_ELEMENT_DECODABILITY);

            // The DEC result is the lowest non-negative grade and score among the element and its
            // two edges, and negative values are ignored. If all three are negative, no DEC line
            // is added.
            if (grade >= 0 && lEdge.grade >= 0)
            {
                grade = Math.Min(grade, lEdge.grade);
                score = Math.Min(score, lEdge.score);
            }
            else if (lEdge.grade >= 0)
            {
                grade = lEdge.grade;
                score = lEdge.score;
            }

            if (grade >= 0 && rEdge.grade >= 0)
            {
                grade = Math.Min(grade, rEdge.grade);
                score = Math.Min(score, rEdge.score);
            }
            else if (rEdge.grade >= 0)
            {
                grade = rEdge.grade;
                score = rEdge.score;
            }

            if (grade >= 0)
            {
                if (first == false)
                    toolTip += "\n";

                toolTip += "DEC: " + GetLetterGradeFromValue(grade) + " " + Convert.ToString(score);

            }

            // For a left quiet zone element the text built above is replaced.
            if (elProperties.isLeftQZ)
            {
                toolTip = "QZ: ";
                if (!srpProperties.leftQuietZonePassed)
                {
                    // Converts the measured size from samples to modules. Example: a requirement
                    // of 10 modules = 80 samples and a measured size of 60 give 7.5 modules.
                    float qzActualSize = srpProperties.leftQuietZoneModuleRequirement * srpProperties.leftQZSize / srpProperties.leftQuietZoneRequirement;
                    
                    toolTip += String.Format("F ({0:F1} modules)", qzActualSize);
                    toolTip += String.Format("\nRequirement is {0:F1} modules", srpProperties.leftQuietZoneModuleRequirement);
                }else
                    toolTip += "A (requirement met)";
            }

            if (elProperties.isRightQZ)
            {
                toolTip = "QZ: ";
                if (!srpProperties.rightQuietZonePassed)
                {
                    float qzActualSize = srpProperties.rightQuietZoneModuleRequirement * srpProperties.rightQZSize / srpProperties.rightQuietZoneRequirement;
                    toolTip += String.Format("F ({0:F1} modules)", qzActualSize);
                    toolTip += String.Format("\nRequirement is {0:F1} modules", srpProperties.rightQuietZoneModuleRequirement);
                }
                else
                    toolTip += "A (requirement met)";
            }

            // A failed center quiet zone is reported as too wide when it is larger than the
            // requirement, and as too narrow otherwise.
            if (elProperties.isCenterQZ == true)
            {
                toolTip = "QZ: ";

                if (srpProperties.centerQuietZonePassed == false)
                {
                    if (srpProperties.centerQZSize > srpProperties.centerQuietZoneRequirement)
                    {
                        float qzActualSize = srpProperties.centerQuietZoneModuleRequirement * srpProperties.centerQZSize / srpProperties.centerQuietZoneRequirement;
                        toolTip += String.Format("F ({0:F1} modules)",qzActualSize);
                        toolTip += String.Format("\nMust not exceed {0:F1} modules", srpProperties.centerQuietZoneModuleRequirement);
                    }
                    else
                    {
                        float qzActualSize = srpProperties.centerQuietZoneModuleRequirement * srpProperties.centerQZSize / srpProperties.centerQuietZoneRequirement;
                        toolTip += String.Format("F ({0:F1} modules)", qzActualSize);
                        toolTip += String.Format("\nRequirement is {0:F1} modules", srpProperties.centerQuietZoneModuleRequirement);
                    }
                }
                else
                    toolTip += "A (requirement met)";
            }

            // Elements beyond the quiet zones get an empty string, which AddBWRects treats as no
            // tooltip.
            if (elProperties.isLeftOfLeftQZ == true || elProperties.isRightOfRightQZ == true)
                toolTip = "";

            return toolTip;
        }

        /// <summary>
        /// The profile and the scan lines both use GetCurrentElementBrush, so both are rebuilt. The
        /// rebuilt lines start un-highlighted, so the current one is marked again.
        /// </summary>
        private void cbColorModulation_Click(object sender, RoutedEventArgs e)
        {
            UpdateSRPImages(currentScaleFactor);
            this.UpdateScanLinesArray();
            this.HighlightCurrentScanLine();
        }

        /// <summary>
        /// Same redraw as the modulation checkbox, run when defect colouring changes.
        /// </summary>
        private void cbColorDefect_Click(object sender, RoutedEventArgs e)
        {
            UpdateSRPImages(currentScaleFactor);
            this.UpdateScanLinesArray();
            this.HighlightCurrentScanLine();
        }

        /// <summary>
        /// Same redraw as the modulation checkbox, run when decodability colouring changes.
        /// </summary>
        private void cbColorDecodability_Click(object sender, RoutedEventArgs e)
        {
            UpdateSRPImages(currentScaleFactor);
            this.UpdateScanLinesArray();
            this.HighlightCurrentScanLine();
        }

        /// <summary>
        /// Hides the edge markers of the hovered overlay and forgets it.
        /// </summary>
        private void bwCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (currentMousedOverElement != null)
            {
                if (currentMousedOverElement.leftEdge != null)
                    currentMousedOverElement.leftEdge.Visibility = Visibility.Hidden;

                if (currentMousedOverElement.rightEdge != null)
                    currentMousedOverElement.rightEdge.Visibility = Visibility.Hidden;

                currentMousedOverElement = null;
            }
        }

        /// <summary>
        /// Hit-tests bwCanvas under the mouse. When the hit is a different overlay, the old
        /// overlay's markers are hidden and the new one's shown. Hits on anything else leave the
        /// current markers as they are.
        /// </summary>
        private void bwCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition((UIElement)sender);

            HitTestResult result = VisualTreeHelper.HitTest(bwCanvas, p);

            if (result != null)
            {
                if (result.VisualHit is SRPColorRectangleOverlay)
                {
                    SRPColorRectangleOverlay rect = result.VisualHit as SRPColorRectangleOverlay;

                    if (currentMousedOverElement != rect)
                    {
                        if (currentMousedOverElement != null)
                        {
                            if (currentMousedOverElement.leftEdge != null)
                                currentMousedOverElement.leftEdge.Visibility = Visibility.Hidden;

                            if (currentMousedOverElement.rightEdge != null)
                                currentMousedOverElement.rightEdge.Visibility = Visibility.Hidden;
                        }

                        if (rect.leftEdge != null)
                            rect.leftEdge.Visibility = Visibility.Visible;

                        if (rect.rightEdge != null)
                            rect.rightEdge.Visibility = Visibility.Visible;

                        currentMousedOverElement = rect;
                    }
                }
            }
        }

        /// <summary>
        /// Pixels per sample used for every redraw.
        /// </summary>
        double currentScaleFactor;
        /// <summary>
        /// Multiplies the scale by change, then caps it so the drawn width stays at most 32500
        /// pixels and keeps it at least 0.1. Example: a 400-sample span with a requested 100 is cut
        /// to 81.25. It returns whether the scale changed, so callers can skip a redraw.
        /// </summary>
        private bool ChangeCurrentScale(double change)
        {
            double oldScale = currentScaleFactor;

            currentScaleFactor *= change;

            if (((srpEnd - srpStart) * currentScaleFactor) > 32500)
                currentScaleFactor = 32500 / (srpEnd - srpStart);

            if (currentScaleFactor < 0.1)
                currentScaleFactor = 0.1;

            return oldScale != currentScaleFactor;
        }

        /// <summary>
        /// Multiplies the scale by 1.5, which widens the drawing. The scroll position is kept as a
        /// fraction of the scrollable width, and 0.5 is used when there is almost nothing to
        /// scroll.
        /// </summary>
        private void btnZoomOutSRP_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeCurrentScale(1.5))
            {
                double offsetLeft;

                if (lowerPaneScrollbar.ScrollableWidth > 1)
                    offsetLeft = lowerPaneScrollbar.HorizontalOffset / lowerPaneScrollbar.ScrollableWidth;
                else
                    offsetLeft = .5;

                UpdateSRPImages(currentScaleFactor);

                // Layout runs first so ScrollableWidth reflects the new canvas width before the
                // offset is applied.
                lowerPaneScrollbar.UpdateLayout();
                lowerPaneScrollbar.ScrollToHorizontalOffset(offsetLeft * lowerPaneScrollbar.ScrollableWidth);
            }
        }

        /// <summary>
        /// Divides the scale by 1.5, keeping the relative scroll position the same way.
        /// </summary>
        private void btnZoomInSRP_Click(object sender, RoutedEventArgs e)
        {
            if (ChangeCurrentScale(1 / 1.5d))
            {
                double offsetLeft;

                if (lowerPaneScrollbar.ScrollableWidth > 1)
                    offsetLeft = lowerPaneScrollbar.HorizontalOffset / lowerPaneScrollbar.ScrollableWidth;
                else
                    offsetLeft = .5;

                UpdateSRPImages(currentScaleFactor);

                lowerPaneScrollbar.UpdateLayout();
                lowerPaneScrollbar.ScrollToHorizontalOffset(offsetLeft * lowerPaneScrollbar.ScrollableWidth);
            }
        }

        /// <summary>
        /// Fits the quiet zone span to the viewer and scrolls so srpQZStart sits at its left edge.
        /// Example: an 800-pixel viewer over a 400-sample span gives scale 2.
        /// </summary>
        private void btnResetSRPZoom_Click(object sender, RoutedEventArgs e)
        {
            SetSRPBounds(true);

            currentScaleFactor = lowerPaneScrollbar.ActualWidth / (srpQZEnd - srpQZStart);
            int wPixels = UpdateSRPImages(currentScaleFactor);

            lowerPaneScrollbar.UpdateLayout();
            if (wPixels > 1)
                lowerPaneScrollbar.ScrollToHorizontalOffset(((srpQZStart - srpStart) * currentScaleFactor) + lOffset);
        }

        private void btnReturntoMain_Click(object sender, RoutedEventArgs e)
        {
            control.SwitchToMainTab();
        }

        /// <summary>
        /// Fits the whole drawn range, outside elements included, to the viewer.
        /// </summary>
        private void btnFitWholeSRP_Click(object sender, RoutedEventArgs e)
        {
            SetSRPBounds(true);

            currentScaleFactor = lowerPaneScrollbar.ActualWidth / (srpEnd - srpStart);
            int wPixels = UpdateSRPImages(currentScaleFactor);

            if (wPixels > 1)
                lowerPaneScrollbar.ScrollToHorizontalOffset(lOffset);
        }

        /// <summary>
        /// State of a rubber-band drag on srpCanvas, which selects a range to zoom into.
        /// </summary>
        private Point mouseDownPos;
        private Rectangle selectionBox;
        private bool srpDragValid;

        /// <summary>
        /// Starts a drag: captures the mouse so moves and the release reach srpCanvas even outside
        /// it, and adds an empty selection box above everything else.
        /// </summary>
        private void srp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownPos = e.GetPosition(srpCanvas);
            srpCanvas.CaptureMouse();

            SolidColorBrush selectionBrushFill = new SolidColorBrush()
            {
                Opacity = 0.1,
                Color = Colors.Blue
            };

            selectionBox = new Rectangle()
            {
                Stroke = Brushes.Blue,
                Fill = selectionBrushFill,
                StrokeThickness = 1.5
            };

            srpCanvas.Children.Add(selectionBox);

            Canvas.SetLeft(selectionBox, mouseDownPos.X);
            Canvas.SetTop(selectionBox, mouseDownPos.Y);

            selectionBox.Width = 0;
            selectionBox.Height = 0;
            selectionBox.Visibility = Visibility.Visible;

            Panel.SetZIndex(selectionBox, 10000);

            srpDragValid = true;
        }

        /// <summary>
        /// Resizes the box to span the press point and the mouse, whichever way the drag goes.
        /// </summary>
        private void srp_MouseMove(object sender, MouseEventArgs e)
        {
            if (srpDragValid)
            {
                Point p = e.GetPosition(srpCanvas);

                Canvas.SetLeft(selectionBox, Math.Min(mouseDownPos.X, p.X));
                selectionBox.Width = Math.Max(mouseDownPos.X, p.X) - Math.Min(mouseDownPos.X, p.X);
                Canvas.SetTop(selectionBox, Math.Min(mouseDownPos.Y, p.Y));
                selectionBox.Height = Math.Max(mouseDownPos.Y, p.Y) - Math.Min(mouseDownPos.Y, p.Y);
            }
        }

        /// <summary>
        /// A drag wider than 2 pixels zooms so that its width fills the viewer, centred on its
        /// middle. Example: release at 312 after a press at 112, scale 2, srpStart 40 and viewer
        /// 800 give middle sample 140 and scale 8, then a scroll to 100 * 8 + 12 - 400 = 412.
        /// </summary>
        private void srp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            srpDragValid = false;
            srpCanvas.ReleaseMouseCapture();

            // The selection box is removed on every release, whether or not a zoom follows.
            srpCanvas.Children.Remove(selectionBox);

            Point p = e.GetPosition(srpCanvas);

            double diff = Math.Abs(mouseDownPos.X - p.X);

            if (diff > 2)
            {
                SetSRPBounds(true);

                // Converts the middle from canvas pixels to a sample position: subtract lOffset,
                // divide by the scale, add srpStart.
                double middle = (mouseDownPos.X + p.X) / 2;
                middle -= lOffset;
                middle /= currentScaleFactor;
                middle += srpStart;

                currentScaleFactor *= lowerPaneScrollbar.ActualWidth / diff;

                // Called with 1 only to apply the width cap and the lower limit to the new scale.
                ChangeCurrentScale(1);
                UpdateSRPImages(currentScaleFactor);

                lowerPaneScrollbar.UpdateLayout();
                lowerPaneScrollbar.ScrollToHorizontalOffset(((middle - srpStart) * currentScaleFactor) + lOffset - (lowerPaneScrollbar.ActualWidth / 2));
            }
        }

        /// <summary>
        /// Fits the quiet zone span to the viewer, draws and scrolls it into place, then applies
        /// localized labels when string resources exist. A zero span keeps the previous scale.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetSRPBounds(true);

            if ((srpQZEnd - srpQZStart) != 0)
                currentScaleFactor = lowerPaneScrollbar.RenderSize.Width / (srpQZEnd - srpQZStart);

            int wPixels = UpdateSRPImages(currentScaleFactor);

            lowerPaneScrollbar.UpdateLayout();
            if (wPixels > 1)
                lowerPaneScrollbar.ScrollToHorizontalOffset(((srpQZStart - srpStart) * currentScaleFactor) + lOffset);

            zoomControl.FitText = control.StringResources == null ? "Fit" : (string)control.StringResources["fit"];


            if (control.StringResources != null)
            {
                lblScan.Text = (string)control.StringResources["scan"];
                lblOf.Text = (string)control.StringResources["of"];
                tiScanProperties.Header = (string)control.StringResources["scanProperties"];
                lblScanGrade.Text = (string)control.StringResources["scanGrade"];
                gbANSIParams.Header = (string)control.StringResources["ansiParameters"];
                lblEdge.Text = (string)control.StringResources["edge"];
                lblMinRefl.Text = (string)control.StringResources["minimumReflectanceAbriv"];
                lblSymbContr.Text = (string)control.StringResources["symContrastAriv"];
                lblMinEC.Text = (string)control.StringResources["minECAbriv"];
                lblModulation.Text = (string)control.StringResources["modulation"];
                lblDefect.Text = (string)control.StringResources["defect"];
                lblDecode.Text = (string)control.StringResources["decode"];
                lblDecodability.Text = (string)control.StringResources["decodability"];
                lblQuietZone.Text = (string)control.StringResources["quietZoneVert"];

                // When the localized edge label equals this value, the vertical labels lose their
                // layout transform and wrap in a 14-pixel column instead.
                if ((string)control.StringResources["edge"] == "エッジ")
                {
                    lblEdge.LayoutTransform = null;
                    lblEdge.MaxWidth = 14;
                    lblEdge.TextWrapping = TextWrapping.Wrap;

                    lblMinRefl.LayoutTransform = null;
                    lblMinRefl.MaxWidth = 14;
                    lblMinRefl.TextWrapping = TextWrapping.Wrap;

                    lblSymbContr.LayoutTransform = null;
                    lblSymbContr.MaxWidth = 14;
                    lblSymbContr.TextWrapping = TextWrapping.Wrap;

                    lblMinEC.LayoutTransform = null;
                    lblMinEC.MaxWidth = 14;
                    lblMinEC.TextWrapping = TextWrapping.Wrap;

                    lblModulation.LayoutTransform = null;
                    lblModulation.MaxWidth = 14;
                    lblModulation.TextWrapping = TextWrapping.Wrap;

                    lblDefect.LayoutTransform = null;
                    lblDefect.MaxWidth = 14;
                    lblDefect.TextWrapping = TextWrapping.Wrap;

                    lblDecode.LayoutTransform = null;
                    lblDecode.MaxWidth = 14;
                    lblDecode.TextWrapping = TextWrapping.Wrap;

                    lblDecodability.LayoutTransform = null;
                    lblDecodability.MaxWidth = 14;
                    lblDecodability.TextWrapping = TextWrapping.Wrap;

                    lblQuietZone.LayoutTransform = null;
                    lblQuietZone.MaxWidth = 14;
                    lblQuietZone.TextWrapping = TextWrapping.Wrap;
                }

                cbColorModulation.Content = (string)control.StringResources["modulation"];
                cbColorDefect.Content = (string)control.StringResources["defect"];
                cbColorDecodability.Content = (string)control.StringResources["decodability"];

                lblOriginalScan.Text = (string)control.StringResources["originalScan"];
                lblNominalModules.Text = (string)control.StringResources["nominalModules"];
                lblThresholdedEdges.Text = (string)control.StringResources["thresholdedEdges"];
                lblScanReflectanceProfile.Text = (string)control.StringResources["scanReflectanceProfile"];

                btnResetSRPZoom.Content = (string)control.StringResources["fit"];
            }
        }
    }
}
