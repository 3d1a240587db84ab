/*
 * Handles callbacks that carry data between the core engine object `tcObj`, the camera and remote
 * panels, and the WPF view. It prints the verification report page by page from `streamToPrint`.
 * It passes settings between `SystemSettings` and the core and logs each calibration to an XML
 * file. It scales raw laser samples into byte rows in the core's scan buffers and a preview
 * bitmap, then finishes or validates a scan run. It also copies camera frames into caller-owned
 * row pointers and draws decode overlays on the UI thread. The laser path depends on shared state
 * and call order: `calcSubV0` makes the next scan set `subV0` and `digitalGain`, each received
 * scan uses and then advances `scanCount`, and the completion handler trims that count and sets
 * `dataAcquireCompletedEvent`. Defining TRACE here keeps the `System.Diagnostics.Trace` calls
 * below in the build.
 */
#define TRACE

using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using TruCheckCoreManaged;
using TruCheckUSB.TruCheckRemote;
using Rectangle = System.Drawing.Rectangle;


namespace TruCheckUSB {
    
    
    /// <summary>
    /// ZendaNor
    /// </summary>
    public partial class ZendaNor : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
#pragma warning disable 1591
        
        /// <summary>
        /// Runs once per printed page; setting `HasMorePages` to true makes the printing system
        /// call it again. `streamToPrint` keeps its read position between calls, so each page
        /// resumes where the last one stopped. A strip report is a plain one-column listing. The
        /// full report draws a header and then fills a left column followed by a right column.
        /// `isPageTwo` is local and means "right column of this page", not a second sheet.
        /// </summary>
        private void resultPrinter_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
            int length, displayLines;
            int line = 0;
            bool isPageTwo = false;
            float leftMargin = 50.0f;
            float topMargin = 50.0f;
            float x = 0;
            float y = topMargin;
            
            // `printQualityDone` is a small state value. It becomes 16 at the "Print Quality
            // Parameters:" heading and 1 at the next section heading, and the value 1 moves output
            // into the right column.
            printQualityDone = 0;
            // Paper size is in hundredths of an inch, so 850 by 1100 is an 8.5 by 11 inch letter
            // sheet.
            e.PageSettings.PaperSize = new System.Drawing.Printing.PaperSize("WBLetter", 850, 1100);
            
            if (this.isStripReport)
            {
                line = 0;
                float linesPerPage = 0.0f;
                
                printFont = new System.Drawing.Font("Lucida Console", 9, System.Drawing.FontStyle.Regular);
                // Lines that fit between the margins. For example, a margin-bounds height of 900
                // with a 15-unit font gives 60.
                linesPerPage = e.MarginBounds.Height / printFont.GetHeight(e.Graphics);
                string lineStr = this.streamToPrint.ReadLine();
                while (lineStr != null)
                {
                    line++;
                    // Lines are placed by count rather than by adding heights, so the first line
                    // sits one line height below `topMargin`.
                    y = topMargin + (line * printFont.GetHeight(e.Graphics));
                    e.Graphics.DrawString(lineStr, printFont, System.Drawing.Brushes.Black, leftMargin, y, new System.Drawing.StringFormat());
                    
                    // The line is drawn before this test, so a page holds up to the whole number
                    // of `linesPerPage` plus one. After the break, `lineStr` still holds that
                    // drawn line, so it is not printed again; the next page starts with the
                    // following `ReadLine`.
                    if (line > linesPerPage)
                    {
                        break;
                    }

                    lineStr = this.streamToPrint.ReadLine();
                }

                if (lineStr != null)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    // Clearing the flag means the next print job uses the full report layout
                    // unless the flag is set again.
                    this.isStripReport = false;
                    e.HasMorePages = false;
                }
                
