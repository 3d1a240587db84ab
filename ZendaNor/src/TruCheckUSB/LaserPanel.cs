/*
 * Drives a WPF panel for a laser scanning remote. It draws a silver cutout outline on a canvas
 * with red BEGIN and END lines that the user drags or jogs to choose a scan range, and turns those
 * pixel positions into inch positions sent to the device through activeRemote. InitDevice picks
 * the device and wires its events. LoadRemoteConfig then sets the cutout geometry and the scan
 * range from the assembly number and from settings files, and SaveRemoteConfig pushes later edits
 * back. Configuration files live in workingDir, with an LRFS subfolder holding copies read from
 * the device; background threads move them and share hFileSystemSyncObj as a lock. Pixel and inch
 * values are linked through pixelPerMil, which is set in OnApplyTemplate's deferred action, so the
 * geometry only means something after that has run.
 */
using System;
using System.Linq;
using System.Collections;
using System.Windows.Shapes;
using System.Threading;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Shapes;
using System.Globalization;
using System.Windows.Automation.Peers;
using System.Drawing.Imaging;
using System.Drawing;
using TruCheckUSB.TruCheckRemote;
using TruCheckUSB.TruCheckRemote.TruCheckUSBLaser;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace TruCheckUSB
{
    /// <summary>
    /// Every named part must exist in the control's style, because OnApplyTemplate subscribes to
    /// each button and to the canvas directly after looking them up by these names.
    /// </summary>
    [TemplatePart(Name = "btnUp", Type = typeof(ImageButton))]
    [TemplatePart(Name = "btnDown", Type = typeof(ImageButton))]
    [TemplatePart(Name = "btnStart", Type = typeof(ImageButton))]
    [TemplatePart(Name = "canvasControl", Type = typeof(Canvas))]
    [TemplatePart(Name = "btnBot", Type = typeof(ImageButton))]
    [TemplatePart(Name = "btnStop", Type = typeof(ImageButton))]

    // Laser Panel UI
    internal class LaserPanel : RemotePanel
    {
        #region Field Constants

        private const int MAX_CUTOUT_HEIGHT = 2500;

        #endregion

        #region Fields

        /// <summary>
        /// Red markers and labels are built once in the constructor, added to the canvas by
        /// OnApplyTemplate, and moved only by SetLineAndTextCoordinates.
        /// </summary>
        private readonly Line endLine;
        private readonly Line beginLine;
        private readonly TextBlock endText;
        private readonly TextBlock beginText;
        /// <summary>
        /// The scan preview on the canvas. The ScanImage setter removes the previous one before
        /// adding a replacement, so at most one is present.
        /// </summary>
        private Image panelImage;
        /// <summary>
        /// Seconds of inactivity counted by standbyTimer_Tick. ResumeFromStandBy and the StandBy
        /// setter both reset it to zero.
        /// </summary>
        private int standbyCount;
        /// <summary>
        /// Countdown of scan events left in a static scan. BeginScan(int) sets it, and
        /// activeRemote_ScanInt16Event switches the static scan off when it reaches zero.
        /// </summary>
        private int numScansToAcquire;
        private TextBlock rangeText;
        private bool isStaticScan;
        private ImageButton btnUp;
        private ImageButton btnBot;
        private ImageButton btnDown;
        private ImageButton btnStop;
        private ImageButton btnStart;
        /// <summary>
        /// Lock shared by the read and write thread entry points, so only one transfer to or from
        /// the device file system runs at a time.
        /// </summary>
        private object hFileSystemSyncObj;
        private HotkeyInfo[] hotkeys;
        /// <summary>
        /// One options object passed with every device command. Code that raises a flag for a
        /// single call (m_bAck, m_bRalmevioMfg) clears it right after, because the next command
        /// reuses the same object.
        /// </summary>
        private CommandOptions hOpt;
        /// <summary>
        /// The device every command goes to. It stays null until InitDevice finds a device, and it
        /// is replaced when another device's start button fires.
        /// </summary>
        private TruRemoteControl activeRemote;
        private Bitmap scanImage;

        private ArrayList remoteList;

        /// <summary>
        /// Which mark the current drag moves: true for BEGIN, false for END. Set on mouse down,
        /// then read on move and on release.
        /// </summary>
        private bool startChanged;
        private bool draggingMouse;

        private bool isUnitConnected;
        /// <summary>
        /// False for 750 ms after an accepted start-button trigger; triggers that arrive during
        /// that window are dropped.
        /// </summary>
        private bool debouncePeriodElapsed;

        private DispatcherTimer standbyTimer;
        private DispatcherTimer debounceTimer;

        /// <summary>
        /// Holds 5000 divided by the canvas width. Dividing a value in thousandths by it gives
        /// pixels, so the canvas width spans 5000. On a 500 px canvas it is 10, so 0.5 inch (500)
        /// maps to 50 px.
        /// </summary>
        private double pixelPerMil;

        private double stopPosInPixels;
        private double startPosInPixels;
        private double scanCenterInPixels;

        /// <summary>
        /// Y limits for dragging, set by SetBotAndEotPosition. Mouse positions are clamped between
        /// botPositionInPixels and eotPositionInPixels.
        /// </summary>
        private double eotPositionInPixels;
        private double botPositionInPixels;
        /// <summary>
        /// CutoutOffset in pixels, refreshed by OnApplyTemplate and CutoutPropertyChanged. The
        /// travel limits are measured down from it.
        /// </summary>
        private double cutoutOffsetInPixels;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The three polygons are stored as AffectsRender dependency properties. They are created
        /// once in the constructor, and afterwards only their points change.
        /// </summary>
        private static readonly DependencyProperty CutoutPolygonProperty =
            DependencyProperty.Register("CutoutPolygon", typeof(Polygon), typeof(LaserPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty FirstShadowPolygonProperty =
            DependencyProperty.Register("FirstShadowPolygon", typeof(Polygon), typeof(LaserPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly DependencyProperty SecondShadowPolygonProperty =
            DependencyProperty.Register("SecondShadowPolygon", typeof(Polygon), typeof(LaserPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Changing any of the three cutout values calls CutoutPropertyChanged, which rebuilds the
        /// outline once the canvas exists.
        /// </summary>
        public static readonly DependencyProperty CutoutWidthProperty =
            DependencyProperty.Register("CutoutWidth", typeof(double), typeof(LaserPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, CutoutPropertyChanged));

        public static readonly DependencyProperty CutoutHeightProperty =
            DependencyProperty.Register("CutoutHeight", typeof(double), typeof(LaserPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, CutoutPropertyChanged));

        public static readonly DependencyProperty CutoutOffsetProperty =
            DependencyProperty.Register("CutoutOffset", typeof(double), typeof(LaserPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, CutoutPropertyChanged));        

        #endregion
        #region StaticConstructor

        static LaserPanel()
        {
            //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            //This style is defined in themes\generic.xaml
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LaserPanel), new FrameworkPropertyMetadata(typeof(LaserPanel)));
        }

        #endregion
        #region Constructor

		/// <summary>
		/// Builds the timers, the default hotkeys, the command options and the canvas visuals. It
		/// never touches the device or the canvas, because activeRemote is set by InitDevice and
		/// the canvas comes from the template.
		/// </summary>
		public LaserPanel() : base()
        {
            hFileSystemSyncObj = new object();

            this.debounceTimer = new DispatcherTimer();
            // A 750 ms window after each accepted start-button press during which further presses
            // are ignored.
            this.debounceTimer.Interval = new TimeSpan(0,0,0,0,750);
            this.debounceTimer.Tick += new EventHandler(debounceTimer_Tick);

            this.standbyTimer = new DispatcherTimer();
            // Ticks once a second; 120 ticks with no activity put the remote into standby.
            this.standbyTimer.Interval = new TimeSpan(0,0,1);
            this.standbyTimer.Tick += new EventHandler(standbyTimer_Tick);

            this.standbyCount = 0;
            this.numScansToAcquire = 1;
            // Assigns the backing field directly, so the timer does not start here. It starts the
            // first time the StandBy setter receives false.
            this.standby = false;
            this.isStaticScan = false;

            base.bShowProgress = true;
            this.isUnitConnected = false;
            this.debouncePeriodElapsed = true;
            this.activeRemote = null;
            base.typeOfRemote = RemoteType.Laser;

            this.hOpt = new CommandOptions();
            this.remoteList = new ArrayList();
            // Five hotkey slots that SaveHotkey and LoadHotkey index into. The two parameterless
            // entries start with the values of HotkeyInfo's default constructor.
            this.hotkeys = new HotkeyInfo[] { new HotkeyInfo(0.25, 0.75),
                                               new HotkeyInfo(0.25, 0.4),
                                               new HotkeyInfo(),
                                               new HotkeyInfo(),
                                               new HotkeyInfo(0.25, 0.0) };

            this.hOpt.m_bAck = false;
            this.hOpt.m_bImmed = false;
            this.hOpt.m_repeat = 1;
            this.hOpt.m_repeatDly_mSec = 500;
            this.hOpt.m_xmitTimeout_mSec = 0;

            // A static event, so this panel receives device add and remove messages for every
            // device, even before InitDevice runs.
            TruRemoteControl.PlugNPlay += this.TruRemoteControl_PlugNPlayEvent;

            // The polygons must exist before OnApplyTemplate's deferred action fills their points
            // and adds them to the canvas.
            this.CutoutPolygon = new Polygon();
            this.FirstShadowPolygon = new Polygon();
            this.SecondShadowPolygon = new Polygon();

            this.endLine = new Line();
            this.endLine.Stroke = Brushes.Red;
            this.endLine.StrokeThickness = 2.0;

            this.beginLine = new Line();
            this.beginLine.Stroke = Brushes.Red;
            this.beginLine.StrokeThickness = 2.0;

            this.endText = new TextBlock();
            this.endText.Text = "END";
            this.endText.FontSize = 12;
            endText.Foreground = Brushes.White;
            endText.FontWeight = FontWeights.Bold;
            endText.FontFamily = new FontFamily("Lucida Console");

            this.beginText = new TextBlock();
            this.beginText.Text = "BEGIN";
            this.beginText.FontSize = 12;
            beginText.Foreground = Brushes.White;
            beginText.FontWeight = FontWeights.Bold;
            beginText.FontFamily = new FontFamily("Lucida Console");

            this.rangeText = new TextBlock();
            this.rangeText.Text = "0.0\"";
            this.rangeText.FontSize = 12;
            rangeText.Foreground = Brushes.White;
            rangeText.FontWeight = FontWeights.Bold;
            rangeText.FontFamily = new FontFamily("Lucida Console"); 
            
        }

        #endregion
        #region Public Properties

        public int NumRemotes
        {
            get { return this.remoteList.Count; }
        }

        #endregion
        #region Public Functions

        /// <summary>
        /// Starts a static scan and arms a countdown of numScans + 4 scan events.
        /// activeRemote_ScanInt16Event decrements it on each event and sends mBegStaticScan with 0
        /// when it reaches zero. With numScans 10 the static scan is switched off on the 14th
        /// event.
        /// </summary>
        public void BeginScan(int numScans)
        {
            // Wakes the remote first; while in standby, the StandBy setter had switched the laser
            // state off.
            ResumeFromStandBy();
            this.isStaticScan = true;
            this.numScansToAcquire = numScans + 4;

            activeRemote.mBegStaticScan(hOpt, (short)1);
        }

	    /// <summary>
	    /// Copies the current begin position and scan length from remoteSettings into a slot. A
	    /// null array or an index at or past its length is ignored. Nothing goes to disk here;
	    /// WriteHotkeysToLocalFile does that during a config save.
	    /// </summary>
	    public void SaveHotkey(int numHotkey)
        {		
		    if((this.hotkeys != null) && (numHotkey < this.hotkeys.Length))
		    {
                this.hotkeys[numHotkey].begin = this.remoteSettings.beginPos;
                this.hotkeys[numHotkey].length = this.remoteSettings.scanLength;
            }
        }

        /// <summary>
        /// Restores a slot into remoteSettings and applies it through SetScanStartAndLength. That
        /// call redraws the marks, sends the range to the device and issues mMovBOS. Returns false
        /// and changes nothing for a null array or an index past the end.
        /// </summary>
        public bool LoadHotkey(int numHotkey)
        {
            bool retStatus = true;
		    if((this.hotkeys != null) && (numHotkey < this.hotkeys.Length))
		    {
                remoteSettings.beginPos = this.hotkeys[numHotkey].begin;
                remoteSettings.scanLength = this.hotkeys[numHotkey].length;
                this.SetScanStartAndLength(remoteSettings.laserOffset, remoteSettings.beginPos, remoteSettings.scanLength);
            }
            else
                retStatus = false;

            return retStatus;
        }

        #endregion
        #region RemotePanel Event Handlers

        /// <summary>
        /// Called when this page is constructed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Call the base class first.
            base.OnApplyTemplate();
            // Hook up our event handlers for the various UI controls.
            this.btnUp = GetTemplateChild("btnUp") as ImageButton;
            this.btnBot = GetTemplateChild("btnBot") as ImageButton;
            this.btnDown = GetTemplateChild("btnDown") as ImageButton;
            this.btnStop = GetTemplateChild("btnStop") as ImageButton;
            this.btnStart = GetTemplateChild("btnStart") as ImageButton;

            // Publishes the template canvas through the base class property. CanvasControl reads
            // it back, so this must come before the canvas handlers are attached below.
            SetValue(RemotePanel.CanvasControlProperty, GetTemplateChild("canvasControl") as Canvas);

            // Start and stop react to Click. Up and down use preview press and release instead:
            // the press starts a move toward one travel end, and the release aborts it and records
            // where the carriage stopped.
            this.btnBot.Click += new RoutedEventHandler(this.btnBot_Click);
            this.btnStop.Click += new RoutedEventHandler(this.btnStop_Click);
            this.btnStart.Click += new RoutedEventHandler(this.btnStart_Click);
            this.btnUp.PreviewMouseUp += new MouseButtonEventHandler(this.btnUpDown_MouseUp);
            this.btnUp.PreviewMouseDown += new MouseButtonEventHandler(this.btnUpDown_MouseDown);
            this.btnDown.PreviewMouseUp += new MouseButtonEventHandler(this.btnUpDown_MouseUp);
            this.btnDown.PreviewMouseDown += new MouseButtonEventHandler(this.btnUpDown_MouseDown);
            this.CanvasControl.PreviewMouseUp += new MouseButtonEventHandler(this.CanvasControl_PreviewMouseUp);
            this.CanvasControl.PreviewMouseMove += new MouseEventHandler(this.CanvasControl_PreviewMouseMove);
            this.CanvasControl.PreviewMouseDown += new MouseButtonEventHandler(this.CanvasControl_PreviewMouseDown);

            // Queued on the dispatcher rather than run inline, so it runs after OnApplyTemplate
            // returns and reads ActualWidth at that moment.
            this.CanvasControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Worked example: a 500 px canvas gives pixelPerMil 10. CutoutOffset 0.5 gives
                // cutoutOffsetInPixels 50. StartPos 0.1 puts BEGIN at 50 + 10 = 60 px, and
                // ScanHeight 1.0 puts END at 60 + 100 = 160 px.
                this.pixelPerMil = 5000.0 / this.CanvasControl.ActualWidth;
                this.cutoutOffsetInPixels = (CutoutOffset * 1000) / this.pixelPerMil;
                this.startPosInPixels = this.cutoutOffsetInPixels + StartPos * 1000 / this.pixelPerMil;
                this.stopPosInPixels = this.startPosInPixels + (ScanHeight * 1000 / this.pixelPerMil);
                // The outline and the lines depend on pixelPerMil and on the start and stop pixels
                // computed just above, so these three calls must follow those assignments.
                DefineCutoutShape();
                // Initial drag limits run from 0 to 3 inches below the cutout top, until
                // SetScanStartAndLength replaces them with the motor's limits.
                SetBotAndEotPosition(0.0, 3.0);
                SetLineAndTextCoordinates();

                // Stacking order: the cutout is at 0, the scan preview from the ScanImage setter
                // at 1, the shadows above the preview, then the lines, then the labels on top.
                Canvas.SetZIndex(CutoutPolygon, 0);
                Canvas.SetZIndex(FirstShadowPolygon, 2);
                Canvas.SetZIndex(SecondShadowPolygon, 3);
                Canvas.SetZIndex(this.endLine, 4);
                Canvas.SetZIndex(this.beginLine, 5);
                Canvas.SetZIndex(this.endText, 6);
                Canvas.SetZIndex(this.beginText, 7);
                Canvas.SetZIndex(this.rangeText, 8);

                this.CanvasControl.Children.Add(CutoutPolygon);
                this.CanvasControl.Children.Add(FirstShadowPolygon);
                this.CanvasControl.Children.Add(SecondShadowPolygon);
                this.CanvasControl.Children.Add(this.endLine);
                this.CanvasControl.Children.Add(this.beginLine);
                this.CanvasControl.Children.Add(this.endText);
                this.CanvasControl.Children.Add(this.beginText);
                this.CanvasControl.Children.Add(this.rangeText);
            }));
        }

        #endregion
        #region Private Functions
        /// <summary>
        /// Converts travel limits in inches to canvas Y values measured from the cutout offset.
        /// With pixelPerMil 10 and cutoutOffsetInPixels 50, limits of 0 and 3 become 50 and 350 px.
        /// </summary>
        private void SetBotAndEotPosition(double bot, double eot)
        {
            this.botPositionInPixels = this.cutoutOffsetInPixels + (bot * 1000 / this.pixelPerMil);
            this.eotPositionInPixels = this.cutoutOffsetInPixels + (eot * 1000 / this.pixelPerMil);
        }

        /// <summary>
        /// Called by user actions before a command is sent. It restarts the inactivity count and
        /// touches StandBy only when in standby, so the laser state command is not resent while the
        /// remote is awake.
        /// </summary>
        private void ResumeFromStandBy()
        {
            standbyCount = 0;
            if (this.standby == true)
                this.StandBy = false;
        }

        /// <summary>
        /// Returns the motor's current position, or Double.MaxValue when no metrics come back;
        /// btnUpDown_MouseUp tests for that value before redrawing.
        /// </summary>
        private double GetCurrentPosition()
        {
            double retPos = Double.MaxValue;
            MotorMetrics motorStat = activeRemote.mRetrieveMtrMetrics();

            if (motorStat != null)
                retPos = motorStat.m_cur_pos_in;

            return retPos;
        }

        /// <summary>
        /// Serializes the whole hotkey array with BinaryFormatter into the per-serial _h.dat file
        /// in workingDir, replacing any earlier file. ReadHotkeysFromLocalFile reads the same name.
        /// </summary>
        private void WriteHotkeysToLocalFile()
        {
            if (this.hotkeys != null)
            {
                String fileName = String.Format("{0}{1}_h.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));
                using (FileStream fStream = new FileStream(fileName, FileMode.Create))
                {
                    BinaryFormatter fSerialize = new BinaryFormatter();
                    fSerialize.Serialize(fStream, this.hotkeys);
                    fStream.Close();
                }
            }
        }
		
		/// <summary>
		/// Thread entry point taking a String[] of names. It reads the files into LRFS, copies them
		/// into workingDir, then closes the progress dialog if one is showing. The lock keeps it
		/// from overlapping WriteFilesToRemote.
		/// </summary>
		private void ReadFilesFromRemote(object parameters)
		{
			System.Threading.Monitor.Enter(hFileSystemSyncObj);

			String[] fileNames = parameters as String[];
			ReadFilesFromRemote(fileNames, true);

			if ((frmStatus != null) && (bShowProgress))
			{
				frmStatus.CloseDialog();
				frmStatus = null;
			}

			System.Threading.Monitor.Exit(hFileSystemSyncObj);
		}

        /// <summary>
        /// Reads each named file from the device into workingDir\LRFS, creating the folder on first
        /// use, and skips blank names. The result is false if any read fails. When bUpdateWkDir is
        /// set, the result is instead recomputed from the copy step alone.
        /// </summary>
        private bool ReadFilesFromRemote(String[] fileNames, bool bUpdateWkDir)
        {
            bool goodStatus = true;
            String localFileName = null;

            for (int i = 0; i < fileNames.Length; i++)
            {
                if (fileNames[i].Length != 0)
                {
                    localFileName = workingDir + @"LRFS\";

                    if (!Directory.Exists(localFileName))
                    {
                        Directory.CreateDirectory(localFileName);
                    }

                    localFileName += fileNames[i];
                    // The &= keeps a failure sticky across the loop, so a later successful read
                    // does not clear it.
                    goodStatus &= activeRemote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_READ, localFileName, null);

					// One progress step per non-blank file read, matching the step counts the
					// callers pass to CreateAndShowStatusWindow.
					if ((frmStatus != null) && (bShowProgress))
					{
						frmStatus.PerformStep();
					}
				}
			}

			if(bUpdateWkDir)
			{
				goodStatus = true;
				
				// Only copy the file into the work directory after we are sure we got all of them read
				// There are some things that depend on us having successfully read all of the files
				for (int i = 0; i < fileNames.Length; i++)
				{
					// A blank name yields the LRFS folder path itself. File.Exists returns false
					// for a directory, so blank entries are skipped here too.
					localFileName = String.Format("{0}LRFS\\{1}", workingDir, fileNames[i]);
					if (File.Exists(localFileName))
					{
						String dstFileName = workingDir + fileNames[i];
						// Overwrites the working copy. Any file present in LRFS is copied,
						// including one left over from an earlier read.
						File.Copy(localFileName, dstFileName, true);

						if (!File.Exists(dstFileName))
						{
							goodStatus = false;
						}
					}
				}
			}

            return goodStatus;
        }

        /// <summary>
        /// Thread entry point that pushes named workingDir files to the device. For each non-blank
        /// name it deletes the device copy and then writes the local one, two progress steps per
        /// file. It stops at the first failed write; a failed delete alone does not stop it,
        /// because the write result overwrites goodStatus. After a run with at least one successful
        /// write, it reads the same names back into LRFS without touching workingDir, so LRFS
        /// mirrors the device for SaveRemoteConfig's comparison.
        /// </summary>
        private void WriteFilesToRemote(object parameters)
        {
            bool wroteFlag = false;
            bool goodStatus = true;

            String localFileName = null;

            System.Threading.Monitor.Enter(hFileSystemSyncObj);

            try
            {
                String[] fileNames = parameters as String[];

                // The device object's byte counter starts from zero for each batch.
                activeRemote.eepromBytesWritten = 0;

                for (int i = 0; i < fileNames.Length; i++)
                {
                    if (!fileNames[i].Equals(""))
                    {
                        localFileName = workingDir + fileNames[i];
                        goodStatus = activeRemote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_DELETE, localFileName, null);

                        if ((frmStatus != null) && (bShowProgress))
                        {
                            frmStatus.PerformStep();
                        }

                        goodStatus = activeRemote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, localFileName, null);

                        if ((frmStatus != null) && (bShowProgress))
                        {
                            frmStatus.PerformStep();
                        }

                        if (!goodStatus)
                            break;

                        wroteFlag = true;
                    }
                }

                if (goodStatus)
                {
                    if (wroteFlag)
                        ReadFilesFromRemote(fileNames, false);
                }

                Thread.Sleep(15);

                if ((frmStatus != null) && (bShowProgress))
                {
                    frmStatus.CloseDialog();
                    frmStatus = null;
                }
            }
            finally
            {
                // Released in finally, so an exception during a transfer does not leave later
                // transfers blocked on the lock.
                System.Threading.Monitor.Exit(hFileSystemSyncObj);                
            }
        }

        /// <summary>
        /// True only when both files exist, have the same length and match byte for byte. A missing
        /// file on either side gives false, so SaveRemoteConfig treats a local file without an LRFS
        /// copy as changed.
        /// </summary>
        private bool FileCompare(String hStrFile1, String hStrFile2)
        {
            bool retStatus = true;

            if (File.Exists(hStrFile1) && File.Exists(hStrFile2))
            {
                byte aByte, bByte;

                using (FileStream fs = new FileStream(hStrFile1, FileMode.Open))
                {
                    using (FileStream fs2 = new FileStream(hStrFile2, FileMode.Open))
                    {
                        BinaryReader reader1 = new BinaryReader(fs);
                        BinaryReader reader2 = new BinaryReader(fs2);
                        if (fs.Length != fs2.Length)
                        {
                            retStatus = false;
                        }
                        else
                        {
                            // Compares one byte at a time and stops at the first difference.
                            for (int i = 0; i < fs.Length; i++)
                            {
                                aByte = reader1.ReadByte();
                                bByte = reader2.ReadByte();
                                if (aByte != bByte)
                                {
                                    retStatus = false;
                                    break;
                                }
                            }
                        }
                        reader1.Close();
                        reader2.Close();
                        fs.Close();
                        fs2.Close();
                    }
                }
            }
            else
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Replaces the hotkey array with the contents of the per-serial _h.dat file. Any
        /// exception, such as a missing file, yields false and keeps the old array. A file holding
        /// some other type makes the as cast give null, which leaves hotkeys null with a true
        /// result; SaveHotkey and LoadHotkey check for null.
        /// </summary>
        private bool ReadHotkeysFromLocalFile()
        {
            bool retStatus = true;

            String fileName = String.Format("{0}{1}_h.dat", workingDir, CreateFileNameFromSerial(DeviceSerial));
            try
            {
                using (FileStream fStream = new FileStream(fileName, FileMode.Open))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CrossVersionDeserializationBinder();
                    hotkeys = formatter.Deserialize(fStream) as HotkeyInfo[];
                    fStream.Close();
                }
            }
            catch
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Applies a scan range given in device inches. It stores the range in remoteSettings,
        /// shows it on the canvas, sets the drag limits, sends begin and end to the device and
        /// issues mMovBOS. StartPos is begin minus the laser offset, so begin 0.6 with offset 0.1
        /// puts BEGIN 0.5 inch below the cutout top.
        /// </summary>
        private void SetScanStartAndLength(double offset, double start, double length)
        {
            MotorMetrics metrics = activeRemote.mRetrieveMtrMetrics();

            this.remoteSettings.beginPos = start;
            this.remoteSettings.scanLength = length;
            this.remoteSettings.laserOffset = offset;
            // StartPos must be set before ScanHeight, because the ScanHeight setter measures from
            // the current startPosInPixels.
            this.StartPos = (this.remoteSettings.beginPos - this.remoteSettings.laserOffset);
            this.ScanHeight = remoteSettings.scanLength;

            // The drag limits come from the motor metrics when they are available, and otherwise
            // from a fixed 0 to 2.1 range.
            if (metrics != null)
                SetBotAndEotPosition(metrics.m_bot_pos_in, metrics.m_eot_pos_in);
            else
                SetBotAndEotPosition(0.0, 2.1);

            // Both positions are absolute, with the end sent as begin plus length.
            activeRemote.mSetScanBegPosAbs(remoteSettings.beginPos, 6, hOpt);
            activeRemote.mSetScanEndPosAbs(remoteSettings.beginPos + remoteSettings.scanLength, 6, hOpt);
            activeRemote.mMovBOS(hOpt);
        }
        
        /// <summary>
        /// Each assignment can fire CutoutPropertyChanged, so the outline may be rebuilt up to
        /// three times. StartPos reads CutoutOffset, so call this before SetScanStartAndLength.
        /// </summary>
        private void SetCutoutDimensions(double width, double height, double offset)
        {
            this.CutoutWidth = width;
            this.CutoutHeight = height;
            this.CutoutOffset = offset;
        }

        /// <summary>
        /// Rebuilds the silver outline and its two black shadow bands from the cutout properties.
        /// The outline is a horizontally centred rectangle with a 10 px point rising above the
        /// middle of the top edge and one dropping below the middle of the bottom edge. Example: a
        /// 500 px canvas, pixelPerMil 10 and width 2.5 give a 250 px rectangle with a left margin
        /// of (500 - 250) / 2 - 1 = 124 px.
        /// </summary>
        private void DefineCutoutShape()
        {
            double cutoutWidthInPixels = (CutoutWidth * 1000) / this.pixelPerMil;
            double cutoutHeightInPixels = (CutoutHeight * 1000) / this.pixelPerMil;
            double cutoutMarginInPixels = (this.CanvasControl.ActualWidth - cutoutWidthInPixels) / 2.0 - 1.0;
            // A local value with the same name as the field. The field itself is updated only by
            // OnApplyTemplate and CutoutPropertyChanged.
            double cutoutOffsetInPixels = (CutoutOffset * 1000) / this.pixelPerMil;

            this.CutoutPolygon.Points.Clear();
            this.FirstShadowPolygon.Points.Clear();
            this.SecondShadowPolygon.Points.Clear();

            this.CutoutPolygon.Fill = Brushes.Silver;
            this.FirstShadowPolygon.Fill = Brushes.Black;
            this.SecondShadowPolygon.Fill = Brushes.Black;            

            // Cutout polygon            
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels, cutoutOffsetInPixels));
            // Points run clockwise from the top-left corner: along the top edge to the upward
            // point, the top-right and bottom-right corners, the downward point, then bottom-left.
            // The shadow code below refers to them by index 0 through 9.
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + (cutoutWidthInPixels / 2.0) - 10.0, cutoutOffsetInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + (cutoutWidthInPixels / 2.0), cutoutOffsetInPixels - 10.0));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + (cutoutWidthInPixels / 2.0) + 10.0, cutoutOffsetInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + cutoutWidthInPixels, cutoutOffsetInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + cutoutWidthInPixels, cutoutOffsetInPixels + cutoutHeightInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + (cutoutWidthInPixels / 2.0) + 10.0, cutoutOffsetInPixels + cutoutHeightInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + cutoutWidthInPixels / 2.0, cutoutOffsetInPixels + cutoutHeightInPixels + 10.0));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels + (cutoutWidthInPixels / 2.0) - 10.0, cutoutOffsetInPixels + cutoutHeightInPixels));
            this.CutoutPolygon.Points.Add(new Point(cutoutMarginInPixels, cutoutOffsetInPixels + cutoutHeightInPixels));

            // 1st shadow polygon
            this.FirstShadowPolygon.Points.Add(this.CutoutPolygon.Points[0]);
            // A band 3 px deep under the left half of the top edge, including the left slope of
            // the upward point, continuing down the left side to the bottom-left corner.
            this.FirstShadowPolygon.Points.Add(this.CutoutPolygon.Points[1]);
            this.FirstShadowPolygon.Points.Add(this.CutoutPolygon.Points[2]);
            this.FirstShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[2], new Vector(3, 3)));
            this.FirstShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[1], new Vector(3, 3)));
            this.FirstShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[0], new Vector(3, 3)));
            this.FirstShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[9], new Vector(3, 0)));
            this.FirstShadowPolygon.Points.Add(this.CutoutPolygon.Points[9]);

            // 2nd shadow polygon
            this.SecondShadowPolygon.Points.Add(this.CutoutPolygon.Points[3]);
            // A band 3 px deep under the top edge, from the right foot of the upward point to the
            // top-right corner.
            this.SecondShadowPolygon.Points.Add(this.CutoutPolygon.Points[4]);
            this.SecondShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[4], new Vector(0, 3)));
            this.SecondShadowPolygon.Points.Add(Point.Add(this.CutoutPolygon.Points[3], new Vector(3, 3)));
        }

        /// <summary>
        /// Moves the BEGIN and END lines and labels to the current pixel positions and refreshes
        /// the range label. It goes through Dispatcher.Invoke, so the StartPos and ScanHeight
        /// setters can call it from any thread. BEGIN's label sits above its line, END's below, and
        /// the range text midway between them.
        /// </summary>
        private void SetLineAndTextCoordinates()
        {
            // A fixed US number format with two decimals, so ScanHeight 1.5 shows as 1.50 followed
            // by an inch mark whatever the user's culture.
            NumberFormatInfo nfi = new CultureInfo("en-us", false).NumberFormat;
            nfi.NumberDecimalDigits = 2;            
            this.Dispatcher.Invoke(new Action(() =>
            {
                Canvas.SetTop(this.endText, this.stopPosInPixels + 2);                
                Canvas.SetLeft(this.endText, this.CanvasControl.ActualWidth / 2.0 - 11.0);

                Canvas.SetTop(this.beginText, this.startPosInPixels - 12);
                Canvas.SetLeft(this.beginText, this.CanvasControl.ActualWidth / 2.0 - 19.0);

                Canvas.SetTop(this.rangeText, (this.stopPosInPixels + this.startPosInPixels) / 2.0 - 5.0);
                Canvas.SetLeft(this.rangeText, 23.0);

                this.endLine.X1 = 0.0;
                this.endLine.X2 = this.CanvasControl.ActualWidth;
                this.endLine.Y1 = this.endLine.Y2 = this.stopPosInPixels;

                this.beginLine.X1 = 0.0;
                this.beginLine.X2 = this.CanvasControl.ActualWidth;
                this.beginLine.Y1 = this.beginLine.Y2 = this.startPosInPixels;

                this.rangeText.Text = ScanHeight.ToString("N", nfi) + "\"";
            }));
            
        }
        #endregion
        #region Public Properties Inherited from RemotePanel

        /// <summary>
        /// Gets the width of the Scan Image
        /// </summary>
        public override uint ImageWidth
        {
            get { return 11000; } 
        }

        /// <summary>
        /// Gets the height of the Scan Image
        /// </summary>
        public override uint ImageHeight
        {
            get { return 1; }
        }
        
        /// <summary>
        /// Gets/Sets the Standby setting of the remote device,
        /// sets/gets the lase state.
        /// If true, the remote is in the "Standby" mode indicating a low power state in which some functions may be disrupted. 
        /// </summary>
        public override bool StandBy
        {		    
            // Entering standby stops the inactivity timer and leaving it starts the timer. Either
            // way the count restarts, listeners are notified and the laser state is sent as the
            // opposite of the flag. activeRemote must be set, because the last call uses it
            // unconditionally.
            set 
            { 
			    this.standby = value;
                this.standbyCount = 0;
                if (this.standby)
                {
                    this.standbyTimer.Stop();
                }
                else
                {
                    this.standbyTimer.Start();
                }
                OnStandbyStateChanged(value);
                // true = IDLE mode means laser OFF
                activeRemote.mSetScanLzrState(!value, hOpt);
            }
        }

        /// <summary>
        /// Gets/Sets the image correction
        /// </summary>
        public override bool ImageCorrection { get { return false; } set { } }

        /// <summary>
        /// Gets/Sets the mirror mode
        /// </summary>
        public override bool MirrorMode { set { } }

        /// <summary>
        /// Gets/Sets the black level
        /// </summary>
        public override ushort BlackLevel { set { } }

        /// <summary>
        /// Gets the device serial number.
        /// </summary>
        public override string DeviceSerial
        {
            // Asks the device for its ID on every read and removes the dots. With no activeRemote
            // it returns an empty string.
            get 
            { 
                string serialNumber = "";
                if (this.activeRemote != null)
                {
                    this.activeRemote.mRetrieveID(ref serialNumber);
                    serialNumber = serialNumber.Replace(".", ""); // can't have '.' for file names... numbers should be unique anyway
                }

                return serialNumber;
             }
        }

        /// <summary>
        /// Gets the second serial number.
        /// </summary>
        /// <remarks>Not used on Laser panel</remarks>
        public override string SecondaryDeviceSerial { get { return "N/A"; } }

        /// <summary>
        /// Stops the currently running scan.
        /// </summary>
        public override void Abort()
        {
            // Stops the device when there is one. The completion event is raised even without a
            // device, so listeners see the scan end in both cases.
            if (this.activeRemote != null)
            {
                this.activeRemote.mAbort(null);
            }
            OnScanCompleted(null);
        }

        /// <summary>
        /// Performs a new scan
        /// </summary>
        public override void BeginScan()
        {
            // Wakes the remote before starting a normal scan; completion arrives through
            // activeRemote_NotifyScanFinished.
            ResumeFromStandBy();
            activeRemote.mBegScan(hOpt);
        }

        /// <summary>
        /// Saves the user configuration information to the local file as well as 
        /// in the remote's file system.
        /// </summary>
        public override void SaveRemoteConfig()
        {
            // Captures the on-screen range into remoteSettings and writes the hotkeys and
            // configuration locally. It then sends only the files that differ from their LRFS
            // copies, on a background thread, without waiting for it. The progress window expects
            // three steps per changed file: delete, write and read-back in WriteFilesToRemote. If
            // only the _h file changed, wroteCount is 1 and the window expects 3 steps.
            int wroteCount = 0;

            String[] fileNames = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat", 
                                   CreateFileNameFromSerial(DeviceSerial) + "_h.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_f.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_r.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_z.dat"};

            // beginPos is rebuilt as StartPos plus laserOffset, the inverse of the conversion in
            // SetScanStartAndLength.
            remoteSettings.beginPos = this.remoteSettings.laserOffset + this.StartPos;
            remoteSettings.scanLength = this.ScanHeight;

            WriteHotkeysToLocalFile();
            WriteRemoteConfigToLocalFile();


            for (int i = 0; i < fileNames.Length; i++)
            {
                String file1 = workingDir + fileNames[i];
                String file2 = String.Format("{0}LRFS\\{1}", workingDir, fileNames[i]);
                // Blank entries are skipped by WriteFilesToRemote, so a file that is missing
                // locally or identical to the device copy is not sent.
                if (!File.Exists(file1) || FileCompare(file1, file2))
                {
                    fileNames[i] = "";
                }
                else
                {
                    wroteCount += 1;
                }
            }

            // If no unit is connected or nothing changed, the local files are still written but
            // nothing is sent.
            if ((isUnitConnected)  && (wroteCount != 0))
            {
                Thread wThread = new Thread(WriteFilesToRemote);
                wThread.Name = "RemoteLaserSaveConfig";
                wThread.Start(fileNames);

				if(bShowProgress)
				{
					// The writer thread closes this window through frmStatus when it finishes.
					CreateAndShowStatusWindow("Local files updated - saving copy to Laser Remote", 1, wroteCount * 3);
				}

            }
        }

        /// <summary>
        /// Writes a one-byte override.dat holding the character 1 into workingDir and pushes it to
        /// the device. It waits up to 30 seconds and aborts the device if the writer has not
        /// finished.
        /// </summary>
        public override void SetConfigOverrideFlag()
        {
            String[] fileNames = { @"override.dat"};
            using (FileStream fs = File.Create(this.workingDir + fileNames[0]))
            {
                byte[] tmpBuf = { 0x31 /* '1' */};
                fs.Write(tmpBuf, 0, tmpBuf.Length);
            }

            Thread wThread = new Thread(WriteFilesToRemote);
            wThread.Name = "RemoteLaserSaveOverrideFlag";
            wThread.Start(fileNames);
            if (wThread.Join(30 * 1000) == false)
                this.activeRemote.mAbort(null);
        }

        /// <summary>
        /// Same as SetConfigOverrideFlag, but writes the character 0, which GetConfigOverrideFlag
        /// reads as not set.
        /// </summary>
        public override void ClearConfigOverrdeFlag()
        {
            String[] fileNames = { @"override.dat" };
            using (FileStream fs = File.Create(this.workingDir + fileNames[0]))
            {
                byte[] tmpBuf = { 0x30 /* '0' */};
                fs.Write(tmpBuf, 0, tmpBuf.Length);
            }

            Thread wThread = new Thread(WriteFilesToRemote);
            wThread.Name = "RemoteLaserSaveOverrideFlag";
            wThread.Start(fileNames);
            if (wThread.Join(30 * 1000) == false)
                this.activeRemote.mAbort(null);
        }

        /// <summary>
        /// Returns false at once when no unit is connected. Otherwise it reads override.dat from
        /// the device into workingDir, waiting up to 30 seconds, and returns true only when the
        /// first byte is above the character 0. An earlier copy in workingDir is read when no new
        /// one arrives, and an empty file leaves the buffer at zero, which gives false.
        /// </summary>
        public override bool GetConfigOverrideFlag()
        {
            if (!isUnitConnected)
                return false;

            String[] fileNames = { @"override.dat" };

            Thread wThread = new Thread(ReadFilesFromRemote);
            wThread.Name = "RemoteLaserLoadOverrideFlag";
            wThread.Start(fileNames);
            if (wThread.Join(30 * 1000) == false)
                this.activeRemote.mAbort(null);

            if (File.Exists(this.workingDir + fileNames[0]))
            {
                using (FileStream fs = File.OpenRead(this.workingDir + fileNames[0]))
                {
                    byte[] tmpBuf = new byte[1];
                    fs.Read(tmpBuf, 0, tmpBuf.Length);
                    if (tmpBuf[0] > 0x30)
                        return true;
                    else
                        return false;
                }
            }
            else
                return false;      
        }

        /// <summary>
        /// Publishes the current .dat files as factory defaults. Each is copied to a .mfg name, the
        /// .mfg files are sent to the device, and the local .mfg copies are deleted afterwards
        /// whether or not they were sent. A missing file prompts the user: Yes skips it, No cancels
        /// the device write, though the local copies made so far are still deleted below.
        /// </summary>
        public override void SaveDefaultConfig()
        {
            bool valid = true;
            String localFileName = null;
            String destFileName = null;
            String[] fileNames = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat", 
                                   CreateFileNameFromSerial(DeviceSerial) + "_h.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_f.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_r.dat"};

            WriteHotkeysToLocalFile();
            WriteRemoteConfigToLocalFile();

            for (int i = 0; i < fileNames.Length; i++)
            {
                localFileName = workingDir + fileNames[i];
                if (!File.Exists(localFileName))
                {
                    String notice = String.Format("Missing File: \r\n\"{0}\"\r\nDo you want to continue?", localFileName);
                    if (MessageBox.Show(notice, "Missing File Notice", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        fileNames[i] = "";
                        continue;
                    }
                    else
                    {
                        valid = false;
                        break;
                    }
                }
                // Replaces the entry in place, so the array handed to WriteFilesToRemote holds
                // .mfg names, with blanks for skipped files.
                fileNames[i] = fileNames[i].Replace(".dat", ".mfg");
                destFileName = workingDir + fileNames[i];
                File.Copy(localFileName, destFileName, true);
            }

            if (isUnitConnected)
			{
				if (valid)
				{
					Thread wThread = new Thread(WriteFilesToRemote);
					wThread.Name = "RemoteLaserSaveMfgConfig";
					wThread.Start(fileNames);

					if (bShowProgress)
					{
						// Three steps per entry are expected, matching WriteFilesToRemote's
						// delete, write and read-back.
						CreateAndShowStatusWindow("Saving Mfg config files to Laser Remote", 1, fileNames.Length * 3);
					}

                    // The wait of up to 30 seconds keeps the deletion below from running while the
                    // writer still uses the .mfg files, unless it times out and the device is
                    // aborted.
                    if (wThread.Join(30 * 1000) == false)
                        this.activeRemote.mAbort(null);
				}
			}

            // Now get rid of the mfg config files from my work directory because they should not be distributed with the generated application
            fileNames = new String[]{	CreateFileNameFromSerial(DeviceSerial) + "_s.mfg", 
                                        CreateFileNameFromSerial(DeviceSerial) + "_h.mfg",
                                        CreateFileNameFromSerial(DeviceSerial) + "_f.mfg",
                                        CreateFileNameFromSerial(DeviceSerial) + "_r.mfg"};

            for (int i = 0; i < fileNames.Length; i++)
            {
                localFileName = workingDir + fileNames[i];
                if (File.Exists(localFileName))
                {
                    File.Delete(localFileName);
                }
            }

        }

        /// <summary>
        /// Override for DrawElement
        /// Calls on the private variable of the subclassed
        /// TruCheck-specific panel class, rather than on the 
        /// calling argument.  This is a result in the differences
        /// between the C and C# APIs.
        /// </summary>
        internal override void DrawElement(UIElement elementToDraw)
        {      
            // Adds the element straight to the template canvas.
            CanvasControl.Children.Add(elementToDraw);
        }

        /// <summary>
        /// Called on the parent window when any synchronizaiton or data manipulation of variables
        /// that appear on the panel are done.  Erases and draws any markings.
        /// </summary>
        public override void RefreshContent()
        {            
        }

        /// <summary>
        /// Saves the LaserPanel advanced calibration values.  This is not needed for the
        /// LaserPanel class
        /// </summary>       
        public override void SaveAdvancedCal() { }

        /// <summary>
        /// Loads the LaserPanel advanced calibration values.  This is not needed for the
        /// LaserPanel class
        /// </summary>
        public override bool LoadAdvancedCal() { return false; }
        #endregion

        #region RemotePanel Functions

        /// <summary>
        /// Reads configuration settings from the local configuration file.
        /// </summary>
        /// <returns>true if the configuration was read successfully otherwise false</returns>
        public override bool LoadRemoteConfig()
        {
            string serialID = "";
            ConfigMetrics idMetrics = null;

            String[] fileNames = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat", 
								   CreateFileNameFromSerial(DeviceSerial) + "_h.dat",
								   CreateFileNameFromSerial(DeviceSerial) + "_f.dat",
								   CreateFileNameFromSerial(DeviceSerial) + "_r.dat",
								   CreateFileNameFromSerial(DeviceSerial) + "_z.dat" };

            // Default geometry and scan range, used when neither the assembly switch nor saved
            // settings supply values.
            double cutoutWidth = 5.0;
            double cutoutHeight = 4.25;
            double cutoutOffset = -0.05;

            double beginPos = 0.1;
            double scanHeight = 1.0;
            double laserOffset = 0.1;
            bool foundSettings = false;

            // A pending format request from InitDevice takes the place of the device read: the
            // file system is formatted, the flag is cleared, and only local files are used below.
            if (this.formatFileSystem)
            {
                this.activeRemote.FormatFileSystem();
                this.formatFileSystem = false;
            }
            else if ((this.isUnitConnected) && (foundSettings == false) && (GetLocalOverrideFlag() == false) && (GetConfigOverrideFlag() == false))
            {
                // Pulls the five config files from the device into workingDir unless a local or
                // device override flag is set. GetConfigOverrideFlag itself reads from the device,
                // so this branch can wait on two device reads of up to 30 seconds each.
                Thread rThread = new Thread(ReadFilesFromRemote);
                rThread.Name = "RemoteLaserLoadConfig";
                rThread.Start(fileNames);

				if(bShowProgress)
				{
					CreateAndShowStatusWindow("Reading settings from Laser Remote", 1, fileNames.Length);
				}

                if (rThread.Join(30 * 1000) == false)
                    this.activeRemote.mAbort(null);
            }

            // foundSettings ends true only if the hotkeys, configuration and settings all load.
            // All three reads run even after one fails, because &= does not short-circuit.
            foundSettings = ReadHotkeysFromLocalFile();
            foundSettings &= ReadRemoteConfigFromLocalFile();
            foundSettings &= ReadRemoteSettingsFromLocalFile();

            // Identity metrics are read whether or not the files loaded. A null result leaves
            // remoteConfig's identity fields and the assembly-based settings untouched.
            idMetrics = this.activeRemote.mRetrieveIdMetrics(ref serialID);

            if (this.remoteConfig == null)
            {
                this.remoteConfig = new RemoteConfiguration();
            }

            if (idMetrics != null && idMetrics.m_hStrSN != null)
                this.remoteConfig.Serial = idMetrics.m_hStrSN;
            if (idMetrics != null && idMetrics.m_hStrUniqueID != null)
                this.remoteConfig.UniqueID = idMetrics.m_hStrUniqueID;

            if (idMetrics != null)
            {
                this.remoteConfig.Assembly = idMetrics.m_Assy;
                this.remoteConfig.AssemblyRev = idMetrics.m_AssyRev;
            }
            // Defaults applied before the switch. Cases that do not set wavelength keep 650, and a
            // null metrics result keeps both values.
            this.remoteSettings.laserSpotWidth = 6;
            this.remoteSettings.wavelength = 650;

            cutoutWidth = 5.0;
            cutoutHeight = 4.25;
            cutoutOffset = -0.05;

            if (idMetrics != null)
            {

                // Worked example: assembly 5791 with carriage revision 500 becomes 0 and takes the
                // default branch, with spot width 6 and wavelength left at 650. With revision 1200
                // it keeps case 5791, which has the same geometry but wavelength 670.
                if (idMetrics.m_Assy == 5791 && idMetrics.m_CarriagePcaRev < 1000) // This is how we will know if the XENA2 carriage has been placed in the XENA1 housing:
                    idMetrics.m_Assy = 0;

                // Each case sets the cutout geometry in inches and the spin flag, remote height
                // and spot width in remoteSettings. Some cases also set wavelength to 670; the
                // rest keep the value set above.
                switch (idMetrics.m_Assy) 
                {
                    // UID 5XY5 - 0.5mW Linear - XENA2
                    case 5065:  // TruGard, Linear, Select glass, 650 nm, 1st gen housing, 3" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;

                        remoteSettings.spin = false;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 3199;
                        remoteSettings.laserSpotWidth = 3;
                    }
                    break;

                    case 4592:  // Microscope, Linear, Select glass, IR, 1st gen housing, 3" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;

                        remoteSettings.spin = false;
                        remoteSettings.remoteHeight = 3199;
                        remoteSettings.laserSpotWidth = 3;
                    }
                    break;

                    case 5066:  // WheelBase, Linear, Select glass, 650 nm, 1st gen housing, 5" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;
                        
                        remoteSettings.spin = false;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 4854;
                        remoteSettings.laserSpotWidth = 6;
                    }
                    break;

                    case 4515:  // WheelBase, Linear, Select glass, IR, 1st gen housing, 5" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;
                        
                        remoteSettings.spin = false;
                        remoteSettings.remoteHeight = 4854;
                        remoteSettings.laserSpotWidth = 6;
                    }
                    break;

                    case 5058:  // WheelBase, Linear, Select glass, 650 nm, 1st gen housing, 10" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;

                        remoteSettings.spin = false;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 10;
                    }
                    break;

                    case 4518:  // WheelBase, Linear, Select glass, IR, 1st gen housing, 10" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;
                        
                        remoteSettings.spin = false;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 10;
                    }
                    break;

                    case 5060:  // WheelBase, Linear, Select glass, 650 nm, 1st gen housing, 20" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;
                        
                        remoteSettings.spin = false;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 20;
                    }
                    break;

                    case 4762:  // WheelBase, Linear, Select glass, IR, 1st gen housing, 20" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 4.25;
                        cutoutOffset = -0.05;

                        remoteSettings.spin = false;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 20;
                    }
                    break;

                    // UID 5XY6 - 4mW Spin - XENA2
                    case 5056:  // TruGard, Spin, Select glass, 650 nm, 1st gen housing, 3" max
                    {
                        cutoutWidth = 2.5;
                        cutoutHeight = 2.0;
                        cutoutOffset = 1.625;
                        
                        remoteSettings.spin = true;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 3199;
                        remoteSettings.laserSpotWidth = 3;
                    }
                    break;

                    case 4516:  // Microscope, Spin, Select glass, IR, 1st gen housing, 3" max
                    {
                        cutoutWidth = 2.5;
                        cutoutHeight = 2.0;
                        cutoutOffset = 1.625;
                        
                        remoteSettings.spin = true;
                        remoteSettings.remoteHeight = 3199;				   
                        remoteSettings.laserSpotWidth = 3;
                    }
                    break;

                    case 5057:  // WheelBase, Spin, Select glass, 650 nm, 1st gen housing, 5" max
                    case 5791:  // Microscope, Spin, Select glass, 16 Vdc laser, EURO 200-230, 169mm range height fixture
                    {
                        cutoutWidth = 2.5;
                        cutoutHeight = 2.125;
                        cutoutOffset = 0.5;
                        
                        remoteSettings.spin = true;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 4854;
                        remoteSettings.laserSpotWidth = 6;
                    }
                    break;

                    case 4411: // WheelBase, Spin, Select glass, IR, 1st gen housing, 5" max
                    case 4921: // Wheelbase, Spin, Select glass, IR, EU config
                    // Any assembly number no case lists, including the 0 produced above, lands
                    // here.
                    default: // catch all remotes
                    {
                        cutoutWidth = 2.5;
                        cutoutHeight = 2.125;
                        cutoutOffset = 0.5;
                        
                        remoteSettings.spin = true;
                        remoteSettings.remoteHeight = 4854;
                        remoteSettings.laserSpotWidth = 6;
                    }
                    break;

                    // Cases placed after default still match their own numbers; default only
                    // catches values that no case lists.
                    case 4760:  // WheelBase, Spin, Select glass, 650 nm, 1st gen housing, 10" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 2.375;
                        cutoutOffset = 0.25;
                        
                        remoteSettings.spin = true;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 10;
                    }
                    break;

                    case 4517:  // Wheelbase, Spin, Select glass, IR, 1st gen housing, 10" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 2.375;
                        cutoutOffset = 0.25;

                        remoteSettings.spin = true;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 10;
                    }
                    break;

                    case 5059:  // WheelBase, Spin, Select glass, 650 nm, 1st gen housing, 20" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 2.375;
                        cutoutOffset = 0.25;
                        
                        remoteSettings.spin = true;
                        remoteSettings.wavelength = 670;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 20;
                    }
                    break;

                    case 4761:  // WheelBase, Spin, Select glass, IR, 1st gen housing, 20" max
                    {
                        cutoutWidth = 5.0;
                        cutoutHeight = 2.375;
                        cutoutOffset = 0.25;

                        remoteSettings.spin = true;
                        remoteSettings.remoteHeight = 7612;
                        remoteSettings.laserSpotWidth = 20;
                    }
                    break;
                }
            }
            
            // Saved settings take priority over the assembly values, but a saved cutout value of
            // zero or below is ignored. A saved negative offset therefore cannot replace the
            // assembly's offset.
            if (foundSettings == true)
            {
                remoteSettings.boardSerial = this.DeviceSerial;
                if (remoteSettings.cutoutWidth > 0.0)
                    cutoutWidth = remoteSettings.cutoutWidth;
                if (remoteSettings.cutoutHeight > 0.0)
                    cutoutHeight = remoteSettings.cutoutHeight;
                if (remoteSettings.cutoutOffset > 0.0)
                    cutoutOffset = remoteSettings.cutoutOffset;

                // The scan range comes only from saved settings; without them it stays at begin
                // 0.1, length 1.0 and laser offset 0.1.
                beginPos = remoteSettings.beginPos;
                scanHeight = remoteSettings.scanLength;
                laserOffset = remoteSettings.laserOffset;
            }

            // Geometry is applied first because StartPos, set inside SetScanStartAndLength,
            // converts through CutoutOffset.
            SetCutoutDimensions(cutoutWidth, cutoutHeight, cutoutOffset);
            SetScanStartAndLength(laserOffset, beginPos, scanHeight);

            return foundSettings;
        }

        /// <summary>
        /// Reads factory default configurations from a file stored on the remote device
        /// </summary>
        /// <returns>true if the configurations were read successfully</returns>
        public override bool LoadDefaultConfig()
        {
            String srcName = null;
            String dstName = null;

            // Six factory file names. The f_e and r_e variants map to the _f and _r .dat files
            // below. Because _f.mfg and _r.mfg come later in the array, they overwrite the variant
            // copies when both exist.
            String[] fileNames = { CreateFileNameFromSerial(DeviceSerial) + "_s.mfg", 
								   CreateFileNameFromSerial(DeviceSerial) + "_h.mfg",
								   CreateFileNameFromSerial(DeviceSerial) + "f_e.mfg",
								   CreateFileNameFromSerial(DeviceSerial) + "r_e.mfg",
								   CreateFileNameFromSerial(DeviceSerial) + "_f.mfg",
								   CreateFileNameFromSerial(DeviceSerial) + "_r.mfg"};

			bool tmpStat = true;
            // Any missing LRFS copy triggers a device read of all six names, which also copies
            // them into workingDir.
            for (int i = 0; i < fileNames.Length; i++)
            {
                srcName = String.Format("{0}LRFS\\{1}", this.workingDir, fileNames[i]);
                if(!File.Exists(srcName))
				{
                    tmpStat = false;
                    break;
                }
            }

            // Without a connected unit, the existing LRFS copies are used as they are.
            if ((this.isUnitConnected == true) && (tmpStat == false))
            {
                Thread rThread = new Thread(ReadFilesFromRemote);
                rThread.Name = "RemoteLaserLoadMfgConfig";
                rThread.Start(fileNames);

				if(bShowProgress)
				{
					CreateAndShowStatusWindow("Factory config files are being read from Laser Remote", 1, fileNames.Length);
				}

                if (rThread.Join(30 * 1000) == false)
                    this.activeRemote.mAbort(null);
            }

            tmpStat = true;
            // Copies each LRFS file that exists to workingDir under its .dat name, after removing
            // the .mfg copy the device read left there. The first exception stops the loop with a
            // false result.
            for (int i = 0; i < fileNames.Length; i++)
            {
                // Only copy back in the good configuration back into the working directory
                // if all of the files were read successfully.

                try
                {
                    srcName = String.Format("{0}LRFS\\{1}", this.workingDir, fileNames[i]);
                    if (File.Exists(srcName))
                    {
                        dstName = workingDir + fileNames[i];
                        if (File.Exists(dstName))
                        {
                            File.Delete(dstName);
                        }
                        // Example: a name Xr_e.mfg becomes Xr_e.dat and then X_r.dat, so it lands
                        // on the regular _r file.
                        dstName = dstName.Replace(".mfg", ".dat");
                        dstName = dstName.Replace("r_e.dat", "_r.dat");
                        dstName = dstName.Replace("f_e.dat", "_f.dat");
                        File.Copy(srcName, dstName, true);
                    }
                }
                catch { tmpStat = false; }

                if (tmpStat == false)
                    break;
            }

            // finally read all of the remote files back into the working directory
            if (tmpStat)
            {
                // The three reads run only after every copy succeeded, and the result is true only
                // if all three load.
                tmpStat = this.ReadHotkeysFromLocalFile();
                tmpStat &= this.ReadRemoteConfigFromLocalFile();
                tmpStat &= this.ReadRemoteSettingsFromLocalFile();
            }

            return tmpStat;
        }

        /// <summary>
        /// Initialize the hardware device
        /// </summary>
        /// <param name="coreValid">indicates if the post-xena-2 calibration values are in the core and need to be loaded</param>
        /// <param name="formatFS">indicates if the remote FS needs to be re-formatted</param>
        /// <param name="detailedLogging">indicates if TruXena should create detailed debugging logs</param>
        /// <returns>true if the initialization succeeds otherwise false</returns>
        public override bool InitDevice(bool coreValid, bool formatFS, bool detailedLogging)
		{
			// Stored for LoadRemoteConfig, which formats the device file system once and then
			// clears this flag.
			this.formatFileSystem = formatFS;

            // default values to maintain backward compatability with XENA1
            this.SetCutoutDimensions(5.0, 4.25, -0.05);            
            
            // Enumerate the devices
            TruRemoteControl.EnumerateDevices();

            // Every enumerated device gets the handlers, not just the active one. A start-button
            // press on another device can then make activeRemote_StartBtnEvent switch to it.
            for (int i = 0; i < TruRemoteControl.NumberOfDevices; i++)
            {
                TruRemoteControl.GetDevice(i).TriggerEvent += new EventHandler(activeRemote_StartBtnEvent);
                TruRemoteControl.GetDevice(i).ScanDataEvent += new ScanReceivedHandler(activeRemote_ScanInt16Event);
                TruRemoteControl.GetDevice(i).NotificationEvent += new NotificationEventHandler(activeRemote_NotifyMessageEvent);
                TruRemoteControl.GetDevice(i).ScanFinishedEvent += new ScanCompletedHandler(activeRemote_NotifyScanFinished);
            }

            // The last enumerated device becomes active. A debug device is still used but counts
            // as not connected, which turns off the file transfers guarded by isUnitConnected.
            // With no devices, activeRemote and isUnitConnected keep their earlier values.
            if (TruRemoteControl.NumberOfDevices >= 1)
            {
                activeRemote = TruRemoteControl.GetDevice(TruRemoteControl.NumberOfDevices - 1);
                if (activeRemote.IsDebugDevice)
                    this.isUnitConnected = false;
                else
                    this.isUnitConnected = true;
            }
            return isUnitConnected;
        }

        /// <summary>
        /// UnInitialize the hardware device
        /// </summary>
        public override void UnInitDevice()
        {
            TruRemoteControl.CleanUp();
        }

        #endregion

        #region Overrides of RemoteXPanel functions

        /// <summary>
        /// Loads debugging information from a TruCheck provided Debug WID data stream
        /// </summary>
        /// <param name="debugStream">a valid data stream from a WID file</param>
        protected override void LoadInfoFromDebugStream(Stream debugStream)
        {
            this.activeRemote.mSetupPrgrmrDebug(debugStream);
        }

        /// <summary>
        /// Saves the file to the remote devices permanent memory
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="fileName">name of the file</param>
        protected override void SaveFileToRemoteMemory(String path, String fileName)
        {
            // Runs the writer on the caller's thread with one name; WriteFilesToRemote puts
            // workingDir in front of it.
            String[] fileNames = {path + fileName};

            WriteFilesToRemote(fileNames);
        }

        /// <summary>
        /// Loads a file from the remote devices permanent memory
        /// </summary>
        /// <param name="path">path to file</param>
        /// <param name="fileName">name of the file</param>
        /// <param name="approxSize">the approximate file size</param>
        /// <returns>true when the file is loaded successfully otherwise false</returns>
        protected override bool LoadFileFromRemoteMemory(String path, String fileName, int approxSize)
        {
            bool fileLoaded = false;
            // Runs the reader on the caller's thread with one combined name, then reports success
            // by whether path plus fileName exists afterwards.
            String[] file = { path + fileName };

            ReadFilesFromRemote(file);
            if (File.Exists(path + fileName))
            {
                fileLoaded = true;
            }

            return fileLoaded;
        }

        /// <summary>
        /// Creates a debug WID file on a separate thread
        /// </summary>
        /// <param name="parameters">any parameters necessary to continue</param>
        protected override void SaveDebugDataThreadStart(object parameters)
        {
            // Thread entry point that expects files[0] as the version for SetWidFileVersion and
            // files[1] as the target for every AddFileToWid call. It copies the five config files
            // from workingDir into the current directory, adds them together with several log
            // files and the device dump, then deletes the temporary copies. frmStatus must already
            // exist: this takes ten steps and closes the window at the end.
            String[] files = parameters as String[];

            String[] tmpNames = { CreateFileNameFromSerial(DeviceSerial) + "_s.dat", 
                                   CreateFileNameFromSerial(DeviceSerial) + "_h.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_f.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_r.dat",
                                   CreateFileNameFromSerial(DeviceSerial) + "_z.dat"};
            // The dump is written under a relative name, so it lands in the process's current
            // directory, as do the config copies below.
            activeRemote.mSaveDebug("tmtest.wid");

            if (File.Exists(this.workingDir + tmpNames[0]))
                File.Copy(workingDir + tmpNames[0], tmpNames[0], true);
            if (File.Exists(this.workingDir + tmpNames[1]))
                File.Copy(workingDir + tmpNames[1], tmpNames[1], true);
            if (File.Exists(this.workingDir + tmpNames[2]))
                File.Copy(workingDir + tmpNames[2], tmpNames[2], true);
            if (File.Exists(this.workingDir + tmpNames[3]))
                File.Copy(workingDir + tmpNames[3], tmpNames[3], true);
            if (File.Exists(this.workingDir + tmpNames[4]))
                File.Copy(workingDir + tmpNames[4], tmpNames[4], true);

            WidFileInterop.SetWidFileVersion(files[0]);            
            // Only this first call passes true; every later call passes false.
            WidFileInterop.AddFileToWid(true, files[1], tmpNames[0]);            
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], tmpNames[1]);            
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], tmpNames[2]);            
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], tmpNames[3]);            
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], tmpNames[4]);
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], "traceLog.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], "crashlog.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], "hwstatus.txt");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], "calibrationlog.xml");
            frmStatus.PerformStep();
            WidFileInterop.AddFileToWid(false, files[1], "tmtest.wid");
            frmStatus.PerformStep();
            if (File.Exists("tmtest.wid"))
                File.Delete("tmtest.wid");
            if (File.Exists(tmpNames[0]))
                File.Delete(tmpNames[0]);
            if (File.Exists(tmpNames[1]))
                File.Delete(tmpNames[1]);
            if (File.Exists(tmpNames[2]))
                File.Delete(tmpNames[2]);
            if (File.Exists(tmpNames[3]))
                File.Delete(tmpNames[3]);
            if (File.Exists(tmpNames[4]))
                File.Delete(tmpNames[4]);
            frmStatus.CloseDialog();
            frmStatus = null;
        }

        /// <summary>
        /// Gets/Sets the Scan image, 
        /// Logic : 
        ///     if the scan center is -1 then the scan center will be the center of the image
        /// </summary>
        public override Bitmap ScanImage
        {
            get
            {
                // Returns the resized preview built by the setter, not the bitmap that was
                // assigned.
                return scanImage;
            }
            set
            {
                System.Action expl = null;
                // forwardCenter picks the source column to centre on; -1 means the middle of the
                // incoming bitmap.
                scanCenterInPixels = this.remoteSettings.forwardCenter;
                if (value != null)
                {
                    // Skipped when BEGIN and END coincide, which would otherwise ask for a
                    // zero-height bitmap.
                    if (startPosInPixels != stopPosInPixels)
                    {
                        this.Dispatcher.Invoke(expl = new System.Action(() =>
                        {
                            // Width of the source window in columns of the incoming bitmap: 1200
                            // per inch of cutout width. Example: width 2.5 gives 3000 columns, so
                            // a centre of 5500 takes columns 4000 to 6999.
                            Int32 tmpWidth = (Int32)(CutoutWidth * 1000 * 1.2f);
                            if (scanImage != null)
                            {
                                scanImage.Dispose();
                                scanImage = null;
                            }

                            if (panelImage != null)
                            {
                                CanvasControl.Children.Remove(panelImage);
                            }

                            if (scanCenterInPixels == -1.0)
                                scanCenterInPixels = value.Width / 2;

                            // The preview is as wide as the cutout on screen and as tall as the
                            // span from BEGIN to END; with pixelPerMil 10 and width 2.5 it is 250
                            // px wide.
                            scanImage = new Bitmap((int)((CutoutWidth * 1000) / pixelPerMil),
                                                    (int)(stopPosInPixels - startPosInPixels));
                            using (System.Drawing.Graphics gp = System.Drawing.Graphics.FromImage(scanImage))
                            {
                                // The horizontal scale squeezes the 3000-column window into the
                                // cutout width less 0.02 inch: (2.48 * 1000 / 10) / 3000 is about
                                // 0.083, giving 248 px. The vertical scale stretches all source
                                // rows across the span.
                                gp.ScaleTransform((float)((CutoutWidth - 0.02) * 1000 / pixelPerMil / tmpWidth),
                                                    (float)(stopPosInPixels - startPosInPixels) / value.Height);

                                gp.DrawImage(value, 0, 0, new Rectangle(((int)scanCenterInPixels) - tmpWidth/2, 0, tmpWidth, value.Height), GraphicsUnit.Pixel);
                            }

                            panelImage = new Image();
                            panelImage.Source = ImageHelper.ConvertBitmapToBitmapSource(scanImage);
                            // Placed at the BEGIN line and centred like the cutout, with Z index 1
                            // so it covers the silver fill but stays under the shadows and
                            // markers.
                            Canvas.SetTop(panelImage, startPosInPixels);
                            Canvas.SetLeft(panelImage, (CanvasControl.ActualWidth - (CutoutWidth * 1000) / pixelPerMil) / 2.0);
                            Canvas.SetZIndex(panelImage, 1);
                            CanvasControl.Children.Add(panelImage);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Sets a metric object into the EEPROM for the scan head of the hardware device
        /// </summary>
        /// <param name="data">an object containing the data to set</param>
        public override void SetEEPROMData(object data, bool advWrite)
        {
            // Requires exactly ConfigMetrics, because the type is compared for equality; any other
            // type throws.
            if (data.GetType() == typeof(ConfigMetrics))
            {
                // The flag is raised for this one call and cleared afterwards, because hOpt is
                // shared by every command.
                this.hOpt.m_bRalmevioMfg = true;
                this.activeRemote.mSetAssyDetails((ConfigMetrics)data, this.hOpt);
                this.hOpt.m_bRalmevioMfg = false;
            }
            else
                throw new Exception("Can't convert data from " + data.GetType() + " to " + typeof(ConfigMetrics));
        }

	    /// <summary>
	    /// Returns the position for a scan at the requested scan index.
        /// Laser scan image is fake, so this function is not called.
	    /// </summary>
	    /// <param name="reqScanIdx">the desired scan index</param>
	    /// <returns>the center of the scanned data in inches</returns>
	    public override double GetScanPositionInMils(int reqScanIndx)
        {
            // Models the motion as a quadratic ramp, a constant-rate middle and a quadratic tail
            // over a total time T. It returns the position at the index's share of T, scaled by
            // 1000 / 9600.
            double OMEGAOverTwo_pps = 3.1709; 
            double T1_pps = 336.97;
            double Alpha = 0.00941;
            // Example: scanLength 1.0 gives T = 9600 / 3.1709 + 336.97, about 3364.5.
            double T = remoteSettings.scanLength * 9600.0 / OMEGAOverTwo_pps + T1_pps;
		    // The index's share of the count from mGetNumberOfScans picks the time within T.
		    double thisTime = T * reqScanIndx / activeRemote.mGetNumberOfScans();
		
		    double thisPos;

		    // Short ranges, where T is under twice T1_pps, have no constant-rate part: the ramp
		    // runs to T / 2 and the tail mirrors it.
		    if(T < 2.0 * T1_pps)
		    {
			    if(thisTime < T / 2.0)
				    thisPos = 0.5 * Alpha * thisTime * thisTime;
			    else
				    thisPos = T - 0.5 * Alpha * (T - thisTime) * (T - thisTime);	
		    }
		    else
		    {
			    // 0.5 * Alpha * T1_pps squared is about 534.3, so the middle part starts near
			    // where the ramp ends. Continuing the example, index 50 of 100 gives thisTime
			    // about 1682.3, which falls in the middle part: 534 + (1682.3 - 336.97) * 3.1709,
			    // about 4799.7.
			    if (thisTime < T1_pps)
				    thisPos = 0.5 * Alpha * thisTime * thisTime;
			    else if (thisTime < T - T1_pps)
				    thisPos = 534.0 + (thisTime - T1_pps) * OMEGAOverTwo_pps;
			    else
				    thisPos = remoteSettings.scanLength * 9600.0 - 0.5 * Alpha * (T - thisTime) * (T - thisTime);
		    }

		    // 4799.7 * 1000 / 9600 is about 500.0 for the example.
		    return thisPos * 1000.0 / 9600.0; 
	    }


        /// <summary>
        /// Gets a metric object from the EEPROM for the scan head of the hardware device
        /// </summary>
        /// <returns>the metric object</returns>
        public override object GetEEPROMData()
        {
            // Returns the identity metrics from the device, the same ConfigMetrics type that
            // SetEEPROMData accepts.
            string serialID = "";
            return this.activeRemote.mRetrieveIdMetrics(ref serialID);
        }
        #endregion

        #region Other Public Properties

        private Polygon CutoutPolygon
        {
            get { return (Polygon)GetValue(CutoutPolygonProperty); }
            set { SetValue(CutoutPolygonProperty, value); }
        }

        private Polygon FirstShadowPolygon
        {
            get { return (Polygon)GetValue(FirstShadowPolygonProperty); }
            set { SetValue(FirstShadowPolygonProperty, value); }
        }

        private Polygon SecondShadowPolygon
        {
            get { return (Polygon)GetValue(SecondShadowPolygonProperty); }
            set { SetValue(SecondShadowPolygonProperty, value); }
        }

        /// <summary>
        /// Inch distance of BEGIN below the cutout top: pixels times pixelPerMil / 1000, minus
        /// CutoutOffset. With pixelPerMil 10, offset 0.5 and BEGIN at 60 px it reads 0.1. The
        /// setter is the inverse and redraws the markers.
        /// </summary>
        public double StartPos
        {
            get { return this.startPosInPixels * this.pixelPerMil / 1000.0 - CutoutOffset; }
            set
            {
                this.startPosInPixels = (CutoutOffset + value) * 1000 / this.pixelPerMil;
                SetLineAndTextCoordinates();
            }
        }

        /// <summary>
        /// Inch length from BEGIN to END; 100 px at pixelPerMil 10 reads 1.0. Setting it moves END
        /// relative to the current BEGIN, so set StartPos first.
        /// </summary>
        public double ScanHeight
        {
            get { return (this.stopPosInPixels - this.startPosInPixels) * this.pixelPerMil / 1000.0; }
            set
            {
                this.stopPosInPixels = this.startPosInPixels + (value * 1000 / this.pixelPerMil);
                SetLineAndTextCoordinates();
            }
        }

        /// <summary>
        /// Reads and writes the dependency property through Dispatcher.Invoke so it can be used
        /// from any thread; on the UI thread, Invoke runs the action directly.
        /// </summary>
        public double CutoutWidth
        {
            get 
            {
                double tmpVal = Double.MaxValue;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tmpVal = (double)GetValue(CutoutWidthProperty);
                }));
                return tmpVal;                
            }
            set 
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetValue(CutoutWidthProperty, value);
                }));
                
            }
        }

        /// <summary>
        /// Same thread-marshalling pattern as CutoutWidth.
        /// </summary>
        public double CutoutHeight
        {
            get 
            {
                double tmpVal = Double.MaxValue;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tmpVal = (double)GetValue(CutoutHeightProperty);
                }));
                return tmpVal;  
            }
            set 
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetValue(CutoutHeightProperty, value);
                }));
            }
        }

        /// <summary>
        /// Same pattern. StartPos, DefineCutoutShape and the pixel conversions all read this value,
        /// so each read may cross to the UI thread.
        /// </summary>
        public double CutoutOffset
        {
            get 
            {
                double tmpVal = Double.MaxValue;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tmpVal = (double)GetValue(CutoutOffsetProperty);
                }));
                return tmpVal;  
            }
            set 
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SetValue(CutoutOffsetProperty, value);
                }));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Ends a drag: wakes the remote, stores the on-screen range in remoteSettings and sends it
        /// to the device. Without Ctrl it also moves the carriage to the dragged mark by calling
        /// the start or stop click handler. With Ctrl held, the range is set without moving.
        /// </summary>
        private void CanvasControl_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.draggingMouse = false;
            ResumeFromStandBy();

            this.remoteSettings.beginPos = this.remoteSettings.laserOffset + this.StartPos;
            this.remoteSettings.scanLength = this.ScanHeight;

            activeRemote.mSetScanBegPosAbs(remoteSettings.beginPos, 6, hOpt);
            activeRemote.mSetScanEndPosAbs(remoteSettings.beginPos + remoteSettings.scanLength, 6, hOpt);

            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Mouse Clicked on Begin Mark             
                if (this.startChanged)
                {
                    btnStart_Click(null, null);
                }
                else // End Mark
                {
                    btnStop_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Clamps the pointer between the travel limits and, while dragging, moves the mark chosen
        /// on mouse down. If the marks would cross, both snap to the pointer instead of swapping.
        /// Example: with BEGIN 100 and END 200, dragging BEGIN to 250 gives BEGIN 250 and then END
        /// 250, a zero span.
        /// </summary>
        private void CanvasControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            double mouseY = e.GetPosition(this.CanvasControl).Y;

            if (mouseY > this.eotPositionInPixels)
            {
                mouseY = this.eotPositionInPixels;
            }
            else if (mouseY < this.botPositionInPixels)
            {
                mouseY = this.botPositionInPixels;
            }

            if (draggingMouse)
            {
                if (startChanged)
                {
                    this.startPosInPixels = mouseY;
                }
                else
                {
                    this.stopPosInPixels = mouseY;
                }

                // if end mark is less than begin mark then start the begin mark from there
                if (stopPosInPixels <= startPosInPixels)
                {
                    startPosInPixels = mouseY;
                }

                if (this.startPosInPixels >= this.stopPosInPixels)
                {
                    this.stopPosInPixels = mouseY;
                }

                SetLineAndTextCoordinates();
            }
        }

        /// <summary>
        /// Starts a drag with whichever mark is nearer the clamped pointer. On a tie, the pointer's
        /// side decides: at or above BEGIN moves BEGIN, otherwise END moves. Example: with BEGIN
        /// 100 and END 200, a press at 150 is a tie below BEGIN, so END moves to 150.
        /// </summary>
        private void CanvasControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            double mouseY = e.GetPosition(this.CanvasControl).Y;

            this.draggingMouse = true;

            if (mouseY > this.eotPositionInPixels)
            {
                mouseY = this.eotPositionInPixels;
            }
            else if (mouseY < this.botPositionInPixels)
            {
                mouseY = this.botPositionInPixels;
            }

            // Mark corresponding to the location of the Mouse Click will be changed            
            if (Math.Abs(this.startPosInPixels - mouseY) < Math.Abs(this.stopPosInPixels - mouseY))
            {
                this.startPosInPixels = mouseY;
                this.startChanged = true;
            }
            else if (Math.Abs(this.startPosInPixels - mouseY) > Math.Abs(this.stopPosInPixels - mouseY))
            {
                this.stopPosInPixels = mouseY;
                this.startChanged = false;
            }
            else if (mouseY <= this.startPosInPixels)
            {
                this.startPosInPixels = mouseY;
                this.startChanged = true;
            }
            else
            {
                this.stopPosInPixels = mouseY;
                this.startChanged = false;
            }

            SetLineAndTextCoordinates();
        }

        /// <summary>
        /// Runs for width, height and offset changes. Only an offset change refreshes
        /// cutoutOffsetInPixels; then the outline is rebuilt. BEGIN and END keep their pixel
        /// positions. Nothing happens before the template supplies a canvas, and OnApplyTemplate
        /// computes the offset and outline itself.
        /// </summary>
        private static void CutoutPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            LaserPanel tmpObj = sender as LaserPanel;

            if (tmpObj.CanvasControl != null)
            {
                if (e.Property.Name.Equals("CutoutOffset"))
                {
                    tmpObj.cutoutOffsetInPixels = Convert.ToDouble(e.NewValue, SystemSettings.NFI) * 1000 / tmpObj.pixelPerMil;
                }
                tmpObj.DefineCutoutShape();
            }
        }

        /// <summary>
        /// Stops the move started on mouse down, then turns the resting position into one end of
        /// the range, depending on which toggle is checked. With Start checked it becomes begin,
        /// and end is pushed out to it if it was passed. With Stop checked it becomes end, and
        /// begin is pulled back if it was passed. Example: begin 1.0, length 0.5, Start checked,
        /// resting at 1.8: begin and end are both 1.8, so ScanHeight becomes 0.
        /// </summary>
        private void btnUpDown_MouseUp(object sender, RoutedEventArgs e)
        {
            double curPos = 0.0;
            // Computed before the abort from the stored range, so it holds the end as it was
            // before this move.
            double endPos = this.remoteSettings.beginPos + this.remoteSettings.scanLength;
            this.activeRemote.mAbort(this.hOpt);

            System.Threading.Monitor.Enter(this);
            try
            {
                System.Threading.Thread.Sleep(30);
                curPos = GetCurrentPosition();

                if (btnStart.IsChecked == true)
                {
                    this.remoteSettings.beginPos = curPos;
                    this.activeRemote.mDefScanBegPos(this.hOpt);

                    if (curPos > endPos)
                    {
                        endPos = curPos;
                        this.activeRemote.mDefScanEndPos(this.hOpt);
                    }
                }
                else if (btnStop.IsChecked == true)
                {
                    endPos = curPos;
                    this.activeRemote.mDefScanEndPos(this.hOpt);
                    if (curPos < this.remoteSettings.beginPos)
                    {
                        this.remoteSettings.beginPos = curPos;
                        this.activeRemote.mDefScanBegPos(this.hOpt);
                    }
                }

                // Skipped when either value is Double.MaxValue, which GetCurrentPosition returns
                // when no metrics arrive.
                if ((this.remoteSettings.beginPos != Double.MaxValue) && (endPos != Double.MaxValue))
                {
                    // StartPos comes before ScanHeight, because the ScanHeight setter measures
                    // from BEGIN.
                    this.StartPos = (this.remoteSettings.beginPos - this.remoteSettings.laserOffset);
                    this.ScanHeight = endPos - this.remoteSettings.beginPos;
                    remoteSettings.scanLength = this.ScanHeight;
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Starts a move toward one travel end while the button is held: up calls mMovBOT and down
        /// calls mMovEOT. It locks on this panel, as btnUpDown_MouseUp does.
        /// </summary>
        private void btnUpDown_MouseDown(object sender, RoutedEventArgs e)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                ResumeFromStandBy();
                if (btnUp == sender)
                {
                    activeRemote.mMovBOT(hOpt);
                }
                else if (btnDown == sender)
                {

                    activeRemote.mMovEOT(hOpt);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// With Ctrl held, the current position becomes laserOffset and the marks are redrawn
        /// against it, keeping the stored begin and length. Otherwise it sends mMovNegLmt with
        /// m_bAck set for that one command.
        /// </summary>
        private void btnBot_Click(object sender, RoutedEventArgs e)
        {
            ResumeFromStandBy();
            // Set Laser Offset
            if (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                this.remoteSettings.laserOffset = GetCurrentPosition();
                this.StartPos = this.remoteSettings.beginPos - this.remoteSettings.laserOffset;
                this.ScanHeight = remoteSettings.scanLength;
            }
            else
            {
                this.hOpt.m_bAck = true;
                activeRemote.mMovNegLmt(hOpt);
                this.hOpt.m_bAck = false;
            }
        }

        /// <summary>
        /// Makes END the selected mark and moves the carriage to it. After the toggle logic, Stop
        /// is always checked and Start unchecked, whether the call came from a click or from
        /// CanvasControl_PreviewMouseUp with null arguments.
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            ResumeFromStandBy();
            if (this.btnStop.IsChecked == true)
            {
                btnStart.IsChecked = false;
            }
            else
            {
                btnStop.IsChecked = true;
                btnStart.IsChecked = false;
            }

            activeRemote.mMovAbs(remoteSettings.beginPos + remoteSettings.scanLength, 6, hOpt);
        }

        /// <summary>
        /// Makes BEGIN the selected mark and moves the carriage to it. After the toggle logic,
        /// Start is always checked and Stop unchecked.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            ResumeFromStandBy();
            if (this.btnStart.IsChecked == true)
            {
                btnStop.IsChecked = false;
            }
            else
            {
                btnStop.IsChecked = false;
                btnStart.IsChecked = true;
            }
			
            activeRemote.mMovAbs(remoteSettings.beginPos, 6, hOpt);
        }

        /// <summary>
        /// Ticks arrive only while the timer runs, and the StandBy setter stops it in standby, so
        /// time spent in standby is not counted.
        /// </summary>
        private void standbyTimer_Tick(object sender, EventArgs e)
        {
            // activate standby mode after 2 min of inactivity
            if (++this.standbyCount >= 120)
            {
                this.StandBy = true;
            }
        }

        /// <summary>
        /// Closes the debounce window opened by activeRemote_StartBtnEvent; stopping the timer here
        /// makes it fire once.
        /// </summary>
        private void debounceTimer_Tick(object sender, EventArgs e)
        {
            this.debouncePeriodElapsed = true;
            this.debounceTimer.Stop();
        }

        /// <summary>
        /// Completion from any subscribed device raises the panel's completion event.
        /// </summary>
        private void activeRemote_NotifyScanFinished(object hSender)
        {
            OnScanCompleted(null);
        }

        private void activeRemote_ScanInt16Event(UInt16[] hByte, int scanNum, byte scanDir)
        {
            // Dump first two scans because they may have artifacts caused by the Apodizer
            if (scanNum >= 2)
            {
                OnScanReceived(hByte, scanNum, scanDir);
            }

            // In a static scan every event counts toward the countdown, including the ones not
            // forwarded above; at zero the static scan is switched off with 0.
            if (isStaticScan == true)
            {
                if ((--this.numScansToAcquire) == 0)
                {
                    this.isStaticScan = false;
                    activeRemote.mBegStaticScan(hOpt, (short)0);
                }
            }
        }

        /// <summary>
        /// Handles the start button of any subscribed device and ignores presses inside the 750 ms
        /// debounce window. A press from a device other than activeRemote switches to it: controls
        /// are disabled, the old device goes into standby, activeRemote is replaced, controls are
        /// re-enabled and the new device is woken. This order sends each StandBy laser command to
        /// the right unit. A press from the active device is reported as a plain trigger.
        /// </summary>
        private void activeRemote_StartBtnEvent(Object source, EventArgs e)
        {
            // Locks on the sending device, so presses from one device are handled one at a time.
            System.Threading.Monitor.Enter(source);

            try
            {
                TruRemoteControl theSource = source as TruRemoteControl;

                if (this.debouncePeriodElapsed == true)
                {
                    this.debouncePeriodElapsed = false;
                    this.debounceTimer.Start();

                    if (theSource.Equals(activeRemote) == false)
                    {
                        OnInternalDeviceAction(ActionType.DisableAll);
                        this.StandBy = true;
                        this.activeRemote = theSource;
                        OnInternalDeviceAction(ActionType.EnableAll);
                        this.StandBy = false;

                        OnStartButton(this, StartButtonEvent.InternalRemoteSwitch);
                    }
                    else
                    {
                        OnStartButton(this, StartButtonEvent.Trigger);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(source);
            }
        }

        /// <summary>
        /// Only removal is handled: the unit is marked disconnected, which stops the config
        /// transfers that check isUnitConnected, and listeners are notified. Other messages are
        /// ignored.
        /// </summary>
        private void TruRemoteControl_PlugNPlayEvent(Object device, DeviceMessage eventType)
        {
            if (eventType == DeviceMessage.Removed)
            {
                this.isUnitConnected = false;
                OnDeviceChanged(eventType);
            }
        }

        #endregion

        #region Empty Event Handlers

        private void activeRemote_ScanByteEvent(Object source, byte[] hByte, int scanNum)
        {
        }

        private void activeRemote_NotifyMessageEvent(Object source, String message)
        {
        }
        #endregion
    }

}
