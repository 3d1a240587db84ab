using System;
using System.IO;
using System.Linq;
using System.Threading;
using TruCheckCoreManaged;
using TruCheckUSB;
using TruCheckUSB.TruCheckRemote;
using TruCheckUSB.TruCheckRemote.TruCheckUSBLaser;
using Xunit;

namespace Tests.Laser
{
    // The laser remote's flash file system on the stand-in remote, the debug (WID) file, and the
    // unit and date rules the remote's commands rest on.
    public class LaserTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public LaserTests()
        {
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", Path.Combine(dir, "remote.flash"));
        }

        public void Dispose()
        {
            // This drops the units, so the next Remote() call enumerates afresh.
            TruRemoteControl.CleanUp();
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", null);
            Directory.Delete(dir, true);
        }

        private string File(string name, byte[] bytes)
        {
            string path = Path.Combine(dir, name);
            System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// The generator is seeded, so each test's data is the same on every run.
        /// </summary>
        private static byte[] Bytes(int count, int seed)
        {
            byte[] b = new byte[count];
            new Random(seed).NextBytes(b);
            return b;
        }

        // A fresh unit, as the program gets when it starts: its table is read from the remote.
        private static TruRemoteControl Remote()
        {
            // Exactly one remote must be listed.
            Assert.Equal(1, TruRemoteControl.EnumerateDevices());
            return TruRemoteControl.GetDevice(0);
        }

        private bool Read(TruRemoteControl remote, string name)
        {
            // The file name picks the file on the remote. The copy that is read back goes into
            // dir\LRFS under the same name.
            return remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_READ, Path.Combine(dir, "LRFS", name), null);
        }

        [Theory]
        [InlineData("a_s.dat")]
        // A name with a non-ASCII letter takes more bytes in the record than it has characters.
        [InlineData("\u00e4_s.dat")]
        public void FileWrittenToRemote_ReadsBackWhole_AfterRestart(string name)
        {
            // Larger than the first chip's 28672 bytes, so it runs onto the second chip.
            byte[] data = Bytes(30000, 1);
            Directory.CreateDirectory(Path.Combine(dir, "LRFS"));
            // The remote keeps the file under its name only, and later reads use that name.
            Assert.True(Remote().mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, File(name, data), null));
            // This acts like a program restart: the next unit must read the file table back from
            // flash.
            TruRemoteControl.CleanUp();

