using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TruCheckUSB;
using Xunit;
using Ctx = TruCheckUSB.SystemSettings.ContextType;

namespace Tests.Settings
{
    public class SettingsTests
    {
        static MemoryStream Save(object o, SerializationBinder binder = null)
        {
            var ms = new MemoryStream();
            new BinaryFormatter { Binder = binder }.Serialize(ms, o);
            ms.Position = 0;
            return ms;
        }

        static T RoundTrip<T>(T o) => (T)new BinaryFormatter().Deserialize(Save(o));

        // The reading path of RemotePanel.ReadRemoteSettingsFromLocalFile.
        static SystemSettings LoadLikeRemotePanel(Stream inStm)
        {
            var formatter = new BinaryFormatter { Binder = new CrossVersionDeserializationBinder() };
            var c = (CrossVersionDeserializationBinder)formatter.Binder;
            object savedObj = formatter.Deserialize(inStm);
            var remoteSettings = new SystemSettings();
            if (c.MajorRev < 2 || (c.MajorRev == 2 && (c.MinorRev < 2 || (c.MinorRev == 2 && c.Build <= 3))))
                remoteSettings.CopyFrom(savedObj as OldSystemSettings);
            else
            {
                var settings = savedObj as SystemSettings;
                settings.Validate();
                remoteSettings.CopyFrom(settings);
            }
            return remoteSettings;
        }

        // Writes an OldSystemSettings the way a release up to 2.2.3 wrote its SystemSettings.
        class AsOldRelease : SerializationBinder
        {
            private readonly string version;
            public AsOldRelease(string version) { this.version = version; }
            public override void BindToName(Type t, out string assemblyName, out string typeName)
            {
                assemblyName = null; typeName = null;
                if (t.Assembly == typeof(OldSystemSettings).Assembly)
                {
                    assemblyName = "TruCheck, Version=" + version + ", Culture=neutral, PublicKeyToken=null";
                    typeName = t == typeof(OldSystemSettings) ? "TruCheckUSB.SystemSettings" : t.FullName;
                }
            }
            public override Type BindToType(string assemblyName, string typeName) => null;
        }

        [Fact]
        public void SavedSettingsLoadBackWithBothContexts()
        {
            var s = new SystemSettings();
            s.activeContext = Ctx.Context1D;
            s.verifyPdf = true;
            s.txtImgAper = "40";
            s.passGrade = "C";
            s.activeContext = Ctx.Context2D;
            s.verifyQr = true;
            s.passGrade = "B";
            s.symbologyAperture[1] = 35;
            s.lastMilSpec = MilStandardSpec.MilSpecN;
            s.milFactor = 900;

            var r = LoadLikeRemotePanel(Save(s));

            Assert.Equal(Ctx.Context2D, r.activeContext);
            Assert.True(r.verifyQr && r.verifyDmx);
            Assert.False(r.verifyPdf);
            Assert.Equal("B", r.passGrade);
            Assert.Equal(35, r.symbologyAperture[1]);
            Assert.Equal(MilStandardSpec.MilSpecN, r.lastMilSpec);
            Assert.Equal(900, r.milFactor);
            r.activeContext = Ctx.Context1D;
            Assert.True(r.verifyPdf && r.verifyRss);
            Assert.False(r.verifyQr);
            Assert.Equal("40", r.txtImgAper);
            Assert.Equal("C", r.passGrade);
        }

        [Fact]
        public void GS1FormatCheckIsKeptWhenSettingsAreReadBack()
        {
            var s = new SystemSettings();
            s.activeContext = Ctx.Context1D;
            s.uccMode = 4;
            s.activeContext = Ctx.Context2D;
            s.uccMode = 4;

            var r = LoadLikeRemotePanel(Save(s));

            Assert.Equal(4, r.uccMode);
            r.activeContext = Ctx.Context1D;
            Assert.Equal(4, r.uccMode);
        }

        [Theory]
        [InlineData("2.2.3.0")]
        [InlineData("2.0.5.0")]
        public void OldReleaseStreamIsReadAsOldSettingsAndCopied(string version)
        {
            var old = (OldSystemSettings)Activator.CreateInstance(typeof(OldSystemSettings), true);
            old.verifyQr = true;
            old.passGrade = "C";
            old.txtImgAper = "45";
            old.reportPath = "old reports";
            old.lastSelectedLights = SelectedLighting.Dome;

            var r = LoadLikeRemotePanel(Save(old, new AsOldRelease(version)));

            Assert.Equal(Ctx.Context2D, r.activeContext);
            Assert.True(r.verifyQr);
            Assert.Equal("C", r.passGrade);
            Assert.Equal("45", r.txtImgAper);
            Assert.Equal("old reports", r.reportPath);
            Assert.Equal(SelectedLighting.Dome, r.lastSelectedLights);
        }

