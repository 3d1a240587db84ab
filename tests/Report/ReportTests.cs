using System.IO;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using TruCheckUSB;
using Xunit;

namespace Tests.Report
{
    public class ReportTests
    {
        /// <summary>
        /// Ann and the OLD batch number are here so the test can check that they are gone after the
        /// replace and remove steps. The Image section names report.jpeg, which NewReportDir writes
        /// beside this file. The two Quality cells are graded A and D to cover two grade colours.
        /// </summary>
        private const string Xml =
            "<VerificationReport><ReportHeader><SerialNumber>SN-77</SerialNumber>" +
            "<UserInfo><UserName>Ann</UserName><BatchNumber>OLD</BatchNumber></UserInfo></ReportHeader>" +
            "<SymbolData symbolID='0'><Symbology>Data Matrix ECC 200</Symbology><DecodedData>HELLO-123</DecodedData>" +
            "<ISO15415Grade>3.5 (A)</ISO15415Grade><StabilityResult>Stability FAIL</StabilityResult>" +
            "<ReportSection sectionID='1' sectionType='Image' sectionTitle='Symbol Image'><BinaryData>report.jpeg</BinaryData></ReportSection>" +
            "<ReportSection sectionID='2' sectionType='Quality' sectionTitle='ISO 15415'><Heading>Parameters</Heading>" +
            "<Row><Cell>Symbol Contrast</Cell><Cell grade='A'>85%</Cell></Row><Row><Cell>Modulation</Cell><Cell grade='D'>0.40</Cell></Row></ReportSection>" +
            "</SymbolData></VerificationReport>";

        private static string NewReportDir()
        {
            // Each call gets a fresh random folder, so tests never share report.xml or the files
            // generated from it.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "report.xml"), Xml);
            // The symbol image the engine leaves beside report.xml.
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(16, 16))
                image.Save(Path.Combine(dir, "report.jpeg"), System.Drawing.Imaging.ImageFormat.Jpeg);
            return dir;
        }

        private static int PdfImageCount(string file)
        {
            PdfDocument pdf = PdfReader.Open(file, PdfDocumentOpenMode.Import);
            // The image section is the only picture the tests expect on the first page, so the
            // entry count tells whether that section printed.
            PdfDictionary xObjects = pdf.Pages[0].Resources.Elements.GetDictionary("/XObject");
            // A page with no images has no /XObject dictionary, so null counts as zero.
            return xObjects == null ? 0 : xObjects.Elements.Count;
        }

        [Fact]
        public void PreparedReportXmlBecomesHtmlAndPdf()
        {
            string dir = NewReportDir();
            string xml = Path.Combine(dir, "report.xml");
            TruCheckUSB.Report report = new TruCheckUSB.Report();
            // As ZendaNor.PrepareReportXML does with a batch override and a removed field.
            report.CreateAreaDecodeType(1);
            report.SetAreaDecodeType(1, 0, 2);
            // Both edits rewrite report.xml on disk, so they must come before ProcessXML reads it.
            // Otherwise OLD and Ann would reach the output.
            report.AddReplaceXMLNode(xml, "BatchNumber", "B-42", "/VerificationReport//ReportHeader", "UserInfo");
            report.RemoveXMLNode(xml, "UserName", "/VerificationReport//ReportHeader/UserInfo");
            report.ProcessXML(xml, new SystemSettings());

            report.GeneratePDF(Path.Combine(dir, "XSLreport.pdf"));
            report.GenerateHTML(Path.Combine(dir, "HTMLreport.html"));

            Assert.True(report.PDFready);
            Assert.Equal(1, PdfImageCount(Path.Combine(dir, "XSLreport.pdf")));
            string html = File.ReadAllText(Path.Combine(dir, "HTMLreport.html"));
            // The HTML refers to the symbol image by the relative name reportImage1.jpg, which is
            // written next to it.
            foreach (string value in new[] { "SN-77", "B-42", "Data Matrix ECC 200", "HELLO-123", "3.5 (A)", "85%", "Symbol 1 (2D)", "src=\"reportImage1.jpg\"" })
                Assert.Contains(value, html);
            Assert.DoesNotContain("OLD", html);
            Assert.DoesNotContain("Ann", html);
            Assert.True(File.Exists(Path.Combine(dir, "reportImage1.jpg")));
            // SerializeReport loads the HTML as XML.
            new System.Xml.XmlDocument().Load(Path.Combine(dir, "HTMLreport.html"));
        }

        [Fact]
        public void SectionTurnedOffInSettingsIsLeftOutOfThePdf()
        {
            string dir = NewReportDir();
            SystemSettings settings = new SystemSettings();
            settings.printImage = false;
            TruCheckUSB.Report report = new TruCheckUSB.Report();
            report.ProcessXML(Path.Combine(dir, "report.xml"), settings);
            report.GeneratePDF(Path.Combine(dir, "XSLreport.pdf"));
            Assert.Equal(0, PdfImageCount(Path.Combine(dir, "XSLreport.pdf")));
        }

        [Fact]
        public void DetailStringsAreInTheMarkupTranslateHtmlReads()
        {
            TruCheckUSB.Report report = new TruCheckUSB.Report();
            report.ProcessXML(Path.Combine(NewReportDir(), "report.xml"), new SystemSettings());
            report.InitializeUIResults(0);

            string quality = report.QualityDetails();
            // TranslateHTML: <h1> and <table> back to back; a table holds <h2> and <tr>; a row <th> and <td>.
            Assert.Matches("^(<h1>[^<]*</h1>|<table>(<h2>[^<]*</h2>|<tr>(<th>[^<]*</th>|<td( bgcolor=\"[a-z]+\")?>[^<]*</td>)*</tr>)*</table>)*$", quality);
            Assert.Contains("<h1>ISO 15415</h1>", quality);
            // Grade A maps to green and grade D to redorange.
            Assert.Contains("<td bgcolor=\"green\">85%</td>", quality);
            Assert.Contains("<td bgcolor=\"redorange\">0.40</td>", quality);
            // The fixture has no section for this tab, so it yields an empty string rather than
            // null.
            Assert.Equal("", report.AdvancedDetails());
            Assert.Equal("HELLO-123", report.Main_DecodedData());
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "Stability WARN")]
        [InlineData(2, "Stability FAIL")]
        public void StabilityResultFollowsTheStabilityMode(int mode, string expected)
        {
            SystemSettings settings = new SystemSettings();
            settings.dataMatrixStabilityMode = mode;
            TruCheckUSB.Report report = new TruCheckUSB.Report();
            // Index 0 holds default settings and index 1 the chosen mode, so SetCurrentSettings(1)
            // must pick the second. Mode 0 hides the result, mode 1 turns the file's FAIL into
            // WARN, and mode 2 keeps it.
            report.ProcessXML(Path.Combine(NewReportDir(), "report.xml"), new[] { new SystemSettings(), settings });
            report.SetCurrentSettings(1);
            report.InitializeUIResults(0);
            Assert.Equal(expected, report.GetStabilityResult());
        }
    }
}