            Assert.True(Read(Remote(), name));
            Assert.Equal(data, System.IO.File.ReadAllBytes(Path.Combine(dir, "LRFS", name)));
        }

        [Fact]
        public void MissingFile_IsNotRead()
        {
            TruRemoteControl remote = Remote();
            Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, File("a_s.dat", Bytes(10, 1)), null));
            // Reading a name that is not on the remote fails and leaves no local file.
            Assert.False(Read(remote, "a_h.dat"));
            Assert.False(System.IO.File.Exists(Path.Combine(dir, "LRFS", "a_h.dat")));
        }

        [Fact]
        public void DeletedFile_IsGone_WhileTheOthersStay()
        {
            Directory.CreateDirectory(Path.Combine(dir, "LRFS"));
            byte[] b = Bytes(700, 2), c = Bytes(100, 3);
            TruRemoteControl remote = Remote();
            foreach (var f in new[] { Tuple.Create("a.dat", Bytes(500, 1)), Tuple.Create("b.dat", b) })
                Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, File(f.Item1, f.Item2), null));
            Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_DELETE, Path.Combine(dir, "a.dat"), null));
            // A second delete of the same name fails because the entry is already gone.
            Assert.False(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_DELETE, Path.Combine(dir, "a.dat"), null));
            // c is written after the delete; it must leave b intact, and both must survive the
            // restart.
            Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, File("c.dat", c), null));
            TruRemoteControl.CleanUp();

            remote = Remote();
            Assert.False(Read(remote, "a.dat"));
            Assert.True(Read(remote, "b.dat"));
            Assert.True(Read(remote, "c.dat"));
            Assert.Equal(b, System.IO.File.ReadAllBytes(Path.Combine(dir, "LRFS", "b.dat")));
            Assert.Equal(c, System.IO.File.ReadAllBytes(Path.Combine(dir, "LRFS", "c.dat")));
        }

        [Fact]
        public void FormattedFileSystem_HoldsNoFiles()
        {
            TruRemoteControl remote = Remote();
            Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, File("a.dat", Bytes(10, 1)), null));
            remote.FormatFileSystem();
            // After formatting, a file written earlier is no longer found.
            Assert.False(Read(remote, "a.dat"));
        }

        [Fact]
        public void AssemblyDetails_SetOnTheRemote_ComeBackWithItsID()
        {
            ConfigMetrics assy = new ConfigMetrics { m_Assy = 1200, m_AssyRev = 3, m_MainPca = 1210, m_MainPcaRev = 2, m_CarriagePca = 1220, m_CarriagePcaRev = 1, m_hStrSN = "L0042" };
            Assert.True(Remote().mSetAssyDetails(assy, new CommandOptions { m_bRalmevioMfg = true }));
            TruRemoteControl.CleanUp();

            // id receives the remote's ID, which is 16 uppercase hex digits.
            string id = "";
            ConfigMetrics read = Remote().mRetrieveIdMetrics(ref id);
            Assert.Equal(new[] { 1200, 3, 1210, 2, 1220, 1 }, new[] { read.m_Assy, read.m_AssyRev, read.m_MainPca, read.m_MainPcaRev, read.m_CarriagePca, read.m_CarriagePcaRev });
            Assert.Equal("L0042", read.m_hStrSN);
            Assert.Matches("^[0-9A-F]{16}$", id);
        }

        [Fact]
        public void ScanSetInMillimetres_IsReportedInInches()
        {
            TruRemoteControl remote = Remote();
            // 12.7 mm is 0.5 in, and an end at 1.5 in leaves 1.0 in of scan. mMovBOS moves to the
            // beginning, so the current position is also 0.5.
            Assert.True(remote.mSetScanBegPosAbs(12.7, (int)CUnitConvert.DISTANCE.mm, null));
            Assert.True(remote.mSetScanEndPosAbs(1.5, (int)CUnitConvert.DISTANCE.inch, null));
            Assert.True(remote.mMovBOS(null));
            MotorMetrics metrics = remote.mRetrieveMtrMetrics();
            Assert.Equal(0.5, metrics.m_scan_pos_beg_in, 9);
            Assert.Equal(0.5, metrics.m_cur_pos_in, 9);
            Assert.Equal(1.0, metrics.m_scan_distance_in, 9);
        }

        [Fact]
        public void Scan_IsReportedFinished()
        {
            // Nothing is under the stand-in's laser: the scan brings dark samples, and it ends.
            TruRemoteControl remote = Remote();
            ManualResetEvent finished = new ManualResetEvent(false);
            remote.ScanFinishedEvent += source => finished.Set();
            Assert.True(remote.mSetScanEndPosAbs(0.2, (int)CUnitConvert.DISTANCE.inch, null));
            Assert.True(remote.mBegScan(null));
            // This waits at most 5 s; false means the finished event never came.
            Assert.True(finished.WaitOne(5000));
        }

        // "Number of scans: 1" as ThreadScanCode runs it: LaserPanel.BeginScan(1) starts a
        // stationary scan and stops it when five scans have come (the first is dropped); ZendaNor
        // puts each scan's samples into the engine's scan slots, leaves out the last two and has
        // the engine verify them.
        [Fact]
        public unsafe void OneScanVerify_DecodesTheCode128UnderTheLaser()
        {
            // Each bar module takes 3 samples, with 10 white modules (30 samples) on either side,
            // so sample i belongs to module i / 3 - 10. Bars are 20 and spaces 230.
            bool[] bars = new ZXing.OneD.Code128Writer().encode("TRU-14");
            byte[] row = new byte[(bars.Length + 20) * 3];
            for (int i = 0; i < row.Length; i++)
                row[i] = (byte)(i >= 30 && i < 30 + bars.Length * 3 && bars[i / 3 - 10] ? 20 : 230);
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", Path.Combine(dir, "remote.flash") + "," + File("scene.raw", row));
            TruRemoteControl remote = Remote();
            SystemSettings settings = new SystemSettings { activeContext = SystemSettings.ContextType.Context1D };
            using (TcCoreManaged tcObj = new TcCoreManaged(1, 1))
            {
                tcObj.UpdateCSSFromActiveContext(settings, true, 0);
                tcObj.InitLaserNewDecode();
                // Five scans are acquired; the first is dropped and the other four are kept.
                int scanCount = 0, numScansToAcquire = 1 + 4;
                ManualResetEvent finished = new ManualResetEvent(false);
                remote.ScanDataEvent += (samples, scanNum, scanDir) =>
                {
                    if (scanNum >= 2)
                    {
                        // Bit 0 of the last sample carries the scan direction: it is cleared, then
                        // set from scanDir.
                        for (int i = 0; i < samples.Length; i++)
                            ((byte*)tcObj.GetImageScansArray()[scanCount])[i] = (byte)Math.Min((int)samples[i], 254);
                        ((byte*)tcObj.GetImageScansArray()[scanCount])[samples.Length - 1] &= 0xFE;
                        ((byte*)tcObj.GetImageScansArray()[scanCount])[samples.Length - 1] |= scanDir;
                        tcObj.GetScanLenArray()[scanCount++] = samples.Length;
                    }
                    // After the fifth scan, a count of 0 stops the stationary scan.
                    if (--numScansToAcquire == 0)
                        remote.mBegStaticScan(null, 0);
                };
                remote.ScanFinishedEvent += source => finished.Set();
                Assert.True(remote.mBegStaticScan(null, 1));
                Assert.True(finished.WaitOne(5000));

                string restore = Directory.GetCurrentDirectory();
                // Verification runs with the test folder as the current directory. The finally
                // block restores the old directory even if the verify throws.
                Directory.SetCurrentDirectory(dir);
                try
                {
                    // scanCount - 2 leaves out the last two of the four kept scans.
                    tcObj.VerifySymbolWrap(settings, true, 0, (uint)(scanCount - 2), 0, 0, 0, 0, DateTime.Now, settings.currentMode, 0);
                }
                finally
                {
                    Directory.SetCurrentDirectory(restore);
                }
                Assert.Equal(1, tcObj.Decoded1D());
                Assert.Equal("TRU-14", new string(tcObj.ResultOverallData()));
            }
        }

        [Fact]
        public void DebugFile_PackedWithWidFileInterop_UnpacksToTheSameBytes()
        {
            byte[] a = Bytes(300, 1), b = Bytes(5, 2);
            string wid = Path.Combine(dir, "debug.wid");
            // The version is written first, as an Int32 count followed by its characters.
            WidFileInterop.SetWidFileVersion("2.1.0");
            Assert.Equal(0, WidFileInterop.AddFileToWid(true, wid, File("a_s.dat", a)));
            // A missing file returns nonzero and adds no entry, so the reader below finds only two
            // entries.
            Assert.NotEqual(0, WidFileInterop.AddFileToWid(false, wid, Path.Combine(dir, "crashlog.txt")));
            Assert.Equal(0, WidFileInterop.AddFileToWid(false, wid, File("tmtest.wid", b)));

            // Read as RemotePanel reads a debug file.
            using (BinaryReader reader = new BinaryReader(System.IO.File.OpenRead(wid)))
            {
                Assert.Equal("2.1.0", new string(reader.ReadChars(reader.ReadInt32())));
                foreach (var f in new[] { Tuple.Create("a_s.dat", a), Tuple.Create("tmtest.wid", b) })
                {
                    // Each entry is an Int64 data length, an Int32 name length with the full path,
                    // the data, then one byte that is skipped.
                    long length = reader.ReadInt64();
                    Assert.Equal(Path.Combine(dir, f.Item1), new string(reader.ReadChars(reader.ReadInt32())));
                    long pos = reader.BaseStream.Position;
                    // Each byte is decrypted using its offset in the file, so pos advances once
                    // per byte from the start of the data.
                    Assert.Equal(f.Item2, reader.ReadBytes((int)length).Select(x => WidFileInterop.DecryptByte(x, pos++)).ToArray());
                    reader.BaseStream.Seek(1, SeekOrigin.Current);
                }
                // Nothing may follow the last entry.
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
        }

        /// <summary>
        /// 2 in is 50.8 mm, and 1000 mils is 1 in, or 2.54 cm. 0.0001 in is 0.96 half steps, which
        /// comes back as a whole 1.
        /// </summary>
        [Theory]
        [InlineData(2.0, (int)CUnitConvert.DISTANCE.inch, (int)CUnitConvert.DISTANCE.mm, 50.8)]
        [InlineData(1.0, (int)CUnitConvert.DISTANCE.ft, (int)CUnitConvert.DISTANCE.inch, 12.0)]
        [InlineData(1000.0, (int)CUnitConvert.DISTANCE.mil, (int)CUnitConvert.DISTANCE.cm, 2.54)]
        // 41.67 mils a revolution of 200 steps: 1 in is 4800 steps, 9600 half steps.
        [InlineData(1.0, (int)CUnitConvert.DISTANCE.inch, (int)CUnitConvert.DISTANCE.step, 4800.0)]
        [InlineData(1.0, (int)CUnitConvert.DISTANCE.inch, (int)CUnitConvert.DISTANCE.hstep, 9600.0)]
        [InlineData(0.0001, (int)CUnitConvert.DISTANCE.inch, (int)CUnitConvert.DISTANCE.hstep, 1.0)]
        public unsafe void Distance_Converts(double value, int from, int to, double expected)
        {
            double result;
            using (CUnitConvert convert = new CUnitConvert())
                Assert.True(convert.mConvertDistance(value, from, &result, to));
            Assert.Equal(expected, result, 9);
        }

        /// <summary>
        /// At 9600 half steps to the inch, 0.5 in/s is 4800 half steps/s. 60 in/min is 1 in/s.
        /// </summary>
        [Theory]
        // At the scanner's 50 Hz, 0.5 in/s lays 100 scans on an inch.
        [InlineData(0.5, (int)CUnitConvert.VELOCITY.inpsec, (int)CUnitConvert.VELOCITY.scanspin, 100.0)]
        [InlineData(100.0, (int)CUnitConvert.VELOCITY.scanspin, (int)CUnitConvert.VELOCITY.inpsec, 0.5)]
        [InlineData(60.0, (int)CUnitConvert.VELOCITY.inpmin, (int)CUnitConvert.VELOCITY.inpsec, 1.0)]
        [InlineData(0.5, (int)CUnitConvert.VELOCITY.inpsec, (int)CUnitConvert.VELOCITY.hsteppsec, 4800.0)]
        public unsafe void Velocity_Converts(double value, int from, int to, double expected)
        {
            double result;
            using (CUnitConvert convert = new CUnitConvert())
                Assert.True(convert.mConvertVelocity(value, from, &result, to));
            Assert.Equal(expected, result, 9);
        }

        [Fact]
        public unsafe void Steps_FollowTheTravelPerRevolution()
        {
            double result;
            using (CUnitConvert convert = new CUnitConvert())
            {
                // This sets 50 mils per revolution of 400 half steps (200 steps). That is 20
                // revolutions an inch, or 4000 steps.
                convert.mSetRotational2LinearFactor(50.0);
                convert.mSetHalfStepsPerRev(400);
                Assert.True(convert.mConvertDistance(1.0, (int)CUnitConvert.DISTANCE.inch, &result, (int)CUnitConvert.DISTANCE.step));
            }
            Assert.Equal(4000.0, result);
        }

        /// <summary>
        /// 17 Nov 1858 is day 0. The hour adds a fraction of a day, with 12 h being 0.5.
        /// </summary>
        [Theory]
        [InlineData(2000, 1, 1, 0, 51544.0)]
        [InlineData(2000, 1, 1, 12, 51544.5)]
        [InlineData(1858, 11, 17, 0, 0.0)]
        [InlineData(2024, 3, 1, 6, 60370.25)]
        // Before 15 Oct 1582 dates are Julian: 4 Oct 1582 is the day before it.
        [InlineData(1582, 10, 15, 0, -100840.0)]
        [InlineData(1582, 10, 4, 0, -100841.0)]
        public void ModifiedJulianDate_OfDate(int year, int month, int day, int hour, double mjd)
        {
            Assert.Equal(mjd, new JulianDate().mGetModJulianDate(new DateTime(year, month, day, hour, 0, 0)), 6);
        }

        [Fact]
        public void ModifiedJulianDate_OfParts_AndOfMonth13()
        {
            Assert.Equal(60370.25, new JulianDate().mGetModJulianDate(2024, 3, 1, 6, 0, 0, 0, 0, 0), 6);
            // Month 13 is refused by returning double.MaxValue instead of a date.
            Assert.Equal(double.MaxValue, new JulianDate().mGetModJulianDate(2000, 13, 1, 0, 0, 0, 0, 0, 0));
        }

        /// <summary>
        /// 2000 is a leap year, so MJD 51603 falls on 29 Feb.
        /// </summary>
        [Theory]
        [InlineData(51544.5, 2000, 1, 1, 12)]
        [InlineData(60370.25, 2024, 3, 1, 6)]
        [InlineData(51603.75, 2000, 2, 29, 18)]
        public unsafe void CalendarDate_OfModifiedJulianDate(double mjd, int year, int month, int day, int hour)
        {
            int yr, mo, dy, hr, min, sec, msec;
            // The date comes back boxed as a DateTime, and also in parts through the pointers.
            ValueType date = new JulianDate().mGetCalendarDate(mjd, &yr, &mo, &dy, &hr, &min, &sec, &msec);
            Assert.Equal(new DateTime(year, month, day, hour, 0, 0), (DateTime)date);
            Assert.Equal(new[] { year, month, day, hour, 0, 0 }, new[] { yr, mo, dy, hr, min, sec });
        }
    }
}