        // A settings file is read only as settings: a stream naming any other type is refused.
        [Fact]
        public void StreamOfAnotherTypeIsRefusedWhenSettingsAreRead()
        {
            Assert.Throws<SerializationException>(() => LoadLikeRemotePanel(Save(new System.Text.StringBuilder("usbset"))));
        }

        static string WriteXml(string values)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<SystemSettings>" + values + "</SystemSettings>");
            return path;
        }

        [Fact]
        public void SetFromFileImportsBothContexts()
        {
            string path = WriteXml(
                "<SystemSettingValue context=\"1D\"><Name>verifyPdf</Name><Value>true</Value></SystemSettingValue>" +
                "<SystemSettingValue context=\"1D\"><Name>txtImgAper</Name><Value>40</Value></SystemSettingValue>" +
                "<SystemSettingValue context=\"2D\"><Name>txtImgAper</Name><Value>30</Value></SystemSettingValue>" +
                "<SystemSettingValue context=\"2D\"><Name index=\"2\">symbologyAperture</Name><Value>25</Value></SystemSettingValue>" +
                "<SystemSettingValue><Name>milFactor</Name><Value>900</Value></SystemSettingValue>" +
                "<SystemSettingValue><Name>digitalGain</Name><Value>1.5</Value></SystemSettingValue>" +
                "<SystemSettingValue><Name>lastMilSpec</Name><Value>MilSpecM</Value></SystemSettingValue>");
            var s = new SystemSettings();
            s.SetFromFile(path);
            File.Delete(path);

            Assert.Equal(Ctx.Context2D, s.activeContext);
            Assert.Equal("30", s.txtImgAper);
            Assert.Equal(25, s.symbologyAperture[2]);
            Assert.Equal(900, s.milFactor);
            Assert.Equal(1.5, s.digitalGain);
            Assert.Equal(MilStandardSpec.MilSpecM, s.lastMilSpec);
            s.activeContext = Ctx.Context1D;
            Assert.True(s.verifyPdf);
            Assert.Equal("40", s.txtImgAper);
        }

        [Theory]
        [InlineData("<SystemSettingValue><Name>noSuchSetting</Name><Value>1</Value></SystemSettingValue>", "System Setting not found")]
        [InlineData("<SystemSettingValue><Name>milFactor</Name></SystemSettingValue>", "The file is not formatted properly")]
        [InlineData("<SystemSettingValue><Name>milFactor</Name><Value>abc</Value></SystemSettingValue>", null)]
        public void SetFromFileRejectsBadNodes(string node, string message)
        {
            string path = WriteXml(node);
            var s = new SystemSettings();
            Exception e = Record.Exception(() => s.SetFromFile(path));
            File.Delete(path);
            if (message == null)
                Assert.IsType<FormatException>(e);
            else
                Assert.Equal(message, e.Message);
            Assert.Equal(893, s.milFactor);
        }

