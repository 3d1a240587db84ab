/*
 * Saves the results of a barcode verification as report files and passes decoded results and
 * diagnostic images to the UI. SerializeReport builds a report name from the UII, the batch
 * number, the symbology and data, or the configured name components. It then copies files prepared
 * in the working directory (XSLreport.pdf, print.txt, serial.txt, HTMLreport.html) into the report
 * folder in each chosen format, and can merge the PDF into a running append file after asking the
 * user. SerializeSummaryReport does the same for the summary PDF. SetupAndSendResultsToUI fills
 * decodeResults from tcObj, applies pass rules and raises ScanResults. The DrawCode overloads
 * render a diagnostic image on the camera canvas.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using TruCheckCoreManaged;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class ZendaNor : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The steps run in a fixed order: pick a base name, sanitize it, prefix the report folder,
        /// then write PDF, TXT, CSV, HTML and WDO output in turn. verifyValid is nonzero for a
        /// valid verification. symbology and data feed the name and are only inspected for their
        /// "NO DECODE" and "No Decode" markers.
        /// </summary>
        private void SerializeReport(string symbology, string data, int verifyValid)
        {
            // Loop index for the scan of existing report files in the pre-multiscan naming branch.
            int i;
            // First holds string positions while a file name is parsed, then the scan number
            // parsed from that name.
            int fileIndex = 0;
            // Highest "(Scan n)" number found among existing files with the same base name; it
            // stays 0 if none carry a number.
            int tmpScanNumber = 0;
            FileStream fileStream;
            // The same formatter serializes decodeResults to the .wdo file at the end, despite the
            // variable's name.
            BinaryFormatter deserializer = new BinaryFormatter();
            // Preset to Yes so the append step at the "end is null" check still runs when an
            // append file is already set and no create prompt is shown. After each ShowMessageBox
            // call the code reads MessageBoxResult as the user's answer.
            MessageBoxResult = System.Windows.MessageBoxResult.Yes;

            // With every output format off there would be no report at all, so PDF is switched on.
            // The change is written into systemSettings and stays for later calls.
            if (systemSettings.outputPDF == false &&
                systemSettings.outputTXT == false &&
                systemSettings.outputCSV == false &&
                systemSettings.outputHTML == false)
                systemSettings.outputPDF = true;
            // The naming branches below test fileNameComponents.Count, so a null list is replaced
            // with an empty one, which selects the older naming scheme.
            if (systemSettings.fileNameComponents == null)
            {
                systemSettings.fileNameComponents = new List<string>();
            }
            try
            {
                // The working files named by relative paths below (XSLreport.pdf, print.txt,
                // serial.txt, HTMLreport.html, logo.jpg) are resolved against workingDir. The
                // finally block restores the directory whether or not output succeeds.
                ChangeWorkingDirectory(workingDir);

                unsafe
                {
                    // uii stays null when the MIL-130 format check is off, so the name then comes
                    // from one of the other branches.
                    sbyte* uii = null;
                    if (systemSettings.enableMil130FormatCheck == true)
                        uii = (sbyte*)tcObj.GetConstructUII();
                    // A null pointer and an empty C string both leave reportFileName null, and the
                    // branches below test for that. Each "/" in the UII becomes the literal text
                    // "%20".
                    if (uii != null && *uii != 0)
                        reportFileName = new string(uii).Replace("/", "%20");
                    else
                        reportFileName = null;
                }
                // A zero verifyValid skips all UII and data naming and falls through to the "No
                // Decode" names at the bottom.
                if (verifyValid != 0)
                {
                    if (reportFileName != null)
                    {
                        // Without name components a UII-based name gets a "(Scan n)" suffix when
                        // earlier reports with that name already exist. With components,
                        // CreateFileNameString builds the name from the UII.
                        if (systemSettings.fileNameComponents.Count == 0)
                        {
                            //pre multiscan file naming scheme
                            string[] files;
                            // The search pattern uses only the part of the UII name after its last
                            // backslash and matches any extension, so the .pdf, .txt, .csv, .html
                            // and .wdo outputs of one scan all count.
                            files = Directory.GetFiles(systemSettings.reportPath, reportFileName.Substring(reportFileName.LastIndexOf("\\") + 1) + "*.*");
                            for (i = 0; i < files.Length; i++)
                            {
                                // Only names with "(Scan " take part in the numbering. A plain
                                // earlier file such as "X.pdf" still counts through files.Length
                                // below.
                                fileIndex = files[i].IndexOf("(Scan ");
                                if (fileIndex != -1)
                                {
                                    // For "X (Scan 12).pdf" the text after "(Scan " is "12).pdf",
                                    // the part before ")." is "12", and 12 is the parsed number. A
                                    // name with "(Scan " but no ")." or no number makes Substring
                                    // or Convert throw, and the outer catch reports the error.
                                    string scan = files[i].Substring(fileIndex + 6);
                                    fileIndex = scan.IndexOf(").");
                                    fileIndex = Convert.ToInt32(scan.Substring(0, fileIndex));
                                    if (fileIndex > tmpScanNumber)
                                        tmpScanNumber = fileIndex;
                                }
                            }
                            if (files.Length != 0)
                            {
                                // If matching files exist but none is numbered, the plain earlier
                                // file counts as scan 1, so the new one becomes "(Scan 2)". With
                                // "(Scan 3)" present the result is "(Scan 4)".
                                if (tmpScanNumber == 0)
                                    tmpScanNumber++;
                                reportFileName = reportFileName + " (Scan " + Convert.ToString(tmpScanNumber + 1) + ")";
                            }
                        }
                        else
                        {
                            // Components and UII both present: the UII name is passed in for
                            // CreateFileNameString to use as its starting value.
                            reportFileName = CreateFileNameString(reportFileName, symbology, data);
                        }
                    }
                    else
                    {
                        var printString = "";
                        // Both markers are tested because SetupAndSendResultsToUI writes "No
                        // Decode ..." into the data on failed reads, and the symbology may carry
                        // "NO DECODE". Null data or symbology also leads to the "No Decode-" name.
                        if (data != null && data.IndexOf("No Decode") == -1 && symbology != null && symbology.IndexOf("NO DECODE") == -1)
                        {
                            if (systemSettings.fileNameComponents.Count == 0)
                            {
                                //pre multiscan file naming scheme
                                if (InMultiMode)
                                {
                                    unsafe
                                    {
                                        sbyte* batch = tcObj.GetBatchNumberFromSymbol();
                                        string tmpbatch;
                                        if (batch != null && *batch != 0)
                                            tmpbatch = new string(batch);
                                        else
                                            tmpbatch = "";
                                        // Names in multi mode are built from the batch number read
                                        // from the symbol. When no batch is available the name has
                                        // an empty middle field, as in "Ralmevio Report--<time>".
                                        reportFileName = "Ralmevio Report" + "-" + tmpbatch + "-" + verificationDateTime;
                                    }
                                }
                                else
                                {
                                    // The name has the form "<symbology>-<time>-<data>". Data is
                                    // cut so the name stays within 64 characters. Example: a
                                    // 30-character prefix leaves 34. Data of 50 characters is cut
                                    // to its first 33 characters plus "!", which gives exactly 64.
                                    reportFileName = report.Main_Symbology() + "-" + verificationDateTime + "-";
                                    if (data.Length > 64 - reportFileName.Length)
                                        printString = data.Substring(0, 64 - reportFileName.Length - 1) + "!";
                                    else
                                        printString = data.Substring(0, data.Length);
                                    reportFileName += printString;
                                }
                            }
                            else
                            {
                                //new file naming scheme                            
                                reportFileName = CreateFileNameString(reportFileName, symbology, data);
                            }
                        }
                        else
                        {
                            // Failed or unreadable decodes in the old scheme are named only by
                            // time.
                            reportFileName = "No Decode-" + verificationDateTime;
                        }
                    }
                }
                else
                {
                    // An invalid verification uses the "No Decode-" name, or the components with
                    // fixed NO_SYMBOLOGY and NO_DECODE values. Any UII-based name from above is
                    // replaced here.
                    if (systemSettings.fileNameComponents.Count == 0)
                        reportFileName = "No Decode-" + verificationDateTime;
                    else
                        reportFileName = CreateFileNameString(reportFileName, "NO_SYMBOLOGY", "NO_DECODE");
                }
                //remove all invalid characters in report file name
                char[] invalidChars = Path.GetInvalidFileNameChars();
                // Each character that is invalid in a file name, including "\" and ":", becomes
                // "_". The folder is added only after this step, so its separators are kept. A "\"
                // in the UII therefore ends up as "_".
                foreach (char badchar in invalidChars)
                {
                    reportFileName = reportFileName.Replace(badchar, '_');
                }
                // The path is joined by plain concatenation, so reportPath has to end in a
                // separator. Every output below adds only an extension to this full path.
                reportFileName = systemSettings.reportPath + reportFileName;
                if (systemSettings.outputPDF)
                {
                    // Append mode and saveReport are independent, so one scan can be merged into
                    // the append file and also saved as its own PDF.
                    if (systemSettings.pdfAppendMode)
                    {
                        // "Not Set" marks that no append file has been chosen yet; the user is
                        // asked whether a new dated file should be created.
                        if (systemSettings.reportFileToAppend.Equals("Not Set"))
                        {
                            string appendPath = "";
                            // The proposed file goes in the report folder when one is set, and in
                            // the user's Documents folder otherwise.
                            if (systemSettings.reportPath.Equals("Not Set") == false)
                            {
                                appendPath = systemSettings.reportPath;
                            }
                            else
                            {
                                // GetFolderPath returns the path without a trailing separator, so
                                // one is added here to keep the proposed name from merging into
                                // the folder name, as in the summary path below.
                                appendPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                appendPath += "\\";
                            }
                            string messageBoxMessage = "";
                            string caption = "";
                            // Without loaded string resources the prompt uses built-in English
                            // text. Otherwise the prefix, suffix and title come from the resource
                            // keys.
                            if (StringResources == null)
                            {
                                messageBoxMessage = "No file specified to append report to. Would you like to create a new file named " + appendPath + "Scans on " + verificationDateTime + ".pdf";
                                caption = "Append Report";
                            }
                            else
                            {
                                messageBoxMessage = StringResources["wouldLikeToAppendCreatePrefix"] + appendPath + "Scans on " + verificationDateTime + ".pdf " + StringResources["wouldLikeToAppendCreateSuffix"];
                                caption = (string)StringResources["wouldLikeToAppendTitle"];
                            }
                            ShowMessageBox(messageBoxMessage, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                            if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                            {
                                // On Yes the new path is stored in systemSettings, so later scans
                                // append to the same file without asking again. On No the path
                                // stays "Not Set", and the check below skips the append for this
                                // scan.
                                systemSettings.reportFileToAppend = appendPath + "Scans on " + verificationDateTime + ".pdf";
                            }
                        }//end is null
                        // Still Yes either from the preset at the top, when no create prompt was
                        // needed, or from the user's answer to that prompt.
                        if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                        {
                            // An existing file is merged into only after a confirmation. A missing
                            // file is created by copying the current report PDF.
                            if (System.IO.File.Exists(systemSettings.reportFileToAppend))
                            {
                                string messageBoxMessage = "";
                                string caption = "";
                                if (StringResources == null)
                                {
                                    messageBoxMessage = "Would you like to append the report to " + systemSettings.reportFileToAppend + "?";
                                    caption = "Append Report";
                                }
                                else
                                {
                                    // The resource value "***BLANK***" means the language has no
                                    // prefix, so the message starts with the path.
                                    if (String.Compare((string)StringResources["wouldLikeToAppendPrefix"], "***BLANK***") != 0)
                                        messageBoxMessage = StringResources["wouldLikeToAppendPrefix"] + systemSettings.reportFileToAppend + StringResources["wouldLikeToAppendSuffix"];
                                    else
                                        messageBoxMessage = systemSettings.reportFileToAppend + StringResources["wouldLikeToAppendSuffix"];
                                    caption = (string)StringResources["wouldLikeToAppendTitle"];
                                }
                                ShowMessageBox(messageBoxMessage, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                                if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                                {
                                    PdfSharp.Pdf.PdfDocument modifiedpdf = null, appendedpdf = null;
                                    try
                                    {
                                        // The target is opened for modification and the new report
                                        // for import. Pages can only be added to another document
                                        // from a document opened in Import mode.
                                        modifiedpdf = PdfSharp.Pdf.IO.PdfReader.Open(systemSettings.reportFileToAppend, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                                        appendedpdf = PdfSharp.Pdf.IO.PdfReader.Open("XSLreport.pdf", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
                                        int count = appendedpdf.PageCount;
                                        // Every page of the current report is added after the
                                        // existing pages, in order. Saving over the same path then
                                        // rewrites the append file.
                                        for (int idx = 0; idx < count; idx++)
                                        {
                                            PdfSharp.Pdf.PdfPage page = appendedpdf.Pages[idx];
                                            modifiedpdf.AddPage(page);
                                        }
                                        modifiedpdf.Save(systemSettings.reportFileToAppend);
                                    }
                                    catch (System.IO.IOException exception)
                                    {
                                        ShowMessageBox(string.Format("Unable to append report to file.\nThe Append PDF setting in Global Settings may need to be changed.\n{0}", exception.Message), "Append Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    }
                                    catch (System.InvalidOperationException exception)
                                    {  
                                        ShowMessageBox(string.Format("Unable to append report to file.\nPlease change the Append PDF setting in Global Settings.\n{0}", exception.Message), "Append Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    }
                                    finally
                                    {
                                        // Both documents are disposed even when opening or saving
                                        // fails, so neither file stays held by the reader.
                                        if(modifiedpdf != null)
                                            modifiedpdf.Dispose();
                                        if(appendedpdf != null)
                                            appendedpdf.Dispose();
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Copy without overwrite is correct here because this branch
                                    // runs only when the target does not exist yet.
                                    System.IO.File.Copy("XSLreport.pdf", systemSettings.reportFileToAppend);
                                }
                                catch (System.IO.IOException exception)
                                {
                                    ShowMessageBox(string.Format("Unable to save verification report PDF to the chosen location.\nThe Append PDF file selected in Global Settings may need to be changed.\n{0}", exception.Message), "Append Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                                catch (System.UnauthorizedAccessException exception)
                                {
                                    ShowMessageBox(string.Format("Unable to save verification report PDF to the chosen location.\nThis application does not have access privileges on the Append PDF file selected in global settings.\n{0}", exception.Message), "Append Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                } 
                            }                        
                        }
                    }
                    // Saves this scan's PDF under its own name in the report folder.
                    if (systemSettings.saveReport)
                    {
                        try
                        {
                            // No overwrite: an existing file with the same name causes an
                            // IOException, which is shown as a save failure. In the old scheme the
                            // "(Scan n)" numbering keeps names distinct.
                            System.IO.File.Copy("XSLreport.pdf", reportFileName + ".pdf");
                        }
                        catch (System.IO.IOException exception)
                        {
                            ShowMessageBox("Unable to save verification report PDF to the chosen location.\nThe report folder selected in global settings may need to be changed.\n" + exception.Message, "Save Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        catch (System.UnauthorizedAccessException exception)
                        {
                            ShowMessageBox("Unable to save verification report PDF to the chosen location.\nThis application does not have access privileges on the report folder selected in global settings.\n" + exception.Message, "Save Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }                     
                    }
                }
                // TXT, CSV, HTML and WDO writes have no handlers of their own. Any failure goes to
                // the outer catch and skips the outputs after it.
                if (systemSettings.outputTXT == true)
                {
                    // Overwrite is allowed here, unlike the PDF copies.
                    System.IO.File.Copy("print.txt", reportFileName + ".txt", true);
                }
                // serial.txt is read even when CSV output is off. A missing file therefore ends
                // the method at the outer catch before HTML and WDO output.
                string serialResult = System.IO.File.ReadAllText("serial.txt");
                if (systemSettings.outputCSV == true)
                {
                    // The CSV file receives the serial.txt content unchanged, written as UTF-8.
                    System.IO.File.WriteAllText(reportFileName + ".csv", serialResult, System.Text.Encoding.UTF8);
                }
                if (systemSettings.outputHTML == true)
                {
                    XmlDocument doc = new XmlDocument();
                    // Without a resolver, external references in the file are not fetched while it
                    // loads.
                    doc.XmlResolver = null;
                    // The report page is parsed as XML, so HTMLreport.html has to be well-formed
                    // XML.
                    doc.Load("HTMLreport.html");
                    // Selects the src attribute of every img element anywhere in the page, so each
                    // image reference can be moved next to the saved report.
                    foreach (XmlNode node in doc.DocumentElement.SelectNodes("//img/@src")) //save all the images
                    {
                        // Only images generated for this report, named "reportImage...", are
                        // moved. Other sources such as the logo keep their src.
                        if (node.Value.StartsWith("reportImage"))
                        {
                            string destFile = "";
                            string sourceFile = node.Value;
                            // With the old naming, "Image..." from the source name is inserted
                            // before the scan suffix. "ABC (Scan 2)" with "reportImage1.jpg" gives
                            // "ABCImage1 (Scan 2).jpg". Other names get it appended, as in
                            // "ABC-tImage1.jpg".
                            if (reportFileName.Contains(" (Scan "))
                            {
                                //old scheme file naming
                                destFile = System.IO.Path.GetFileName(reportFileName);
                                destFile = destFile.Insert(destFile.IndexOf(" (Scan "), sourceFile.Substring(sourceFile.IndexOf("Image")).Replace(".jpg", ""));
                                destFile += ".jpg";
                            }
                            else
                            {
                                //ensure uniqueness of image names
                                destFile = System.IO.Path.GetFileName(reportFileName) + sourceFile.Substring(sourceFile.IndexOf("Image"));
                            }
                            // A source image that is missing is skipped, and its src stays
                            // unchanged.
                            if (System.IO.File.Exists(sourceFile))
                            {
                                try
                                {
                                    // Copy without overwrite: an existing image name raises
                                    // IOException, which is reported. The src then still points to
                                    // the working file, and that file is kept.
                                    System.IO.File.Copy(sourceFile, systemSettings.reportPath + destFile);
                                    // The src becomes the bare file name, so the saved HTML finds
                                    // the image in its own folder.
                                    node.Value = destFile;
                                    // The working image is deleted only after a successful copy.
                                    System.IO.File.Delete(sourceFile);
                                }
                                catch (System.IO.IOException exception)
                                {
                                    ShowMessageBox(string.Format("A problem occurred while dealing with HTML image {0}.\n{1}", sourceFile, exception.Message), "HTML Image File Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                            }
                        }
                    }
                    // The logo is copied into the report folder once. Later reports reuse it, and
                    // an existing copy is not replaced.
                    if ((System.IO.File.Exists(systemSettings.reportPath + "logo.jpg") == false) && (System.IO.File.Exists("logo.jpg")))
                    {
                        System.IO.File.Copy("logo.jpg", systemSettings.reportPath + "logo.jpg");
                    }
                    // The rewritten src values are also saved back into the working
                    // HTMLreport.html, then a copy goes next to the images under the report name.
                    doc.Save("HTMLreport.html");
                    doc.Save(reportFileName + ".html");
                }
                // Stores the full decodeResults object as binary. FileMode.Create replaces any
                // earlier file with this name.
                if (systemSettings.outputWDO == true)
                {
                    fileStream = new FileStream(reportFileName + ".wdo", FileMode.Create);
                    deserializer.Serialize(fileStream, decodeResults);
                    fileStream.Close();
                }
            }
            catch (Exception exception)
            {
                // Catches every failure not handled above, including naming, TXT, CSV, HTML and
                // WDO errors. Steps that already finished keep their files.
                ShowMessageBox(exception.Message, "Report Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success and after failure alike, undoing the change of directory made
                // at the start.
                RestoreWorkingDirectory();
            }
        }
        /// <summary>
        /// Summary version of the report export. The name always comes from the batch number and
        /// the time; there is no UII, data or component naming. The only outputs are the append PDF
        /// and a standalone PDF, both built from XSLsummary.pdf in the working directory.
        /// </summary>
        private void SerializeSummaryReport()
        {
            // Preset to Yes for the same reason as in SerializeReport: the append step runs
            // without a prompt when an append file is already set.
            MessageBoxResult = System.Windows.MessageBoxResult.Yes;


            try
            {
                ChangeWorkingDirectory(workingDir);
                // Clears any name left from an earlier report before the summary name is built.
                reportFileName = null;

                unsafe
                {
                    string tmpbatch;
                    // Reads the batch number through the same pointer checks as the multi-mode
                    // report name: a null pointer and an empty string both give an empty batch.
                    sbyte* batch = tcObj.GetBatchNumberFromSymbol();
                    if (batch != null && *batch != 0)
                        tmpbatch = new string(batch);
                    else
                        tmpbatch = "";
                    // The summary name always uses the batch number from the symbol. An empty
                    // batch gives "Ralmevio Summary Report--<time>".
                    reportFileName = "Ralmevio Summary Report" + "-" + tmpbatch + "-" + verificationDateTime;
                }

                //remove all invalid characters in report file name
                char[] invalidChars = Path.GetInvalidFileNameChars();
                foreach (char badchar in invalidChars)
                {
                    reportFileName = reportFileName.Replace(badchar, '_');
                }
                // reportSummaryPath is joined by concatenation and has to end in a separator. The
                // folder browser below adds one when it sets the path.
                reportFileName = systemSettings.reportSummaryPath + reportFileName;
                if (systemSettings.pdfSummaryAppendMode)
                {
                    // Unlike the report path, the empty string also counts as unset here.
                    if (systemSettings.reportSummaryFileToAppend.Equals("Not Set") || systemSettings.reportSummaryFileToAppend.Equals(""))
                    {
                        string appendPath = "";
                        // The proposed append file goes in the summary folder when it is set, and
                        // in Documents otherwise.
                        if (systemSettings.reportSummaryPath.Equals("Not Set") == false && systemSettings.reportSummaryPath.Equals("") == false)
                        {
                            appendPath = systemSettings.reportSummaryPath;
                        }
                        else
                        {
                            appendPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            appendPath += "\\";
                        }
                        string messageBoxMessage = "";
                        string caption = "";
                        if (StringResources == null)
                        {
                            messageBoxMessage = "No file specified to append summary report to. Would you like to create a new file named " + appendPath + "Ralmevio Append Summary Report " + verificationDateTime + ".pdf";
                            caption = "Append Summary Report";
                        }
                        else
                        {
                            // The localized prompt names the file "Scans on ..." while the file
                            // actually created is "Ralmevio Append Summary Report ...". Only the
                            // untranslated prompt shows the real name.
                            messageBoxMessage = StringResources["wouldLikeToAppendCreateSummaryPrefix"] + appendPath + "Scans on " + verificationDateTime + ".pdf " + StringResources["wouldLikeToAppendCreateSummarySuffix"];
                            caption = (string)StringResources["wouldLikeToAppendSummaryTitle"];
                        }
                        ShowMessageBox(messageBoxMessage, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                        if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                        {
                            // The stored path keeps later summaries appending to this file without
                            // a new prompt.
                            systemSettings.reportSummaryFileToAppend = appendPath + "Ralmevio Append Summary Report " + verificationDateTime + ".pdf";
                        }
                    }//end is null
                    // A No to the create prompt skips the whole append for this summary.
                    if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                    {
                        // An existing file gets a confirmation and a page merge. A missing file is
                        // created by copying XSLsummary.pdf.
                        if (System.IO.File.Exists(systemSettings.reportSummaryFileToAppend))
                        {
                            string messageBoxMessage = "";
                            string caption = "";
                            if (StringResources == null)
                            {
                                messageBoxMessage = "Would you like to append the summary report to " + systemSettings.reportSummaryFileToAppend + "?";
                                caption = "Append Summary Report";
                            }
                            else
                            {
                                // "***BLANK***" again means the localized prefix is omitted.
                                if (String.Compare((string)StringResources["wouldLikeToAppendSummaryPrefix"], "***BLANK***") != 0)
                                    messageBoxMessage = StringResources["wouldLikeToAppendSummaryPrefix"] + systemSettings.reportSummaryFileToAppend + StringResources["wouldLikeToAppendSummarySuffix"];
                                else
                                    messageBoxMessage = systemSettings.reportSummaryFileToAppend + StringResources["wouldLikeToAppendSummarySuffix"];
                                caption = (string)StringResources["wouldLikeToAppendSummaryTitle"];
                            }
                            this.ShowMessageBox(messageBoxMessage, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                            if (MessageBoxResult == System.Windows.MessageBoxResult.Yes)
                            {
                                PdfSharp.Pdf.PdfDocument modifiedpdf = null, appendedpdf = null;
                                try
                                {
                                    // Same merge as for scan reports: the pages of XSLsummary.pdf
                                    // are added to the end of the append file, which is then saved
                                    // in place.
                                    modifiedpdf = PdfSharp.Pdf.IO.PdfReader.Open(systemSettings.reportSummaryFileToAppend, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify);
                                    appendedpdf = PdfSharp.Pdf.IO.PdfReader.Open("XSLsummary.pdf", PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
                                    int count = appendedpdf.PageCount;
                                    for (int idx = 0; idx < count;idx++ )
                                    {
                                        PdfSharp.Pdf.PdfPage page = appendedpdf.Pages[idx];
                                        modifiedpdf.AddPage(page);
                                    }
                                    modifiedpdf.Save(systemSettings.reportSummaryFileToAppend);
                                }
                                catch (System.IO.IOException exception)
                                {  
                                    ShowMessageBox(string.Format("Unable to append summary report to file.\nThe Append Summary PDF setting in Global Settings may need to be changed.\n{0}", exception.Message), "Append Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                                catch (System.InvalidOperationException exception)
                                {
                                    ShowMessageBox(string.Format("Unable to append summary report to file.\nPlease change the Append Summary PDF setting in Global Settings.\n{0}", exception.Message), "Append Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                                finally
                                {
                                    if (modifiedpdf != null)
                                        modifiedpdf.Dispose();
                                    if (appendedpdf != null)
                                        appendedpdf.Dispose();
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // Reached only when the append file does not exist, so a copy
                                // without overwrite creates it.
                                System.IO.File.Copy("XSLsummary.pdf", systemSettings.reportSummaryFileToAppend);
                            }
                            catch (System.IO.IOException exception)
                            {
                                ShowMessageBox(string.Format("Unable to save summary report PDF to the chosen location.\nThe Append Summary PDF file selected in Global Settings may need to be changed.\n{0}", exception.Message), "Append Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                            catch (System.UnauthorizedAccessException exception)
                            {
                                ShowMessageBox(string.Format("Unable to save summary report PDF to the chosen location.\nThis application does not have access privileges on the Append Summary PDF file selected in global settings.\n{0}", exception.Message), "Append Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                        }
                    }
                }
                // A standalone summary PDF is saved whenever saveSummaryReport is set, independent
                // of append mode.
                if (systemSettings.saveSummaryReport)
                {
                    // With no summary folder set, the user picks one starting from Documents. The
                    // choice is stored in systemSettings for later runs.
                    if (systemSettings.reportSummaryPath.Equals("Not Set") || systemSettings.reportSummaryPath.Equals(""))
                    {
                        using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
                        {
                            fbd.SelectedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                                Directory.Exists(fbd.SelectedPath))
                            {
                                // The stored path always ends in a separator. "C:\Reports" becomes
                                // "C:\Reports\", and a root such as "C:\" is kept as is.
                                if (fbd.SelectedPath.LastIndexOf(Path.DirectorySeparatorChar) != (fbd.SelectedPath.Length - 1))
                                {
                                    systemSettings.reportSummaryPath = fbd.SelectedPath + Path.DirectorySeparatorChar;
                                }
                                else
                                {
                                    systemSettings.reportSummaryPath = fbd.SelectedPath;
                                }
                            }
                            // The chosen folder is prefixed to reportFileName, which already
                            // carries the old path setting from above. If the dialog is cancelled,
                            // the unchanged setting is prefixed instead.
                            reportFileName = systemSettings.reportSummaryPath + reportFileName;
                        }
                    }
                    try
                    {
                        // Copy without overwrite: a summary with the same batch and time already
                        // on disk raises IOException, which is reported.
                        System.IO.File.Copy("XSLsummary.pdf", reportFileName + ".pdf");
                    }
                    catch (System.IO.IOException exception)
                    {
                        ShowMessageBox("Unable to save summary report PDF to the chosen location.\nThe summary report folder selected in global settings may need to be changed.\n" + exception.Message, "Save Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    catch (System.UnauthorizedAccessException exception)
                    {
                        ShowMessageBox("Unable to save summary report PDF to the chosen location.\nThis application does not have access privileges on the summary report folder selected in global settings.\n" + exception.Message, "Save Summary Report Failure", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures outside the handled copy and merge steps, such as reading the batch or
                // the folder dialog, are reported here.
                ShowMessageBox(exception.Message, "Summary Report Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                RestoreWorkingDirectory();
            }
        }
        /// <summary>
        /// Replaces the MIL-130 quality grade with a pass or fail against the minimum letter grade
        /// in systemSettings.passGrade. When that setting is "Don't Check", the existing grade is
        /// kept.
        /// </summary>
        private void SetISO15415PassCriteria()
        {
            // The ISO 15415 letter arrives as a signed byte. It is compared with the setting as a
            // character code.
            sbyte grade = tcObj.ResultIso15415GradeLetter();

            if (systemSettings.passGrade.Equals("Don't Check") == false)
            {
                // Only the first character of passGrade is used. Later letters have higher codes,
                // so a higher code means a worse grade. With passGrade "B", grade 'C' (67 > 66)
                // fails and 'A' or 'B' passes.
                if (grade > Convert.ToChar(systemSettings.passGrade[0]))
                {
                    decodeResults.mil130QualityGrade = "FAIL (Grade less than " + systemSettings.passGrade + ")";
                }
                else
                    decodeResults.mil130QualityGrade = "PASS";
            }
        }
        /// <summary>
        /// A GS1 result passes only if the data format grade is exactly "PASS" and the ISO 15415
        /// grade contains no "D" or "F". Example: format "PASS" with grade "B" gives "PASS", grade
        /// "D" gives "FAIL (Grade less than C)", and any other format result gives "FAIL (Data
        /// Format)".
        /// </summary>
        private void SetGS1OverallGrade()
        {
            if (decodeResults.mil130FormatGrade.Equals("PASS"))
            {
                if (decodeResults.iso15415Grade.IndexOf("D") != -1 || decodeResults.iso15415Grade.IndexOf("F") != -1)
                {
                    decodeResults.mil130QualityGrade = "FAIL (Grade less than C)";
                }
                else
                    decodeResults.mil130QualityGrade = "PASS";
            }
            else
                decodeResults.mil130QualityGrade = "FAIL (Data Format)";
        }
        /// <summary>
        /// Copies the verifier's results from tcObj into decodeResults and sets the overall pass
        /// text. It then hands decodeResults to the ScanResults handlers; mode and decodedMode are
        /// passed through unchanged.
        /// </summary>
        private void SetupAndSendResultsToUI(short mode, short decodedMode)
        {
            unsafe
            {
                // The overall data is decoded as UTF-8 from a pointer and a byte count, not from a
                // zero-terminated string like the other results. Failed reads replace it below
                // with a "Scan Aborted" or "No Decode" text.
                decodeResults.decodedData = new string(tcObj.ResultOverallData(), 0, tcObj.ComponentResultDataLen(-1), System.Text.Encoding.UTF8);
            }
            // Grades and detail strings are read only for a valid verification. Otherwise
            // resultValid is false and only decodedData is set.
            if (tcObj.GetIsVerifyValid() != 0)
            {
                decodeResults.resultValid = true;

                unsafe
                {
                    decodeResults.iso15415Grade = new string(tcObj.ResultIso15415Grade());
                    decodeResults.iso16022Grade = new string(tcObj.ResultIso16022Grade());
                    decodeResults.symbology = new string(tcObj.ResultOverallSymbology());
                    decodeResults.as9132Grade = new string(tcObj.ResultAS9132Grade());
                    decodeResults.advancedDetail = new string(tcObj.ResultAdvDetails());
                    decodeResults.genCharacteristic = new string(tcObj.ResultGenCharacteristic());
                    decodeResults.printQualityParam = new string(tcObj.ResultPrintQualityParam());
                    decodeResults.dataDetail = new string(tcObj.ResultDataDetail());
                    decodeResults.mil130FormatGrade = new string(tcObj.ResultMil130FormatGrade());
                    decodeResults.mil130QualityGrade = new string(tcObj.ResultMil130QualityGrade());
                }
                // The decoded data is put in front of the detail text, so the detail view starts
                // with the data.
                decodeResults.dataDetail = "Data:\r\n" + decodeResults.decodedData + "\r\n\r\n" + decodeResults.dataDetail;
                // Selects which rule overrides the verifier's own MIL-130 quality grade.
                // Autodetect with no FUNC1 ("N/A") gets an explanatory message. GS1 modes use
                // SetGS1OverallGrade. In other modes the user's ISO 15415 threshold applies,
                // unless printMil130Grade keeps the verifier's value.
                if (systemSettings.uccMode == (int)UccMode.UCC_Autodetect)
                {
                    if (decodeResults.mil130FormatGrade.Equals("N/A"))
                        decodeResults.mil130QualityGrade = "FUNC1 not found. Did not check GS1 Data Format";
                    else
                        SetGS1OverallGrade();
                }//compliance with user format
                else if (systemSettings.uccMode == (int)UccMode.UCC_DataMatrix || systemSettings.uccMode == (int)UccMode.UCC_FormatCheck)
                {
                    //compliance with default format
                    SetGS1OverallGrade();
                }
                else if (systemSettings.printMil130Grade == false)
                {
                    SetISO15415PassCriteria();
                }
            }
            else
            {
                decodeResults.resultValid = false;
                // A nonzero abortScan takes priority over the decode failure text. Both texts add
                // the data of component 0.
                if (abortScan != 0)
                {
                    unsafe
                    {
                        decodeResults.decodedData = "Scan Aborted " + new string(tcObj.ComponentResultData(0));
                    }
                }
                else
                {
                    // The value-4 flag in the ECC 200 result adds the "ECC 200 FAILED" note to the
                    // no-decode text.
                    if ((tcObj.ResultECC200() & 4) == 4)
                    {
                        unsafe
                        {
                            decodeResults.decodedData = "No Decode " + new string(tcObj.ComponentResultData(0)) + ". ECC 200 FAILED.";
                        }
                    }
                    else
                    {
                        unsafe
                        {
                            decodeResults.decodedData = "No Decode " + new string(tcObj.ComponentResultData(0));
                        }
                    }
                }
            }
            // Handlers receive the same decodeResults object that the WDO output later serializes,
            // not a copy.
            if (ScanResults != null)
                ScanResults.Invoke(this, decodeResults, mode, decodedMode);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the insertion on the UI thread and waits for it. Index 0 puts the
        /// image first among the grid canvas children, so with equal z-index later children draw on
        /// top of it.
        /// </summary>
        private bool DrawCodeGrid(RenderTargetBitmap diagImage, bool magnified)
        {
            bool success = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                var image = new System.Windows.Controls.Image { Source = diagImage };
                truCheckCamera.GridCanvas.Children.Insert(0, image);
            }), new object[0]);
            return success;
        }
        /// <summary>
        /// Clears the camera canvas and draws the diagnostic image: the whole image, or only the
        /// code region when magnified and codeScale is above 1.0. Any exception while drawing is
        /// swallowed and gives false.
        /// </summary>
        private bool DrawCode(RenderTargetBitmap diagImage, bool magnified)
        {
            bool success = false;
            if (diagImage != null)
            {
                try
                {
                    truCheckCamera.ClearCanvas();
                    if (magnified == true && codeScale > 1.0)
                    {
                        // In multi mode the region drawn is the selected area at savedAreaIndex,
                        // not the last code area.
                        if (inMultiMode)
                        {
                            codeArea.X = this.SelectedAreas[savedAreaIndex].Left;
                            codeArea.Y = SelectedAreas[savedAreaIndex].Top;
                            codeArea.Width = SelectedAreas[savedAreaIndex].Width;
                            codeArea.Height = SelectedAreas[savedAreaIndex].Height;
                        }
                        // A negative edge is moved to 0 and the size grows by the same amount: X
                        // -10 with width 100 becomes X 0 with width 110. codeArea is shared state,
                        // so the adjusted values stay for later calls.
                        if (codeArea.X < 0)
                        {
                            codeArea.Width -= codeArea.X;
                            codeArea.X = 0;
                        }
                        if (codeArea.Y < 0)
                        {
                            codeArea.Height -= codeArea.Y;
                            codeArea.Y = 0;
                        }
                        // A region past the right or bottom edge is moved back by the overlap,
                        // keeping its size. With imageWidth 640, X 600 and width 100, X becomes
                        // 540.
                        if (codeArea.X + codeArea.Width > imageWidth)
                            codeArea.X -= (codeArea.X + codeArea.Width - (int)imageWidth);
                        if (codeArea.Y + codeArea.Height > imageHeight)
                            codeArea.Y -= (codeArea.Y + codeArea.Height - (int)imageHeight);
                        truCheckCamera.DrawScaledImage(diagImage, codeArea.X, codeArea.Y, codeArea.Width, codeArea.Height);
                    }
                    else
                    {
                        // Without magnification the whole image is drawn at its full pixel size,
                        // truncated to integers.
                        truCheckCamera.DrawScaledImage(diagImage, 0, 0, (int)diagImage.Width, (int)diagImage.Height);
                    }
                    // Every successful draw resets the origin offsets to 0.
                    originX = 0;
                    originY = 0;
                    success = true;
                }
                catch { }
            }
            return success;
        }
        /// <summary>
        /// Same drawing path for a GDI+ Bitmap. The region is always taken from codeArea, with no
        /// substitution of the multi-mode area, and is clamped the same way before it is drawn.
        /// </summary>
        private bool DrawCode(System.Drawing.Bitmap diagImage, bool magnified, byte drawGrid)
        {
            bool success = false;
            if (diagImage != null)
            {
                try
                {
                    truCheckCamera.ClearCanvas();
                    if (magnified == true && codeScale > 1.0)
                    {
                        // Negative offsets are moved to 0 and the size grows to match, exactly as
                        // in the RenderTargetBitmap overload.
                        if (codeArea.X < 0)
                        {
                            codeArea.Width -= codeArea.X;
                            codeArea.X = 0;
                        }
                        if (codeArea.Y < 0)
                        {
                            codeArea.Height -= codeArea.Y;
                            codeArea.Y = 0;
                        }
                        if (codeArea.X + codeArea.Width > imageWidth)
                            codeArea.X -= (codeArea.X + codeArea.Width - (int)imageWidth);
                        if (codeArea.Y + codeArea.Height > imageHeight)
                            codeArea.Y -= (codeArea.Y + codeArea.Height - (int)imageHeight);
                        // Draws only the clamped code region, using the adjusted codeArea values,
                        // which stay for the next call.
                        truCheckCamera.DrawScaledImage(diagImage, codeArea.X, codeArea.Y, codeArea.Width, codeArea.Height);
                    }
                    else
                    {
                        truCheckCamera.DrawScaledImage(diagImage, 0, 0, diagImage.Width, diagImage.Height);
                    }
                    originX = 0;
                    originY = 0;
                    success = true;
                }
                catch { }
            }
            return success;
        }
    }
}
