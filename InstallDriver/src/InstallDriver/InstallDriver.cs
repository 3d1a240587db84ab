/*
 * Installer whose Commit and Uninstall first make sure none of the listed USB devices are plugged
 * in, then run a setup tool from the Drivers folder under the "targetdir" parameter and wait for
 * it to exit. CheckForHardware keeps prompting while IsHardwareConnected finds a match, and
 * IsHardwareConnected compares device IDs from HardwareWizard.DeviceManager against a fixed table.
 * If the user cancels the prompt, the installer throws InstallException. Install, Rollback and
 * OnBeforeInstall only pass through to the base class.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace InstallDriver
{
	/// <summary>
	/// Installer that checks for connected devices and runs the driver setup tool.
	/// </summary>
	[RunInstaller(true)]
	public class InstallDriver : Installer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set to a new Process on each Commit or Uninstall, so it only refers to the most recently
		/// started tool.
		/// </summary>
		private System.Diagnostics.Process process;

		public InstallDriver()
		{
			InitializeComponent();
		}

		public override void Commit(IDictionary mySavedState)
		{
			base.Commit( mySavedState );
			// Returns true only when the user pressed Cancel in the unplug prompt. Throwing from
			// Commit makes the install fail.
			if (CheckForHardware())	// The user cancelled, so abort
			{
				throw new System.Configuration.Install.InstallException("User selected to abort installation");
			}
			else
			{
				process = new Process();
				// The "targetdir" value has "Drivers" appended with no separator, so it must end
				// in a backslash: "C:\App\" gives "C:\App\Drivers".
				process.StartInfo.WorkingDirectory = this.Context.Parameters["targetdir"] + @"Drivers";
				// Is64Bit returns the WOW64 flag of this process. The x64 tool is therefore chosen
				// when a 32-bit installer process runs on 64-bit Windows.
				if (Is64Bit())
				{
					process.StartInfo.FileName = this.Context.Parameters["targetdir"] + @"Drivers\x64\W64Install.exe";
				}
				else
				{
					process.StartInfo.FileName = this.Context.Parameters["targetdir"] + @"Drivers\x86\W32Install.exe";
				}
				// The argument stays "i" unless "PreInstallDriver" is present and equals "true" in
				// any letter case. Any other value keeps "i".
				process.StartInfo.Arguments = "i";
				if (this.Context.Parameters.ContainsKey("PreInstallDriver"))
				{
					if (this.Context.Parameters["PreInstallDriver"].ToLower().Equals("true"))
					{
						process.StartInfo.Arguments = "p";
					}
				}
				process.StartInfo.CreateNoWindow = true;
				// UseShellExecute must be false so that the exe starts directly and CreateNoWindow
				// takes effect.
				process.StartInfo.UseShellExecute = false;
				process.Start();

				// The exit code is never read, so Commit returns normally whatever the tool's
				// result.
				process.WaitForExit();
			}
		}

		public override void Uninstall(IDictionary mySavedState)
		{
			base.Uninstall( mySavedState );
			// The same unplug check as Commit runs before the driver is removed, and Cancel aborts
			// the uninstall.
			if (CheckForHardware())	// The user cancelled, so abort
			{
				throw new System.Configuration.Install.InstallException("User selected to abort installation");
			}
			else
			{
				process = new Process();
				process.StartInfo.WorkingDirectory = this.Context.Parameters["targetdir"] + @"Drivers";
				if (Is64Bit())
				{
					process.StartInfo.FileName = this.Context.Parameters["targetdir"] + @"Drivers\x64\W64Install.exe";
				}
				else
				{
					process.StartInfo.FileName = this.Context.Parameters["targetdir"] + @"Drivers\x86\W32Install.exe";
				}
				// "u" selects removal, and the PreInstallDriver option is not consulted here.
				process.StartInfo.Arguments = "u";
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.Start();
				process.WaitForExit();
			}
		}

		public override void Install(IDictionary mySavedState)
		{
			base.Install( mySavedState );
		}

		public override void Rollback(IDictionary mySavedState)
		{
			base.Rollback( mySavedState );
		}

		protected override void OnBeforeInstall(IDictionary mySavedState)
		{
			base.OnBeforeInstall (mySavedState);
		}
 
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if(components!=null)
						components.Dispose();
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
				base.Dispose( disposing );
		}

		private bool CheckForHardware()
		{
			bool retValue = false;
			Form form = null;
    
			DialogResult dr = DialogResult.Retry;
			// This 1x1 topmost form only serves as the owner window for the MessageBox below. It
			// is disposed once the loop ends.
			form = new Form();
			form.Size = new Size(1,1);
			form.StartPosition = FormStartPosition.Manual;
			Rectangle rect = SystemInformation.VirtualScreen;
			form.Location = new Point(rect.Bottom + 10, rect.Right + 10);
			form.Show();
			form.Focus();
			form.BringToFront();
			form.TopMost = true;
			// Hardware is rescanned on every Retry. With no match at the start, no prompt appears
			// and the method returns false. Cancel leaves the loop and returns true.
			while (dr == DialogResult.Retry && IsHardwareConnected() == true)
			{
				dr = MessageBox.Show( form, "All Ralmevio TruCheck USB devices need to be un-plugged from\nthe system before setup can continue. The devices should be\nreconnected to the PC after the installation is completed.", "Driver Installation Error", MessageBoxButtons.RetryCancel);
				if (dr == DialogResult.Cancel)
				{
					retValue = true;
				}
			}
			form.Dispose();
			return retValue;
		}

		private bool Is64Bit()
		{
			bool retVal = false;
			// The P/Invoke result is ignored, so a failed call leaves retVal false and selects the
			// x86 tool.
			HardwareWizard.NativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, out retVal);
			return retVal;
		}

		private bool IsHardwareConnected()
		{
			HardwareWizard.DeviceManager DevMan = null;

			// Only the third column of each row is used for matching. Repeated IDs do no harm
			// because any single match sets the result.
			string[,] DevList = new string[,]
			{ 
				{"IO", "False", @"USB\VID_09DB&PID_0076"}, 
				{"IO", "False", @"USB\VID_04D8&PID_FED8"}, 
				{"IO", "False", @"USB\VID_1FCE&PID_0001"}, 
				{"Boot", "True", @"USB\VID_1FCE&PID_0002"}, 
				{"Laser", "True", @"USB\VID_1FCE&PID_0003"}, 
				{"Camera", "True", @"USB\VID_1409&PID_1000"}, 
				{"Camera", "True", @"USB\VID_1409&PID_2230"}, 
				{"Camera", "True", @"USB\VID_1409&PID_2280"}, 
				{"Camera", "True", @"USB\VID_1421&PID_1106"}, 
				{"Camera", "True", @"USB\VID_1421&PID_0805"}, 
				{"Camera", "True", @"USB\VID_1421&PID_1506"}, 
				{"Authentication", "True", @"USB\VID_04FA&PID_2490"}, 
				{"Authentication", "False", @"USB\VID_04D8&PID_FED8"}, 
				{"Authentication", "False", @"USB\VID_1FCE&PID_0001"}
			};
			int i = 0;
			
			HardwareWizard.Device Dev = null;
			bool retVal = false;

			DevMan = new HardwareWizard.DeviceManager();

			foreach(HardwareWizard.Device Dev_loopVariable in DevMan.GetUsbDeviceList())
			{
				Dev = Dev_loopVariable;
				// Length counts every element of the 2-D array: 14 rows × 3 = 42, and 42/3 − 1 =
				// 13 is the last row index.
				for(i = 0; i <= DevList.Length/3-1; i++)
				{
					// Contains does a substring match, so a full ID with a trailing serial part,
					// such as "USB\VID_…&PID_…\ABC", still matches its table prefix.
					if (Dev.ID.Contains(DevList[i, 2]))
					{
						retVal = true;
					}
				}
			}
			// The scan never stops early, so the result is true if any device matches any row.
			return retVal;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
