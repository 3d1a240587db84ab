/*
 * Draws two histograms of reflectance-level counts as shapes on canvases in a WPF user control:
 * one for the whole symbol region or captured image, and one for symbol centers, with its bars
 * colored by grade band around a global threshold. A caller assigns histogramData and calls
 * calculateHistogramData, which captures the arrays and sets valuesLoaded. redrawHistogramChart
 * then plots both charts; it is triggered once by LayoutUpdated while isDirty is set, and again on
 * every resize. Plotting the centers chart first fills the mean and boundary fields, then reads
 * them together with leftEdgeOffset when laying out the grade markers and labels. In the
 * non-newGrade path the labels call into managedTruCheckCore, so TCCoreManaged must be set before
 * a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for TruCheckHistogramControl.xaml
    /// </summary>
    public partial class TruCheckHistogramControl : UserControl
    {
        public delegate void updateHistogramDelegate();
        /// <summary>
        /// Pixels kept free below the centers-chart bars for the grade marker row and the
        /// reflectivity labels. calculateABCFailLineLocations also uses this value of 50 as its A/B
        /// percentage factor.
        /// </summary>
        private const int bottomOffset = 50; //Offset where the baseline of the center of symbol histogram starts.
        /// <summary>
        /// Height in pixels of each grade marker label. The D/F boundary calculation also uses this
        /// value of 20 as its percentage factor.
        /// </summary>
        private const int gradeRangeMarkersHeight = 20;
        /// <summary>
        /// Vertical gap in pixels between the bar baseline and the top of the grade marker row.
        /// </summary>
        private const int histogramBarsGradeRangeMarkersSpace = 2;

        //Class variables.
        uint leftEdgeOffset = 29;
        /// <summary>
        /// Used only by drawReflectivityLabels to turn an index into a displayed value when
        /// newGrade is not 1.
        /// </summary>
        TruCheckCoreManaged.TcCoreManaged managedTruCheckCore;
        /// <summary>
        /// The constructor assigns a fresh instance, so ClearHistogram can write its validity flag
        /// before any data arrives. Replacing it takes effect only after calculateHistogramData
        /// runs again.
        /// </summary>
        public TruCheckCoreManaged.DMXVerificationInfoManaged histogramData { get; set; }
        /// <summary>
        /// Array reference captured from histogramData by calculateHistogramData. Bar heights in
        /// the symbol-area chart are read from here.
        /// </summary>
        uint[] symbolHistogramData;
        /// <summary>
        /// Captured only when the symbol was decoded. Otherwise it keeps the previously captured
        /// array, or null.
        /// </summary>
        uint[] centersHistogramData;
        public bool valuesLoaded { get; set; }  //Track if there is data in the cache to graph.
        /// <summary>
        /// Read and cleared by the LayoutUpdated handler, which redraws only while this is true.
        /// </summary>
        public bool isDirty { get; set; }   //Track whether the latest results come before or after the window loading.
        int cacheMax;
        int cacheMin;
        int centersCacheMax;
        int centersCacheMin;
        /// <summary>
        /// Rounded weighted-mean indices of the dark and light classes, filled by the two mean
        /// calculations.
        /// </summary>
        uint symbologyLightMean;
        uint symbologyDarkMean;
        uint centersOfSymbolsLightMean;
        uint centersOfSymbolsDarkMean;
        /// <summary>
        /// Bar indices dividing the grade bands, filled by calculateABCFailLineLocations. The Dark
        /// values lie at or below the global threshold and the Light values at or above it.
        /// </summary>
        int centersOfSymbolsDarkA_B_Boundary;
        int centersOfSymbolsDarkB_C_Boundary;
        int centersOfSymbolsDarkC_D_Boundary;
        int centersOfSymbolsDarkD_F_Boundary;
        int centersOfSymbolsLightF_D_Boundary;
        int centersOfSymbolsLightD_C_Boundary;
        int centersOfSymbolsLightC_B_Boundary;
        int centersOfSymbolsLightB_A_Boundary;

        //ctor
        public TruCheckHistogramControl()
        {
            // Creates the named XAML elements (the two canvases, titles and legends) that every
            // other method draws into.
            InitializeComponent();
            this.histogramData = new TruCheckCoreManaged.DMXVerificationInfoManaged();
            valuesLoaded = false;
            isDirty = true;
        }

        //Give our class the TruCheckCore object.
        internal TruCheckCoreManaged.TcCoreManaged TCCoreManaged
        {
            // Write-only. It holds the core object used for reflectivity conversion in the labels.
            set { this.managedTruCheckCore = value; }   //Should only be called once.
        }
        
        //Retrieve data from shared object.
        public void calculateHistogramData()
        {
            #region Histogram scaling variables.
            // With null or invalid data, the cached arrays and valuesLoaded are left as they were,
            // so the previous chart stays drawable.
            if (this.histogramData != null && histogramData.histogramDataIsValid == true)
            {
                symbolHistogramData = this.histogramData.symbolAreaHistogram;
                if (this.histogramData.symbolDecoded == true)
                {
                    centersHistogramData = this.histogramData.centersHistogram;
                }
                valuesLoaded = true;
            }
            #endregion
        }

        //Clear all histogram data.
        public void ClearHistogram()
        {
            // Removing every child also removes the title elements. The plot methods add them back
            // when they redraw.
            this.centerOfSymbolsHistorgram.Children.Clear();
            this.symbolAreaHistogram.Children.Clear();
            valuesLoaded = false;
            // Resetting the flag makes calculateHistogramData ignore this same object until its
            // producer marks it valid again.
            this.histogramData.histogramDataIsValid = false;
        }

        //Calculate this as the threshold is a predetermined value within the cached values.
        private void calculateSymbologyMean(int minIndex, int maxIndex)
        {
            float total = 0.0f;
            float mean = 0.0f;
            // The dark class runs from minIndex through the threshold inclusive, the light class
            // from threshold+1 through maxIndex inclusive. If a class holds no counts, total is 0
            // and the division yields NaN.
            for (int i = minIndex; i < this.histogramData.globalThreshold + 1; i++)
            {
                total += this.symbolHistogramData[i];
                mean += i * this.symbolHistogramData[i];
            }
            // Weighted mean of indices. For example, counts of 2 at index 10 and 2 at index 12
            // give a total of 4 and a sum of 44, so the mean is 11.
            mean /= total;
            // Adding 0.5 before the uint cast rounds to the nearest index. For example, 37.6
            // becomes 38.
            this.symbologyDarkMean = (uint)(mean + 0.5f);
            total = 0;
            mean = 0;
            for (uint i = this.histogramData.globalThreshold + 1; i <= maxIndex; i++)
            {
                total += this.symbolHistogramData[i];
                mean += i * this.symbolHistogramData[i];
            }
            mean /= total;
            this.symbologyLightMean = (uint)(mean + 0.5f);
        }

        /// <summary>
        /// Calculate this as the threshold is a predetermined value within the cached values.
        /// </summary>
        private void calculateCentersOfSymbolsMean(int minIndex, int maxIndex)
        {
            // Under newGrade the means come ready-made from the data and the histogram is not
            // scanned.
            if (this.histogramData.newGrade == 1)
            {
                this.centersOfSymbolsDarkMean = this.histogramData.darkMean;
                this.centersOfSymbolsLightMean = this.histogramData.lightMean;
            }
            else
            {
                float total = 0.0f;
                float mean = 0.0f;
                // Splits the classes the same way as calculateSymbologyMean: dark is minIndex
                // through the threshold, light is threshold+1 through maxIndex. A class with no
                // counts gives a NaN mean.
                for (int i = minIndex; i < this.histogramData.globalThreshold + 1; i++)
                {

                    total += this.centersHistogramData[i];
                    mean += i * this.centersHistogramData[i];
                }
                mean /= total;
                this.centersOfSymbolsDarkMean = (uint)(mean + 0.5f);
                total = 0;
                mean = 0;
                for (uint i = this.histogramData.globalThreshold + 1; i <= maxIndex; i++)
                {
                    total += this.centersHistogramData[i];
                    mean += i * this.centersHistogramData[i];
                }
                mean /= total;
                this.centersOfSymbolsLightMean = (uint)(mean + 0.5f);
            }
        }

        /// <summary>
        /// This is the mean line. The goal of this algorithm is to take the dark mean and light mean, and assume the dark room index is 0 and the light is 100.
        /// </summary>
        private int percentageForDPMHistogramLabels(int index)
        {
            double mean = 0.0;
            // Linear map where the dark mean gives 0 and the light mean gives 100. For example,
            // with a dark mean of 40 and a light mean of 200, index 120 gives 80/160, which is 50.
            mean = (index - this.centersOfSymbolsDarkMean) / (double)(this.centersOfSymbolsLightMean - this.centersOfSymbolsDarkMean);
            mean *= 100.0;
            // Values below the dark mean clamp to 0. Values above the light mean are not clamped
            // and can exceed 100.
            if (mean < 0)
            {
                mean = 0.0;
            }
            // The cast truncates, so 49.9 is shown as 49.
            return (int)mean;
        }

        /// <summary>
        /// This algorithm detects how far Rmin is from the global threshold, and calculates the same distance from the global threshold. This is for the percentage of the light and dark
        ///  sides leading up to the threshold.
        /// </summary>
        private void calculateABCFailLineLocations()
        {
            // Under newGrade the dark and light means act as Rmin and Rmax. Otherwise the data's
            // rMin and rMax bytes are used.
            byte Rmin;
            byte Rmax;
            if (this.histogramData.newGrade == 1)
            {
                Rmin = (byte)this.histogramData.darkMean;
                Rmax = (byte)this.histogramData.lightMean;
            }
            else
            {
                Rmin = this.histogramData.rMin;
                Rmax = this.histogramData.rMax;
            }

            //Dark to light. A/B boundary.
            this.centersOfSymbolsDarkA_B_Boundary = 100 * (int)this.histogramData.globalThreshold;
            // Each dark boundary equals the threshold minus p percent of (threshold - Rmin), with
            // p = 50, 40, 30 and 20, and integer division truncates. For example, with a threshold
            // of 100 and Rmin of 20, A/B = (10000 - 50*80)/100 = 60, B/C = 68, C/D = 76 and D/F =
            // 84.
            this.centersOfSymbolsDarkA_B_Boundary -= bottomOffset * ((int)this.histogramData.globalThreshold - Rmin);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsDarkA_B_Boundary /= 100;

            //B/C boundary.
            this.centersOfSymbolsDarkB_C_Boundary = 100 * (int)this.histogramData.globalThreshold;
            // 40 percent of the dark span. With the example above this gives 68.
            this.centersOfSymbolsDarkB_C_Boundary -= 40 * ((int)this.histogramData.globalThreshold - Rmin);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsDarkB_C_Boundary /= 100;

            //C/D boundary.
            this.centersOfSymbolsDarkC_D_Boundary = 100 * (int)this.histogramData.globalThreshold;
            // 30 percent of the dark span. With the example above this gives 76.
            this.centersOfSymbolsDarkC_D_Boundary -= 30 * ((int)this.histogramData.globalThreshold - Rmin);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsDarkC_D_Boundary /= 100;

            //D/F boundary.
            this.centersOfSymbolsDarkD_F_Boundary = 100 * (int)this.histogramData.globalThreshold;
            // 20 percent of the dark span gives the boundary nearest the threshold: 84 in the
            // example.
            this.centersOfSymbolsDarkD_F_Boundary -= gradeRangeMarkersHeight * ((int)this.histogramData.globalThreshold - Rmin);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsDarkD_F_Boundary /= 100;

            //Light to dark. B/A boundary.
            this.centersOfSymbolsLightB_A_Boundary = 100 * (int)this.histogramData.globalThreshold;
            // The light side mirrors this upward: the threshold plus p percent of (Rmax -
            // threshold). With a threshold of 100 and Rmax of 220, B/A = 160, C/B = 148, D/C = 136
            // and F/D = 124.
            this.centersOfSymbolsLightB_A_Boundary += bottomOffset * (Rmax - (int)this.histogramData.globalThreshold);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsLightB_A_Boundary /= 100;

            //C/B boundary.
            this.centersOfSymbolsLightC_B_Boundary = 100 * (int)this.histogramData.globalThreshold;
            this.centersOfSymbolsLightC_B_Boundary += 40 * (Rmax - (int)this.histogramData.globalThreshold);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsLightC_B_Boundary /= 100;

            //D/C boundary.
            this.centersOfSymbolsLightD_C_Boundary = 100 * (int)this.histogramData.globalThreshold;
            this.centersOfSymbolsLightD_C_Boundary += 30 * (Rmax - (int)this.histogramData.globalThreshold);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsLightD_C_Boundary /= 100;

            //F/D boundary.
            this.centersOfSymbolsLightF_D_Boundary = 100 * (int)this.histogramData.globalThreshold;
            this.centersOfSymbolsLightF_D_Boundary += gradeRangeMarkersHeight * (Rmax - (int)this.histogramData.globalThreshold);        //Multiply the bars percentages for the size difference.
            this.centersOfSymbolsLightF_D_Boundary /= 100;
        }

        //Plot data on the canvas panel
        public void plotSymbolAreaHistogramData()
        {
            // Nothing is cleared or drawn until calculateHistogramData has accepted data.
            if (this.valuesLoaded != true)
            {
                return;
            }

            uint[] cache = symbolHistogramData;

            //Initilize variables.
            this.symbolAreaHistogram.Children.Clear();//we need to remove the image we previously added to the container
            // The title is re-added right after clearing so it survives each redraw.
            this.symbolAreaHistogram.Children.Add(symbolAreaTitle);
            
            int min = 0;
            int max = 0xFF;

            #region Histogram scaling variables.
            //Step through the array and find the positions of the first and last non-zero indices.  This gives us the min and max indices.
            for (; histogramData.symbolAreaHistogram[min] == 0; min++) { }
            // Min and max are found by scanning the live histogramData array, while bar heights
            // below read the cached array captured by calculateHistogramData.
            for (; histogramData.symbolAreaHistogram[max] == 0; max--) { }

            // Only tallestBar feeds the vertical scale below.
            int tallestBar = 0;
            int shortestBar = 0xFF;

            //Find the tallest bar in the cache.
            foreach (uint value in cache)
            {
                if (value > tallestBar)
                {
                    tallestBar = (int)value;
                }
            }
            //Find the shortest bar in the cache.
            foreach (uint value in cache)
            {
                if (value < shortestBar)
                {
                    shortestBar = (int)value;
                }
            }

            cacheMax = max;
            cacheMin = min;

            #endregion

            #region Calculations for histogram
            // Fills symbologyDarkMean and symbologyLightMean from the visible index range.
            calculateSymbologyMean(min, max);
            #endregion

            // Scales so the tallest bar reaches 85% of the canvas height. For example, a 400 px
            // canvas and a tallest count of 2000 give 0.17 px per count.
            float multiplier = (float)(this.symbolAreaHistogram.ActualHeight * 0.85) / tallestBar;

            #region Display histogram.
            //Draw in the histogram.  Get leftmost bar placement first.
            double xPosBarStart;
            // Slot width computed from the centers canvas width, with room for four extra slots
            // and a factor of 1.65. For example, a width of 660 with min 20 and max 116 gives
            // 660/(100*1.65) = 4 px.
            xPosBarStart = this.centerOfSymbolsHistorgram.ActualWidth / ((max - min + 4)*1.65);
            int symbolWidth = max - min;
            // Centers a span of 1.5 slot widths per index. With the example above: (660 -
            // 1.5*96*4)/2 = 42 px. The plot methods set this shared field, and the marker helpers
            // read it.
            leftEdgeOffset = (uint)((this.centerOfSymbolsHistorgram.ActualWidth - (symbolWidth * xPosBarStart + 0.5 * symbolWidth * xPosBarStart)) / 2) ;
            for (int x = min; x <= max; x++)
            {
                Thickness barMargin = new Thickness();
                Rectangle bar = new Rectangle();
                bar.Tag = x;
                this.symbolAreaHistogram.Children.Add(bar);

                bar.Height = cache[x] * multiplier;
                // The symbol-area chart sizes its own bars from its own canvas width, so they can
                // differ from the slot width used for leftEdgeOffset.
                bar.Width = (this.symbolAreaHistogram.ActualWidth - leftEdgeOffset) / ((max - min) * 1.65);

                // Bars sit at a pitch of 1.5 bar widths, starting three widths in from
                // leftEdgeOffset. Index min is placed at 3 widths plus the offset.
                barMargin.Left = (x - min + 3) * bar.Width + 0.5 * (x - min) * bar.Width + leftEdgeOffset;
                barMargin.Right = 0;
                barMargin.Bottom = this.symbolAreaHistogram.ActualHeight - 10;
                // A top margin of the canvas height minus the bar height makes every bar grow
                // upward from the canvas's bottom edge.
                barMargin.Top = this.symbolAreaHistogram.ActualHeight - bar.Height;
                bar.Margin = barMargin;
                bar.Fill = new SolidColorBrush(Color.FromRgb(224, 224, 224));
                // The bar at the global threshold index is painted orange instead of grey.
                if (x == this.histogramData.globalThreshold)
                {
                    bar.Fill = new SolidColorBrush(Color.FromRgb(255, 165, 0));
                }
            }
             #endregion
        }

        //Plot data on the canvas panel.
        public void plotCentersOfSymbolHistogramData()
        {
            if (this.valuesLoaded != true)
            {
                return;
            }

             #region Draw in the background.
            // The same dark background is used for the label backgrounds, so the labels blend into
            // the chart.
            this.centerOfSymbolsHistorgram.Background = new SolidColorBrush(Color.FromRgb(47, 37, 47));
            #endregion

            #region Plot data bars.
            uint[] cache = centersHistogramData;

            //Initilize variables.
            this.centerOfSymbolsHistorgram.Children.Clear();//we need to remove the image we previously added to the container
            this.centerOfSymbolsHistorgram.Children.Add(centerOfSymbolsTitle);

            int min = 0;
            int max = 0xFF;

            #region Histogram scaling variables.
            //Step through the array and find the positions of the first and last non-zero indices.  This gives us the min and max indices.
            for (; histogramData.centersHistogram[min] == 0; min++) { }
            // Same first and last non-zero scan as the symbol-area chart, applied to the centers
            // histogram.
            for (; histogramData.centersHistogram[max] == 0; max--) { }

            int tallestBar = 0;
            int shortestBar = 0xFF;

            //first find the tallest bar in our caches.
            foreach (uint value in cache)
            {
                if (value > tallestBar)
                {
                    tallestBar = (int)value;
                }
            }

            foreach (uint value in cache)
            {
                if (value < shortestBar)
                {
                    shortestBar = (int)value;
                }
            }

            centersCacheMax = max;
            centersCacheMin = min;
            #endregion

            #region Calculations for histogram
            // Means first, then the boundaries: calculateABCFailLineLocations fills the fields
            // that the coloring and markers below depend on.
            calculateCentersOfSymbolsMean(min, max);
            calculateABCFailLineLocations();
            #endregion

            // Bars use 75% of the height left above the bottom strip. A canvas shorter than
            // bottomOffset would give a negative scale, so it is clamped to zero.
            float multiplier = (float)((this.centerOfSymbolsHistorgram.ActualHeight - bottomOffset) * 0.75) / tallestBar;
            if (multiplier < 0.0)
            {
                multiplier = 0.0f;
            }
            #region Display histogram.
            
            //Draw in the histogram.  Get leftmost bar placement first.
            double xPosBarStart;
            xPosBarStart = this.centerOfSymbolsHistorgram.ActualWidth / ((max - min + 4)*1.65);
            int symbolWidth = max - min;
            leftEdgeOffset = (uint)((this.centerOfSymbolsHistorgram.ActualWidth - (symbolWidth * xPosBarStart + 0.5 * symbolWidth * xPosBarStart)) / 2);
            for (int x = min; x <= max; x++)
            {
                Thickness barMargin = new Thickness();
                Rectangle bar = new Rectangle();
                bar.Tag = x;
                this.centerOfSymbolsHistorgram.Children.Add(bar);

                bar.Height = cache[x] * multiplier;
                // Each bar is exactly one slot wide, leaving a half-slot gap before the next bar
                // at the 1.5-slot pitch.
                bar.Width = xPosBarStart;

                barMargin.Left = (x - min) * bar.Width + 0.5 * (x - min) * bar.Width + leftEdgeOffset;
                barMargin.Right = 0;
                barMargin.Bottom = this.centerOfSymbolsHistorgram.ActualHeight - bottomOffset;
                // The baseline is bottomOffset px above the canvas bottom, leaving the strip below
                // for markers and labels.
                barMargin.Top = this.centerOfSymbolsHistorgram.ActualHeight - bottomOffset - bar.Height;
                if (x == this.histogramData.globalThreshold)
                {
                    // The threshold bar is removed, and a dashed line is drawn in its place at the
                    // middle of its slot.
                    this.centerOfSymbolsHistorgram.Children.Remove(bar);

                    barMargin.Left += (bar.Width / 2);
                    //The global threshold is special in this code. We draw a line, not a bar. This is a wall between charted bars.
                    Line threshold = new Line();
                    // The line is half a bar width thick, capped at 2 px.
                    threshold.StrokeThickness = (bar.Width / 2 >= 2 ? 2 : bar.Width / 2);
                    threshold.X1 = barMargin.Left;
                    threshold.X2 = barMargin.Left;
                    // The line runs from 8 px above the canvas bottom, through the marker row, to
                    // 20 px above the bar baseline.
                    threshold.Y1 = this.centerOfSymbolsHistorgram.ActualHeight - 8;
                    threshold.Y2 = this.centerOfSymbolsHistorgram.ActualHeight - bottomOffset - gradeRangeMarkersHeight;
                    DoubleCollection dc = new DoubleCollection(2);
                    // Dash and gap entries are multiples of the stroke thickness, so each dash and
                    // each gap is about thickness squared pixels long.
                    dc.Add(Math.Round(threshold.StrokeThickness));
                    dc.Add(Math.Round(threshold.StrokeThickness));
                    barMargin.Top = threshold.Y2;
                    threshold.StrokeDashArray = dc;
                    threshold.Stroke = new SolidColorBrush(Color.FromRgb(255, 165, 0));
                    this.centerOfSymbolsHistorgram.Children.Add(threshold);

                    //Most importantly, we draw the global threshold words on top of this line.
                    TextBlock globalThresholdLabel = new TextBlock();
                    this.centerOfSymbolsHistorgram.Children.Add(globalThresholdLabel);
                    globalThresholdLabel.Text = String.Format("Global\nThreshold");
                    globalThresholdLabel.Background = new SolidColorBrush(Color.FromRgb(47, 37, 47));
                    globalThresholdLabel.Foreground = new SolidColorBrush(Color.FromRgb(255, 165, 0));
                    globalThresholdLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    globalThresholdLabel.TextAlignment = TextAlignment.Center;
                    globalThresholdLabel.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                    globalThresholdLabel.LineHeight = 11;
                    globalThresholdLabel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    globalThresholdLabel.FontWeight = System.Windows.FontWeights.SemiBold;
                    globalThresholdLabel.FontSize = 10;
                    globalThresholdLabel.Padding = new Thickness(1, 0, 1, 0);

                    // Forces measurement so ActualWidth and ActualHeight reflect the text before
                    // the label is centered.
                    globalThresholdLabel.UpdateLayout();
                    Thickness Margin = new Thickness();
                    // Centers the label horizontally on the line's midpoint.
                    Margin.Left = threshold.X1 + (threshold.StrokeThickness / 2) - globalThresholdLabel.ActualWidth / 2;
                    Margin.Right = 0;
                    Margin.Bottom = 0;
                    Margin.Top = 0;
                    // Centers the label vertically in the strip below the marker row: (50 - 20 - 2
                    // - height)/2. For example, a label 22 px tall sits 3 px above the bottom.
                    Canvas.SetBottom(globalThresholdLabel, (bottomOffset - gradeRangeMarkersHeight - histogramBarsGradeRangeMarkersSpace - globalThresholdLabel.ActualHeight) / 2);
                    globalThresholdLabel.Margin = Margin;
                    
                    continue;   //Don't do anything other to the bars.
                }
                else if (x > this.centersOfSymbolsDarkD_F_Boundary && x < this.centersOfSymbolsLightF_D_Boundary)
                {
                    // Strictly between the two boundaries nearest the threshold. With boundaries
                    // of 84 and 124, indices 85 to 123, apart from the threshold itself, are red.
                    bar.Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));       //Failing bar
                }
                else if ((x > this.centersOfSymbolsDarkC_D_Boundary && x <= this.centersOfSymbolsDarkD_F_Boundary) ||
                    (x >= this.centersOfSymbolsLightF_D_Boundary && x < this.centersOfSymbolsLightD_C_Boundary))
                {
                    // D band: indices 77 to 84 on the dark side and 124 to 135 on the light side
                    // in the running example.
                    bar.Fill = new SolidColorBrush(Color.FromRgb(255, 64, 96));     //D grade bar
                }
                else if ((x > this.centersOfSymbolsDarkB_C_Boundary && x <= this.centersOfSymbolsDarkC_D_Boundary) ||
                    (x >= this.centersOfSymbolsLightD_C_Boundary && x < this.centersOfSymbolsLightC_B_Boundary))
                {
                    // Under newGrade the C band is painted with the B green, matching the merged B
                    // marker drawn below.
                    bar.Fill = (this.histogramData.newGrade == 1 ? new SolidColorBrush(Color.FromRgb(137, 226, 50)) : new SolidColorBrush(Color.FromRgb(255, 255, 0)));//C grade bar
                }
                else if ((x > this.centersOfSymbolsDarkA_B_Boundary && x <= this.centersOfSymbolsDarkB_C_Boundary) ||
                    (x >= this.centersOfSymbolsLightC_B_Boundary && x < this.centersOfSymbolsLightB_A_Boundary))
                {
                    // B band: indices 61 to 68 and 148 to 159 in the example. Anything further out
                    // falls through to the A green.
                    bar.Fill = new SolidColorBrush(Color.FromRgb(137, 226, 50));     //B grade bar
                }
                else
                {
                    bar.Fill = new SolidColorBrush(Color.FromRgb(0, 175, 0));       //A grade bar
                }
                bar.Margin = barMargin;
            }
             #endregion
            #endregion

            #region "Grade range markers
            byte Rmin;
            byte Rmax;

            if (this.histogramData.newGrade == 1)
            {
                // These end values only position the outer labels. In the non-newGrade case they
                // are the first and last populated indices, not the data's rMin and rMax used for
                // the boundaries.
                Rmin = (byte)this.histogramData.darkMean;
                Rmax = (byte)this.histogramData.lightMean;
            }
            else
            {
                Rmin = (byte)min;
                Rmax = (byte)max;
            }

            Label rMinLabel = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMinLabel);
            // drawReflectivityLabels moves dark-side indices one slot right, so passing Rmin - 1
            // places this label before Rmin's slot, while its text is computed from Rmin - 1.
            drawReflectivityLabels(ref rMinLabel, Rmin - 1, xPosBarStart, min);

            #region "Dark grade values
            #region "A grade values
            Label rangeA = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeA);
            // The markers are added left to right as alternating range rectangles and boundary
            // labels. Each rectangle covers exactly the bars painted in the matching color.
            drawRangeRectangle(ref rangeA, min, this.centersOfSymbolsDarkA_B_Boundary, xPosBarStart, min, max, "A", Color.FromRgb(19, 210, 50));

            Label rMidALabel1 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidALabel1);
            drawReflectivityLabels(ref rMidALabel1, this.centersOfSymbolsDarkA_B_Boundary, xPosBarStart, min);
            #endregion

            // Under newGrade the B and C bands merge into one B marker from A/B to C/D, with no
            // B/C label.
            if (this.histogramData.newGrade != 1)
            {
                Label rangeB = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeB);
                drawRangeRectangle(ref rangeB, this.centersOfSymbolsDarkA_B_Boundary, this.centersOfSymbolsDarkB_C_Boundary, xPosBarStart, min, max, "B", Color.FromRgb(137, 226, 50));

                Label rMidLabel2 = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rMidLabel2);
                drawReflectivityLabels(ref rMidLabel2, this.centersOfSymbolsDarkB_C_Boundary, xPosBarStart, min);

                Label rangeC = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeC);
                drawRangeRectangle(ref rangeC, this.centersOfSymbolsDarkB_C_Boundary, this.centersOfSymbolsDarkC_D_Boundary, xPosBarStart, min, max, "C", Color.FromRgb(255, 255, 0));
            }
            else
            {
                Label rangeC = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeC);
                drawRangeRectangle(ref rangeC, this.centersOfSymbolsDarkA_B_Boundary, this.centersOfSymbolsDarkC_D_Boundary, xPosBarStart, min, max, "B", Color.FromRgb(137, 226, 50));
            }

            Label rMidLabel3 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidLabel3);
            drawReflectivityLabels(ref rMidLabel3, this.centersOfSymbolsDarkC_D_Boundary, xPosBarStart, min);

            Label rangeD = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeD);
            drawRangeRectangle(ref rangeD, this.centersOfSymbolsDarkC_D_Boundary, this.centersOfSymbolsDarkD_F_Boundary, xPosBarStart, min, max, "D", Color.FromRgb(255, 64, 96));

            Label rMidLabel4 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidLabel4);
            drawReflectivityLabels(ref rMidLabel4, this.centersOfSymbolsDarkD_F_Boundary, xPosBarStart, min);

            Label rangeF1 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeF1);
            // The dark F band ends at the threshold, and the light F band below starts at it, so
            // the two meet under the dashed line.
            drawRangeRectangle(ref rangeF1, this.centersOfSymbolsDarkD_F_Boundary, (int)this.histogramData.globalThreshold, xPosBarStart, min, max, "F", Color.FromRgb(255, 50, 50));
            #endregion "Dark grade values

            #region "Light grade values
            Label rangeF2 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeF2);
            drawRangeRectangle(ref rangeF2, (int)this.histogramData.globalThreshold, this.centersOfSymbolsLightF_D_Boundary, xPosBarStart, min, max, "F", Color.FromRgb(255, 50, 50));

            Label rMidLabelF = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidLabelF);
            drawReflectivityLabels(ref rMidLabelF, this.centersOfSymbolsLightF_D_Boundary, xPosBarStart, min);

            Label rangeD1 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeD1);
            drawRangeRectangle(ref rangeD1, this.centersOfSymbolsLightF_D_Boundary, this.centersOfSymbolsLightD_C_Boundary, xPosBarStart, min, max, "D", Color.FromRgb(255, 64, 96));

            Label rMidLabelD = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidLabelD);
            drawReflectivityLabels(ref rMidLabelD, this.centersOfSymbolsLightD_C_Boundary, xPosBarStart, min);

            if (this.histogramData.newGrade != 1)
            {
                Label rangeC2 = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeC2);
                drawRangeRectangle(ref rangeC2, this.centersOfSymbolsLightD_C_Boundary, this.centersOfSymbolsLightC_B_Boundary, xPosBarStart, min, max, "C", Color.FromRgb(255, 255, 0));

                Label rMidLabelC = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rMidLabelC);
                drawReflectivityLabels(ref rMidLabelC, this.centersOfSymbolsLightC_B_Boundary, xPosBarStart, min);

                Label rangeB2 = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeB2);
                drawRangeRectangle(ref rangeB2, this.centersOfSymbolsLightC_B_Boundary, this.centersOfSymbolsLightB_A_Boundary, xPosBarStart, min, max, "B", Color.FromRgb(137, 226, 50));
            }
            else
            {
                Label rangeB2 = new Label();
                this.centerOfSymbolsHistorgram.Children.Add(rangeB2);
                drawRangeRectangle(ref rangeB2, this.centersOfSymbolsLightD_C_Boundary, this.centersOfSymbolsLightB_A_Boundary, xPosBarStart, min, max, "B", Color.FromRgb(137, 226, 50));
            }

            Label rMidLabelB = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMidLabelB);
            drawReflectivityLabels(ref rMidLabelB, this.centersOfSymbolsLightB_A_Boundary, xPosBarStart, min);

            Label rangeA2 = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rangeA2);
            // The outermost A band runs to the last populated index.
            drawRangeRectangle(ref rangeA2, this.centersOfSymbolsLightB_A_Boundary, max, xPosBarStart, min, max, "A", Color.FromRgb(19, 210, 50));

            Label rMaxLabel = new Label();
            this.centerOfSymbolsHistorgram.Children.Add(rMaxLabel);
            // max + 1 lies above the threshold, so it is not shifted and the label sits just right
            // of the last bar.
            drawReflectivityLabels(ref rMaxLabel, this.histogramData.newGrade == 1 ? Rmax : max + 1, xPosBarStart, min);
            #endregion "Light grade values

            #endregion "Grade range markers
        }

        /// <summary>
        /// Converts boundary indices into a colored label spanning bars leftIndex through
        /// rightIndex - 1 after the offsets below. The x math matches the bar layout of
        /// plotCentersOfSymbolHistogramData.
        /// </summary>
        private void drawRangeRectangle(ref Label rangeRectangle, int leftIndex, int rightIndex, double rectWidth, int minIndex, int maxIndex, string gradeString, Color backgroundColor)
        {
            bool isMin = false;
            if (leftIndex == minIndex)
            {
                isMin = true;
            }
            bool isMax = false;
            if (rightIndex == maxIndex)
            {
                isMax = true;
            }
            // A dark-side left boundary moves one index right, because that boundary bar belongs
            // to the band on its left. The first band and light-side boundaries stay put.
            int leftOffset = ((isMin || leftIndex > this.histogramData.globalThreshold) ? 0 : 1);
            // The right index moves one right on the dark side, and also for the last band, so
            // that band's bar is included. Light-side boundaries and the threshold stay put. For
            // example, dark A runs 20 to 60 and becomes 20 to 61, covering bars 20 to 60.
            int rightOffset = ((!isMax && rightIndex > this.histogramData.globalThreshold) || rightIndex == this.histogramData.globalThreshold ? 0 : 1);
            leftIndex += leftOffset;
            rightIndex += rightOffset;
            Thickness Margin = new Thickness();
            rangeRectangle.Height = gradeRangeMarkersHeight;
            int leftOrRightMargin = 1;
            // Starts at the left edge of bar leftIndex: 1.5 slot widths per index from min, plus
            // leftEdgeOffset.
            Margin.Left = (leftIndex - minIndex) * rectWidth + 0.5 * (leftIndex - minIndex) * rectWidth + leftEdgeOffset;
            Margin.Right = 0;
            Margin.Bottom = bottomOffset - gradeRangeMarkersHeight - histogramBarsGradeRangeMarkersSpace;
            // Places the marker row from canvas height - 48 to canvas height - 28, directly under
            // the bar baseline at canvas height - 50, separated by the 2 px gap.
            Margin.Top = this.centerOfSymbolsHistorgram.ActualHeight - rangeRectangle.Height - (bottomOffset - gradeRangeMarkersHeight - histogramBarsGradeRangeMarkersSpace);
            // The right edge is the start of slot rightIndex minus the half-slot gap, which is the
            // right edge of bar rightIndex - 1.
            rangeRectangle.Width = (rightIndex - minIndex) * rectWidth + 0.5 * (rightIndex - minIndex) * rectWidth + leftEdgeOffset - leftOrRightMargin * 0.5 * rectWidth - Margin.Left;
            rangeRectangle.Margin = Margin;
            rangeRectangle.Background = new SolidColorBrush(backgroundColor);
            rangeRectangle.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            rangeRectangle.Content = gradeString;
            rangeRectangle.FontFamily = new FontFamily("Segoe UI");
            rangeRectangle.FontWeight = System.Windows.FontWeights.Bold;
            rangeRectangle.FontSize = 12;
            rangeRectangle.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            rangeRectangle.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            rangeRectangle.Padding = new Thickness(0.5);
        }

        private void drawReflectivityLabels(ref Label reflectivityLabel, int index, double rectWidth, int minIndex)
        {
            // Shifts dark-side indices by one, so the label sits at the same boundary where
            // drawRangeRectangle splits the bands.
            int visibleIndex = (index < this.histogramData.globalThreshold ? index + 1 : index);
            reflectivityLabel.Background = new SolidColorBrush(Color.FromRgb(47, 37, 47));
            reflectivityLabel.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            reflectivityLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            reflectivityLabel.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            reflectivityLabel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            reflectivityLabel.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            if (this.histogramData.newGrade == 1)
            {
                // Under newGrade the text is the 0 to 100 position between the dark and light
                // means. Otherwise it is the core's conversion divided by 10 and rounded. Both use
                // the unshifted index.
                reflectivityLabel.Content = string.Format("{0}", percentageForDPMHistogramLabels(index));
            }
            else
            {
                reflectivityLabel.Content = string.Format("{0}", Math.Round(this.managedTruCheckCore.GetAdToRefl(index) / 10.0));
            }
            reflectivityLabel.FontWeight = System.Windows.FontWeights.SemiBold;
            reflectivityLabel.FontSize = 10;
            reflectivityLabel.Padding = new Thickness(1, -1, 1, -1);
            // Measures the label so its ActualWidth can center it below.
            reflectivityLabel.UpdateLayout();
            Thickness Margin = new Thickness();
            // 1.5 slot widths per index minus a quarter slot is the middle of the gap before slot
            // visibleIndex, where adjacent range rectangles meet.
            Margin.Left = (visibleIndex - minIndex) * rectWidth + (0.5 * (visibleIndex - minIndex - 0.5) * rectWidth) + leftEdgeOffset - reflectivityLabel.ActualWidth / 2;
            Margin.Right = 0;
            Margin.Bottom = 0;
            Margin.Top = 0;
            // Vertically centered in the strip below the marker row, like the threshold label.
            Canvas.SetBottom(reflectivityLabel, (bottomOffset - gradeRangeMarkersHeight - histogramBarsGradeRangeMarkersSpace - reflectivityLabel.ActualHeight) / 2);
            reflectivityLabel.Margin = Margin;

            Path line = new Path();
            // A vertical tick from the label's center up to canvas height - 38, the middle of the
            // marker row, to mark the boundary.
            Point p = new Point((visibleIndex - minIndex) * rectWidth + (0.5 * (visibleIndex - minIndex - 0.5) * rectWidth) + leftEdgeOffset, this.centerOfSymbolsHistorgram.ActualHeight - (Canvas.GetBottom(reflectivityLabel) + reflectivityLabel.ActualHeight / 2));
            Point p1 = new Point((visibleIndex - minIndex) * rectWidth + (0.5 * (visibleIndex - minIndex - 0.5) * rectWidth) + leftEdgeOffset, this.centerOfSymbolsHistorgram.ActualHeight - 38);
            line.Data = new LineGeometry(p, p1);
            line.Stroke = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            this.centerOfSymbolsHistorgram.Children.Add(line);
            // One Z-level below the label, so the label covers the lower end of the tick.
            Panel.SetZIndex(line, Panel.GetZIndex(reflectivityLabel) - 1);
            line.StrokeThickness = rectWidth * 0.25;
        }

        #region Event handlers
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often. isDirty limits this to one redraw after loading, until
            // something sets isDirty again.
            if (this.IsLoaded && isDirty)
            {
                redrawHistogramChart();
                isDirty = false;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize redraws, because all positions are computed from the canvases' actual
            // sizes.
            redrawHistogramChart();
        }

        public void redrawHistogramChart()
        {
            #region Header values drawing.
            try
            {
                this.UpdateLayout();    //This is needed, C# doesn't update according to the XAML until some asynchronous actions complete.
                #region Set visibility of labels and files.
                // Legends are hidden and each canvas spans two grid columns on every redraw.
                globalHistogramLegend.Visibility = System.Windows.Visibility.Collapsed;
                centersOfSymbolsLegend.Visibility = System.Windows.Visibility.Collapsed;

                System.Windows.Controls.Grid.SetColumnSpan(symbolAreaHistogram, 2);
                System.Windows.Controls.Grid.SetColumnSpan(centerOfSymbolsHistorgram, 2);
                #endregion

                // Without data only the titles are positioned. When the symbol was not decoded,
                // the centers chart is neither redrawn nor cleared.
                if (this.valuesLoaded == true)
                {
                    plotSymbolAreaHistogramData();
                    if (this.histogramData.symbolDecoded == true)
                    {
                        plotCentersOfSymbolHistogramData();
                        this.symbolAreaTitle.Content = "Histogram of Whole Symbol Region";
                    }
                    else
                    {
                        this.symbolAreaTitle.Content = "Histogram of Captured Image";
                    }
                    symbolAreaTitle.UpdateLayout();
                }

                // The title band takes 15% of the canvas height, with the font at half of that and
                // at least 8. For example, a 300 px canvas gives a 45 px band and a 22.5 pt font.
                double titleSectionSize = (double)centerOfSymbolsHistorgram.ActualHeight*0.15;

                centerOfSymbolsTitle.FontSize = titleSectionSize / 2;
                if (centerOfSymbolsTitle.FontSize<8) centerOfSymbolsTitle.FontSize=8;
                centerOfSymbolsTitle.UpdateLayout();

                Canvas.SetLeft(centerOfSymbolsTitle, (centerOfSymbolsHistorgram.ActualWidth / 2) - (centerOfSymbolsTitle.ActualWidth / 2));
                Canvas.SetTop(centerOfSymbolsTitle, ((titleSectionSize - centerOfSymbolsTitle.ActualHeight) / 2));

                titleSectionSize = (double)symbolAreaHistogram.ActualHeight * 0.15;

                symbolAreaTitle.FontSize = titleSectionSize / 2;
                if (symbolAreaTitle.FontSize < 8) symbolAreaTitle.FontSize = 8;
                symbolAreaTitle.UpdateLayout();

                Canvas.SetLeft(symbolAreaTitle, (symbolAreaHistogram.ActualWidth / 2) - (symbolAreaTitle.ActualWidth / 2));
                Canvas.SetTop(symbolAreaTitle, ((titleSectionSize - symbolAreaTitle.ActualHeight) / 2));

                // The control cannot shrink narrower than the symbol-area title or shorter than
                // 320 px.
                this.MinWidth = symbolAreaTitle.ActualWidth;
                this.MinHeight = 320;

                Window win = Window.GetWindow(this);
                if (!ReferenceEquals(null, win))
                {
                    // Adds the window's non-client and surrounding space, so the window's minimum
                    // size keeps the control at its own minimum.
                    double heightOffset = win.ActualHeight - this.ActualHeight;
                    double widthOffset = win.ActualWidth - this.ActualWidth;
                    win.MinWidth = this.MinWidth + widthOffset;
                    win.MinHeight = this.MinHeight + heightOffset;
                }
            }
            catch (Exception e)
            {
                // Any exception during drawing is only written to the console, so the chart can be
                // left partly drawn.
                System.Console.WriteLine("Exception was: " + e.Message);
            }
            #endregion
        }
        #endregion
    }
}
