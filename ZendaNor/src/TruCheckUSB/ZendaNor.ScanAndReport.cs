/*
 * Runs one verification scan and turns its results into report files, with small helpers that pass
 * scan-mode changes, messages and tab switches to the host through events. ThreadScanCode clears
 * the previous results and, when the laser is active, waits for acquisition to finish. It then
 * either hands the scan to the light-cycle path or verifies a single symbol through tcObj. After
 * that it adds the SRP image to report.xml, processes that XML, sends results to the UI and
 * renders PDF and HTML output through a Report object that is created lazily. CreateFileNameString
 * builds a report file name from configured components and, when the name is already taken, adds
 * the next free "(Scan n)" suffix. Work on shared state is serialized by threadSyncVariable,
 * laserImage and reportInitLock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Diagnostics;
using TruCheckCoreManaged;
using TruCheckUSB.TruCheckRemote;
using System.Drawing;
using System.Drawing.Imaging;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ZendaNor.xaml
    /// </summary>
    public partial class ZendaNor : UserControl
    {
        private void ClearCameraCanvas()
        {
            truCheckCamera.ClearCanvas();
        }

        /// <summary>
        /// Stores the new text in currentButtonText before raising OnScanModeChange, so the field
        /// is updated even when no handler is attached.
        /// </summary>
        private void ChangeScanMode(string nextScanMode)
        {
            currentButtonText = nextScanMode;
            if (OnScanModeChange != null)
                OnScanModeChange(this, nextScanMode);
        }

        /// <summary>
        /// Nothing is displayed here; the text goes to OnComponentMessage subscribers, who decide
        /// how to show it. With no subscriber the message is dropped.
        /// </summary>
        private void ShowMessageBox(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            if (OnComponentMessage != null)
                OnComponentMessage(text, caption, buttons, icon);
        }

        /// <summary>
        /// Tab changes are delegated through parameterless events, and each of the three switch
        /// methods does nothing when no handler is attached.
        /// </summary>
        public void SwitchToSRPTab()
        {
            if (SwitchToSRPTabEvent != null)
                SwitchToSRPTabEvent();
        }

        public void SwitchToAdvTab()
        {
            if (SwitchToAdvTabEvent != null)
                SwitchToAdvTabEvent();
        }

        public void SwitchToMainTab()
        {
            if (SwitchToMainTabEvent != null)
                SwitchToMainTabEvent();
        }

        /// <summary>
        /// Body of the verification thread. The stages run in order: reset, optional laser
        /// acquisition, then either a light cycle or a single verify. A single verify is followed
        /// by report XML, UI update, PDF and HTML generation, warnings, optional save and
        /// calibration follow-up. The finally block releases the lock and raises
        /// VerificationCompleted however the body exits.
        /// </summary>
        private void ThreadScanCode()
        {
            // Trace indent levels 1 to 3 nest the timing lines for the whole verify, report
            // generation and each output format.
            Trace.IndentLevel = 1;
            Trace.WriteLine("Starting ver (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
            Trace.Flush();
            try
            {
                // clear the previous results
                if (null != report)
                    report.ClearResults();
                // The override and remove node lists are cleared at the start of each scan, so
                // entries left from an earlier scan are not reapplied by PrepareReportXML.
                ClearListOverrideReportNodes();
                ClearListRemoveReportNodes();

                // Change the current working directory
                ChangeWorkingDirectory(workingDir);

                // instruct tccore to verify single symbol
                tcObj.SetIsMultiMode(0);

                // if the laser is on
                if (isLaserActive)
                {
                    // Camera mode is turned off in tcObj before the laser acquires data.
                    tcObj.SetSettingCamera(0);

                    // begin scan
                    if (systemSettings.scanLength == 0 || systemSettings.scanCount == 1)
                    {
                        // When scanLength is 0 or only one scan is wanted, the configured count is
                        // passed explicitly. Otherwise the parameterless overload is used.
                        truCheckLaser.BeginScan(systemSettings.scanCount);
                    }
                    else
                        truCheckLaser.BeginScan();

                    // wait to be notified the scan completed
                    dataAcquireCompletedEvent.WaitOne();

                    // After an abort, scanCount is zeroed, and that zero is what later reaches
                    // VerifySymbolWrap as its scan count.
                    if (abortScan != 0)
                        scanCount = 0;
                }

                // The lock is taken only after laser acquisition has finished and is held through
                // verification and report generation. It is released in the finally block.
                Monitor.Enter(threadSyncVariable);

                // When ISO aim pairs are requested, a light cycle is forced even if cycleLights
                // was off. The cycle starts from a clean selection with every slot at -1.
                if (systemSettings.printIsoAim) //printIsoAimPairs
                {
                    #region backupCycle

                    //For new cycle process
                    for (int index = 0; index < selectedCycleLights.Length; index++)
                    {
                        selectedCycleLights[index] = -1;
                    }
                    // Each lighting choice marks one or two slots with 1. For example, RED marks
                    // slots 2 and 9, and any unlisted lighting marks the same slots as Full.
                    switch (systemSettings.lastSelectedLights)
                    {
                        case SelectedLighting.Full:
                            selectedCycleLights[0] = 1;
                            selectedCycleLights[1] = 1;
                            break;
                        case SelectedLighting.RED:
                            selectedCycleLights[2] = 1;
                            selectedCycleLights[9] = 1;
                            break;
                        case SelectedLighting.Green:
                            selectedCycleLights[3] = 1;
                            selectedCycleLights[10] = 1;
                            break;
                        case SelectedLighting.WHITE:
                            selectedCycleLights[4] = 1;
                            selectedCycleLights[11] = 1;
                            break;
                        case SelectedLighting.IR:
                            selectedCycleLights[5] = 1;
                            selectedCycleLights[12] = 1;
                            break;
                        case SelectedLighting.UVLP:
                            selectedCycleLights[6] = 1;
                            selectedCycleLights[13] = 1;
                            break;
                        case SelectedLighting.UVBP:
                            selectedCycleLights[7] = 1;
                            selectedCycleLights[14] = 1;
                            break;
                        case SelectedLighting.UVSP:
                            selectedCycleLights[8] = 1;
                            selectedCycleLights[15] = 1;
                            break;
                        case SelectedLighting.Coax380:
                            selectedCycleLights[16] = 1;
                            break;
                        case SelectedLighting.Coax395:
                            selectedCycleLights[17] = 1;
                            selectedCycleLights[18] = 1;
                            break;
                        default:
                            //0 is full, dim red, and dim blue
                            selectedCycleLights[0] = 1;
                            selectedCycleLights[1] = 1;
                            break;
                    }

                    // Setting cycleLights here sends control into the cycle branch below instead
                    // of the single-symbol verify.
                    cycleLights = true;
                    //This forces the machine to exit the cycle
                    cycleLightsOptions[2] = 1;  // Add in lighting to the cycle
                    cycleLightsOptions[0] = 0; //Exit Cycle
                    cycleLightsOptions[1] = 0; //Do not re-do the report


                    #endregion backupCycle
                }

                // The cycle path does its own verification and reporting in CycleLightsScanCode,
                // so none of the single-symbol steps in the else branch run for it.
                if (cycleLights)
                {
                    CycleLightsScanCode(0);
                    // A cycle that was forced by printIsoAim is undone afterwards, so the next
                    // scan is not forced into a cycle unless the flag is still set.
                    if (systemSettings.printIsoAim) // Cycle reset
                    {
                        for (int index = 0; index < selectedCycleLights.Length; index++)
                        {
                            selectedCycleLights[index] = -1;
                        }

                        cycleLights = false;
                        cycleLightsOptions[2] = 0;  // Add in lighting to the cycle
                        cycleLightsOptions[0] = 0; //Exit Cycle
                        cycleLightsOptions[1] = 0; //Do not re-do the report
                    }
                }
                else
                {
                    //need to put AreaLeft and AreaWidth back to normal
                    SRPControl.AreaLeft = truCheckCamera.CodeLeft;
                    // The SRP area is taken from the camera's code rectangle. For example,
                    // CodeLeft 100 and CodeRight 350 give AreaLeft 100 and AreaWidth 250.
                    SRPControl.AreaWidth = truCheckCamera.CodeRight - truCheckCamera.CodeLeft;

                    codeScale = 1;
                    tcObj.SetLinearScanLineSlope(0);

                    DateTime currentScanDate = DateTime.Now;

                    // The result is marked invalid before verifying, so the previous scan's result
                    // is not treated as valid while this one is pending.
                    decodeResults.resultValid = false;

                    // capture the verification date/time in the desired format
                    verificationDateTime = currentScanDate.ToString(@"yy-MM-dd HH_mm_ss", DateTimeFormatInfo.InvariantInfo);

                    // The symbol bounds are copied once from the camera, and these copies are what
                    // VerifySymbolWrap receives.
                    int symbolTop, symbolLeft, symbolRight, symbolBottom;
                    symbolTop = truCheckCamera.CodeTop;
                    symbolLeft = truCheckCamera.CodeLeft;
                    symbolRight = truCheckCamera.CodeRight;
                    symbolBottom = truCheckCamera.CodeBottom;
                    // Serial number, software version, user details and calibration date are given
                    // to tcObj before VerifySymbolWrap runs.
                    tcObj.SetSerialNumber(activeRemotePanel.RemoteConfig.Serial);
                    tcObj.SetSoftwareVersion("3.03.74");
                    tcObj.SetUserInfo(userInfo.UserName, userInfo.CompanyName, userInfo.LogoImageURL, userInfo.BatchNumber, userInfo.JobNumber, userInfo.ProductName);
                    tcObj.SetLastCalibrationDate(GetLastCalDate());

                    // Only camera scans apply an exposure setting. The dpmCalSettings index comes
                    // from the lighting enum value.
                    if (!isLaserActive)
                    {
                        int index;
                        // Full and LEDTop use index 0. Values at or above Coax380 are doubled, and
                        // smaller values are shifted by one, so an enum value of 3 gives index 4.
                        if (systemSettings.lastSelectedLights == SelectedLighting.Full) //index 0
                            index = 0;
                        else if (systemSettings.lastSelectedLights == SelectedLighting.LEDTop) //index 0
                            index = 0;
                        else if ((int)systemSettings.lastSelectedLights >= (int)SelectedLighting.Coax380) //index 16 or 18
                            index = (int)systemSettings.lastSelectedLights * 2;
                        else //index 1-15
                            index = (int)systemSettings.lastSelectedLights + 1;
                        // An index past the end of dpmCalSettings falls back to entry 0 instead of
                        // throwing.
                        if (index >= dpmCalSettings.Length)
                            index = 0;
                        // The stored shutter value is applied through the remote panel, and the
                        // value SetExposureTime returns becomes the lumination gain.
                        tcObj.SetLuminationGain(activeRemotePanel.SetExposureTime(dpmCalSettings[index].shutter));
                    }

                    // verify 2d symbol
                    tcObj.VerifySymbolWrap(systemSettings, isLaserActive, (byte)systemSettings.lastSelectedLights, (uint)scanCount, symbolTop, symbolBottom, symbolLeft, symbolRight, currentScanDate, systemSettings.currentMode, (sbyte)useSimpleReport);

                    // BatchNumberHandler runs after verification and before PrepareReportXML reads
                    // the override and remove node lists.
                    BatchNumberHandler();

                    if (!isLaserActive)
                    {
                        // Bit 0x04 of the ECC200 result triggers the raw diagnostic image, drawn on
                        // the control's thread (it builds the camera panel's overlay).
                        if ((tcObj.ResultECC200() & 0x04) == 0x04)
                        {
                            this.Dispatcher.Invoke(new Action(() => ShowDiagnosticImage(ImageType.Image20Raw, true, 1, -1)));
                        }
                    }
                    else
                    {
                        // show the FenreLio Lite
                        Monitor.Enter(laserImage);
                        // The laser image is read under its own lock. The clone covers the full
                        // scan width and only the imageRow rows filled so far, and is skipped when
                        // no row exists.
                        if (imageRow >= 1)
                        {
                            // The clone is disposed as soon as the using block ends, right after
                            // it has been assigned to ScanImage.
                            Bitmap temp = laserImage.Clone(new Rectangle(0, 0, SAMPLES_PER_SCAN, imageRow), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            using (temp)
                                activeRemotePanel.ScanImage = temp;
                        }
                        Monitor.Exit(laserImage);
                    }

                    // add the srp bitmap to the xml
                    if (systemSettings.printSrp)
                    {
                        // The SRP image for area 0 is added to report.xml before PrepareReportXML
                        // processes that file, so the processed report can include it.
                        SRPAreaPropertiesManaged areaProperties = tcObj.GetAreaProperties(0);
                        AddSRPBitmapToXML("report.xml", 0, areaProperties.preferedScan);
                    }

                    Trace.IndentLevel = 2;
                    Trace.WriteLine("Starting rg  (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                    Trace.Flush();

                    // build the results xml
                    if (tcObj.Decoded1D() == 1)
                    {
                        successDecodedMode = 1;
                        systemSettings.activeContext = SystemSettings.ContextType.Context1D;
                    }
                    else if (tcObj.Decoded2D() == 1)
                    {
                        successDecodedMode = 2;
                        systemSettings.activeContext = SystemSettings.ContextType.Context2D;
                    }
                    else // decode failed, assume it's 2d if in 2d mode, else 1d
                    {
                        // When decoding fails, mode 3 forces the 2D context. Otherwise the
                        // existing activeContext decides the mode.
                        if (systemSettings.currentMode == 3)
                            systemSettings.activeContext = SystemSettings.ContextType.Context2D;
                        if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
                            successDecodedMode = 1;
                        else
                            successDecodedMode = 2;
                    }

                    // add replace report, or remove
                    PrepareReportXML(false);

                    // display the results in the ui
                    SetupAndSendResultsToUI(systemSettings.currentMode, successDecodedMode);

                    // reset the scanbutton text
                    ChangeScanMode(initialButtonText);

                    Trace.IndentLevel = 3;
                    Trace.WriteLine("Generating PDF report (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                    Trace.Flush();

                    // Both the PDF and the HTML call InitReport, so whichever runs first creates
                    // the Report object.
                    CreateReportPDF("XSLreport.pdf");

                    Trace.IndentLevel = 3;
                    Trace.WriteLine("Generating HTML report (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                    Trace.Flush();

                    CreateReportHTML("HTMLreport.html");

                    // PdfRendered is raised only when ReportReady returns true and a handler is
                    // attached.
                    if (ReportReady() && PdfRendered != null)
                    {
                        Trace.IndentLevel = 3;
                        Trace.WriteLine("Report generation complete. signaling UI.  (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                        Trace.Flush();

                        // signal the tab control to switch to the report tab when done
                        PdfRendered();
                    }

                    Trace.IndentLevel = 2;
                    Trace.WriteLine("Done rg  (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
                    Trace.Flush();

                    // check for tilted symbol
                    if (tcObj.GetTiltDegrees() != 0)
                    {
                        string msg = "Symbol tilted by " + Convert.ToString(tcObj.GetTiltDegrees()) + " degrees.\n"
                                 + "Symbol must be within 5 degrees of image axis.\n"
                                 + "Please correct orientation and verify symbol again.";
                        ShowMessageBox(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    // check to serialize the report
                    if (systemSettings.saveReport || systemSettings.pdfAppendMode)
                    {
                        // The literal "Not Set" marks an unconfigured report path. Saving is
                        // skipped in that case, but append mode alone still reaches
                        // SerializeReport.
                        if (systemSettings.saveReport && systemSettings.reportPath.Equals("Not Set"))
                        {
                            ShowMessageBox("Please set the path to save reports to from \"Options . Settings . Save Report Path\"", "Report Path not set", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            SerializeReport(decodeResults.symbology, decodeResults.decodedData, tcObj.GetIsVerifyValid());
                        }
                    }

                    // show calibration messages
                    if (tcObj.GetSystemPixDimmed() != 0)
                    {
                        UpdateActiveContextFromCSS(systemSettings);
                        activeRemotePanel.SaveRemoteConfig();
                        ShowMessageBox("Successfully set Pixels/Mil\nPlease calibrate remote using\nOptions.Calibrate Remote", "Calibration Successful", MessageBoxButton.OK, MessageBoxImage.Information);
                        tcObj.SetSystemPixDimmed(0);
                    }

                    // File.Delete does not throw for a missing file. Only errors such as a locked
                    // file or a denied path reach the catch block.
                    try
                    {
                        // delete the jpeg 
                        System.IO.File.Delete("report.jpeg");
                        System.IO.File.Delete("report.html");
                    }
                    catch (Exception ex)
                    {
                        ShowMessageBox("An exception has been raised when deleting report.jpeg:\n" + ex.Message, "JPEG Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                    // complete flatness correction
                    if (inFlatnessCorrection)
                    {
                        // Flatness correction is a one-shot mode and is switched off as soon as it
                        // is handled.
                        inFlatnessCorrection = false;

                        // Module-centre use is set to 1 for the 1D context and 2 for 2D. The saved
                        // shading state is then restored and written to the configuration.
                        if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
                            tcObj.SetSettingUseModCenters(0, 1);
                        else
                            tcObj.SetSettingUseModCenters(0, 2);

                        systemSettings.use_flatness_correction = shadingState;
                        activeRemotePanel.SaveRemoteConfig();
                        ShowMessageBox("Successfully completed advanced calibration", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                // The working directory is restored and the completion handler VerificationCompleted is signalled on
                // every exit path.
                RestoreWorkingDirectory();
                Monitor.Exit(threadSyncVariable);
                if (VerificationCompleted != null)
                    VerificationCompleted();
            }
            // These trace lines come after the try/finally. A ThreadAbortException that is caught
            // is raised again by the runtime at the end of the catch block, so an aborted thread
            // skips them.
            Trace.IndentLevel = 1;
            Trace.WriteLine("Done ver (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
            Trace.Flush();
        }

        /// <summary>
        /// Adds a ReportSection of type Image that refers to a freshly saved SRP bitmap, under the
        /// SymbolData node whose symbolID equals areaIndex.
        /// </summary>
        private void AddSRPBitmapToXML(XmlDocument reportDoc, int areaIndex, int srpIndex)
        {
            // create bitmap
            string filename = string.Format("srpImage_{0}-{1}.jpeg", areaIndex + 1, srpIndex + 1);
            // The old file is deleted first, so the existence check below only passes if
            // SaveSRPBitmap wrote a new file.
            System.IO.File.Delete(workingDir + @"\" + filename);
            SRPControl.SaveSRPBitmap(areaIndex, srpIndex, workingDir + @"\" + filename);

            // don't add anything if the bitmap file doesn't exist
            if (System.IO.File.Exists(workingDir + @"\" + filename))
            {
                // create the section and the attributes
                XmlNode newSection = reportDoc.CreateNode(XmlNodeType.Element, "ReportSection", null);
                XmlAttribute sectionAttr = reportDoc.CreateAttribute("sectionID");
                XmlAttribute sectionType = reportDoc.CreateAttribute("sectionType");
                XmlAttribute sectionTitle = reportDoc.CreateAttribute("sectionTitle");
                sectionAttr.Value = "23";
                sectionType.Value = "Image";
                // The localized header is used when StringResources is set. Otherwise the English
                // title is used.
                sectionTitle.Value = StringResources == null ? "Scan Reflectance Profile" : (string)StringResources["reportSrpHeader"];
                newSection.Attributes.Append(sectionType);
                newSection.Attributes.Append(sectionTitle);
                newSection.Attributes.Append(sectionAttr);

                XmlNode bData = reportDoc.CreateNode(XmlNodeType.Element, "BinaryData", null);
                newSection.AppendChild(bData);
                // BinaryData stores only the bare file name, without the working directory.
                newSection.ChildNodes[0].InnerText = filename;

                // The symbolID match uses the zero-based areaIndex, while the image file name uses
                // areaIndex + 1.
                XmlNode parent = reportDoc.DocumentElement.SelectSingleNode("/VerificationReport/SymbolData[@symbolID='" + areaIndex + "']");
                parent.AppendChild(newSection);
            }
        }

        /// <summary>
        /// Loads the XML file, adds the section and saves it back to the same file. Any exception
        /// is caught and ignored, so the scan carries on without the image.
        /// </summary>
        private void AddSRPBitmapToXML(string xmlFileName, int areaIndex, int srpIndex)
        {
            try
            {
                XmlDocument xmlReport = new XmlDocument();
                xmlReport.Load(xmlFileName);
                AddSRPBitmapToXML(xmlReport, areaIndex, srpIndex);
                xmlReport.Save(xmlFileName);
            }
            catch
            {
            }
        }

        // create html report
        private void CreateReportHTML(string htmlFileName)
        {
            // InitReport ensures report exists, so this works even when no earlier step created
            // it.
            InitReport();
            report.GenerateHTML(htmlFileName);
        }

        // create report as a PDF Document.
        private void CreateReportPDF(string pdfFileName)
        {
            InitReport();
            report.GeneratePDF(pdfFileName);
        }

        /// <summary>
        /// Creates the shared Report object once and subscribes ShowMessageBox to its messages. The
        /// check-and-create step runs under reportInitLock, so callers on different threads cannot
        /// create it twice.
        /// </summary>
        private void InitReport()
        {
            Monitor.Enter(reportInitLock);
            try
            {
                if (!reportInitialized)
                {
                    report = new Report();
                    report.OnMessageBox += ShowMessageBox;
                    reportInitialized = true;
                }
            }
            finally
            {
                Monitor.Exit(reportInitLock);
            }
        }

        /// <summary>
        /// Sets up how report.xml is processed for either one symbol or every entry in
        /// SelectedAreas, applying any header edits before ProcessXML runs.
        /// </summary>
        private void PrepareReportXML(bool multiSymbol)
        {
            InitReport();
            int replace2D1DMode;
            if (multiSymbol)
            {
                // Multi-symbol mode registers one decode type per selected area and passes
                // ProcessXML one SystemSettings per area, in the same order.
                report.CreateAreaDecodeType(SelectedAreas.Length);
                SystemSettings[] settings = new SystemSettings[SelectedAreas.Length];
                for (int index = 0; index < SelectedAreas.Length; index++)
                {
                    settings[index] = SelectedAreas[index].Settings;
                    report.SetAreaDecodeType(SelectedAreas.Length, index, SelectedAreas[index].decodeType);
                }
                // Only the first entry of each list is applied. The override replaces a UserInfo
                // field in the report header, and the remove deletes one under UserInfo.
                if (overrideReportNode.Count > 0)
                    report.AddReplaceXMLNode("report.xml", overrideReportNode[0].field, overrideReportNode[0].newData, "/VerificationReport//ReportHeader", "UserInfo");
                if (removeReportNode.Count > 0)
                    report.RemoveXMLNode("report.xml", removeReportNode[0], "/VerificationReport//ReportHeader/UserInfo");
                report.ProcessXML("report.xml", settings);
            }
            else
            {
                // In single-symbol mode, the decode type for area 0 is taken from activeContext: 1
                // for 1D and 2 for 2D.
                if (systemSettings.activeContext == SystemSettings.ContextType.Context1D)
                    replace2D1DMode = 1;
                else
                    replace2D1DMode = 2;
                report.CreateAreaDecodeType(1);
                report.SetAreaDecodeType(1, 0, replace2D1DMode);

                if (overrideReportNode.Count > 0)
                    report.AddReplaceXMLNode("report.xml", overrideReportNode[0].field, overrideReportNode[0].newData, "/VerificationReport//ReportHeader", "UserInfo");
                if (removeReportNode.Count > 0)
                    report.RemoveXMLNode("report.xml", removeReportNode[0], "/VerificationReport//ReportHeader/UserInfo");

                report.ProcessXML("report.xml", systemSettings);
            }
        }

        // build the report file name from the configured components, numbering the scan when the name is taken
        private string CreateFileNameString(string fname, string symbology, string allData)
        {
            // When fname is empty or null, the Data component falls back to allData. Otherwise
            // fname overrides the decoded data.
            string overrideData = fname;
            if (overrideData == null)
                overrideData = "";
            int lengthWithoutData = 0;

            // the first pass measures the name without the data, the second adds the data trimmed to fit
            for (int pass = 0; pass < 2; pass++)
            {
                fname = "";
                for (int index = 0; index < systemSettings.fileNameComponents.Count; index++)
                {
                    var component = systemSettings.fileNameComponents[index];
                    // Components are joined with '_', and no separator is placed before the first
                    // one.
                    string separator = fname == "" ? "" : "_";

                    // Each component matches either its English name or its localized resource
                    // string. Components that match nothing are skipped.
                    if (component.Equals("Job Number") || StringResources != null && component.Equals((string)StringResources["fnfJobNumber"]))
                        fname = fname + separator + userInfo.JobNumber;
                    else if (component.Equals("Company Name") || StringResources != null && component.Equals((string)StringResources["fnfCompanyName"]))
                        fname = fname + separator + userInfo.CompanyName;
                    else if (component.Equals("Operator") || StringResources != null && component.Equals((string)StringResources["fnfOperator"]))
                        fname = fname + separator + userInfo.UserName;
                    else if (component.Equals("Symbology") || StringResources != null && component.Equals((string)StringResources["fnfSymbology"]))
                        fname = fname + separator + symbology;
                    else if (pass == 1 && (component.Equals("Data") || StringResources != null && component.Equals((string)StringResources["fnfData"])))
                    {
                        // keep the whole name within 64 characters, marking cut data with '!'
                        string data = overrideData == "" ? allData : overrideData;
                        // For example, with 2 characters before the data and 70 characters of
                        // data, 70 is greater than 62, so the first 61 characters are kept
                        // followed by '!'.
                        int maxDataLength = 64 - lengthWithoutData - 1;
                        if (data.Length > 64 - lengthWithoutData)
                            fname = fname + separator + data.Substring(0, maxDataLength > 0 ? maxDataLength : 0) + "!";
                        else
                            fname = fname + separator + data;
                    }
                    else if (component.Equals("Batch #") || StringResources != null && component.Equals((string)StringResources["fnfBatch"]))
                        fname = fname + separator + userInfo.BatchNumber;
                    else if (component.Equals("Product Name") || StringResources != null && component.Equals((string)StringResources["fnfProductName"]))
                        fname = fname + separator + userInfo.ProductName;
                    else if (component.Equals("Time Stamp") || StringResources != null && component.Equals((string)StringResources["fnfTimeStamp"]))
                        fname = fname + separator + verificationDateTime;
                }
                if (pass == 0)
                    lengthWithoutData = fname.Length;
            }

            // Characters not allowed in file names become '_', after the length cut has been
            // applied.
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
                fname = fname.Replace(invalidChar, '_');

            // look for earlier reports saved under the same name
            bool nameExists = false;
            int highestScan = 0;
            // Files in reportPath whose names start with fname, with any extension, are compared
            // against it.
            string[] existingFiles = Directory.GetFiles(systemSettings.reportPath, fname + "*.*");
            foreach (string existingFile in existingFiles)
            {
                int scanIndex = existingFile.IndexOf("(Scan ");
                if (scanIndex != -1)
                {
                    // The text after "(Scan " is read up to ")." and parsed as the scan number.
                    // For example, "Job_A (Scan 3).pdf" gives 3.
                    string scanText = existingFile.Substring(scanIndex + 6);
                    int scanNumber = Convert.ToInt32(scanText.Substring(0, scanText.IndexOf(").")));
                    if (scanNumber > highestScan)
                        highestScan = scanNumber;
                }
                else
                {
                    // A name without a scan suffix counts as a clash only when its part between
                    // the last backslash and the last dot equals fname exactly.
                    int nameStart = existingFile.LastIndexOf("\\");
                    int nameEnd = existingFile.LastIndexOf(".");
                    if (existingFile.Substring(nameStart + 1, nameEnd - nameStart - 1) == fname)
                        nameExists = true;
                }
            }

            // An exact clash with no numbered copies gives "(Scan 2)", and a highest number of 3
            // gives "(Scan 4)". With no matching file at all, the bare name is returned.
            if ((nameExists || highestScan > 0) && existingFiles.Length != 0)
            {
                if (highestScan == 0)
                    highestScan++;
                fname = fname + " (Scan " + Convert.ToString(highestScan + 1) + ")";
            }
            return fname;
        }
    }
}