                return;
            }

            Rectangle imageArea = new Rectangle((int)leftMargin, (int)y, 80, 80);
            e.Graphics.DrawImage(this.logoImage, imageArea);
            
            printFont = new System.Drawing.Font("Lucida Console", 14, System.Drawing.FontStyle.Bold);
            string str = "Ralmevio TruCheck USB Verification Report" ;
            // Centering treats text width as character count times a fixed advance (12.3 at 14 pt,
            // 8.0 at 9 pt). `PageBounds.Width / 2` is integer division. For example, a
            // 40-character title on an 850-wide page gives x = 425 - 246 = 179.
            x = e.PageBounds.Width / 2 - (12.3f * str.Length) / 2;
            e.Graphics.DrawString(str, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
            // The title is followed by 1.25 line heights. Later header lines advance by one
            // height, and the last one by three.
            y = y + (printFont.GetHeight(e.Graphics) * 1.25f);

            printFont = new System.Drawing.Font("Lucida Console", 9, System.Drawing.FontStyle.Bold);
            x = e.PageBounds.Width / 2 - (8.0f * verificationDateTime.Length) / 2;
            e.Graphics.DrawString(verificationDateTime, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
            y = y + printFont.GetHeight(e.Graphics);

            str = "Software Version: " + "3.03.74";
            x = e.PageBounds.Width / 2 - (8.0f * str.Length) / 2;
            e.Graphics.DrawString(str, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
            y = y + printFont.GetHeight(e.Graphics);

            str = "www.verifier.example";
            x = e.PageBounds.Width / 2 - (8.0f * str.Length) / 2;
            e.Graphics.DrawString(str, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
            y = y + printFont.GetHeight(e.Graphics);
            
            // The field is incremented before it is printed, so after each page it holds the
            // number of the page just printed.
            str = "Page " + System.Convert.ToString(++this.reportPage);
            x = e.PageBounds.Width / 2 - (8.0f * str.Length) / 2;
            e.Graphics.DrawString(str, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
            y = y + (printFont.GetHeight(e.Graphics) * 3.0f);

            // From here on `topMargin` is the first body line below the header, so a jump to the
            // right column lines up with the start of the left column.
            topMargin = y;

            while ((str = this.streamToPrint.ReadLine()) != null)
            {
                if (str == null)
                {
                    break;
                }

                // Grade, summary and warning lines switch to 10 pt bold and end the top part of
                // the report. `topOfReport` is a field, so this lasts across pages. Because &&
                // binds tighter than ||, the table-header test needs DATA, FIELD NAME and CHECK
                // all on the same line.
                if (str.IndexOf("Overall ISO15415 Grade:") != -1 ||
                    str.IndexOf("Overall ANSI Grade:") != -1 || 
                    str.IndexOf("AIM (ISO16022) Grade:") != -1 ||
                    str.IndexOf("AS9132 Grade:") != -1 ||
                    str.IndexOf("Primary Component:") != -1 ||
                    str.IndexOf("Primary Comp Grade:") != -1 ||
                    str.IndexOf("Secondary Component:") != -1 ||
                    str.IndexOf("Secondary Comp Grade:") != -1 ||
                    str.IndexOf("Overall Symbol Grade:") != -1 ||
                    str.IndexOf("MIL-130N Acceptance:") != -1 ||
                    str.IndexOf("MIL-130N Application format:") != -1 ||
                    str.IndexOf("Overall ISO29158 Grade:") != -1 ||
                    str.IndexOf("GS1 Data Format:") != -1 ||
                    str.IndexOf("[Warning]") != -1 || 
                    str.IndexOf("DATA") != -1 && str.IndexOf("FIELD NAME") != -1 && str.IndexOf("CHECK") != -1 ||
                    str.IndexOf("Coupon Interpretation:") != -1)
                {
                    topOfReport = false;
                    printFont = new System.Drawing.Font("Lucida Console",  10, System.Drawing.FontStyle.Bold);
                }
                else if (str.IndexOf("Data:") != -1)
                {
                    // A "Data:" line while still in the top part, when the core reports Kanji
                    // indexes, turns on `printKanjiData`; that line is then replaced further down.
                    if (topOfReport && tcObj.GetNumKanjiIndexes() > 0)
                    {
                        printKanjiData = true;
                    }
                }
                else if (str.Equals("ASCII Values:") ||
                    str.Equals("General Characteristics:") ||
                    str.Equals("Data Matrix Codewords:") ||
                    str.Equals("Print Quality Parameters:") ||
                    str.Equals("AIM (ISO16022) Quality Parameters:") ||
                    str.Equals("QR Codewords:") ||
                    str.Equals("AS9132 Quality Parameters:") ||
                    str.Equals("Modulation Values") ||
                    str.Equals("Symbol Matrix Info:") ||
                    str.Equals("Raw PDF Codewords:") ||
                    str.Equals("Results of each scan:") ||
                    str.Equals("ANSI/ISO Parameter Avg Values:"))
                {
                    // Section headings must match exactly. A heading right after "Print Quality
                    // Parameters:" changes the state from 16 to 1. Any other heading resets it to
                    // 0.
                    if (str.Equals("Print Quality Parameters:"))
                    {
                        printQualityDone = 16;
                    }
                    else if (printQualityDone == 16)
                    {
                        printQualityDone = 1;
                    }
                    else
                    {
                        printQualityDone = 0;
                    }

                    printFont = new System.Drawing.Font("Lucida Console", 9, System.Drawing.FontStyle.Bold);
                }
                else if (!topOfReport)
                {
                    // Once the top part is over, ordinary lines use 9 pt regular. Before that, a
                    // line keeps whatever font the previous line or the header left set.
                    printFont = new System.Drawing.Font("Lucida Console", 9);
                }

                // The move to the right column triggered by the section after the print-quality
                // block happens once per page. If already in the right column, the state stays at
                // 1.
                if (printQualityDone == 1)
                {
                    if (!isPageTwo)
                    {
                        printQualityDone = 0;
                        isPageTwo = true;
                        y = topMargin;
                    }
                }

                // The right column starts at the page midpoint, for example x = 425 on an 850-wide
                // page.
                x = isPageTwo ? e.PageBounds.Width / 2 : leftMargin;
                // 41 is the wrap width in characters for normal text.
                displayLines = 41;
                
                // In Kanji mode the "Data:" label is drawn here. The line is then replaced by
                // `decodedData` in a larger font wrapped at 20 characters. If the core now reports
                // no Kanji indexes, `str` becomes empty and nothing is drawn. `printKanjiData` is
                // not cleared here, so this applies to every line until `topOfReport` goes false.
                if (printKanjiData && topOfReport)
                {
                    if (tcObj.GetNumKanjiIndexes() > 0)
                    {
                        e.Graphics.DrawString("Data:", printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
                        y = y + printFont.GetHeight(e.Graphics);
                        str = this.decodeResults.decodedData;
                        printFont = new System.Drawing.Font("MS Gothic", 12, System.Drawing.FontStyle.Regular);
                        displayLines = 20;
                    }
                    else
                    {
                        str = "";
                    }
                }

                length = str.Length;

                if (length > 0)
                {
                    if (length > displayLines)
                    {
                        // Number of chunks, rounded up. For example, 100 characters at 41 gives 2
                        // + 1 = 3 chunks: characters 0-40, 41-81, and the last 18 (82-99).
                        length = (length / displayLines) + ((length % displayLines > 0) ? 1 : 0);
                        for (int i = 0; i < length; i++)
                        {
                            string strLine = str.Substring(i * displayLines, ((i == (length - 1)) ? str.Length - (i * displayLines) : displayLines));
                            // Leading spaces are trimmed from each chunk so wrapped continuation
                            // lines start flush with the column.
                            strLine = strLine.TrimStart(" ".ToCharArray());
                            e.Graphics.DrawString(strLine, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
                            y = y + printFont.GetHeight(e.Graphics);
                        }
                    }
                    else
                    {
                        e.Graphics.DrawString(str, printFont, System.Drawing.Brushes.Black, x, y, new System.Drawing.StringFormat());
                        y = y + printFont.GetHeight(e.Graphics);
                    }
                }
                
                // A wrap width of 20 marks a Kanji block; an extra blank line follows it.
                if (displayLines == 20)
                {
                    y = y + printFont.GetHeight(e.Graphics);
                }

                // The bottom limit is the page height minus 100 (1000 on an 1100 page).
                // Overflowing the left column moves to the top of the right column. Overflowing
                // the right column breaks with `str` still non-null, which requests another page.
                // The line that overflowed has already been drawn, so it is not lost.
                if (!isPageTwo && y > e.PageBounds.Height - 100)
                {
                    isPageTwo = true;
                    y = topMargin;
                }
                else if (isPageTwo && y > (int)e.PageBounds.Height - 100)
                {
                    break;
                }

                line++;
            }

            // `str` is non-null only after the column-overflow break. A null means the stream ran
            // out and the report text is complete.
            if (str != null)
            {
                e.HasMorePages = true;
            }
            else
            {
                // Only a report printed from "print.txt" gets a scan image. A 225-unit slot is
                // tested first. If it does not fit in the left column, the image goes to the top
                // of the right column. If it does not fit in the right column either, another page
                // is requested. On that page the stream is already exhausted, so the header is
                // drawn and control comes straight back here.
                if (this.fname == "print.txt")
                {
                    y = y + 225;
                    if (!isPageTwo && y > e.PageBounds.Height - 100)
                    {
                        y = topMargin;
                        isPageTwo = true;
                    }
                    else
                    {
                        if (isPageTwo)
                        {
                            if (y > e.PageBounds.Height - 100)
                            {
                                isPageTwo = false;
                                e.HasMorePages = true;
                                
                                return;
                            }
                        }

                        // The test slot is removed again so the image is drawn at the current `y`.
                        y = y - 225;
                    }

                    x = isPageTwo ? e.PageBounds.Width / 2 : leftMargin;

                    // No image is printed for a laser scan. The core's scan image is drawn into a
                    // 300 by 225 box and disposed right after. `mPrintJobStatus` counts the images
                    // printed.
                    if (!this.isLaserActive)
                    {
                        Rectangle codeImageArea = new Rectangle((int)x, (int)y, 300, 225);
                        using (System.Drawing.Bitmap resultImage = tcObj.GetScanImage())
                        {
                            e.Graphics.DrawImage(resultImage, codeImageArea);
                        }

                        this.mPrintJobStatus++;
                        y = y + 235;
                    }
                }

                // A second slot of about 235 units is tested below the image in the same way. On
                // overflow from the right column it asks for another page; otherwise the offset is
                // removed again.
                y = y + 234.99998f;
                if (!isPageTwo && y > e.PageBounds.Height - 100)
                {
                    y = topMargin;
                    isPageTwo = true;
                }
                else
                {
                    if (isPageTwo)
                    {
                        if (y > e.PageBounds.Height - 100)
                        {
                            isPageTwo = false;
                            e.HasMorePages = true;
                            return;
                        }
                    }

                    y = y - 234.99998f;
                }

                x = isPageTwo ? e.PageBounds.Width / 2 : leftMargin;

                // The text is done and the image slot fitted, so the print job ends here.
                e.HasMorePages = false;
            }
        }
        
        /// <summary>
        /// Forwards `settings` to the core call of the same name. The completion handler uses it to
        /// read the values the core measured into `systemSettings`.
        /// </summary>
        private void UpdateActiveContextFromCSS(SystemSettings settings)
        {
            tcObj.UpdateActiveContextFromCSS(settings);
        }
        
        private void UpdateCSSFromActiveContext(SystemSettings settings)
        {
            // Also passes the laser flag and the simple-report setting, cast to `sbyte`.
            tcObj.UpdateCSSFromActiveContext(settings, this.isLaserActive, (sbyte)this.useSimpleReport);
        }

        /// <summary>
        /// Moves into `workingDir` so the relative "CalibrationLog.xml" resolves there.
        /// `RestoreWorkingDirectory` at the end undoes the move. Both catch blocks swallow their
        /// errors, so the restore is always reached. The calibration date uses invariant culture:
        /// abbreviated weekday, day-month-year, and 12-hour time with AM/PM.
        /// </summary>
        private void UpdateCalibrationLog()
        {
            this.ChangeWorkingDirectory(this.workingDir);
            
            this.systemSettings.lastCalDate = System.DateTime.Now.ToString("ddd dd-MMM-yyyy hh:mm:ss tt", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            // Deletes the nocal.dat file in Settings when it exists, so it is gone after any
            // calibration that reaches this log.
            if (System.IO.File.Exists(workingDir + "\\Settings\\nocal.dat"))
            {
                System.IO.File.Delete(workingDir + "\\Settings\\nocal.dat");
            }

            // Check to see if the calibration xml file exists
            // if not create it and write the header for the file
            // if yes navigate it and append a new entry with the current calibration values.
            try
            {
                string calibrationValues = "";
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading fetches no external entities or DTDs.
                doc.XmlResolver = null;
                doc.Load("CalibrationLog.xml");

                calibrationValues += "<Serial>" + this.systemSettings.boardSerial + "</Serial>";
                calibrationValues += "<RMin>" + System.Convert.ToString(this.systemSettings.blackRef) + "</RMin>";
                calibrationValues += "<RMax>" + System.Convert.ToString(this.systemSettings.whiteRef) + "</RMax>";
                calibrationValues += "<RMinPix>" + System.Convert.ToString(this.systemSettings.v0) + "</RMinPix>";
                calibrationValues += "<RMaxPix>" + System.Convert.ToString(this.systemSettings.v1) + "</RMaxPix>";
                calibrationValues += "<MilFactor>" + System.Convert.ToString(this.systemSettings.milFactor) + "</MilFactor>";
                calibrationValues += "<CalibrationDate>" + this.systemSettings.lastCalDate + "</CalibrationDate>";

                // The first existing entry is cloned as a template, so the new entry gets the same
                // element name and its content is replaced by the string built above. A missing or
                // malformed file, or a root with no child, makes this throw. The catch then writes
                // a new file holding only the current entry, replacing whatever was there.
                XmlNode clonedNode = doc.DocumentElement.FirstChild.Clone();
                clonedNode.InnerXml = calibrationValues;
                doc.DocumentElement.AppendChild(clonedNode);
                doc.Save("CalibrationLog.xml");
            }
            catch
            {
                try
                {
                    // The new file is indented with four spaces. `WriteStartDocument(true)` marks
                    // it standalone, with a root holding one entry whose child elements match the
                    // append path above.
                    XmlWriterSettings writerSettings = new XmlWriterSettings();
                    writerSettings.Indent = true;
                    writerSettings.IndentChars = ("    ");
                    writerSettings.CloseOutput = true;
                    writerSettings.CheckCharacters = true;

                    using (XmlWriter writer = XmlWriter.Create("CalibrationLog.xml", writerSettings))
                    {
                        writer.WriteStartDocument(true);
                        writer.WriteStartElement("CalibrationLogValues");
                        writer.WriteStartElement("CalibrationLogValue");
                        writer.WriteElementString("Serial", this.systemSettings.boardSerial);
                        writer.WriteElementString("RMin", System.Convert.ToString(this.systemSettings.blackRef));
                        writer.WriteElementString("RMax", System.Convert.ToString(this.systemSettings.whiteRef));
                        writer.WriteElementString("RMinPix", System.Convert.ToString(this.systemSettings.v0));
                        writer.WriteElementString("RMaxPix", System.Convert.ToString(this.systemSettings.v1));
                        writer.WriteElementString("MilFactor", System.Convert.ToString(this.systemSettings.milFactor));
                        writer.WriteElementString("CalibrationDate", this.systemSettings.lastCalDate);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                        writer.Close();
                    }
                }
                catch
                {
                }
            }

            this.RestoreWorkingDirectory();
        }

        /// <summary>
        /// Copies one laser scan into the next row of `laserImage` while holding that bitmap's
        /// monitor; other code that locks the same object is kept out meanwhile. Preconditions:
        /// `scanLength` must not exceed the bitmap width, and `imageRow` must be below its height.
        /// Otherwise `LockBits` throws.
        /// </summary>
        private unsafe void AddScanToImage(byte* scanPtr, int scanLength)
        {
            System.Threading.Monitor.Enter(this.laserImage);
        
            // The low bit of the last byte carries the scan direction, written by
            // `LaserScanDataReceivedHandler`. Only scans matching `forwardSos` fill a row and
            // advance `imageRow`.
            if ((scanPtr[scanLength - 1] & 0x01) == this.systemSettings.forwardSos)
            {
                Rectangle r = new Rectangle(0, this.imageRow, scanLength, 1);
                System.Drawing.Imaging.BitmapData lockdata = this.laserImage.LockBits(r, ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            
                InteropManager.CopyMemory(lockdata.Scan0, scanPtr, (uint)scanLength);

                this.laserImage.UnlockBits(lockdata);
                this.imageRow++;
            }
        
            System.Threading.Monitor.Exit(this.laserImage);
        }

        /// <summary>
        /// Derives the black offset and gain from the extreme samples in [start, end), treating the
        /// smallest sample as `rBlack` and the largest as `rWhite` on a linear scale. For example,
        /// with rBlack 10, rWhite 90, min 200 and max 1000, there are 10 counts per unit.
        /// `subLaserV0` = 200 - 100 = 100, and the 100-reflectance level is 1000 + 100 = 1100.
        /// `subV0` becomes 84 and the gain 192/1000 = 0.192. Integer division truncates each step.
        /// </summary>
        private void CalculateUsbLaserSubV0(ushort[] hByte, int start, int end)
        {
            ushort maxNonRefPix = 0;
            ushort minNonRefPix = 32767;
            ushort subLaserV0;
            ushort laserSpread;
            int rBlack = this.tcObj.GetSettingBlackRef();
            int rWhite = this.tcObj.GetSettingWhiteRef();

            for (int i = start; i < end; i++)
            {
                if (hByte[i] > maxNonRefPix)
                {
                    maxNonRefPix = hByte[i];
                }
                if (hByte[i] < minNonRefPix)
                {
                    minNonRefPix = hByte[i];
                }
            }

            // The line is extrapolated back to reflectance 0 to get the offset sample value.
            subLaserV0 = (ushort)(minNonRefPix - ((rBlack * (maxNonRefPix - minNonRefPix)) / (rWhite - rBlack)));
            // `laserSpread` is first the sample span for 100 reflectance units. Adding the offset
            // turns it into the sample level at reflectance 100.
            laserSpread = (ushort)((100 * (maxNonRefPix - minNonRefPix)) / (rWhite - rBlack));
            laserSpread += subLaserV0;

            this.systemSettings.subV0 = subLaserV0 - 16;
            // The gain maps the 0-100 span onto 192 output levels and is capped at 1.0, so samples
            // are never amplified. A zero span gives infinity in double arithmetic, which the cap
            // turns into 1.0.
            this.systemSettings.digitalGain = (192.0) / (laserSpread - subLaserV0);
            if (systemSettings.digitalGain > 1.0)
            {
                this.systemSettings.digitalGain = 1.0;
            }
        }
        
        public void UpdateLetterGrid()
        {
            this.letterGrid.UpdateLetterGrid();
        }

        public void Update2DLetterGrid()
        {
            this.letterGrid2D.UpdateLetterGrid();
        }

        /// <summary>
        /// Passes the configured `scanCount` setting, not the running `scanCount` field.
        /// </summary>
        public void ClearLetterGrid()
        {
            this.letterGrid.ClearGrid(systemSettings.scanCount);
        }

        public void Clear2DLetterGrid()
        {
            this.letterGrid2D.ClearGrid();
        }

        /// <summary>
        /// Called once per laser scan. It converts each sample to `(sample - subV0) * digitalGain`,
        /// clamped so values above 254 become 254, and packs four bytes per 32-bit word into the
        /// core's buffer for scan `scanCount`. It records length and trim, stamps the direction
        /// bit, mirrors forward scans into the preview image, and has the core analyze the scan.
        /// `scanCount` advances last, so every call here sees this scan's index.
        /// </summary>
        private unsafe void LaserScanDataReceivedHandler(ushort[] hByte, int scanNum, byte scanDir)
        {
            byte pixelCap = 254;
            ushort[] tempPixels = new ushort[4];
            int sampleCount = hByte.Length;
            uint tempUint = 0;
            // The first scan after `calcSubV0` is set recomputes `subV0` and `digitalGain` from
            // its own samples; later scans reuse them.
            if (this.calcSubV0)
            {
                CalculateUsbLaserSubV0(hByte, 0, hByte.Length);
                this.calcSubV0 = false;
            }

            // Samples beyond `SAMPLES_PER_SCAN` are dropped, and the recorded length is the capped
            // count.
            if (sampleCount > ZendaNor.SAMPLES_PER_SCAN)
            {
                sampleCount = ZendaNor.SAMPLES_PER_SCAN;
            }

            int i;
            int iterationCount;
            
            int* scanLengthsPtr = tcObj.GetScanLenArray();
            int* scanTrimsPtr = tcObj.GetScanTrimArray();
            
            // `tempByte` points at the bytes of `tempUint`, so filling the four bytes and storing
            // the uint writes them to the buffer in the same order.
            byte* tempByte = (byte*)&tempUint;
            uint** imageScansPtr = tcObj.GetImageScansArray();
            
            i = 0;
            iterationCount = 0;
            for (; iterationCount < (sampleCount / 4); iterationCount++)
            {
                // With the example values (`subV0` 84, gain 0.192), a sample of 1000 becomes (1000
                // - 84) * 0.192 = 175.9, which the ushort cast truncates to 175.
                tempPixels[0] = (ushort)((hByte[i] - this.systemSettings.subV0) * this.systemSettings.digitalGain);
                tempPixels[1] = (ushort)((hByte[i + 1] - this.systemSettings.subV0) * this.systemSettings.digitalGain);
                tempPixels[2] = (ushort)((hByte[i + 2] - this.systemSettings.subV0) * this.systemSettings.digitalGain);
                tempPixels[3] = (ushort)((hByte[i + 3] - this.systemSettings.subV0) * this.systemSettings.digitalGain);

                tempByte[0] = tempPixels[0] > pixelCap ? pixelCap : (byte)tempPixels[0];
                tempByte[1] = tempPixels[1] > pixelCap ? pixelCap : (byte)tempPixels[1];
                tempByte[2] = tempPixels[2] > pixelCap ? pixelCap : (byte)tempPixels[2];
                tempByte[3] = tempPixels[3] > pixelCap ? pixelCap : (byte)tempPixels[3];

                ((uint*)imageScansPtr[this.scanCount])[iterationCount] = tempUint;
                
                i = i + 4;
            }

            // Leftover samples fill a last partial word. For example, 1001 samples give 250 full
            // words and one leftover in word 250. `tempUint` is zeroed first, so its unused bytes
            // are 0.
            int leftOver = sampleCount % 4;
            
            if (leftOver != 0)
            {
                tempUint = 0;
                
                for (int j = 0; j < leftOver; j++)
                {
                    tempPixels[j] = (ushort)((hByte[i + j] - this.systemSettings.subV0) * this.systemSettings.digitalGain);
                    tempByte[j] = tempPixels[j] > 254 ? pixelCap : (byte)tempPixels[j];
                }

                ((uint*)imageScansPtr[this.scanCount])[iterationCount] = tempUint;
            }

            // The trim is reset to 0. Right after, the low bit of the last stored byte is
            // overwritten by `scanDir`, so a last value of 175 becomes 174 when the direction is
            // 0.
            scanLengthsPtr[scanCount] = sampleCount;
            scanTrimsPtr[scanCount] = 0; 

            ((byte*)imageScansPtr[this.scanCount])[sampleCount - 1] &= 0xFE;
            ((byte*)imageScansPtr[this.scanCount])[sampleCount - 1] |= scanDir;

            if ((scanDir & 1) == systemSettings.forwardSos)
            {
                AddScanToImage((byte*)imageScansPtr[this.scanCount], sampleCount);
            }

            // The core analyzes the scan before any calibration step, and calibration mode is
            // passed through.
            tcObj.AnalyzeCapturedScan(this.scanCount, this.inCalibrateMode);
            if (this.inCalibrateMode)
            {
                tcObj.CalibrateLaserRemote(this.scanCount);
            }

            scanCount++;
        }

        /// <summary>
        /// Runs when a laser scan run ends. In calibration mode it validates the measured levels,
        /// logs the result, and reports success or an error code. It then records a position for
        /// each kept scan and releases anyone waiting on `dataAcquireCompletedEvent`.
        /// </summary>
        private void LaserScanCompletedHandler(object source)
        {
            string msgBoxText, caption;
            if (this.inCalibrateMode)
            {
                // The levels the core measured are fetched first, so the check and the log below
                // see them.
                UpdateActiveContextFromCSS(this.systemSettings);
                // check the validity of the v0 and v1 here
                // to see if is in [0, 128) and [128, 255) respectively
                // and for lasers check if ForwardScan and ReverseScan are found
                bool v0v1CorrectRanges = (systemSettings.v0 >= 0 && systemSettings.v0 < 128) && (systemSettings.v1 >= 128 && systemSettings.v1 < 255);
                // Both the forward and the reverse scan must be found. The core reports each as
                // nonzero when found.
                bool foundScans = (tcObj.FoundForwardScan() != 0) && (tcObj.FoundReverseScan() != 0);

                // Calibration mode is cleared before logging, so later scans are not treated as
                // calibration scans. The log is written whether or not the checks pass.
                this.inCalibrateMode = false;
                UpdateCalibrationLog();

                if (v0v1CorrectRanges && foundScans)
                {
                    // On success, the settings are passed to the core again before the remote
                    // configuration is saved.
                    UpdateActiveContextFromCSS(this.systemSettings);
                    this.activeRemotePanel.SaveRemoteConfig();
                    
                    caption = StringResources == null ? "Calibration Successful" : (string)StringResources["successfullySetRmaxRminAndPixPerMil"];
                    msgBoxText = StringResources == null ? "Successfully set RMax and RMin" : (string)StringResources["successfullySetRmaxRminAndPixPerMil"];
                    ShowMessageBox(msgBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // The error code is a bit set: 1 means v0 or v1 is out of range, and 2 means a
                    // scan direction was not found. Both failures show code 3.
                    short errorCode = 0x00;
                    
                    if(!v0v1CorrectRanges)
                    {
                        errorCode |= 0x01;
                    }

                    if (!foundScans)
                    {
                        errorCode |= 0x02;
                    }

                    ShowMessageBox("Unable to set RMax and RMin " + string.Format("(Error Code: {0})\n", errorCode) + "Please try calibrating again",
                        "Calibration Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }

            // Unless the run was aborted, `scanCount` is reduced by two and each remaining index
            // gets its position in mils from the active panel. For example, 12 received scans
            // leave indices 0-9 positioned and `scanCount` at 10. The event is set either way.
            if (this.abortScan != 1)
            {
                scanCount -= 2;
                for (int i = 0; i < scanCount; i++)
                {
                    tcObj.SetCapturedScanPositions(i, (uint)this.activeRemotePanel.GetScanPositionInMils(i));
                }
            }

            this.dataAcquireCompletedEvent.Set();
        }

        /// <summary>
        /// In standby the start button shows the resume text (localized when resources exist).
        /// Leaving standby restores `initialButtonText`.
        /// </summary>
        private void LaserStandbyStateChangedHandler(bool inStandbyMode)
        {
            if (inStandbyMode)
            {
                ChangeScanMode(this.StringResources == null ? "Resume" : (string)this.StringResources["startBtnState3Text"]);
            }
            else
            {
                ChangeScanMode(initialButtonText);
            }
        }

        /// <summary>
        /// `Join` blocks the caller until any running decode thread finishes, so a save or load
        /// never overlaps a decode. Action types other than these two do nothing after the wait.
        /// </summary>
        private void DeviceActionHandler(ActionType aType)
        {
            if (this.decodeThread != null)
            {
                if (this.decodeThread.IsAlive)
                {
                    this.decodeThread.Join();
                }
            }
            switch (aType)
            {
                case ActionType.SaveConfig:
                    UpdateActiveContextFromCSS(this.systemSettings);
                    this.activeRemotePanel.SaveRemoteConfig();
                    break;

                case ActionType.LoadConfig:
                    LoadConfig();
                    break;
            }
        }

        /// <summary>
        /// Calls from other threads are re-dispatched to the UI thread with a blocking `Invoke` and
        /// re-enter this method. The first match wins: a laser remote is refused while in multi
        /// mode. A press on a panel other than the active one makes that panel active and does not
        /// trigger. Only a Trigger from the active panel raises `TriggerEvent`. Nothing happens
        /// when no panel is active.
        /// </summary>
        private void StartButtonHandler(object source, StartButtonEvent sEvent)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (this.activeRemotePanel != null)
                {
                    if (((source)as RemotePanel).TypeOfRemote == TruCheckUSB.TruCheckRemote.RemoteType.Laser && inMultiMode)
                    {
                        if (StringResources == null)
                        {
                            ShowMessageBox("Multi Mode is not available on Laser remotes." ,"Unable to switch to remote", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            ShowMessageBox((string)StringResources["noMultiModeForLasers"],
                                (string)StringResources["noMultiModeForLasersTitle"], MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    else if (this.activeRemotePanel != ((source)as RemotePanel))
                    {
                        SetActiveRemotePanel(((source)as RemotePanel));
                    }
                    else if (sEvent == StartButtonEvent.Trigger)
                    {
                        if (TriggerEvent != null)
                        {
                            TriggerEvent(this, null);
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(new StartButtonHandler(this.StartButtonHandler), new object[] { source, sEvent });
            }
        }
        
        /// <summary>
        /// Uses `subV0` as the camera black level and forces image correction on for one full-frame
        /// capture. The previous correction state is restored afterwards; the black level is left
        /// at `subV0`.
        /// </summary>
        private unsafe void FncCaptureShadeCorrectedImage(short subV0, byte** cam_row)
        {
            bool imageCorrectionState = truCheckCamera.ImageCorrection;

            truCheckCamera.BlackLevel = (ushort)subV0;
            this.truCheckCamera.ImageCorrection = true;
            FncCaptureVideoImage(cam_row, 0, 0, 0, 0);
            this.truCheckCamera.ImageCorrection = imageCorrectionState;
        }

        /// <summary>
        /// Fills the caller's row pointers with one frame. `cam_row` must hold `imageHeight`
        /// pointers, each to at least a row's width of bytes. With an authentic, present camera, a
        /// fresh scan is started and row i is copied from offset i * `imageWidth` of the camera's
        /// image memory. Otherwise rows come from the camera's `ScanImage` bitmap, locked read-only
        /// as 8 bits per pixel. The start and end arguments do not limit the copy, and 0 is
        /// returned in every case.
        /// </summary>
        private unsafe int FncCaptureVideoImage(byte** cam_row, uint start_row, uint start_col, uint end_row, uint end_col)
        {
            System.Diagnostics.Trace.IndentLevel = 2;
            System.Diagnostics.Trace.WriteLine("Begin CapImg");
            System.Diagnostics.Trace.Flush();
            
            if (this.isAuthentic && this.cameraPresent)
            {
                this.truCheckCamera.BeginScan();
                byte* imagePtr = (byte*)this.truCheckCamera.GetImageMem().ToPointer();
                if (imagePtr != null && cam_row != null)
                {
                    for (int i = 0; i < this.imageHeight; i++)
                    {
                        InteropManager.CopyMemory(cam_row[i], imagePtr + (i * this.imageWidth), this.imageWidth);
                    }
                }
            }
            else
            {
                if (this.truCheckCamera != null)
                {
                    System.Drawing.Bitmap tempImage = this.truCheckCamera.ScanImage;
                    if (cam_row != null && tempImage != null)
                    {
                        Rectangle r = new Rectangle(0, 0, tempImage.Width, tempImage.Height);
                        System.Drawing.Imaging.BitmapData bitmapData = tempImage.LockBits(r, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

                        byte* scanPtr = (byte*)bitmapData.Scan0.ToPointer();
                        for (int i = 0; i < this.imageHeight; i++)
                        {
                            InteropManager.CopyMemory(cam_row[i], scanPtr + (i * tempImage.Width), (uint)tempImage.Width);
                        }

                        tempImage.UnlockBits(bitmapData);
                    }
                }
            }

            System.Diagnostics.Trace.IndentLevel = 2;
            System.Diagnostics.Trace.WriteLine("Done CapImg");
            System.Diagnostics.Trace.Flush();
            return 0;
        }

        private void FncStoreImageUsedToDecode()
        {
            this.truCheckCamera.SaveImageUsedToDecode();
        }

        /// <summary>
        /// A value of 0 stops image updates and sends 0xFF to the lights. Any other value resumes
        /// updates and restores `lastSelectedLights` through the camera's `RemotePanel` interface.
        /// </summary>
        private void FncSetCameraLights(int value)
        {
            if (value == 0)
            {
                this.truCheckCamera.UpdateImage = false;
                this.truCheckCamera.SetLighting(0xFF);
            }
            else
            {
                this.truCheckCamera.UpdateImage = true;
                ((RemotePanel)this.truCheckCamera).SetLighting(this.systemSettings.lastSelectedLights);
            }
        }

        private double FncSetVideoExposure(double value)
        {
            // Returns whatever the camera returns from `SetExposureTime`.
            double rv = this.truCheckCamera.SetExposureTime(value);
            return rv;
        }

        /// <summary>
        /// Computes a zoom rectangle around a code region. `codeScale` is the smaller of the two
        /// factors that would grow the region to 80% of the frame. For example, on a 640x480 frame
        /// a 100x100 code at (300,200) gives min(5.12, 3.84) = 3.84. The area then becomes 166x125
        /// at (266,187), centered on the code. When the scale is 1.0 or less, `codeScale` is still
        /// updated but `codeArea` keeps its previous value. `num_quad` does not affect the result.
        /// </summary>
        private void FncSetCodeArea(int x, int y, int width, int height, int num_quad)
        {
            int temp_x, temp_y;

            float temp_scale_x = (float)(this.imageWidth * 0.8 / Math.Abs(width));
            float temp_scale_y = (float)(this.imageHeight * 0.8 / Math.Abs(height));

            if (temp_scale_x <= temp_scale_y)
            {
                this.codeScale = temp_scale_x;
            }
            else
            {
                this.codeScale = temp_scale_y;
            }

            if (this.codeScale > 1.0)
            {
                temp_x = (int)(x - ((this.imageWidth / this.codeScale) - width) / 2);
                
                // A negative corner is moved to 1, and one past the frame is moved to the last
                // pixel. The width and height are not reduced to match.
                if (temp_x < 0)
                {
                    temp_x = 1;
                }

                if (temp_x > this.imageWidth)
                {
                    temp_x = (int)(this.imageWidth - 1);
                }

                temp_y = (int)(y - ((this.imageHeight / this.codeScale) - height) / 2);
                
                if (temp_y < 0)
                {
                    temp_y = 1;
                }

                if (temp_y > this.imageHeight)
                {
                    temp_y = (int)(this.imageHeight - 1);
                }

                width = (int)(this.imageWidth / this.codeScale);
                height = (int)(this.imageHeight / this.codeScale);

                this.codeArea = new Rectangle(temp_x, temp_y, width, height);
            }
        }

        /// <summary>
        /// Draws a marker circle synchronously on the active panel's dispatcher. i is the row and j
        /// the column, so i sets `Top` and j sets `Left`, each shifted by the radius so the circle
        /// is centered. Color codes 2 and 10 are green, 14 is yellow, and any other code is red.
        /// Without `fillCircle`, the fill is fully transparent white and only the 50%-opacity
        /// outline shows.
        /// </summary>
        private void FncDrawACircle(float centerPoint_i, float centerPoint_j, float diameter, int pixcolor)
        {
            this.activeRemotePanel.Dispatcher.Invoke(new Action(() =>
            {
                float deltaV = centerPoint_j - diameter / 2;
                float deltaU = centerPoint_i - diameter / 2;
                Color c;
                Brush fillBrush;
                Brush strokeBrush;

                switch (pixcolor)
                {
                    case 2:
                    case 10:
                        c = Colors.Green;
                        break;

                    case 14:
                        c = Colors.Yellow;
                        break;

                    default:
                        c = Colors.Red;
                        break;
                }

                if (this.fillCircle)
                {
                    fillBrush = new SolidColorBrush(c) { Opacity = 0.3 };
                }
                else
                {
                    fillBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255)) { Opacity = 0.3 };
                }

                strokeBrush = new SolidColorBrush(c) { Opacity = 0.5 };

                GridCircle circle = new GridCircle() { Fill = fillBrush, Width = diameter, Height = diameter, Stroke = strokeBrush, StrokeThickness = 1.0 };
                // In multi mode, coordinates are relative to the current selected area and the
                // circle is added to that area's grid. Otherwise they are relative to
                // `originX`/`originY` and drawn on the camera view.
                if (InMultiMode)
                {
                    circle.Top = (double)(deltaU - SelectedAreas[currentSymbolIndex].Top);
                    circle.Left = (double)(deltaV - SelectedAreas[currentSymbolIndex].Left);
                    SelectedAreas[currentSymbolIndex].AddElementToGrid(circle);
                }
                else
                {
                    circle.Top = (double)(deltaU - this.originY);
                    circle.Left = (double)(deltaV - this.originX);
                    this.truCheckCamera.DrawElementAsVisual(circle);
                }
                circle = null;
            }));
        }

        /// <summary>
        /// Draws a line between two image points on the active panel's dispatcher. If either
        /// endpoint lies outside [0, `imageHeight`] by [0, `imageWidth`], nothing is drawn. Rows
        /// (i) become Y and columns (j) become X, and `width` is the stroke thickness.
        /// </summary>
        private void FncDrawSegmentLine(int pixcolor, float P1i, float P1j, float P2i, float P2j, int width)
        {
            this.activeRemotePanel.Dispatcher.Invoke(new Action(() =>
            {
                Brush fillBrush;
                if ((P1i < 0) || (P1i > this.imageHeight))
                {
                    return;
                }
                if ((P1j < 0) || (P1j > this.imageWidth))
                {
                    return;
                }
                if ((P2i < 0) || (P2i > this.imageHeight))
                {
                    return;
                }
                if ((P2j < 0) || (P2j > this.imageWidth))
                {
                    return;
                }

                switch (pixcolor)
                {
                    case 1:
                        fillBrush = new SolidColorBrush(Colors.Blue);
                        break;

                    case 2:
                        fillBrush = new SolidColorBrush(Colors.Green);
                        break;

                    case 4:
                        fillBrush = new SolidColorBrush(Colors.Red);
                        break;

                    case 5:
                        fillBrush = new SolidColorBrush(Colors.Purple);
                        break;

                    case 13:
                        fillBrush = new SolidColorBrush(Colors.Magenta);
                        break;

                    case 14:
                        fillBrush = new SolidColorBrush(Colors.Yellow);
                        break;

                    default:
                        fillBrush = new SolidColorBrush(Colors.OrangeRed);
                        break;
                }

                // One shared brush opacity of 0.75 applies to every line color.
                fillBrush.Opacity = 0.75;

                GridLine l = null;
                if (InMultiMode)
                {
                    l = new GridLine()
                    {
                        X1 = (double)(P1j - SelectedAreas[currentSymbolIndex].Left),
                        X2 = (double)(P2j - SelectedAreas[currentSymbolIndex].Left),
                        Y1 = (double)(P1i - SelectedAreas[currentSymbolIndex].Top),
                        Y2 = (double)(P2i - SelectedAreas[currentSymbolIndex].Top),
                        Stroke = fillBrush, StrokeThickness = (double)width
                    };

                    SelectedAreas[currentSymbolIndex].AddElementToGrid(l);
                }
                else
                {
                    l = new GridLine() { 
                        X1 = (double)(P1j - this.originX),
                        X2 = (double)(P2j - this.originX),
                        Y1 = (double)(P1i - this.originY),
                        Y2 = (double)(P2i - this.originY),
                        Stroke = fillBrush, StrokeThickness = (double)width 
                    };

                    truCheckCamera.DrawElementAsVisual(l);
                }

                l = null;
            }));
        }

        /// <summary>
        /// Marks one pixel as a 1x1 circle in the color for `pixcolor`, with unlisted codes drawn
        /// orange. It draws only outside multi mode; in multi mode the call has no effect.
        /// </summary>
        private void FncPixelOnScreen(int i, int j, int pixcolor)
        {
            this.activeRemotePanel.Dispatcher.Invoke(new Action(() =>
            {
                Brush fillBrush;

                switch (pixcolor)
                {
                    case 0:
                        fillBrush = new SolidColorBrush(Colors.Black);
                        break;

                    case 3:
                        fillBrush = new SolidColorBrush(Colors.Green);
                        break;

                    case 5:
                        fillBrush = new SolidColorBrush(Colors.Red);
                        break;

                    case 7:
                        fillBrush = new SolidColorBrush(Colors.Yellow);
                        break;

                    case 9:
                        fillBrush = new SolidColorBrush(Colors.Blue);
                        break;

                    case 11:
                        fillBrush = new SolidColorBrush(Colors.Purple);
                        break;

                    case 13:
                        fillBrush = new SolidColorBrush(Colors.LightBlue);
                        break;

                    default:
                        fillBrush = new SolidColorBrush(Colors.Orange);
                        break;
                }

                if (!InMultiMode)
                {
                    GridCircle circle = new GridCircle() { Top = (double)(i - this.originY), Left = (double)(j - this.originX), Fill = fillBrush, Width = 1, Height = 1, Stroke = fillBrush, StrokeThickness = 1 };
                    this.truCheckCamera.DrawElementAsVisual(circle);
                    circle = null;
                }
            }));
        }
#pragma warning restore 1591
    }
}
