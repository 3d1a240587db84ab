/*
 * Hosts a laser remote panel and a camera remote panel and connects whichever one is active to the
 * managed core object tcObj, which decodes and grades codes. InitControl must run first. It moves
 * legacy settings files, opens both devices, builds tcObj at the camera's image size, registers
 * the InteropManager callbacks, and gives tcObj to the report views. Most later calls forward to
 * activeRemotePanel or the camera panel, or pass settings to tcObj. Many of them branch on
 * isLaserActive. Calibrate and AbortScan coordinate with the background decode and calibrate
 * threads. UnInitControl releases the core, the images, the printer objects and the devices.
 * Defining TRACE keeps the Trace.WriteLine calls in InitControl compiled even when the build
 * configuration does not define that symbol.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using PdfSharp.Pdf;
using TruCheckCoreManaged;
using TruCheckUSB.Properties;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Linq;

namespace TruCheckUSB
{
    public partial class ZendaNor : UserControl
    {
        #region Members
        // TruCheck control settings
        private int originX;
        private int originY;
        private int imageRow;
        private int abortScan;
        private int scanCount, liveCount;
        uint imageWidth, imageHeight;
        int reportPage;
        int mPrintJobStatus;
        const int BC_IMG_PRINTED = 1;
        const int SRP_IMG_PRINTED = 2;
        /// <summary>
        /// The laser bitmap allocated in InitControl is 11000 pixels wide, the same count as this
        /// constant.
        /// </summary>
        private const int SAMPLES_PER_SCAN = 11000;
        private static object reportInitLock;
        int scanAngleNumber = 0;
        private int printQualityDone = 0;
        private int currentSymbolIndex = 0;

        bool looping, liveMode, scanData, calcSubV0;

        public enum FlipState { Unflipped, Horizontal, Vertical, DoubleFlip };
        public FlipState flipState = FlipState.Unflipped;

        private byte isDPMCamera;

        private bool isAuthentic, inFocusMode;

        private bool inCalibrateMode;
        private bool formatFileSystem;
        private bool hwLog;
        private bool allowLoop;
        private bool reportInitialized;
        private bool inFlatnessCorrection;
        private float codeScale;
        private bool fillCircle;

        private string fname;
        private string workingDir;
        private string restoreDir;
        private string reportFileName;
        private string windowsUserName;
        private string truCheckVersion;
        private string stripPrinterName;
        private string initialButtonText;
        private string currentButtonText;
        private string verificationDateTime;

        private Thread decodeThread;
        private Thread calibrateThread;
        private EventWaitHandle dataAcquireCompletedEvent;

        private UserInfo userInfo;
        private ImageType imageOnPanel;
        private TcCoreManaged tcObj;
        private SystemSettings retSettings;
        private DecodeResults decodeResults;
        private SystemSettings systemSettings;

        private SRPViewer srpViewer;
        private ModulationGrid modulationGrid;
        private LetterGrid letterGrid;
        private LetterGrid2D letterGrid2D;
        private UserSettings userSettings;
        private RemotePanel activeRemotePanel;

        private XmlDocument xmlReport;
        private StreamReader streamToPrint;
        private DispatcherTimer liveModeTimer;
        private DispatcherTimer calRemindTimer;

        private ImageType savedImageType;
        public int savedWhichGrid;
        private int savedAreaIndex;
        private bool savedEnlarge;
        public double savedPreviousOffsetX;
        public double savedPreviousOffsetY;
        private double currentOffsetX;
        private double currentOffsetY;
        private System.Windows.Point centerCameraPanelPoint;
        private char useSimpleReport;
        private bool dontTiltRSS;
        private bool keepGridHiddenAfterAnimationIsComplete;
        private short successDecodedMode;
        private List<OverrideReportNode> overrideReportNode;
        private List<string> removeReportNode;

        private Font printFont;
        private Bitmap scanImage;
        private Bitmap logoImage;
        private Bitmap laserImage;
        private Rectangle codeArea;
        private ColorPalette greyScalePalette;
        private PrintDocument resultPrinter;
        private System.Windows.Forms.DialogResult dlgResult;
        private System.Windows.Forms.PrintDialog selectPrinterDialog;

        public Report report;

        public short[] selectedCycleLights;
        public short[] cycleLightsOptions;
        public bool cycleLights;
        public short bestGrade;
        public int bestGradeIndex;

        /// <summary>
        /// GDI's DeleteObject frees a native handle, such as one from Bitmap.GetHbitmap, which the
        /// garbage collector does not release on its own.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        // The Focus Mode menu item sets the flag that StartScan reads and sets.
        public bool FocusMode { get => inFocusMode; set => inFocusMode = value; }
        public bool SaveDebugBeforeVerify { get; set; }
        public MessageBoxResult MessageBoxResult { get; set; }
        public SelectedAreaInfo[] SelectedAreas { get; set; }

        public ResourceDictionary StringResources { get; set; }

        private bool topOfReport;
        private bool inMultiMode;

        public int ImageWidth => (int)truCheckCamera.ImageWidth;

        public int ImageHeight => (int)truCheckCamera.ImageHeight;

        /// <summary>
        /// Reading returns the liveMode flag. Writing does not assign the flag directly but routes
        /// through LiveMode, so the mode change is actually applied.
        /// </summary>
        public bool InLiveMode { get => liveMode; set => LiveMode(value); }

        /// <summary>
        /// The setter copies the value to both remote panels so they stay in step with this
        /// control. InitControl copies it again after the devices are opened.
        /// </summary>
        public bool InMultiMode
        {
            get => inMultiMode;
            set
            {
                inMultiMode = value;
                truCheckLaser.InMultiMode = value;
                truCheckCamera.InMultiMode = value;
            }
        }

        private bool shadingState, isReportOpen;

        /// <summary>
        /// These flags are set during device initialization. isLaserActive picks the laser branch
        /// or the camera branch in AbortScan, Calibrate, SetToNonLiveMode and ResetRemotePanel.
        /// </summary>
        private bool laserPresent, useDmxCalCard, cameraPresent, isStripReport, isLaserActive;

        public bool IsCameraPresent => cameraPresent;

        /// <summary>
        /// CheckFocusOnVerify indexes this by a SelectedLighting value to pick the calibrated
        /// shutter for the focus shot.
        /// </summary>
        private CalibrationSettings[] dpmCalSettings;

        // Strings to hold serial numbers
        public string BoardSerialNumber => activeRemotePanel.DeviceSerial;

        public string ImagerSerialNumber => activeRemotePanel.SecondaryDeviceSerial;

        private bool printKanjiData;
        private bool isCameraFocused;

        public string WindowsUserName => windowsUserName;

        // Report objects
        public SRPViewer SRPControl => srpViewer;

        public ModulationGrid ModulationGridControl => modulationGrid;

        public LetterGrid LetterGridControl => letterGrid;

        public LetterGrid2D LetterGrid2DControl => letterGrid2D;

        public RemoteConfiguration RemoteConfig
        {
            get => activeRemotePanel.RemoteConfig;
            set => activeRemotePanel.RemoteConfig = value;
        }

        /// <summary>
        /// The getter reads systemSettings, but the setter pushes the value to the core and to the
        /// active panel's settings before it mirrors the control's layout.
        /// </summary>
        public SystemSettings.ImageRotations ImageRotation
        {
            get => systemSettings.ImageRotation;
            set
            {
                tcObj.SetImageRotation(value);

                activeRemotePanel.RemoteSettings.ImageRotation = value;

                // FlipX scales X by -1, FlipY scales Y by -1, and FlipXY scales both. Any other
                // rotation clears the transform. Each assignment goes through Dispatcher.Invoke
                // because LayoutTransform may only be set on the UI thread, and this setter can be
                // called from a worker thread.
                switch (systemSettings.ImageRotation)
                {
                    case SystemSettings.ImageRotations.FlipX: //Flip Horizontal
                        Dispatcher.Invoke(new Action(() => LayoutTransform = new ScaleTransform(-1, 1)));
                        break;
                    case SystemSettings.ImageRotations.FlipY: //Flip Vertical
                        Dispatcher.Invoke(new Action(() => LayoutTransform = new ScaleTransform(1, -1)));
                        break;
                    case SystemSettings.ImageRotations.FlipXY: //Flip Both
                        Dispatcher.Invoke(new Action(() => LayoutTransform = new ScaleTransform(-1, -1)));
                        break;
                    default: // No transform
                        Dispatcher.Invoke(new Action(() => LayoutTransform = null));
                        break;
                }
            }
        }

        public TruCheckUSB.TruCheckRemote.RemoteType ActiveRemoteType => activeRemotePanel.TypeOfRemote;

        public List<AddOnFeatures> EnabledFeatures => activeRemotePanel.EnabledFeatures;

        public bool InEmulatorMode { get; set; }
        #endregion Members

        #region ImageScale
        private double gridScale = 4;

        #endregion ImageScale

        #region Events and delegates

        // Event to pass verification result to the UI
        public event ResultsEventHandler ScanResults;

        // Event to pass start of a new code scan
        public event TriggerEventHandler TriggerEvent;

        public event MessageBoxEventHandler OnComponentMessage;

        public event PdfRenderedEventHandler PdfRendered;

        public event RemoteChangedEventHandler OnActiveRemoteChanged;

        public event ScanModeChangeEventHandler OnScanModeChange;

        public event VerificationCompletedHandler VerificationCompleted;

        public event MultiDecodeProcessEventHandler OnScanProcess;

        public event SwitchToSRPTabHandler SwitchToSRPTabEvent;

        public event SwitchToAdvTabHandler SwitchToAdvTabEvent;

        public event SwitchToMainTabHandler SwitchToMainTabEvent;
        #endregion Events and delegates

        #region Constructor(s)

        public ZendaNor()
        {
            InitializeComponent();

            // The XAML designer constructs the control too, so device and class state are set up
            // only when the control runs outside design mode.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                InitClassVariables();
            }
        }
        #endregion Constructor(s)

        #region Destructor
        /// <summary>
        /// Stops the calibration reminder timer, then releases native and GDI resources before
        /// closing both devices. After this call the control must be set up again with InitControl.
        /// </summary>
        public void UnInitControl()
        {
            calRemindTimer.Stop();

            tcObj?.Dispose();
            logoImage?.Dispose();
            laserImage?.Dispose();

            //Free resources for Report creation
            resultPrinter?.Dispose();
            selectPrinterDialog?.Dispose();
            // InteropManager's handles are freed only after the core that received its delegates
            // in InitControl has been disposed.
            InteropManager.FreeGCHandles();

            truCheckLaser.UnInitDevice();
            truCheckCamera.UnInitDevice();
        }

        /// <summary>
        /// Closes only the devices and keeps tcObj alive, so InitDevices can reopen them without
        /// rebuilding the core.
        /// </summary>
        public void UnInitDevices()
        {
            truCheckLaser.UnInitDevice();
            truCheckCamera.UnInitDevice();
        }
        #endregion Destructor

        #region UserControl Methods

        /// <summary>
        /// Reopens both devices with the current authentication, format and logging flags, and
        /// refreshes the image size. It relies on tcObj and systemSettings already existing. It
        /// returns true when at least one device was found.
        /// </summary>
        public bool InitDevices()
        {
            isAuthentic = TcCoreManaged.IsCoreValidated();
            laserPresent = truCheckLaser.InitDevice(isAuthentic, formatFileSystem, hwLog);
            cameraPresent = truCheckCamera.InitDevice(isAuthentic, formatFileSystem, hwLog);
            imageWidth = truCheckCamera.ImageWidth;
            imageHeight = truCheckCamera.ImageHeight;

            // A freshly opened camera gets back the last lighting selection and the exposure the
            // core currently holds.
            if (cameraPresent)
            {
                ((RemotePanel)truCheckCamera).SetLighting(systemSettings.lastSelectedLights);
                truCheckCamera.SetExposureTime(tcObj.GetLuminationGain());
            }

            return laserPresent | cameraPresent;
        }

        /// <summary>
        /// Sets up the whole control for the working directory dir and returns true if a laser or a
        /// camera was found. switchMode is handed to the core's InitTruCheck.
        /// </summary>
        public bool InitControl(string dir, bool switchMode)
        {
            workingDir = dir;
            var wDir = workingDir + "\\Settings";
            truCheckLaser.WorkingDirectory = wDir;
            truCheckCamera.WorkingDirectory = wDir;
            // Legacy settings files are moved into the Settings subfolder only on the first run,
            // when that folder does not exist yet. If the create or any move fails, one message is
            // shown and setup continues. Files already moved stay where they are.
            if (!Directory.Exists(wDir))
            {
                try
                {
                    Directory.CreateDirectory(wDir);
                    if (File.Exists(workingDir + "\\usbcal.dat"))
                        File.Move(workingDir + "\\usbcal.dat", wDir + "\\usbcal.dat");
                    if (File.Exists(workingDir + "\\usbdpmcal.txt"))
                        File.Move(workingDir + "\\usbdpmcal.txt", wDir + "\\usbdpmcal.txt");
                    if (File.Exists(workingDir + "\\advcal.dat"))
                        File.Move(workingDir + "\\advcal.dat", wDir + "\\advcal.dat");
                    if (File.Exists(workingDir + "\\usbset.dat"))
                        File.Move(workingDir + "\\usbset.dat", wDir + "\\usbset.dat");
                    if (File.Exists(workingDir + "\\usbsetV2.dat"))
                        File.Move(workingDir + "\\usbsetV2.dat", wDir + "\\usbsetV2.dat");
                }
                catch
                {
                    ShowMessageBox(
                        "Unable to move settings files to new directory.\nPlease check settings before using the system.",
                        "Unable to move files", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }

            isAuthentic = TcCoreManaged.IsCoreValidated();
            // The trace lines around each device init are flushed at once, so the log shows which
            // device was being opened if initialization hangs.
            Trace.IndentLevel = 2;
            Trace.WriteLine("Init lh");
            Trace.Flush();
            laserPresent = truCheckLaser.InitDevice(isAuthentic, formatFileSystem, hwLog);
            Trace.WriteLine("Done lh");
            Trace.Flush();

            Trace.WriteLine("Init ih");
            Trace.Flush();
            cameraPresent = truCheckCamera.InitDevice(isAuthentic, formatFileSystem, hwLog);
            Trace.WriteLine("Done ih");
            Trace.Flush();
            // The laser image is an 8-bit indexed bitmap, 11000 by 1000, with the greyscale
            // palette, so each sample byte shows as a grey level. With no laser, it stays null.
            if (laserPresent)
            {
                laserImage = new Bitmap(11000, 1000, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                laserImage.Palette = greyScalePalette;
            }
            else
            {
                laserImage = null;
            }

            imageWidth = truCheckCamera.ImageWidth;
            imageHeight = truCheckCamera.ImageHeight;

            decodeResults = new DecodeResults();

            // Both worker threads are created here but not started. They are background threads,
            // so they do not keep the process alive. Each runs in a single-threaded apartment and
            // takes the caller's culture.
            decodeThread = new Thread(ThreadScanCode);
            decodeThread.Name = "Decode Thread";
            decodeThread.IsBackground = true; //thread will die on program close
            decodeThread.ApartmentState = ApartmentState.STA;
            decodeThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            decodeThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            calibrateThread = new Thread(ThreadCameraCalibrate);
            calibrateThread.Name = "Calibrate Thread";
            calibrateThread.IsBackground = true; //thread will die on program close
            calibrateThread.ApartmentState = ApartmentState.STA;
            calibrateThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            calibrateThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

            // This saves the current directory in restoreDir and switches to workingDir, so the
            // core setup below runs there. RestoreWorkingDirectory at the end of the method is the
            // matching call.
            ChangeWorkingDirectory(workingDir);
            truCheckLaser.InMultiMode = InMultiMode;
            truCheckCamera.InMultiMode = InMultiMode;


            // The core is sized from the camera's image height and width, read just above. The
            // callbacks below are registered before InitTruCheck runs.
            tcObj = new TcCoreManaged((uint)imageHeight, (uint)imageWidth);
            //Register GC Delegates with Core
            tcObj.DrawACircleFunc(InteropManager.fncDrawACircleDelegate);
            tcObj.SetClearGridFunc(InteropManager.fncClearGridDelegate);
            tcObj.SetCodeAreaFunc(InteropManager.fncSetCodeAreaDelegate);
            tcObj.PixelOnScreenFunc(InteropManager.fncPixelOnScreenDelegate);
            tcObj.SetCameraLightsFunc(InteropManager.fncSetCameraLightsDelegate);
            tcObj.DrawSegmentLineFunc(InteropManager.fncDrawSegmentLineDelegate);
            tcObj.SetExposureVideoWrap(InteropManager.fncSetVideoExposureDelegate);
            tcObj.SaveDebugInfoFunc(InteropManager.fncSaveDebugInfoDelegate);
            tcObj.StoreImageUsedToDecode(InteropManager.fncStoreImageUsedToDecodeDelegate);
            tcObj.SetCaptureImage(InteropManager.fncCaptureVideoImageDelegate);
            tcObj.SetCaptureShadeCorrectedImage(InteropManager.fncCaptureShadeCorrectedImageDelegate);

            // The settings path is passed to native code as an ANSI string with a trailing
            // backslash. The unmanaged copy is freed as soon as SetNativeParamsWrap returns.
            var ptr = Marshal.StringToHGlobalAnsi(wDir + "\\");
            unsafe
            {
                tcObj.SetNativeParamsWrap(null, (sbyte*)ptr.ToInt32());
                Marshal.FreeHGlobal(ptr);

                // The core is told whether any hardware is present before InitTruCheck runs.
                tcObj.IsHardwarePresent(laserPresent || cameraPresent);

                tcObj.InitTruCheck(switchMode);

                // Multi-verify progress from the core is raised through this control's handler.
                tcObj.OnMultiVerifyProcessUpdate += tcObj_OnMultiVerifyProcessUpdate;

                tcObj.SetReportStrings();

                // All four report views share this one core object, so what they show reflects its
                // latest verification.
                srpViewer.TCCoreObj = tcObj;
                letterGrid.TCCoreObj = tcObj;
                letterGrid2D.TCCoreObj = tcObj;
                modulationGrid.TCCoreObj = tcObj;

               
                fillCircle = true;

                overrideReportNode = new List<OverrideReportNode>();
                removeReportNode = new List<string>();

                // Returns the process to the directory saved by ChangeWorkingDirectory.
                RestoreWorkingDirectory();
                return laserPresent || cameraPresent;
            }
        }

        /// <summary>
        /// A null control is ignored. Called before InitControl, this hands the histogram a null
        /// core, because tcObj is created there.
        /// </summary>
        public void SetTruCheckCoreManagedForHistogramControl(TruCheckHistogramControl tchc)
        {
            if (tchc != null)
                tchc.TCCoreManaged = tcObj;
        }

        /// <summary>
        /// For the camera, live mode is turned off first. The core and the active panel are told to
        /// abort only while the decode thread is running, and the abortScan flag is set to 1 at the
        /// same time.
        /// </summary>
        public void AbortScan()
        {
            if (!isLaserActive) LiveMode(false);

            if (decodeThread != null && decodeThread.IsAlive)
            {
                abortScan = 1;
                tcObj.AbortVerification();
                activeRemotePanel.Abort();
            }
        }

        public void SetControlParentWindow(Window parentWindow)
        {
            truCheckLaser.ParentWindow = parentWindow;
            truCheckCamera.ParentWindow = parentWindow;
        }

        /// <summary>
        /// The laser goes to standby through its standby handler. The camera instead leaves live
        /// mode, and the scan button gets its initial text back.
        /// </summary>
        public void SetToNonLiveMode()
        {
            if (isLaserActive)
                LaserStandbyStateChangedHandler(true);
            else
            {
                LiveMode(false);
                ChangeScanMode(initialButtonText);
            }
        }

        public void SetActiveRemoteStandby(bool val)
        {
            activeRemotePanel.StandBy = val;
        }

        public void RefreshLaserPanel()
        {
            truCheckLaser.OnApplyTemplate();
        }

        public void CleanUpForModeSwitch()
        {
            truCheckCamera.ClearCanvas();
            ChangeScanMode(initialButtonText);
        }

       
        /// <summary>
        /// The handler is attached to the panel that is active at the time of the call. If the
        /// active panel changes later, the handler stays on the earlier panel.
        /// </summary>
        public void AddDeviceChangeEvent(TruCheckUSB.TruCheckRemote.DeviceEventHandler handler)
        {
            activeRemotePanel.DeviceChanged += handler;
        }

        public void RemoveDeviceChangeEvent(TruCheckUSB.TruCheckRemote.DeviceEventHandler handler)
        {
            activeRemotePanel.DeviceChanged -= handler;
        }

        public void AddDoubleClickEvent(TruCheckUSB.TruCheckRemote.DoubleClickHandler handler)
        {
            activeRemotePanel.DoubleClicked += handler;
        }

        public void AddImagerFrameEvent(TruCheckUSB.TruCheckRemote.ImagerFrameHandler handler)
        {
            truCheckCamera.AddImagerFrameEvent(handler);
        }

        public void AddZoomModeChangedEvent(ZoomModeChangedHandler handler)
        {
            truCheckCamera.ZoomModeChanged += handler;
        }

        public void RemoveZoomModeChangedEvent(ZoomModeChangedHandler handler)
        {
            truCheckCamera.ZoomModeChanged -= handler;
        }

        /// <summary>
        /// First tries to load licFile as a settings file and push it to the core. In that case
        /// validityInDays stays "-1". Any exception falls through to the active panel's license
        /// activation, which fills validityInDays.
        /// </summary>
        public bool ActivateFeature(string licFile, out string validityInDays)
        {
            var result = false;
            var isCS = true;
            validityInDays = "-1";

            //try to open as CSS first
            try
            {
                systemSettings.SetFromFile(licFile);
                tcObj.UpdateCSSFromActiveContext(systemSettings, isLaserActive, (sbyte)useSimpleReport);
                result = true;
            }
            catch
            {
                isCS = false;
            }

            if (!isCS)
            {
                result = activeRemotePanel.ActivateFeature(licFile, out validityInDays, true);
            }

            return result;
        }

        /// <summary>
        /// Runs only if no camera calibration thread is alive, and otherwise just shows a message.
        /// rMax becomes the white reference and rMin the black reference, in both systemSettings
        /// and the core.
        /// </summary>
        public void Calibrate(int rMin, int rMax, bool isDmxCalCard)
        {
            if (!calibrateThread.IsAlive)
            {
                LiveMode(false);
                ChangeScanMode(initialButtonText);

                systemSettings.whiteRef = rMax;
                tcObj.SetSettingWhiteRef(rMax);
                systemSettings.blackRef = rMin;
                tcObj.SetSettingBlackRef(rMin);
                useDmxCalCard = isDmxCalCard;
                inCalibrateMode = true;
                // The laser calibrates through a normal scan with calcSubV0 set. The camera gets a
                // new thread, because a Thread object that has already run cannot be started
                // again.
                if (isLaserActive)
                {
                    calcSubV0 = true;
                    StartScan();
                }
                else
                {
                    calibrateThread = new Thread(ThreadCameraCalibrate);
                    calibrateThread.Name = "Calibrate Thread";
                    calibrateThread.IsBackground = true; //thread will die on program close
                    calibrateThread.ApartmentState = ApartmentState.STA;
                    calibrateThread.Start();
                }
            }
            else
            {
                ShowMessageBox("Please wait till calibration is completed!!!", "Information", MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// This reflects only the camera calibration thread. A laser calibration running through
        /// StartScan does not make it true.
        /// </summary>
        public bool IsCurrentlyCalibrating()
        {
            return calibrateThread.IsAlive;
        }

        /// <summary>
        /// Only the camera panel is cleared. The call does nothing while the laser is active.
        /// </summary>
        public void ResetRemotePanel()
        {
            if (!isLaserActive)
            {
                ClearCameraCanvas();
                ClearGridCanvas();
                truCheckCamera.ResetZoom();
            }
        }

        public bool IsActiveRemoteLaser()
        {
            return isLaserActive;
        }
        #endregion UserControl Methods

        #region Extra Methods Region
        /// <summary>
        /// Saves the current directory in restoreDir before switching, so it can be restored later.
        /// </summary>
        private void ChangeWorkingDirectory(string dir)
        {
            restoreDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
        }

        /// <summary>
        /// Returns false only when a supported camera captures the focus spot too far from the
        /// stored pointer position and the control is not looping. With no camera, or with another
        /// remote type, it returns true.
        /// </summary>
        private unsafe bool CheckFocusOnVerify()
        {
            var result = true;

            if (cameraPresent)
            {
                if ((truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GEN20) ||
                    (truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GEN21) ||
                    (truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GEN22) ||
                    (truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GEN23) ||
                    (truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GEN25) ||
                    (truCheckCamera.TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.GENDPMKIT))
                {
                    truCheckCamera.SetLaserState(true);

                    // A nonzero focusSpotShutter overrides the exposure. Otherwise the off-axis
                    // calibration shutter is used when that panel exists, then the red off-axis
                    // entry, and 1.2 as a last resort.
                    if (systemSettings.focusSpotShutter == 0.0f)
                    {
                        if (truCheckCamera.HasPanel(SelectedLighting.Offaxis))
                            truCheckCamera.SetExposureTime(dpmCalSettings[(int)SelectedLighting.Offaxis].shutter);
                        else if (truCheckCamera.HasPanel(SelectedLighting.RedOffAxis))
                            truCheckCamera.SetExposureTime(dpmCalSettings[17].shutter);
                        else
                            truCheckCamera.SetExposureTime(1.2);
                    }
                    else
                    {
                        truCheckCamera.SetExposureTime(systemSettings.focusSpotShutter);
                    }

                    ((RemotePanel)truCheckCamera).SetLighting(SelectedLighting.Focus);
                    truCheckCamera.focusImage = true;
                    // One frame is captured with the focus lighting and the laser on. The laser,
                    // the last lighting and the core's exposure are then restored before the spot
                    // is evaluated.
                    FncCaptureVideoImage(tcObj.GetCameraRows(), 0, 0, 0, 0);
                    truCheckCamera.SetLaserState(false);
                    ((RemotePanel)truCheckCamera).SetLighting(systemSettings.lastSelectedLights);
                    truCheckCamera.SetExposureTime(tcObj.GetLuminationGain());
                    truCheckCamera.focusImage = false;

                    tcObj.CheckFocusState(false);

                    // Worked example: the stored pointer is at row 240, col 600 and the spot is
                    // found at row 245, col 630. That gives rowDiff 5 (< 10) and colDiff 30 (<
                    // 40), so the check passes. A spot at col 645 gives colDiff 45 and fails.
                    int rowDiff = Math.Abs((int)tcObj.GetFocusLaserRow() - (int)systemSettings.pointerRow);
                    int colDiff = Math.Abs((int)tcObj.GetFocusLaserCol() - (int)systemSettings.pointerCol);

                    result = ((rowDiff < 10) && (colDiff < 40));
                    truCheckCamera.SetFocusIndicatorImage(tcObj.GetFocusLaserRow(), tcObj.GetFocusLaserCol());
                }
            }

            // if we are looping, focus will throw 2303 error due to false positive 
            // most of the times. Check only first time around
            //if currently in loop mode return true to avoid any extra errors
            if (allowLoop)
                return true;

            // The check still captures and moves the focus indicator while looping, but allowLoop
            // above forces the result to true.
            return result;
        }

        /// <summary>
        /// A feature counts as enabled if the active panel lists it, or whenever the core reports
        /// it is not validated.
        /// </summary>
        public bool IsFeatureEnabled(AddOnFeatures feature)
        {
            if (EnabledFeatures.Contains(feature)) return true;

            if (!isAuthentic) return true;

            return false;
        }

        // If longer than interval since last cal, show reminder
        public void CheckForCalReminder()
        {
            // Nothing is checked when the system has never been calibrated or the reminder
            // interval is 0.
            if (!systemSettings.lastCalDate.Equals("Never") && systemSettings.remindToCal != 0)
            {
                // The timer is stopped while the message is shown and started again afterwards, so
                // it cannot fire a second reminder on top of the first.
                calRemindTimer.Stop();
                // UpdateCalibrationLog writes the date in the invariant culture.
                var lastCalDate = DateTime.Parse(systemSettings.lastCalDate, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // Days counts whole days only. For example, 30 days and 5 hours since the last
                // calibration gives 30, which meets a 30-day reminder.
                var days = DateTime.Now.Subtract(lastCalDate).Days;
                if (days >= systemSettings.remindToCal)
                {
                    ShowMessageBox("The system was last calibrated " + Convert.ToString(days) + " days ago. (" +
                                   systemSettings.lastCalDate + ")\nThe calibration reminder is set for " +
                                   systemSettings.remindToCal + " days.",
                        "Calibration Reminder", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                calRemindTimer.Start();
            }
        }

        /// <summary>
        /// Lights the focus laser with the focus lighting, runs the core's focus check with true,
        /// and pushes systemSettings to the core. The laser and the last lighting are then
        /// restored.
        /// </summary>
        public void FocusCalibrate()
        {
            truCheckCamera.SetLaserState(true);
            ((RemotePanel)truCheckCamera).SetLighting(SelectedLighting.Focus);

            tcObj.CheckFocusState(true);
            UpdateActiveContextFromCSS(systemSettings);

            truCheckCamera.SetLaserState(false);
            ((RemotePanel)truCheckCamera).SetLighting(systemSettings.lastSelectedLights);

        }

        /// <summary>
        /// Captures one frame and returns the average of five core wavelet focus scores. Each score
        /// comes from a 200 by 150 pixel window.
        /// </summary>
        public unsafe float CheckWaveletFocus()
        {
            float result = 0;
            FncCaptureVideoImage(tcObj.GetCameraRows(), 0, 0, 0, 0);

            // The windows are centered on the image center and the four quarter points. On a
            // 640x480 image, the center window spans x 220 to 420 and y 165 to 315. The first
            // quarter-point window, centered at (160, 120), spans x 60 to 260 and y 45 to 195.
            var offsetX = (uint)100;
            var offsetY = (uint)75;

            var centerY = imageHeight / 2;
            var centerX = imageWidth / 2;

            result += tcObj.CheckWaveletFocus(centerX - offsetX, centerX + offsetX, centerY - offsetY, centerY + offsetY);

            //top left
            centerY = imageHeight / 4;
            centerX = imageWidth / 4;
            result += tcObj.CheckWaveletFocus(centerX - offsetX, centerX + offsetX, centerY - offsetY, centerY + offsetY);

            //bottom left
            centerY = 3 * imageHeight / 4;
            centerX = imageWidth / 4;
            result += tcObj.CheckWaveletFocus(centerX - offsetX, centerX + offsetX, centerY - offsetY, centerY + offsetY);

            //top right
            centerY = imageHeight / 4;
            centerX = 3 * imageWidth / 4;
            result += tcObj.CheckWaveletFocus(centerX - offsetX, centerX + offsetX, centerY - offsetY, centerY + offsetY);

            //bottom right
            centerY = 3 * imageHeight / 4;
            centerX = 3 * imageWidth / 4;
            result += tcObj.CheckWaveletFocus(centerX - offsetX, centerX + offsetX, centerY - offsetY, centerY + offsetY);

            // Five windows are scored, so the sum is divided by 5.
            return result / 5;
        }

        public int GetBlackRef()
        {
            return systemSettings.blackRef;
        }

        public int GetCalRemindDays()
        {
            return systemSettings.remindToCal;
        }

        public DecodeResults GetDecodeResults()
        {
            return decodeResults;
        }

        public object GetEEPROMData()
        {
            return activeRemotePanel.GetEEPROMData();
        }

        /// <summary>
        /// Returns "legacy-&gt;current" settings file names built from the active device's serial,
        /// or "N/A" when no legacy name can be made.
        /// </summary>
        public string GetSettingsFileName()
        {
            var settingsFname = activeRemotePanel.CreateLegacyFileNameFromSerial(activeRemotePanel.DeviceSerial);
            if (settingsFname == null)
                return "N/A";
            settingsFname = settingsFname + "->";
            settingsFname = settingsFname + activeRemotePanel.CreateFileNameFromSerial(activeRemotePanel.DeviceSerial);

            return settingsFname;
        }
        #endregion Extra Methods Region

        #region Remote Attributes - Indep of remote type

        /// <summary>
        /// The configuration and override-flag methods below act on whichever panel is active at
        /// the time of the call.
        /// </summary>
        public void SaveActiveRemoteConfig()
        {
            activeRemotePanel.SaveRemoteConfig();
        }

        public void SetActiveRemoteConfigOverrideFlag()
        {
            activeRemotePanel.SetConfigOverrideFlag();
        }

        public void ClearActiveRemoteConfigOverrideFlag()
        {
            activeRemotePanel.ClearConfigOverrdeFlag();
        }

        public bool GetActiveRemoteConfigOverrideFlagStatus()
        {
            return activeRemotePanel.GetConfigOverrideFlag();
        }

        public void SetActiveRemoteLocalOverrideFlag()
        {
            activeRemotePanel.SetLocalOverrideFlag();
        }

        public void ClearActiveRemoteLocalOverrideFlag()
        {
            activeRemotePanel.ClearLocalOverrdeFlag();
        }

        public bool GetActiveRemoteLocalOverrideFlagStatus()
        {
            return activeRemotePanel.GetLocalOverrideFlag();
        }

        #endregion Config Methods
    }
}