        [Fact]
        public void UserSettingsToSystemSettingsAndBack()
        {
            var u = new UserSettings();
            u.CopyFrom(new SystemSettings());
            u[TwoD.TryQR].Value = true;
            u[TwoD.TryPn].Value = true;
            u[TwoD.ApertureQR].Value = 2.5;
            u[TwoD.xDimRangeMax].Value = 20d;
            u[TwoD.MILStandardSpec].Value = MilStandardSpec.MilSpecM;
            u[TwoD.QRDecodeOption].Value = UserSettings.QRDecodeOptions.Mobile;
            u[TwoD.dataMatrixStabilityMode].Value = UserSettings.DataMatrixStabilityModes.FailIfUnstable;
            u[OneD.TryPDF417].Value = true;
            u[OneD.NumberOfScans].Value = 5;
            u[OneD.ApertureGlobal].Value = 4d;
            u[OneD.MSIPlessyMode].Value = UserSettings.MSIPlessyMode.Mode2;
            u[OneD.UPCSupplementMode].Value = UserSettings.UPCSupplementMode.FiveDigit;
            u[OneD.LabelGS1DataBarAsRSS].Value = false;
            u[Global.SaveReportPath].Value = "reports";
            u[Global.PromptToAppendToExcel].Value = true;
            u[Global.useContinuousGrade].Value = false;
            u[Global.ActiveContext].Value = Ctx.Context2D;

            var s = new SystemSettings();
            u.CopyTo(s);
            Assert.Equal(Ctx.Context2D, s.activeContext);
            Assert.True(s.verifyQr);
            Assert.Equal(25, s.symbologyAperture[1]);
            Assert.False(s.useContinuousGrade);
            s.activeContext = Ctx.Context1D;
            Assert.True(s.verifyPdf);
            Assert.Equal("40", s.txtImgAper);
            s.activeContext = Ctx.Context2D;

            var back = new UserSettings();
            back.CopyFrom(s);
            foreach (TwoD id in new[] { TwoD.TryQR, TwoD.TryPn, TwoD.ApertureQR, TwoD.ApertureGlobal, TwoD.xDimRangeMax,
                TwoD.MILStandardSpec, TwoD.QRDecodeOption, TwoD.dataMatrixStabilityMode })
                Assert.Equal(u[id].Value, back[id].Value);
            foreach (OneD id in new[] { OneD.TryPDF417, OneD.NumberOfScans, OneD.ApertureGlobal, OneD.MSIPlessyMode,
                OneD.UPCSupplementMode, OneD.LabelGS1DataBarAsRSS })
                Assert.Equal(u[id].Value, back[id].Value);
            foreach (Global id in new[] { Global.SaveReportPath, Global.PromptToAppendToExcel, Global.useContinuousGrade, Global.ActiveContext })
                Assert.Equal(u[id].Value, back[id].Value);
        }

        [Fact]
        public void UserSettingRejectsWrongTypeRangeAndUnknownId()
        {
            var u = new UserSettings();
            Assert.Throws<InvalidCastException>(() => u[OneD.NumberOfScans].Value = 5.0);
            Assert.Throws<ArgumentOutOfRangeException>(() => u[OneD.NumberOfScans].Value = 101);
            Assert.Throws<IndexOutOfRangeException>(() => u[(OneD)999]);
        }

        [Fact]
        public void UserInfoRoundTripsAndValidateRefillsNulls()
        {
            var info = new UserInfo { UserName = "ann", CompanyName = "acme", BatchNumber = "B7", JobNumber = "J1",
                ProductName = "P", LogoImageURL = "logo.png", BatchAutoCapture = true,
                NoBatchSelection = UserInfo.NoBatchSelections.UseNoBatch };
            var r = RoundTrip(info);
            Assert.Equal(new object[] { "ann", "acme", "B7", "J1", "P", "logo.png", true, UserInfo.NoBatchSelections.UseNoBatch },
                new object[] { r.UserName, r.CompanyName, r.BatchNumber, r.JobNumber, r.ProductName, r.LogoImageURL, r.BatchAutoCapture, r.NoBatchSelection });

            r.UserName = null; r.JobNumber = null; r.LogoImageURL = null;
            r.Validate();
            Assert.Equal(new[] { "", "", "", "acme" }, new[] { r.UserName, r.JobNumber, r.LogoImageURL, r.CompanyName });
        }

        [Fact]
        public void CalibrationHotkeyAndRemoteConfigurationRoundTrip()
        {
            var cal = RoundTrip(new CalibrationSettings { brightness = 7, white_mean = 180, shutter = 0.75, v0 = 12, v1 = 230, correctionV0 = 3 });
            Assert.Equal(new object[] { 7, 180, 0.75, 12, 230, 3 },
                new object[] { cal.brightness, cal.white_mean, cal.shutter, cal.v0, cal.v1, cal.correctionV0 });

            var key = RoundTrip(new HotkeyInfo(0.1, 0.5));
            Assert.Equal(new[] { 0.1, 0.5 }, new[] { key.begin, key.length });

            var rc = RoundTrip(new RemoteConfiguration { Serial = "TC-1", UniqueID = "AB", FirmwareRev = "2.1",
                DateOfFirstUse = "2020-01-02", DateOfManufacture = "2019-12-01", Assembly = 4655, AssemblyRev = 3 });
            Assert.Equal(new object[] { "TC-1", "AB", "2.1", "2020-01-02", "2019-12-01", 4655, 3 },
                new object[] { rc.Serial, rc.UniqueID, rc.FirmwareRev, rc.DateOfFirstUse, rc.DateOfManufacture, rc.Assembly, rc.AssemblyRev });
        }
    }
}
