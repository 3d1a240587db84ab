using Microsoft.Win32;
using TruCheckUSB;
using Xunit;

namespace Tests.TruCheck
{
    // TruCheck's other plain-looking classes can't run under Mono: Apertures' rules read
    // ApplicationInfo (a WPF Window), ChartInfo holds a WPF Brush, TranslateHTML builds a WPF Grid.
    public class TruCheckTests
    {
        // The mode switch (ApplicationInfo.ShowMainWindow) stores WindowType and reads it back
        // at the next start; a value never stored gives the default.
        [Fact]
        public void WindowTypeStoredBySwitchIsReadBack()
        {
            Registry.CurrentUser.CreateSubKey("Software").Close(); // Mono's empty registry has no Software key
            const string key = "WindowTypeTest";
            Assert.Equal("Single", RegistryAccess.GetStringRegistryValue(key + "Unset", "Single"));
            RegistryAccess.SetStringRegistryValue(key, "Multi");
            try
            {
                Assert.Equal("Multi", RegistryAccess.GetStringRegistryValue(key, "Single"));
            }
            finally
            {
                using (RegistryKey app = Registry.CurrentUser.OpenSubKey(@"Software\Ralmevio Inc\TruCheckUSB", true))
                    app.DeleteValue(key);
            }
        }
    }
}
