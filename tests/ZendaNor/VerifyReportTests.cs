using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using TruCheckCoreManaged;
using TruCheckUSB;
using Xunit;

namespace Tests.ZendaNor
{
    public class VerifyReportTests
    {
        // Demo mode's verify as ThreadScanCode makes it: the core captures the panel's image through
        // the capture callback, verifies and writes report.xml in the working folder; the report
        // then gives the result tabs and the report files.
        private static unsafe void DemoVerify(string demoImage, SystemSettings settings, Action<TruCheckUSB.Report> check)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string restore = Directory.GetCurrentDirectory();
            // The demo images are found relative to the test assembly's output folder.
            string demo = Path.Combine(Path.GetDirectoryName(typeof(VerifyReportTests).Assembly.Location), "../../../ZendaNor/src/Resources", demoImage);
            using (Bitmap image = new Bitmap(demo))
            using (TcCoreManaged tcObj = new TcCoreManaged((uint)image.Height, (uint)image.Width))
            {
                // As FncCaptureVideoImage copies the panel's ScanImage into the core's rows.
                FncCaptureVideoImageDelegate capture = (rows, r0, c0, r1, c1) =>
                {
                    // Rows are copied one at a time because Stride can exceed Width. Each row
                    // starts at Scan0 + i * Stride, and only Width bytes are taken.
                    BitmapData bits = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                    for (int i = 0; i < image.Height; i++)
                        Buffer.MemoryCopy((byte*)bits.Scan0 + i * bits.Stride, rows[i], image.Width, image.Width);
                    image.UnlockBits(bits);
                    return 0;
                };
                tcObj.SetCaptureImage(capture);
                tcObj.UpdateCSSFromActiveContext(settings, false, 0);
                try
                {
                    // The core writes report.xml into the current directory, so the switch must
                    // come before the verify. The finally block restores the directory before
                    // deleting, because Windows will not remove the current directory.
                    Directory.SetCurrentDirectory(dir);
                    // The region runs from 0 to Height and from 0 to Width, which covers the whole
                    // image.
                    tcObj.VerifySymbolWrap(settings, false, 0, 0, 0, image.Height, 0, image.Width, DateTime.Now, settings.currentMode, 0);
                    TruCheckUSB.Report report = new TruCheckUSB.Report();
                    report.ProcessXML("report.xml", settings);
                    report.InitializeUIResults(0);
                    report.GenerateHTML("HTMLreport.html");
                    check(report);
                }
                finally
                {
                    Directory.SetCurrentDirectory(restore);
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void DemoVerifyFillsTheDataAndGeneralTabsAndTheHtmlReport()
        {
            SystemSettings settings = new SystemSettings();
            settings.verifyQr = true;
            DemoVerify("demoQRImage.bmp", settings, report =>
            {
                string data = report.Main_DecodedData();
                Assert.Equal("QR CODE", report.Main_Symbology());
                Assert.Contains("<td>" + data + "</td>", report.DataDetails());
                Assert.Contains("<td>Rows</td><td>21</td>", report.GeneralCharacteristics());
                Assert.Contains(data, File.ReadAllText("HTMLreport.html"));
            });
        }

        // The GS1 demo (Data Matrix, GS1 mode): its data holds GS separators, which the HTML report
        // must carry whole, and SerializeReport loads and saves the HTML as XML.
        [Fact]
        public void GS1DemoVerifyGivesAWholeHtmlReport()
        {
            SystemSettings settings = new SystemSettings();
            settings.verifyDmx = true;
            settings.uccMode = 1;
            DemoVerify("demoGS1DMXImage.bmp", settings, report =>
            {
                Assert.Contains("\u001d10ABC123", report.Main_DecodedData());
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver, Load fetches no DTD or external entity the HTML may name.
                doc.XmlResolver = null;
                doc.Load("HTMLreport.html");
                doc.Save("HTMLreport.html");
                // The cell must hold the whole decoded data, including the GS separators, after a
                // load and save.
                Assert.Equal(report.Main_DecodedData(), doc.SelectSingleNode("//tr[th='Decoded Data']/td").InnerText);
                Assert.Equal("yes", doc.SelectSingleNode("//tr[td='GS1 data']/td[2]").InnerText);
                Assert.Equal("ABC123", doc.SelectSingleNode("//tr[td='Batch']/td[2]").InnerText);
                Assert.NotNull(doc.SelectSingleNode("//h3[.='General Characteristics']"));
            });
        }
    }
}
