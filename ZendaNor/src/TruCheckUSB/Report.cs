using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace TruCheckUSB
{
    /// <summary>
    /// Turns the verification engine's report.xml into the strings the result tabs show and the
    /// HTML and PDF report files. The XML it reads:
    /// <code>
    /// &lt;VerificationReport&gt;
    ///   &lt;ReportHeader&gt;  element per header line (SerialNumber, SoftwareVersion, ...), and
    ///     &lt;UserInfo&gt; UserName, CompanyName, LogoImageURL, BatchNumber, JobNumber, ProductName
    ///   &lt;SymbolData symbolID="0"&gt;  one per verified area, numbered from 0
    ///     Symbology, DecodedData, Rows, Columns, ISO15415Grade (the overall grade), ISO16022Grade,
    ///     AS9132Grade, Mil130FormatGrade (data format), Mil130QualityGrade (acceptance),
    ///     StabilityResult
    ///     &lt;ReportSection sectionID="2" sectionType="Quality" sectionTitle="..."&gt;
    ///       &lt;Heading&gt;text&lt;/Heading&gt; and &lt;Row&gt;&lt;Cell grade="A"&gt;text&lt;/Cell&gt;...&lt;/Row&gt;
    ///     &lt;ReportSection sectionID="23" sectionType="Image" sectionTitle="..."&gt;
    ///       &lt;BinaryData&gt;image file beside report.xml&lt;/BinaryData&gt;
    /// </code>
    /// sectionType Quality, Data, General and Advanced feed the four detail tabs; the report files
    /// hold every section whose print setting (see SectionPrinted) is on.
    /// </summary>
    public class Report
    {
        public event MessageBoxEventHandler OnMessageBox;

        private XmlDocument reportXml;
        private string reportDir;
        private SystemSettings[] settings;
        private int currentSettings;
        private int[] areaDecodeType;
        private XmlNode currentSymbol;
        private bool pdfReady;

        static Report()
        {
            // Windows' own fonts where there are some, else the fonts PDFsharp ships.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            // Used when a requested face such as Arial cannot be found.
            GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        /// <summary>
        /// True once the PDF of the current results is written.
        /// </summary>
        public bool PDFready
        {
            get { return pdfReady; }
        }

        public void ClearResults()
        {
            reportXml = null;
            currentSymbol = null;
            pdfReady = false;
        }

        public void CreateAreaDecodeType(int areaCount)
        {
            areaDecodeType = new int[areaCount];
        }

        /// <summary>
        /// decodeType 1 marks a linear (1D) area, anything else a 2D one.
        /// </summary>
        public void SetAreaDecodeType(int areaCount, int index, int decodeType)
        {
            // A changed area count recreates the array, dropping the types set so far.
            if (areaDecodeType == null || areaDecodeType.Length != areaCount)
                CreateAreaDecodeType(areaCount);
            // index must be below areaCount.
            areaDecodeType[index] = decodeType;
        }

        /// <summary>
        /// Sets field under parentPath/nodeName to newData, adding the elements that are missing.
        /// </summary>
        public void AddReplaceXMLNode(string xmlFileName, string field, string newData, string parentPath, string nodeName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlFileName);
                XmlNode parent = doc.SelectSingleNode(parentPath);
                // parentPath must already exist, or the exception is reported and nothing is
                // saved. nodeName and field are each created as one element, so they must be plain
                // element names when missing.
                XmlNode node = parent.SelectSingleNode(nodeName) ?? parent.AppendChild(doc.CreateElement(nodeName));
                XmlNode fieldNode = node.SelectSingleNode(field) ?? node.AppendChild(doc.CreateElement(field));
                fieldNode.InnerText = newData;
                doc.Save(xmlFileName);
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        public void RemoveXMLNode(string xmlFileName, string field, string parentPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(xmlFileName);
                foreach (XmlNode node in doc.SelectNodes(parentPath + "/" + field))
                    node.ParentNode.RemoveChild(node);
                // Saved even when nothing matched.
                doc.Save(xmlFileName);
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        public void ProcessXML(string xmlFileName, SystemSettings systemSettings)
        {
            ProcessXML(xmlFileName, new SystemSettings[] { systemSettings });
        }

        /// <summary>
        /// Reads the results; areaSettings[i] holds the settings of symbol i.
        /// </summary>
        public void ProcessXML(string xmlFileName, SystemSettings[] areaSettings)
        {
            // Cleared first, so a failed load leaves no results from the previous run and PDFready
            // false.
            ClearResults();
            settings = areaSettings;
            currentSettings = 0;
            try
            {
                reportXml = new XmlDocument();
                reportXml.Load(xmlFileName);
                // Image paths in BinaryData are taken relative to report.xml's folder.
                reportDir = Path.GetDirectoryName(Path.GetFullPath(xmlFileName));
                InitializeUIResults(0);
            }
            catch (Exception exception)
            {
                // Load may fail after the document object exists. Null makes the getters return ""
                // and the generators do nothing.
                reportXml = null;
                ShowError(exception);
            }
        }

        public void SetCurrentSettings(int index)
        {
            // Read only by GetStabilityResult, which clamps an index past the end to the last
            // settings.
            currentSettings = index;
        }

        /// <summary>
        /// Selects the symbol that the Main_*, *Details and grade strings below read.
        /// </summary>
        public void InitializeUIResults(int symbolID)
        {
            // A symbolID that is not present leaves currentSymbol null, and every getter below
            // then returns "".
            currentSymbol = reportXml == null ? null : reportXml.SelectSingleNode("/VerificationReport/SymbolData[@symbolID='" + symbolID + "']");
        }

        public string Main_Symbology() { return Value(currentSymbol, "Symbology"); }
        public string Main_DecodedData() { return Value(currentSymbol, "DecodedData"); }
        public string Main_IsoGrade() { return Value(currentSymbol, "ISO15415Grade"); }
        public string Main_AS9132Grade() { return Value(currentSymbol, "AS9132Grade"); }
        public string Main_Iso16022Grade() { return Value(currentSymbol, "ISO16022Grade"); }
        public string Main_ParsingGrade() { return Value(currentSymbol, "Mil130FormatGrade"); }
        public string Main_AcceptanceCriteria() { return Value(currentSymbol, "Mil130QualityGrade"); }
        public string OverallGrade() { return Value(currentSymbol, "ISO15415Grade"); }
        public string ApplicationStandard() { return Value(currentSymbol, "Mil130QualityGrade"); }

        /// <summary>
        /// The stability check of the current settings: off (0) gives "", warn (1) turns a FAIL
        /// into WARN, fail (2) keeps it.
        /// </summary>
        public string GetStabilityResult()
        {
            // Clamped the same way as PrintedSections. With no settings, the stability line stays
            // empty.
            SystemSettings current = settings == null || settings.Length == 0 ? null : settings[Math.Min(currentSettings, settings.Length - 1)];
            if (current == null || current.dataMatrixStabilityMode == 0)
                return "";
            string result = Value(currentSymbol, "StabilityResult");
            // Replaces every "FAIL" anywhere in the text, not only a whole value.
            return current.dataMatrixStabilityMode == 1 ? result.Replace("FAIL", "WARN") : result;
        }

        // The detail tabs, in the markup TranslateHTML reads.
        public string QualityDetails() { return Details("Quality"); }
        public string DataDetails() { return Details("Data"); }
        public string GeneralCharacteristics() { return Details("General"); }
        public string AdvancedDetails() { return Details("Advanced"); }

        private string Details(string sectionType)
        {
            StringBuilder text = new StringBuilder();
            if (currentSymbol == null)
                return "";
            foreach (XmlNode section in currentSymbol.SelectNodes("ReportSection[@sectionType='" + sectionType + "']"))
            {
                text.Append("<h1>").Append(Attribute(section, "sectionTitle")).Append("</h1><table>");
                foreach (XmlNode item in section.ChildNodes)
                {
                    if (item.Name == "Heading")
                        text.Append("<h2>").Append(item.InnerText).Append("</h2>");
                    else if (item.Name == "Row")
                    {
                        text.Append("<tr>");
                        foreach (XmlNode cell in item.SelectNodes("Cell"))
                        {
                            string color = GradeColor(Attribute(cell, "grade"));
                            // Grades outside A, B, C, D, F give a plain cell.
                            text.Append(color == null ? "<td>" : "<td bgcolor=\"" + color + "\">").Append(cell.InnerText).Append("</td>");
                        }
                        text.Append("</tr>");
                    }
                }
                text.Append("</table>");
            }
            return text.ToString();
        }

        /// <summary>
        /// Writes the full report as XHTML; each image goes beside it as reportImageN.jpg and the
        /// logo as logo.jpg.
        /// </summary>
        public void GenerateHTML(string htmlFileName)
        {
            if (reportXml == null)
                return;
            try
            {
                string outDir = Path.GetDirectoryName(Path.GetFullPath(htmlFileName));
                int imageCount = 0;
                // Control characters in the data (the GS and RS separators of GS1 and UID data) are
                // written as character references, as report.xml holds them.
                XmlWriterSettings ws = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, CheckCharacters = false };
                using (XmlWriter html = XmlWriter.Create(htmlFileName, ws))
                {
                    html.WriteStartElement("html");
                    html.WriteStartElement("head");
                    html.WriteElementString("title", "Verification Report");
                    html.WriteEndElement();
                    html.WriteStartElement("body");
                    string logo = LogoFile();
                    if (logo != null)
                    {
                        // Copied under the name logo.jpg whatever its format, overwriting any
                        // earlier copy.
                        File.Copy(logo, Path.Combine(outDir, "logo.jpg"), true);
                        WriteImage(html, "logo.jpg");
                    }
                    html.WriteElementString("h1", "Verification Report");
                    WriteHtmlTable(html, HeaderLines());
                    foreach (XmlNode symbol in reportXml.SelectNodes("/VerificationReport/SymbolData"))
                    {
                        html.WriteElementString("h2", SymbolTitle(symbol));
                        WriteHtmlTable(html, SummaryLines(symbol));
                        foreach (XmlNode section in PrintedSections(symbol))
                        {
                            html.WriteElementString("h3", Attribute(section, "sectionTitle"));
                            string image = ImageFile(section);
                            if (image != null)
                            {
                                // Numbered across all symbols from 1. Files from an earlier run
                                // with the same names are overwritten.
                                string name = "reportImage" + (++imageCount) + ".jpg";
                                File.Copy(image, Path.Combine(outDir, name), true);
                                WriteImage(html, name);
                            }
                            else
                                WriteHtmlTable(html, section.SelectNodes("Heading|Row"));
                        }
                    }
                    // Closes body, then html.
                    html.WriteEndElement();
                    html.WriteEndElement();
                }
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        public void GeneratePDF(string pdfFileName)
        {
            if (reportXml == null)
                return;
            try
            {
                PdfWriter pdf = new PdfWriter();
                string logo = LogoFile();
                if (logo != null)
                    pdf.Image(logo, 120);
                pdf.Title("Verification Report");
                pdf.Lines(HeaderLines());
                foreach (XmlNode symbol in reportXml.SelectNodes("/VerificationReport/SymbolData"))
                {
                    pdf.Title(SymbolTitle(symbol));
                    pdf.Lines(SummaryLines(symbol));
                    foreach (XmlNode section in PrintedSections(symbol))
                    {
                        pdf.Heading(Attribute(section, "sectionTitle"));
                        string image = ImageFile(section);
                        if (image != null)
                            pdf.Image(image, 300);
                        else
                            pdf.Lines(section.SelectNodes("Heading|Row"));
                    }
                }
                pdf.Save(pdfFileName);
                // Set only after Save succeeds. GenerateSummaryPDF never sets it.
                pdfReady = true;
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        /// <summary>
        /// One line per symbol: its number, symbology, data, overall grade and application standard.
        /// </summary>
        public void GenerateSummaryPDF(string pdfFileName)
        {
            if (reportXml == null)
                return;
            try
            {
                PdfWriter pdf = new PdfWriter();
                pdf.Title("Verification Summary Report");
                pdf.Lines(HeaderLines());
                pdf.Row(new string[] { "Symbol", "Symbology", "Data", "Overall Grade", "Application Standard" }, null, true);
                foreach (XmlNode symbol in reportXml.SelectNodes("/VerificationReport/SymbolData"))
                {
                    string grade = Value(symbol, "ISO15415Grade");
                    // Shown 1-based. Only the grade column is coloured, by the letter pulled from
                    // grades such as "3.5 (A)".
                    pdf.Row(new string[] { (SymbolIndex(symbol) + 1).ToString(), Value(symbol, "Symbology"), Value(symbol, "DecodedData"), grade, Value(symbol, "Mil130QualityGrade") },
                            new string[] { null, null, null, GradeLetter(grade), null }, false);
                }
                pdf.Save(pdfFileName);
            }
            catch (Exception exception)
            {
                ShowError(exception);
            }
        }

        #region Helpers

        private static readonly string[] summaryFields = { "Symbology", "DecodedData", "Rows", "Columns", "ISO15415Grade", "ISO16022Grade", "AS9132Grade", "Mil130FormatGrade", "Mil130QualityGrade" };

        private void ShowError(Exception exception)
        {
            // Without a subscriber, errors are dropped silently.
            if (OnMessageBox != null)
                OnMessageBox(exception.Message, "Report Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }

        private static string Value(XmlNode parent, string name)
        {
            XmlNode node = parent == null ? null : parent.SelectSingleNode(name);
            return node == null ? "" : node.InnerText;
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? "" : attribute.Value;
        }

        private static readonly string[] gradeLetters = { "A", "B", "C", "D", "F" };
        // The colour names the result tabs know, and the same colours as RGB for the files.
        private static readonly string[] gradeColorNames = { "green", "yellowgreen", "yellow", "redorange", "red" };
        /// <summary>
        /// Same order as gradeLetters and gradeColorNames, as 0xRRGGBB.
        /// </summary>
        private static readonly int[] gradeColorValues = { 0x13D232, 0x89E232, 0xFFFF00, 0xFF4060, 0xFF3232 };

        private static string GradeColor(string grade)
        {
            int index = Array.IndexOf(gradeLetters, grade);
            return index < 0 ? null : gradeColorNames[index];
        }

        private static int GradeColorValue(string grade)
        {
            int index = Array.IndexOf(gradeLetters, grade);
            return index < 0 ? -1 : gradeColorValues[index];
        }

        /// <summary>
        /// The letter of a grade written "3.5 (A)" or "A".
        /// </summary>
        private static string GradeLetter(string grade)
        {
            Match letter = Regex.Match(grade, @"^([A-F])$|\(([A-F])\)");
            // Only one of the two groups can match, and the other's Value is "", so joining them
            // gives the letter: "3.5 (A)" gives "A" from group 2, and "B" gives "B" from group 1.
            // An E is accepted here but has no entry in gradeLetters, so it gets no colour.
            return letter.Success ? letter.Groups[1].Value + letter.Groups[2].Value : null;
        }

        private static int SymbolIndex(XmlNode symbol)
        {
            int index;
            // A missing or non-numeric symbolID counts as 0, so that symbol takes symbol 0's
            // settings, title and summary number.
            return int.TryParse(Attribute(symbol, "symbolID"), out index) ? index : 0;
        }

        private string SymbolTitle(XmlNode symbol)
        {
            int index = SymbolIndex(symbol);
            string title = "Symbol " + (index + 1);
            // Areas outside the decode-type array get no 1D/2D suffix.
            if (areaDecodeType != null && index < areaDecodeType.Length)
                title += areaDecodeType[index] == 1 ? " (1D)" : " (2D)";
            return title;
        }

        private static string Spaced(string name)
        {
            // Inserts a space before a capital that follows a lower-case letter or digit:
            // "SerialNumber" becomes "Serial Number", "ISO15415Grade" becomes "ISO15415 Grade".
            return Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }

        /// <summary>
        /// The header lines as name/value rows, UserInfo's fields among them.
        /// </summary>
        private XmlNodeList HeaderLines()
        {
            // Leaf children of ReportHeader, plus the children of its container elements
            // (UserInfo), minus the logo path. A leaf has no element children, so the second half
            // never repeats it. The union comes back in document order.
            return reportXml.SelectNodes("/VerificationReport/ReportHeader/*[not(*)] | /VerificationReport/ReportHeader/*/*[not(self::LogoImageURL)]");
        }

        private static XmlNodeList SummaryLines(XmlNode symbol)
        {
            return symbol.SelectNodes(string.Join("|", summaryFields));
        }

        /// <summary>
        /// A section is printed unless the symbol's settings turn its kind off.
        /// </summary>
        private bool SectionPrinted(XmlNode section, SystemSettings s)
        {
            if (s == null)
                return true;
            // Compared as text; any other sectionID, including none, is printed.
            switch (Attribute(section, "sectionID"))
            {
                case "1": return s.printImage;
                case "2": return s.printISOdetails;
                case "3": return s.printDPMdetails;
                case "4": return s.printAIMdetails;
                case "5": return s.printAS9132details;
                case "6": return s.printAS9132ClockTrackDetails;
                case "23": return s.printSrp;
                default: return true;
            }
        }

        private System.Collections.Generic.List<XmlNode> PrintedSections(XmlNode symbol)
        {
            int index = SymbolIndex(symbol);
            // Symbols beyond the settings array use its last entry, so the single-settings
            // overload applies one setting to every symbol. Null or empty settings print every
            // section.
            SystemSettings s = settings == null || settings.Length == 0 ? null : settings[Math.Min(index, settings.Length - 1)];
            System.Collections.Generic.List<XmlNode> sections = new System.Collections.Generic.List<XmlNode>();
            foreach (XmlNode section in symbol.SelectNodes("ReportSection"))
                if (SectionPrinted(section, s))
                    sections.Add(section);
            return sections;
        }

        /// <summary>
        /// The image file of an Image section, when it exists; null for other sections.
        /// </summary>
        private string ImageFile(XmlNode section)
        {
            if (Attribute(section, "sectionType") != "Image")
                return null;
            // An empty BinaryData combines to reportDir itself. File.Exists is false for a
            // directory, so the section falls back to a table.
            string file = Path.Combine(reportDir, Value(section, "BinaryData"));
            return File.Exists(file) ? file : null;
        }

        private string LogoFile()
        {
            string logo = Value(reportXml.SelectSingleNode("/VerificationReport/ReportHeader/UserInfo"), "LogoImageURL");
            // The logo path is used as given, so a relative one resolves against the working
            // directory, not reportDir.
            return logo != "" && File.Exists(logo) ? logo : null;
        }

        private static void WriteImage(XmlWriter html, string source)
        {
            html.WriteStartElement("img");
            html.WriteAttributeString("src", source);
            html.WriteEndElement();
        }

        /// <summary>
        /// Name/value elements become two-cell rows, Heading a spanning header, Row one cell per
        /// Cell.
        /// </summary>
        private static void WriteHtmlTable(XmlWriter html, XmlNodeList lines)
        {
            html.WriteStartElement("table");
            html.WriteAttributeString("border", "1");
            foreach (XmlNode line in lines)
            {
                html.WriteStartElement("tr");
                if (line.Name == "Heading")
                {
                    html.WriteStartElement("th");
                    // Spans four columns whatever the number of cells in the rows.
                    html.WriteAttributeString("colspan", "4");
                    html.WriteString(line.InnerText);
                    html.WriteEndElement();
                }
                else if (line.Name == "Row")
                {
                    foreach (XmlNode cell in line.SelectNodes("Cell"))
                    {
                        html.WriteStartElement("td");
                        int color = GradeColorValue(Attribute(cell, "grade"));
                        if (color >= 0)
                            html.WriteAttributeString("style", "background-color:#" + color.ToString("X6"));
                        html.WriteString(cell.InnerText);
                        html.WriteEndElement();
                    }
                }
                else
                {
                    html.WriteElementString("th", Spaced(line.Name));
                    html.WriteElementString("td", line.InnerText);
                }
                html.WriteEndElement();
            }
            html.WriteEndElement();
        }

        /// <summary>
        /// Lays the report out top to bottom on Letter pages, starting a new page when one is full.
        /// </summary>
        private class PdfWriter
        {
            private const double Margin = 40;
            private readonly PdfDocument document = new PdfDocument();
            private readonly XFont font = new XFont("Arial", 9);
            private readonly XFont bold = new XFont("Arial", 9, XFontStyleEx.Bold);
            private readonly XFont titleFont = new XFont("Arial", 14, XFontStyleEx.Bold);
            private PdfPage page;
            private XGraphics graphics;
            private double y;

            public PdfWriter()
            {
                document.Info.Title = "Verification Report";
                NewPage();
            }

            private void NewPage()
            {
                // Only one page's graphics is kept open; the previous page's is closed before
                // drawing moves on.
                if (graphics != null)
                    graphics.Dispose();
                page = document.AddPage();
                // Set before FromPdfPage so the graphics and Width use Letter size; Width is 612 -
                // 80 = 532 points.
                page.Size = PdfSharp.PageSize.Letter;
                graphics = XGraphics.FromPdfPage(page);
                y = Margin;
            }

            private void Room(double height)
            {
                // Letter is 792 points high, so content stops at 752. An item taller than the
                // printable area starts a fresh page and still runs off its bottom.
                if (y + height > page.Height.Point - Margin)
                    NewPage();
            }

            private double Width
            {
                get { return page.Width.Point - 2 * Margin; }
            }

            public void Title(string text)
            {
                // Asks for 30 points, the 8 before plus the 22 after, so a title is not split from
                // the page top.
                Room(30);
                y += 8;
                graphics.DrawString(text, titleFont, XBrushes.Black, new XRect(Margin, y, Width, 18), XStringFormats.TopLeft);
                y += 22;
            }

            public void Heading(string text)
            {
                // 20 points covers the 4 before and the 16 after.
                Room(20);
                y += 4;
                graphics.DrawString(text, bold, XBrushes.Black, new XRect(Margin, y, Width, 14), XStringFormats.TopLeft);
                y += 16;
            }

            public void Image(string file, double maxWidth)
            {
                using (XImage image = XImage.FromFile(file))
                {
                    // Never scales up, and the height keeps the aspect ratio. A 600 x 400 point
                    // image at maxWidth 300 draws 300 x 200.
                    double width = Math.Min(maxWidth, image.PointWidth);
                    double height = image.PointHeight * width / image.PointWidth;
                    Room(height + 6);
                    graphics.DrawImage(image, Margin, y, width, height);
                    y += height + 6;
                }
            }

            public void Lines(XmlNodeList lines)
            {
                foreach (XmlNode line in lines)
                {
                    if (line.Name == "Heading")
                        Heading(line.InnerText);
                    else if (line.Name == "Row")
                    {
                        XmlNodeList cells = line.SelectNodes("Cell");
                        string[] texts = new string[cells.Count];
                        string[] grades = new string[cells.Count];
                        for (int i = 0; i < cells.Count; i++)
                        {
                            texts[i] = cells[i].InnerText;
                            grades[i] = Attribute(cells[i], "grade");
                        }
                        Row(texts, grades, false);
                    }
                    else
                        Row(new string[] { Spaced(line.Name), line.InnerText }, null, false);
                }
            }

            /// <summary>
            /// Equal columns, each coloured by its grade; a cell's text is cut to fit its column.
            /// </summary>
            public void Row(string[] cells, string[] grades, bool header)
            {
                const double height = 14;
                Room(height);
                // Max guards an empty row against division by zero. Five columns get 532 / 5 =
                // 106.4 points each.
                double columnWidth = Width / Math.Max(cells.Length, 1);
                for (int i = 0; i < cells.Length; i++)
                {
                    XRect cell = new XRect(Margin + i * columnWidth, y, columnWidth, height);
                    // grades, when given, must be at least as long as cells.
                    int color = grades == null ? -1 : GradeColorValue(grades[i]);
                    if (color >= 0)
                        graphics.DrawRectangle(new XSolidBrush(XColor.FromArgb(color >> 16, (color >> 8) & 0xFF, color & 0xFF)), cell);
                    graphics.DrawRectangle(XPens.Gray, cell);
                    XFont cellFont = header ? bold : font;
                    string text = cells[i] ?? "";
                    // Drops one character at a time until the text fits inside the 2-point padding
                    // on each side. At least one character is always kept, even if it overflows.
                    while (text.Length > 1 && graphics.MeasureString(text, cellFont).Width > columnWidth - 4)
                        text = text.Substring(0, text.Length - 1);
                    graphics.DrawString(text, cellFont, XBrushes.Black, new XRect(cell.X + 2, cell.Y + 2, columnWidth - 4, height - 2), XStringFormats.TopLeft);
                }
                y += height;
            }

            public void Save(string fileName)
            {
                // Closes the last page's graphics, so no drawing may follow Save; each PdfWriter
                // writes one file.
                graphics.Dispose();
                document.Save(fileName);
            }
        }

        #endregion
    }
}
