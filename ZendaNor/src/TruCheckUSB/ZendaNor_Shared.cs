/*
 * Connects the control's public API to three pieces of shared state: the active remote panel
 * (camera or laser), the native core object tcObj, and the live systemSettings object. Most
 * setters write a field on systemSettings, pass the same value to tcObj, and some also persist it
 * through SaveRemoteConfig. GetSystemSettings and SetSystemSettings are the two full refresh
 * paths. Both push the settings to the core, reapply lighting and reload the demo image.
 * SetLighting uses GetLightingCal to choose a calibration entry and loads its values into the
 * settings and the core. The rest covers debug-file loading, report and strip printing,
 * command-line flags, and helpers that compare two complex images.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Net.Sockets;
using Forms = System.Windows.Forms; // close Forms as early as possible...
using Forms2 = System.Windows.Forms; // close Forms as early as possible...
using FileMode = System.IO.FileMode;
using TruCheckCoreManaged;
using FFTTools;
using TruCheckUSB.TruCheckRemote;
using System.Security;

using System.Linq;
using Microsoft.Win32;


namespace TruCheckUSB
{
	/// <summary>
	/// Interaction logic for ZendaNor.xaml
	/// </summary>
	public partial class ZendaNor : System.Windows.Controls.UserControl
	{
        /// <summary>
        /// Builds a verification-info object for area 0 and lets the core fill in its histogram
        /// data. The object is handed to the control whether or not the calculation succeeded, so
        /// callers should check the returned flag before trusting the data.
        /// </summary>
        public bool CalculateAreaHistogram(ref TruCheckHistogramControl histogramControl)
        {
            TruCheckCoreManaged.DMXVerificationInfoManaged vInfo = new TruCheckCoreManaged.DMXVerificationInfoManaged();
            vInfo.areaID = (uint)0;
            bool bSuccess = tcObj.CalculateHistogramData(vInfo);
            // The ref parameter is not reassigned; only the histogramData property of the control
            // that was passed in is replaced.
            histogramControl.histogramData = vInfo;
            return bSuccess;
        }
        
        public string GetLastCalDate()
        {
            return systemSettings.lastCalDate;
        }

        public SelectedLighting GetLighting()
        {
            return systemSettings.lastSelectedLights;
        }

        /// <summary>
        /// Refreshes the cached userSettings field from the live settings and returns that same
        /// field instance, not a new object.
        /// </summary>
        public UserSettings GetUserSettings()
        {
            userSettings.CopyFrom(systemSettings);
            return userSettings;
        }

        public void UpdateCurrentSystemSettings(SystemSettings settings)
        {
            systemSettings.CopyFrom(settings);
        }

        public SystemSettings GetCurrentSystemSettings()
        {
            return systemSettings;
        }

        /// <summary>
        /// Adopts the caller's object as the cached instance unless it already is, then writes it
        /// into systemSettings.
        /// </summary>
        public void SetUserSettings(UserSettings uSettings)
        {
            if (!Object.ReferenceEquals(userSettings, uSettings))
            {
                this.userSettings = uSettings;
            }

            this.userSettings.CopyTo(systemSettings);
            // The field itself is passed on here. What matters is SetSystemSettings' follow-on
            // work: it stops live mode, pushes the context to the core, checks licensed features,
            // reapplies lighting, stores the user name in the registry and reloads the demo image.
            SetSystemSettings(systemSettings);
        }

        public bool LaserFlatnessCalibrationIsValid()
        {
            return tcObj.GetLaserFlatnessFilesValid();
        }

        /// <summary>
        /// Builds the live settings in a fixed order: panel settings, user name, user info, an
        /// optional one-time file import, laser overrides, a core push, laser step settings, then
        /// demo image and lighting.
        /// </summary>
        public SystemSettings GetSystemSettings()
        {
            this.systemSettings = this.activeRemotePanel.RemoteSettings;

            // User-name precedence is: the Windows user name when that flag is set; otherwise a
            // stored registry "UserName" value; otherwise whatever name the panel settings already
            // held.
            if (this.systemSettings.useWindowsUserName)
            {
                this.systemSettings.currUserName = this.windowsUserName;
            }
            else if(!RegistryAccess.GetStringRegistryValue("UserName", "NotSet").Equals("NotSet"))
            {
                 // The registry is read twice. The first read uses the "NotSet" default only to
                 // detect that a value exists; this read fetches it.
                 this.systemSettings.currUserName = RegistryAccess.GetStringRegistryValue("UserName", "");
            }

            DeserializeUserInfo();
            
            // A non-zero result from the core's settings read also imports the calibration
            // settings and forces the 2D context. It then removes tccal.txt and tcset.txt from the
            // current directory.
            if (tcObj.ReadSystemSettingsFromFile() != 0)
            {
                tcObj.ReadCalibrationSettingsFromFile();
                systemSettings.activeContext = SystemSettings.ContextType.Context2D;
                UpdateActiveContextFromCSS(systemSettings);
                File.Delete("tccal.txt");
                File.Delete("tcset.txt");
            }

            // Set user settings to match remote panel settings...
            tcObj.SetNotUsedSystemSettings();

            // For a laser, every 2D, DPM and related print option is cleared before the context is
            // pushed to the core below, so the core never receives them enabled.
            if (isLaserActive)
            {
                // uncheck all symbol options since laser won't be using this...
                systemSettings.verifyAztec = systemSettings.verifyDmx = systemSettings.verifyQr = systemSettings.verifyMaxi = systemSettings.verifyPn = systemSettings.enableAvgAngles = systemSettings.enableDotPeen = systemSettings.enableDpmGrade = systemSettings.printAim = systemSettings.printAs9132 = systemSettings.printIsoAim = systemSettings.printIsoAs = false;
            }
            UpdateCSSFromActiveContext(systemSettings);
            
            // These fixed laser step and camera parameters go straight to the core after the
            // context push, so they override anything the push set for the same values.
            if (isLaserActive)
            {
                tcObj.SetIsGetFromFile(0);
                tcObj.SetCurrentStep(0);
                tcObj.SetLaserNumSteps(10);
                tcObj.SetSettingCamera(0);
                tcObj.SetSettingDoBlur(0, 1);
                tcObj.SetSettingTruMaster(0);
                tcObj.SetSettingIncludeNd(1);
            }
            
            LoadDemoImage();
            // Reapplies the stored lighting choice. SetLighting returns immediately for a laser
            // panel.
            SetLighting(this.systemSettings.lastSelectedLights);
            
            // The caller receives retSettings, filled from the live settings, rather than the live
            // field itself.
            retSettings.CopyFrom(systemSettings);
            return retSettings;
        }

        /// <summary>
        /// Overwrites the four report path and append-file fields of the given object with the
        /// current ones, and returns that same object.
        /// </summary>
        public SystemSettings UpdateReportPaths(SystemSettings settings)
        {
              settings.reportPath = systemSettings.reportPath;
              settings.reportFileToAppend = systemSettings.reportFileToAppend;
              settings.reportSummaryPath = systemSettings.reportSummaryPath;
              settings.reportSummaryFileToAppend = systemSettings.reportSummaryFileToAppend;
              return settings;
        }

        /// <summary>
        /// Reloads user info from storage and falls back to a fresh UserInfo carrying the current
        /// user name when none was loaded. The caller gets a new UserInfo built from the cached one
        /// rather than the cached instance.
        /// </summary>
        public UserInfo GetUserInformation()
        {
            DeserializeUserInfo();
            // DO NOT REMOVE - potentially unused, but initialized in next line...
            if (userInfo == null)
            {
                userInfo = new UserInfo(); 
                userInfo.UserName = systemSettings.currUserName;
            }

            return new UserInfo(userInfo);
        }

        public int GetWhiteRef()
        {
            return  this.systemSettings.whiteRef;
        }

        public void LoadActivePanels()
        {
            // The camera panel is chosen when a camera is present or when neither device is
            // present. The laser panel is chosen only when a laser is present and no camera is:
            // e.g. camera+laser gives camera, laser only gives laser, nothing gives camera.
            if (cameraPresent || (!laserPresent && !cameraPresent))
            {
                SetActiveRemotePanel(truCheckCamera);
            }
            else
            {
                SetActiveRemotePanel(truCheckLaser);
            }

            // file-open option must work in all cases, so open at last possible occasion (and only if required...)
            if (!isAuthentic)
            {
                // The demo image is loaded only when the unit is not authentic.
                this.LoadDemoImage(); 
            }
        }

        /// <summary>
        /// Loads a debug file only when no camera or laser hardware is attached. It tries the
        /// active panel first. On failure it switches to the other panel type and tries once more,
        /// so each type is tried at most once.
        /// </summary>
        public void LoadDebugFile(string fileName, bool suppressMessageBoxes)
        {
            bool validDataFound = false;
            string strwdfVersionNum = null;
            // Message-box suppression applies only to this call. It is reset unconditionally after
            // both branches below.
            truCheckCamera.supressWidRelatedMessageBoxErrorMessages = suppressMessageBoxes;
            
            // In emulator mode, the main tab is shown and any selection rectangle is removed
            // before loading.
            if (this.InEmulatorMode)
            {
                SwitchToMainTab();
                truCheckCamera.RemoveSelectionRectangle();
            }
           
            GC.Collect();
            if (activeRemotePanel != null && !cameraPresent && !laserPresent)
            {
                if (!activeRemotePanel.LoadDebugFile(fileName, out strwdfVersionNum))
                {
                    // A non-laser panel gives way to the laser panel, and a laser panel gives way
                    // to the camera panel. activeRemotePanel then refers to the new panel for the
                    // retry.
                    if (activeRemotePanel.TypeOfRemote != TruCheckRemote.RemoteType.Laser)
                    {
                        SetActiveRemotePanel(truCheckLaser);
                    }
                    else
                    {
                        SetActiveRemotePanel(truCheckCamera);
                    }
                    if (!activeRemotePanel.LoadDebugFile(fileName, out strwdfVersionNum))
                    {
                        ShowMessageBox("Debug file does not contain the required data file.", "Load file error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        validDataFound = true;
                    }
                }
                else
                {
                    validDataFound = true;
                }

                if (validDataFound)
                {
                    LoadConfig();
                    // For camera files, the image size comes from the panel's scan image and is
                    // passed to the core. E.g. a 1280×960 image sets imageWidth 1280 and
                    // imageHeight 960.
                    if (activeRemotePanel.TypeOfRemote != TruCheckRemote.RemoteType.Laser)
                    {
                        this.scanImage = activeRemotePanel.ScanImage;
                        this.imageWidth = (uint)scanImage.Width;
                        this.imageHeight = (uint)scanImage.Height;
                        tcObj.ChangeImageSize(this.imageWidth, this.imageHeight);
                    }
                    else
                    {
                        // For laser files, an 8-bit indexed bitmap SAMPLES_PER_SCAN wide and 1000
                        // rows high is created with the grey palette on first use. Later loads
                        // reuse it.
                        if (laserImage == null)
                        {
                            laserImage = new Bitmap(SAMPLES_PER_SCAN, 1000, System.Drawing.Imaging.PixelFormat.Format8bppIndexed); //laserimage =  laser rss 5digit
                            laserImage.Palette = this.greyScalePalette;
                        }

                    }

                    // The file's version is shown only when the file reported one and messages are
                    // not suppressed.
                    if (strwdfVersionNum != null && suppressMessageBoxes == false)
                    {
                        ShowMessageBox("File created by version " + strwdfVersionNum, "WDF Version", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    truCheckCamera.ClearCanvas();
                    truCheckCamera.GridCanvas.Children.Clear();
                    truCheckCamera.GridCanvas.Visibility = Visibility.Hidden;
                    // The grid is cleared and hidden. The flag keeps it hidden after any running
                    // animation completes.
                    keepGridHiddenAfterAnimationIsComplete = true;
                }
            }
            else
            {
                ShowMessageBox("Camera or Laser unit connected. Please unplug\nunit and restart to load debug files", "Load file error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            truCheckCamera.supressWidRelatedMessageBoxErrorMessages = false;

            // After every load in emulator mode, the calibration reminder and report saving are
            // switched off, whatever the load outcome.
            if (this.InEmulatorMode)
            {
                systemSettings.remindToCal = 0;
                systemSettings.saveReport = false; // to stop access to Temp folder used by Emulator
            }
        }

        /// <summary>
        /// Returns null for laser panels and when the panel supplies no bitmap.
        /// </summary>
        public BitmapSource LoadDebugFileImage(string fileName)
        {
            Bitmap bitmapImage = null;

            if (activeRemotePanel.TypeOfRemote != TruCheckRemote.RemoteType.Laser)
            {
                activeRemotePanel.LoadDebugFileImage(fileName, ref bitmapImage);
            }
            BitmapSource bitmap = null;

            if (!Object.ReferenceEquals(bitmapImage, null))
            {
                // GetHbitmap creates a new GDI handle that the caller must release. It is deleted
                // once the WPF BitmapSource has been created from it, and the GDI+ bitmap is then
                // disposed.
                IntPtr imgHandle = bitmapImage.GetHbitmap();
                bitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(imgHandle, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                DeleteObject(imgHandle);
                bitmapImage.Dispose();
                bitmapImage = null;
            }
            return bitmap;
        }
	
		public bool LoadDefaultSettings()
		{
         
            // Enables progress display on the panel before loading defaults; the result is the
            // panel's own success flag.
            activeRemotePanel.bShowProgress = true;
            return activeRemotePanel.LoadDefaultConfig();
		}

		public void PrintReport(bool showDialogToSelectPrinter)
		{
            // A normal print clears the strip-report flag and prints to "print.txt".
            isStripReport = false;
			PrintReport(showDialogToSelectPrinter, "print.txt");
		}

		public void PrintReport(bool showDialogToSelectPrinter, string filename)
		{
			// Do not remove...
			this.topOfReport = true; // TopOfReport is set to false after we call WriteReport
			// The report position is reset before every print job so the report writer starts from
			// the top of page 0.
			this.reportPage = 0;
			
            this.mPrintJobStatus = PrintJobStatus.JobReady;

            // fname is a shared field that ThreadPrintReport reads, so it must be set before the
            // print runs on either thread.
            fname = filename;

            // ISO AIM printing always clears the strip-report flag.
            if (systemSettings.printIsoAim == true)
            {
                isStripReport = false;
            }

			if (showDialogToSelectPrinter)
			{
				// what if there are multiple?
                SelectPrinter(false);
                // A cancelled printer dialog ends the call before printing, though the report
                // position and job status have already been reset.
                if (this.dlgResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
			}
            // ISO AIM printing runs synchronously on the calling thread. Every other report runs
            // on a new thread, so this method returns before printing completes.
            if (systemSettings.printIsoAim == true)
            {
                ThreadPrintReport();
            }
            else
            {
                Thread m_th_print = new System.Threading.Thread(ThreadPrintReport);
                m_th_print.Start();
            }
        }

        // Print the strip label of every symbol (index -1); the single-symbol form TruCheck calls
        public void PrintStripReport(bool showDialogToSelectPrinter)
        {
            // An index of -1 means every selected symbol.
            PrintStripReport(showDialogToSelectPrinter, -1);
        }

        //Print the strip label without pdf
        public void PrintStripReport(bool showDialogToSelectPrinter, int symbolIndex)
        {
                
            // no point printing if nobody saw the tick...
            dlgResult = Forms.DialogResult.OK;
            // dlgResult is preset to OK, so without a dialog the print goes ahead. The dialog is
            // shown when requested or when no strip printer has been chosen yet.
            if ((showDialogToSelectPrinter == true) || (stripPrinterName == null))
            {
                SelectPrinter(true);
            }
            
            if(dlgResult == Forms.DialogResult.OK)
            {

                // A printer is accepted when printerType is 1 or its name contains "star" ignoring
                // case. Otherwise the stored name is cleared so the next strip print asks for a
                // printer again.
                if ((systemSettings.printerType == 1) || (stripPrinterName.ToLower().Contains("star")) == true) // Zebra is 1
                {
                    try
                    {
                        // in multi mode, there are files with the same stub name but appended with a number, e.g. tsp1.dat & tsp2.dat, for the different symbols.
                        if (inMultiMode == true)
                        {
                            // In multi mode with index -1, files tsp1.dat to tspN.dat are sent,
                            // where N is the number of selected areas: e.g. 3 areas sends tsp1,
                            // tsp2 and tsp3. A specific index is used directly as the 1-based file
                            // number.
                            if(symbolIndex == -1)
                            {
                                for (int i = 1; i <= this.SelectedAreas.Length; i++)
                                {
                                    RawPrinter.RawPrinterHelper.SendFileToPrinter(stripPrinterName, workingDir + "\\tsp" + i + ".dat");
                                }
                            }
                            else
                            {
                                RawPrinter.RawPrinterHelper.SendFileToPrinter(stripPrinterName, workingDir + "\\tsp" + symbolIndex + ".dat");
                            }
                        }
                        else
                        {
                            RawPrinter.RawPrinterHelper.SendFileToPrinter(stripPrinterName, workingDir + "\\tsp.dat");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while sending stops the remaining files in the loop, and
                        // its message is shown to the user.
                        ShowMessageBox(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    stripPrinterName = null;
                    ShowMessageBox("The selected printer is not a supported strip report printer.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        
        }

        public bool ReportReady()
		{
			// InitReport runs on every call, so this also prepares the report as a side effect.
			InitReport();
            return report.PDFready;
		}

		private void RestoreWorkingDirectory()
		{
			// Resets the process's current directory. Relative paths used in this class, such as
			// tccal.txt and brightpoints.bmp, resolve against it.
			System.IO.Directory.SetCurrentDirectory(restoreDir);
		}

		public void SaveCurrentSettingsAsDefault()
		{
            activeRemotePanel.bShowProgress = true;
			activeRemotePanel.SaveDefaultConfig();
		}

        public void SaveDebugInfo()
        {
            // When called off the UI thread, the method re-invokes itself on the dispatcher thread
            // and blocks until it finishes, because the file dialog must run on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                using (Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog())
                {
                    dialog.Filter = "Ralmevio Debug File|*.wdf";
                    dialog.RestoreDirectory = true;
                    // With SaveDebugBeforeVerify set, data goes to debug.wdf in the working
                    // directory without asking. Otherwise it is saved only if the user confirms a
                    // file name.
                    if (SaveDebugBeforeVerify)
                    {
                        // The version label passed with the data joins two fixed literals as
                        // "<first> b<second>".
                        activeRemotePanel.SaveDebugData(string.Format("{0} b{1}", "3.03.74", "3753"), workingDir + "\\debug.wdf");
                    }
                    else
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            activeRemotePanel.SaveDebugData(string.Format("{0} b{1}", "3.03.74", "3753"), dialog.FileName);
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Forms2.MethodInvoker(SaveDebugInfo), null);
            }
        }

        public void LoadHotkey(int numHotkey)
        {
            // Hotkeys are numbered from 1, while the laser's slots start at 0: e.g. hotkey 1 loads
            // slot 0. Scan-on-hotkey applies to every device type.
            if (isLaserActive)
            {
                truCheckLaser.LoadHotkey(numHotkey - 1);
            }
            if (systemSettings.scanOnHotkey)
            {
                StartScan();
            }
        }

        public void SaveHotkey(int numHotkey)
        {
            if (isLaserActive)
            {
                // Uses the same 1-based to 0-based mapping as LoadHotkey; only a laser stores
                // hotkeys.
                truCheckLaser.SaveHotkey(numHotkey - 1);
            }
        }

        public void SetCalReminder(uint numDays)
        {
            systemSettings.remindToCal = (int)numDays;
        }

        public void SetCmdLineArgs(string[] args)
        {
            // The report flags are rebuilt from scratch on each call, so bits from an earlier call
            // do not survive.
            useSimpleReport = (char)0x00;

            if (args != null && args.Length >= 1)
            {
                // Arguments must match exactly, case included, except EnglishReport, which is
                // compared ignoring case. Unknown arguments are ignored, and HWLog is accepted but
                // changes nothing here.
                foreach (string arg in args)
                {
                    if (arg.Equals("ffs"))
                    {
                        formatFileSystem = true;
                    }
                    else if (arg.Equals("AllowLoop"))
                    {
                        allowLoop = true;
                    }
                    else if (arg.Equals("HWLog")) // log file, etc. every time instead of once and then stopping.
                    {
                    }
                    else if (arg.Equals("emulator"))
                    {
                        this.InEmulatorMode = true;
                    }
                    else if (arg.Equals("FPDSummary"))
                    {
                        // useSimpleReport is a bit set: FPDSummary adds 0x01, Format07DEI adds
                        // 0x02 and EnglishReport adds 0x04. E.g. "FPDSummary EnglishReport" gives
                        // 0x05, which SetFocusCenter passes to the core as an sbyte.
                        useSimpleReport |= (char)0x01;
                    }
                    else if (arg.Equals("NoTilt"))
                    {
                        dontTiltRSS = true;
                    }
                    else if (arg.Equals("Format07DEI"))
                    {
                        useSimpleReport |= (char)0x02;
                    }
                    else if (arg.Equals("EnglishReport", StringComparison.InvariantCultureIgnoreCase))
                    {
                        useSimpleReport |= (char)0x04;
                    }
                }
            }

            // detect it can w/r to files in current directory??
            {
                // A missing file counts as size 0.
                long fileSize1 = 0;
                {
                    long settingsFS = 0;
                    if (File.Exists("hwstatus.txt"))
                    {
                        fileSize1 = new System.IO.FileInfo("hwstatus.txt").Length;
                    }
                    if (File.Exists(@"settings\fsdetail.txt"))
                    {
                        settingsFS = new System.IO.FileInfo(@"settings\fsdetail.txt").Length;
                    }
                    // hwLog is on only when both files are under 1,000,000 bytes. E.g. a 2 MB
                    // hwstatus.txt turns it off.
                    if (fileSize1 < 1000000 && settingsFS < 1000000)
                    {
                        hwLog = true;   // gen hwlog each time
                    }
                    else
                    {
                        hwLog = false;    // first gen for boot up w/no fs
                    }
                }
            }
        }

        public void SetEEPROMData(object data)
        {
            // The panel receives the data together with a fixed true flag.
            activeRemotePanel.SetEEPROMData(data, true);
        }

        public void SetFocusCenter(int row, int col)
        {
            systemSettings.pointerCol = col;
            systemSettings.pointerRow = row;
            // The row/column change is pushed to the core with the laser flag and the report bits
            // before the camera view is moved to the new centre.
            tcObj.UpdateCSSFromActiveContext(systemSettings, isLaserActive, (sbyte)useSimpleReport);

            truCheckCamera.SetCenter( systemSettings.pointerRow, systemSettings.pointerCol );
        }

        public void SetFocusWarningSuppress(bool value)
        {
            systemSettings.suppressFocusWarning = value;
        }

        public void SetLighting(SelectedLighting value) 
        {
            // Lighting does not apply to a laser panel, so nothing here, including
            // lastSelectedLights, changes for it.
            if (activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.Laser)
            {
                return;
            }

            // Specular mode is reset first. GetLightingCal turns it back on only for TopSpecular,
            // and the check below then skips loading calibration values.
            tcObj.SetSettingSpecularMode(0);

            if (inCalibrateMode == false) 
            {
                // During calibration, the working calibration array is kept rather than reloaded
                // from the panel.
                dpmCalSettings = activeRemotePanel.RemoteCalibration;
            }

            SelectedCalibration whichLight = GetLightingCal(value);

            // check that we are not in specular mode
            if (dpmCalSettings != null && tcObj.GetSettingSpecularMode() == 0 && (int)whichLight < dpmCalSettings.Length && dpmCalSettings[(int)whichLight] != null)
            {
                // potSettings slots: [0] black-level correction, [1] fixed -16, [2] shutter in
                // thousandths (e.g. 0.25 becomes 250), [3] white mean. Slot 1 is not sent to the
                // core here.
                systemSettings.potSettings[0] = dpmCalSettings[(int)whichLight].correctionV0;
                systemSettings.potSettings[1] = -16;
                systemSettings.potSettings[2] = (int)(dpmCalSettings[(int)whichLight].shutter * 1000.0);
                systemSettings.potSettings[3] = dpmCalSettings[(int)whichLight].white_mean;
                systemSettings.v0 = dpmCalSettings[(int)whichLight].v0;
                systemSettings.v1 = dpmCalSettings[(int)whichLight].v1;

                tcObj.SetSettingV0(systemSettings.v0);
                tcObj.SetSettingV1(systemSettings.v1);
                tcObj.SetSettingPotSettings0(systemSettings.potSettings[0]);
                tcObj.SetSettingPotSettings2(systemSettings.potSettings[2]);
                tcObj.SetSettingPotSettings3(systemSettings.potSettings[3]);

                activeRemotePanel.BlackLevel = (ushort)dpmCalSettings[(int)whichLight].correctionV0;
                // The panel's exposure is set from the entry's shutter time, and the value it
                // returns becomes the core's lumination gain.
                tcObj.SetLuminationGain(activeRemotePanel.SetExposureTime(dpmCalSettings[(int)whichLight].shutter));
            }
            // The panel lighting and the stored choice are updated for every non-laser panel, even
            // when no calibration entry was applied.
            activeRemotePanel.SetLighting(value);
            systemSettings.lastSelectedLights = value;
        }

        public void SetLaserSimulationMode(SystemSettings.LaserSimulations laserSimulationMode)
        {
            // The mode is written to both the live settings and the panel's own settings object,
            // and the core receives its integer value.
            systemSettings.LaserSimulation = laserSimulationMode;

            activeRemotePanel.RemoteSettings.LaserSimulation = laserSimulationMode;
            // 0 = no, 1=yes
            tcObj.SetLaserSimulationMode((int)laserSimulationMode);
        }

        public void SetDisableFlippingForResults(bool val)
        {
            systemSettings.disableFlippingForResults = val;
        }

        public void SetAllowLaserEmulation(bool val)
        {
            // 0 = no, 1=yes
            systemSettings.allowLaserEmulation = val;
            tcObj.SetAllowLaserEmulation(val);
        }

        public void SetFocusSpotShutter(float val)
        {
            systemSettings.focusSpotShutter = val;
        }


        /// <summary>
        /// Maps a lighting choice to a calibration index. Each lighting has a DPM variant and a
        /// standard variant, chosen by enableDpmGrade.
        /// </summary>
        private SelectedCalibration GetLightingCal(SelectedLighting value)
        {
            SelectedCalibration rcalLight = 0;

            switch (value)
            {
                // Normal and any unlisted value give DpmMed with DPM grading, otherwise index 0.
                case SelectedLighting.Normal:
                default:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMed;
                    }
                    else
                    {
                        rcalLight = 0;
                    }
                    break;

                case SelectedLighting.ULTRAVIOLET:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedUv;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumUV;
                    }
                    break;

                case SelectedLighting.IR:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedIr;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumIR;
                    }
                    break;

                case SelectedLighting.Front:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedFront;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumFront;
                    }
                    break;

                case SelectedLighting.Side:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedSide;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumSide;
                    }
                    break;

                case SelectedLighting.WHITE:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedWhite;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumWhite;
                    }
                    break;

                case SelectedLighting.RED:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedRed;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumRed;
                    }
                    break;

                case SelectedLighting.Green:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedGreen;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MediumGreen;
                    }
                    break;
               
                case SelectedLighting.TruMaster:
                    if (systemSettings.enableDpmGrade)
                    {
                        rcalLight = SelectedCalibration.DpmMedTruMaster;
                    }
                    else
                    {
                        rcalLight = SelectedCalibration.MedTruMaster;
                    }
                    break;

                // TopSpecular returns index 0 but turns on specular mode in the core. For panels
                // other than LWMR3000 it also sets a fixed 0.5 exposure and the resulting gain.
                // SetLighting then sees specular mode and applies no calibration entry.
                case SelectedLighting.TopSpecular:
                    tcObj.SetSettingSpecularMode(1);

                    if (activeRemotePanel.TypeOfRemote != TruCheckRemote.RemoteType.LWMR3000)
                    {
                        tcObj.SetLuminationGain(activeRemotePanel.SetExposureTime(0.5));
                    }
                    break;
            }
            return rcalLight;
        }

        public void SetLoopMode(bool loop)
        {
            looping = loop;
        }

        public void SetMilFactor(uint milFactor)
        {
            systemSettings.milFactor = (int)milFactor;
            tcObj.SetSettingMilFactor(milFactor);
            // The value is saved to the remote config, and the success message is shown whatever
            // the save does.
            this.activeRemotePanel.SaveRemoteConfig();
            ShowMessageBox("Successfully set Mil Factor.", "Calibration Successful", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void SetPixDimension(int pixDim)
        {
            // Setting the pixel dimension marks the next scan for pixel-size measurement and
            // starts that scan at once.
            scanData = true;
            systemSettings.pixelMil = pixDim;
            tcObj.SetSettingPixelMil(pixDim);
            tcObj.SetSetPixDimension(1);
            StartScan();
        }

        public void SetEnableECCfailGrid(bool value)
        {
            systemSettings.enableECCfailGrid = value;
            tcObj.SetEnableECCfailGrid(value);
        }

        public void SetMirrorMode(bool value)
        {
            systemSettings.mirrorMode = value;
            truCheckCamera.MirrorMode = value;
            tcObj.SetSettingMirrorMode(value);
        }

        public void SetUseContinuousGrading(bool value)
        {
            systemSettings.useContinuousGrade = value;
            tcObj.SetSettingUseContinuousGrade(value);
        }
        
        public void SetFocusOverrideUsed(bool value)
        {
            tcObj.SetFocusOverrideUsed(value);
        }

        public void SetSettingUseCWYieldInGrade(bool value)
        {
            systemSettings.printCwsYield = value;
        }

        public void SetSettingEnable2DQuickDecode(bool value)
        {
            systemSettings.enable2DQuickDec = value;
        }

        public void SetDecodeMode(bool mode1D, bool mode2D)
        {
            // Bit sum: 1D gives 1, 2D gives 2, both give 3 and neither gives 0.
            short decodeMode = 0;
            if (mode1D)
            {
                decodeMode += 1;
            }
            if (mode2D)
            {
                decodeMode += 2;
            }
            systemSettings.currentMode = decodeMode;
        }

        public void SetDPMVersion(int value)
        {
            systemSettings.dpmVersion = value;
            // laser only...
            tcObj.SetDPMVersion(value);
        }

        public void SetIso15415Version(int value)
        {
            systemSettings.iso15415Version = value;
            // laser only...
            tcObj.SetIso15415Version(value);
        }

        public void SetIso15416Version(int value)
        {
            systemSettings.iso15416Version = value;
            // laser only...
            tcObj.SetIso15416Version(value);
        }

        public void SetSettingsContext(SystemSettings.ContextType context)
        {
            systemSettings.activeContext = context;
            // Only the 1D context clears the 2D, DPM and related print options. The other contexts
            // leave every flag as it is before the context is pushed to the core.
            if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
            {
                systemSettings.verifyQr = systemSettings.verifyDmx = systemSettings.verifyAztec = systemSettings.verifyMaxi = false;
                systemSettings.verifyPn = systemSettings.enableDpmGrade = systemSettings.enableMil130FormatCheck = systemSettings.printMil130Grade = false;
                systemSettings.enableDotPeen = systemSettings.enableAvgAngles = systemSettings.printAim = systemSettings.printAs9132 = systemSettings.printIsoAim = systemSettings.printIsoAs = false; 
            }

            UpdateCSSFromActiveContext(systemSettings);
            LoadDemoImage();
        }

        public void SetSystemSettings(SystemSettings settings)
        {
            // Live mode is stopped and the scan button reset before the new settings are applied.
            this.LiveMode(false);
            this.ChangeScanMode(initialButtonText);

            systemSettings.CopyFrom(settings);
            UpdateCSSFromActiveContext(systemSettings);

            // check that current remote has the proper lisence key options...
            if (!activeRemotePanel.EnabledFeatures.Contains(AddOnFeatures.MaxiCode) && isAuthentic)
            {
                systemSettings.verifyMaxi = false;
            }

            if (!activeRemotePanel.EnabledFeatures.Contains(AddOnFeatures.PostNet) && isAuthentic)
            {
                systemSettings.verifyPn = false;
            }

            // These remote types are always switched to Normal lighting. Because SetLighting
            // records the choice, their stored lighting also becomes Normal; every other type
            // restores its last choice.
            if (activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.LindenRemote ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.LWMR3010 ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.PremierDPM ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.PremierDPM_TruInspector ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.PremierDPMDome_TruInspector ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.UsbDPM ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.Camera ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.HH1DVideo ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.UsbDPM_Diagonal ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TruInspector3MP ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.UsbDPMNoIO ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.PremierDPMDome_TruCheck ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.CameraHD ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.HDLenslessHH1D ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_Camera ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraRGB ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraIR ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraUV ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraRGB_FD ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraIR_FD ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.TAD_CameraUV_FD ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.CGL150_IOSD ||
                activeRemotePanel.TypeOfRemote == TruCheckRemote.RemoteType.CGL130H)
            {
                this.SetLighting(SelectedLighting.Normal);
            }
            else
            {
                this.SetLighting(this.systemSettings.lastSelectedLights);
            }

            if (systemSettings.currUserName != null)
            {
                // The registry value written here is the one GetSystemSettings reads back when the
                // Windows user name is not in use.
                RegistryAccess.SetStringRegistryValue("UserName", systemSettings.currUserName);
            }

            LoadDemoImage();
        }

        public void SetSystemSettings(SystemSettings settings, bool updateRemote)
        {
            SetSystemSettings(settings);

            // The overload persists the settings to the remote only on request.
            if (updateRemote)
            {
                this.activeRemotePanel.SaveRemoteConfig();
            }
        }

        public void SetUseAdvancedCorrection(bool value)
        {
            // Nothing changes when no panel is active. Convert.ToSByte turns the flag into 1 or 0
            // for the core.
            if (this.activeRemotePanel != null)
            {
                tcObj.SetSettingUseModCenters(Convert.ToSByte(value), 3);
                systemSettings.useAdvancedCorrection = value;
                activeRemotePanel.ImageCorrection = value;
                this.activeRemotePanel.SaveRemoteConfig();
            }
        }

        public void SetUserInformation(UserInfo value)
        {
            userInfo = value;
            // The cached reference is replaced by the caller's object, then written to storage.
            SerializeUserInfo();
        }

        public void SetUserPassword(string pass, bool restrictCal, bool restrictSet, bool restrictTool, bool restrictUserJobInfo)
        {
            systemSettings.restrictSettings = restrictSet;
            systemSettings.restrictCalibration = restrictCal;
            systemSettings.restrictToolbar = restrictTool;
            systemSettings.userPass = pass;
            systemSettings.restrictUserJobInfo = restrictUserJobInfo; 
            // The password and all four restriction flags are persisted to the remote config
            // together.
            this.activeRemotePanel.SaveRemoteConfig();
        }

        public void SetWavelength(int wavelength)
        {
            systemSettings.wavelength = wavelength;
        }

        public void ShadingCalibration()
        {

            // Advanced calibration is refused for dome cameras.
            if (cameraPresent && (truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.Camera3mp || truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.PremierDPMDome))
            {
                ShowMessageBox("Not Available for Dome", "Sorry", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // For a laser, the current flatness flag is saved in shadingState, flatness correction
            // is forced on with reconfigured core settings, and a scan is started. This method
            // returns without restoring anything.
            if (isLaserActive)
            {
                shadingState = systemSettings.use_flatness_correction;
                inFlatnessCorrection = true;
                systemSettings.use_flatness_correction = true;
                // some settings are off for some reason, so need to reconfigure and force recalc when we return.
                tcObj.SetSettingD_Dist((uint)systemSettings.remoteHeight);
                tcObj.SetSettingUseModCenters(1, 1);
                StartScan(); 
                return;
            }

            // The current lighting is cached so every exit path below can restore it. Normal
            // lighting and stopped live mode are the capture conditions.
            SelectedLighting cachedLight = systemSettings.lastSelectedLights;
            SetLighting(SelectedLighting.Normal); // default lighting
            LiveMode(false);
            ChangeScanMode(initialButtonText); // just in case...

            shadingState = activeRemotePanel.ImageCorrection;
            // Image correction is switched off during capture and restored on every exit path from
            // the saved shadingState.
            activeRemotePanel.ImageCorrection = false;

            int blackLevel;
            try
            {
                blackLevel = truCheckCamera.WhiteBalanceCalibration();
            }
            catch (Exception ex)
            {
                // The shading file could not be written.
                activeRemotePanel.ImageCorrection = shadingState;
                SetLighting(cachedLight);
                ShowMessageBox("The advanced calibration file could not be saved.\n" + ex.Message, "Calibration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // A negative black level means no frame was captured. The calibration array is left
            // unchanged and nothing is saved.
            if (blackLevel < 0)
            {
                // No frame was captured: the calibration and its file stay as they were.
                activeRemotePanel.ImageCorrection = shadingState;
                SetLighting(cachedLight);
                ShowMessageBox("Image capture failed during the advanced calibration.\nThe previous calibration is kept.", "Calibration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The array here is the one SetLighting(Normal) loaded above, unless a calibration is
            // in progress. Every entry gets the same black level: e.g. 12 makes correctionV0 12 in
            // all entries. Entries 0 and 1 must exist and be non-null.
            dpmCalSettings[0].correctionV0 = blackLevel;

            dpmCalSettings[1].correctionV0 = dpmCalSettings[0].correctionV0;

            for (int i = 2; i < dpmCalSettings.Length; i++)
            {
                dpmCalSettings[i].correctionV0 = dpmCalSettings[0].correctionV0;
            }

            this.activeRemotePanel.SaveAdvancedCal();
            
            activeRemotePanel.ImageCorrection = shadingState;
            // Restoring the lighting reapplies the chosen calibration entry, now carrying the new
            // black level.
            SetLighting(cachedLight);
            ShowMessageBox("Successfully completed advanced calibration", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

     


        /// <summary>
        /// Draws the difference of the real parts of two size×size images as a colour map. The
        /// first index is used as x, so img[i, j] becomes pixel column i, row j.
        /// </summary>
        private void SaveDifferenceImage(string file, ComplexManaged[,] img1, ComplexManaged[,] img2, int size)
        {
            Bitmap bitImg = new Bitmap(size, size);
            double maxVal = 0;
            double minVal = 0;

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (img1[i, j].real - img2[i, j].real > maxVal)
                        maxVal = img1[i, j].real - img2[i, j].real;
                    if (img1[i, j].real - img2[i, j].real < minVal)
                        minVal = img1[i, j].real - img2[i, j].real;
                }
            }

            // The scale is made symmetric, using the larger magnitude. E.g. a maximum of 10 and a
            // minimum of -4 become ±10.
            if (-minVal < maxVal)
                minVal = -maxVal;
            else
                maxVal = -minVal;

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (img1[i, j].real - img2[i, j].real > 0)
                    {
                        // Positive differences are shaded magenta: with a scale of 10, a
                        // difference of 5 gives (int)(127.5 + 0.5) = 128, so the pixel is (128, 0,
                        // 128).
                        int color = (int)(255.0 * (img1[i, j].real - img2[i, j].real) / maxVal + 0.5);
                        bitImg.SetPixel(i, j, System.Drawing.Color.FromArgb(color, 0, color));
                    }
                    else
                    {
                        // Zero and negative differences are shaded cyan: with a scale of -10, a
                        // difference of -2 gives (int)(51.0 + 0.5) = 51, so the pixel is (0, 51,
                        // 51).
                        int color = (int)(255.0 * (img1[i, j].real - img2[i, j].real) / minVal + 0.5);
                        bitImg.SetPixel(i, j, System.Drawing.Color.FromArgb(0, color, color));
                    }
                }
            }

            bitImg.Save(file);
        }

        /// <summary>
        /// Draws the first image as greyscale scaled to its largest absolute real value, and paints
        /// green every pixel whose absolute difference exceeds 30. Each absolute difference is also
        /// counted into a 255-bin array after rounding: e.g. 3.4 goes to bin 3.
        /// </summary>
        private void CalculateDeviationHistogram(string file, ComplexManaged[,] img1, ComplexManaged[,] img2, int size)
        {
            Bitmap bitImg = new Bitmap(size, size);
            int[] histImg = new int[255];
            for (int i = 0; i < 255; i++)
                histImg[i] = 0;
            double maxIntensity = 0;

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    if (Math.Abs(img1[i, j].real) > maxIntensity)
                        maxIntensity = Math.Abs(img1[i, j].real);
                }
            }

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    double diff = Math.Abs(img1[i, j].real - img2[i, j].real);
                    int color = (int)(Math.Abs(255.0 * img1[i, j].real / maxIntensity) + 0.5);
                    bitImg.SetPixel(i, j, System.Drawing.Color.FromArgb(color, color, color));
                    histImg[(int)(diff + 0.5)]++;
                    if (diff > 30)
                        bitImg.SetPixel(i, j, System.Drawing.Color.FromArgb(0, 255, 0));
                }
            }

            // The image is written to brightpoints.bmp in the current directory.
            bitImg.Save("brightpoints.bmp");
        }

        /// <summary>
        /// Returns the plain sum of squared real-part differences over all size×size points, with
        /// no mean or square root. E.g. two 2×2 images differing by 1 everywhere give 4.
        /// </summary>
        private double CalcRMS(ComplexManaged[,] img1, ComplexManaged[,] img2, int size)
        {
            double rms = 0.0;
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    rms += (img1[i, j].real - img2[i, j].real) * (img1[i, j].real - img2[i, j].real);
                }
            }

            return rms;
        }

        /// <summary>
        /// Zeroes, in place, every point outside a circle of the given radius. Indices are taken in
        /// FFT wrapped order, where indices above size/2 stand for negative offsets.
        /// </summary>
        private void MaskImage(ComplexManaged[,] img, int size, double radius)
        {
            int col, row;

            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    // With size 8, index 5 becomes -3 while index 4 stays 4.
                    if (i > (size / 2))
                        col = i - size;
                    else
                        col = i;
                    if (j > (size / 2))
                        row = j - size;
                    else
                        row = j;
                    // With radius 3, the point (3, 0) is kept because 9 is not greater than 9,
                    // while (3, 1) is zeroed because 10 is greater than 9.
                    if (col * col + row * row > radius * radius)
                    {
                        img[i, j].real = 0.0f;
                        img[i, j].imag = 0.0f;
                    }
                }
            }
        }
	}
}
