using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TruCheckUSB.TruCheckRemote.TruCheckUSBCamera;
using Xunit;

namespace Tests.Camera
{
    // The camera classes on the device stand-ins; each test lists its device in the stand-in setting.
    public class CameraTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder, which
        /// Dispose removes.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            // Environment variables are process-wide. A device left listed here would be found by
            // the next test's camera or board.
            foreach (string setting in new[] { "FLYCAPTURE2_CAMERAS", "UEYE_CAMERAS", "STTRG_CAMERAS", "MCCDAQ_BOARDS" })
                Environment.SetEnvironmentVariable(setting, null);
            Directory.Delete(dir, true);
        }

        private string File(string name, byte[] bytes)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// One byte a pixel: the frame is ImageWidth * ImageHeight bytes copied from the camera's
        /// image memory.
        /// </summary>
        private static byte[] Frame(UsbCamera cam)
        {
            byte[] frame = new byte[cam.ImageWidth * cam.ImageHeight];
            Marshal.Copy(cam.GetImageMem(), frame, 0, frame.Length);
            return frame;
        }

        private static ushort[] Gains(params ushort[] g) { return g; }

        /// <summary>
        /// Each gain goes out as two bytes. 256 is a gain of 1, so 512 doubles a pixel and 128
        /// halves it.
        /// </summary>
        private string ShadeFile(string name, ushort[] gains)
        {
            return File(name, gains.SelectMany(BitConverter.GetBytes).ToArray());
        }

        [Fact]
        public unsafe void PTGCamera_NoCameraListed_StaysClosed()
        {
            using (PTGCamera cam = new PTGCamera())
            {
                // With nothing listed, InitCamera still returns 0. Only IsCameraOpen shows that no
                // camera came up.
                Assert.Equal(0, cam.InitCamera(1));
                Assert.False(cam.IsCameraOpen());
                Assert.Equal(-1, cam.CaptureImage(1));
                Assert.Equal("N/A", cam.ReadSerialNumber());
            }
        }

        [Fact]
        public unsafe void PTGCamera_FindsOpensSetsUpAndCaptures()
        {
            // Multiplying by 7 makes neighbouring pixels differ, so a shifted or reordered frame
            // fails the comparison.
            byte[] scene = Enumerable.Range(0, 1280 * 960).Select(i => (byte)(i * 7)).ToArray();
            // The listing is serial, model, then scene file. The serial reads back padded to ten
            // digits.
            Environment.SetEnvironmentVariable("FLYCAPTURE2_CAMERAS", "12345,Chameleon CMLN-13S2M," + File("scene.raw", scene));
            using (PTGCamera cam = new PTGCamera())
            {
                cam.InitCamera(1);
                Assert.True(cam.IsCameraOpen());
                Assert.Equal(1280, cam.ImageWidth);
                Assert.Equal(960, cam.ImageHeight);
                Assert.Equal("0000012345", cam.ReadSerialNumber());
                double applied;
                // The time applied can differ from the one asked for: a request of 800 gives 750
                // here.
                Assert.Equal(0, cam.SetExposureTime(800.0, &applied));
                Assert.Equal(750.0, applied);
                Assert.Equal(0, cam.CaptureImage(1));
                Assert.Equal(scene, Frame(cam));
            }
        }

        [Fact]
        public void STCamera_FindsOpensAndCaptures()
        {
            // The listing is serial, width, height, scene file, then EEPROM text. A 2 x 2 frame
            // takes four scene bytes.
            Environment.SetEnvironmentVariable("STTRG_CAMERAS", "777,2,2," + File("scene.raw", new byte[] { 1, 2, 3, 4 }) + ",CAL 5 6");
            using (STCamera cam = new STCamera())
            {
                Assert.Equal(0, cam.InitCamera(1));
                Assert.Equal("777", cam.ReadSerialNumber());
                Assert.Equal("CAL 5 6", cam.ReadEEPROM());
                Assert.Equal(0, cam.CaptureImage(1));
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, Frame(cam));
            }
        }

        [Fact]
        public void IDSCamera_MirrorThenShadingCorrection_GivesPixels()
        {
            // The listing is width, height, then scene file.
            Environment.SetEnvironmentVariable("UEYE_CAMERAS", "3,2," + File("scene.raw", new byte[] { 10, 20, 30, 40, 50, 250 }));
            using (IDSCamera cam = new IDSCamera())
            {
                Assert.Equal(0, cam.InitCamera(1));
                // none.dat is never written, so the gains come from a.dat alone.
                cam.LoadShadeArrayFromFile(ShadeFile("a.dat", Gains(256, 512, 128, 256, 384, 1024)), Path.Combine(dir, "none.dat"));
                cam.UseShadingCorrection = true;
                cam.BlackLevel = 10;
                // Mirroring comes before shading, so gains index the mirrored frame. The 512 at
                // index 1 meets 50, which comes from the scene's second row.
                cam.MirrorMode = true;
                Assert.Equal(0, cam.CaptureImage(1));
                // rows swapped: 40 50 250 / 10 20 30; less 10, times 1, 2, 0.5, 1, 1.5, 4; at most 255
                Assert.Equal(new byte[] { 30, 80, 120, 0, 15, 80 }, Frame(cam));
            }
        }

        [Fact]
        public void WhiteBalanceCalibration_MakesWhiteTargetFlat()
        {
            // Less the black level of 10, these are 100, 50, 200, 150, 50, 100. Their mean, 650 /
            // 6, is about 108.3, and every corrected pixel comes out as 108.
            byte[] white = { 110, 60, 210, 160, 60, 110 };
            string scene = File("scene.raw", white);
            Environment.SetEnvironmentVariable("UEYE_CAMERAS", "3,2," + scene);
            using (IDSCamera cam = new IDSCamera())
            {
                cam.InitCamera(1);
                // The calibration captures with the lights on and off. Rewriting the scene file
                // gives it the lit white target and a flat dark frame of 10, which it returns as
                // the black level.
                cam.FncCaptureImage = lightsOn => System.IO.File.WriteAllBytes(scene, lightsOn ? white : Enumerable.Repeat((byte)10, 6).ToArray());
                int black = cam.WhiteBalanceCalibration(Path.Combine(dir, "a.dat"), Path.Combine(dir, "old.dat"));
                Assert.Equal(10, black);
                Assert.True(cam.ShadingDataLoaded);
                cam.UseShadingCorrection = true;
                cam.BlackLevel = (ushort)black;
                cam.CaptureImage(1);
                Assert.All(Frame(cam), p => Assert.Equal(108, p));   // the mean white level above black
            }
        }

        /// <summary>
        /// A 3 x 2 frame needs 12 bytes at two bytes a gain, so 10 bytes is too short. The old
        /// reference file is read only when the calibration file is missing.
        /// </summary>
        [Theory]
        [InlineData(12, null, true)]     // the calibration file
        [InlineData(null, 12, true)]     // missing: the old reference file
        [InlineData(null, null, false)]  // neither
        [InlineData(10, null, false)]    // short file
        public void LoadShadeArrayFromFile_TakesAFileOfTheFrameSize(int? length, int? oldLength, bool loaded)
        {
            using (IDSCamera cam = new IDSCamera { ImageWidth = 3, ImageHeight = 2, suppressAdvancedCalibrationErrorMessage = true })
            {
                string wil = Path.Combine(dir, "a.dat"), old = Path.Combine(dir, "old.dat");
                if (length != null) File("a.dat", new byte[length.Value]);
                if (oldLength != null) File("old.dat", new byte[oldLength.Value]);
                cam.LoadShadeArrayFromFile(wil, old);
                Assert.Equal(loaded, cam.ShadingDataLoaded);
            }
        }

        [Fact]
        public void LoadShadeArrayFromFile_OldFrequencyForm_GivesTheSpatialGains()
        {
            // Only the zero-frequency term, 300: the inverse transform is 300 at every pixel.
            byte[] file = new byte[1052676];
            // These header bytes come first, then the float 300 at offset 4. Every other term
            // stays zero.
            new byte[] { 87, 87, 66, 0 }.CopyTo(file, 0);
            BitConverter.GetBytes(300f).CopyTo(file, 4);
            using (IDSCamera cam = new IDSCamera { ImageWidth = 3, ImageHeight = 2 })
            {
                // none.dat is missing, so the old reference file is read. The gains land in the
                // shared Module1.shadeArray.
                cam.LoadShadeArrayFromFile(Path.Combine(dir, "none.dat"), File("old.dat", file));
                Assert.True(cam.ShadingDataLoaded);
                Assert.Equal(Enumerable.Repeat((ushort)300, 6), Module1.shadeArray);
            }
        }

        [Theory]
        [InlineData(null, false, false)]    // no board
        [InlineData(0xFF, true, false)]     // board, button released
        [InlineData(0xFE, true, true)]      // board, button pressed (active low)
        public void MccIO_ReadsTheTriggerButton(int? lines, bool found, bool pressed)
        {
            // The listing is board number, then a file holding the port's line byte. Bit 0 is the
            // button and reads low when pressed, so 0xFE is pressed and 0xFF released. With no
            // board, the button reads released.
            if (lines != null)
                Environment.SetEnvironmentVariable("MCCDAQ_BOARDS", "0," + File("portb", new[] { (byte)lines.Value }));
            using (MccIO io = new MccIO())
            {
                Assert.Equal(found, io.InitIO());
                Assert.Equal(pressed, io.TriggerButtonState(0));
            }
        }
    }
}
