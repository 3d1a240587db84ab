using System;
using System.Collections;
using System.Configuration.Install;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HardwareWizard;
using Xunit;

namespace Tests.HardwareWizard
{
	/// <summary>
	/// Runs in a program's own output folder, where the build put the stand-in tools; the
	/// stand-in device list devices.txt is written there by each test.
	/// </summary>
	public abstract class InOutputFolder : IDisposable
	{
		/// <summary>
		/// The current directory is process-wide. It is saved here and put back in Dispose.
		/// </summary>
		private readonly string cwd = Environment.CurrentDirectory;

		protected InOutputFolder(string folder)
		{
			string bin = Path.GetDirectoryName(typeof(InOutputFolder).Assembly.Location);
			// This goes up three levels from the test's output folder, then into the program's bin
			// folder under the same configuration name as the test's own.
			Environment.CurrentDirectory = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", folder, "src", "bin", Path.GetFileName(bin)));
		}

		public void Dispose() => Environment.CurrentDirectory = cwd;

		/// <summary>
		/// devices.txt is written to the current directory, which the constructor has already moved
		/// to the program's folder. Each line holds device instance path, status, then name.
		/// </summary>
		protected static void Devices(params string[] lines) => File.WriteAllLines("devices.txt", lines);
	}

	public class WizardTests : InOutputFolder
	{
		public WizardTests() : base("HardwareWizard") { }

		/// <summary>
		/// Private fields are read by name. A renamed field makes GetField return null, and the
		/// call then throws.
		/// </summary>
		private static T Get<T>(object form, string name) => (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

		private static void ClickNext(Form form)
		{
			// PerformClick does nothing on a button that cannot be selected, and a button on a
			// form never shown cannot be.
			form.Show();
			Get<Button>(form, "btnNext").PerformClick();
		}

		[Theory]
		[InlineData(@"USB\VID_1421&PID_1506\3 OK Camera", "checkBitmap")]
		[InlineData(@"USB\VID_1421&PID_9999\3 OK Camera", "crossBitmap")]
		public void CameraFormChecksTheImagingDevice(string camera, string icon)
		{
			// The IO and key lines stay fixed; only the camera's product ID decides the icon.
			Devices(@"USB\VID_09DB&PID_0076\1 OK IO", @"USB\VID_04FA&PID_2490\2 OK Key", camera);
			using (FrmCamera form = new FrmCamera())
			{
				ClickNext(form);
				Assert.Same(Get<Bitmap>(form, icon), Get<PictureBox>(form, "picBoxCam").Image);
				// The status text names the imaging device only when the check fails.
				Assert.Equal(icon == "crossBitmap", Get<TextBox>(form, "txtBoxStatus").Text.Contains("TruCheckUSB Imaging device"));
			}
		}

		[Theory]
		[InlineData(@"USB\VID_1FCE&PID_0003\4 OK Laser", "Finished checking, no problem(s) found")]
		[InlineData(@"USB\VID_1FCE&PID_0009\4 OK Laser", "Please check connections. Click 'Start' to scan again")]
		public void LaserFormChecksTheLaser(string laser, string result)
		{
			Devices(laser);
			using (FrmLaser form = new FrmLaser())
			{
				ClickNext(form);
				Assert.Equal(result, Get<Label>(form, "lblTestName").Text);
			}
		}

		[Theory]
		[InlineData(typeof(FrmCamera), @"USB\VID_1409&PID_2280\3 Error Camera", "picBoxCam")]
		[InlineData(typeof(FrmLaser), @"USB\VID_1FCE&PID_0003\4 Error Laser", "picBoxLaser")]
		public void RepairUpdatesTheFaultyDevice(Type type, string device, string box)
		{
			// The first click finds the Error device and shows the exclamation icon. The second
			// click repairs it.
			Devices(@"USB\VID_09DB&PID_0076\1 OK IO", @"USB\VID_04FA&PID_2490\2 OK Key", device);
			using (Form form = (Form)Activator.CreateInstance(type))
			{
				ClickNext(form);
				Assert.Same(Get<Bitmap>(form, "exclaimBitmap"), Get<PictureBox>(form, box).Image);
				ClickNext(form);
				Assert.Same(Get<Bitmap>(form, "checkBitmap"), Get<PictureBox>(form, box).Image);
				Assert.Contains(device.Replace("Error", "OK"), File.ReadAllLines("devices.txt"));
			}
			// The first 21 characters are the hardware ID without the instance, e.g.
			// USB\VID_1409&PID_2280.
			Assert.Contains("Updated drivers for " + device.Substring(0, 21), File.ReadAllText("log.txt"));
		}
	}

	/// <summary>
	/// The installer runs as its host would run it, with targetdir set to its own output folder,
	/// where the build put Drivers\x86\W32Install.exe (the stand-in records its argument).
	/// </summary>
	public class InstallerTests : InOutputFolder
	{
		private readonly string log;

		public InstallerTests() : base("InstallDriver")
		{
			log = Path.Combine(Environment.CurrentDirectory, "Drivers", "install.log");
			// The log is deleted first, so a log left by an earlier test cannot pass this one.
			File.Delete(log);
		}

		private static InstallDriver.InstallDriver Installer(params string[] devices)
		{
			Devices(devices);
			InstallDriver.InstallDriver installer = new InstallDriver.InstallDriver { Context = new InstallContext() };
			installer.Context.Parameters["targetdir"] = Environment.CurrentDirectory + "/";
			return installer;
		}

		[Theory]
		[InlineData("false", "i\n")]
		[InlineData("True", "p\n")]
		public void CommitRunsTheDriverTool(string preInstall, string argument)
		{
			InstallDriver.InstallDriver installer = Installer();
			installer.Context.Parameters["PreInstallDriver"] = preInstall;
			installer.Commit(new Hashtable());
			Assert.Equal(argument, File.ReadAllText(log));
		}

		[Fact]
		public void UninstallRunsTheDriverTool()
		{
			Installer().Uninstall(new Hashtable());
			Assert.Equal("u\n", File.ReadAllText(log));
		}

		[Fact]
		public void CommitAbortsWhenADeviceStaysPluggedInAndTheUserCancels()
		{
			InstallDriver.InstallDriver installer = Installer(@"USB\VID_1FCE&PID_0001\7 OK IO");
			// A Forms timer ticks inside the modal loop of the prompt that Commit shows, so it can
			// cancel the prompt while Commit waits.
			using (Timer timer = new Timer { Interval = 200 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form prompt in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
						prompt.DialogResult = DialogResult.Cancel;
				};
				timer.Start();
				Assert.Throws<InstallException>(() => installer.Commit(new Hashtable()));
			}
			// No log means the driver tool was never started.
			Assert.False(File.Exists(log));
		}
	}
}
