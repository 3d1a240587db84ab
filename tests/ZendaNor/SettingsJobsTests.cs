using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TruCheckUSB;
using TruCheckUSB.TruCheckRemote.TruCheckUSBLaser;
using Xunit;
using RemoteConfiguration = TruCheckUSB.RemoteConfiguration;

namespace Tests.ZendaNor
{
    // The laser panel's settings save and load (LaserPanel.SaveRemoteConfig / LoadRemoteConfig) as
    // it joins the settings library and the remote's flash file system, on the CyUSB stand-in.
    public class SettingsJobsTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private static readonly string[] names = { "ABCDEF_s.dat", "ABCDEF_h.dat", "ABCDEF_z.dat" };

        public SettingsJobsTests()
        {
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", Path.Combine(dir, "remote.flash"));
        }

        public void Dispose()
        {
            TruRemoteControl.CleanUp();
            Environment.SetEnvironmentVariable("CYUSB_DEVICES", null);
            Directory.Delete(dir, true);
        }

        // WriteHotkeysToLocalFile and WriteRemoteConfigToLocalFile, then WriteFilesToRemote.
        private void Save(TruRemoteControl remote, double scanLength, string serial)
        {
            var settings = new SystemSettings { scanLength = scanLength };
            object[] objects = { settings, new[] { new HotkeyInfo(0.25, scanLength), new HotkeyInfo() }, new RemoteConfiguration { Serial = serial } };
            for (int i = 0; i < names.Length; i++)
            {
                string file = Path.Combine(dir, names[i]);
                using (FileStream stream = new FileStream(file, FileMode.Create))
                    new BinaryFormatter().Serialize(stream, objects[i]);
                remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_DELETE, file, null);
                Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_WRITE, file, null));
            }
        }

        // ReadFilesFromRemote into LRFS, then the three readers, each through the binder.
        private static object Load(TruRemoteControl remote, string lrfs, int i)
        {
            string file = Path.Combine(lrfs, names[i]);
            Assert.True(remote.mTruRmtFile((int)TRUL_FILE_OPTS.FILE_READ, file, null));
            using (FileStream stream = File.OpenRead(file))
                return new BinaryFormatter { Binder = new CrossVersionDeserializationBinder() }.Deserialize(stream);
        }

        [Fact]
        public void SettingsSavedAgainToTheRemote_LoadBackAsTheLastSaved()
        {
            Assert.Equal(1, TruRemoteControl.EnumerateDevices());
            TruRemoteControl remote = TruRemoteControl.GetDevice(0);
            Save(remote, 1.0, "L0001");
            Save(remote, 1.75, "L0002");
            TruRemoteControl.CleanUp();
            foreach (string name in names)
                File.Delete(Path.Combine(dir, name));

            Assert.Equal(1, TruRemoteControl.EnumerateDevices());
            remote = TruRemoteControl.GetDevice(0);
            string lrfs = Directory.CreateDirectory(Path.Combine(dir, "LRFS")).FullName;
            Assert.Equal(1.75, ((SystemSettings)Load(remote, lrfs, 0)).scanLength);
            HotkeyInfo[] hotkeys = (HotkeyInfo[])Load(remote, lrfs, 1);
            Assert.Equal(new[] { 0.25, 1.75, 0.25, 0.75 }, new[] { hotkeys[0].begin, hotkeys[0].length, hotkeys[1].begin, hotkeys[1].length });
            Assert.Equal("L0002", ((RemoteConfiguration)Load(remote, lrfs, 2)).Serial);
        }
    }
}
