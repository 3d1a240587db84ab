/*
 * Draws grid and polygon overlays on the camera canvas, starts and stops scans, and runs the
 * verification threads that hand settings to tcObj, collect grades, build reports and pass results
 * back to the UI. All drawing maps a source point to the panel the same way: subtract an offset,
 * multiply by gridScale, then add centerCameraPanelPoint. StartScan switches between live view,
 * starting the decode thread and aborting it, based on whether decodeThread is alive and on the
 * current button text. The multi-area thread holds threadSyncVariable for its whole run and
 * restores the working directory when it ends. InitClassVariables must run first, because it
 * creates the settings objects, arrays, timers, palette and interop delegates that the other
 * members use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using TruCheckCoreManaged;
using Point = System.Windows.Point;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Pen = System.Windows.Media.Pen;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace TruCheckUSB
{
    public partial class ZendaNor : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Draws one line per row and one per column, each from the center of its first cell to the
        /// center of its last. The end row and column are exclusive, so startRow 0 and endRow 4
        /// give four horizontal lines. Empty ranges draw nothing.
        /// </summary>
        void DrawAreaGrid(int startRow, int endRow, int startCol, int endCol, int areaIndex, double offsetX, double offsetY, DrawingContext dc)
        {
            Point startPoint = new Point();
            Point endPoint = new Point();
            double py1, px1, py2, px2;
            // The predefined WPF brushes are frozen and would throw if their Opacity were changed,
            // so a clone is made first.
            Brush b = System.Windows.Media.Brushes.Yellow.Clone();
            b.Opacity = 0.75;

            // Each row line runs from the center of cell (row, startCol) to the center of cell
            // (row, endCol - 1).
            for (int row = startRow; row < endRow; row++)
            {
                py1 = tcObj.GetCenterYDir(areaIndex, 0, row, startCol);
                px1 = tcObj.GetCenterXDir(areaIndex, 0, row, startCol);
                py2 = tcObj.GetCenterYDir(areaIndex, 0, row, endCol - 1);
                px2 = tcObj.GetCenterXDir(areaIndex, 0, row, endCol - 1);

                // Maps to panel coordinates. For example, px1 = 120, offsetX = 100, gridScale = 2
                // and center X = 300 give (20 * 2) + 300 = 340.
                startPoint.X = ((px1 - offsetX) * gridScale) + centerCameraPanelPoint.X;
                startPoint.Y = ((py1 - offsetY) * gridScale) + centerCameraPanelPoint.Y;
                endPoint.X = ((px2 - offsetX) * gridScale) + centerCameraPanelPoint.X;
                endPoint.Y = ((py2 - offsetY) * gridScale) + centerCameraPanelPoint.Y;

                dc.DrawLine(new Pen(b, 1), startPoint, endPoint);
            }

            // Each column line runs from (startRow, col) to (endRow - 1, col), with the same
            // mapping as the row lines.
            for (int col = startCol; col < endCol; col++)
            {
                py1 = tcObj.GetCenterYDir(areaIndex, 0, startRow, col);
                px1 = tcObj.GetCenterXDir(areaIndex, 0, startRow, col);
                py2 = tcObj.GetCenterYDir(areaIndex, 0, endRow - 1, col);
                px2 = tcObj.GetCenterXDir(areaIndex, 0, endRow - 1, col);

                startPoint.X = ((px1 - offsetX) * gridScale) + centerCameraPanelPoint.X;
                startPoint.Y = ((py1 - offsetY) * gridScale) + centerCameraPanelPoint.Y;
                endPoint.X = ((px2 - offsetX) * gridScale) + centerCameraPanelPoint.X;
                endPoint.Y = ((py2 - offsetY) * gridScale) + centerCameraPanelPoint.Y;

                dc.DrawLine(new Pen(b, 1), startPoint, endPoint);
            }
        }

        /// <summary>
        /// Draws a region's outline one edge at a time, using each edge's own color. The mapping
        /// uses the fields currentOffsetX and currentOffsetY, not passed-in offsets. Vertex 0 is
        /// read even when the count is 0 or 1, in which case nothing is drawn.
        /// </summary>
        void DrawPolygon(DrawingContext dc, int areaIndex, int regionNumber)
        {
            var vertexCount = tcObj.GetRegionVertexCount(areaIndex, regionNumber);
            double previousVertexX = tcObj.GetRegionXDir(areaIndex, regionNumber, 0);
            double previousVertexY = tcObj.GetRegionYDir(areaIndex, regionNumber, 0);
            double firstVertexX = previousVertexX;
            double firstVertexY = previousVertexY;
            if (vertexCount > 1)
            {
                for (int i = 1; i < vertexCount; i++)
                {
                    double currentVertexX = tcObj.GetRegionXDir(areaIndex, regionNumber, i);
                    double currentVertexY = tcObj.GetRegionYDir(areaIndex, regionNumber, i);
                    // Edge i - 1 joins vertex i - 1 to vertex i. In the switch, 0x02 gives green,
                    // 0x0e gives yellow, 0x04 gives red, and any other value gives a transparent
                    // pen, so that edge is drawn but cannot be seen.
                    byte edgeColor = tcObj.GetRegionEdgeColor(areaIndex, regionNumber, i - 1);
                    Brush b;
                    switch (edgeColor)
                    {
                        case 0x02:
                            b = Brushes.Green;
                            break;
                        case 0x0e:
                            b = Brushes.Yellow;
                            break;
                        case 0x04:
                            b = Brushes.Red;
                            break;
                        default:
                            b = Brushes.Transparent;
                            break;
                    }
                    dc.DrawLine(new Pen(b, 1), new Point(((previousVertexX - currentOffsetX) * gridScale) + centerCameraPanelPoint.X, ((previousVertexY - currentOffsetY) * gridScale) + centerCameraPanelPoint.Y), new Point(((currentVertexX - currentOffsetX) * gridScale) + centerCameraPanelPoint.X, ((currentVertexY - currentOffsetY) * gridScale) + centerCameraPanelPoint.Y));

                    // The current vertex becomes the start of the next edge.
                    previousVertexX = currentVertexX;
                    previousVertexY = currentVertexY;
                }
                // A closing edge is added only for three or more vertices, because with two it
                // would retrace the single segment. For a triangle the loop draws edges 0-1 and
                // 1-2, and this block draws 2-0 using the color of edge index 2.
                if (vertexCount > 2)
                {
                    byte edgeColor = tcObj.GetRegionEdgeColor(areaIndex, regionNumber, vertexCount - 1);
                    Brush b;
                    switch (edgeColor)
                    {
                        case 0x02:
                            b = Brushes.Green;
                            break;
                        case 0x0e:
                            b = Brushes.Yellow;
                            break;
                        case 0x04:
                            b = Brushes.Red;
                            break;
                        default:
                            b = Brushes.Transparent;
                            break;
                    }
                    dc.DrawLine(new Pen(b, 1), new Point(((previousVertexX - currentOffsetX) * gridScale) + centerCameraPanelPoint.X, ((previousVertexY - currentOffsetY) * gridScale) + centerCameraPanelPoint.Y), new Point(((firstVertexX - currentOffsetX) * gridScale) + centerCameraPanelPoint.X, ((firstVertexY - currentOffsetY) * gridScale) + centerCameraPanelPoint.Y));
                }
            }
        }

        #region Public Methods
        /// <summary>
        /// Hides the grid canvas and also removes its children, so the next drawing starts from an
        /// empty canvas.
        /// </summary>
        public void ClearGridCanvas()
        {
            truCheckCamera.GridCanvas.Visibility = Visibility.Hidden;
            truCheckCamera.GridCanvas.Children.Clear();
        }
        /// <summary>
        /// Stores the caller's array itself. ThreadMultiScanCode later changes Top, Left, Width and
        /// Height on these same objects, so the caller sees the clamped values.
        /// </summary>
        public void SetSelectedAreas(SelectedAreaInfo[] areaInfo)
        {
            SelectedAreas = areaInfo;
        }
        public void SetCameraPanelImage()
        {
            truCheckCamera.SetPanelImage();
        }
        /// <summary>
        /// A toggle with four outcomes. If a decode is running, it is aborted. If the button reads
        /// "Resume", standby is cleared. If no laser, scan data or looping is active, live focus
        /// view starts. Otherwise a decode thread starts, once the focus check passes or the user
        /// overrides it.
        /// </summary>
        public void StartScan()
        {
            // Per-scan state is reset before any branch, so even a call that aborts starts from a
            // clean row and abort flag.
            imageRow = 0;
            abortScan = 0;
            keepGridHiddenAfterAnimationIsComplete = false;
            if (isReportOpen)
                isReportOpen = false;
            SetMirrorMode(systemSettings.mirrorMode);
            ImageRotation = systemSettings.ImageRotation;
            // decodeThread must already hold a Thread object, because IsAlive is read without a
            // null check.
            if (!decodeThread.IsAlive)
            {
                // When resuming, only the panel's standby flag is cleared; no live mode or decode
                // is started here.
                if (currentButtonText.Equals("Resume"))
                {
                    activeRemotePanel.StandBy = false;
                    return;
                }
                // In the idle state the control only enters live mode. The next call, with live
                // state set elsewhere, falls to the verify branch.
                if (!isLaserActive && !scanData && !looping)
                {
                    if (cameraPresent)                                                                     // if there is a camera
                    {
                        // Only the six remote types listed here are put into focus mode when live
                        // view starts.
                        if (truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.HX400 ||
                            truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.SPSS400 ||
                            truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.SPSL400 ||
                            truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.HL60 ||
                            truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.SPS400 ||
                            truCheckCamera.TypeOfRemote == TruCheckRemote.RemoteType.DMReader)
                            inFocusMode = true;                                                            // it is in focus mode and it should stay focused for camera remotes
                    }
                    // If no string resources are loaded, the literal English label is used.
                    ChangeScanMode(StringResources == null ? "Verify Code" : (String)StringResources["startBtnState1Text"]);
                    LiveMode(true);
                    truCheckCamera.SetCenter(systemSettings.pointerRow, systemSettings.pointerCol);
                    ClearCameraCanvas();
                    // With allowLoop set, the previous grid stays on screen during live view.
                    if (!allowLoop)
                        ClearGridCanvas();
                }
                else
                {
                    if (systemSettings.disableFlippingForResults && !InMultiMode)
                        this.LayoutTransform = new ScaleTransform(1, 1);
                    LiveMode(false);
                    // In laser mode the scan counter is reset and the completion event is cleared,
                    // so anything waiting on dataAcquireCompletedEvent blocks until new laser data
                    // arrives.
                    if (isLaserActive)
                    {
                        scanCount = 0;
                        tcObj.InitLaserNewDecode();
                        dataAcquireCompletedEvent.Reset();
                    }

                    bool verifyCode = false;
                    bool forceVerify = false;
                    // If the focus check fails and warnings are not suppressed, a dialog asks the
                    // user. A true result sets forceVerify. An exception from the dialog is
                    // swallowed, leaving forceVerify false, and suppressed warnings also leave it
                    // false.
                    if (CheckFocusOnVerify())
                    {
                        verifyCode = true;
                    }
                    else
                    {
                        forceVerify = false;
                        if (!tcObj.GetSettingSuppressFocusWarning())
                        {
                            try
                            {
                                MessageBoxCustom msgBx = new MessageBoxCustom();
                                forceVerify = msgBx.Show("The camera is out of focus. Please turn height adjustment wheel until the indicator spot falls in the circle indicated on screen. When focused, the circle will change from red to green.", "Focus Warning", "Verify Anyway", "Ok");
                            }
                            catch { }
                        }
                        // Without an override the control goes back to live focus mode and no
                        // decode thread is started.
                        if (!forceVerify)
                        {
                            inFocusMode = true;
                            LiveMode(true);
                        }
                        else
                        {
                            verifyCode = true;
                        }
                    }
                    if (verifyCode)
                    {
                        // Which thread body runs depends only on InMultiMode: ThreadScanCode for
                        // one symbol, ThreadMultiScanCode for the selected areas.
                        LiveMode(false);
                        if (!InMultiMode)
                            decodeThread = new Thread(new ThreadStart(ThreadScanCode));
                        else
                            decodeThread = new Thread(new ThreadStart(ThreadMultiScanCode));
                        // Records whether this verification is going ahead despite the focus
                        // warning.
                        SetFocusOverrideUsed(forceVerify);
                        decodeThread.Name = "Decode Thread";
                        decodeThread.IsBackground = true;
                        // The thread runs in a single-threaded apartment and takes the caller's
                        // culture and UI culture, so formatting and resource lookups on it match
                        // the calling thread.
                        decodeThread.SetApartmentState(ApartmentState.STA);
                        decodeThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                        decodeThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        decodeThread.Start();
                        // The button switches to its abort label, and a later call made while the
                        // thread is alive takes the abort branch below.
                        ChangeScanMode(StringResources == null ? "Abort Verification" : (String)StringResources["startBtnState2Text"]);
                    }
                }
            }
            else
            {
                // After aborting, the button goes back to the text captured at initialization.
                AbortScan();
                ChangeScanMode(initialButtonText);
            }
        }
        /// <summary>
        /// A case-sensitive ordinal comparison; a null argument throws NullReferenceException.
        /// </summary>
        public bool VerifyAdvancedPassword(string pass)
        {
            return pass.Equals(systemSettings.advPass);
        }
        public bool VerifyUserPassword(string pass)
        {
            return pass.Equals(systemSettings.userPass);
        }
        /// <summary>
        /// Does nothing when no decode thread exists or it has already ended. Otherwise it waits up
        /// to 10,000 ms, and Join returns true only if the thread finished within that time.
        /// </summary>
        public void WaitTillScanDone()
        {
            if (decodeThread != null && decodeThread.IsAlive)
            {
                if (decodeThread.Join(10000))
                    AbortScan();
            }
        }
        /// <summary>
        /// Resets the layout transform to an identity scale only when flipping is disabled;
        /// otherwise the current transform is left as it is.
        /// </summary>
        public void FlipForResults()
        {
            if (systemSettings.disableFlippingForResults)
                this.LayoutTransform = new ScaleTransform(1, 1);
        }
        /// <summary>
        /// An out-of-range lighting index falls back to entry 0. With 19 entries, index 19 reads
        /// dpmCalSettings[0].
        /// </summary>
        public double GetShutterTime()
        {
            if (dpmCalSettings.Length > (short)systemSettings.lastSelectedLights)
                return dpmCalSettings[(short)systemSettings.lastSelectedLights].shutter;
            else
                return dpmCalSettings[0].shutter;
        }
        /// <summary>
        /// Any nonzero byte from Decoded2D counts as decoded.
        /// </summary>
        public bool Is2DSymbolDecoded()
        {
            bool returnValue;
            byte resultOfDecode = tcObj.Decoded2D();
            if (resultOfDecode == 0)
                returnValue = false;
            else
                returnValue = true;
            return returnValue;
        }
        public bool IsGS1HIBC()
        {
            return (tcObj.IsGS1HIBC());
        }
        /// <summary>
        /// SelectedAreas starts as null in InitClassVariables, so SetSelectedAreas must be called
        /// before this.
        /// </summary>
        public int GetNumRegions()
        {
            return SelectedAreas.Length;
        }
        #endregion
        /// <summary>
        /// Stores the area index and reports progress as (current area, total areas) to
        /// OnScanProcess subscribers.
        /// </summary>
        void tcObj_OnMultiVerifyProcessUpdate(int currentArea)
        {
            currentSymbolIndex = currentArea;
            if (OnScanProcess != null)
                OnScanProcess(currentArea,SelectedAreas.Length);
        }
        /// <summary>
        /// The multi-area verify thread. It clears earlier results, clamps each area to the image,
        /// verifies either area by area with light cycling or all areas in one call, then builds
        /// the XML, PDF and HTML reports, sends results to the UI and saves reports when enabled.
        /// </summary>
        void ThreadMultiScanCode()
        {
            try
            {
                if (report != null)
                {
                    report.ClearResults();
                }
                ClearListOverrideReportNodes();
                ClearListRemoveReportNodes();
                ChangeWorkingDirectory(workingDir);
                // Tells tcObj that a multi-symbol verification is in progress.
                tcObj.SetIsMultiMode(1);

                if (SaveDebugBeforeVerify)
                    SaveDebugInfo();

                // Held until the finally block, which releases it along with restoring the working
                // directory, even when the thread is aborted.
                Monitor.Enter(threadSyncVariable);

                // Reports area 0 of N before any work, so the progress display starts at the
                // beginning.
                tcObj_OnMultiVerifyProcessUpdate(0);
                codeScale = 1F;
                tcObj.SetLinearScanLineSlope(0);
                ClearCameraCanvas();
                decodeResults.resultValid = false;
                DateTime dt = DateTime.Now;
                // Uses two-digit years and underscores between the time fields, with invariant
                // culture so the text does not depend on the user's locale.
                verificationDateTime = dt.ToString("yy-MM-dd HH_mm_ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // A value of -1 means the whole image along that axis; otherwise the size is
                // clipped to the image edge. Left = 600 and Width = 100 on a 640-wide image give
                // Width = 40. Top and Left are fixed first, so a -1 Left counts as 0 in the width
                // check.
                foreach(SelectedAreaInfo s in SelectedAreas)
                {
                    if (s.Top == -1)
                        s.Top = 0;
                    if (s.Left == -1)
                        s.Left = 0;
                    if (s.Width == -1)
                        s.Width = (int)ImageWidth;
                    else if (s.Left + s.Width > ImageWidth)
                        s.Width = (int)ImageWidth - s.Left;
                    if(s.Height == -1)
                        s.Height = (int)ImageHeight;
                    else if(s.Top + s.Height > ImageHeight)
                        s.Height = (int)ImageHeight - s.Top;
                    // Each area's own settings are refreshed from the global systemSettings before
                    // verification.
                    tcObj.UpdateAreaActiveContextFromActiveContext(systemSettings, s.Settings);
                }
                tcObj.SetSerialNumber(activeRemotePanel.RemoteConfig.Serial);
                tcObj.SetSoftwareVersion("3.03.74");
                tcObj.SetUserInfo(userInfo.UserName, userInfo.CompanyName, userInfo.LogoImageURL, userInfo.BatchNumber, userInfo.JobNumber, userInfo.ProductName);
                tcObj.SetLastCalibrationDate(GetLastCalDate());
                SetLighting(systemSettings.lastSelectedLights);
                // This bound check protects the dpmCalSettings index used in the
                // VerifyMultipleSymbols call below.
                if (dpmCalSettings.Length <= (short)systemSettings.lastSelectedLights)                  // If the dpm calibration settings array is smaller than the selected lights
                  systemSettings.lastSelectedLights = 0;

                // The printIsoAim option selects the per-area two-pass cycle instead of the single
                // batch verification call.
                if (systemSettings.printIsoAim)                                                         // If the option to print Isoaim is selected
                  CycleLightsAreaVerify();                                                              // Initial area verification for cycle lights
                else
                {
                  tcObj.VerifyMultipleSymbols(SelectedAreas, (byte)systemSettings.lastSelectedLights, dt, dpmCalSettings[(short)systemSettings.lastSelectedLights].shutter, systemSettings.currentMode, (sbyte)useSimpleReport);
                }

                  #region Print SRP
                  // Loads report.xml from the working directory set at the start of the thread,
                  // adds one SRP bitmap per area using that area's preferred scan, and writes the
                  // file back.
                  if (systemSettings.printSrp)                                                           // If the option to print SRP is selected
                  {
                    XmlDocument newXml = new XmlDocument();                                              // Create new Xml Document
                    newXml.Load("report.xml");                                                           // Load report.xml
                    for (int x = 0; x < SelectedAreas.Length; x++)                                       // For each selected area
                    {
                      SRPAreaPropertiesManaged areaPropInfo = tcObj.GetAreaProperties(x);                // Get area properties
                      AddSRPBitmapToXML(newXml, x, areaPropInfo.preferedScan);                           // Add SRP bitmap in XML
                    }
                    newXml.Save("report.xml");                                                           // Save the new file as report.xml
                  }
                  #endregion

                  #region Finalize Report MultiMode
                  // Batch handling and XML preparation run before the PDFs and HTML are created.
                  // The argument true marks multi-area mode, and only this path also creates a
                  // summary PDF.
                  BatchNumberHandler();
                  PrepareReportXML(true);
                  CreateReportPDF("XSLreport.pdf");
                  CreateSummaryPDF("XSLsummary.pdf");
                  CreateReportHTML("HTMLreport.html");
                  #endregion

                  #region Pass Results To UI
                  // A 1D active context gives mode 1; every other context gives 2.
                  if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
                    successDecodedMode = 1;
                  else
                    successDecodedMode = 2;
                  SetupAndSendResultsToUI(systemSettings.currentMode, successDecodedMode);
                  ChangeScanMode(initialButtonText);
                  // PdfRendered is raised only when the report is ready and there is at least one
                  // subscriber.
                  if (ReportReady() && PdfRendered != null)
                    PdfRendered();
                  #endregion

                  #region Save Report
                  // With saveReport on and the path still "Not Set", an error is shown instead of
                  // saving. With only pdfAppendMode on, the report is serialized regardless of the
                  // path.
                  if (systemSettings.saveReport || systemSettings.pdfAppendMode)
                  {
                    if (systemSettings.saveReport && systemSettings.reportPath.Equals("Not Set"))
                      ShowMessageBox("Please set the path to save reports to from \"Options . Settings . Save Report Path\"", "Report Path not set", MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                      SerializeReport(decodeResults.symbology, decodeResults.decodedData, tcObj.GetIsVerifyValid());
                  }
                  if (systemSettings.saveSummaryReport || systemSettings.pdfSummaryAppendMode)
                  {
                    if (systemSettings.saveSummaryReport && systemSettings.reportSummaryPath.Equals("Not Set"))
                      ShowMessageBox("Please set the path to save reports to from \"Options . Settings . Save Report Path\"", "Report Path not set", MessageBoxButton.OK, MessageBoxImage.Error);
                    else
                      SerializeSummaryReport();
                  }
                  #endregion
                  #region SystemPixDimmed
                  // A nonzero flag means pixel dimensions were set during this run. The context
                  // and the remote's configuration are saved, then the flag is cleared so the next
                  // run does not repeat this.
                  if (tcObj.GetSystemPixDimmed() != 0)
                  {
                    UpdateActiveContextFromCSS(systemSettings);
                    activeRemotePanel.SaveRemoteConfig();
                    ShowMessageBox("Successfully set Pixels/Mil\nPlease calibrate remote using\nOptions.Calibrate Remote", "Calibration Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                    tcObj.SetSystemPixDimmed(0);
                  }
                  #endregion
                // Temporary report files are removed. File.Delete does not throw for a missing
                // file, so only real failures such as access errors reach the message box.
                try
                {
                    File.Delete("report.jpeg");
                    File.Delete("report.html");
                }
                catch (Exception ex)
                {
                    ShowMessageBox("An exception has been raised when deleting report.jpeg:\n" + ex.Message, "JPEG Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (ThreadAbortException) { }
            finally
            {
                // Runs on success, on a ThreadAbortException and on any other exception, so the
                // lock and the working directory are always released here.
                RestoreWorkingDirectory();
                Monitor.Exit(threadSyncVariable);
            }
        }
        /// <summary>
        /// Verifies each selected area twice, first without DPM grading and then with it, using
        /// each area's own lighting. The report slots are sized for two results per area before the
        /// loop, and the report is finalized after the last area.
        /// </summary>
        void CycleLightsAreaVerify()
        {
        bestGrade = 0;
        bestGradeIndex = 0;
        DateTime dt = DateTime.Now;
          verificationDateTime = dt.ToString("yy-MM-dd HH_mm_ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
          tcObj.ClearImageList();
          tcObj.SetVerifyDateAndTime(dt);
          tcObj.InitReport();
          // Two decode-info slots per area, one for each pass.
          tcObj.ResetSymbolDecodeInfoList(SelectedAreas.Length * 2);
          tcObj.InitReportFilesWrap();
          tcObj.InitSRP(SelectedAreas.Length, SelectedAreas.Length);
          for (int i = 0; i < SelectedAreas.Length; i++)
          {
            int codeTop = SelectedAreas[i].Top;
            int codeLeft = SelectedAreas[i].Left;
            int codeHeight = SelectedAreas[i].Height;
            int codeWidth = SelectedAreas[i].Width;
            // Rounds the width up to the next multiple of 4. 10 becomes 12, and a width already
            // divisible by 4, such as 12, still grows by 4 to 16.
            codeWidth += (4 - (codeWidth % 4));
            // Right and bottom are the left and top edges plus the size.
            int codeRight = codeLeft + codeWidth;
            int codeBottom = codeTop + codeHeight;
            tcObj.SetVerificationSymbolId(i);
            for (int passNumber = 0; passNumber < 2; passNumber++)
            {
              if (passNumber == 0)
                SelectedAreas[i].Settings.enableDpmGrade = false;
              else
                SelectedAreas[i].Settings.enableDpmGrade = true;
              // The area's settings, with the DPM flag for this pass, are pushed to tcObj before
              // the area's light is selected.
              UpdateCSSFromActiveContext(SelectedAreas[i].Settings);
              var selectedLight = SelectedAreas[i].Settings.lastSelectedLights;
              SetLighting(selectedLight);
              tcObj.VerifyMultiCycleSymbols(SelectedAreas[i], SelectedAreas[i].Settings, i, passNumber, codeTop, codeBottom, codeLeft, codeRight, codeWidth, codeHeight,
                (byte)selectedLight, systemSettings.currentMode, (sbyte)useSimpleReport);
            }
            // Raises progress for area i after both of its passes are done.
            tcObj.UpdateOnMultiVerificationProcess(i);
          }
          tcObj.FinilizeReport();
        }
        /// <summary>
        /// Verifies the camera's current code area once for each selected cycle light, keeping the
        /// best grade and its position. The loop can stop early on a 1D decode in mode 3, or on a
        /// passing grade when that option is on, and it ends with a single-area report.
        /// </summary>
        void CycleLightsScanCode(int areaIdx)
        {
            int tmpIt, buf = 0;
            short passingGrade;
            #region Get Passing Grade
            // Turns the pass-grade text into a numeric threshold from 1 to 4. Any unrecognized
            // text gives 2, the same as "1.5 (C)".
            if (systemSettings.passGrade.Equals("3.5 (A)"))
                passingGrade = 4;
            else if (systemSettings.passGrade.Equals("2.5 (B)"))
                passingGrade = 3;
            else if (systemSettings.passGrade.Equals("1.5 (C)"))
                passingGrade = 2;
            else if (systemSettings.passGrade.Equals("0.5 (D)"))
                passingGrade = 1;
            else
                passingGrade = 2;
            #endregion

            bestGrade = 0;
            bestGradeIndex = 0;
            short grade;
            // Clamps the camera's code rectangle to the image. A codeRight of 700 on a 640-wide
            // image becomes 639, and negative top or left values become 0.
            int codeTop = truCheckCamera.CodeTop;
            int codeLeft = truCheckCamera.CodeLeft;
            int codeRight = truCheckCamera.CodeRight;
            int codeBottom = truCheckCamera.CodeBottom;

            if (codeTop < 0)
                codeTop = 0;
            if (codeLeft < 0)
                codeLeft = 0;
            if (codeBottom < 0 || codeBottom > imageHeight)
                codeBottom = (int)imageHeight - 1;
            if (codeRight < 0 || codeRight > imageWidth)
                codeRight = (int)imageWidth - 1;

            //ROI Left and Width
            SRPControl.AreaLeft = codeLeft;
            // The SRP area spans from the clamped left edge to the clamped right edge.
            SRPControl.AreaWidth = codeRight - codeLeft;

            codeScale = 1F;
            tcObj.SetLinearScanLineSlope(0);
            decodeResults.resultValid = false;

            //Set of documentation data to be passed to document
            DateTime dt = DateTime.Now;
            verificationDateTime = dt.ToString("yy-MM-dd HH_mm_ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            tcObj.SetSerialNumber(activeRemotePanel.RemoteConfig.Serial);

            tcObj.SetSoftwareVersion("3.03.74");
            tcObj.SetUserInfo(userInfo.UserName, userInfo.CompanyName, userInfo.LogoImageURL, userInfo.BatchNumber, userInfo.JobNumber, userInfo.ProductName);
            tcObj.SetVerifyDateAndTime(dt);
            tcObj.SetLastCalibrationDate(GetLastCalDate());

                tcObj.InitReport();
                // One decode-info slot for each cycle-light index, not for each light actually
                // used.
                tcObj.ResetSymbolDecodeInfoList(selectedCycleLights.Length);
                tcObj.InitReportFilesWrap();
                tcObj.InitSRP(1, 1);//Added For SRP
            tmpIt = 0;
            // Only entries equal to 1 are verified. InitClassVariables fills the array with -1,
            // meaning not selected.
            for (int i = 0; i < selectedCycleLights.Length; i++)
            {
                SelectedLighting cycleLight;
                if (selectedCycleLights[i] == 1)
                {
                    #region Setup DPM and Specular Grade Var
                    // DPM grading is on for indices 1, 9 to 16, and 18. Because && binds tighter
                    // than ||, the middle test is read as (i > 8 && i <= 16).
                    if (i == 1 || i > 8 && i <= 16 || i == 18)
                        systemSettings.enableDpmGrade = true;
                    else
                        systemSettings.enableDpmGrade = false;
                    UpdateCSSFromActiveContext(systemSettings);
                    // Specular mode is turned on only for index 17 and reset to 0 for every other
                    // index.
                    if (i == 17)
                        tcObj.SetSettingSpecularMode(1);
                    else
                        tcObj.SetSettingSpecularMode(0);
                    #endregion

                    #region Setup Light Value
                    // Converts the index to a light. With DPM on: 1 gives DPM, 18 gives
                    // TopSpecular, and 9 to 16 give i - 8, so 10 gives value 2. Without DPM: 2 to
                    // 8 give i - 1, so 3 also gives value 2; 17 gives TopSpecular; and any other
                    // index is cast as it is.
                    if (systemSettings.enableDpmGrade)
                    {
                        if (i == 1)
                            cycleLight = SelectedLighting.DPM;
                        else if (i == 18)
                            cycleLight = SelectedLighting.TopSpecular;
                        else
                            cycleLight = (SelectedLighting)(i - 8);
                    }
                    else if (i > 1 && i < 9)
                        cycleLight = (SelectedLighting)(i - 1);
                    else if (i == 17)
                        cycleLight = SelectedLighting.TopSpecular;
                    else
                        cycleLight = (SelectedLighting)(i);
                    SetLighting(cycleLight);
                    #endregion
                    tcObj.VerifyCycleSymbols(systemSettings, areaIdx, i, codeTop, codeBottom, codeLeft, codeRight, (byte)cycleLight, systemSettings.currentMode);
                    // In mode 3 a 1D decode switches the context to 1D and ends the cycle at once,
                    // before this light's grade is recorded.
                    if (systemSettings.currentMode == 3)
                    {
                        if (tcObj.Decoded1D() == 1)
                        {
                            systemSettings.activeContext = SystemSettings.ContextType.Context1D;
                            break;
                        }
                    }
                    // A strict comparison keeps the earliest light among equal grades. tmpIt
                    // counts only verified lights, so with lights 2, 5 and 9 selected,
                    // bestGradeIndex is 0, 1 or 2, not the cycle index.
                    grade = tcObj.GetOverallNumericGrade();
                    if (grade > bestGrade)
                    {
                        bestGrade = grade;
                        bestGradeIndex = tmpIt;
                    }
                    tmpIt++;
                    // When option 1 is on, cycling stops at the first light whose grade reaches
                    // passingGrade.
                    if (cycleLightsOptions[1] == 1)
                    {
                        grade = tcObj.GetOverallNumericGrade();
                        if (grade >= passingGrade)
                            break;
                    }
                }
            }
            #region Finalize Report
            BatchNumberHandler();
            tcObj.FinilizeReport();
            #endregion
            #region Prepare Reports
            // The argument false marks single-area mode; this path creates no summary PDF.
            PrepareReportXML(false);
            CreateReportPDF("XSLreport.pdf");
            CreateReportHTML("HTMLreport.html");
            #endregion
            #region Results To UI
            if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
                successDecodedMode = 1;
            else
                successDecodedMode = 2;
            SetupAndSendResultsToUI(systemSettings.currentMode, successDecodedMode);
            #endregion
            ChangeScanMode(initialButtonText);
            if (ReportReady() && PdfRendered != null)
                PdfRendered();
            // Same rules as the multi-area thread: an unset path with saveReport on shows an
            // error, and pdfAppendMode alone saves regardless of the path.
            if (systemSettings.saveReport || systemSettings.pdfAppendMode)
            {
                if (systemSettings.saveReport && systemSettings.reportPath.Equals("Not Set"))
                    ShowMessageBox("Please set the path to save reports to from \"Options . Settings . Save Report Path\"", "Report Path not set", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    SerializeReport(decodeResults.symbology, decodeResults.decodedData, tcObj.GetIsVerifyValid());
            }
            // Removes the temporary files that were used to build the report.
            try
            {
                File.Delete("report.jpeg");
                File.Delete("report.html");
            }
            catch (Exception ex)
            {
                ShowMessageBox("An exception has been raised when deleting report.jpeg:\n" + ex.Message, "JPEG Exception", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

  /// <summary>
  /// Initializes the report object before generating the summary PDF from it.
  /// </summary>
  void CreateSummaryPDF(string pdfFileName)
  {
    InitReport();
    report.GenerateSummaryPDF(pdfFileName);
  }
    /// <summary>
    /// Sets every field to its start value, gets the Windows user's display name, wires the camera
    /// and laser event handlers, timers and printer dialog, builds a greyscale palette, loads the
    /// logo, and registers the interop callback delegates before starting the calibration reminder.
    /// </summary>
    unsafe void InitClassVariables()
    {
      originX = 0;
      originY = 0;

      liveCount = 0;
      looping = false;
      calcSubV0 = false;
      InMultiMode = false;
      isReportOpen = false;
      isStripReport = false;
      // A chained assignment that sets all four flags to false.
      formatFileSystem = hwLog = allowLoop = reportInitialized = false;
      inFlatnessCorrection = false;
      SaveDebugBeforeVerify = false;
      InEmulatorMode = false;
      report = null;
      SelectedAreas = null;
      StringResources = null;
      stripPrinterName = null;
      imageOnPanel = ImageType.VIDEO_IMAGE;
      // Takes false, because reportInitialized was just cleared above.
      reportInitLock = reportInitialized;

      // StringResources was set to null a few lines above, so this always gives "Go Live" at this
      // point.
      initialButtonText = StringResources == null ? "Go Live" : (String)StringResources["startBtnState0Text"];
      currentButtonText = initialButtonText ;

      cycleLightsOptions = new short[3];
      // Nineteen cycle-light entries, all -1 (not selected) until the user's selection sets some
      // to 1.
      selectedCycleLights = new short[19];
      cycleLights = false;
      for (int i = 0; i < selectedCycleLights.Length; i++)
        selectedCycleLights[i] = -1;
      for (int i = 0; i < cycleLightsOptions.Length; i++)
        cycleLightsOptions[i] = 0;
      userInfo = new UserInfo();
      srpViewer = new SRPViewer(this);//Create SRP Window
      modulationGrid = new ModulationGrid(this);
      letterGrid = new LetterGrid(this);
      letterGrid2D = new LetterGrid2D(this);//For 2D grading
      xmlReport = new XmlDocument();

      retSettings = new SystemSettings();
      userSettings = new UserSettings();
      systemSettings = new SystemSettings();
      // One calibration slot for each of the 19 cycle-light indices.
      dpmCalSettings = new CalibrationSettings[19];
      // Starts unsignaled, so waiters block until data acquisition signals it.
      dataAcquireCompletedEvent = new ManualResetEvent(false);
      // Stored as a char and cast to sbyte when passed to the verify calls.
      useSimpleReport = '\0';
      dontTiltRSS = false;

      try
      {
        // When the machine name equals the user domain name, the account is looked up in the local
        // machine's store; otherwise it is looked up in the domain.
        if (Environment.MachineName.Equals(Environment.UserDomainName, StringComparison.InvariantCultureIgnoreCase))// Machine doesn't belong to domain
        {
          using (System.DirectoryServices.AccountManagement.PrincipalContext DC1 = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Machine))
          {
            System.DirectoryServices.AccountManagement.UserPrincipal UP = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(DC1, Environment.UserName);
            // Falls back to the login name when no display name is set. If the lookup finds no
            // account, reading DisplayName throws, and the catch below shows the message while
            // windowsUserName keeps its earlier value.
            if (UP.DisplayName != null)
              windowsUserName = UP.DisplayName;
            else
              windowsUserName = Environment.UserName;
          }
        }
        else
        {
          using (System.DirectoryServices.AccountManagement.PrincipalContext DC = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain))
          {
            System.DirectoryServices.AccountManagement.UserPrincipal UP = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(DC, Environment.UserName);
            if (UP.DisplayName != null)
              windowsUserName = UP.DisplayName;
            else
              windowsUserName = Environment.UserName;
          }
        }
      }
      catch (Exception dirEx)
      {
        ShowMessageBox(dirEx.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
      }

      truCheckCamera.Visibility = Visibility.Hidden;
      // Both remotes share the start-button and device-action handlers; only the laser remote gets
      // the scan and standby events.
      truCheckCamera.StartButton += new TruCheckRemote.StartButtonHandler(StartButtonHandler);
      truCheckCamera.InternalDeviceAction += new TruCheckRemote.InternalDeviceActionHandler(DeviceActionHandler);
      truCheckLaser.Visibility = Visibility.Hidden;
      truCheckLaser.StartButton += new TruCheckRemote.StartButtonHandler(StartButtonHandler);
      truCheckLaser.ScanReceived += new TruCheckRemote.ScanReceivedHandler(LaserScanDataReceivedHandler);
      truCheckLaser.ScanCompleted += new TruCheckRemote.ScanCompletedHandler(LaserScanCompletedHandler);
      truCheckLaser.StandbyStateChanged += new TruCheckRemote.StandbyStateHandler(LaserStandbyStateChangedHandler);
      truCheckLaser.InternalDeviceAction += new TruCheckRemote.InternalDeviceActionHandler(DeviceActionHandler);
      liveModeTimer = new System.Windows.Threading.DispatcherTimer();
      // The live-mode timer ticks every 100 ms. The calibration reminder below ticks every 30
      // minutes and is started only at the end of this method.
      liveModeTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
      liveModeTimer.Tick += new EventHandler(liveModeTimer_Tick);
      calRemindTimer = new System.Windows.Threading.DispatcherTimer();
      calRemindTimer.Interval = new TimeSpan(0, 0, 30, 0, 0);
      calRemindTimer.Tick += new EventHandler(calRemindTimer_Tick);
      resultPrinter = new PrintDocument();
      resultPrinter.PrintPage += new PrintPageEventHandler(resultPrinter_PrintPage);
      // The dialog is bound to resultPrinter, so the printer the user picks applies to the
      // PrintPage handler wired above.
      selectPrinterDialog = new System.Windows.Forms.PrintDialog();
      selectPrinterDialog.Document = resultPrinter;
      selectPrinterDialog.UseEXDialog = true;
      selectPrinterDialog.AllowSomePages = true;
      // ColorPalette has no public constructor, so the palette is taken from a temporary 1x1 8-bit
      // indexed bitmap. Each entry i is set to the grey (i, i, i), for example 128 becomes (128,
      // 128, 128).
      using (Bitmap tmpImg = new Bitmap(1, 1, PixelFormat.Format8bppIndexed))
      {
        greyScalePalette = tmpImg.Palette;
        for (int i = 0; i < greyScalePalette.Entries.Length; i++)
          greyScalePalette.Entries[i] = Color.FromArgb(i, i, i);
      }
      // Loads the logo from the assembly's embedded resources. The stream stays open because a
      // GDI+ Bitmap needs its source stream for as long as the bitmap exists.
      System.Windows.Resources.StreamResourceInfo sri = System.Windows.Application
              .GetResourceStream(new Uri("pack://application:,,,/ZendaNor;component/Resources/reportLogo.jpg"));
      logoImage = new Bitmap(sri.Stream);
      fillCircle = true;
      // Eleven callback delegates are assigned to InteropManager, and AllocGCHandles is called
      // only after the last one is set.
      InteropManager.fncClearGridDelegate = new FncClearGridDelegate(this.FncClearGrid);
      InteropManager.fncSetCodeAreaDelegate = new FncCodeAreaDelegate(this.FncSetCodeArea);
      InteropManager.fncDrawACircleDelegate = new FncDrawACircleDelegate(this.FncDrawACircle);
      InteropManager.fncPixelOnScreenDelegate = new FncPixelOnScreenDelegate(this.FncPixelOnScreen);
      InteropManager.fncSetCameraLightsDelegate = new FncSetCameraLightsDelegate(this.FncSetCameraLights);
      InteropManager.fncDrawSegmentLineDelegate = new FncDrawSegmentLineDelegate(this.FncDrawSegmentLine);
      InteropManager.fncSetVideoExposureDelegate = new FncSetVideoExposureDelegate(this.FncSetVideoExposure);
      InteropManager.fncSaveDebugInfoDelegate = new FncSaveDebugInfoDelegate(this.FncSaveDebugInfo);
      InteropManager.fncStoreImageUsedToDecodeDelegate = new FncStoreImageUsedToDecodeDelegate(this.FncStoreImageUsedToDecode);
      InteropManager.fncCaptureVideoImageDelegate = new FncCaptureVideoImageDelegate(this.FncCaptureVideoImage);
      InteropManager.fncCaptureShadeCorrectedImageDelegate = new FncCaptureShadeCorrectedImageDelegate(this.FncCaptureShadeCorrectedImage);
      InteropManager.AllocGCHandles();
      // The reminder timer starts only after every other field and handler is set.
      calRemindTimer.Start();
    }
  }
}
