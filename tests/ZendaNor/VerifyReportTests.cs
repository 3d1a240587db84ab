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
        [Fact]
        public unsafe void DemoVerifyFillsTheDataAndGeneralTabsAndTheHtmlReport()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string restore = Directory.GetCurrentDirectory();
            string demo = Path.Combine(Path.GetDirectoryName(typeof(VerifyReportTests).Assembly.Location), "../../../006_TruCheckUSB/src/Resources/demoQRImage.bmp");
            using (Bitmap image = new Bitmap(demo))
            using (TcCoreManaged tcObj = new TcCoreManaged((uint)image.Height, (uint)image.Width))
            {
                // As FncCaptureVideoImage copies the panel's ScanImage into the core's rows.
                FncCaptureVideoImageDelegate capture = (rows, r0, c0, r1, c1) =>
                {
                    BitmapData bits = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                    for (int i = 0; i < image.Height; i++)
                        Buffer.MemoryCopy((byte*)bits.Scan0 + i * bits.Stride, rows[i], image.Width, image.Width);
                    image.UnlockBits(bits);
                    return 0;
                };
                tcObj.SetCaptureImage(capture);
                SystemSettings settings = new SystemSettings();
                settings.verifyQr = true;
                tcObj.UpdateCSSFromActiveContext(settings, false, 0);
                try
                {
                    Directory.SetCurrentDirectory(dir);
                    tcObj.VerifySymbolWrap(settings, false, 0, 0, 0, image.Height, 0, image.Width, DateTime.Now, settings.currentMode, 0);
                    TruCheckUSB.Report report = new TruCheckUSB.Report();
                    report.ProcessXML("report.xml", settings);
                    report.InitializeUIResults(0);
                    report.GenerateHTML("HTMLreport.html");

                    string data = report.Main_DecodedData();
                    Assert.Equal("QR CODE", report.Main_Symbology());
                    Assert.Contains("<td>" + data + "</td>", report.DataDetails());
                    Assert.Contains("<td>Rows</td><td>21</td>", report.GeneralCharacteristics());
                    Assert.Contains(data, File.ReadAllText("HTMLreport.html"));
                }
                finally
                {
                    Directory.SetCurrentDirectory(restore);
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
