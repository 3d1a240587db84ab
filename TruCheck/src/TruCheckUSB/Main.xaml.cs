/*
 * Runs the main verifier window. At startup it takes the shared zendaNor control from
 * ApplicationInfo, hosts it in the layout and subscribes to its scan, report, trigger, device and
 * tab events. Each decode result becomes grade texts, colored backgrounds and detail grids.
 * Toolbar, menu and checkbox handlers keep the 1D/2D buttons, the settings context and zendaNor's
 * decode mode in step, and they redraw the form from currentSystemSettings through
 * UpdateFormBasedOnSettings. An optional Excel job is driven over COM: it is opened, created,
 * closed or archived from a dialog, and workbook macros run after each result. Startup goes
 * Window_Loaded, then Window_ContentRendered, and Window_Closing removes every subscription and
 * saves the settings.
 */
namespace TruCheckUSB {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Threading;
    using System.Diagnostics;
    using Microsoft.Win32;
    using Forms = System.Windows.Forms;
    using TruCheckUSB.TruCheckRemote;
    using System.Windows.Input;
    using System.Globalization;
    using Excel = Microsoft.Office.Interop.Excel;
    using System.Timers;
    using Ionic.Zip;
    using System.Security;
    using System.Text.RegularExpressions;

    public partial class Main : Window {
        /// <summary>
        /// Bit mask of grid overlays (ScaledImage flags) handed to ShowDiagnosticImage.
        /// Window_Loaded seeds it with the LW0 and LW1 bits. GridMenuOptionChanged and each camera
        /// result rebuild it from the checks on menuItem1 to menuItem5.
        /// </summary>
        byte showGrid = 0;
        /// <summary>
        /// Mirror of toolBarBtn4's checked state, copied again wherever that button changes. The
        /// image buttons read it to choose between passing showGrid and passing 0.
        /// </summary>
        bool isGridEnabled = false;
        /// <summary>
        /// Set once a report PDF has been handed to the pdfSho viewer.
        /// </summary>
        Boolean acrobatReady = false;
        /// <summary>
        /// True while a LoopScan thread runs. btnGoLive_Click uses it to choose between starting a
        /// loop and asking the running loop to stop.
        /// </summary>
        Boolean looping = false;
        /// <summary>
        /// Loop menu toggle. When it is set, the next Go Live starts LoopScan on a worker thread
        /// instead of a single scan, and LoopScan clears it when it exits.
        /// </summary>
        Boolean loopScan = false;
        /// <summary>
        /// Stop request for LoopScan, set by a second Go Live click or by Window_Closing. The loop
        /// tests it between its waits.
        /// </summary>
        Boolean abortLoop = false;
        /// <summary>
        /// True while pExcel, pBooks and pBook refer to an open workbook. Every COM call site
        /// checks it, and any Excel failure clears it.
        /// </summary>
        Boolean isExcelOn = false;
        /// <summary>
        /// Handshake with LoopScan: cleared before each scan, set by the VerificationCompleted
        /// event and polled once a second by the loop thread.
        /// </summary>
        Boolean gotResults = false;
        /// <summary>
        /// Copied from ApplicationInfo in InitVariables. It decides the demo-mode title and the
        /// calibration checks at startup, and it is passed to the calibration and advanced dialogs.
        /// </summary>
        Boolean hardwarePresent = false;
        /// <summary>
        /// Set by every reset so that the next visit to the SRP tab sets that control up once from
        /// the current original image.
        /// </summary>
        Boolean setupSRPControl;
        /// <summary>
        /// Tracks whether the acceptance row is shown, so the decoded-data margins move only when
        /// that state changes. InitVariables starts it as true.
        /// </summary>
        Boolean isMilTextVisible;
        /// <summary>
        /// Set after a job is created or opened, so the first result afterwards skips the
        /// symbology-changed prompt. It is cleared once the per-result macros have run.
        /// </summary>
        Boolean newXlsJobCreatedOpened = false;
        /// <summary>
        /// Set by CallExcel when the user refuses to overwrite an existing job file, so
        /// ShowExcelDialog stops before it runs the job macro.
        /// </summary>
        Boolean jobOverwriteDeclined = false;
        /// <summary>
        /// Roll number shown in the Excel job dialog. It holds a placeholder text while no job is
        /// open or no roll was given.
        /// </summary>
        String rollNum;
        /// <summary>
        /// Job name (file name without folder or extension) shown in the Excel dialog, or a
        /// placeholder when no job is open.
        /// </summary>
        string xlsFileName;
        string operatorNum;
        /// <summary>
        /// Symbology text of the last result seen while a job was open. A change from it brings up
        /// the prompt to open or create another job. It stays null until the first such result.
        /// </summary>
        string prevSymbology = null;
        /// <summary>
        /// Diagnostic image type (original, black/white, blurred) the camera image buttons show.
        /// Every Go Live and every camera result reset it to Original.
        /// </summary>
        ImageType lastImage = ImageType.Original;
        /// <summary>
        /// Shared verifier control, taken from ApplicationInfo.TCControl in InitVariables. Nearly
        /// every handler calls into it, so it must be assigned before any event or click can
        /// arrive.
        /// </summary>
        ZendaNor zendaNor = null;
        /// <summary>
        /// Working copy of the settings. It is refreshed from zendaNor after dialogs and written
        /// back with SetSystemSettings. It stays null until Window_ContentRendered loads it, which
        /// is why ResetFields tests it for null.
        /// </summary>
        SystemSettings currentSystemSettings = null;
        /// <summary>
        /// COM references into the open Excel instance. pExcel, pBooks and pBook are released
        /// together when a job closes. The sheet and range fields are reused for single-cell reads
        /// of the Main sheet.
        /// </summary>
        Excel.Range activeCell;
        Excel.Sheets sheetCollection;
        Excel._Workbook pBook;
        Excel.Workbooks pBooks;
        Excel._Worksheet wbSheet;
        Excel.ApplicationClass pExcel;
        /// <summary>
        /// Root folder for the settings markers, job spreadsheets, archive, logo and serial files.
        /// InitVariables copies it from ApplicationInfo.DataPath.
        /// </summary>
        public string dataPath = null;
        /// <summary>
        /// Set for the span of one update check so that DoWork skips CheckForUpdate while another
        /// check is still marked as running.
        /// </summary>
        Boolean updateWorkerRunning = false;
        /// <summary>
        /// When true, 1D and 2D exclude each other, so checking one unchecks the other.
        /// UpdateToolbarAndMenus decides it from the remote type.
        /// </summary>
        bool exclusiveMode = false;
        /// <summary>
        /// State of the online update check. The background check, the Update dialog and
        /// Window_Closing all use it; Window_Closing passes its install choice to ApplicationInfo.
        /// </summary>
        UpdateInfo updateInfo;
        /// <summary>
        /// Runs CheckForUpdate off the UI thread. It is started at ContentRendered and on each
        /// updateCheckTimer tick.
        /// </summary>
        BackgroundWorker updateWorker;
        /// <summary>
        /// Idle-priority timer whose tick starts updateWorker again. InitVariables sets its
        /// Interval to one hour.
        /// </summary>
        DispatcherTimer updateCheckTimer;
        /// <summary>
        /// Turns the report's HTML detail fragments into rows of the four detail grids after each
        /// result.
        /// </summary>
        TranslateHTML transHTML = null;

        /// <summary>
        /// Win32 call that brings this window to the front at startup, and when the hardware
        /// trigger fires while keyboard focus is elsewhere.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Emulator scenario window. It is created once on first use and reused, and Window_Closing
        /// closes it.
        /// </summary>
        VerificationSimulationLoader verificationScenarioWindow;
        /// <summary>
        /// Progress dialog created by CreateAndShowStatusWindow and closed by CloseDialog.
        /// </summary>
        protected CloseWindow frmStatus = null;
        /// <summary>
        /// Builds only the XAML. All wiring to zendaNor waits for Window_Loaded, because the
        /// control is taken from ApplicationInfo there.
        /// </summary>
        public Main() {
            InitializeComponent();
        }

        // there has got to be a better way to do this than to create a method for bool?
        private static bool GetResult(bool? value) {
            // A null dialog result counts as false, so every caller treats it like Cancel.
            return (value.HasValue) ? value.Value : false;
        }

        private void zendaNor_DisplayCycleResults(object sender, DecodeResults results) {
        }

        /// <summary>
        /// Only the Laser remote type takes the laser paths; every other type takes the camera paths.
        /// </summary>
        private bool IsLaserActive() {
            // The remote type is read on every call, so the result follows remote changes without
            // any cached state.
            return zendaNor.ActiveRemoteType == RemoteType.Laser;
        }

        /// <summary>
        /// Subscribed in Window_ContentRendered. It keeps the magnify toolbar button in step with
        /// the zoom state zendaNor reports, so zoom changes made inside the control update the
        /// button.
        /// </summary>
        private void zendaNor_ZoomModeChanged(ZoomModes zMode) {
            toolBarBtn3.IsChecked = (zMode == ZoomModes.ZoomedIn);
        }

        /// <summary>
        /// Sets the Go Live caption from zendaNor's scan-mode event. Off the UI thread it calls
        /// itself again through the button's dispatcher, because WPF controls may only be touched
        /// on their own thread.
        /// </summary>
        void zendaNor_ChangeButtonText(object sender, String buttonText) {
            if (btnGoLive.Dispatcher.CheckAccess()) btnGoLive.Content = buttonText;
            else btnGoLive.Dispatcher.Invoke(new ScanModeChangeEventHandler(zendaNor_ChangeButtonText), new object[] { sender, buttonText });

        }

        /// <summary>
        /// Sets the flag that LoopScan polls to learn that the scan it started has finished
        /// verifying.
        /// </summary>
        void zendaNor_VerificationCompleted() {
            gotResults = true;
        }

        /// <summary>
        /// Runs on its own thread, started from btnGoLive_Click, and repeats scans until abortLoop
        /// is set. Each pass clears gotResults, starts a scan and waits in one-second steps for
        /// VerificationCompleted or an abort. It then waits for the scan to finish and forces a
        /// full collection before the next pass. Camera remotes get StartScan twice, 250 ms apart.
        /// </summary>
        private void LoopScan() {
            while (!abortLoop) {
                gotResults = false;
                Thread.Sleep(250);

                if (!IsLaserActive()) {
                    zendaNor.StartScan();
                    Thread.Sleep(250);
                }

                zendaNor.StartScan();
                // Polls once a second, so a result or an abort is noticed within about a second.
                // gotResults is written by the event handler on another thread.
                while (!gotResults && !abortLoop) {
                    Thread.Sleep(1000);
                }
                // Waits for the scan to end before the next pass or the exit, also when the wait
                // above ended through abortLoop.
                zendaNor.WaitTillScanDone();
                GC.Collect(2, GCCollectionMode.Forced);
                GC.WaitForPendingFinalizers();
                Thread.Sleep(100);
            }
            // Clearing both flags lets the next Go Live start afresh. The menu check is reset
            // through the window's dispatcher because this code runs on the loop thread.
            looping = false;
            loopScan = false;
            this.Dispatcher.Invoke((Action)(() => { loopMode.IsChecked = loopScan; }));
        }

        /// <summary>
        /// Clears every result display before a scan or after a settings change: the grade texts
        /// and their backgrounds, the four detail grids, both letter grids and the side panel. On
        /// camera remotes it also turns off magnify and grid and selects the original-image button,
        /// while laser remotes keep their hotkey buttons. It marks the SRP control for setup and,
        /// when HIBC checking is on, relabels the format and acceptance rows.
        /// </summary>
        private void ResetFields() {

            if (!IsLaserActive()) {
                toolBarBtn3.IsChecked = false;
                toolBarBtn4.IsChecked = false;
                // Keeps isGridEnabled equal to the button just cleared, which is false.
                isGridEnabled = toolBarBtn4.IsChecked;
            }
            setupSRPControl = true;
            sidePanel.Text = "";
            // White is the neutral background; result handling later applies the legend colors.
            as9132Grade.Background = System.Windows.Media.Brushes.White;
            as9132Grade.Text = "";
            generalCharGrid.Children.Clear();
            generalCharGrid.RowDefinitions.Clear();
            symbology.Text = "";
            qualityGrid.Children.Clear();
            qualityGrid.RowDefinitions.Clear();
            advancedDetailGrid.Children.Clear();
            advancedDetailGrid.RowDefinitions.Clear();
            dataDetailGrid.Children.Clear();
            dataDetailGrid.RowDefinitions.Clear();
            decodedData.Text = "";
            acceptanceCriteria.Background = System.Windows.Media.Brushes.White;
            acceptanceCriteria.Text = "";
            parsingGrade.Background = System.Windows.Media.Brushes.White;
            parsingGrade.Text = "";
            isoGrade.Background = System.Windows.Media.Brushes.White;
            isoGrade.Text = "";
            iso16022Grade.Background = System.Windows.Media.Brushes.White;
            iso16022Grade.Text = "";
            // Letter grids are cleared only in this full reset. The per-result ResetFieldsOnly
            // leaves them alone, and zendaNor_UpdateResults refreshes them at its end.
            zendaNor.ClearLetterGrid();
            zendaNor.Clear2DLetterGrid();
            // The null test covers calls that arrive before Window_ContentRendered has loaded the
            // settings.
            if ((currentSystemSettings != null) && currentSystemSettings.checkHIBC) {
                lblDataFormat.Content = zendaNor.StringResources == null ? "HIBC Format Grade" : zendaNor.StringResources["HIBCFormatGrade"];
                lblAcceptance.Content = zendaNor.StringResources == null ? "HIBC Acceptance Criteria" : zendaNor.StringResources["HIBCAcceptanceCriteria"];
            }
            if (!IsLaserActive()) {
                toolBarBtn5.IsChecked = true;
                toolBarBtn6.IsChecked = false;
                toolBarBtn7.IsChecked = false;
            }
        }

