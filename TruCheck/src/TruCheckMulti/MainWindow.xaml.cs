/*
 * Runs the main window for multi-area scanning. It hosts a shared scanning control (zendaNor), a
 * selection overlay on which areas are drawn, and tabs that show a per-area summary grid, a grade
 * chart and two PDF reports. A scan starts from the main button, the device trigger or a double
 * click on empty overlay space. The control then calls back through events: first with progress
 * per area, then with results, which swap the live control for a still image and fill the grid,
 * labels, chart and area colours, and finally with a rendered PDF that loads the report tabs. Most
 * callbacks check the dispatcher and re-invoke themselves on the UI thread, an Excel workbook can
 * be opened as a job whose COM objects live in fields guarded by isExcelOn, and closing saves the
 * layout, pushes settings back and detaches every handler from the control.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TruCheckMulti
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Copied from ApplicationInfo at load; false puts the window into demo mode in
        /// Window_ContentRendered and is passed on to the calibration and advanced settings
        /// dialogs.
        /// </summary>
        private bool hardwarePresent;
        /// <summary>
        /// The scanning control shared through ApplicationInfo.TCControl; this window adds it to
        /// controlGrid in Window_Loaded and removes it again in Window_Closed after
        /// CleanUpForModeSwitch.
        /// </summary>
        private TruCheckUSB.ZendaNor zendaNor;
        /// <summary>
        /// Settings read back from the control; null until Window_ContentRendered calls
        /// UpdateCurrentSettingsFromControl, which is why mainButton_Click tests it before pushing
        /// areas.
        /// </summary>
        private TruCheckUSB.SystemSettings currentSystemSettings;
        /// <summary>
        /// Created on area 0 of a scan by zendaNor_OnScanProcess and closed and set to null at the
        /// end of zendaNor_DisplayResults, so each completed scan gets a fresh progress window.
        /// </summary>
        private WindowProgress progressWindow;
        /// <summary>
        /// Data folder taken from ApplicationInfo.DataPath; the root for debug.tos, last.tos, the
        /// report PDFs, the nocal.dat marker, the macro input files and the spreadsheet folders.
        /// </summary>
        private System.String workingDir;
        private System.Windows.Media.Imaging.BitmapImage mainImage;
        /// <summary>
        /// Label texts captured in Window_Loaded before any count is appended;
        /// zendaNor_DisplayResults writes "prefix count" and CleanUpResults puts the bare prefix
        /// back.
        /// </summary>
        private System.Object totalSymbolsLbContent,
                              symbolsDecodedLbContent,
                              symbolsNoDecodeLbContent;
        /// <summary>
        /// Job name, operator and roll texts handed to the Spreadsheet Jobs dialog each time it
        /// opens; they fall back to placeholder sentences whenever no workbook is open.
        /// </summary>
        private System.String xlsFileName;
        private System.String operatorNum;
        private System.String rollNum;
        /// <summary>
        /// True only after a workbook has opened; cleared when the job closes and on any COM
        /// failure, and tested before every macro call and every close.
        /// </summary>
        private System.Boolean isExcelOn;
        /// <summary>
        /// Set by the four-argument CallExcel when the user refuses to overwrite an existing job
        /// file, so ShowExcelDialog skips the operator and roll macro for that choice.
        /// </summary>
        private System.Boolean jobOverwriteDeclined;
        /// <summary>
        /// COM references into Excel: activeCell, sheetCollection and wbSheet are looked up again
        /// on each read of the Main sheet, while pBook, pBooks and pExcel are released together
        /// when the job closes.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Range activeCell;
        private Microsoft.Office.Interop.Excel.Sheets sheetCollection;
        private Microsoft.Office.Interop.Excel._Workbook pBook;
        private Microsoft.Office.Interop.Excel.Workbooks pBooks;
        private Microsoft.Office.Interop.Excel._Worksheet wbSheet;
        private Microsoft.Office.Interop.Excel.ApplicationClass pExcel;
        /// <summary>
        /// Guard set in updateWorker_DoWork and cleared in updateWorker_RunWorkerCompleted, so
        /// CheckForUpdate does not start a second time while one check is still running.
        /// </summary>
        private Boolean updateWorkerRunning;
        private TruCheckUSB.UpdateInfo updateInfo;
        private System.ComponentModel.BackgroundWorker updateWorker;
        /// <summary>
        /// Timer with a one-hour interval at ApplicationIdle priority; each tick starts the update
        /// worker again.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer updateCheckTimer;
        /// <summary>
        /// Still image of the last scan and its border; the border takes zendaNor's place in the
        /// grid cell after a scan and mainButton_Click removes it again.
        /// </summary>
        private System.Windows.Controls.Image resultsImage;
        private System.Windows.Controls.Border resultsImageBorder;
        /// <summary>
        /// Status dialog created and shown by CreateAndShowStatusWindow.
        /// </summary>
        protected TruCheckUSB.CloseWindow frmStatus;
        /// <summary>
        /// Each field from here through groupID is assigned in IComponentConnector.Connect while
        /// the markup loads, so all of them are null before InitializeComponent has run.
        /// </summary>
        internal System.Windows.Controls.MenuItem mnuItemPSR;
        internal System.Windows.Controls.MenuItem helpHeader;
        internal System.Windows.Controls.MenuItem mnuItemActivateFeature;
        internal System.Windows.Controls.MenuItem mnuItemOpenDebugFile;
        internal System.Windows.Controls.MenuItem mnuItemSaveNow;
        internal System.Windows.Controls.MenuItem mnuItemSaveBeforeVerify;
        internal System.Windows.Controls.TabControl tabControlMain;
        internal System.Windows.Controls.Grid controlGrid;
        internal System.Windows.Controls.GroupBox statisticalInfoGb;
        internal System.Windows.Controls.Label totalSymbolsLb;
        internal System.Windows.Controls.Label symbolsDecodedLb;
        internal System.Windows.Controls.Label symbolsNoDecodeLb;
        internal System.Windows.Controls.Button mainButton;
        internal System.Windows.Controls.TextBlock buttonText;
        /// <summary>
        /// Overlay on which areas are drawn; its position in controlGrid's child list is the
        /// insertion point used for zendaNor, so the overlay stays later in the list and draws
        /// above it.
        /// </summary>
        internal TruCheckMultiControls.SelectionControl selectionControl;
        internal System.Windows.Controls.Label gridLabel;
        internal System.Windows.Controls.DataGrid summaryDataGrid;
        internal System.Windows.Controls.DataVisualization.Charting.Chart statChart;
        internal System.Windows.Controls.DataVisualization.Charting.ColumnSeries statBar;
        internal System.Windows.Controls.TabItem TabItem_2;
        /// <summary>
        /// Windows Forms browsers hosted in the report tabs; LoadPdfReport points them at the
        /// copied PDFs, and the scan and mode-switch paths reset them to the text "---".
        /// </summary>
        internal System.Windows.Forms.WebBrowser pdfSummarySho;
        internal System.Windows.Controls.TabItem TabItem_3;
        internal System.Windows.Forms.WebBrowser pdfSho;
        internal System.Windows.Controls.TextBlock groupLabel;
        internal System.Windows.Controls.TextBlock groupID;
        /// <summary>
        /// Makes InitializeComponent load the markup at most once.
        /// </summary>
        private bool _contentLoaded;

        #region DllImports ******************************************************************
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion
        /// <summary>
        /// Native call that raises this window; used when the trigger is pulled without keyboard
        /// focus and once during Window_Loaded.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);
        public MainWindow()
        {
            // Loads the markup, which calls Connect to fill the control fields and attach the
            // Loaded, ContentRendered, Closing and Closed handlers; all other set-up waits for
            // Loaded.
            this.InitializeComponent();
        }
        #region TruCheck Control Event Handlers **********************************************
        /// <summary>
        /// Handles the device trigger: restores a minimised window, brings it to the foreground
        /// when it lacks keyboard focus, switches to the first tab so the scan is visible, and then
        /// starts a scan through the same path as the main button. Passing null event arguments
        /// works because mainButton_Click never reads e.
        /// </summary>
        private void zendaNor_TriggerPressed(object sender, EventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
                this.WindowState = System.Windows.WindowState.Normal;
            if (!this.IsKeyboardFocusWithin)
                SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            if (this.tabControlMain.SelectedIndex != 0)
                this.tabControlMain.SelectedIndex = 0;

            this.mainButton_Click(sender, null);
        }

        /// <summary>
        /// Only the Removed message is acted on; other device messages are ignored.
        /// </summary>
        private void zendaNor_DeviceChanged(TruCheckUSB.TruCheckRemote.DeviceMessage message)
        {
            //Determine if the device had been pulled.

            if (message == TruCheckUSB.TruCheckRemote.DeviceMessage.Removed)
            {
                System.Windows.MessageBox.Show(this, "The unit was disconnected. The application will exit.\n", "Hardware Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);

                // ForceClose is set before Close so Window_Closing skips the confirm prompt and
                // still saves the layout and detaches the handlers.
                TruCheckUSB.ApplicationInfo.ForceClose = true;
                this.Close();
            }
        }

        private void zendaNor_OnComponentMessage(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            // Lets the control ask the user through this window: the message box is shown here and
            // the button the user pressed is handed back by writing it to the control's
            // MessageBoxResult property.
            zendaNor.MessageBoxResult = System.Windows.MessageBox.Show(text, caption, buttons, icon);
        }
        #endregion
        /// <summary>
        /// Turns a dialog's nullable result into a plain bool, so a dialog that returns null or
        /// false counts as not accepted.
        /// </summary>
        private static bool GetResult(bool? value)
        {
            return value ?? false;
        }
        /// <summary>
        /// True only when the control's active remote is the laser type; advancedSettings_Click
        /// uses it to choose between the laser and the standard advanced dialog.
        /// </summary>
        private bool IsLaserActive()
        {
            if (this.zendaNor.ActiveRemoteType == TruCheckUSB.TruCheckRemote.RemoteType.Laser)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Shows the scan mode text on the main button. When raised off the UI thread it re-invokes
        /// itself through the button's dispatcher; Invoke is synchronous, so the caller waits until
        /// the text is set.
        /// </summary>
        private void zendaNor_OnScanModeChange(object sender, String scanMode)
        {
            if (this.mainButton.Dispatcher.CheckAccess())
                this.buttonText.Text = scanMode;
            else
                this.mainButton.Dispatcher.Invoke(new TruCheckUSB.ScanModeChangeEventHandler(
                    this.zendaNor_OnScanModeChange), new object[] { sender, scanMode });
        }
        /// <summary>
        /// Drives the progress window from the control's per-area callbacks. Example with numAreas
        /// 3: area 0 opens the bar for 3 steps, areas 1 and 2 advance it, and a call with 3 ends
        /// the bar while the window stays open.
        /// </summary>
        private void zendaNor_OnScanProcess(int currentArea, int numAreas)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Area 0 starts a scan: the window is created on first use and shown with the area
                // count. Areas 1 to numAreas - 1 advance it. Any value at or above numAreas ends
                // the bar without closing the window; zendaNor_DisplayResults closes it.
                if (currentArea == 0)
                {
                    if (this.progressWindow == null)
                        this.progressWindow = new WindowProgress();
                    // The owner is set again on every scan because the window is reused when an
                    // earlier scan left it in place.
                    this.progressWindow.Owner = this;
                    this.progressWindow.Show(numAreas);
                }
                else if (currentArea < numAreas)
                {
                    this.progressWindow.UpdateProgress(currentArea);
                }
                else
                {
                    this.progressWindow.UpdateProgress(false);
                }
            }
            else
                this.Dispatcher.Invoke(new TruCheckUSB.MultiDecodeProcessEventHandler(this.zendaNor_OnScanProcess),
                    new object[] { currentArea, numAreas });
        }
        /// <summary>
        /// Builds every results view after a scan. It swaps the live control for a still image,
        /// asks the report for each area in turn to fill one SummaryReport row and the grade
        /// counters, then binds the grid, colours the overlay areas and writes the count labels and
        /// chart bars. Afterwards it closes the progress window, deals with the Excel job,
        /// optionally prints a strip report and applies flipping. The results, mode and decodedMode
        /// arguments are only used to forward the call when re-invoking on the UI thread.
        /// </summary>
        private void zendaNor_DisplayResults(object sender, TruCheckUSB.DecodeResults results, short mode, short decodedMode)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // The area count comes from the control, not from the arguments; it sizes the data
                // array, so each index i is at once a grid row, an overlay area and a report area.
                int numAreas = this.zendaNor.GetNumRegions();
                TruCheckMulti.SummaryReport[] data = new SummaryReport[numAreas];
                List<ChartInfo> stats = new List<ChartInfo>();
                int symbolsGood = 0, symbolsOrange = 0, symbolsRed = 0, symbolsNoDecode = 0;

                // The live control leaves the grid cell; the border built below has the same 610
                // by 458 size, margin, alignment and cell (row 1, column 0), so the layout does
                // not shift when the still image replaces it.
                this.controlGrid.Children.Remove(zendaNor);

                this.resultsImageBorder = new Border();
                this.resultsImageBorder.Margin = new Thickness(0, 0, 0, 6);
                this.resultsImageBorder.Width = 610;
                this.resultsImageBorder.Height = 458;
                this.resultsImageBorder.VerticalAlignment = VerticalAlignment.Bottom;
                this.resultsImageBorder.HorizontalAlignment = HorizontalAlignment.Center;
                this.resultsImageBorder.BorderBrush = Brushes.Black;
                this.resultsImageBorder.BorderThickness = new Thickness(1);
                this.resultsImage = new Image();
                this.resultsImage.Source = TruCheckUSB.ImageHelper.ConvertBitmapToBitmapSource(this.zendaNor.GetDiagnosticImage(TruCheckUSB.ImageType.NormalReport, -1));
                this.resultsImage.Stretch = Stretch.Fill;
                Grid.SetColumn(this.resultsImageBorder, 0);
                Grid.SetRow(this.resultsImageBorder, 1);
                // The still image sits at z-index 0 and the overlay at 1, so the drawn areas stay
                // above the image in the shared cell.
                Panel.SetZIndex(this.resultsImageBorder, 0);
                Panel.SetZIndex(this.selectionControl, 1);

                // When flipping for results is allowed, the still image is mirrored to match the
                // configured rotation: FlipX scales by (-1, 1), FlipY by (1, -1), FlipXY by (-1,
                // -1) and None by (1, 1). When flipping is disabled the image is left as captured
                // and the overlay is mirrored instead near the end of this method.
                if (!currentSystemSettings.disableFlippingForResults)
                {
                    switch (currentSystemSettings.ImageRotation)
                    {
                        case TruCheckUSB.SystemSettings.ImageRotations.None:
                            this.resultsImageBorder.LayoutTransform = new ScaleTransform(1, 1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipX:
                            this.resultsImageBorder.LayoutTransform = new ScaleTransform(-1, 1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipY:
                            this.resultsImageBorder.LayoutTransform = new ScaleTransform(1, -1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipXY:
                            this.resultsImageBorder.LayoutTransform = new ScaleTransform(-1, -1, 0, 0);
                            break;
                        default:
                            break;
                    }
                }

                this.resultsImageBorder.Child = this.resultsImage;
                this.controlGrid.Children.Add(this.resultsImageBorder);

                // SetCurrentSettings, ReportReady and InitializeUIResults run in this order for
                // area i before any report getter is called, so the getters below read that area's
                // values.
                for (int i = 0; i < numAreas; i++)
                {
                    this.zendaNor.report.SetCurrentSettings(i);
                    this.zendaNor.ReportReady();
                    this.zendaNor.report.InitializeUIResults(i);
                    data[i] = new SummaryReport();
                    data[i].symbologyType = this.zendaNor.report.Main_Symbology();
                    // Either of the two symbology texts marks an area where nothing was decoded;
                    // its row gets empty data and the grade F(0.0), it counts as not decoded, and
                    // it goes to the D + F bar.
                    if (data[i].symbologyType.Equals("Symbol Not Decoded") || data[i].symbologyType.Equals("NO DECODE"))
                    {
                        data[i].symbolData = "";
                        data[i].overallGrade = "F(0.0)";
                        data[i].applicationStandard = this.zendaNor.report.ApplicationStandard();
                        symbolsNoDecode++;
                    }
                    else
                    {
                        data[i].symbolData = this.zendaNor.report.Main_DecodedData();
                        data[i].overallGrade = this.zendaNor.report.OverallGrade();
                        data[i].applicationStandard = this.zendaNor.report.ApplicationStandard();
                        symbolsGood++;

                        // Chart counters: symbolsOrange feeds the A + B bar and also takes PASS
                        // grades, symbolsRed feeds C, and symbolsNoDecode feeds D + F, taking
                        // FAIL, any grade without A, B or C, and undecoded areas. PASS and FAIL
                        // are tested first because both contain the letter A and the letters are
                        // searched anywhere in the text. Example: grades A(3.6), C(2.2), F(0.4),
                        // PASS plus one undecoded area give A + B 2, C 1, D + F 2.
                        if (data[i].overallGrade.Contains("PASS"))
                        {
                            symbolsOrange++;
                        }
                        else if (data[i].overallGrade.Contains("FAIL"))
                        {
                            symbolsNoDecode++;
                        }
                        else if (data[i].overallGrade.Contains("A") || data[i].overallGrade.Contains("B"))
                        {
                            symbolsOrange++;
                        }
                        else if (data[i].overallGrade.Contains("C"))
                        {
                            symbolsRed++;
                        }
                        else
                        {
                            symbolsNoDecode++;
                        }
                    }

                    // Only while DisplayCU is on, each area's contrast uniformity is parsed from
                    // the general characteristics text and given to the overlay. The value is used
                    // only when a Contrast Uniformity entry is followed later on the same line by
                    // (2,4); the greedy pattern runs to the last opening bracket and the first run
                    // of digits in that match is taken. Example: "Contrast Uniformity 37 (2,4)"
                    // yields 37, and text without (2,4) yields 0.
                    if (TruCheckUSB.ApplicationInfo.DisplayCU)
                    {
                        string tempComposite = this.zendaNor.report.GeneralCharacteristics();
                        Match matchme = Regex.Match(tempComposite, @"Contrast Uniformity.*\(2,4\)");
                        if (matchme.Success)
                        {
                            matchme = Regex.Match(tempComposite, @"Contrast Uniformity.*\(");
                            matchme = Regex.Match(matchme.Value, @"\d+");
                            this.selectionControl.SetSelectedAreaContrastUniformityValue(
                                i, Convert.ToInt32(matchme.Value));
                        }
                        else
                        {
                            this.selectionControl.SetSelectedAreaContrastUniformityValue(
                                i, 0);
                        }
                    }
                }
                // Binding the array makes the grid create one row per area;
                // summaryDataGrid_LoadingRow colours each row as it is created.
                this.summaryDataGrid.AutoGenerateColumns = true;
                this.summaryDataGrid.ItemsSource = data;
                // An area's overlay colour tests the application standard first, PASS green and
                // FAIL red, and only then the grade letter: A or B green, C yellow, anything else
                // red. Because the standard is tested first, an area can be green on the overlay
                // while its grade is still counted in the D + F bar.
                for (int i = 0; i < data.Count(); i++)
                {
                    Color currentColor;
                    if (data[i].applicationStandard.Contains("PASS"))
                        currentColor = Colors.Green;
                    else if (data[i].applicationStandard.Contains("FAIL"))
                        currentColor = Colors.Red;
                    else if (data[i].overallGrade.Contains("A") || data[i].overallGrade.Contains("B"))
                        currentColor = Colors.Green;
                    else if (data[i].overallGrade.Contains("C"))
                        currentColor = Colors.Yellow;
                    else
                        currentColor = Colors.Red;

                    this.selectionControl.SetSelectedAreaGradeColor(i, currentColor);
                }
                this.summaryDataGrid.Columns[0].Header = "Symbology";
                this.summaryDataGrid.Columns[1].Header = "Overall Grade";
                this.summaryDataGrid.Columns[2].Header = "Application Standard";
                this.summaryDataGrid.Columns[3].Header = "Symbol Data";

                this.totalSymbolsLb.Width = 160;
                // Each label shows its cached prefix, a space and a count; for example a prefix of
                // "Total:" with 5 areas gives "Total: 5".
                this.totalSymbolsLb.Content = string.Format("{0} {1}", this.totalSymbolsLbContent, numAreas);
                this.symbolsDecodedLb.Width = 160;
                this.symbolsDecodedLb.Content = string.Format("{0} {1}", this.symbolsDecodedLbContent, symbolsGood);
                // symbolsGood is reused: after the decoded label is written it becomes the number
                // of undecoded areas, so 5 areas with 4 decoded gives 1. The D + F bar can show
                // more, because it also counts decoded areas that failed.
                symbolsGood = numAreas - symbolsGood;
                this.symbolsNoDecodeLb.Width = 160;
                this.symbolsNoDecodeLb.Content = string.Format("{0} {1}", this.symbolsNoDecodeLbContent, symbolsGood);

                // Three bars in a fixed order with fixed colours, each name carrying its count,
                // for example "C: 1".
                stats.Add(new ChartInfo
                {
                    nameGrades = "A + B: " + symbolsOrange.ToString(),
                    numGrades = symbolsOrange,
                    barColor = new SolidColorBrush(Colors.Green)
                });
                stats.Add(new ChartInfo
                {
                    nameGrades = "C: " + symbolsRed.ToString(),
                    numGrades = symbolsRed,
                    barColor = new SolidColorBrush(Colors.Yellow)
                });
                stats.Add(new ChartInfo
                {
                    nameGrades = "D + F: " + symbolsNoDecode.ToString(),
                    numGrades = symbolsNoDecode,
                    barColor = new SolidColorBrush(Colors.Red)
                });
                this.statBar.Visibility = Visibility.Visible;
                this.statChart.Visibility = Visibility.Visible;
                this.statBar.ItemsSource = stats;

                // The bar is completed, the window closed and the field cleared, so area 0 of the
                // next scan creates a new window.
                if (this.progressWindow != null)
                {
                    this.progressWindow.UpdateProgress(true);
                    this.progressWindow.Close();
                    this.progressWindow = null;
                }
                // When the settings' excelFile value is the string "true" and no job is open, the
                // user is offered the Spreadsheet Jobs dialog. The texts come from the control's
                // string resources when those exist, with English fallbacks otherwise.
                if (currentSystemSettings.excelFile.Equals("true") && isExcelOn != true)
                {
                    string excelFailMessage = this.zendaNor.StringResources == null ? "No Spreadsheet Job Detected Open. Open or Create a Spreadsheet Job?" : (this.zendaNor.StringResources[@"noSpreadsheetCaption"] as string);
                    string excelFailTitle = this.zendaNor.StringResources == null ? "Spreadsheet Job" : (string)this.zendaNor.StringResources[@"noSpreadsheetTitle"];
                    if (System.Windows.MessageBox.Show(excelFailMessage, excelFailTitle, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                        ShowExcelDialog();
                }
                // With a job open, two macros run after each scan: SetLogoPath receives the logo
                // file path and GetUSBData the serial file path, both in the data folder. Both go
                // through CallMacro, which marks the job closed and offers to reopen it if Excel
                // fails.
                if (isExcelOn == true)
                {
                    object[] oArgs = { "SetLogoPath", this.workingDir + "\\logo.jpg" };
                    this.CallMacro(this.pExcel, oArgs);
                    object[] oArgs2 = { "GetUSBData", this.workingDir + "\\serial.txt" };
                    this.CallMacro(this.pExcel, oArgs2);
                }

                // The automatic strip print passes false and area -1; the menu print passes true
                // and -1, and the overlay's request passes its selected area ID.
                if (currentSystemSettings.enableAutoPrintStrip)
                    this.zendaNor.PrintStripReport(false, -1);
                // Settings are read again after FlipForResults, so the disableFlippingForResults
                // test below sees the control's values after flipping, not the copy used earlier
                // in this method.
                this.zendaNor.FlipForResults();
                this.currentSystemSettings = this.zendaNor.GetSystemSettings();
                if (currentSystemSettings.disableFlippingForResults)
                {
                    // With flipping disabled the overlay is mirrored to match the rotation instead
                    // of the image; mainButton_Click resets it to identity before the next scan.
                    // There is no default case, so an unlisted rotation keeps the current
                    // transform.
                    switch (currentSystemSettings.ImageRotation)
                    {
                        case TruCheckUSB.SystemSettings.ImageRotations.None:
                            this.selectionControl.LayoutTransform = new ScaleTransform(1, 1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipX:
                            this.selectionControl.LayoutTransform = new ScaleTransform(-1, 1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipY:
                            this.selectionControl.LayoutTransform = new ScaleTransform(1, -1, 0, 0);
                            break;
                        case TruCheckUSB.SystemSettings.ImageRotations.FlipXY:
                            this.selectionControl.LayoutTransform = new ScaleTransform(-1, -1, 0, 0);
                            break;
                    }
                }
            }
            else
                this.Dispatcher.Invoke(new TruCheckUSB.ResultsEventHandler(
                    this.zendaNor_DisplayResults),
                    new object[] { sender, results, mode, decodedMode });
        }

        /// <summary>
        /// Fills the two PDF tabs when the control reports a rendered PDF, on the UI thread. Both
        /// reports are copied from the data folder to fixed names in the current directory,
        /// overwriting earlier copies, and the browsers are pointed at the copies by file URI. With
        /// DontInitPDF the tabs show an explanatory text instead. Nothing happens when ReportReady
        /// returns false.
        /// </summary>
        private void LoadPdfReport()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (this.zendaNor.ReportReady())
                {
                    try
                    {
                        System.IO.File.Copy(this.workingDir + "\\XSLreport.pdf", "pdfForAcrobat.pdf", true);
                        System.Threading.Thread.Sleep(50);
                        Uri address = new Uri("file:///" + System.IO.Directory.GetCurrentDirectory() + "/pdfForAcrobat.pdf", UriKind.RelativeOrAbsolute);
                        if (!TruCheckUSB.ApplicationInfo.DontInitPDF)
                            this.pdfSho.Navigate(address);
                        else
                            this.pdfSho.DocumentText = "Report not displayed because NoPDF was selected on command line.";
                        System.IO.File.Copy(this.workingDir + "\\XSLsummary.pdf", "sumPdfForAcrobat.pdf", true);
                        Uri address2 = new Uri("file:///" + System.IO.Directory.GetCurrentDirectory() + "/sumPdfForAcrobat.pdf", UriKind.RelativeOrAbsolute);
                        if (!TruCheckUSB.ApplicationInfo.DontInitPDF)
                            this.pdfSummarySho.Navigate(address2);
                        else
                            this.pdfSummarySho.DocumentText = "Summary Report not displayed because NoPDF was selected on command line.";

                        // Auto printing has its own try so a print failure shows as a print error
                        // and leaves the loaded tabs in place; each enabled report is handed to
                        // the shell's Print verb using its copied file.
                        try
                        {
                            if (currentSystemSettings.enableAutoPrint)
                            {
                                new System.Diagnostics.Process()
                                {
                                    StartInfo = new System.Diagnostics.ProcessStartInfo()
                                    {
                                        CreateNoWindow = false,
                                        Verb = "Print",
                                        FileName = "file:///" + System.IO.Directory.GetCurrentDirectory() + "/pdfForAcrobat.pdf"
                                    }
                                }.Start();
                            }
                            if (currentSystemSettings.enableAutoSummaryPrint)
                            {
                                new System.Diagnostics.Process()
                                {
                                    StartInfo = new System.Diagnostics.ProcessStartInfo()
                                    {
                                        CreateNoWindow = false,
                                        Verb = "Print",
                                        FileName = "file:///" + System.IO.Directory.GetCurrentDirectory() + "/sumPdfForAcrobat.pdf"
                                    }
                                }.Start();
                            }
                        }
                        catch (Exception exc)
                        {
                            System.Windows.MessageBox.Show("Could not Auto Print report:\n\n" + exc.Message, "Auto Print Error",
                                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any failure while copying or navigating, such as a missing report file,
                        // ends the whole load with one message, and auto printing is skipped for
                        // that report set.
                        System.Windows.MessageBox.Show("An Exception was thrown while attempting to load the report tabs:\n\n" + exc.Message, "Acrobat Error",
                            MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    }
                }
            }
            else
                this.Dispatcher.Invoke(new TruCheckUSB.PdfRenderedEventHandler(
                    this.LoadPdfReport));
        }

        /// <summary>
        /// Clears the chart, the grid and the counts before a new scan, putting back the label
        /// prefixes cached in Window_Loaded; when called off the UI thread it re-invokes itself
        /// there. The still results image is left to mainButton_Click.
        /// </summary>
        private void CleanUpResults()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.statBar.ItemsSource = null;
                this.summaryDataGrid.ItemsSource = null;
                this.totalSymbolsLb.Content = this.totalSymbolsLbContent;
                this.symbolsDecodedLb.Content = this.symbolsDecodedLbContent;
                this.symbolsNoDecodeLb.Content = this.symbolsNoDecodeLbContent;
            }
            else
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(this.CleanUpResults));

        }
        #region Event Handlers ***************************************************************
        private void summaryDataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            SummaryReport item = (SummaryReport)e.Row.DataContext;

            // Every row gets font size 12 and a solid background brush; the foreground is chosen
            // together with the colour below.
            e.Row.FontSize = 12;

            // Same colour rules as the area map in zendaNor_DisplayResults. Text is black
            // only on the yellow C rows so it stays readable, and white elsewhere.
            Color currentColor;
            if (item.applicationStandard.Contains("PASS"))
            {
                currentColor = Colors.Green;
                e.Row.Foreground = System.Windows.Media.Brushes.White;
            }
            else if (item.applicationStandard.Contains("FAIL"))
            {
                currentColor = Colors.Red;
                e.Row.Foreground = System.Windows.Media.Brushes.White;
            }
            else if (item.overallGrade.Contains("A") || item.overallGrade.Contains("B"))
            {
                currentColor = Colors.Green;
                e.Row.Foreground = System.Windows.Media.Brushes.White;
            }
            else if (item.overallGrade.Contains("C"))
            {
                currentColor = Colors.Yellow;
                e.Row.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                currentColor = Colors.Red;
                e.Row.Foreground = System.Windows.Media.Brushes.White;
            }
            e.Row.Background = new SolidColorBrush(currentColor);
        }

        /// <summary>
        /// Releasing the mouse on the grid highlights the overlay area with the same index as the
        /// selected row, since row i was built from area i; -1 means no row is selected and is
        /// ignored.
        /// </summary>
        private void summaryDataGrid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int selectedIndex = this.summaryDataGrid.SelectedIndex;

            if (selectedIndex != -1)
                this.selectionControl.HighlightSelectedArea(selectedIndex);
        }

        /// <summary>
        /// Opens the detail window for the selected row; ShowSymbolInfoWindow ignores the -1
        /// returned when no row is selected.
        /// </summary>
        private void summaryDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ShowSymbolInfoWindow(this.summaryDataGrid.SelectedIndex);
        }


        #endregion *********************************************************
        #region Menu Event Handlers ****************************************
        /// <summary>
        /// Starts a scan. The order matters: old results are cleared, the PDF tabs blanked, the
        /// current layout written to debug.tos and the areas pushed to the control in the
        /// configured rotation, all before StartScan. The overlay transform is reset and the still
        /// image swapped back for the live control so the scan shows in the same cell. Selection on
        /// the overlay is then allowed only while the control is in live mode.
        /// </summary>
        private void mainButton_Click(object sender, RoutedEventArgs e)
        {
            this.CleanUpResults();
            this.pdfSho.DocumentText = "---";
            this.pdfSummarySho.DocumentText = "---";
            this.selectionControl.SaveAreaManagerToFile(this.workingDir + "\\debug.tos");
            // Settings stay null until Window_ContentRendered, so a scan started before that skips
            // pushing the areas.
            if (this.currentSystemSettings != null)
                this.zendaNor.SetSelectedAreas(this.selectionControl.GetSelectionsList(this.currentSystemSettings.ImageRotation));
            this.selectionControl.LayoutTransform = new System.Windows.Media.ScaleTransform(1, 1, 0, 0);
            if (this.controlGrid.Children.Contains(this.resultsImageBorder))
                this.controlGrid.Children.Remove(this.resultsImageBorder);

            if (!this.controlGrid.Children.Contains(this.zendaNor))
            {
                this.zendaNor.Width = 610;
                this.zendaNor.Height = 458;
                Grid.SetRow(this.zendaNor, 1);
                Grid.SetColumn(this.zendaNor, 0);
                // Inserting at the overlay's index minus one places the control earlier in the
                // child list than the overlay, so the overlay draws above it; the grid canvas is
                // then cleared and savedWhichGrid reset to 0 for the returning control.
                this.controlGrid.Children.Insert(this.controlGrid.Children.IndexOf(this.selectionControl) - 1, this.zendaNor);
                this.zendaNor.ClearGridCanvas();
                this.zendaNor.savedWhichGrid = 0;
            }

            this.zendaNor.StartScan();

            this.selectionControl.AllowSelection = zendaNor.InLiveMode;
        }
        /// <summary>
        /// Reloads the settings from the control and shares that object with the overlay;
        /// Window_Closing later writes the overlay's DefaultSettings back to the control.
        /// </summary>
        private void UpdateCurrentSettingsFromControl()
        {
            this.currentSystemSettings = this.zendaNor.GetSystemSettings();
            this.selectionControl.DefaultSettings = this.currentSystemSettings;
        }

        /// <summary>
        /// Leaves multi mode: SwitchMode makes Window_Closing close without asking, and the PDF
        /// tabs are set to placeholder text before the window closes.
        /// </summary>
        private void SingleMode_Click(object sender, RoutedEventArgs e)
        {

            TruCheckUSB.ApplicationInfo.SwitchMode = true;
            this.pdfSho.DocumentText = "---";
            this.pdfSummarySho.DocumentText = "---";
            this.Close();
        }

        /// <summary>
        /// Loads a saved area layout into the overlay. The layout folder under the data path is
        /// created when missing, and any failure there is ignored so the dialog still opens. The
        /// current directory is saved and restored around the dialog because LoadPdfReport copies
        /// and opens the report PDFs relative to it.
        /// </summary>
        private void open_Click(object sender, RoutedEventArgs e)
        {
            string current = System.IO.Directory.GetCurrentDirectory();
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "TruCheck Files|*.tos";
            ofd.Multiselect = false;
            ofd.InitialDirectory = TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files";
            if (!System.IO.Directory.Exists(TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files"))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files");
                }
                catch { }
            }

            bool? result = ofd.ShowDialog();

            // ShowDialog gives null or false when cancelled, so only an accepted choice is loaded.
            if (result == true && result != null)
                this.selectionControl.RestoreAreaManagerFromFile(ofd.FileName);
            System.IO.Directory.SetCurrentDirectory(current);
        }

        /// <summary>
        /// Writes the overlay's area layout to a chosen .tos file, with the same folder creation
        /// and current-directory handling as open_Click.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            string current = System.IO.Directory.GetCurrentDirectory();
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = "TruCheck Setup Files|*.tos";
            sfd.InitialDirectory = TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files";
            if (!System.IO.Directory.Exists(TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files"))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(TruCheckUSB.ApplicationInfo.DataPath + "\\Layout Files");
                }
                catch { }
            }
            bool? result = sfd.ShowDialog();

            if (result == true && result != null)
                this.selectionControl.SaveAreaManagerToFile(sfd.FileName);
            System.IO.Directory.SetCurrentDirectory(current);
        }
        /// <summary>
        /// Always asks for the user password, unlike the menu items that ask only when their
        /// restriction is on. Only a correct password opens the change dialog, and after that
        /// dialog closes the settings it was given are pushed to the control whatever it returned.
        /// </summary>
        private void changePassword_Click(object sender, RoutedEventArgs e)
        {
            bool passCheck = true;
            TruCheckUSB.Password passDlg = new TruCheckUSB.Password();
            passDlg.Owner = this;
            passDlg.Icon = this.Icon;
            if (GetResult(passDlg.ShowDialog()))
            {
                passCheck = zendaNor.VerifyUserPassword(passDlg.GetPassword());
                if (!passCheck)
                {
                    System.Windows.MessageBox.Show("Password error please try again!!!", "Password Error");
                }

            }
            else
            {
                passCheck = false;
            }

            if (passCheck)
            {
                TruCheckUSB.ChangePassword changePasswordDialog = new TruCheckUSB.ChangePassword();
                changePasswordDialog.Owner = this;
                changePasswordDialog.Icon = this.Icon;
                changePasswordDialog.ShowDialog(this.currentSystemSettings);
                zendaNor.SetSystemSettings(currentSystemSettings);
            }
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks for the password only when restrictSettings is on. Report paths are refreshed from
        /// the control before the dialog opens, and only an accepted dialog writes the settings and
        /// the user information back to the control.
        /// </summary>
        private void settings_Click(object sender, RoutedEventArgs e)
        {
            bool passCheck = true;
            if (this.currentSystemSettings.restrictSettings)
                passCheck = this.VerifyUserPassword();

            if (passCheck)
            {
                TruCheckUSB.UserInfo uinfo = this.zendaNor.GetUserInformation();
                TruCheckUSB.Settings settingsd = new TruCheckUSB.Settings();
                settingsd.Owner = this;
                settingsd.Icon = this.Icon;
                this.currentSystemSettings = this.zendaNor.UpdateReportPaths(this.currentSystemSettings);
                if (GetResult(settingsd.ShowDialog(uinfo, this.currentSystemSettings)))
                {
                    zendaNor.SetSystemSettings(currentSystemSettings);
                    zendaNor.SetUserInformation(uinfo);
                }
            }
        }

        /// <summary>
        /// Asks for the password only when restrictCalibration is on. The overlay's areas are
        /// pushed to the control before the calibration dialog opens, settings are reread after it
        /// closes, and the nocal.dat marker is deleted so Window_ContentRendered no longer shows
        /// the calibration warning on later starts.
        /// </summary>
        private void calibrateRemote_Click(object sender, RoutedEventArgs e)
        {
            bool passCheck = true;
            if (this.currentSystemSettings.restrictCalibration)
                passCheck = this.VerifyUserPassword();

            if (passCheck)
            {
                this.zendaNor.SetSelectedAreas(this.selectionControl.GetSelectionsList(this.currentSystemSettings.ImageRotation));
                TruCheckUSB.Calibrate calib = new TruCheckUSB.Calibrate();
                calib.Owner = this;
                calib.Icon = this.Icon;
                calib.ShowDialog(zendaNor, this.hardwarePresent);
                this.currentSystemSettings = this.zendaNor.GetSystemSettings();
                if (System.IO.File.Exists(this.workingDir + "\\Settings\\" + "nocal.dat"))
                {
                    System.IO.File.Delete(this.workingDir + "\\Settings\\" + "nocal.dat");
                }
            }

        }

        /// <summary>
        /// Always asks for the advanced password; a cancelled prompt does nothing and shows no
        /// message. The laser remote gets its own dialog, and in either case the settings are
        /// reread afterwards.
        /// </summary>
        private void advancedSettings_Click(object sender, RoutedEventArgs e)
        {
            TruCheckUSB.Password passDlg = new TruCheckUSB.Password();
            passDlg.Owner = this;
            passDlg.Icon = Icon;
            if (GetResult(passDlg.ShowDialog()))
            {
                if (zendaNor.VerifyAdvancedPassword(passDlg.GetPassword()))
                {
                    if (IsLaserActive())
                    {
                        TruCheckUSB.AdvLaserSettings laserSetDialog = new TruCheckUSB.AdvLaserSettings();
                        laserSetDialog.Owner = this;
                        laserSetDialog.Icon = Icon;
                        laserSetDialog.ShowDialog(zendaNor, hardwarePresent);
                    }
                    else
                    {
                        TruCheckUSB.AdvSettings advSetDialog = new TruCheckUSB.AdvSettings();
                        advSetDialog.Owner = this;
                        advSetDialog.Icon = Icon;
                        advSetDialog.ShowDialog(zendaNor, hardwarePresent);
                    }
                    currentSystemSettings = zendaNor.GetSystemSettings();
                }
                else
                {
                    System.Windows.MessageBox.Show("Password error please try again!!!", "Password Error");
                }
            }
        }

        private void sendToExcel_Click(object sender, RoutedEventArgs e)
        {
            ShowExcelDialog();
        }

        /// <summary>
        /// Shared password prompt for the restricted menu items: returns true only when the dialog
        /// is accepted and the control accepts the password. A wrong password also shows an error
        /// message; a cancelled prompt returns false silently.
        /// </summary>
        private bool VerifyUserPassword()
        {
            bool passCheck = true;
            TruCheckUSB.Password passDlg = new TruCheckUSB.Password();
            passDlg.Owner = this;
            passDlg.Icon = this.Icon;
            if (GetResult(passDlg.ShowDialog()))
            {
                passCheck = zendaNor.VerifyUserPassword(passDlg.GetPassword());
                if (!passCheck)
                    System.Windows.MessageBox.Show("Password error please try again!!!", "Password Error");
            }
            else passCheck = false;
            return passCheck;
        }

        private void calibrationLog_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the calibration log as a modal dialog owned by this window.
            TruCheckUSB.CalibrationLog calLogWin = new TruCheckUSB.CalibrationLog();
            calLogWin.Owner = this;
            calLogWin.Icon = this.Icon;
            calLogWin.ShowDialog();

        }

        private void mnuItemOpenDebugFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Ralmevio Debug File|*.wdf";
            // RestoreDirectory puts the current directory back after the dialog, which open_Click
            // and save_Click do by hand.
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == true)
                this.zendaNor.LoadDebugFile(ofd.FileName, false);
        }

        private void mnuItemSaveNow_Click(object sender, RoutedEventArgs e)
        {
            // Saves the control's debug information, then deletes the debug.tos layout that
            // mainButton_Click writes before each scan; File.Delete does not throw when the file
            // is absent.
            this.zendaNor.SaveDebugInfo();
            System.IO.File.Delete(this.workingDir + "\\debug.tos");
        }

        private void mnuItemSaveBeforeVerify_Click(object sender, RoutedEventArgs e)
        {
            // Copies the menu item's IsChecked value to the control on each click.
            this.zendaNor.SaveDebugBeforeVerify = this.mnuItemSaveBeforeVerify.IsChecked;
        }

        private void about_Click(object sender, RoutedEventArgs e)
        {
            TruCheckUSB.About aboutDlg = new TruCheckUSB.About();
            aboutDlg.Owner = this;
            aboutDlg.Icon = this.Icon;
            // The imager and board serial numbers are read from the control and given to the
            // dialog before it opens.
            aboutDlg.UpdateConfigInfo(this.zendaNor.ImagerSerialNumber, this.zendaNor.BoardSerialNumber);
            aboutDlg.ShowDialog();
        }
        #endregion ***************************************************************************
        #region Excel File Handling **********************************************************
        /// <summary>
        /// Opens the Spreadsheet Jobs dialog with the current job, operator and roll, and when it
        /// is accepted acts on the button chosen: 1 opens a new or selected job and runs
        /// GetOperatorRoll with operator, roll and job number, 2 opens a job without that macro, 3
        /// closes the open job, 4 runs SetOperatorRoll with operator and roll, and 5 closes the job
        /// and moves its file to the archive folder.
        /// </summary>
        private void ShowExcelDialog()
        {
            // The first element of each array is the macro name passed to Application.Run; the
            // other slots are overwritten with the dialog's values before the call, so
            // GetOperatorRoll gets three arguments and SetOperatorRoll two.
            object[] oArgs =
            {"GetOperatorRoll","GetOperatorRoll","GetOperatorRoll","GetOperatorRoll"};
            object[] oArgs1 =
            {"SetOperatorRoll","SetOperatorRoll","SetOperatorRoll"};
            TruCheckUSB.ExcelMain excelDialog = new TruCheckUSB.ExcelMain(workingDir, xlsFileName, operatorNum, rollNum);
            excelDialog.Owner = this;
            excelDialog.Icon = this.Icon;
            bool var = GetResult(excelDialog.ShowDialog());
            if (var)
            {
                switch (excelDialog.buttonClicked)
                {
                    case 1: //Load select new job
                        CallExcel(false, excelDialog.targetPath, excelDialog.sourcePath, excelDialog.newJob);
                        // CallExcel returned before touching the open job, so the macro step is
                        // skipped.
                        if (jobOverwriteDeclined) break;
                        // The fields store placeholders for empty values, while the macro receives
                        // the dialog's strings as typed.
                        ValidateOperatorRoll(excelDialog.operStr, excelDialog.rollStr);
                        oArgs[1] = excelDialog.operStr;
                        oArgs[2] = excelDialog.rollStr;
                        oArgs[3] = excelDialog.jobNum;
                        CallMacro(this.pExcel, oArgs);
                        break;
                    case 2: //Load current job
                        CallExcel(false, excelDialog.targetPath, excelDialog.sourcePath, excelDialog.newJob);
                        break;
                    case 3: //Close open job
                        if (isExcelOn == true)
                        {
                            CallExcel(true);
                        }
                        break;
                    case 4: //Save Data
                        if (isExcelOn == true)
                        {
                            // The fields take the new operator and roll only after the macro call;
                            // with no job open the user is told and both fields fall back to
                            // placeholder text.
                            oArgs1[1] = excelDialog.operStr;
                            oArgs1[2] = excelDialog.rollStr;
                            CallMacro(this.pExcel, oArgs1);
                            operatorNum = excelDialog.operStr;
                            rollNum = excelDialog.rollStr;
                        }
                        else
                        {
                            string noOpenMessage = this.zendaNor.StringResources == null ? "No Spreadsheet Job Detected Open. Open a Spreadsheet Job and then set Operator Name/Roll Number." : this.zendaNor.StringResources[@"noSpreadsheetOpenWithInstruction"] as string;
                            string noOpenTitle = this.zendaNor.StringResources == null ? "Spreadsheet Job" : (string)this.zendaNor.StringResources[@"noSpreadsheetTitle"];
                            MessageBox.Show(noOpenMessage, noOpenTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            operatorNum = "No Operator is defined";
                            rollNum = "No Roll is defined";
                        }
                        break;
                    case 5: //Archive
                        if (isExcelOn == true)
                        {
                            // The name is read before closing because CallExcel(true) releases
                            // pBook. The file then moves from Active Spreadsheets under the data
                            // folder to the archive folder the Spreadsheet Jobs dialog keeps.
                            string tempName = pBook.Name;
                            CallExcel(true);
                            string sourcePath = this.workingDir + "\\Active Spreadsheets";
                            string archivedPath = TruCheckUSB.RegistryAccess.GetStringRegistryValue("ExcelArchiveFolder", this.workingDir + "\\Archived Spreadsheets");
                            bool exists = System.IO.Directory.Exists(archivedPath);
                            if (!exists)
                                System.IO.Directory.CreateDirectory(archivedPath);
                            try
                            {
                                System.IO.File.Move(sourcePath + "\\" + tempName, archivedPath + "\\" + tempName);
                                break;
                            }
                            catch (Exception excExcel)
                            {
                                MessageBox.Show(excExcel.Message, "Excel Error");
                                break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the job workbook. With none open it opens the path in the settings' excelFile,
        /// first asking for a file when that value has fewer than 20 characters and storing the
        /// choice in the registry. With one open it saves and closes it, quits Excel, releases the
        /// three COM objects and forces a collection so the references are let go. isClosing only
        /// controls the retry in the catch.
        /// </summary>
        private void CallExcel(System.Boolean isClosing)
        {
            try
            {
                // Missing.Value fills the optional parameters of Workbooks.Open, which is called
                // through reflection with an en-US culture.
                Object ms = System.Reflection.Missing.Value;
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
                if (isExcelOn == false)
                {
                    if (currentSystemSettings.excelFile.Length < 20)
                    {
                        string path = System.Windows.Forms.Application.ExecutablePath;
                        path = path.Substring(0, path.LastIndexOf("\\"));
                        Microsoft.Win32.OpenFileDialog fd = new Microsoft.Win32.OpenFileDialog();
                        fd.InitialDirectory = path;
                        fd.ShowDialog();
                        this.currentSystemSettings.excelFile = fd.FileName;
                        TruCheckUSB.RegistryAccess.SetStringRegistryValue("ExcelFilePath", currentSystemSettings.excelFile);
                    }
                    // A new Excel instance is created for each open and made visible once the
                    // workbook has opened.
                    this.pExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    this.pBooks = this.pExcel.Workbooks;
                    this.pBook = (Microsoft.Office.Interop.Excel._Workbook)this.pBooks.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, this.pBooks, new object[] { currentSystemSettings.excelFile, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms }, ci);
                    this.pExcel.Visible = true;
                    this.isExcelOn = true;
                }
                else
                {
                    // Save comes before Close(false), so the job keeps its data even though Close
                    // is told not to save.
                    this.pBook.Save();
                    this.pBook.Close(false, ms, ms);
                    this.pExcel.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pBook);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pBooks);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pExcel);
                    GC.Collect();
                    this.isExcelOn = false;
                }
            }
            catch (Exception e)
            {
                isExcelOn = false;
                // On either of these two COM error codes the open job is treated as lost and
                // opening is tried again, unless the call was closing; any other error is shown.
                // isExcelOn was cleared just before, so the retry takes the opening branch.
                if (e.Message.Contains("0x80010108") || e.Message.Contains("0x80010114"))
                {
                    if (!isClosing)
                        CallExcel(false);
                }
                else MessageBox.Show(e.Message, "Excel Error");
            }
            // Whatever path was taken, a closed job resets the three texts to their placeholders.
            if (this.isExcelOn == false)
            {
                xlsFileName = "No Job is open";
                operatorNum = "No Operator is defined";
                rollNum = "No Roll is defined";
            }
        }

        /// <summary>
        /// Opens the job at path, closing any open workbook first. With createJob the template at
        /// source is copied to path; an existing file there needs confirmation, and a refusal sets
        /// jobOverwriteDeclined and returns before anything changes. After a successful open the
        /// job name is taken from the path, and for an existing job the operator and roll are read
        /// from its Main sheet.
        /// </summary>
        private void CallExcel(System.Boolean isClosing, System.String path, System.String source, System.Boolean createJob)
        {
            bool overWrite = false;
            jobOverwriteDeclined = false;
            if (createJob && System.IO.File.Exists(path))
            {
                string jobAlreadyExistsMessage = this.zendaNor.StringResources == null ? "Job name already exists. Override the existing Job?" : (string)this.zendaNor.StringResources[@"jobAleadyExists"];
                string warningTitle = this.zendaNor.StringResources == null ? "Warning" : (string)this.zendaNor.StringResources[@"warning"];
                if (System.Windows.MessageBox.Show(jobAlreadyExistsMessage,
                    warningTitle, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
                {
                    jobOverwriteDeclined = true;
                    return;
                }
                overWrite = true;
            }
            try
            {
                Object ms = System.Reflection.Missing.Value;
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
                if (this.isExcelOn == true)
                {
                    this.pBook.Save();
                    this.pBook.Close(false, ms, ms);
                    this.pExcel.Quit();

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pBook);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pBooks);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.pExcel);
                    GC.Collect();
                    this.isExcelOn = false;
                }
                // The copy runs after the old workbook has been closed, so a file that is
                // currently open as the job can be deleted and replaced.
                if (createJob == true)
                {
                    if (overWrite)
                        System.IO.File.Delete(path);
                    System.IO.File.Copy(source, path);
                }
                if (this.isExcelOn == false)
                {
                    this.pExcel = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    this.pBooks = this.pExcel.Workbooks;
                    this.pBook = (Microsoft.Office.Interop.Excel._Workbook)this.pBooks.GetType().InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, this.pBooks, new object[] { path, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms, ms }, ci);
                    this.pExcel.Visible = true;
                    this.isExcelOn = true;
                }
            }
            catch (Exception e)
            {
                isExcelOn = false;
                // Same retry as the one-argument overload, repeated with the same path, source and
                // createJob values.
                if (e.Message.Contains("0x80010108") || e.Message.Contains("0x80010114"))
                {
                    if (!isClosing)
                        CallExcel(false, path, source, createJob);
                }
                else MessageBox.Show(e.Message, "Excel Error");
            }
            if (this.isExcelOn == true)
            {
                // The name is cut at the last backslash and then at the last dot: a path ending in
                // \Jobs\Lot7.xlsm gives Lot7.xlsm and then Lot7.
                this.xlsFileName = path.Substring(path.LastIndexOf("\\") + 1);
                this.xlsFileName = this.xlsFileName.Substring(0, this.xlsFileName.LastIndexOf('.'));
                if (createJob == false)
                {
                    // The operator comes from cell C3 and the roll from D3 of the sheet named
                    // Main, built by ConvertExcelNumericColumnToLetters with row 3 and columns 3
                    // and 4; Convert.ToString turns an empty cell into an empty string, which
                    // ValidateOperatorRoll replaces with a placeholder.
                    this.sheetCollection = (Microsoft.Office.Interop.Excel.Sheets)this.pBook.Worksheets;
                    this.wbSheet = (Microsoft.Office.Interop.Excel._Worksheet)this.sheetCollection["Main"];
                    this.activeCell = wbSheet.get_Range(this.ConvertExcelNumericColumnToLetters(3, 3), this.ConvertExcelNumericColumnToLetters(3, 3));
                    this.operatorNum = Convert.ToString((object)this.activeCell.Value2);
                    this.activeCell = wbSheet.get_Range(this.ConvertExcelNumericColumnToLetters(3, 4), this.ConvertExcelNumericColumnToLetters(3, 4));
                    this.rollNum = Convert.ToString((object)this.activeCell.Value2);
                    ValidateOperatorRoll(this.operatorNum, this.rollNum);
                }
            }
            else
            {
                // The placeholder texts come from the control's string resources when those exist,
                // with English fallbacks otherwise.
                this.xlsFileName = this.zendaNor.StringResources == null ? "No Job is open" : (string)this.zendaNor.StringResources[@"noJobOpen"];
                this.operatorNum = this.zendaNor.StringResources == null ? "No Operator is defined" : (string)this.zendaNor.StringResources[@"noOperatorDfined"];
                this.rollNum = this.zendaNor.StringResources == null ? "No Roll is defined" : (string)this.zendaNor.StringResources[@"noRollDefined"];
            }
        }
        /// <summary>
        /// Builds an A1-style cell reference from a row and a 1-based column. Columns 1 to 26 give
        /// one letter; larger columns give two, from (column - 1) / 26 and (column - 1) % 26 + 1,
        /// each added to 64 to reach an ASCII capital. Examples: (3, 3) gives C3; (2, 112) gives
        /// 111 / 26 = 4 and 111 % 26 + 1 = 8, so D and H, and DH2.
        /// </summary>
        private System.String ConvertExcelNumericColumnToLetters(System.Int32 row, System.Int32 column)
        {
            System.String columnAbc = "AAAA";
            if ((column > 0) && (column < 27))
            {
                int mod = (column - 1) % 26 + 1;
                char data = Convert.ToChar(64 + mod);
                columnAbc = data.ToString();
            }
            else
            {
                if (column > 0)
                {
                    int mod = (column - 1) % 26 + 1;
                    int div = (column - 1) / 26;

                    char data = Convert.ToChar(64 + div);
                    char data2 = Convert.ToChar(64 + mod);
                    columnAbc = data.ToString() + data2.ToString();
                }
            }
            columnAbc += System.Convert.ToString(row);
            return columnAbc;
        }

        /// <summary>
        /// Runs a workbook macro through Application.Run by reflection; oArgs holds the macro name
        /// followed by its arguments. Nothing runs while no job is open. On any failure the job is
        /// marked closed and the user may reopen one through ShowExcelDialog, which can itself lead
        /// back here.
        /// </summary>
        private void CallMacro(System.Object oApp, System.Object[] oArgs)
        {
            try
            {
                if (this.isExcelOn == true)
                    oApp.GetType().InvokeMember("Run", System.Reflection.BindingFlags.InvokeMethod, null, oApp, oArgs);
            }
            catch (Exception e)
            {
                isExcelOn = false;
                string excelOpenProblemMessage = this.zendaNor.StringResources == null ? "There has been a problem with accessing the excel file. Please make sure that Excel is open and that macros are enabled. Would you like to reopen previously selected job?" : (string)this.zendaNor.StringResources[@"excelOpenProblem"];
                MessageBoxResult result = System.Windows.MessageBox.Show(excelOpenProblemMessage, "Unable to acces Excel",
                    System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Error);
                if (result == MessageBoxResult.Yes)
                    this.ShowExcelDialog();
                else
                    return;
            }
        }
        /// <summary>
        /// Stores operator and roll, replacing null or empty values with placeholder sentences so
        /// the Spreadsheet Jobs dialog gets text instead of a blank.
        /// </summary>
        private void ValidateOperatorRoll(System.String oper, System.String roll)

        {
            if ((oper == "") || (oper == null))
            {
                this.operatorNum = "No Operator is defined";
            }
            else
            {
                this.operatorNum = oper;
            }
            if ((roll == "") || (roll == null))
            {
                this.rollNum = "No Roll is defined";
            }
            else
            {
                this.rollNum = roll;
            }
        }

        /// <summary>
        /// Reads cell DH2 of the Main sheet (row 2, column 112) as text and converts it to an int;
        /// a null cell value converts to 0.
        /// </summary>
        private System.Int32 GetCurrentSpreadsheetRow()
        {
            int rown;
            string temp = "xxxxx";
            this.sheetCollection = (Microsoft.Office.Interop.Excel.Sheets)this.pBook.Worksheets;
            this.wbSheet = (Microsoft.Office.Interop.Excel._Worksheet)this.sheetCollection["Main"];
            this.activeCell = wbSheet.get_Range(this.ConvertExcelNumericColumnToLetters(2, 112), this.ConvertExcelNumericColumnToLetters(2, 112));
            temp = (string)this.activeCell.Value2;
            rown = System.Convert.ToInt32(temp);
            return rown;
        }
        #endregion ***************************************************************************
        #region Main Window Event Handlers ***************************************************
        /// <summary>
        /// Runs once before the window is first rendered. It captures the label prefixes, reads the
        /// shared paths and flags, takes the shared control and subscribes to its six events,
        /// places the control in the grid ahead of the overlay, wires the summary grid, builds the
        /// update worker and timer, and closes the splash screen. Settings and the saved layout are
        /// loaded later, in Window_ContentRendered.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Captured before any code appends counts, since these values serve as the fixed
            // prefixes from then on.
            this.totalSymbolsLbContent = this.totalSymbolsLb.Content;
            this.symbolsDecodedLbContent = this.symbolsDecodedLb.Content;
            this.symbolsNoDecodeLbContent = this.symbolsNoDecodeLb.Content;
            this.workingDir = TruCheckUSB.ApplicationInfo.DataPath;
            this.hardwarePresent = TruCheckUSB.ApplicationInfo.IsHardwarePresent;
            this.mainImage = new System.Windows.Media.Imaging.BitmapImage();
            this.updateInfo = new TruCheckUSB.UpdateInfo(this.workingDir);
            this.zendaNor = TruCheckUSB.ApplicationInfo.TCControl;
            this.rollNum = "No Roll is defined";
            this.xlsFileName = "No Job is open";
            this.operatorNum = "No Operator is defined";
            this.isExcelOn = false;

            this.updateWorkerRunning = false;

            this.pdfSho.DocumentText = "---";
            this.pdfSummarySho.DocumentText = "---";

            zendaNor.InMultiMode = true;

            // Each subscription here is undone in Window_Closing with a new delegate; delegate
            // equality compares target and method, so those new instances remove these handlers.
            this.zendaNor.ScanResults += new TruCheckUSB.ResultsEventHandler(this.zendaNor_DisplayResults);
            this.zendaNor.TriggerEvent += new TruCheckUSB.TriggerEventHandler(this.zendaNor_TriggerPressed);
            this.zendaNor.OnScanProcess += new TruCheckUSB.MultiDecodeProcessEventHandler(this.zendaNor_OnScanProcess);
            this.zendaNor.OnScanModeChange += new TruCheckUSB.ScanModeChangeEventHandler(this.zendaNor_OnScanModeChange);
            this.zendaNor.OnComponentMessage += new TruCheckUSB.MessageBoxEventHandler(this.zendaNor_OnComponentMessage);
            this.zendaNor.PdfRendered += new TruCheckUSB.PdfRenderedEventHandler(LoadPdfReport);

            //Regardless of rotation, the control and the selection control have
            //to be the same size in landscape.

            this.zendaNor.Width = 610;
            this.zendaNor.Height = 458;
            this.zendaNor.Margin = new Thickness(0, 0, 0, 6);
            this.zendaNor.VerticalAlignment = VerticalAlignment.Bottom;
            this.zendaNor.HorizontalAlignment = HorizontalAlignment.Center;
            Grid.SetRow(this.zendaNor, 1);
            // Inserted before the overlay in the child list, as in mainButton_Click, so the
            // overlay draws above the live control.
            this.controlGrid.Children.Insert(this.controlGrid.Children.IndexOf(this.selectionControl) - 1, this.zendaNor);
            // The overlay shares the control's string resources, so this must follow the
            // assignment of zendaNor.
            this.selectionControl.StringResources = this.zendaNor.StringResources;
            this.summaryDataGrid.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.summaryDataGrid_MouseUp);
            this.summaryDataGrid.LoadingRow += new EventHandler<System.Windows.Controls.DataGridRowEventArgs>(summaryDataGrid_LoadingRow);
            this.summaryDataGrid.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.summaryDataGrid_MouseDoubleClick);


            //Contruct the update worker.
            updateWorker = new System.ComponentModel.BackgroundWorker();
            // Cancellation is allowed but no progress is reported; DoWork and RunWorkerCompleted
            // keep the updateWorkerRunning guard.
            updateWorker.WorkerReportsProgress = false;
            updateWorker.WorkerSupportsCancellation = true;
            updateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.updateWorker_DoWork);
            updateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.updateWorker_RunWorkerCompleted);

            this.updateCheckTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            this.updateCheckTimer.Tick += new EventHandler(this.updateCheckTimer_Tick);
            // TimeSpan(1, 0, 0) is one hour; ticks are raised on the dispatcher at idle priority.
            this.updateCheckTimer.Interval = new TimeSpan(1, 0, 0);

            TruCheckUSB.SplashScreen.SetStatusMessage("Loading Settings");
            //Mode specific init.
            zendaNor.InMultiMode = true;

            SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            TruCheckUSB.SplashScreen.CloseSplashScreen();
            if (TruCheckUSB.ApplicationInfo.UseSoftwareRendering)
            {
                // Software-only rendering is applied to this window's composition target, reached
                // through its HwndSource.
                System.Windows.Interop.HwndSource hwndSource = System.Windows.PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
                System.Windows.Interop.HwndTarget hwndTarget = hwndSource.CompositionTarget;
                hwndTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
        }
        /// <summary>
        /// Finishes start-up after the first render: loads the control's panels, attaches the
        /// device-change handler, reads the settings, restores the layout saved in last.tos at the
        /// previous close, and gives the overlay the control's image size. Without hardware it
        /// warns and marks the title as demo mode; with hardware it shows the calibration warning
        /// while nocal.dat exists and otherwise lets the control check its calibration reminder.
        /// The first update check starts last.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            this.zendaNor.LoadActivePanels();
            this.zendaNor.AddDeviceChangeEvent(new TruCheckUSB.TruCheckRemote.DeviceEventHandler(this.zendaNor_DeviceChanged));
            this.UpdateCurrentSettingsFromControl();

            // last.tos is written by Window_Closing, so the areas from the previous session come
            // back; without the file the overlay keeps its state.
            if (System.IO.File.Exists(workingDir + "\\last.tos"))
                this.selectionControl.RestoreAreaManagerFromFile(workingDir + "\\last.tos");

            this.selectionControl.ImageWidth = this.zendaNor.ImageWidth;
            this.selectionControl.ImageHeight = this.zendaNor.ImageHeight;
            if (this.hardwarePresent == false)
            {
                this.Title = "Ralmevio TruCheck (Demo Mode)";
                System.Windows.MessageBox.Show(this, "Please check connections and make sure necessary drivers are installed.\nTo troubleshoot hardware issues please run the Hardware Wizard from\n\"Start . All Programs . Ralmevio Inc . Hardware Troubleshooting Wizard\"\n",
                    "Verifier not found! Starting in demo mode", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
            }

            else
            {
                string noCalFile = this.workingDir + "\\Settings\\" + "nocal.dat";
                // While nocal.dat exists the calibration warning replaces the control's reminder
                // check; calibrateRemote_Click deletes the file after calibration.
                if (System.IO.File.Exists(noCalFile))
                {
                    System.Windows.MessageBox.Show(this, this.zendaNor.StringResources[@"calWarningText"] as string, this.zendaNor.StringResources[@"calWarningTitle"] as string,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, System.Windows.MessageBoxResult.OK);
                }
                else zendaNor.CheckForCalReminder();
            }

            this.updateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Decides whether the window may close. ForceClose and SwitchMode close without asking;
        /// otherwise an OK/Cancel prompt decides, and Cancel sets e.Cancel. On close the layout is
        /// saved to last.tos, the update decision is passed on through ApplicationInfo, the scan is
        /// aborted, the overlay's default settings are saved to the control, and every handler
        /// attached to the shared control is detached.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string confirmExitMessage = this.zendaNor.StringResources == null ? "Are you sure you want to exit?" : (string)this.zendaNor.StringResources[@"areYouSureExit"];
            if (TruCheckUSB.ApplicationInfo.ForceClose ||
                TruCheckUSB.ApplicationInfo.SwitchMode ||
                    (
                    (!TruCheckUSB.ApplicationInfo.SwitchMode) &&
                        System.Windows.MessageBox.Show(confirmExitMessage, "Confirm", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.OK
                    )
               )
            {
                this.selectionControl.SaveAreaManagerToFile(this.workingDir + "\\last.tos");
                TruCheckUSB.ApplicationInfo.InstallUpdate = this.updateInfo.installUpdate;
                TruCheckUSB.ApplicationInfo.InstallerFilename = this.updateInfo.fileName;
                zendaNor.AbortScan();
                zendaNor.SetSystemSettings(this.selectionControl.DefaultSettings, true);

                this.zendaNor.ScanResults -= new TruCheckUSB.ResultsEventHandler(this.zendaNor_DisplayResults);
                this.zendaNor.TriggerEvent -= new TruCheckUSB.TriggerEventHandler(this.zendaNor_TriggerPressed);
                this.zendaNor.OnScanProcess -= new TruCheckUSB.MultiDecodeProcessEventHandler(this.zendaNor_OnScanProcess);
                this.zendaNor.OnScanModeChange -= new TruCheckUSB.ScanModeChangeEventHandler(this.zendaNor_OnScanModeChange);
                this.zendaNor.OnComponentMessage -= new TruCheckUSB.MessageBoxEventHandler(this.zendaNor_OnComponentMessage);
                this.zendaNor.PdfRendered -= new TruCheckUSB.PdfRenderedEventHandler(LoadPdfReport);
                // The device handler is removed through the control's own method, matching
                // AddDeviceChangeEvent in Window_ContentRendered.
                this.zendaNor.RemoveDeviceChangeEvent(new TruCheckUSB.TruCheckRemote.DeviceEventHandler(this.zendaNor_DeviceChanged));
            }
            else e.Cancel = true;
        }

        private void Close_Window()
        {
        }
        /// <summary>
        /// Hands the shared control back: it is cleaned up for a mode switch and removed from
        /// controlGrid, since a WPF element can have only one parent and another window may add it
        /// next.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {

            this.zendaNor.CleanUpForModeSwitch();
            this.controlGrid.Children.Remove(this.zendaNor);
        }
        #endregion ***************************************************************************

        /// <summary>
        /// Opens the detail dialog for one zero-based area index; negative indices do nothing. It
        /// gathers the area's decode and diagnostic images and the full report image, calls
        /// ReportReady, and passes the area's selection, taken from the list with rotation None
        /// rather than the configured rotation used by mainButton_Click.
        /// </summary>
        private void ShowSymbolInfoWindow(int areaIndex)
        {
            if (areaIndex >= 0)
            {
                System.Windows.Media.ImageSource decImage = TruCheckUSB.ImageHelper.ConvertBitmapToBitmapSource(this.zendaNor.GetDiagnosticImage(TruCheckUSB.ImageType.Decode, areaIndex));
                // -1 is the same argument used for the full results image in
                // zendaNor_DisplayResults; the decode and diagnostic images are for this
                // one area.
                System.Windows.Media.ImageSource normalImage = TruCheckUSB.ImageHelper.ConvertBitmapToBitmapSource(this.zendaNor.GetDiagnosticImage(TruCheckUSB.ImageType.NormalReport, -1));
                System.Windows.Media.ImageSource diagImage = TruCheckUSB.ImageHelper.ConvertBitmapToBitmapSource(this.zendaNor.GetDiagnosticImage(TruCheckUSB.ImageType.DiagReport, areaIndex));

                this.zendaNor.ReportReady();
                WinSymbolInfo winSymInfo = new WinSymbolInfo();
                winSymInfo.Owner = this;
                winSymInfo.Icon = this.Icon;

                winSymInfo.ShowDialog(areaIndex, this.zendaNor,
                    this.selectionControl.SelectedAreaSettings, normalImage, diagImage, decImage,
                    this.selectionControl.GetSelectionsList(TruCheckUSB.SystemSettings.ImageRotations.None)[areaIndex]);
                winSymInfo = null;
            }
        }

        private void selectionControl_CurrentGroupIDChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Shows the overlay's current group ID in the group text block.
            this.groupID.Text = System.Convert.ToString(this.selectionControl.CurrentGroupID);
        }

        /// <summary>
        /// SelectedAreaID minus one is the zero-based index ShowSymbolInfoWindow expects; -1 means
        /// no area was hit, so a double click on empty space starts a scan instead.
        /// </summary>
        private void selectionControl_DoubleClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            int selectedArea = this.selectionControl.SelectedAreaID;
            if (selectedArea != -1)
                this.ShowSymbolInfoWindow(selectedArea - 1);
            else
                this.mainButton_Click(sender, e);
        }

        private void mnuItemActivateFeature_Click(object sender, RoutedEventArgs e)
        {
            // Opens the feature manager for the shared control as a dialog owned by this window.
            TruCheckUSB.FeatureManager fm = new TruCheckUSB.FeatureManager(this.zendaNor);
            fm.Owner = this;
            fm.ShowDialog();
        }

        private void selectionControl_PrintStripReport(object sender, RoutedEventArgs e)
        {
            // Prints the strip report for the area selected on the overlay, passing false like the
            // automatic print after a scan.
            this.zendaNor.PrintStripReport(false, this.selectionControl.SelectedAreaID);
        }

        /// <summary>
        /// Shows settings for one area or the defaults when the overlay asks. The password check
        /// repeats VerifyUserPassword inline and applies only when restrictSettings is on. Only
        /// accepted default settings are sent to the control; for an area nothing further happens
        /// here after the dialog.
        /// </summary>
        private void selectionControl_SettingsRequested(TruCheckUSB.SystemSettings settings, bool isDefault)
        {
            bool passCheck = true;
            if (this.currentSystemSettings.restrictSettings)
            {
                TruCheckUSB.Password passDlg = new TruCheckUSB.Password();
                passDlg.Owner = this;
                passDlg.Icon = this.Icon;
                if (GetResult(passDlg.ShowDialog()))
                {
                    passCheck = zendaNor.VerifyUserPassword(passDlg.GetPassword());
                    if (!passCheck)
                    {
                        System.Windows.MessageBox.Show("Password error please try again!!!", "Password Error");
                    }

                }
                else
                {
                    passCheck = false;
                }

            }
            if (passCheck)
            {
                TruCheckUSB.Settings settingsd = new TruCheckUSB.Settings();
                settingsd.Owner = this;
                settingsd.Icon = this.Icon;
                if (GetResult(settingsd.ShowDialog(settings)))
                {
                    if (isDefault)
                        this.zendaNor.SetSystemSettings(settings);
                }
            }


        }

        #region Printing Functions ***********************************************
        private void mnuItemPSR_Click(object sender, RoutedEventArgs e)
        {
            // Menu strip report with area -1 and true, unlike the false passed by the automatic
            // and per-area prints.
            this.zendaNor.PrintStripReport(true, -1);
        }
        #endregion ***************************************************************************
        #region Update Code below ************************************************************
        /// <summary>
        /// Shows the update window; the check frequency chosen there is stored in the registry, and
        /// when an install was requested the window closes so Window_Closing can pass the installer
        /// details to ApplicationInfo.
        /// </summary>
        private void mnuItemUpdate_Click(object sender, RoutedEventArgs e)
        {
            TruCheckUSB.Update updateWindow = new TruCheckUSB.Update(this.updateInfo);
            updateWindow.Owner = this;
            updateWindow.Icon = this.Icon;
            updateWindow.ShowAsDialog(this);
            TruCheckUSB.RegistryAccess.SetStringRegistryValue("CheckForUpdate", this.updateInfo.whenToCheck.ToString());
            if (this.updateInfo.installUpdate == true)
                this.Close();
        }

        /// <summary>
        /// Runs on the update worker's thread. whenToCheck is read from the registry with default
        /// 1: 1 offers any build newer than the installed build number, 2 only a newer critical
        /// build, and any other value skips the check. An offer appears only when the state is not
        /// NoToolOrNoNetwork and the version is above the revision skipped earlier. The prompt runs
        /// on the UI thread through Dispatcher.Invoke, which blocks this thread until the user
        /// answers.
        /// </summary>
        private void CheckForUpdate()
        {
            bool anUpdateExists = false;
            // Revision the user chose to skip earlier, 0 when the registry holds none.
            int alreadySkippedRevision = System.Convert.ToInt32(TruCheckUSB.RegistryAccess.GetStringRegistryValue(
                "SkipRevision", "0"));
            string message = null;
            TruCheckUSB.Update updateWindow = null;
            updateInfo.StringResources = this.zendaNor.StringResources;
            updateInfo.whenToCheck = System.Convert.ToInt16(TruCheckUSB.RegistryAccess.GetStringRegistryValue(
                "CheckForUpdate", "1"));
            if (updateInfo.whenToCheck == 1)
            {
                updateInfo.CheckForUpdate();
                // updateBuild is compared with the installed build number, the same number written
                // into the message.
                if (updateInfo.updateBuild > 4578)
                {
                    message =
                        "A software update is available for download.\n\n" +
                            "Version Installed: 3.03.74." + 4578 + "\n" +
                                    "Version Available: " + updateInfo.uvString +
                                        "\n\nWould you like to download the new version?";
                    anUpdateExists = true;
                }
            }
            else if (updateInfo.whenToCheck == 2)
            {
                updateInfo.CheckForUpdate();
                if (updateInfo.criticalBuild > 4578)
                {
                    message =
                        "A critical software update is available for download.\n\n" +
                            "Version Installed: 3.03.74." + 4578 + "\n" +
                                    "Version Available: " + updateInfo.uvString +
                                        "\n\nWould you like to download the new version?";
                    anUpdateExists = true;
                }
            }
            if (anUpdateExists == true)
            {
                if (updateInfo.state != TruCheckUSB.UpdateState.NoToolOrNoNetwork)
                {
                    if (updateInfo.updateVersion > (ulong)alreadySkippedRevision)
                    {
                        this.Dispatcher.Invoke(new System.Action(() =>
                            {
                                TruCheckUSB.CustomMessageBox cmb = new TruCheckUSB.CustomMessageBox();
                                cmb.Owner = this;
                                cmb.Icon = this.Icon;

                                TruCheckUSB.CustomMessageBoxResult result =
                                    cmb.ShowAsDialog(this, message, "Update Available");
                                switch (result)
                                {
                                    case TruCheckUSB.CustomMessageBoxResult.Yes:
                                        updateWindow = new TruCheckUSB.Update(this.updateInfo);
                                        updateWindow.Owner = this;
                                        updateWindow.Icon = this.Icon;
                                        updateWindow.ShowAsDialog(this);
                                        TruCheckUSB.RegistryAccess.SetStringRegistryValue("CheckForUpdate",
                                            this.updateInfo.whenToCheck.ToString());
                                        if (this.updateInfo.installUpdate == true)
                                            this.Close();
                                        break;
                                    // Skip stores criticalBuild as the skipped revision; later
                                    // checks compare updateVersion against that stored value.
                                    case TruCheckUSB.CustomMessageBoxResult.Skip:
                                        TruCheckUSB.RegistryAccess.SetStringRegistryValue("SkipRevision",
                                            this.updateInfo.criticalBuild.ToString());
                                        break;
                                    case TruCheckUSB.CustomMessageBoxResult.No:
                                        break;
                                }
                            }));
                    }
                }
            }
        }

        private void updateCheckTimer_Tick(object sender, System.EventArgs e)
        {
            // Each tick starts another background check on the update worker.
            this.updateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// DoWork runs on a pool thread; the flag is set here and cleared in RunWorkerCompleted,
        /// which BackgroundWorker raises on the thread that started it.
        /// </summary>
        private void updateWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (updateWorkerRunning == false)
            {
                updateWorkerRunning = true;
                this.CheckForUpdate();
            }
        }

        private void updateWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.updateWorkerRunning = false;
        }

        /// <summary>
        /// Asks for the password only when restrictUserJobInfo is on. After the dialog closes, the
        /// user name from the edited user information and the dialog's Windows-name choice are
        /// copied into the settings, and both the settings and the user information go back to the
        /// control.
        /// </summary>
        private void UserInformation_Click(object sender, RoutedEventArgs e)
        {
            bool passCheck = true;
            if (this.currentSystemSettings.restrictUserJobInfo)
                passCheck = this.VerifyUserPassword();

            if (passCheck)
            {
                TruCheckUSB.UserInfo uinfo = this.zendaNor.GetUserInformation();
                TruCheckUSB.UserInformation uinfoDlg = new TruCheckUSB.UserInformation(this.currentSystemSettings.useWindowsUserName, this.currentSystemSettings.currUserName, uinfo);
                uinfoDlg.Owner = this;
                uinfoDlg.ShowDialog();
                this.currentSystemSettings.currUserName = uinfo.UserName;
                this.currentSystemSettings.useWindowsUserName = uinfoDlg.UseWindowsUserName;
                zendaNor.SetSystemSettings(this.currentSystemSettings);
                zendaNor.SetUserInformation(uinfo);
            }
        }
        private void revisionLog_Click(object sender, RoutedEventArgs e)
        {
            // Shows the revision log as a modal dialog owned by this window.
            TruCheckUSB.RevisionLog revLogWin = new TruCheckUSB.RevisionLog();
            revLogWin.Owner = this;
            revLogWin.Icon = this.Icon;
            revLogWin.ShowDialog();
        }
        #endregion ***************************************************************************
        #region Status window code************************************************************
        /// <summary>
        /// Shows a status dialog from any thread by invoking onto the dispatcher; ShowAsDialog is
        /// modal, so the calling thread waits until the dialog closes. The window gets the message
        /// and 0 at creation, then the given step size and maximum.
        /// </summary>
        protected void CreateAndShowStatusWindow(string message, int stepSize, int maximum)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.frmStatus = new TruCheckUSB.CloseWindow(message, 0);
                    this.frmStatus.Owner = this;
                    this.frmStatus.StepSize = stepSize;
                    this.frmStatus.ProgressMaximum = maximum;
                    this.frmStatus.ShowAsDialog();
                }));
        }
        #endregion
        #region Website Links ****************************************************************
        private void Support_Click(object sender, RoutedEventArgs e)
        {
            // Opens the default mail client through the shell's mailto handling, with a prefilled
            // support subject.
            string mailUrl = "mailto:support@vendor.example?subject=RalmevioTruCheckSupport%20Request%20For%20Version%203.03.74";
            System.Diagnostics.Process.Start(mailUrl);
        }

        private void Site_Click(object sender, RoutedEventArgs e)
        {
            // Opens the support web page in the default browser through the shell.
            System.Diagnostics.Process.Start("http://www.vendor.example/support");
        }
        #endregion

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/TruCheck;component/multimode%20windows/windowmain.xaml", System.UriKind.Relative);






            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Called by the markup loader for each element that has a name or an event, identified
            // by connectionId. Case 1 is the window itself and attaches the four lifetime
            // handlers; the other cases store controls in fields and attach their handlers. The
            // IDs must stay in step with the loaded markup.
            switch (connectionId)
            {
                case 1:
                    ((TruCheckMulti.MainWindow)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
                    ((TruCheckMulti.MainWindow)(target)).Closed += new System.EventHandler(this.Window_Closed);
                    ((TruCheckMulti.MainWindow)(target)).ContentRendered += new System.EventHandler(this.Window_ContentRendered);
                    ((TruCheckMulti.MainWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
                    return;
                case 2:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.SingleMode_Click);
                    return;
                case 3:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.open_Click);
                    return;
                case 4:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.save_Click);
                    return;
                case 5:
                    this.mnuItemPSR = ((System.Windows.Controls.MenuItem)(target));
                    this.mnuItemPSR.Click += new System.Windows.RoutedEventHandler(this.mnuItemPSR_Click);
                    return;
                case 6:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.changePassword_Click);
                    return;
                case 7:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.exit_Click);
                    return;
                case 8:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.settings_Click);
                    return;
                case 9:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.UserInformation_Click);
                    return;
                case 10:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.calibrateRemote_Click);
                    return;
                case 11:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.advancedSettings_Click);
                    return;
                case 12:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.sendToExcel_Click);
                    return;
                case 13:
                    this.helpHeader = ((System.Windows.Controls.MenuItem)(target));
                    return;
                case 14:
                    this.mnuItemActivateFeature = ((System.Windows.Controls.MenuItem)(target));
                    this.mnuItemActivateFeature.Click += new System.Windows.RoutedEventHandler(this.mnuItemActivateFeature_Click);
                    return;
                case 15:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.calibrationLog_Click);
                    return;
                case 16:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.revisionLog_Click);
                    return;
                case 17:
                    this.mnuItemOpenDebugFile = ((System.Windows.Controls.MenuItem)(target));
                    this.mnuItemOpenDebugFile.Click += new System.Windows.RoutedEventHandler(this.mnuItemOpenDebugFile_Click);
                    return;
                case 18:
                    this.mnuItemSaveNow = ((System.Windows.Controls.MenuItem)(target));
                    this.mnuItemSaveNow.Click += new System.Windows.RoutedEventHandler(this.mnuItemSaveNow_Click);
                    return;
                case 19:
                    this.mnuItemSaveBeforeVerify = ((System.Windows.Controls.MenuItem)(target));
                    this.mnuItemSaveBeforeVerify.Click += new System.Windows.RoutedEventHandler(this.mnuItemSaveBeforeVerify_Click);
                    return;
                case 20:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.about_Click);
                    return;
                case 21:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.Support_Click);
                    return;
                case 22:
                    ((System.Windows.Controls.MenuItem)(target)).Click += new System.Windows.RoutedEventHandler(this.Site_Click);
                    return;
                case 23:
                    this.tabControlMain = ((System.Windows.Controls.TabControl)(target));
                    return;
                case 24:
                    this.controlGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 25:
                    this.statisticalInfoGb = ((System.Windows.Controls.GroupBox)(target));
                    return;
                case 26:
                    this.totalSymbolsLb = ((System.Windows.Controls.Label)(target));
                    return;
                case 27:
                    this.symbolsDecodedLb = ((System.Windows.Controls.Label)(target));
                    return;
                case 28:
                    this.symbolsNoDecodeLb = ((System.Windows.Controls.Label)(target));
                    return;
                case 29:
                    this.mainButton = ((System.Windows.Controls.Button)(target));
                    this.mainButton.Click += new System.Windows.RoutedEventHandler(this.mainButton_Click);
                    return;
                case 30:
                    this.buttonText = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 31:
                    this.selectionControl = ((TruCheckMultiControls.SelectionControl)(target));
                    this.selectionControl.DoubleClicked += new System.Windows.RoutedEventHandler(this.selectionControl_DoubleClicked);
                    this.selectionControl.PrintStripReport += new System.Windows.RoutedEventHandler(this.selectionControl_PrintStripReport);
                    this.selectionControl.CurrentGroupIDChanged += new System.Windows.RoutedEventHandler(this.selectionControl_CurrentGroupIDChanged);
                    this.selectionControl.AreaSettingsRequested += new TruCheckUSB.AreaSettingsRequestedEventHandler(this.selectionControl_SettingsRequested);
                    return;
                case 32:
                    this.gridLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 33:
                    this.summaryDataGrid = ((System.Windows.Controls.DataGrid)(target));
                    return;
                case 34:
                    this.statChart = ((System.Windows.Controls.DataVisualization.Charting.Chart)(target));
                    return;
                case 35:
                    this.statBar = ((System.Windows.Controls.DataVisualization.Charting.ColumnSeries)(target));
                    return;
                case 36:
                    this.TabItem_2 = ((System.Windows.Controls.TabItem)(target));
                    return;
                case 37:
                    this.pdfSummarySho = ((System.Windows.Forms.WebBrowser)(target));
                    return;
                case 38:
                    this.TabItem_3 = ((System.Windows.Controls.TabItem)(target));
                    return;
                case 39:
                    this.pdfSho = ((System.Windows.Forms.WebBrowser)(target));
                    return;
                case 40:
                    this.groupLabel = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 41:
                    this.groupID = ((System.Windows.Controls.TextBlock)(target));
                    return;
            }
            // An ID outside the listed cases falls through and marks the content as loaded.
            this._contentLoaded = true;
        }
    }
}
