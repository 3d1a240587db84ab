/*
 * Shows bar code grade results as a grid of colored letters: an average row giving each
 * parameter's letter and numeric value, and below it one row per scan. UpdateLetterGrid drives the
 * work; it first calls ClearGrid(0) to blank the averages and remove the previous boxes, then
 * reads area 0 from the core object, fills the average row, and builds nine read-only TextBoxes
 * per scan from that scan's properties. The per-parameter arrays and boxesInGrid are shared by
 * building, clearing and the click handler, which maps a clicked box back to its row and asks the
 * parent control to show that scan. GetLetterFromGrade and GetColorFromGrade turn one grade
 * integer into a letter and a color using the same ranges. The core object must be supplied
 * through TCCoreObj before any update, because UpdateLetterGrid dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TruCheckCoreManaged;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for LetterGrid.xaml
    /// </summary>
    public partial class LetterGrid : UserControl
    {
        /// <summary>
        /// Core object that supplies area and scan results; it stays null until TCCoreObj is set,
        /// and UpdateLetterGrid uses it without a null check.
        /// </summary>
        TcCoreManaged tcObj;
        /// <summary>
        /// Parent control, used for localized string resources, for switching to the SRP tab and
        /// for jumping to a scan.
        /// </summary>
        ZendaNor control;
        /// <summary>
        /// Results for area 0 as last read by UpdateLetterGrid; the average row is filled from its
        /// grades array.
        /// </summary>
        TruCheckCoreManaged.SRPAreaPropertiesManaged areaProperties;
        /// <summary>
        /// Properties of the scan selected most recently; each pass of the per-scan loop reads it
        /// again after moving the core's current scan index.
        /// </summary>
        TruCheckCoreManaged.SRPPropertiesManaged srpProperties;

        /// <summary>
        /// A visual grade letter indicator for all 10 scans.
        /// </summary>
        TextBox[] tbEdge;
        /// <summary>
        /// The parameter arrays below and tbEdge are parallel and indexed by scan: element i of
        /// each is the box in row i for that parameter. After each build their length equals
        /// boxesInGrid.
        /// </summary>
        TextBox[] tbMinRefl;
        TextBox[] tbSC;
        TextBox[] tbMinEC;
        TextBox[] tbMOD;
        TextBox[] tbDEF;
        TextBox[] tbDecode;
        TextBox[] tbDEC;
        TextBox[] tbQZ;
        /// <summary>
        /// Row number labels in column 0, indexed the same way as the parameter arrays.
        /// </summary>
        TextBlock[] rowLabels;
        /// <summary>
        /// Number of scan rows currently placed in TenScanGrid; the removal loops and gotoSRPTab
        /// iterate up to this count, so it must match the array lengths.
        /// </summary>
        int boxesInGrid;
        
        /// <summary>
        /// Sets the TruCheck core managed.
        /// </summary>
        /// <value>
        /// The TC core object.
        /// </value>
        internal TcCoreManaged TCCoreObj
        {
            // Write-only: the grid never hands the core object back out, it only stores it for
            // later updates.
            set
            {
                tcObj = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LetterGrid"/> class.
        /// </summary>
        /// <param name="con">The reference to the parent control so methods can be called initiated in other controls.</param>
        public LetterGrid(ZendaNor con)
        {
            // Stays null until the parent assigns TCCoreObj.
            tcObj = null; //initialize TC core object to null.
            // Stored before InitializeComponent so the parent reference is in place before the
            // XAML-built parts of the control exist.
            control = con;
            InitializeComponent();
        }

        /// <summary>
        /// Updates the letter grid with the latest areaProperties and srpProperties information.
        /// </summary>
        public void UpdateLetterGrid()
        {
            // Blanks and whitens the average row and removes every scan box from the last build;
            // with a count of 0 it adds no placeholder rows, so if the checks below fail the grid
            // is left empty.
            ClearGrid(0);
            
            // Area 0 is the only area this grid reads.
            areaProperties = tcObj.GetAreaProperties(0);
            // Both conditions must hold to draw anything: the area must exist and the core must
            // accept scan 0 of area 0 as its current scan.
            if (areaProperties != null && tcObj.SetCurrentSRPIndex(0, 0))
            {
                // Reads scan 0 here; the per-scan loop below reads every scan again, scan 0
                // included.
                srpProperties = tcObj.GetSRPProperties();

                // The grade index equals the grid column used for that parameter below: 1 Edge, 2
                // MinRefl, 3 SC, 4 MinEC, 5 MOD, 6 DEF, 7 Decode, 8 DEC, 9 QZ; index 0 is not
                // read. For example, a grade of 30 at index 5 shows "B" in the MOD average box.
                tbQZAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[9].letterGrade));
                tbSCAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[3].letterGrade));
                tbMODAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[5].letterGrade));
                tbDEFAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[6].letterGrade));
                tbDECAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[8].letterGrade));
                tbEdgeAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[1].letterGrade));
                tbMinECAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[4].letterGrade));
                tbDecodeAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[7].letterGrade));
                tbMinReflAve.Text = Convert.ToString(GetLetterFromGrade(areaProperties.grades[2].letterGrade));

                // The letter box and the value box of a parameter share one color, both taken from
                // that parameter's letter grade.
                tbQZAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[9].letterGrade));
                tbSCAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[3].letterGrade));
                tbMODAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[5].letterGrade));
                tbDEFAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[6].letterGrade));
                tbDECAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[8].letterGrade));
                tbEdgeAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[1].letterGrade));
                tbMinECAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[4].letterGrade));
                tbDecodeAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[7].letterGrade));
                tbMinReflAve.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[2].letterGrade));

                // GetSanitizedString shows -1 as "-", -2 as empty, and any other value as its
                // decimal digits.
                tbQZAveVal.Text = GetSanitizedString(areaProperties.grades[9].paramValue);
                tbSCAveVal.Text = GetSanitizedString(areaProperties.grades[3].paramValue);
                tbMODAveVal.Text = GetSanitizedString(areaProperties.grades[5].paramValue);
                tbDEFAveVal.Text = GetSanitizedString(areaProperties.grades[6].paramValue);
                tbDECAveVal.Text = GetSanitizedString(areaProperties.grades[8].paramValue);
                tbEdgeAveVal.Text = GetSanitizedString(areaProperties.grades[1].paramValue);
                tbMinECAveVal.Text = GetSanitizedString(areaProperties.grades[4].paramValue);
                // The Decode average shows no number; only its color is set from its grade below.
                tbDecodeAveVal.Text = "";
                tbMinReflAveVal.Text = GetSanitizedString(areaProperties.grades[2].paramValue);

                // Same grade-to-color lookup as the letter boxes, so each parameter's value box
                // matches its letter box.
                tbQZAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[9].letterGrade));
                tbSCAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[3].letterGrade));
                tbMODAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[5].letterGrade));
                tbDEFAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[6].letterGrade));
                tbDECAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[8].letterGrade));
                tbEdgeAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[1].letterGrade));
                tbMinECAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[4].letterGrade));
                tbDecodeAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[7].letterGrade));
                tbMinReflAveVal.Background = new SolidColorBrush(GetColorFromGrade(areaProperties.grades[2].letterGrade));

                //size the letterGrid to the average rows based on the upperGrid column definitions.
                for (int i = 0; i < 10; i++)
                {
                    // Copies the first ten column widths from the header grid so the scan rows
                    // line up under the headers and the average row; both grids need at least ten
                    // column definitions or the indexer throws.
                    TenScanGrid.ColumnDefinitions[i].Width = upperGrid.ColumnDefinitions[i].Width;
                }

                //remove all boxes currently in the grid.
                for (int i = 0; i < boxesInGrid; i++)
                {
                    // Each array is checked for null separately because before the first build
                    // none of them exist yet; removal runs to boxesInGrid, the count from the last
                    // build.
                    if (tbQZ != null) { TenScanGrid.Children.Remove(tbQZ[i]); }
                    if (tbSC != null) { TenScanGrid.Children.Remove(tbSC[i]); }
                    if (tbMOD != null) { TenScanGrid.Children.Remove(tbMOD[i]); }
                    if (tbDEF != null) { TenScanGrid.Children.Remove(tbDEF[i]); }
                    if (tbDEC != null) { TenScanGrid.Children.Remove(tbDEC[i]); }
                    if (tbEdge != null) { TenScanGrid.Children.Remove(tbEdge[i]); }
                    if (tbMinEC != null) { TenScanGrid.Children.Remove(tbMinEC[i]); }
                    if (tbDecode != null) { TenScanGrid.Children.Remove(tbDecode[i]); }
                    if (tbMinRefl != null) { TenScanGrid.Children.Remove(tbMinRefl[i]); }
                    if (rowLabels != null) { TenScanGrid.Children.Remove(rowLabels[i]); }
                }

                //add all scans for the current symbol to the grids.
                int scanCount = tcObj.GetAreaSRPCount(0);
                // The arrays are sized to the number of scans the core reports for area 0; a count
                // of 0 gives empty arrays and adds no rows.
                tbEdge = new TextBox[scanCount];
                tbMinRefl = new TextBox[scanCount];
                tbSC = new TextBox[scanCount];
                tbMinEC = new TextBox[scanCount];
                tbMOD = new TextBox[scanCount];
                tbDEF = new TextBox[scanCount];
                tbDecode = new TextBox[scanCount];
                tbDEC = new TextBox[scanCount];
                tbQZ = new TextBox[scanCount];
                rowLabels = new TextBlock[scanCount];
                // Tooltip text comes from the parent's resources when they are loaded, otherwise
                // from this built-in English sentence.
                string clickVal = control.StringResources != null ? (string)control.StringResources["clickToviewSRP"] : "Click to view this scan in the SRP tab.";
                for (int i = 0; i < scanCount; i++)
                {
                    // Selecting the scan must come before GetSRPProperties, because that call
                    // returns the properties of the core's current scan.
                    tcObj.SetCurrentSRPIndex(0, i);
                    srpProperties = tcObj.GetSRPProperties();
                    // One auto-height row is added for each scan; row i holds scan i.
                    TenScanGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    rowLabels[i] = new TextBlock();
                    // Labels count from one: the scan at index 0 is shown as "1. ".
                    rowLabels[i].Text = Convert.ToString(i + 1) + ". ";
                    rowLabels[i].VerticalAlignment = VerticalAlignment.Center;
                    TenScanGrid.Children.Add(rowLabels[i]);
                    Grid.SetRow(rowLabels[i], i);
                    Grid.SetColumn(rowLabels[i], 0);

                    // Every parameter box is built the same way: centered, read-only, tooltip,
                    // click handler and hand cursor, then placed at row i and its parameter's
                    // column.
                    tbEdge[i] = new TextBox();
                    tbEdge[i].TextAlignment = TextAlignment.Center;
                    tbEdge[i].IsReadOnly = true;
                    tbEdge[i].ToolTip = clickVal;
                    // The tunneling preview event reaches this handler before the TextBox
                    // processes the press itself, so a click on a read-only box still opens the
                    // scan.
                    tbEdge[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbEdge[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbEdge[i]);
                    Grid.SetRow(tbEdge[i], i);
                    Grid.SetColumn(tbEdge[i], 1);
                    
                    tbMinRefl[i] = new TextBox();
                    tbMinRefl[i].TextAlignment = TextAlignment.Center;
                    tbMinRefl[i].IsReadOnly = true;
                    tbMinRefl[i].ToolTip = clickVal;
                    tbMinRefl[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbMinRefl[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbMinRefl[i]);
                    Grid.SetRow(tbMinRefl[i], i);
                    Grid.SetColumn(tbMinRefl[i], 2);

                    tbSC[i] = new TextBox();
                    tbSC[i].TextAlignment = TextAlignment.Center;
                    tbSC[i].IsReadOnly = true;
                    tbSC[i].ToolTip = clickVal;
                    tbSC[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbSC[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbSC[i]);
                    Grid.SetRow(tbSC[i], i);
                    Grid.SetColumn(tbSC[i], 3);

                    tbMinEC[i] = new TextBox();
                    tbMinEC[i].TextAlignment = TextAlignment.Center;
                    tbMinEC[i].IsReadOnly = true;
                    tbMinEC[i].ToolTip = clickVal;
                    tbMinEC[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbMinEC[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbMinEC[i]);
                    Grid.SetRow(tbMinEC[i], i);
                    Grid.SetColumn(tbMinEC[i], 4);

                    tbMOD[i] = new TextBox();
                    tbMOD[i].TextAlignment = TextAlignment.Center;
                    tbMOD[i].IsReadOnly = true;
                    tbMOD[i].ToolTip = clickVal;
                    tbMOD[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbMOD[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbMOD[i]);
                    Grid.SetRow(tbMOD[i], i);
                    Grid.SetColumn(tbMOD[i], 5);

                    tbDEF[i] = new TextBox();
                    tbDEF[i].TextAlignment = TextAlignment.Center;
                    tbDEF[i].IsReadOnly = true;
                    tbDEF[i].ToolTip = clickVal;
                    tbDEF[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbDEF[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbDEF[i]);
                    Grid.SetRow(tbDEF[i], i);
                    Grid.SetColumn(tbDEF[i], 6);

                    tbDecode[i] = new TextBox();
                    tbDecode[i].TextAlignment = TextAlignment.Center;
                    tbDecode[i].IsReadOnly = true;
                    tbDecode[i].ToolTip = clickVal;
                    tbDecode[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbDecode[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbDecode[i]);
                    Grid.SetRow(tbDecode[i], i);
                    Grid.SetColumn(tbDecode[i], 7);

                    tbDEC[i] = new TextBox();
                    tbDEC[i].TextAlignment = TextAlignment.Center;
                    tbDEC[i].IsReadOnly = true;
                    tbDEC[i].ToolTip = clickVal;
                    tbDEC[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbDEC[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbDEC[i]);
                    Grid.SetRow(tbDEC[i], i);
                    Grid.SetColumn(tbDEC[i], 8);

                    tbQZ[i] = new TextBox();
                    tbQZ[i].TextAlignment = TextAlignment.Center;
                    tbQZ[i].IsReadOnly = true;
                    tbQZ[i].ToolTip = clickVal;
                    tbQZ[i].PreviewMouseDown += new MouseButtonEventHandler(gotoSRPTab);
                    tbQZ[i].Cursor = Cursors.Hand;
                    TenScanGrid.Children.Add(tbQZ[i]);
                    Grid.SetRow(tbQZ[i], i);
                    Grid.SetColumn(tbQZ[i], 9);

                    // Letters come from this scan's grades at the same indices as the average row,
                    // so column and grade index match in every row.
                    tbQZ[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[9].letterGrade));
                    tbSC[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[3].letterGrade));
                    tbMOD[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[5].letterGrade));
                    tbDEF[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[6].letterGrade));
                    tbDEC[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[8].letterGrade));
                    tbEdge[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[1].letterGrade));
                    tbMinEC[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[4].letterGrade));
                    tbDecode[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[7].letterGrade));
                    tbMinRefl[i].Text = Convert.ToString(GetLetterFromGrade(srpProperties.grades[2].letterGrade));

                    // Backgrounds use the same grades as the letters above, so a letter and its
                    // color always agree.
                    tbQZ[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[9].letterGrade));
                    tbSC[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[3].letterGrade));
                    tbMOD[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[5].letterGrade));
                    tbDEF[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[6].letterGrade));
                    tbDEC[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[8].letterGrade));
                    tbEdge[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[1].letterGrade));
                    tbMinEC[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[4].letterGrade));
                    tbDecode[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[7].letterGrade));
                    tbMinRefl[i].Background = new SolidColorBrush(GetColorFromGrade(srpProperties.grades[2].letterGrade));
                }
                // Recorded only after every row exists, so later removal and click matching cover
                // exactly these boxes.
                boxesInGrid = scanCount;
            }
        }

        /// <summary>
        /// Clears the grid all the way back to the specified scan count.
        /// </summary>
        /// <param name="scanCount">The scan count.</param>
        public void ClearGrid(int scanCount)
        {
            // Empties the average letter boxes; the lines below reset all average boxes to white.
            tbQZAve.Text = "";
            tbSCAve.Text = "";
            tbMODAve.Text = "";
            tbDEFAve.Text = "";
            tbDECAve.Text = "";
            tbEdgeAve.Text = "";
            tbMinECAve.Text = "";
            tbDecodeAve.Text = "";
            tbMinReflAve.Text = "";

            tbQZAve.Background = Brushes.White;
            tbSCAve.Background = Brushes.White;
            tbMODAve.Background = Brushes.White;
            tbDEFAve.Background = Brushes.White;
            tbDECAve.Background = Brushes.White;
            tbEdgeAve.Background = Brushes.White;
            tbMinECAve.Background = Brushes.White;
            tbDecodeAve.Background = Brushes.White;
            tbMinReflAve.Background = Brushes.White;

            // The numeric average boxes are emptied as well, including Decode, which
            // UpdateLetterGrid also leaves empty.
            tbQZAveVal.Text = "";
            tbSCAveVal.Text = "";
            tbMODAveVal.Text = "";
            tbDEFAveVal.Text = "";
            tbDECAveVal.Text = "";
            tbEdgeAveVal.Text = "";
            tbMinECAveVal.Text = "";
            tbDecodeAveVal.Text = "";
            tbMinReflAveVal.Text = "";

            tbQZAveVal.Background = Brushes.White;
            tbSCAveVal.Background = Brushes.White;
            tbMODAveVal.Background = Brushes.White;
            tbDEFAveVal.Background = Brushes.White;
            tbDECAveVal.Background = Brushes.White;
            tbEdgeAveVal.Background = Brushes.White;
            tbMinECAveVal.Background = Brushes.White;
            tbDecodeAveVal.Background = Brushes.White;
            tbMinReflAveVal.Background = Brushes.White;

            //remove all boxes currently in the grid.
            for (int i = 0; i < boxesInGrid; i++)
            {
                // Removes the boxes of the previous build using the old boxesInGrid, before the
                // arrays are replaced below.
                if (tbQZ != null) { TenScanGrid.Children.Remove(tbQZ[i]); }
                if (tbSC != null) { TenScanGrid.Children.Remove(tbSC[i]); }
                if (tbMOD != null) { TenScanGrid.Children.Remove(tbMOD[i]); }
                if (tbDEF != null) { TenScanGrid.Children.Remove(tbDEF[i]); }
                if (tbDEC != null) { TenScanGrid.Children.Remove(tbDEC[i]); }
                if (tbEdge != null) { TenScanGrid.Children.Remove(tbEdge[i]); }
                if (tbMinEC != null) { TenScanGrid.Children.Remove(tbMinEC[i]); }
                if (tbDecode != null) { TenScanGrid.Children.Remove(tbDecode[i]); }
                if (tbMinRefl != null) { TenScanGrid.Children.Remove(tbMinRefl[i]); }
                if (rowLabels != null) { TenScanGrid.Children.Remove(rowLabels[i]); }
            }

            //re-instantiate grade value arrays for this symbol.
            tbEdge = new TextBox[scanCount];
            // New arrays of the requested length replace the old ones; with 0, as UpdateLetterGrid
            // passes, they are empty and the loop below does nothing.
            tbMinRefl = new TextBox[scanCount];
            tbSC = new TextBox[scanCount];
            tbMinEC = new TextBox[scanCount];
            tbMOD = new TextBox[scanCount];
            tbDEF = new TextBox[scanCount];
            tbDecode = new TextBox[scanCount];
            tbDEC = new TextBox[scanCount];
            tbQZ = new TextBox[scanCount];
            rowLabels = new TextBlock[scanCount];
            // Same resource lookup with English fallback as in UpdateLetterGrid.
            string clickVal = control.StringResources != null ? (string)control.StringResources["clickToviewSRP"] : "Click to view this scan in the SRP tab.";
            //add all scans for the current symbol to the grids.
            for (int i = 0; i < scanCount; i++)
            {
                // Each placeholder row gets an auto-height row definition like the rows of a full
                // build.
                TenScanGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                rowLabels[i] = new TextBlock();
                rowLabels[i].Text = Convert.ToString(i + 1) + ". ";
                rowLabels[i].VerticalAlignment = VerticalAlignment.Center;
                TenScanGrid.Children.Add(rowLabels[i]);
                Grid.SetRow(rowLabels[i], i);
                Grid.SetColumn(rowLabels[i], 0);

                // Placeholder boxes match the layout of a full build but have no text, no
                // background color, no click handler and no hand cursor, so clicking them does
                // nothing.
                tbEdge[i] = new TextBox();
                tbEdge[i].TextAlignment = TextAlignment.Center;
                tbEdge[i].IsReadOnly = true;
                tbEdge[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbEdge[i]);
                Grid.SetRow(tbEdge[i], i);
                Grid.SetColumn(tbEdge[i], 1);

                tbMinRefl[i] = new TextBox();
                tbMinRefl[i].TextAlignment = TextAlignment.Center;
                tbMinRefl[i].IsReadOnly = true;
                tbMinRefl[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbMinRefl[i]);
                Grid.SetRow(tbMinRefl[i], i);
                Grid.SetColumn(tbMinRefl[i], 2);

                tbSC[i] = new TextBox();
                tbSC[i].TextAlignment = TextAlignment.Center;
                tbSC[i].IsReadOnly = true;
                tbSC[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbSC[i]);
                Grid.SetRow(tbSC[i], i);
                Grid.SetColumn(tbSC[i], 3);

                tbMinEC[i] = new TextBox();
                tbMinEC[i].TextAlignment = TextAlignment.Center;
                tbMinEC[i].IsReadOnly = true;
                tbMinEC[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbMinEC[i]);
                Grid.SetRow(tbMinEC[i], i);
                Grid.SetColumn(tbMinEC[i], 4);

                tbMOD[i] = new TextBox();
                tbMOD[i].TextAlignment = TextAlignment.Center;
                tbMOD[i].IsReadOnly = true;
                tbMOD[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbMOD[i]);
                Grid.SetRow(tbMOD[i], i);
                Grid.SetColumn(tbMOD[i], 5);

                tbDEF[i] = new TextBox();
                tbDEF[i].TextAlignment = TextAlignment.Center;
                tbDEF[i].IsReadOnly = true;
                tbDEF[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbDEF[i]);
                Grid.SetRow(tbDEF[i], i);
                Grid.SetColumn(tbDEF[i], 6);

                tbDecode[i] = new TextBox();
                tbDecode[i].TextAlignment = TextAlignment.Center;
                tbDecode[i].IsReadOnly = true;
                tbDecode[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbDecode[i]);
                Grid.SetRow(tbDecode[i], i);
                Grid.SetColumn(tbDecode[i], 7);

                tbDEC[i] = new TextBox();
                tbDEC[i].TextAlignment = TextAlignment.Center;
                tbDEC[i].IsReadOnly = true;
                tbDEC[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbDEC[i]);
                Grid.SetRow(tbDEC[i], i);
                Grid.SetColumn(tbDEC[i], 8);

                tbQZ[i] = new TextBox();
                tbQZ[i].TextAlignment = TextAlignment.Center;
                tbQZ[i].IsReadOnly = true;
                tbQZ[i].ToolTip = clickVal;
                TenScanGrid.Children.Add(tbQZ[i]);
                Grid.SetRow(tbQZ[i], i);
                Grid.SetColumn(tbQZ[i], 9);
            }
            // Keeps the count in step with the new arrays so the next removal and any click
            // matching use the right length.
            boxesInGrid = scanCount;
        }
        
        /// <summary>
        /// Gets the Color from the passed in grade integer.
        /// </summary>
        /// <param name="grade">The grade.</param>
        /// <returns>The color from the passed in letter grade.</returns>
        public static Color GetColorFromGrade(int grade)
        {
            // Uses the same ranges as GetLetterFromGrade, and each range also accepts the
            // character code of its letter, so both numeric grades and letter codes work. A grade
            // of -1 or 45, which the letter method shows as "-", is colored like an A.
            if (grade == -1 || grade == 45)
            {
                return Color.FromArgb(255, 19, 210, 50); //dark green
            }
            else if ((grade >= 35 && grade <= 40) || grade == (int)'A')
            {
                // Numeric grades 35 through 40, or the code of 'A', give dark green.
                return Color.FromArgb(255, 19, 210, 50); //dark green
            }
            else if ((grade >= 25 && grade < 35) || grade == (int)'B')
            {
                // Grades 25 through 34, or the code of 'B'; for example 30 gives light green.
                return Color.FromArgb(255, 137, 226, 50); //light green
            }
            else if ((grade >= 15 && grade < 25) || grade == (int)'C')
            {
                // Grades 15 through 24, or the code of 'C'.
                return Color.FromArgb(255, 255, 255, 0); //yellow
            }
            else if ((grade >= 5 && grade < 15) || grade == (int)'D')
            {
                // Grades 5 through 14, or the code of 'D'.
                return Color.FromArgb(255, 255, 64, 96); //red/orange
            }
            else
            {
                // Everything else is red: grades 0 through 4, the code of 'F', and any value no
                // branch above matches, such as 41.
                return Color.FromArgb(255, 255, 50, 50); //red
            }
        }

        /// <summary>
        /// Gets the letter from passed in grade.
        /// </summary>
        /// <param name="grade">The grade.</param>
        /// <returns>The string of this letter grade for writing to ui elements.</returns>
        public static string GetLetterFromGrade(int grade)
        {
            // The branch order and ranges match GetColorFromGrade, so a box's letter and color
            // always come from the same case.
            if (grade == -1 || grade == 45)
            {
                return "-";
            }
            else if ((grade >= 35 && grade <= 40) || grade == (int)'A')
            {
                // 35 through 40, or the character code of 'A'; for example 38 gives "A".
                return "A";
            }
            else if ((grade >= 25 && grade < 35) || grade == (int)'B')
            {
                // 25 through 34, or the code of 'B'; 30 gives "B" and 35 falls in the branch
                // above.
                return "B";
            }
            else if ((grade >= 15 && grade < 25) || grade == (int)'C')
            {
                // 15 through 24, or the code of 'C'.
                return "C";
            }
            else if ((grade >= 5 && grade < 15) || grade == (int)'D')
            {
                // 5 through 14, or the code of 'D'.
                return "D";
            }
            else if((grade >= 0 && grade < 5) || grade == (int)'F')
            {
                // Unlike GetColorFromGrade, F has its own explicit case here: 0 through 4, or the
                // code of 'F'.
                return "F";
            }
            // Values outside every range, such as 41 or -5, show a single space, while their color
            // falls through to red.
            return " ";
        }

        /// <summary>
        /// Gets a sanitized string value.
        /// </summary>
        /// <param name="val">The original value you would like returned sanitized.</param>
        /// <returns>A string value that is safe to display.</returns>
        private string GetSanitizedString(int val)
        {
            // -1 shows as a dash, like a grade of -1 in GetLetterFromGrade.
            if (val == -1)
            {
                return "-";
            }

            // -2 shows nothing.
            if (val == -2)
            {
                return "";
            }

            // Any other value, negative numbers included, is shown as plain decimal text.
            return val.ToString();
        }

        /// <summary>
        /// Brings up the SRP tab for the scan that was pressed on in the letter grid.
        /// </summary>
        /// <param name="sender">The sending control.</param>
        /// <param name="e">the event itself.</param>
        private void gotoSRPTab(object sender, MouseButtonEventArgs e)
        {
            // Matches by object identity across every row; the row index found is the scan index
            // the row was built from.
            for (int i = 0; i < boxesInGrid; i++)
            {
                // The sender is compared with each parameter box of row i; each box was created
                // new for one row, so a clicked box matches exactly one row.
                if (sender.Equals(tbEdge[i]) || sender.Equals(tbMinRefl[i]) || sender.Equals(tbSC[i]) || sender.Equals(tbMinEC[i]) || sender.Equals(tbMOD[i]) || sender.Equals(tbDEF[i]) || sender.Equals(tbDecode[i]) || sender.Equals(tbDEC[i]) || sender.Equals(tbQZ[i]))
                {
                    // The tab is switched before jumping so the SRP view is showing when it moves
                    // to the scan.
                    control.SwitchToSRPTab();
                    // Row index i is the same index passed to SetCurrentSRPIndex when the row was
                    // built; a click in the row labelled "3." jumps to scan 2.
                    control.SRPControl.JumpToScan(i);
                }
            }
        }

        /// <summary>
        /// Translates the letter grade headers for ANSI Verify mode on load.
        /// </summary>
        /// <param name="sender">The sending item.</param>
        /// <param name="e">The routed item itself.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without loaded resources the header texts defined in XAML stay as they are.
            if (control.StringResources != null)
            {
                // Each header takes its text from a resource key; the quiet zone header uses the
                // vertical text key.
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
                lblAve.Text = (string)control.StringResources["ave"];

                // Detects the Japanese resources by comparing the Edge text with the Japanese word
                // shown here, and only then changes the header layout.
                if ((string)control.StringResources["edge"] == "エッジ")  //Japanese, the write direction the headers are in this setting the other orientation does not work.
                {
                    // Each of the nine parameter headers gets the same three changes: its layout
                    // transform from XAML is removed, its width is capped at 14 and wrapping is
                    // turned on, so the text breaks into lines no wider than 14 units. The average
                    // label is not changed.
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
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the parameter header labels.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ttANSIParamInfo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The popup is closed first so that opening it again at the end places it anew at the
            // current pointer position.
            ansiExplanationPopup.IsOpen = false;
            // The sender is cast to TextBlock, so this handler expects only TextBlock senders; any
            // other type throws InvalidCastException.
            if ((TextBlock)sender == lblEdge)
            {
                // Without loaded resources the title and explanation fall back to the built-in
                // English strings.
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Edge";
                    tbPopupText.Text = "Checks that each edge between bar and space can be detected by crossing the \"global threshold\" and no false bars or spaces appear due to \"splitting\" of bars or spaces.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["edge"];
                    tbPopupText.Text = (string)control.StringResources["edgeParameterDescription"];
                }
            }
            // Each header is tested on its own; a sender that matches no header reopens the popup
            // with the text it showed last time.
            if ((TextBlock)sender == lblMinRefl)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Minimum Reflectance";
                    tbPopupText.Text = "Checks that the darkness of the bars is sufficient. The amount bar reflectance must be less than half the space reflectance.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["minimumReflectanceAbriv"];
                    tbPopupText.Text = (string)control.StringResources["minReflParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblSymbContr)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Symbol Contrast";
                    tbPopupText.Text = "Measures the difference between the maximum reflectivity (lightest space) and the minimum reflectivity (darkest bar).";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["symContrastAriv"];
                    tbPopupText.Text = (string)control.StringResources["symbolContrastParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblMinEC)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Minimum Edge Contrast";
                    tbPopupText.Text = "Checks that the contrast between each adjacent bar and space meets the minimum requirement.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["minECAbriv"];
                    tbPopupText.Text = (string)control.StringResources["minECParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblModulation)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Modulation";
                    tbPopupText.Text = "Checks the worst case edge contrast as a fraction of Symbol Contrast.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["modulation"];
                    tbPopupText.Text = (string)control.StringResources["modulationParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblDefect)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Defect";
                    tbPopupText.Text = "The largest inconsistency in reflectivity within the same bar or space.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["defect"];
                    tbPopupText.Text = (string)control.StringResources["defectParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblDecode)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Decode";
                    tbPopupText.Text = "Reports whether this scan line can be decoded correctly using the symbology reference decode algorithm.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["decode"];
                    tbPopupText.Text = (string)control.StringResources["decodeParameterDescription"];
                }
            }
            if ((TextBlock)sender == lblDecodability)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Decodability";
                    tbPopupText.Text = "Measures the accuracy of the bar and space widths, relative to requirements of the reference decode algorithm.";
                }
                else
                {
                    tbPopupTitle.Text = (string)control.StringResources["decodability"];
                    tbPopupText.Text = (string)control.StringResources["decodabilityParameterDescription"];
                }
            }
            // Quiet Zone is the last header checked; its English fallback text describes the blank
            // space required on both sides.
            if ((TextBlock)sender == lblQuietZone)
            {
                if (control.StringResources == null)
                {
                    tbPopupTitle.Text = "Quiet Zone";
                    tbPopupText.Text = "Reports required blank space on the left and right.";
                }
                else
                {
                    // The popup title uses the horizontal quiet zone key, while the column header
                    // set on load uses the vertical one.
                    tbPopupTitle.Text = (string)control.StringResources["quietZoneHoriz"];
                    tbPopupText.Text = (string)control.StringResources["quietZoneParameterDescription"];
                }
            }
            // Placement is set to the mouse just before opening, so the popup appears at the
            // pointer rather than relative to the clicked header.
            ansiExplanationPopup.Placement = PlacementMode.Mouse;
            // Setting IsOpen to true after the close at the top shows the popup again with the
            // text chosen above.
            ansiExplanationPopup.IsOpen = true;
        }
    }        
}