        /// <summary>
        /// Lighter reset used when results arrive. It clears texts and detail grids but leaves the
        /// toolbar buttons, the letter grids and every grade background except acceptanceCriteria,
        /// because zendaNor_UpdateResults sets those itself.
        /// </summary>
        private void ResetFieldsOnly() {
            setupSRPControl = true;
            sidePanel.Text = "";
            as9132Grade.Text = "";
            generalCharGrid.Children.Clear();
            generalCharGrid.RowDefinitions.Clear();
            symbology.Text = "";
            qualityGrid.Children.Clear();
            qualityGrid.RowDefinitions.Clear();
            isoGrade.Text = "";
            iso16022Grade.Text = "";
            advancedDetailGrid.Children.Clear();
            advancedDetailGrid.RowDefinitions.Clear();
            dataDetailGrid.Children.Clear();
            dataDetailGrid.RowDefinitions.Clear();
            decodedData.Text = "";
            acceptanceCriteria.Text = "";
            parsingGrade.Text = "";
            acceptanceCriteria.Background = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// Shows a message box for zendaNor and stores the answer in zendaNor.MessageBoxResult. Off
        /// the UI thread it calls itself through a synchronous Dispatcher.Invoke, so the answer is
        /// already stored when the event returns to the caller.
        /// </summary>
        private void zendaNor_ShowMessageBox(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon) {
            if (this.Dispatcher.CheckAccess())
                zendaNor.MessageBoxResult = MessageBox.Show(text, caption, buttons, icon);
            else
                this.Dispatcher.Invoke(new MessageBoxEventHandler(zendaNor_ShowMessageBox), new object[] { text, caption, buttons, icon });

        }

        /// <summary>
        /// Hardware trigger. It restores and raises the window and switches to the first tab, then
        /// acts exactly like a Go Live click, so a trigger during a loop also stops the loop.
        /// </summary>
        private void zendaNor_TriggerPressed(object sender, EventArgs e) {
            // If the form is minimized, open it up.
            if (this.WindowState == WindowState.Minimized) {
                this.WindowState = WindowState.Normal;
            }

            // If the focus window isn't this object, force it to front. And this doesn't work if you are modal dialoging, sadly.
            if (this.IsKeyboardFocusWithin == false) {
                WindowInteropHelper helper = new WindowInteropHelper(this);
                Main.SetForegroundWindow(helper.Handle);
            }

            if (tabCtrlMain.SelectedIndex != 0) {
                tabCtrlMain.SelectedIndex = 0;
            }

            // Passes null event args; btnGoLive_Click does not read them.
            this.btnGoLive_Click(sender, null);
        }

        /// <summary>
        /// Reshapes the toolbar for the active remote. Laser remotes hide the lighting buttons,
        /// turn buttons 3 to 7 into five hotkey buttons and force the 1D context. Camera remotes
        /// restore the image and grid buttons from showGrid and lastImage, then enable lighting
        /// buttons and set exclusiveMode by remote type. With exclusiveMode on, the 1D/2D controls
        /// are set again from currentMode. currentSystemSettings must already be loaded.
        /// </summary>
        private void UpdateToolbarAndMenus() {
            // Hidden by default, shown below for remotes with a lighting choice
            lightingMenuOption.Visibility = Visibility.Collapsed;

            // I don't like this, but this is how it's done to minimize changes to respect all laser remotes
            if (zendaNor.ActiveRemoteType == RemoteType.Laser) {
                // Laser remotes have no lighting selection, so every lighting button and both
                // toolbar separators are hidden.
                btnSet90.Visibility = Visibility.Collapsed;
                btnSet45Q.Visibility = Visibility.Collapsed;
                btnSet30Q.Visibility = Visibility.Collapsed;
                btnSet30TEW.Visibility = Visibility.Collapsed;
                btnSet30TNS.Visibility = Visibility.Collapsed;
                btnSetDome.Visibility = Visibility.Collapsed;
                sepGridImage.Visibility = Visibility.Collapsed;
                sepToolBarLights.Visibility = Visibility.Collapsed;
                // The grid split button shows no drop-down arrow on laser remotes.
                toolBarBtn4.DropDownPartVisible = Visibility.Collapsed;

                // Set potentially changing tooltips to default
                toolBarBtn3.ToolTip = "Hotkey";
                toolBarBtn4.ToolTip = "Hotkey";
                toolBarBtn5.ToolTip = "Hotkey";
                toolBarBtn6.ToolTip = "Hotkey";
                toolBarBtn7.ToolTip = "Hotkey";

                toolBarBtn3.IsChecked = false;
                toolBarBtn4.IsChecked = false;
                toolBarBtn5.IsChecked = false;
                toolBarBtn6.IsChecked = false;
                toolBarBtn7.IsChecked = false;
                // Buttons 3 to 7 take hotkey images 1 to 5, matching the slots SaveHotkey and
                // LoadHotkey use in ToolBarBtn_Click.
                toolBarBtn3.NormalImage = "Resources/hotkey1_off.png";
                toolBarBtn3.PressedImage = "Resources/hotkey1.png";
                toolBarBtn4.NormalImage = "Resources/hotkey2_off.png";
                toolBarBtn4.PressedImage = "Resources/hotkey2.png";
                toolBarBtn5.NormalImage = "Resources/hotkey3_off.png";
                toolBarBtn5.PressedImage = "Resources/hotkey3.png";
                toolBarBtn6.NormalImage = "Resources/hotkey4_off.png";
                toolBarBtn6.PressedImage = "Resources/hotkey4.png";
                toolBarBtn7.NormalImage = "Resources/hotkey5_off.png";
                toolBarBtn7.PressedImage = "Resources/hotkey5.png";

                // The 2D button refuses laser remotes elsewhere in this class, so the settings
                // context is forced to 1D here, both in zendaNor and in the local copy.
                zendaNor.SetSettingsContext(SystemSettings.ContextType.Context1D);
                currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                isGridEnabled = toolBarBtn4.IsChecked;
            } else {
                // Camera branch. It starts with every lighting button shown and enabled and the
                // dome hidden, then the remote-type checks below disable what each remote does not
                // offer.
                toolBarBtn4.DropDownPartVisible = Visibility.Visible;
                btnSet90.IsEnabled = true;
                btnSet45Q.IsEnabled = true;
                btnSet30Q.IsEnabled = true;
                btnSet30TEW.IsEnabled = true;
                btnSet30TNS.IsEnabled = true;
                btnSetDome.IsEnabled = true;
                btnSet90.Visibility = Visibility.Visible;
                btnSet45Q.Visibility = Visibility.Visible;
                btnSet30Q.Visibility = Visibility.Visible;
                btnSet30TEW.Visibility = Visibility.Visible;
                btnSet30TNS.Visibility = Visibility.Visible;
                sepGridImage.Visibility = Visibility.Visible;
                sepToolBarLights.Visibility = Visibility.Visible;
                // The dome stays hidden for every camera remote except the TP_3_367 and
                // TP_3RED_335 branch below, which makes it visible.
                btnSetDome.Visibility = Visibility.Hidden;

                // Set potentially changing tooltips to default for PC remotes
                toolBarBtn3.ToolTip = (zendaNor.StringResources == null) ? "View Magnified Code" : zendaNor.StringResources["toolBarBtn2TooltipText"];
                // Camera tooltips come from string resources when they exist, with English
                // fallbacks otherwise.
                toolBarBtn4.ToolTip = (zendaNor.StringResources == null) ? "Enable/Disable Grid Display" : zendaNor.StringResources["toolBarBtn3TooltipText"];
                toolBarBtn5.ToolTip = (zendaNor.StringResources == null) ? "Show Actual Scanned Image" : zendaNor.StringResources["toolBarBtn4TooltipText"];
                toolBarBtn6.ToolTip = (zendaNor.StringResources == null) ? "Show Black/White Image" : zendaNor.StringResources["toolBarBtn5TooltipText"];
                toolBarBtn7.ToolTip = (zendaNor.StringResources == null) ? "Show Blurred Image" : zendaNor.StringResources["toolBarBtn6TooltipText"];

                toolBarBtn3.IsChecked = false;
                // The grid button is on when any overlay bit is set in showGrid; a showGrid of 0
                // leaves it off.
                toolBarBtn4.IsChecked = (showGrid == 0) ? false : true;
                // Exactly one of the three image buttons ends up checked, the one matching
                // lastImage.
                toolBarBtn5.IsChecked = (lastImage == ImageType.Original);
                toolBarBtn6.IsChecked = (lastImage == ImageType.BW);
                toolBarBtn7.IsChecked = (lastImage == ImageType.Blurred);
                isGridEnabled = toolBarBtn4.IsChecked;
                // Camera remotes put back the enlarge, grid, original, black/white and blurred
                // icons that the laser branch replaces.
                toolBarBtn3.NormalImage = "Resources/tbEnlarge_off.png";
                toolBarBtn3.PressedImage = "Resources/tbEnlarge.png";
                toolBarBtn4.NormalImage = "Resources/tbGrid_off.png";
                toolBarBtn4.PressedImage = "Resources/tbGrid.png";
                toolBarBtn5.NormalImage = "Resources/tbOriginal_off.png";
                toolBarBtn5.PressedImage = "Resources/tbOriginal.png";
                toolBarBtn6.NormalImage = "Resources/tbBW_off.png";
                toolBarBtn6.PressedImage = "Resources/tbBW.png";
                toolBarBtn7.NormalImage = "Resources/tbBlur_off.png";
                toolBarBtn7.PressedImage = "Resources/tbBlur.png";

                // Check the followng remote types for simplification & exclude exclusive mode on those types
                if ( (zendaNor.ActiveRemoteType == RemoteType.Unknown)
                  || (zendaNor.ActiveRemoteType == RemoteType.VR_01)
                  || (zendaNor.ActiveRemoteType == RemoteType.IR_1)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_2nd)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_2nd_HALO)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_2nd_GM)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_3rd)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_3rd_GM)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_3rd_GMR)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_3rd_IND)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_3rd_MP)
                  || (zendaNor.ActiveRemoteType == RemoteType.IS_4th)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_2nd)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_2nd_GM)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_2nd_PA)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3_DM)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3_GTO2)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3_GTO5)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3_GTO10)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3_GTO20)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3RED_370)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3RED_375)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_3RED_GTO)
                  || (zendaNor.ActiveRemoteType == RemoteType.TP_4RED)
                 ) {
                    // Disable all illumination buttons
                    btnSet90.IsEnabled = false;
                    // btnSet45Q is not disabled in this group, so side glow remains the only
                    // selectable light for these remotes, and selection is non-exclusive.
                    btnSet30Q.IsEnabled = false;
                    btnSet30TEW.IsEnabled = false;
                    btnSet30TNS.IsEnabled = false;
                    btnSetDome.IsEnabled = false;
                    // And no more exclusive mode...
                    exclusiveMode = false;
                }
                // Do this based on whether it has a dome light or not...
                else if (zendaNor.ActiveRemoteType == RemoteType.TP_BASIC) {
                    // TP_BASIC keeps every light except 45Q and gets the lighting menu. 1D and 2D
                    // may both stay checked.
                    btnSet45Q.IsEnabled = false;
                    lightingMenuOption.Visibility = Visibility.Visible;
                    lightingMenuOption.IsEnabled = true;
                    exclusiveMode = false;
                }
                else if (zendaNor.ActiveRemoteType == RemoteType.TP_3UV
                      || zendaNor.ActiveRemoteType == RemoteType.IS_322
                      || zendaNor.ActiveRemoteType == RemoteType.IS_1_10
                      || zendaNor.ActiveRemoteType == RemoteType.IS_2_10
                      || zendaNor.ActiveRemoteType == RemoteType.IS_3_10) {
                    // These five remotes keep every lighting button except the dome, get the
                    // lighting menu, and allow only one of 1D and 2D at a time.
                    lightingMenuOption.Visibility = Visibility.Visible;
                    lightingMenuOption.IsEnabled = true;
                    btnSetDome.IsEnabled = false;
                    exclusiveMode = true;
                }
                // IS3 with halo: dome out
                else if (zendaNor.ActiveRemoteType == RemoteType.IS_3rd_HALO) {
                    // IS_3rd_HALO keeps only the 90 and 45Q lighting buttons and decodes 1D or 2D
                    // exclusively.
                    btnSet30Q.IsEnabled = false;
                    btnSet30TEW.IsEnabled = false;
                    btnSet30TNS.IsEnabled = false;
                    btnSetDome.IsEnabled = false;
                    lightingMenuOption.Visibility = Visibility.Visible;
                    lightingMenuOption.IsEnabled = true;
                    exclusiveMode = true;
                }
                // TP_3_367, TP_3RED_335
                else if (zendaNor.ActiveRemoteType == RemoteType.TP_3_367 || zendaNor.ActiveRemoteType == RemoteType.TP_3RED_335) {
                    // Set -Q, -TEW and -TNS out.
                    btnSet45Q.IsEnabled = false;
                    // These two remotes keep 90 and the dome as selectable lights, the dome button
                    // being made visible here only.
                    btnSet30Q.IsEnabled = false;
                    btnSet30TEW.IsEnabled = false;
                    btnSet30TNS.IsEnabled = false;
                    btnSetDome.Visibility = Visibility.Visible;
                    exclusiveMode = true;
                }
                else {
                    //Unknown use case
                    exclusiveMode = false;
                }

                // do this part for exclusive mode.
                if (exclusiveMode) {
                    // Bit 2 of currentMode checks 2D. 1D is then set to the opposite of the 2D
                    // controls, and currentMode is rewritten as 1 or 2 from the 2D checkbox. For
                    // example, currentMode 3 (both) becomes 2 with only 2D checked.
                    if ((currentSystemSettings.currentMode & 2) == 2) {
                        btn2D.IsChecked = true;
                        chkBox2D.IsChecked = true;
                    }
                    btn1D.IsChecked = !btn2D.IsChecked;
                    chkBox1D.IsChecked = !chkBox2D.IsChecked;
                    if ((chkBox2D.IsChecked == true) && (chkBox2D.IsChecked != null)) {
                        currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                        currentSystemSettings.currentMode = 2;
                    } else {
                        currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                        currentSystemSettings.currentMode = 1;
                    }
                    zendaNor.SetSettingsContext(currentSystemSettings.activeContext);
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                }
            }
        }

        /// <summary>
        /// Opens the print dialog of the embedded PDF viewer. Nothing happens when the viewer was
        /// not initialised.
        /// </summary>
        private void PrintReport_Click(object sender, RoutedEventArgs e) {
            if (!ApplicationInfo.DontInitPDF)
                pdfSho.ShowPrintDialog();
        }

        /// <summary>
        /// Passes true, whereas the automatic print after each result passes false.
        /// </summary>
        private void PrintStripReport_Click(object sender, RoutedEventArgs e) {
            zendaNor.PrintStripReport(true);
        }

        /// <summary>
        /// Requires the current user password before opening the change-password dialog; a cancel
        /// or a wrong password skips it. The dialog is given currentSystemSettings, and that object
        /// is pushed back to zendaNor afterwards.
        /// </summary>
        private void ChangePass_Click(object sender, RoutedEventArgs e) {
            bool status = true;
            Password frmPass = new Password();
            frmPass.Owner = this;
            frmPass.Icon = this.Icon;

            if (GetResult(frmPass.ShowDialog())) {
                status = zendaNor.VerifyUserPassword(frmPass.GetPassword());
                if (!status) {
                    MessageBox.Show("Password error please try again!!!", "Password Error");
                }
            } else { status = false; }

            if (status) {
                ChangePassword frmChgPass = new ChangePassword();
                frmChgPass.Owner = this;
                frmChgPass.Icon = this.Icon;
                frmChgPass.ShowDialog(currentSystemSettings);
                zendaNor.SetSystemSettings(currentSystemSettings);
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Only flips loop mode for the next Go Live. A loop that is already running keeps going
        /// until Go Live is clicked again.
        /// </summary>
        private void Loop_Click(object sender, RoutedEventArgs e) {
            loopScan = !loopScan;

            loopMode.IsChecked = loopScan;
        }

        /// <summary>
        /// Cycle-lights dialog, behind an optional password. After OK it counts the slots set to 1
        /// in zendaNor.selectedCycleLights. No slot set selects slot 0, and more than one turns
        /// light cycling on unless cycleLightsOptions[0] is 1. The first selected slot is then
        /// mapped to a SelectedLighting value and applied, and the form is rebuilt.
        /// </summary>
        private void Lighting_Click(object sender, RoutedEventArgs e) {
            bool okpass = true;
            if (currentSystemSettings.restrictSettings) {
                okpass = VerifyUserPassword();
            }

            if (okpass) {
                // Settings are read again first, so the dialog starts from zendaNor's latest
                // state.
                currentSystemSettings = zendaNor.GetSystemSettings();
                // The eight remote types listed here are flagged to the dialog as a DPM camera.
                bool isDpmCamera = (zendaNor.ActiveRemoteType == RemoteType.TP_BASIC
                         || zendaNor.ActiveRemoteType == RemoteType.TP_3UV
                         || zendaNor.ActiveRemoteType == RemoteType.IS_322
                         || zendaNor.ActiveRemoteType == RemoteType.IS_1_10
                         || zendaNor.ActiveRemoteType == RemoteType.IS_2_10
                         || zendaNor.ActiveRemoteType == RemoteType.IS_3_10
                         || zendaNor.ActiveRemoteType == RemoteType.TP_3_367
                         || zendaNor.ActiveRemoteType == RemoteType.TP_3RED_335);
                // The dialog gets zendaNor's own selectedCycleLights array, and the code below
                // reads that same array after OK.
                DpmSettings dpmDialog = new DpmSettings(zendaNor.selectedCycleLights, isDpmCamera, zendaNor.cycleLightsOptions, currentSystemSettings);
                Nullable<bool> Result = dpmDialog.ShowDialog();

                if (Result == true) {
                    zendaNor.cycleLights = false;
                    // Counts slots equal to 1. For example, slots 2 and 5 set give 2, which turns
                    // cycling on.
                    int selectedCount = 0;
                    int lightSlot;
                    for (lightSlot = 0; lightSlot < zendaNor.selectedCycleLights.Length; lightSlot++) {
                        if (zendaNor.selectedCycleLights[lightSlot] == 1)
                            selectedCount++;
                    }
                    // With nothing selected, slot 0 is forced on so that a lighting choice always
                    // exists; it maps to value 0 below.
                    if (selectedCount == 0)
                        zendaNor.selectedCycleLights[0] = 1;
                    // For example, three selected slots give cycleLights true, unless the option
                    // test just below clears it again.
                    if (selectedCount > 1)
                        zendaNor.cycleLights = true;
                    else
                        zendaNor.cycleLights = false;

                    // no cycling for RTS
                    if (zendaNor.cycleLightsOptions[0] == 1)
                        zendaNor.cycleLights = false;

                    selectedCount = 0;
                    // This second pass stops at the first selected slot, so lightSlot holds that
                    // slot's index; the count only serves as a found flag.
                    for (lightSlot = 0; lightSlot < zendaNor.selectedCycleLights.Length; lightSlot++) {
                        if (zendaNor.selectedCycleLights[lightSlot] == 1) {
                            selectedCount++;
                            break;
                        }
                    }

                    // After the slot-0 fallback above, at least one slot is set, so this branch
                    // runs whenever the array is not empty.
                    if (selectedCount > 0) {
                        // Maps the first selected slot to a SelectedLighting value. Slots 0 and 1
                        // (45Q) give 0, slots 17 and 18 give 9, slots below 9 drop by one (5 gives
                        // 4), and the rest drop by eight (12 gives 4).
                        if (lightSlot <= 1) lightSlot = 0;
                        else if (lightSlot == 17 || lightSlot == 18) lightSlot = 9;
                        else if (lightSlot < 9) lightSlot--;
                        else lightSlot -= 8;
                        zendaNor.SetLighting((SelectedLighting)lightSlot);

                        // Settings are read again after SetLighting, written back and the form
                        // rebuilt, so the new light shows on the lighting buttons.
                        currentSystemSettings = zendaNor.GetSystemSettings();
                        zendaNor.SetSystemSettings(currentSystemSettings);
                        UpdateFormBasedOnSettings(true);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves live mode and, after an optional password, opens the Settings dialog on the
        /// current user info and settings. OK clears the grid canvas, stores both objects in
        /// zendaNor and rebuilds the form. Cancel returns zendaNor to non-live mode. The toolbar
        /// handlers also call this with null arguments to open settings for a context.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e) {
            bool status = true;
            // Live mode is switched off before any dialog, the password prompt included.
            zendaNor.InLiveMode = false;

            if (currentSystemSettings.restrictSettings) {
                status = VerifyUserPassword();
            }


            if (status) {

                UserInfo userInfo = zendaNor.GetUserInformation();
                Settings frmSettings = new Settings();
                frmSettings.Owner = this;
                frmSettings.Icon = this.Icon;

                // IsLaserActive is passed in so the dialog is told which kind of remote is active.
                if (GetResult(frmSettings.ShowDialog(userInfo, currentSystemSettings, IsLaserActive()))) {
                    zendaNor.ClearGridCanvas();
                    zendaNor.SetSystemSettings(currentSystemSettings);
                    zendaNor.SetUserInformation(userInfo);

                    UpdateFormBasedOnSettings(true);
                } else
                    zendaNor.SetToNonLiveMode();
            }
        }

        /// <summary>
        /// Always asks for the advanced password, which zendaNor checks separately from the user
        /// password. The laser or camera advanced dialog then works on zendaNor directly, so
        /// settings are read back from it before the form is rebuilt.
        /// </summary>
        private void AdvancedSettings_Click(object sender, RoutedEventArgs e) {
            zendaNor.InLiveMode = false;
            Password frmPass = new Password();
            frmPass.Owner = this;
            frmPass.Icon = this.Icon;

            if (GetResult(frmPass.ShowDialog())) {
                if (zendaNor.VerifyAdvancedPassword(frmPass.GetPassword())) {
                    if (IsLaserActive()) {
                        AdvLaserSettings advLaserSettings = new AdvLaserSettings();
                        advLaserSettings.Owner = this;
                        advLaserSettings.Icon = this.Icon;
                        advLaserSettings.ShowDialog(zendaNor, hardwarePresent);
                    } else {
                        AdvSettings advSettings = new AdvSettings();
                        advSettings.Owner = this;
                        advSettings.Icon = this.Icon;
                        advSettings.ShowDialog(zendaNor, hardwarePresent);
                    }
                    currentSystemSettings = zendaNor.GetSystemSettings();
                    UpdateFormBasedOnSettings(true);
                } else {
                    MessageBox.Show("Password error please try again!!!", "Password Error");
                }
            }
        }

        /// <summary>
        /// Runs the calibration dialog, guarded by the user password when restrictCalibration is
        /// set. Afterwards the settings are read again and the nocal.dat marker in the Settings
        /// folder is deleted, which also ends the calibration warning that Window_ContentRendered
        /// shows at startup.
        /// </summary>
        private void Calibrate_Click(object sender, RoutedEventArgs e) {

            bool status = true;
            zendaNor.InLiveMode = false;
            if (currentSystemSettings.restrictCalibration) {

                Password frmPass = new Password();
                frmPass.Owner = this;
                frmPass.Icon = this.Icon;

                if (GetResult(frmPass.ShowDialog())) {
                    status = zendaNor.VerifyUserPassword(frmPass.GetPassword());
                    if (!status) {
                        MessageBox.Show("Password error please try again!!!", "Password Error");
                    }
                } else { status = false; }
            }

            if (status) {
                Calibrate frmCalibrate = new Calibrate();
                frmCalibrate.Owner = this;
                frmCalibrate.Icon = this.Icon;
                frmCalibrate.ShowDialog(zendaNor, hardwarePresent);
                currentSystemSettings = zendaNor.GetSystemSettings();

                if (System.IO.File.Exists(dataPath + "\\Settings\\nocal.dat"))
                    System.IO.File.Delete(dataPath + "\\Settings\\nocal.dat");
            }
        }
        /// <summary>
        /// Same entry point as toolbar button 8.
        /// </summary>
        private void SaveToExcel_Click(object sender, RoutedEventArgs e) {
            ShowExcelDialog();
        }

        /// <summary>
        /// Hands the focus-mode menu's check state to zendaNor.
        /// </summary>
        private void FocusMode_Click(object sender, RoutedEventArgs e) {
            zendaNor.FocusMode = focusMode.IsChecked;
        }

        private void CalibrationLog_Click(object sender, RoutedEventArgs e) {
            CalibrationLog frmCalibrationLog = new CalibrationLog();
            frmCalibrationLog.Owner = this;
            frmCalibrationLog.Icon = this.Icon;
            frmCalibrationLog.ShowDialog();
        }

        private void SaveDebugNow_Click(object sender, RoutedEventArgs e) {
            zendaNor.SaveDebugInfo();
        }

        /// <summary>
        /// Tells zendaNor whether to save debug data before each verification, following the menu
        /// check.
        /// </summary>
        private void SaveBeforeVerify_Click(object sender, RoutedEventArgs e) {
            zendaNor.SaveDebugBeforeVerify = mnuItemSaveBeforeVerify.IsChecked;
        }

        /// <summary>
        /// The About box shows the imager and board serial numbers read from zendaNor.
        /// </summary>
        private void About_Click(object sender, RoutedEventArgs e) {
            About frmAbout = new About();
            frmAbout.Owner = this;
            frmAbout.Icon = this.Icon;
            frmAbout.UpdateConfigInfo(zendaNor.ImagerSerialNumber,zendaNor.BoardSerialNumber);
            frmAbout.ShowDialog();
        }

        /// <summary>
        /// Opens the Update dialog on the shared updateInfo and saves its check frequency to the
        /// registry under CheckForUpdate. If install was chosen the window closes, and
        /// Window_Closing passes that choice to ApplicationInfo.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e) {
            Update frmUpdate = new Update(updateInfo);
            frmUpdate.Owner = this;
            frmUpdate.Icon = this.Icon;
            frmUpdate.ShowAsDialog(this);
            RegistryAccess.SetStringRegistryValue("CheckForUpdate", updateInfo.whenToCheck.ToString());

            if (updateInfo.installUpdate) {
                this.Close();
            }
        }

        /// <summary>
        /// Dispatches every image toolbar button by ButtonIndex. 0 and 1 select the 1D or 2D
        /// context. 2 to 6 show the magnified, grid, original, black/white and blurred views on
        /// camera remotes, but act as hotkeys 1 to 5 on laser remotes. 7 prints and 8 opens the
        /// Excel dialog. 9 to 14 set a light after an optional password.
        /// </summary>
        private void ToolBarBtn_Click(object sender, RoutedEventArgs e) {
            ImageButton btn = sender as ImageButton;
            switch (btn.ButtonIndex) {
                // 1D button. It checks 1D (and unchecks 2D in exclusive mode) and makes 1D the
                // settings context. By the time the test below runs the checkbox is true and the
                // context is 1D, so the else branch runs and opens Settings for the 1D context.
                case 0: // Checkbox 1D
                    btn1D.IsChecked = true;
                    chkBox1D.IsChecked = true;
                    if (exclusiveMode) {
                        btn2D.IsChecked = !btn1D.IsChecked;
                        chkBox2D.IsChecked = !chkBox1D.IsChecked;
                    }
                    // Need to do these things regardless of old checkbox state.
                    if (chkBox1D.IsChecked == true) {
                        currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                        zendaNor.SetSettingsContext(SystemSettings.ContextType.Context1D);
                    }
                    if ((currentSystemSettings.activeContext != SystemSettings.ContextType.Context1D)
                        || (chkBox1D.IsChecked == false))
                    {
                        chkBox1D.IsChecked = true;
                        currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                        zendaNor.SetSettingsContext(SystemSettings.ContextType.Context1D);
                        zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                        UpdateFormBasedOnSettings(true);
                    } else {
                        zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                        Settings_Click(null, null);
                    }
                    // Every path through this case ends by sending the final button states to
                    // zendaNor, so the decoder matches the buttons.
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                    break;
                // 2D button. Laser remotes cannot decode 2D: the 2D controls are unchecked, in
                // exclusive mode 1D is rechecked and the form rebuilt, and a message explains why.
                // Camera remotes follow the same path as the 1D button, ending in Settings for the
                // 2D context.
                case 1: // Checkbox 2D
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                        chkBox2D.IsChecked = false;
                        if (exclusiveMode) {
                            btn1D.IsChecked = !btn2D.IsChecked;
                            chkBox1D.IsChecked = !chkBox2D.IsChecked;
                            if (chkBox2D.IsChecked == true) {
                                currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                            } else {
                                currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                            }
                            zendaNor.SetSettingsContext(currentSystemSettings.activeContext);
                            zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                            UpdateFormBasedOnSettings(true);
                        }

                        MessageBox.Show(zendaNor.StringResources["twoDUnavailableMessage"] as string,
                                zendaNor.StringResources["twoDUnavailableCaption"] as string,
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    } else {
                        btn2D.IsChecked = true;
                        chkBox2D.IsChecked = true;
                        if (exclusiveMode) {
                            btn1D.IsChecked = !btn2D.IsChecked;
                            chkBox1D.IsChecked = !chkBox2D.IsChecked;
                        }
                        if (chkBox2D.IsChecked == true) {
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                            zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                        }
                        if ((currentSystemSettings.activeContext != SystemSettings.ContextType.Context2D)
                            || (chkBox2D.IsChecked == false)) {
                            chkBox2D.IsChecked = true;
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                            zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                            zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                            UpdateFormBasedOnSettings(true);
                        } else {
                            zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                            Settings_Click(null, null);
                            // With enableAvgAngles set, the 2D context is applied to zendaNor once
                            // more after Settings closes.
                            if (currentSystemSettings.enableAvgAngles)
                                zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                        }
                    }
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                    break;
                // Magnify. On camera remotes it redraws the current image type with the button's
                // new zoom state and the current grid mask.
                case 2: // Magnified code
                    if (!IsLaserActive()) {
                        zendaNor.ShowDiagnosticImage(lastImage, toolBarBtn3.IsChecked, showGrid);
                    } else {
                        toolBarBtn3.IsChecked = true;
                        toolBarBtn4.IsChecked = false;
                        toolBarBtn5.IsChecked = false;
                        toolBarBtn6.IsChecked = false;
                        toolBarBtn7.IsChecked = false;
                        isGridEnabled = toolBarBtn4.IsChecked;
                        // Holding either Ctrl key stores the current setup in hotkey slot 1
                        // instead of loading it. The other hotkey buttons use the same rule with
                        // slots 2 to 5.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                            zendaNor.SaveHotkey(1);
                        } else {
                            zendaNor.LoadHotkey(1);
                        }
                    }
                    break;
                // Grid. Only the Aztec, Data Matrix, Maxi and QR symbologies give a grid, so with
                // none of them enabled the button is forced off and nothing is redrawn.
                case 3: // Grid Display
                    if (!IsLaserActive()) {
                        if (!currentSystemSettings.verifyAztec && !currentSystemSettings.verifyDmx
                            && !currentSystemSettings.verifyMaxi && !currentSystemSettings.verifyQr) {
                            toolBarBtn4.IsChecked = false;
                            isGridEnabled = false;
                            return;
                        }

                        // menuItem5, the assisted error grid option, is offered only while AS9132
                        // printing is on.
                        if (currentSystemSettings.printAs9132) {
                            menuItem5.Visibility = Visibility.Visible;
                        } else {
                            menuItem5.Visibility = Visibility.Collapsed;
                        }

                        isGridEnabled = toolBarBtn4.IsChecked;

                        if (isGridEnabled) {
                            // If we have some decoded word, the buttons state is important, and we need to retain them.
                            zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), 0);
                        } else {
                            zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), showGrid);
                        }
                    } else {
                        toolBarBtn4.IsChecked = true;
                        toolBarBtn3.IsChecked = false;
                        toolBarBtn5.IsChecked = false;
                        toolBarBtn6.IsChecked = false;
                        toolBarBtn7.IsChecked = false;
                        isGridEnabled = toolBarBtn4.IsChecked;
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                            zendaNor.SaveHotkey(2);
                        } else {
                            zendaNor.LoadHotkey(2);
                        }
                    }
                    break;
                // Original image. The button is forced checked, so a second click never unchecks
                // it. The grid mask goes along only while the grid button is on, and the other two
                // image buttons are cleared.
                case 4: // Actual Image
                    toolBarBtn5.IsChecked = true;
                    if (toolBarBtn5.IsChecked) {
                        if (!IsLaserActive()) {
                            // lastImage is stored so that magnify, grid and later redraws keep
                            // using this image type.
                            lastImage = ImageType.Original;
                            if (isGridEnabled) {
                                // If we have some decoded word, the buttons state is important, and we need to retain them.
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), showGrid);
                            } else {
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), 0);
                            }
                            toolBarBtn6.IsChecked = false;
                            toolBarBtn7.IsChecked = false;
                        } else {
                            toolBarBtn4.IsChecked = false;
                            toolBarBtn3.IsChecked = false;
                            toolBarBtn6.IsChecked = false;
                            toolBarBtn7.IsChecked = false;
                            isGridEnabled = toolBarBtn4.IsChecked;
                            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                                zendaNor.SaveHotkey(3);
                            } else {
                                zendaNor.LoadHotkey(3);
                            }
                        }
                    }
                    break;
                // Black/white image, following the same pattern as the original-image case, with
                // hotkey slot 4 on laser remotes.
                case 5: // Black and White Image
                    toolBarBtn6.IsChecked = true;
                    if (toolBarBtn6.IsChecked) {
                        if (!IsLaserActive()) {
                            lastImage = ImageType.BW;
                            if (isGridEnabled) {
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), showGrid);
                            } else {
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), 0);
                            }
                            toolBarBtn5.IsChecked = false;
                            toolBarBtn7.IsChecked = false;
                        } else {
                            toolBarBtn4.IsChecked = false;
                            toolBarBtn5.IsChecked = false;
                            toolBarBtn3.IsChecked = false;
                            toolBarBtn7.IsChecked = false;
                            isGridEnabled = toolBarBtn4.IsChecked;
                            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                                zendaNor.SaveHotkey(4);
                            } else {
                                zendaNor.LoadHotkey(4);
                            }
                        }
                    }
                    break;
                // Blurred image, following the same pattern, with hotkey slot 5 on laser remotes.
                case 6: // Blurred Image
                    toolBarBtn7.IsChecked = true;
                    if (toolBarBtn7.IsChecked) {
                        if (!IsLaserActive()) {
                            lastImage = ImageType.Blurred;
                            if (isGridEnabled) {
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), showGrid);
                            } else {
                                zendaNor.ShowDiagnosticImage(lastImage, Convert.ToBoolean(toolBarBtn3.IsChecked), 0);
                            }
                            toolBarBtn5.IsChecked = false;
                            toolBarBtn6.IsChecked = false;
                        } else {
                            toolBarBtn4.IsChecked = false;
                            toolBarBtn5.IsChecked = false;
                            toolBarBtn6.IsChecked = false;
                            toolBarBtn3.IsChecked = false;
                            isGridEnabled = toolBarBtn4.IsChecked;
                            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                                zendaNor.SaveHotkey(5);
                            } else {
                                zendaNor.LoadHotkey(5);
                            }
                        }
                    }
                    break;
                // Reuses the menu handler, which skips printing when the PDF viewer is off.
                case 7: // Print Report
                    PrintReport_Click(null, null);
                    break;
                case 8: // Save to Excel
                    ShowExcelDialog();
                    break;
                // Lighting buttons 9 to 14 share one pattern: a password when restrictToolbar is
                // set, then the light is stored as lastSelectedLights and sent to zendaNor.
                case 9: // Side Glow
                    bool okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }

                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.Q45;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    // Runs even after a refused password, so the clicked button falls back to
                    // showing the light still in effect.
                    ResetLightingButtons();
                    break;
                case 10: // 30 Deg.Q
                    okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }
                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.Q30;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    ResetLightingButtons();
                    break;
                case 11: // 30 Deg.TEW
                    okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }
                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.EastWest;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    ResetLightingButtons();
                    break;
                case 12: // 30 Deg.TNS
                    okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }
                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.NorthSouth;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    ResetLightingButtons();
                    break;
                case 13: // 90 Deg.
                    okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }
                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.TopSpecular;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    ResetLightingButtons();
                    break;
                case 14: // Dome
                    okToLight = true;
                    if (currentSystemSettings.restrictToolbar) {
                        okToLight = VerifyUserPassword();
                    }
                    if (okToLight) {
                        currentSystemSettings.lastSelectedLights = SelectedLighting.Dome;
                        zendaNor.SetLighting(currentSystemSettings.lastSelectedLights);
                    }
                    ResetLightingButtons();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Leaves only the button for lastSelectedLights checked. A value outside the six cases
        /// leaves all six unchecked.
        /// </summary>
        private void ResetLightingButtons() {
            btnSet90.IsChecked = false;
            btnSet45Q.IsChecked = false;
            btnSet30Q.IsChecked = false;
            btnSet30TEW.IsChecked = false;
            btnSet30TNS.IsChecked = false;
            btnSetDome.IsChecked = false;
            switch (currentSystemSettings.lastSelectedLights) {
                case SelectedLighting.Q45:
                    btnSet45Q.IsChecked = true;
                    break;
                case SelectedLighting.Q30:
                    btnSet30Q.IsChecked = true;
                    break;
                case SelectedLighting.NorthSouth:
                    btnSet30TNS.IsChecked = true;
                    break;
                case SelectedLighting.EastWest:
                    btnSet30TEW.IsChecked = true;
                    break;
                case SelectedLighting.TopSpecular:
                    btnSet90.IsChecked = true;
                    break;
                case SelectedLighting.Dome:
                    btnSetDome.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the form from settings. With updateButtons it runs the full ResetFields,
        /// reloads settings with GetSystemSettings and redoes the toolbar, the 1D/2D checks, the
        /// laser emulation label and the lighting buttons. Without it, as after each result, it
        /// only clears the result fields and reads GetCurrentSystemSettings. Both paths then set
        /// the labels and visibility of the acceptance, format, AS9132, ISO and tab rows.
        /// </summary>
        private void UpdateFormBasedOnSettings(bool updateButtons) {
            if (updateButtons) {
                ResetFields();
                currentSystemSettings = zendaNor.GetSystemSettings();
            } else {
                ResetFieldsOnly();
                // Results call this without updateButtons, so the context that
                // zendaNor_UpdateResults just passed in is read back, not the stored settings.
                currentSystemSettings = zendaNor.GetCurrentSystemSettings();
            }


            if (updateButtons) {

                // The toolbar is rebuilt before the 1D/2D checks below, because in exclusive mode
                // UpdateToolbarAndMenus sets those checks itself.
                UpdateToolbarAndMenus();

                // Laser remotes are forced to 1D only, with currentMode 1.
                if (IsLaserActive()) {
                    btn2D.IsChecked = false;
                    chkBox2D.IsChecked = false;
                    btn1D.IsChecked = true;
                    chkBox1D.IsChecked = true;
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                    currentSystemSettings.currentMode = 1;
                }

                // currentMode is a bit mask: 1 for 1D, 2 for 2D, 3 for both. A 0 is replaced by
                // the mode that matches activeContext. For example, a 2D context gives 2 and
                // checks only the 2D controls.
                if (currentSystemSettings.currentMode == 0) {
                    btn1D.IsChecked = false;
                    chkBox1D.IsChecked = false;
                    btn2D.IsChecked = false;
                    chkBox2D.IsChecked = false;
                    if (currentSystemSettings.activeContext == SystemSettings.ContextType.Context1D)
                        currentSystemSettings.currentMode = 1;
                    else if (currentSystemSettings.activeContext == SystemSettings.ContextType.Context2D)
                        currentSystemSettings.currentMode = 2;

                    if ((currentSystemSettings.currentMode & 1) == 1) {
                        btn1D.IsChecked = true;
                        chkBox1D.IsChecked = true;
                    }

                    if ((currentSystemSettings.currentMode & 2) == 2) {
                        btn2D.IsChecked = true;
                        chkBox2D.IsChecked = true;
                    }
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                }

                // These bits only add checks. A 1D or 2D control checked earlier in this method or
                // by the user stays checked when its bit is clear.
                if ((currentSystemSettings.currentMode & 1) == 1) {
                    btn1D.IsChecked = true;
                    chkBox1D.IsChecked = true;
                }

                if ((currentSystemSettings.currentMode & 2) == 2) {
                    btn2D.IsChecked = true;
                    chkBox2D.IsChecked = true;
                }

                // The laser emulation label appears only on camera remotes in the 1D context, and
                // only with allowLaserEmulation on.
                if (!currentSystemSettings.allowLaserEmulation || (currentSystemSettings.activeContext == SystemSettings.ContextType.Context2D) || IsLaserActive()) {
                    tbLaserEmulationMode.Visibility = Visibility.Hidden;
                    lblLaserEmulationMode.Visibility = Visibility.Hidden;
                } else {
                    tbLaserEmulationMode.Visibility = Visibility.Visible;
                    lblLaserEmulationMode.Visibility = Visibility.Visible;
                    // Without string resources the English names are used. Values outside the
                    // listed cases fall to None in both switches.
                    if (zendaNor.StringResources == null) {
                        switch (currentSystemSettings.LaserSimulation) {
                            case SystemSettings.LaserSimulations.None: default: tbLaserEmulationMode.Text = "None"; break;
                            case SystemSettings.LaserSimulations.Foil1: tbLaserEmulationMode.Text = "Foil 1"; break;
                            case SystemSettings.LaserSimulations.Foil2: tbLaserEmulationMode.Text = "Foil 2"; break;
                            case SystemSettings.LaserSimulations.LaserMarker: tbLaserEmulationMode.Text = "Laser Marking"; break;
                            case SystemSettings.LaserSimulations.Paper: tbLaserEmulationMode.Text = "Paper"; break;
                            case SystemSettings.LaserSimulations.Ptp1: tbLaserEmulationMode.Text = "PTP 1"; break;
                            case SystemSettings.LaserSimulations.Ptp2: tbLaserEmulationMode.Text = "PTP 2"; break;
                        }
                    } else {
                        switch (currentSystemSettings.LaserSimulation) {
                            case SystemSettings.LaserSimulations.None: default: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimNone"]; break;
                            case SystemSettings.LaserSimulations.Foil1: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimFoil1"]; break;
                            case SystemSettings.LaserSimulations.Foil2: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimFoil2"]; break;
                            case SystemSettings.LaserSimulations.LaserMarker: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimLaserMarking"]; break;
                            case SystemSettings.LaserSimulations.Paper: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimPaper"]; break;
                            case SystemSettings.LaserSimulations.Ptp1: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimPTP1"]; break;
                            case SystemSettings.LaserSimulations.Ptp2: tbLaserEmulationMode.Text = (string)zendaNor.StringResources["laserSimPTP2"]; break;
                        }
                    }
                }


                // Same mapping from lastSelectedLights to one checked lighting button as
                // ResetLightingButtons.
                btnSet90.IsChecked = false;
                btnSet45Q.IsChecked = false;
                btnSet30Q.IsChecked = false;
                btnSet30TEW.IsChecked = false;
                btnSet30TNS.IsChecked = false;
                btnSetDome.IsChecked = false;
                switch (currentSystemSettings.lastSelectedLights) {
                    case SelectedLighting.Q45:
                        btnSet45Q.IsChecked = true;
                        break;
                    case SelectedLighting.Q30:
                        btnSet30Q.IsChecked = true;
                        break;
                    case SelectedLighting.EastWest:
                        btnSet30TEW.IsChecked = true;
                        break;
                    case SelectedLighting.NorthSouth:
                        btnSet30TNS.IsChecked = true;
                        break;
                    case SelectedLighting.TopSpecular:
                        btnSet90.IsChecked = true;
                        break;
                    case SelectedLighting.Dome:
                        btnSetDome.IsChecked = true;
                        break;
                }
            }

            // The format row starts hidden, and only the branches below that carry a format grade
            // show it.
            parsingGrade.Visibility = Visibility.Collapsed;
            lblDataFormat.Visibility = Visibility.Collapsed;

            // The acceptance row shows when any acceptance test is active: MIL-130 grading,
            // uccMode 2, 3 or 4, ISO15434, HIBC, a pass grade other than "Don't Check", or a
            // stability mode.
            if ((currentSystemSettings.printMil130Grade) || (currentSystemSettings.uccMode == 2) ||
                (currentSystemSettings.uccMode == 3) || (currentSystemSettings.uccMode == 4) ||
                (currentSystemSettings.enableISO15434) ||
                (currentSystemSettings.checkHIBC) ||
                (currentSystemSettings.passGrade != "Don't Check") ||
                (currentSystemSettings.dataMatrixStabilityMode != 0)) {
                lblAcceptance.Visibility = Visibility.Visible;
                acceptanceCriteria.Visibility = Visibility.Visible;

                // Showing the row moves the decoded data and its label down by 62 units (top
                // margins 22 to 84 and 2 to 64). The flag stops this from being applied twice.
                if (!isMilTextVisible) {
                    isMilTextVisible = true;
                    this.decodedData.Margin = new Thickness(4, 84, 4, 8);
                    this.lblDecodedData.Margin = new Thickness(4, 64, 4, 0);
                }
                // Branch order sets which labels win: GS1 for uccMode 2 or 3, then MIL-130, then
                // ISO15434, then HIBC, and last the generic labels with a GS1 format row for
                // uccMode 4. For example, MIL-130 grading with HIBC also on shows the MIL-130
                // labels.
                if ((currentSystemSettings.uccMode == 2) || (currentSystemSettings.uccMode == 3)) {
                    lblAcceptance.Content = zendaNor.StringResources == null ? "GS1 Acceptance Criteria" : zendaNor.StringResources["lblGS1AcceptanceText"];
                    lblDataFormat.Content = zendaNor.StringResources == null ? "GS1 Format Grade" : zendaNor.StringResources["lblGS1DataFormatText"];
                    lblDataFormat.Visibility = Visibility.Visible;
                    parsingGrade.Visibility = Visibility.Visible;
                } else if (currentSystemSettings.printMil130Grade) {

                    // Labels follow lastMilSpec. A value outside the six cases leaves the previous
                    // label text.
                    switch (currentSystemSettings.lastMilSpec) {
                        case MilStandardSpec.MilSpecL: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130L Format Grade" : zendaNor.StringResources["lblMIL-130LDataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130L Acceptance Criteria" : zendaNor.StringResources["lblMIL-130LAcceptanceText"]; break;
                        case MilStandardSpec.MilSpecLChange1: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130L (Change 1) Format Grade" : zendaNor.StringResources["lblMIL-130LC1DataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130L (Change 1) Acceptance Criteria" : zendaNor.StringResources["lblMIL-130LC1AcceptanceText"]; break;
                        case MilStandardSpec.MilSpecM: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130M Format Grade" : zendaNor.StringResources["lblMIL-130MDataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130M Acceptance Criteria" : zendaNor.StringResources["lblMIL-130MAcceptanceText"]; break;
                        case MilStandardSpec.MilSpecMChange1: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130M (Change 1) Format Grade" : zendaNor.StringResources["lblMIL-130MC1DataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130M (Change 1) Acceptance Criteria" : zendaNor.StringResources["lblMIL-130MC1AcceptanceText"]; break;
                        case MilStandardSpec.MilSpecN: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130N Format Grade" : zendaNor.StringResources["lblMIL-130NDataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130N Acceptance Criteria" : zendaNor.StringResources["lblMIL-130NAcceptanceText"]; break;
                        case MilStandardSpec.MilSpecNChange1: lblDataFormat.Content = zendaNor.StringResources == null ? "MIL-130N (Change 1) Format Grade" : zendaNor.StringResources["lblMIL-130NC1DataFormatText"];
                            lblAcceptance.Content = zendaNor.StringResources == null ? "MIL-130N (Change 1) Acceptance Criteria" : zendaNor.StringResources["lblMIL-130NC1AcceptanceText"]; break;
                    }
                    // The MIL labels are set even without the format check, but the format grade
                    // row appears only with it.
                    if (currentSystemSettings.enableMil130FormatCheck) {
                        parsingGrade.Visibility = Visibility.Visible;
                        lblDataFormat.Visibility = Visibility.Visible;
                    }
                } else if (currentSystemSettings.enableISO15434) {
                    lblDataFormat.Content = "ISO15434 Format Grade";
                    lblAcceptance.Content = "ISO15434 Acceptance Criteria";
                    parsingGrade.Visibility = Visibility.Visible;
                    lblDataFormat.Visibility = Visibility.Visible;
                } else if (currentSystemSettings.checkHIBC) {
                    lblDataFormat.Content = "HIBC Format Grade";
                    lblAcceptance.Content = "HIBC Acceptance Criteria";
                    parsingGrade.Visibility = Visibility.Visible;
                    lblDataFormat.Visibility = Visibility.Visible;
                } else {
                    lblAcceptance.Content = (zendaNor.StringResources == null)
                                            ? "Acceptance Criteria"
                                            : zendaNor.StringResources["lblAcceptanceText"];
                    if (currentSystemSettings.uccMode == 4) { // PO Data Matrix
                        lblDataFormat.Content = zendaNor.StringResources == null ? "GS1 Format Grade" : zendaNor.StringResources["lblGS1DataFormatText"];
                        lblDataFormat.Visibility = Visibility.Visible;
                        parsingGrade.Visibility = Visibility.Visible;
                    }
                }
            } else {
                // Hiding the row moves the decoded data back up to top margins 22 and 2.
                if (isMilTextVisible) {
                    isMilTextVisible = false;
                    this.decodedData.Margin = new Thickness(4, 22, 4, 8);
                    this.lblDecodedData.Margin = new Thickness(4, 2, 4, 0);
                }
                lblAcceptance.Visibility = Visibility.Collapsed;
                acceptanceCriteria.Visibility = Visibility.Collapsed;
            }

            // The AIM ISO16022 and AS9132 rows each follow their print setting, and each value box
            // copies its label's visibility.
            lblISO16022.Visibility = (currentSystemSettings.printAim) ? Visibility.Visible : Visibility.Collapsed;
            iso16022Grade.Visibility = lblISO16022.Visibility;
            lblAS9132.Visibility = (currentSystemSettings.printAs9132) ? Visibility.Visible : Visibility.Collapsed;
            as9132Grade.Visibility = lblAS9132.Visibility;

            // Overall grade title. With a 2D symbology enabled, DPM grading alone gives ISO29158,
            // averaging alone gives ISO15415, and both give the generic title. 1D-only setups
            // always get the generic title. The row is hidden only when neither setting is on.
            if (currentSystemSettings.printAve || currentSystemSettings.enableDpmGrade) {
                if (currentSystemSettings.verifyDmx || currentSystemSettings.verifyQr || currentSystemSettings.verifyAztec || currentSystemSettings.verifyMaxi) {
                    if (currentSystemSettings.enableDpmGrade && !currentSystemSettings.printAve)
                        lblISO15415.Content = (zendaNor.StringResources == null)
                                              ? "Overall ISO29158 Grade"
                                              : zendaNor.StringResources["lblSymbolGrade2Text"];
                    else if (currentSystemSettings.printAve && !currentSystemSettings.enableDpmGrade)
                        lblISO15415.Content = (zendaNor.StringResources == null)
                                              ? "Overall ISO15415 Grade"
                                              : zendaNor.StringResources["lblSymbolGrade1Text"];
                    else
                        lblISO15415.Content = (zendaNor.StringResources == null)
                                              ? "Overall Symbol Grade"
                                              : zendaNor.StringResources["lblSymbolGrade0Text"];
                } else {
                    lblISO15415.Content = (zendaNor.StringResources == null)
                                          ? "Overall Symbol Grade"
                                          : zendaNor.StringResources["lblSymbolGrade0Text"];
                }
                lblISO15415.Visibility = Visibility.Visible;
                isoGrade.Visibility = Visibility.Visible;
            } else {
                lblISO15415.Visibility = Visibility.Collapsed;
                isoGrade.Visibility = Visibility.Collapsed;
            }

            // Any 2D symbology, or verifyPn, swaps the SRP tab for the histogram tab and shows the
            // 2D letter grid. Otherwise the SRP tab and the 1D letter grid are shown.
            if (currentSystemSettings.verifyDmx || currentSystemSettings.verifyQr || currentSystemSettings.verifyAztec ||
                currentSystemSettings.verifyMaxi || currentSystemSettings.verifyPn) {
                tabSRP.Visibility = Visibility.Collapsed;
                tabHistogram.Visibility = Visibility.Visible;
                btnSRPTab.Visibility = Visibility.Collapsed;
                btnHistTab.Visibility = Visibility.Visible;
                letterGrid.Content = zendaNor.LetterGrid2DControl;
            } else {
                tabHistogram.Visibility = Visibility.Collapsed;
                tabSRP.Visibility = Visibility.Visible;
                btnSRPTab.Visibility = Visibility.Visible;
                btnHistTab.Visibility = Visibility.Collapsed;
                letterGrid.Content = zendaNor.LetterGridControl;
            }



            // Blanks the report viewer only on a full rebuild; the per-result refresh leaves the
            // report tab alone.
            if (updateButtons) {
                if (!ApplicationInfo.DontInitPDF) {
                    pdfSho.DocumentText = "---";
                }
            }

        }

        /// <summary>
        /// First startup step. It takes zendaNor from ApplicationInfo, resets the flags and job
        /// labels, and builds the update worker, timer and HTML translator. It then wires
        /// zendaNor's events to this window's handlers and places the control in controlGrid.
        /// Window_Closing undoes the subscriptions made here.
        /// </summary>
        private void InitVariables() {
            zendaNor = ApplicationInfo.TCControl;
            loopScan = false;
            abortLoop = false;
            isExcelOn = false;
            gotResults = false;
            setupSRPControl = true;
            isMilTextVisible = true;
            updateWorkerRunning = false;
            newXlsJobCreatedOpened = false;
            // Job labels start from localized placeholders when string resources exist.
            xlsFileName = zendaNor.StringResources == null ? "No Job is open" : (string)zendaNor.StringResources["noJobOpen"];
            operatorNum = zendaNor.StringResources == null ? "No Operator is defined" : (string)zendaNor.StringResources["noOperatorDfined"];
            rollNum = zendaNor.StringResources == null ? "No Roll is defined" : (string)zendaNor.StringResources["noRollDefined"];
            lastImage = ImageType.Original;

            // Reports no progress; each start runs DoWork, which runs CheckForUpdate once.
            updateWorker = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = true };
            updateWorker.DoWork += updateWorker_DoWork;
            updateWorker.RunWorkerCompleted += updateWorker_RunWorkerCompleted;

            // The loop mode menu stays hidden unless ApplicationInfo allows looping.
            if (ApplicationInfo.AllowLoop) {
                loopMode.IsEnabled = true;
                loopMode.Visibility = Visibility.Visible;
            }

            acrobatReady = false;

            // Without PDF support the report tab is removed, so it cannot be selected.
            if (!ApplicationInfo.DontInitPDF) {
                pdfSho.DocumentText = "---";
            } else
            {
                tabReport.Visibility = Visibility.Collapsed;
                if (tabCtrlMain.Items.Contains(tabReport))
                    tabCtrlMain.Items.Remove(tabReport);
            }

            // The scenario menu is shown and enabled only in emulator mode. Window_ContentRendered
            // hides it again when a camera is present.
            if (ApplicationInfo.allowEmulatorMode) {
                demoVerificationSeparator.Visibility = Visibility.Visible;
                verificationMenuScenarios.Visibility = Visibility.Visible;
            }
            verificationMenuScenarios.IsEnabled = ApplicationInfo.allowEmulatorMode;


            dataPath = ApplicationInfo.DataPath;
            hardwarePresent = ApplicationInfo.IsHardwarePresent;
            // UpdateInfo is built on dataPath, so dataPath must be copied first.
            updateInfo = new UpdateInfo(dataPath);
            transHTML = new TranslateHTML();

            SplashScreen.SetStatusMessage("Authenticating Hardware");

            // Each subscription here has a matching removal in Window_Closing; adding a new one
            // needs both.
            zendaNor.InMultiMode = false;
            zendaNor.PdfRendered += zendaNor_LoadPDF;
            zendaNor.ScanResults += zendaNor_UpdateResults;
            zendaNor.TriggerEvent += zendaNor_TriggerPressed;
            zendaNor.OnScanModeChange += zendaNor_ChangeButtonText;
            zendaNor.OnComponentMessage += zendaNor_ShowMessageBox;
            zendaNor.OnActiveRemoteChanged += zendaNor_ActiveRemoteChanged;
            zendaNor.VerificationCompleted += zendaNor_VerificationCompleted;
            zendaNor.SwitchToSRPTabEvent += zendaNor_SwitchToSRPTabEvent;
            zendaNor.SwitchToAdvTabEvent += zendaNor_SwitchToAdvTabEvent;
            zendaNor.SwitchToMainTabEvent += zendaNor_SwitchToMainTabEvent;

            // The control is hosted at a fixed 512 by 384 in the top row of controlGrid.
            // Window_Closed removes it again.
            zendaNor.Width = 512;
            zendaNor.Height = 384;
            zendaNor.Margin = new Thickness(4, 6, 0, 0);
            zendaNor.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            zendaNor.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(zendaNor, 0);
            controlGrid.Children.Add(zendaNor);

            // ApplicationIdle priority makes ticks wait until the UI is idle, and the interval is
            // one hour.
            updateCheckTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
            updateCheckTimer.Tick += updateCheckTimer_Tick;
            updateCheckTimer.Interval = new TimeSpan(1, 0, 0);

            // The letter grid starts with the 1D control; UpdateFormBasedOnSettings swaps in the
            // 2D one when needed.
            letterGrid.Content = zendaNor.LetterGridControl;
            modulationContentControl.Content = zendaNor.ModulationGridControl;
            zendaNor.SetTruCheckCoreManagedForHistogramControl(this.histogramControl);

            isGridEnabled = toolBarBtn4.IsChecked;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // InitVariables takes zendaNor from ApplicationInfo; every later step of the
            // window expects it to be set.
            InitVariables();

            SplashScreen.SetStatusMessage("Loading Settings");

            // Move this Window to the front of all windows.
            WindowInteropHelper helper = new WindowInteropHelper(this);
            Main.SetForegroundWindow(helper.Handle);

            // Close the splash screen and show our own window
            SplashScreen.CloseSplashScreen();

            // Software render -- gigantic CPU usage, but works on some cards.
            if (ApplicationInfo.UseSoftwareRendering) {
                // The HwndSource exists only once the window has a handle, which is the case by
                // Loaded.
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                HwndTarget t = source.CompositionTarget;
                t.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            // The checked grid items and showGrid must agree, because later rebuilds of showGrid
            // read these checks.
            menuItem1.IsChecked = true;
            menuItem2.IsChecked = true;
            showGrid |= ScaledImage.ShowLW0Grid;
            showGrid |= ScaledImage.ShowLW1Grid;
        }

        /// <summary>
        /// Second startup stage, run after the window is first drawn. It loads panels, subscribes
        /// to device and zoom changes, reads settings, runs first-time setup and the full form
        /// build. It then warns about missing hardware or calibration and starts the first update
        /// check.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e) {
            zendaNor.LoadActivePanels();
            zendaNor.AddDeviceChangeEvent(zendaNor_DeviceChanged);
            zendaNor.AddZoomModeChangedEvent(zendaNor_ZoomModeChanged);
            currentSystemSettings = zendaNor.GetSystemSettings();
            // FirstTimeSetup needs the settings just read, and it runs before the full build so
            // that its presets show at once.
            FirstTimeSetup();
            UpdateFormBasedOnSettings(true);
            // Without hardware the title marks demo mode. The warning box is left out in emulator
            // mode.
            if (!hardwarePresent) {
                this.Title = "Ralmevio TruCheck (Demo Mode)";
                if (ApplicationInfo.allowEmulatorMode == false) {
                    MessageBox.Show(this,
                                    "Please check connections and make sure necessary drivers are installed.\n" +
                                    "To troubleshoot hardware issues please run the Hardware Wizard from\n" +
                                    "\"Start . All Programs . Ralmevio Inc . Hardware Troubleshooting Wizard\"\n",
                                    "Verifier not found! Starting in demo mode",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk,
                                    MessageBoxResult.OK);
                }
            } else {
                // nocal.dat in the Settings folder marks a unit that needs calibration, and
                // Calibrate_Click deletes it. Without the marker the reminder check runs, except
                // in emulator mode.
                string settingsPath = this.dataPath + "\\Settings\\nocal.dat";
                if (File.Exists(settingsPath)) {
                    MessageBox.Show(this,
                        (string)zendaNor.StringResources["calWarningText"],
                        (string)zendaNor.StringResources["calWarningTitle"],
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk,
                        MessageBoxResult.OK);
                } else if (ApplicationInfo.allowEmulatorMode) {
                    // Emulator mode clears the reminder setting in the local copy instead of
                    // running the check.
                    currentSystemSettings.remindToCal = 0; //remove caliberation reminder messages in emulator mode
                } else {
                    zendaNor.CheckForCalReminder();
                }
            }

            // In emulator mode the scenario window opens at once when no camera is found. With a
            // camera present, the scenario menu is hidden and disabled.
            if (ApplicationInfo.allowEmulatorMode && (zendaNor.IsCameraPresent == false)) {
                DisplayVerificationScenarioWindow();
            } else if (ApplicationInfo.allowEmulatorMode) {
                demoVerificationSeparator.Visibility = Visibility.Collapsed;
                verificationMenuScenarios.Visibility = Visibility.Collapsed;
                verificationMenuScenarios.IsEnabled = false;
            }

            updateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. CheckForUpdate goes back to the UI thread through the
        /// dispatcher for its prompt.
        /// </summary>
        private void updateWorker_DoWork(object sender, DoWorkEventArgs e) {
            if (updateWorkerRunning == false) {
                updateWorkerRunning = true;
                CheckForUpdate();
            }
        }

        /// <summary>
        /// Runs when the worker finishes and clears the guard for the next tick.
        /// </summary>
        private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            updateWorkerRunning = false;
        }

        /// <summary>
        /// Asks for confirmation unless a forced close or a mode switch is under way. On OK it
        /// passes the update choice to ApplicationInfo, stops any loop and scan and saves settings.
        /// It then removes every zendaNor handler added at startup and closes the scenario window.
        /// Otherwise the close is cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            string confirmationtite = zendaNor.StringResources == null
                                      ? "Confirm"
                                      : (string)zendaNor.StringResources["Confirm"];
            string confirmationText = zendaNor.StringResources == null
                                      ? "Are you sure you want to exit?"
                                      : (string)zendaNor.StringResources["areYouSureExit"];
            // A forced close (such as a removed device) and a mode switch skip the prompt;
            // otherwise only OK proceeds.
            if (ApplicationInfo.ForceClose ||
                ApplicationInfo.SwitchMode ||
                (!ApplicationInfo.SwitchMode && (MessageBox.Show(confirmationText,
                                                                 confirmationtite,
                                                                 MessageBoxButton.OKCancel,
                                                                 MessageBoxImage.Exclamation) ==
                                                                 MessageBoxResult.OK))) {
                // Passes the update dialog's install choice and installer file name on to
                // ApplicationInfo.
                ApplicationInfo.InstallUpdate = updateInfo.installUpdate;
                ApplicationInfo.InstallerFilename = updateInfo.fileName;
                // abortLoop ends a running LoopScan, and AbortScan stops a scan in progress.
                abortLoop = true;
                zendaNor.AbortScan();
                zendaNor.SetSystemSettings(currentSystemSettings, true);
                zendaNor.PdfRendered -= zendaNor_LoadPDF;
                zendaNor.ScanResults -= zendaNor_UpdateResults;
                zendaNor.TriggerEvent -= zendaNor_TriggerPressed;
                zendaNor.OnScanModeChange -= zendaNor_ChangeButtonText;
                zendaNor.OnComponentMessage -= zendaNor_ShowMessageBox;
                zendaNor.OnActiveRemoteChanged -= zendaNor_ActiveRemoteChanged;
                zendaNor.VerificationCompleted -= zendaNor_VerificationCompleted;
                zendaNor.SwitchToSRPTabEvent -= zendaNor_SwitchToSRPTabEvent;
                zendaNor.SwitchToAdvTabEvent -= zendaNor_SwitchToAdvTabEvent;
                zendaNor.SwitchToMainTabEvent -= zendaNor_SwitchToMainTabEvent;
                zendaNor.RemoveDeviceChangeEvent(zendaNor_DeviceChanged);
                zendaNor.RemoveZoomModeChangedEvent(zendaNor_ZoomModeChanged);

                if (!object.ReferenceEquals(null, verificationScenarioWindow)) {
                    verificationScenarioWindow.Close();
                    verificationScenarioWindow = null;
                }
            } else {
                e.Cancel = true;
            }
        }

        private void Close_Window() {
            if (!ApplicationInfo.DontInitPDF) {
                pdfSho.DocumentText = "---";
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
        /// completes, so this can be called from worker threads.
        /// </summary>
        protected void CreateAndShowStatusWindow(String message, Int32 stepSize, Int32 maximum) {
            this.Dispatcher.Invoke((Action)(() => {
                frmStatus = new CloseWindow(message, 0);
                frmStatus.Owner = this;
                frmStatus.StepSize = stepSize;
                frmStatus.ProgressMaximum = maximum;
                frmStatus.ShowAsDialog();
            }));
        }

        /// <summary>
        /// Call only after CreateAndShowStatusWindow has set frmStatus.
        /// </summary>
        protected void CloseDialog() {
            frmStatus.Close();
        }

        /// <summary>
        /// Once the window is gone, lets zendaNor clean up for a mode switch and detaches the
        /// shared control and its child controls from this window's tabs and grid.
        /// </summary>
        void Window_Closed(object sender, EventArgs e) {
            zendaNor.CleanUpForModeSwitch();
            tabSRP.Content = null;
            letterGrid.Content = null;
            modulationContentControl.Content = null;
            controlGrid.Children.Remove(zendaNor);
        }

        /// <summary>
        /// Unplugging the unit shows a message and closes the window. ForceClose makes
        /// Window_Closing skip the exit prompt.
        /// </summary>
        private void zendaNor_DeviceChanged(DeviceMessage m) {
            if (m == DeviceMessage.Removed) {
                MessageBox.Show("The unit was disconnected. The application will exit.\n",
                                "Hardware Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk,
                                MessageBoxResult.OK);
                ApplicationInfo.ForceClose = true;
                this.Close();
            }
        }

        /// <summary>
        /// Go Live. It clears the display, the report and the histogram, then does one of three
        /// things: starts a single scan, starts LoopScan on a new thread when loop mode is on, or
        /// asks a running loop to stop. The trigger handler also calls this.
        /// </summary>
        private void btnGoLive_Click(object sender, RoutedEventArgs e) {
            lastImage = ImageType.Original;
            ResetFields();

            if (!ApplicationInfo.DontInitPDF) {
                pdfSho.DocumentText = "---";
            }

            histogramControl.ClearHistogram();

            if (!looping) {
                if (loopScan) {
                    Thread t = new Thread(LoopScan);
                    // looping is set before Start, so a quick second click already finds the loop
                    // running.
                    looping = true;
                    abortLoop = false;
                    t.Start();
                } else zendaNor.StartScan();
            } else {
                // The loop notices this within about a second and clears looping itself.
                abortLoop = true;
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged also bubbles up from lists and combo boxes inside the tabs, so only
            // changes of tabCtrlMain itself are handled.
            if (e.OriginalSource == this.tabCtrlMain) {
                // Leaving the histogram tab drops the window's minimum size to 0.
                if (tabCtrlMain.SelectedItem != tabHistogram) {
                    this.MinHeight = 0;
                    this.MinWidth = 0;
                }

                if (tabCtrlMain.SelectedItem == tabHistogram) {
                    if (tabHistogram.Visibility == System.Windows.Visibility.Visible) {
                        // When zendaNor cannot compute an area histogram the chart is cleared;
                        // otherwise its data is computed and the redraw is queued with BeginInvoke
                        // after layout.
                        if (zendaNor.CalculateAreaHistogram(ref this.histogramControl)) {
                            this.histogramControl.calculateHistogramData();
                            this.histogramControl.UpdateLayout();
                            this.histogramControl.isDirty = true;
                            this.histogramControl.Dispatcher.BeginInvoke(new TruCheckHistogramControl.updateHistogramDelegate(this.histogramControl.redrawHistogramChart));
                        } else {
                            this.histogramControl.ClearHistogram();
                        }
                    }
                } else if (tabCtrlMain.SelectedItem == tabSRP) {
                    // SRP content is attached on first visit. Its image setup runs once after each
                    // reset, using the original diagnostic image without a grid.
                    if (tabSRP.Content == null)
                        tabSRP.Content = zendaNor.SRPControl;
                    if (setupSRPControl == true) {
                        setupSRPControl = false;
                        ImageSource imageSource = ImageHelper.ConvertBitmapToBitmapSource(zendaNor.GetDiagnosticImage(ImageType.Original, 0));
                        zendaNor.SRPControl.SetupForArea(0, imageSource, new Int32Rect(), zendaNor.InMultiMode);
                    }
                } else if (tabCtrlMain.SelectedItem == tabAdvancedDetail) {
                    if (modulationContentControl.Content == null)
                        modulationContentControl.Content = zendaNor.ModulationGridControl;
                    // The modulation grid is refreshed for area 0 on every visit to the advanced
                    // tab.
                    zendaNor.ModulationGridControl.UpdateModulationGrid(0);
                }
            }
        }

        /// <summary>
        /// Opens the job dialog and acts on the button that closed it. 1 creates a job from a
        /// template and runs the GetOperatorRoll macro, 2 opens a job, 3 closes it, 4 runs
        /// SetOperatorRoll, and 5 closes the job and moves its workbook to the archive. Cases 3 to
        /// 5 need an open job.
        /// </summary>
        private void ShowExcelDialog() {
            // Macro argument lists: element 0 is the macro name, and the rest are filled from the
            // dialog before CallMacro passes them to Excel's Run.
            object[] getOperatorRoll = { "GetOperatorRoll", "GetOperatorRoll", "GetOperatorRoll", "GetOperatorRoll" };
            object[] setOperatorRoll = { "SetOperatorRoll", "SetOperatorRoll", "SetOperatorRoll" };
            ExcelMain frmExcel = new ExcelMain(dataPath, xlsFileName, operatorNum, rollNum);
            frmExcel.Owner = this;
            frmExcel.Icon = this.Icon;

            if (frmExcel.ShowDialog() == true) {
                switch (frmExcel.buttonClicked) {
                    case 1: // Create Job
                        CallExcel(false, frmExcel.targetPath, frmExcel.sourcePath, frmExcel.newJob);
                        // A refused overwrite leaves the old job untouched and skips the macro.
                        if (jobOverwriteDeclined) break;
                        // Empty operator or roll values become placeholders in the labels, while
                        // the macro receives the raw dialog values.
                        ValidateOperatorRoll(frmExcel.operStr, frmExcel.rollStr);
                        getOperatorRoll[1] = frmExcel.operStr;
                        getOperatorRoll[2] = frmExcel.rollStr;
                        getOperatorRoll[3] = frmExcel.jobNum;
                        CallMacro(pExcel, getOperatorRoll);
                        // Marks the job as new so the next result does not ask about a symbology
                        // change.
                        newXlsJobCreatedOpened = true;
                        break;
                    case 2: //Open Job
                        CallExcel(false, frmExcel.targetPath, frmExcel.sourcePath, frmExcel.newJob);
                        newXlsJobCreatedOpened = true;
                        break;
                    case 3: // Close Job
                        if (isExcelOn) {
                            CallExcel(true);
                        }
                        break;
                    case 4: // Set Operator and Roll
                        if (isExcelOn) {
                            setOperatorRoll[1] = frmExcel.operStr;
                            setOperatorRoll[2] = frmExcel.rollStr;
                            CallMacro(pExcel, setOperatorRoll);
                            operatorNum = frmExcel.operStr;
                            rollNum = frmExcel.rollStr;
                        } else {

                            string noJobMsg = zendaNor.StringResources == null ? "No Spreadsheet Job Detected Open. Open a Spreadsheet Job and then set Operator Name/Roll Number." : zendaNor.StringResources["noSpreadsheetOpenWithInstruction"] as string;
                            string noJobTitle = zendaNor.StringResources == null ? "Spreadsheet Job" : (string)zendaNor.StringResources["noSpreadsheetTitle"];
                            MessageBox.Show(noJobMsg, noJobTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            operatorNum = "No Operator is defined";
                            rollNum = "No Roll is defined";
                        }
                        break;
                    case 5: // Delete Job
                        if (isExcelOn) {
                            // The name is read before CallExcel closes and releases pBook.
                            string fileToDeleteName = pBook.Name;
                            CallExcel(true);
                            // The job workbook is moved from the Active Spreadsheets folder under
                            // dataPath to the archive folder the Spreadsheet Jobs dialog keeps
                            // (ExcelArchiveFolder). File.Move throws if the archive already holds
                            // a file of that name, and that message is shown.
                            var workingDirectory = dataPath + "\\Active Spreadsheets";
                            var archiveDirectory = RegistryAccess.GetStringRegistryValue("ExcelArchiveFolder", dataPath + "\\Archived Spreadsheets");
                            var isArchived = Directory.Exists(archiveDirectory);
                            // The archive folder is created when missing. The registry value falls
                            // back to Archived Spreadsheets under dataPath.
                            if (!isArchived) { Directory.CreateDirectory(archiveDirectory); }
                            try {
                                File.Move((@workingDirectory + @"\" + fileToDeleteName), (@archiveDirectory + @"\" + fileToDeleteName));
                            } catch (Exception e) {
                                MessageBox.Show(e.Message, "Excel Error");
                            }


                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Toggles the job workbook. When none is open it opens currentSystemSettings.excelFile in
        /// a new, visible Excel instance. When one is open it saves and closes it, quits Excel and
        /// releases the COM objects. Errors whose message contains either of the two listed codes
        /// lead to another open attempt unless closing; other errors are shown. The labels fall
        /// back to placeholders whenever no job is open at the end.
        /// </summary>
        private void CallExcel(bool isClosing) {
            object oMissing = System.Reflection.Missing.Value;
            CultureInfo culture = new CultureInfo("en-US");

            try {
                if (!isExcelOn) {
                    // Any stored value shorter than 20 characters counts as no usable workbook
                    // path and brings up the file picker. That includes the "true" marker tested
                    // in zendaNor_UpdateResults. The picker starts in the executable's
                    // folder, and the chosen name is saved to the registry.
                    if (currentSystemSettings.excelFile.Length < 20) {
                        string start = Forms.Application.ExecutablePath;
                        start = start.Substring(0, start.LastIndexOf("\\"));
                        OpenFileDialog o = new OpenFileDialog { InitialDirectory = start };
                        o.ShowDialog();
                        currentSystemSettings.excelFile = o.FileName;
                        RegistryAccess.SetStringRegistryValue("ExcelFilePath", currentSystemSettings.excelFile);
                    }

                    pExcel = new Excel.ApplicationClass();
                    pBooks = pExcel.Workbooks;
                    // Open is called late-bound by reflection, with the path and fourteen Missing
                    // values for the optional parameters.
                    pBook = (Excel._Workbook)pBooks.GetType().InvokeMember("Open",
                               System.Reflection.BindingFlags.InvokeMethod, null, pBooks, new object[]{
                               currentSystemSettings.excelFile,
                               oMissing, oMissing, oMissing, oMissing, oMissing,
                               oMissing, oMissing, oMissing, oMissing, oMissing,
                               oMissing, oMissing, oMissing, oMissing}, culture);
                    pExcel.Visible = true;
                    isExcelOn = true;
                } else {
                    // Saves first, so closing keeps the job's data; passing false to Close avoids
                    // a second save prompt.
                    pBook.Save();
                    pBook.Close(false, oMissing, oMissing);
                    pExcel.Quit();
                    // All three COM references are released and a collection forced, so the Excel
                    // process is no longer held by this window.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pBook);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pBooks);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pExcel);
                    GC.Collect();
                    isExcelOn = false;
                }
            } catch (Exception err) {
                isExcelOn = false;
                if (err.Message.Contains("0x80010108") || err.Message.Contains("0x80010114")) {
                    // During a close no new open is attempted; isExcelOn simply stays false.
                    if (!isClosing) CallExcel(false);
                } else {
                    MessageBox.Show(err.Message, "Excel Error");
                }
            }

            if (!isExcelOn) {
                xlsFileName = "No Job is open";
                operatorNum = "No Operator is defined";
                rollNum = "No Roll is defined";
            }
        }

        /// <summary>
        /// Opens the job at path, first creating it from the template at source when createJob is
        /// set. An existing path asks before it is overwritten, and No sets jobOverwriteDeclined
        /// and returns with nothing changed. Any open workbook is saved and closed first. Opening
        /// an existing job reads the operator and roll from the Main sheet.
        /// </summary>
        private void CallExcel(bool isClosing, string path, string source, bool createJob) {
            bool oldFile = false;
            // Cleared on every call, so an earlier refusal does not stop a later job.
            jobOverwriteDeclined = false;

            if (createJob && File.Exists(path)) {
                string confirmationText = zendaNor.StringResources == null ? "Job name already exists. Override the existing Job?" : (string)zendaNor.StringResources["jobAleadyExists"];
                string confirmationtite = zendaNor.StringResources == null ? "Warning" : (string)zendaNor.StringResources["warning"];
                if (MessageBox.Show(confirmationText,
                                    confirmationtite,
                                    MessageBoxButton.YesNo,
                                MessageBoxImage.Exclamation) == MessageBoxResult.No) {
                    jobOverwriteDeclined = true;
                    return;
                }
                // The old file is deleted before the copy below, because File.Copy with two
                // arguments does not overwrite.
                oldFile = true;
            }

            // Close any open spreadsheet
            object oMissing = System.Reflection.Missing.Value;
            CultureInfo culture = new CultureInfo("en-US");
            try {
                // Same close sequence as CallExcel(true). It leaves isExcelOn false, so the open
                // below always runs.
                if (isExcelOn) {
                    pBook.Save();
                    pBook.Close(false, oMissing, oMissing);
                    pExcel.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pBook);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pBooks);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pExcel);
                    GC.Collect();
                    isExcelOn = false;
                }

                if (createJob) {
                    if (oldFile) File.Delete(path);
                    File.Copy(source, path);
                }

                if (!isExcelOn) {
                    pExcel = new Excel.ApplicationClass();
                    pBooks = pExcel.Workbooks;
                    pBook = (Excel._Workbook)pBooks.GetType().InvokeMember("Open",
                           System.Reflection.BindingFlags.InvokeMethod, null, pBooks, new object[]{
                           path,
                           oMissing, oMissing, oMissing, oMissing, oMissing,
                           oMissing, oMissing, oMissing, oMissing, oMissing,
                           oMissing, oMissing, oMissing, oMissing}, culture);
                    pExcel.Visible = true;
                    isExcelOn = true;
                }
            } catch (Exception err) {
                isExcelOn = false;
                if (err.Message.Contains("0x80010108") || err.Message.Contains("0x80010114")) {
                    if (!isClosing) CallExcel(false, path, source, createJob);
                } else {
                    MessageBox.Show(err.Message, "Excel Error");
                }
            }

            // The job name is the file name between the last backslash and the last dot; for
            // example, ...\Jobs\Lot7.xls gives Lot7.
            if (isExcelOn) {
                xlsFileName = path.Substring(path.LastIndexOf("\\") + 1);
                xlsFileName = xlsFileName.Substring(0, xlsFileName.LastIndexOf('.'));
                // Only opened jobs read the operator from C3 and the roll from D3 of the Main
                // sheet. Created jobs get theirs from the dialog through the macro.
                if (!createJob) {
                    sheetCollection = (Excel.Sheets)pBook.Worksheets;
                    wbSheet = (Excel._Worksheet)sheetCollection["Main"];
                    activeCell = wbSheet.get_Range(ConvertExcelNumericColumnToLetters(3, 3), ConvertExcelNumericColumnToLetters(3, 3));
                    operatorNum = Convert.ToString((object)activeCell.Value2);
                    activeCell = wbSheet.get_Range(ConvertExcelNumericColumnToLetters(3, 4), ConvertExcelNumericColumnToLetters(3, 4));
                    rollNum = Convert.ToString((object)activeCell.Value2);
                    ValidateOperatorRoll(operatorNum, rollNum);
                }
            } else {
                xlsFileName = "No Job is open";
                operatorNum = "No Operator is defined";
                rollNum = "No Roll is defined";
            }
        }

        /// <summary>
        /// Builds an A1-style cell address from a row and a column. Columns 1 to 26 give one
        /// letter. Larger columns give two letters, from (column-1)/26 and (column-1)%26+1, so 27
        /// gives AA, 52 gives AZ and 112 gives DH. A column of 0 or less keeps AAAA. The row is
        /// appended, so (2, 112) gives DH2.
        /// </summary>
        private string ConvertExcelNumericColumnToLetters(int row, int column) {
            string cid = "AAAA";
            if ((column > 0) && (column < 27)) {
                int c = column;
                char let = Convert.ToChar(64 + c);
                cid = let.ToString();
            } else if (column > 0) {
                int c = (column - 1) % 26 + 1;
                int r = (column - 1) / 26;
                char let = Convert.ToChar(64 + r);
                cid = let.ToString() + Convert.ToChar(64 + c);
            }
            cid += Convert.ToString(row);
            return cid;
        }

        /// <summary>
        /// Runs an Excel macro through late-bound Application.Run, with oArgs[0] as the macro name.
        /// Nothing runs while no job is open. Any failure marks Excel as off and offers to bring up
        /// the job dialog again.
        /// </summary>
        private void CallMacro(object oApp, object[] oArgs) {
            try {
                if (isExcelOn) {
                    oApp.GetType().InvokeMember("Run",
                            System.Reflection.BindingFlags.InvokeMethod, null, oApp, oArgs);
                }
            } catch (Exception) {
                isExcelOn = false;
                string confirmationText = zendaNor.StringResources == null ? "There has been a problem with accessing the excel file. Please make sure that Excel is open and that macros are enabled. Would you like to reopen previously selected job?" : (string)zendaNor.StringResources["excelOpenProblem"];
                MessageBoxResult ret = MessageBox.Show(confirmationText,
                                    "Unable to acces Excel",
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Error);
                if (ret == MessageBoxResult.Yes) {
                    ShowExcelDialog();
                }
            }
        }

        /// <summary>
        /// Empty or null operator and roll values become placeholder texts; other values are stored
        /// as given.
        /// </summary>
        private void ValidateOperatorRoll(string oper, string roll) {
            if ((oper == "") || (oper == null))
                operatorNum = "No Operator is defined";
            else operatorNum = oper;

            if ((roll == "") || (roll == null))
                rollNum = "No Roll is defined";
            else rollNum = roll;
        }

        /// <summary>
        /// Returns cell DH2 (row 2, column 112) of the Main sheet as an int. Value2 is cast to
        /// string first, and an empty cell gives 0.
        /// </summary>
        private int GetCurrentSpreadsheetRow() {
            string rowstring = "xxxxx";
            int rowint;
            sheetCollection = (Excel.Sheets)pBook.Worksheets;
            wbSheet = (Excel._Worksheet)sheetCollection["Main"];
            activeCell = wbSheet.get_Range(ConvertExcelNumericColumnToLetters(2, 112), ConvertExcelNumericColumnToLetters(2, 112));
            rowstring = (string)activeCell.Value2;
            rowint = Convert.ToInt32(rowstring);
            return rowint;
        }

        /// <summary>
        /// Runs only while the registry value FirstTime is not "0". It shows a notice and the setup
        /// dialog, applies one of two presets to the settings and saves them, then writes FirstTime
        /// = 0 so later starts return at once.
        /// </summary>
        private void FirstTimeSetup() {
            bool uidApplication = false;
            bool autoPrint = false;
            // Any value other than "0", including the default "-1" when the key is missing, runs
            // setup.
            if (RegistryAccess.GetStringRegistryValue("FirstTime", "-1").Equals("0"))
                return;
            string detectstring = "Setup has detected that this is the first time you're running\nthe application please select ";
            detectstring += "application options. These\noptions can be changed later from the 'Settings' menu";
            MessageBox.Show(detectstring, "Setup");
            // The ref arguments are read back from the dialog's fields after it closes, not
            // through the refs.
            FirstTimeSetup firstTimesetup = new FirstTimeSetup(ref uidApplication, ref autoPrint);
            firstTimesetup.Owner = this;
            firstTimesetup.Icon = this.Icon;
            firstTimesetup.ShowDialog();
            uidApplication = firstTimesetup.uid;
            autoPrint = firstTimesetup.autoPrint;
            // The two presets differ only in AS9132 printing and in the MIL-130 format check and
            // grade, which the uidApplication choice turns on.
            if (uidApplication) {
                currentSystemSettings.verifyDmx = true;
                currentSystemSettings.verifyQr = false;
                currentSystemSettings.verifyAztec = false;
                currentSystemSettings.verifyMaxi = false;
                currentSystemSettings.verifyPn = false;
                currentSystemSettings.verifyRss = false;
                currentSystemSettings.printSrp = false;
                currentSystemSettings.printGrid = false;
                currentSystemSettings.printAve = true;
                currentSystemSettings.printCws = false;
                currentSystemSettings.printCwsYield = true;
                currentSystemSettings.printTrad = false;
                currentSystemSettings.enableAutoPrint = autoPrint;
                currentSystemSettings.enableAutoSummaryPrint = false;
                currentSystemSettings.printSec = true;
                currentSystemSettings.printBars = false;
                currentSystemSettings.printAim = false;
                currentSystemSettings.printAs9132 = true;
                currentSystemSettings.enableMil130FormatCheck = true;
                currentSystemSettings.printMil130Grade = true;
                currentSystemSettings.printIsoAs = false;
                currentSystemSettings.txtImgAper = "50";
            } else {
                currentSystemSettings.verifyDmx = true;
                currentSystemSettings.verifyQr = false;
                currentSystemSettings.verifyAztec = false;
                currentSystemSettings.verifyMaxi = false;
                currentSystemSettings.verifyPn = false;
                currentSystemSettings.verifyRss = false;
                currentSystemSettings.printSrp = false;
                currentSystemSettings.printGrid = false;
                currentSystemSettings.printAve = true;
                currentSystemSettings.printCws = false;
                currentSystemSettings.printCwsYield = true;
                currentSystemSettings.printTrad = false;
                currentSystemSettings.enableAutoPrint = autoPrint;
                currentSystemSettings.enableAutoSummaryPrint = false;
                currentSystemSettings.printSec = true;
                currentSystemSettings.printBars = false;
                currentSystemSettings.printAim = false;
                currentSystemSettings.printAs9132 = false;
                currentSystemSettings.enableMil130FormatCheck = false;
                currentSystemSettings.printMil130Grade = false;
                currentSystemSettings.printIsoAs = false;
                currentSystemSettings.txtImgAper = "50";
            }
            zendaNor.SetSystemSettings(currentSystemSettings);
            // Writing "0" makes every later start return at the first check.
            RegistryAccess.SetStringRegistryValue("FirstTime", "0");
        }

        /// <summary>
        /// Handles each decode result on the UI thread. It sets the context from decodedMode (1 is
        /// 1D, anything else 2D) and refreshes the form, then fills grade texts and colors from
        /// zendaNor.report and translates the detail HTML into the grids. On camera remotes it
        /// resets the image and grid buttons. It then handles the Excel job, prints the strip
        /// report when enabled and refreshes the letter grid.
        /// </summary>
        private void zendaNor_UpdateResults(object sender, DecodeResults results, short mode, short decodedMode) {

            // Invoke is synchronous, so the thread raising the result waits until the whole update
            // is drawn.
            symbology.Dispatcher.Invoke((Action)(() => {

                if (decodedMode == 1) {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                } else {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                }

                // zendaNor gets the result's context before the refresh reads the current settings
                // back from it.
                zendaNor.UpdateCurrentSystemSettings(currentSystemSettings);
                UpdateFormBasedOnSettings(false);


                // With HIBC checking on, the labels switch to GS1 wording when zendaNor reports
                // GS1 data.
                if (this.currentSystemSettings.checkHIBC) {
                    if (zendaNor.IsGS1HIBC()) {
                        lblAcceptance.Content = zendaNor.StringResources == null ? "GS1 Acceptance Criteria" : zendaNor.StringResources["lblGS1AcceptanceText"];
                        lblDataFormat.Content = zendaNor.StringResources == null ? "GS1 Format Grade" : zendaNor.StringResources["lblGS1DataFormatText"];
                    } else {
                        lblDataFormat.Content = "HIBC Format Grade";
                        lblAcceptance.Content = "HIBC Acceptance Criteria";
                    }
                }
                zendaNor.ReportReady();
                qualityGrid.Children.Clear();
                qualityGrid.RowDefinitions.Clear();
                dataDetailGrid.Children.Clear();
                dataDetailGrid.RowDefinitions.Clear();
                generalCharGrid.Children.Clear();
                generalCharGrid.RowDefinitions.Clear();
                advancedDetailGrid.Children.Clear();
                advancedDetailGrid.RowDefinitions.Clear();
                SetupSidePanel();
                // InitializeUIResults must run before the Main_* and detail getters below read
                // from the report.
                zendaNor.report.InitializeUIResults(0);
                symbology.Text = zendaNor.report.Main_Symbology();
                decodedData.Text = zendaNor.report.Main_DecodedData();
                isoGrade.Text = zendaNor.report.Main_IsoGrade();

                bool isoIsAPass = false;
                // Looks for a character, a space and a character in parentheses, as in "3.5 (A)",
                // which matches "5 (A)". Only that match is tested for A to D, while PASS, GOOD
                // and WARN are searched for in the whole text.
                Match grd = Regex.Match(isoGrade.Text, ". \\(.\\)");

                // A, B and C (or PASS, GOOD, WARN) count as a pass for the stability rule below.
                // D, and anything unmatched, do not, and unmatched text gets the F color.
                if (grd.Value.Contains("A") || isoGrade.Text.Contains("PASS")) {
                    isoGrade.Background = this.legendAColor.Background;
                    isoIsAPass = true;
                } else if (grd.Value.Contains("B") || isoGrade.Text.Contains("GOOD")) {
                    isoGrade.Background = this.legendBColor.Background;
                    isoIsAPass = true;
                } else if (grd.Value.Contains("C") || isoGrade.Text.Contains("WARN")) {
                    isoGrade.Background = this.legendCColor.Background;
                    isoIsAPass = true;
                } else if (grd.Value.Contains("D")) {
                    isoGrade.Background = this.legendDColor.Background;
                } else {
                    isoGrade.Background = this.legendFColor.Background;
                }

                as9132Grade.Text = zendaNor.report.Main_AS9132Grade();
                iso16022Grade.Text = zendaNor.report.Main_Iso16022Grade();
                parsingGrade.Text = zendaNor.report.Main_ParsingGrade();
                acceptanceCriteria.Text = zendaNor.report.Main_AcceptanceCriteria();

                // These seem to be independent, and need to combine both the acceptance and the above instead.
                String stabilityMessage = zendaNor.report.GetStabilityResult();
                // A failing stability result is always appended; any other stability message only
                // when the ISO grade passed.
                if (stabilityMessage.Contains("FAIL")) {
                    acceptanceCriteria.Text += " " + stabilityMessage;
                } else if (isoIsAPass) {
                    acceptanceCriteria.Text += " " + stabilityMessage;
                }

                // Fix color
                if (acceptanceCriteria.Text.Contains("FAIL")) {
                    // FAIL outranks WARN, which outranks PASS. With none of them the background
                    // stays white, as ResetFieldsOnly left it.
                    acceptanceCriteria.Background = this.legendFColor.Background;
                } else if (acceptanceCriteria.Text.Contains("WARN")) {
                    acceptanceCriteria.Background = this.legendCColor.Background;
                } else if (acceptanceCriteria.Text.Contains("PASS")) {
                    acceptanceCriteria.Background = this.legendAColor.Background;
                }

                // Coloring reads the English PASS and FAIL first, and only then are they replaced
                // by localized words, so this order matters.
                if (zendaNor.StringResources != null) {
                    acceptanceCriteria.Text = acceptanceCriteria.Text.Replace("FAIL", (string)zendaNor.StringResources["fail"]);
                    acceptanceCriteria.Text = acceptanceCriteria.Text.Replace("PASS", (string)zendaNor.StringResources["pass"]);
                }

                // Parsing and AS9132 grades only ever get the A or F color; text with neither word
                // leaves the background as it was.
                if (parsingGrade.Text.Contains("PASS")) {
                    parsingGrade.Background = this.legendAColor.Background;
                } else if (parsingGrade.Text.Contains("FAIL")) {
                    parsingGrade.Background = this.legendFColor.Background;
                }
                if (zendaNor.StringResources != null) {
                    parsingGrade.Text = parsingGrade.Text.Replace("FAIL", (string)zendaNor.StringResources["fail"]);
                    parsingGrade.Text = parsingGrade.Text.Replace("PASS", (string)zendaNor.StringResources["pass"]);
                }

                // The first letter found wins, tested in A to F order. With none of them the
                // background is left unchanged.
                if (iso16022Grade.Text.Contains("A")) {
                    iso16022Grade.Background = this.legendAColor.Background;
                } else if (iso16022Grade.Text.Contains("B")) {
                    iso16022Grade.Background = this.legendBColor.Background;
                } else if (iso16022Grade.Text.Contains("C")) {
                    iso16022Grade.Background = this.legendCColor.Background;
                } else if (iso16022Grade.Text.Contains("D")) {
                    iso16022Grade.Background = this.legendDColor.Background;
                } else if (iso16022Grade.Text.Contains("F")) {
                    iso16022Grade.Background = this.legendFColor.Background;
                }

                if (as9132Grade.Text.Contains("PASS")) {
                    as9132Grade.Background = this.legendAColor.Background;
                } else if (as9132Grade.Text.Contains("FAIL")) {
                    as9132Grade.Background = this.legendFColor.Background;
                }

                // Each detail grid was cleared above and is filled again from the report's HTML
                // fragment.
                transHTML.ExecTranslateHTML(qualityGrid, zendaNor.report.QualityDetails());
                transHTML.ExecTranslateHTML(dataDetailGrid, zendaNor.report.DataDetails());
                transHTML.ExecTranslateHTML(generalCharGrid, zendaNor.report.GeneralCharacteristics());
                transHTML.ExecTranslateHTML(advancedDetailGrid, zendaNor.report.AdvancedDetails());

                string symb = zendaNor.GetDecodeResults().symbology;

                if (symb == null) symb = "";

                // On camera remotes, magnify follows whether a 2D symbol was decoded, and the
                // original image button is selected.
                if (!IsLaserActive()) {
                    if (zendaNor.Is2DSymbolDecoded())
                        toolBarBtn3.IsChecked = true;
                    else
                        toolBarBtn3.IsChecked = false;
                }

                if (!IsLaserActive()) {
                    toolBarBtn5.IsChecked = true;
                    toolBarBtn6.IsChecked = false;
                    toolBarBtn7.IsChecked = false;
                }

                if (!IsLaserActive()) {
                    // showGrid is rebuilt from the five grid menu checks, the same mapping
                    // GridMenuOptionChanged uses.
                    showGrid = 0;
                    if (menuItem1.IsChecked) { showGrid |= ScaledImage.ShowLW0Grid; }
                    if (menuItem2.IsChecked) { showGrid |= ScaledImage.ShowLW1Grid; }
                    if (menuItem3.IsChecked) { showGrid |= ScaledImage.ShowLW2Grid; }
                    if (menuItem4.IsChecked) { showGrid |= ScaledImage.ShowErrorGridFull; }
                    if (menuItem5.IsChecked) { showGrid |= ScaledImage.ShowErrorGridAssisted; }

                    lastImage = ImageType.Original;
                    // 2D results turn the grid button on and draw with the mask; 1D results draw
                    // without a grid and turn the button off.
                    if (decodedMode == 2) {
                        toolBarBtn4.IsChecked = true;
                        isGridEnabled = true;
                        zendaNor.ShowDiagnosticImage(lastImage, (toolBarBtn3.IsChecked == true), showGrid);
                    } else {
                        zendaNor.ShowDiagnosticImage(lastImage, (toolBarBtn3.IsChecked == true), 0);
                        toolBarBtn4.IsChecked = false;
                    }
                } else {
                    showGrid = 0;
                }

                // An excelFile value of "true" turns on job prompts. Without an open job the user
                // is asked to open or create one. With a job open, a symbology that differs from
                // the previous result asks again, unless the job was just created or opened.
                if (currentSystemSettings.excelFile.Equals("true")) {
                    if (!isExcelOn) {
                        string xlsMsg = zendaNor.StringResources == null
                                        ? "No Spreadsheet Job Detected Open. Open or Create a Spreadsheet Job?"
                                        : zendaNor.StringResources["noSpreadsheetCaption"] as string;
                        string xlsTitle = zendaNor.StringResources == null
                                          ? "Spreadsheet Job"
                                          : (string)zendaNor.StringResources["noSpreadsheetTitle"];
                        if (MessageBox.Show(xlsMsg, xlsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                            ShowExcelDialog();
                        }
                    } else {
                        // The first result with a job open only records the symbology, so no
                        // prompt appears for it.
                        if (prevSymbology == null) {
                            prevSymbology = symbology.Text;
                        }
                        if ((prevSymbology != symbology.Text) && (!newXlsJobCreatedOpened)) {
                            string xlstitle = zendaNor.StringResources == null
                                              ? "Spreadsheet Job"
                                              : (string)zendaNor.StringResources["noSpreadsheetTitle"];
                            if (MessageBox.Show("Decoded symbology changed. Open or Create a Spreadsheet Job?", xlstitle,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                                ShowExcelDialog();
                            }
                        }
                        // Updated after every result while a job is open, whatever the user
                        // answered.
                        prevSymbology = symbology.Text;
                    }
                }

                // With a job open, every result sets the logo path and hands the serial data file
                // to the workbook macros. The first result after opening also clears the
                // just-opened flag.
                if (isExcelOn) {
                    newXlsJobCreatedOpened = false;
                    object[] setLogo = { "SetLogoPath", this.dataPath + "\\logo.jpg" };
                    CallMacro(pExcel, setLogo);
                    object[] getUsbData = { "GetUSBData", this.dataPath + "\\serial.txt" };
                    CallMacro(pExcel, getUsbData);
                }

                if (currentSystemSettings.enableAutoPrintStrip) {
                    zendaNor.PrintStripReport(false);
                }

                // 1D-only settings refresh the 1D letter grid; any 2D symbology (or verifyPn)
                // refreshes the 2D one.
                if (!currentSystemSettings.verifyDmx && !currentSystemSettings.verifyQr && !currentSystemSettings.verifyAztec &&
                    !currentSystemSettings.verifyMaxi && !currentSystemSettings.verifyPn) {
                    zendaNor.UpdateLetterGrid();
                } else {
                    zendaNor.Update2DLetterGrid();
                }
                }));
            }

        private void SetupSidePanel() {
            sidePanel.Text = "";
            sidePanel.Visibility = Visibility.Hidden;
            try {
                // Relative path, so print.txt is read from the process's current directory.
                using (StreamReader sr = new StreamReader("print.txt")) {
                    String line = sr.ReadLine();
                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    while (line != null) {
                        sidePanel.AppendText(line);
                        sidePanel.AppendText(Environment.NewLine);
                        line = sr.ReadLine();
                    }
                    sr.Close();
                }
            } catch (Exception e) {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
            // The panel is shown again after reading, also after an error.
            sidePanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs when zendaNor has rendered a report. On the UI thread, a true ReportReady copies
        /// XSLreport.pdf to pdfForAcrobat.pdf and shows it in the viewer; with auto print, the
        /// shell's Print verb prints it. A false ReportReady leaves auto print to
        /// zendaNor.PrintReport. Off the UI thread it calls itself through the dispatcher and
        /// waits.
        /// </summary>
        private void zendaNor_LoadPDF() {
            Trace.IndentLevel = 4;
            Trace.WriteLine("Checking access to the dispatcher.  (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
            Trace.Flush();
            if (this.Dispatcher.CheckAccess()) {

                if (zendaNor.ReportReady()) {
                    try {
                        Trace.IndentLevel = 4;
                        Trace.WriteLine("Copying report (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                        Trace.Flush();
                        // Overwriting is allowed, so each report replaces the previous copy.
                        System.IO.File.Copy("XSLreport.pdf", "pdfForAcrobat.pdf", true);
                        Thread.Sleep(500);

                        Trace.IndentLevel = 4;
                        Trace.WriteLine("Loading PDF (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                        Trace.Flush();
                        if (!ApplicationInfo.DontInitPDF) {
                            // The viewer is pointed at the copy through a file URI built from the
                            // current directory.
                            System.Uri url = new Uri("file:///" + Directory.GetCurrentDirectory() + "/pdfForAcrobat.pdf", UriKind.RelativeOrAbsolute);
                            pdfSho.Navigate(url);
                            acrobatReady = true;
                        }

                        Trace.IndentLevel = 4;
                        Trace.WriteLine("Showing PDF in tab. (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                        Trace.Flush();
                        if (currentSystemSettings.enableAutoPrint) {

                            Process p = new Process();

                            p.StartInfo.CreateNoWindow = false;
                            // The Print verb asks the shell's registered handler for PDF files to
                            // print the file. A failure only shows a message.
                            p.StartInfo.Verb = "Print";
                            p.StartInfo.FileName = "file:///" + Directory.GetCurrentDirectory() + "/pdfForAcrobat.pdf";
                            try {
                                p.Start();
                            } catch (Exception exc) {
                                MessageBox.Show("Could not Auto Print report:\n\n" + exc.Message, "Auto Print Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                            }
                        }

                    } catch (Exception e) {
                        MessageBox.Show("An Exception was thrown while attempting to load the report tab:\n\n" + e.Message, "Acrobat Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    }
                } else {
                    if (currentSystemSettings.enableAutoPrint) {
                        if (tabSRP.Visibility == Visibility.Visible) {
                            int tabIndex = tabCtrlMain.SelectedIndex;
                            zendaNor.PrintReport(true);
                        } else {
                            zendaNor.PrintReport(true);
                        }
                    }
                }
            } else {
                Trace.IndentLevel = 4;
                Trace.WriteLine("Did not have access. Invoking.");
                Trace.Flush();
                // Invoke blocks until the UI-thread call has finished; the closing trace line
                // below then runs on both threads.
                this.Dispatcher.Invoke(new PdfRenderedEventHandler(zendaNor_LoadPDF));
            }
            Trace.IndentLevel = 4;
            Trace.WriteLine("Completend loadPDF");
            Trace.Flush();
        }

        /// <summary>
        /// A remote change rebuilds the whole form, through the dispatcher when raised off the UI
        /// thread.
        /// </summary>
        private void zendaNor_ActiveRemoteChanged() {
            if (this.Dispatcher.CheckAccess()) UpdateFormBasedOnSettings(true);
            else this.Dispatcher.Invoke(new RemoteChangedEventHandler(zendaNor_ActiveRemoteChanged));
        }

        /// <summary>
        /// Runs on the worker thread. The registry value CheckForUpdate chooses the check: 1 for
        /// any update, 2 for critical ones only, any other value for none. A build above 4578
        /// counts as newer. When one is found without error and is newer than SkipRevision, a
        /// prompt runs on the UI thread: Yes opens the Update dialog and may close the window, Skip
        /// stores a revision to skip, No does nothing.
        /// </summary>
        private void CheckForUpdate() {
            bool foundUpdate = false;
            Int32 pointRevision = Convert.ToInt32(RegistryAccess.GetStringRegistryValue("SkipRevision", "0"));
            string message = null;
            Action action = null;
            Update frmUpdate = null;

            updateInfo.StringResources = zendaNor.StringResources;
            // Defaults to "1", a check for any update, when the registry has no value.
            updateInfo.whenToCheck = Convert.ToInt16(RegistryAccess.GetStringRegistryValue("CheckForUpdate", "1"));
            if (updateInfo.whenToCheck == 1) {
                updateInfo.CheckForUpdate();
                // For example, an updateBuild of 4600 sets foundUpdate, while 4578 itself does
                // not.
                if (updateInfo.updateBuild > 4578) {
                    message = "A software update is available for download.\n\n" +
                        "Version Installed: 3.03.74.4578\n" +
                        "Version Available: " + updateInfo.uvString + "\n\n" +
                        "Would you like to download the new version?";
                    foundUpdate = true;
                }
            } else if (updateInfo.whenToCheck == 2) {
                updateInfo.CheckForUpdate();
                if (updateInfo.criticalBuild > 4578) {
                    message = "A critical software update is available for download.\n\n" +
                        "Version Installed: 3.03.74.4578\n" +
                        "Version Available: " + updateInfo.uvString + "\n\n" +
                        "Would you like to download the new version?";
                    foundUpdate = true;
                }
            }


            if (foundUpdate && (updateInfo.state != UpdateState.Error)) {
                // SkipRevision is compared as ulong; with the default of 0, any positive
                // updateVersion prompts.
                if (updateInfo.updateVersion > (ulong)pointRevision) {
                    // The prompt and the Update dialog must run on the UI thread, and Invoke makes
                    // the worker wait for the user's answer.
                    this.Dispatcher.Invoke(action = new Action(() => {
                        CustomMessageBox messageBox = new CustomMessageBox();
                        messageBox.Owner = this;
                        messageBox.Icon = this.Icon;
                        CustomMessageBoxResult result = messageBox.ShowAsDialog(this, message, "Update Available");
                        switch (result) {
                            case CustomMessageBoxResult.Yes:
                                frmUpdate = new Update(updateInfo);
                                frmUpdate.Owner = this;
                                frmUpdate.Icon = this.Icon;
                                frmUpdate.ShowAsDialog(this);
                                // Same follow-up as Update_Click: the chosen check frequency is
                                // saved, and accepting the install closes the window.
                                RegistryAccess.SetStringRegistryValue("CheckForUpdate", updateInfo.whenToCheck.ToString());

                                if (updateInfo.installUpdate) {
                                    this.Close();
                                }
                                break;

                            case CustomMessageBoxResult.Skip:
                                // Stores updateInfo.criticalBuild under SkipRevision, the value
                                // read at the top of this method.
                                RegistryAccess.SetStringRegistryValue("SkipRevision", updateInfo.criticalBuild.ToString());
                                break;

                            case CustomMessageBoxResult.No:
                            default:
                                break;

                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Each tick starts the same worker used at startup.
        /// </summary>
        private void updateCheckTimer_Tick(object sender, EventArgs e) {
            updateWorker.RunWorkerAsync();
        }


        /// <summary>
        /// Loads a saved debug file (*.wdf) into zendaNor; only OK in the file dialog loads it.
        /// </summary>
        private void openDebugFile_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog o = new OpenFileDialog { Filter = "Ralmevio Debug File|*.wdf", RestoreDirectory = true };
            if (o.ShowDialog() == true) {
                zendaNor.LoadDebugFile(o.FileName, false);
            }
        }

        /// <summary>
        /// Switches to multi mode by closing this window with SwitchMode set. Laser remotes refuse
        /// with a message, worded differently when a camera is also present.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e) {

            if (zendaNor.ActiveRemoteType == RemoteType.Laser)
            {
                if (zendaNor.IsCameraPresent) {
                    MessageBox.Show("Multi Mode is not available on Laser remotes. To use multi mode, plese switch to a Camera Remote.", "Unable to switch modes", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                } else {
                    if (zendaNor.StringResources != null) {
                        MessageBox.Show((string)zendaNor.StringResources["noMultiModeForLasers"], (string)zendaNor.StringResources["noMultiModeForLasersTitle"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    } else {
                        MessageBox.Show("Multi Mode is not available on Laser remotes.", "Unable to switch to remote", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            } else {
                // SwitchMode makes Window_Closing skip the exit prompt, and the report viewer is
                // blanked first.
                ApplicationInfo.SwitchMode = true;
                if (!ApplicationInfo.DontInitPDF) {
                    pdfSho.DocumentText = "---";
                }
                this.Close();
            }
        }

        /// <summary>
        /// The full rebuild afterwards picks up whatever the feature dialog changed in zendaNor.
        /// </summary>
        private void mnuItemActivateFeature_Click(object sender, RoutedEventArgs e) {
            FeatureManager frm = new FeatureManager(zendaNor);
            frm.Owner = this;
            frm.ShowDialog();
            UpdateFormBasedOnSettings(true);
        }

        /// <summary>
        /// Edits user info after an optional password. The user name and the Windows-name choice
        /// are copied into the settings, and both objects are stored in zendaNor without checking
        /// the dialog result.
        /// </summary>
        private void UserInformation_Click(object sender, RoutedEventArgs e) {
            bool status = true;
            if (currentSystemSettings.restrictUserJobInfo) {
                status = VerifyUserPassword();
            }

            if (status) {
                UserInfo userInfo = zendaNor.GetUserInformation();
                UserInformation ui = new UserInformation(
                    currentSystemSettings.useWindowsUserName,
                    currentSystemSettings.currUserName,
                    userInfo);
                ui.Owner = this;
                ui.ShowDialog();

                currentSystemSettings.currUserName = userInfo.UserName;
                currentSystemSettings.useWindowsUserName = ui.UseWindowsUserName;
                zendaNor.SetSystemSettings(currentSystemSettings);
                zendaNor.SetUserInformation(userInfo);
            }
        }

        /// <summary>
        /// Company details are edited on the shared UserInfo object and stored without checking the
        /// dialog result.
        /// </summary>
        private void CompanyInformation_Click(object sender, RoutedEventArgs e) {
            UserInfo userInfo = zendaNor.GetUserInformation();
            CompanyInformation frmCompanyInfo = new CompanyInformation(userInfo);
            frmCompanyInfo.Owner = this;
            frmCompanyInfo.ShowDialog();
            zendaNor.SetUserInformation(userInfo);
        }

        /// <summary>
        /// zendaNor requests tab switches through these three events.
        /// </summary>
        void zendaNor_SwitchToSRPTabEvent() {
            tabCtrlMain.SelectedItem = tabSRP;
        }
        void zendaNor_SwitchToMainTabEvent() {
            tabCtrlMain.SelectedItem = tabMain;
        }
        void zendaNor_SwitchToAdvTabEvent() {
            tabCtrlMain.SelectedItem = tabAdvancedDetail;
        }

        private void btnSRPTab_Click(object sender, RoutedEventArgs e) {
            tabCtrlMain.SelectedItem = tabSRP;
        }

        private void btnHistTab_Click(object sender, RoutedEventArgs e) {
            tabCtrlMain.SelectedItem = tabHistogram;
        }

        /// <summary>
        /// Arrow part of the split buttons. Buttons 0 and 1 open Settings for the 1D or 2D context
        /// while that button is checked, after 2D is forced off on laser remotes. Button 3 toggles
        /// the grid-mode menu under the grid button when the grid is on and a drop-down is allowed,
        /// and otherwise closes it.
        /// </summary>
        private void toolBarSplitBtns_DropDownMenuClick(object sender, RoutedEventArgs e) {
            SplitButton btn = sender as SplitButton;
            switch (btn.ButtonIndex) {
                case 0: // 1D Checkbox
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                    }
                    if (btn1D.IsChecked) {
                        if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context1D) {
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                        }
                        Settings_Click(null, null);
                    }
                    break;
                case 1: // 2D Checkbox
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                    }
                    if (btn2D.IsChecked) {
                        if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context2D) {
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                        }
                        Settings_Click(null, null);
                    }
                    break;
                case 2: // Nothing
                    break;
                case 3: // Drop-Down menu
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                    }
                    if (toolBarBtn4.IsChecked && toolBarBtn4.AllowDropDown) {
                        gridModesContextMenu.IsEnabled = true;
                        gridModesContextMenu.PlacementTarget = toolBarBtn4;
                        gridModesContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                        // Each click opens or closes the menu in turn.
                        gridModesContextMenu.IsOpen = !gridModesContextMenu.IsOpen;
                        if (currentSystemSettings.printAs9132) {
                            menuItem5.Visibility = Visibility.Visible;
                        } else {
                            menuItem5.Visibility = Visibility.Collapsed;
                        }
                    } else {
                        gridModesContextMenu.IsEnabled = false;
                        gridModesContextMenu.IsOpen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Grid menu items map to ScaledImage bits, and items 2 and 3 (LW1 and LW2) exclude each
        /// other. The new mask is stored in zendaNor and the grids are redrawn at the saved offsets
        /// without a new scan.
        /// </summary>
        private void GridMenuOptionChanged(object sender, RoutedEventArgs e) {
            // For example, checking item 3 while item 2 is on leaves only item 3, giving the LW2
            // bit.
            if (sender == menuItem2) {
                if (menuItem2.IsChecked) { menuItem3.IsChecked = false; }
            } else if (sender == menuItem3) {
                if (menuItem3.IsChecked) { menuItem2.IsChecked = false; }
            }

            showGrid = 0;
            if (menuItem1.IsChecked) { showGrid |= ScaledImage.ShowLW0Grid; }
            if (menuItem2.IsChecked) { showGrid |= ScaledImage.ShowLW1Grid; }
            if (menuItem3.IsChecked) { showGrid |= ScaledImage.ShowLW2Grid; }
            if (menuItem4.IsChecked) { showGrid |= ScaledImage.ShowErrorGridFull; }
            if (menuItem5.IsChecked) { showGrid |= ScaledImage.ShowErrorGridAssisted; }
            zendaNor.savedWhichGrid = showGrid;
            zendaNor.ReDrawScaledGridsSeparately(zendaNor.savedPreviousOffsetX, zendaNor.savedPreviousOffsetY);
        }


        /// <summary>
        /// Main part of the split buttons. Buttons 0 and 1 send the 1D/2D states to zendaNor and
        /// switch the settings context to the checked one, rebuilding the form only on a real
        /// change; button 1 warns on laser remotes instead. Button 3 toggles grid overlays on
        /// camera remotes, or acts as hotkey 2 on laser remotes.
        /// </summary>
        private void toolBarSplitBtns_MainButtonClick(object sender, RoutedEventArgs e) {
            SplitButton btn = sender as SplitButton;
            switch (btn.ButtonIndex) {
                case 0:
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                    }
                    // When both are checked, 1D wins the context here, while button 1 below
                    // prefers 2D.
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                    if (btn1D.IsChecked) {
                        if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context1D) {
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                            zendaNor.SetSettingsContext(SystemSettings.ContextType.Context1D);
                            UpdateFormBasedOnSettings(true);
                        }
                    } else if (btn2D.IsChecked) {
                        if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context2D) {
                            currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                            zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                            UpdateFormBasedOnSettings(true);
                        }
                    }
                    break;
                case 1:
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                    }
                    zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                    if (IsLaserActive()) {
                        btn2D.IsChecked = false;
                        MessageBox.Show(zendaNor.StringResources["twoDUnavailableMessage"] as string,
                                zendaNor.StringResources["twoDUnavailableCaption"] as string,
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    } else {
                        if (btn2D.IsChecked) {
                            if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context2D) {
                                currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                                zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                                UpdateFormBasedOnSettings(true);
                            } else if (currentSystemSettings.enableAvgAngles) {
                                zendaNor.SetSettingsContext(SystemSettings.ContextType.Context2D);
                            }
                        } else if (btn1D.IsChecked) {
                            if (currentSystemSettings.activeContext != SystemSettings.ContextType.Context1D) {
                                currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                                zendaNor.SetSettingsContext(SystemSettings.ContextType.Context1D);
                                UpdateFormBasedOnSettings(true);
                            }
                        }
                    }
                    break;
                case 2: // Nothing
                    break;
                case 3: // Drop-Down menu
                    if (!IsLaserActive()) {
                        // Grids are toggled only outside live mode and only with a 2D symbology
                        // enabled; otherwise the button is switched off.
                        if ((zendaNor.InLiveMode == false) &&
                            (currentSystemSettings.verifyAztec || currentSystemSettings.verifyDmx ||
                            currentSystemSettings.verifyMaxi || currentSystemSettings.verifyQr)) {
                            if (currentSystemSettings.printAs9132) {
                                menuItem5.Visibility = Visibility.Visible;
                            } else {
                                menuItem5.Visibility = Visibility.Collapsed;
                            }
                            isGridEnabled = toolBarBtn4.IsChecked;
                            if (isGridEnabled) {
                                // The redraw uses showGrid while the grid is on and 0 while it is
                                // off, at the last saved offsets.
                                zendaNor.savedWhichGrid = showGrid;
                                zendaNor.ReDrawScaledGridsSeparately(zendaNor.savedPreviousOffsetX, zendaNor.savedPreviousOffsetY);
                            } else {
                                zendaNor.savedWhichGrid = 0;
                                zendaNor.ReDrawScaledGridsSeparately(zendaNor.savedPreviousOffsetX, zendaNor.savedPreviousOffsetY);
                            }
                        } else {
                            toolBarBtn4.IsChecked = false;
                            isGridEnabled = false;
                        }
                    } else {
                        toolBarBtn4.IsChecked = true;
                        toolBarBtn3.IsChecked = false;
                        toolBarBtn5.IsChecked = false;
                        toolBarBtn6.IsChecked = false;
                        toolBarBtn7.IsChecked = false;
                        isGridEnabled = toolBarBtn4.IsChecked;
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
                            zendaNor.SaveHotkey(2);
                        } else {
                            zendaNor.LoadHotkey(2);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 1D checkbox, behind an optional password. It copies its state to btn1D (and the opposite
        /// state to 2D in exclusive mode) and sets the context to 2D only when 2D alone is checked,
        /// then rebuilds the form. A refused password flips the checkbox back, undoing the click.
        /// </summary>
        private void chkBox1D_Click(object sender, RoutedEventArgs e) {
            bool okpass = true;
            if (currentSystemSettings.restrictToolbar) {
                okpass = VerifyUserPassword();
            }
            if (okpass) {
                // The click has already toggled the checkbox, so its new state is what gets
                // copied.
                btn1D.IsChecked = (bool)chkBox1D.IsChecked;
                if (exclusiveMode) {
                    btn2D.IsChecked = !btn1D.IsChecked;
                    chkBox2D.IsChecked = !chkBox1D.IsChecked;
                }
                if ((chkBox2D.IsChecked == true) && (chkBox1D.IsChecked == false)) {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                } else {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                }
                zendaNor.SetSettingsContext(currentSystemSettings.activeContext);
                zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                UpdateFormBasedOnSettings(true);
            } else {
                chkBox1D.IsChecked = !chkBox1D.IsChecked;
                btn1D.IsChecked = (bool)chkBox1D.IsChecked;
            }
        }

        /// <summary>
        /// Mirror of chkBox1D_Click for 2D. Here the context becomes 2D whenever 2D is checked,
        /// even with 1D checked too.
        /// </summary>
        private void chkBox2D_Click(object sender, RoutedEventArgs e) {
            bool okpass = true;
            if (currentSystemSettings.restrictToolbar) {
                okpass = VerifyUserPassword();
            }
            if (okpass) {
                btn2D.IsChecked = (bool)chkBox2D.IsChecked;
                if (exclusiveMode) {
                    btn1D.IsChecked = !btn2D.IsChecked;
                    chkBox1D.IsChecked = !chkBox2D.IsChecked;
                }
                if (chkBox2D.IsChecked == true) {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context2D;
                } else {
                    currentSystemSettings.activeContext = SystemSettings.ContextType.Context1D;
                }
                zendaNor.SetSettingsContext(currentSystemSettings.activeContext);
                zendaNor.SetDecodeMode(btn1D.IsChecked, btn2D.IsChecked);
                UpdateFormBasedOnSettings(true);
            } else {
                chkBox2D.IsChecked = !chkBox2D.IsChecked;
                btn2D.IsChecked = (bool)chkBox2D.IsChecked;
            }
        }

        private void RevisionLog_Click(object sender, RoutedEventArgs e) {
            RevisionLog frm = new RevisionLog();
            frm.Owner = this;
            frm.Icon = this.Icon;
            frm.ShowDialog();
        }

        /// <summary>
        /// Shared password prompt. It returns true only when the dialog returns OK and zendaNor
        /// accepts the password. A wrong password also shows an error box; a cancel shows nothing.
        /// </summary>
        private bool VerifyUserPassword() {
            bool okpass = true;
            Password frmPass = new Password();
            frmPass.Owner = this;
            frmPass.Icon = this.Icon;

            if (GetResult(frmPass.ShowDialog())) {
                okpass = zendaNor.VerifyUserPassword(frmPass.GetPassword());
                if (!okpass) {
                    MessageBox.Show("Password error please try again!!!", "Password Error");
                }
            } else { okpass = false; }

            return okpass;
        }

        /// <summary>
        /// Opens a support mail link through the shell's default mail handler.
        /// </summary>
        private void Support_Click(object sender, RoutedEventArgs e) {
            string str = "mailto:support@verifier-support.example?subject=RalmevioTruCheckSupport%20Request%20For%20Version%203.03.74";
            Process.Start(str);
        }

        /// <summary>
        /// Opens the support web page through the shell's default browser.
        /// </summary>
        private void Site_Click(object sender, RoutedEventArgs e) {
            Process.Start("http://www.verifier-support.example/support");
        }

        /// <summary>
        /// Clicking the format grade jumps to the data detail tab.
        /// </summary>
        private void ParsingGrade_click(object sender, RoutedEventArgs args) {
            tabCtrlMain.SelectedItem = tabDataDetail;
        }

        private void VerificationScenario_click(object sender, RoutedEventArgs args) {
            DisplayVerificationScenarioWindow();
        }

        /// <summary>
        /// Creates the scenario window once and reuses it afterwards. Show is not modal, so the
        /// main window stays usable.
        /// </summary>
        private void DisplayVerificationScenarioWindow() {
            if (object.ReferenceEquals(verificationScenarioWindow, null)) {
                verificationScenarioWindow = new VerificationSimulationLoader(ref zendaNor);
                verificationScenarioWindow.zendaNor = zendaNor;
                verificationScenarioWindow.Owner = this;
            }

            verificationScenarioWindow.Show();
        }

        private void pdf_loaded(object sender, object e) {
            if ((!ApplicationInfo.DontInitPDF) && currentSystemSettings.enableAutoPrint) {
                if (pdfSho.DocumentText.StartsWith("There")) {
                }
            }
        }
    }
}
