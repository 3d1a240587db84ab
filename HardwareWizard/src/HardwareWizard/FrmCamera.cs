/*
 * Windows Forms wizard that checks whether three kinds of USB device are attached and working and
 * whether a registry library path matches System32, then offers to repair what it finds. The one
 * button moves through scan, repair and close states kept in buttonMode. CheckHardware runs devcon
 * status once for every hardware ID in deviceIDs, gives the output to FindDevice for each ID, and
 * records the results as bits in hardwareStatus, which the click handler reads to choose the next
 * state. RepairHardware runs devcon update for rows marked for reinstall, after which the handler
 * rescans. Output from every devcon run is written to log.txt, which stays open until the form is
 * disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using Microsoft.Win32;
using System.IO;

namespace HardwareWizard
{
	/// <summary>
	/// Summary description for FrmCamera.
	/// </summary>
	public class FrmCamera : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Label lblAuthDevice;
		private System.Windows.Forms.Label lblIODevice;
		private System.Windows.Forms.Label lblImagingDevice;
		private System.Windows.Forms.PictureBox picBoxIO;
		private System.Windows.Forms.PictureBox picBoxCam;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label lblTestName;
		private System.Windows.Forms.TextBox txtBoxStatus;
		private System.Windows.Forms.PictureBox picBoxAuth;
		private System.Windows.Forms.PictureBox picBoxLogo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox picBoxRegistry;

		/// <summary>
		/// Expanded System32 path; it is compared with the registry library path on each scan and
		/// written back there on repair.
		/// </summary>
		private string systemFolder;
		/// <summary>
		/// Columns are device kind, whether Repair reinstalls its driver ("True"/"False"), and the
		/// quoted hardware ID passed to devcon. The same two IDs are listed under both IO and
		/// Authentication, so one device can satisfy both.
		/// </summary>
		private string[,] deviceIDs = {{"IO", "False", "\"USB\\VID_09DB&PID_0076\""},
										  {"IO", "False", "\"USB\\VID_04D8&PID_FED8\""},
										  {"IO", "False", "\"USB\\VID_1FCE&PID_0001\""},

										  {"Camera", "True", "\"USB\\VID_1409&PID_1000\""},
										  {"Camera", "True", "\"USB\\VID_1409&PID_2230\""},
										  {"Camera", "True", "\"USB\\VID_1409&PID_2280\""},
										  {"Camera", "True", "\"USB\\VID_1421&PID_1106\""},
										  {"Camera", "True", "\"USB\\VID_1421&PID_0805\""},
										  {"Camera", "True", "\"USB\\VID_1421&PID_1506\""},
										  {"Camera", "True", "\"USB\\VID_1E10&PID_2005\""},

										  {"Authentication", "True", "\"USB\\VID_04FA&PID_2490\""},
										  {"Authentication", "False", "\"USB\\VID_04D8&PID_FED8\""},
										  {"Authentication", "False", "\"USB\\VID_1FCE&PID_0001\""}
									  };

		/// <summary>
		/// Opened in the constructor and closed only through Dispose; it is flushed after each
		/// write so the log survives a crash.
		/// </summary>
		private StreamWriter debugFile;
		/// <summary>
		/// A single Process reused for every devcon run; its Arguments are replaced before each
		/// Start.
		/// </summary>
		private Process process = null;
		/// <summary>
		/// Taken from resources in the constructor and shared by the registry box and all three
		/// device boxes.
		/// </summary>
		private Bitmap checkBitmap;
		private Bitmap crossBitmap;
		private Bitmap exclaimBitmap;

		/// <summary>
		/// 0 = Start/scan, 1 = Repair, 2 = Quit/Close.
		/// </summary>
		private short buttonMode = 0;
		/// <summary>
		/// Bits: 0x1 IO found, 0x2 authentication found, 0x4 imaging found, 0x10 a found device
		/// reports a problem, 0x20 registry library path differs from systemFolder.
		/// </summary>
		private short hardwareStatus = 0;

		[DllImport("kernel32.dll")]
		static extern bool IsWow64Process([In] IntPtr hProcess, [Out, MarshalAs(UnmanagedType.Bool)] out bool lpSystemInfo);

		public FrmCamera()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The status icons below come from the designer images of these boxes, so changing
			// those resources changes the check, cross and exclamation icons.
			picBoxIO.Image = new System.Drawing.Bitmap(1, 1);
			picBoxCam.Image = new System.Drawing.Bitmap(1, 1);
			picBoxAuth.Image = new System.Drawing.Bitmap(1, 1);

			systemFolder = @"%WINDIR%\System32";
			systemFolder = Environment.ExpandEnvironmentVariables(systemFolder);

			// Reads the original designer resources, so replacing the control images just above
			// does not affect the bitmaps loaded here.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmCamera));
			checkBitmap = (System.Drawing.Bitmap)resources.GetObject("picBoxAuth.Image");
			crossBitmap = (System.Drawing.Bitmap)resources.GetObject("picBoxCam.Image");
			exclaimBitmap = (System.Drawing.Bitmap)resources.GetObject("picBoxIO.Image");

			process = new Process();

			// IsWow64Process reports true only for a 32-bit process on 64-bit Windows.
			if (Is64Bit())
			{
				// Relative path, so devcon is looked up under the current working directory, not
				// the executable's folder.
				process.StartInfo.FileName = @".\x64\devcon.exe";
			}
			else
			{
				process.StartInfo.FileName = @".\x86\devcon.exe";
			}

			// Redirecting output requires UseShellExecute false; the output is logged and parsed.
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			// Overwrites log.txt in the working directory each time the form opens.
			debugFile = new StreamWriter("log.txt", false);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The finally block lets the base form dispose even if closing the log throws.
			if (disposing)
			{
				try
				{
					CloseDebugFile();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
				base.Dispose( disposing );
		}

		private void CloseDebugFile()
		{
			debugFile.Close();
		}

		/// <summary>
		/// The call's bool result is ignored, so a failed call leaves retVal false and the x86
		/// devcon is chosen.
		/// </summary>
		private bool Is64Bit()
		{
			bool retVal;

			IsWow64Process(Process.GetCurrentProcess().Handle, out retVal);

			return retVal;
		}

		/// <summary>
		/// A scan, repair or close step per click, chosen by buttonMode; a scan that misses a
		/// device leaves the mode at 0, so Start rescans.
		/// </summary>
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			txtBoxStatus.Text = "";
			if (buttonMode == 0)
			{
				lblTestName.Text = "Checking for problem(s)";
				CheckHardware();
				// All three devices (0x1|0x2|0x4) must be present before Repair is offered.
				if ((hardwareStatus & 0x7) != 0x7)
				{
					lblTestName.Text = "Please check connections. Click 'Start' to scan again";
				}
				else
				{
					// Example: status 0x17 (all found, one device with a problem) goes to Repair,
					// and 0x07 goes to Quit.
					if ((hardwareStatus & 0x10) != 0 || (hardwareStatus & 0x20) != 0)
					{
						lblTestName.Text = "Problem(s) found. Click 'Repair' to fix";
						btnNext.Text = "Repair";
						buttonMode = 1;
					}
					else
					{
						lblTestName.Text = "Finished checking, no problem(s) found";
						btnNext.Text = "Quit";
						buttonMode = 2;
					}
				}
			}
			else if (buttonMode == 1)
			{
				// Each repair runs only if its flag was set by the preceding scan.
				if ((hardwareStatus & 0x10) != 0)
				{
					RepairHardware();
				}
				if ((hardwareStatus & 0x20) != 0)
				{
					TruCheckUSB.RegistryAccess.SetLibraryPath(systemFolder);
				}
				// Rescan so the result reflects the state after repair.
				CheckHardware();
				// Only the problem bits are checked here; a device unplugged during repair sets no
				// bit here and still ends in the success message.
				if ((hardwareStatus & 0x10) != 0 || (hardwareStatus & 0x20) != 0)
				{
					lblTestName.Text = "Unable to repair problem(s)";
					btnNext.Text = "Close";
					buttonMode = 2;
				}
				else
				{
					lblTestName.Text = "Finished repairing!!!";
					btnNext.Text = "Quit";
					buttonMode = 2;
				}
			}
			else
			{
				// Closing the form disposes it, which closes log.txt.
				this.Close();
			}
		}

		/// <summary>
		/// Pumps UI messages while devcon runs so the form stays responsive.
		/// </summary>
		private void WaitForExit()
		{
			// Busy-polls until devcon ends; DoEvents keeps painting and input alive, so clicks can
			// still be handled in the meantime.
			while(!process.HasExited)
			{
				Application.DoEvents();
			}
		}

		private void RepairHardware()
		{
			int i;
			string tmpString = null;
			// Rows in the table: 39 cells / 3 columns = 13.
			int deviceLength = deviceIDs.Length/3;

			tmpString = "";
			// Every row with "True" is updated, including the Authentication row, so one click may
			// run devcon several times in sequence.
			for (i = 0; i < deviceLength; i++)
			{
				// Convert.ToBoolean accepts only "True"/"False" text; anything else throws.
				if (System.Convert.ToBoolean(deviceIDs[i, 1]))
				{
					// trucheck.inf is resolved relative to the working directory, like devcon
					// itself.
					process.StartInfo.Arguments = "update trucheck.inf " + deviceIDs[i, 2];
					process.Start();
					// Stdout is read to the end before waiting, so devcon cannot block on a full
					// pipe.
					tmpString = process.StandardOutput.ReadToEnd();
					WaitForExit();
					debugFile.Write(tmpString);
					debugFile.Flush();
				}
			}

		}

		/// <summary>
		/// Refreshes all four status icons, the status text and hardwareStatus from the registry
		/// path and one devcon status run.
		/// </summary>
		private void CheckHardware()
		{
			int i;
			string tmpString = null;
			int deviceLength = deviceIDs.Length/3;
			bool foundIO = false, foundAuth = false, foundCam = false;
			int count;


			tmpString = "";

			// Cleared each scan so flags from an earlier scan do not carry over.
			hardwareStatus = 0;
			tmpString =  TruCheckUSB.RegistryAccess.GetLibraryPath("");
			// Compared case-insensitively, so only a different path, not different casing, sets
			// 0x20.
			if (!tmpString.ToLower().Equals(systemFolder.ToLower()))
			{
				picBoxRegistry.Image = exclaimBitmap;
				hardwareStatus |= 0x20;
			}
			else
			{
				picBoxRegistry.Image = checkBitmap;
			}

			// Builds one command, e.g. "status \"A\" & \"B\"", with no separator after the last
			// ID.
			process.StartInfo.Arguments = "status ";
			for (count = 0; count < deviceLength; count++)
			{
				if (count < deviceLength-1)
				{
					process.StartInfo.Arguments += deviceIDs[count, 2] + " & ";
				}
				else
				{
					process.StartInfo.Arguments += deviceIDs[count, 2];
				}
			}

			// One devcon run reports every listed ID, and each FindDevice call searches the same
			// output text.
			process.Start();
			tmpString = process.StandardOutput.ReadToEnd();
			WaitForExit();
			debugFile.Write(tmpString);
			debugFile.Flush();

			// A kind counts as found if any of its IDs appears; its icon shows the last matching
			// row.
			for (i = 0; i < deviceLength; i++)
			{
				// IDs listed under two kinds are searched twice, setting both the IO and the
				// Authentication icons from the same block.
				if (deviceIDs[i, 0].Equals("IO"))
				{
					foundIO |= FindDevice(this.deviceIDs[i, 2], tmpString, picBoxIO);
				}
				else if (deviceIDs[i, 0].Equals("Camera"))
				{
					foundCam |= FindDevice(this.deviceIDs[i, 2], tmpString, picBoxCam);
				}
				else if (deviceIDs[i, 0].Equals("Authentication"))
				{
					foundAuth |= FindDevice(this.deviceIDs[i, 2], tmpString, picBoxAuth);
				}
			}

			// A missing kind gets the cross icon and a message; a found kind keeps the icon
			// FindDevice set.
			if (!foundIO)
			{
				picBoxIO.Image = crossBitmap;
				txtBoxStatus.AppendText("Unable to find the TruCheckUSB IO device. Please make sure that the unit is connected to a USB 2.0 port on the PC\r\n\r\n");
			}
			else
			{
				hardwareStatus |=0x1;
			}

			if (!foundAuth)
			{
				picBoxAuth.Image = crossBitmap;
				txtBoxStatus.AppendText("Unable to find the TruCheckUSB Authentication device. Please make sure that the unit is connected to a USB 2.0 port on the PC\r\n\r\n");
			}
			else
			{
				hardwareStatus |=0x2;
			}

			if (!foundCam)
			{
				picBoxCam.Image = crossBitmap;
				txtBoxStatus.AppendText("Unable to find the TruCheckUSB Imaging device. Please make sure that the unit is connected to a USB 2.0 port on the PC\r\n\r\n");
			}
			else
			{
				hardwareStatus |=0x4;
			}

		}

		/// <summary>
		/// Finds the ID in devcon output and checks only its block, up to the next "USB\VID_" line
		/// or the end. Sets 0x10 as a side effect.
		/// </summary>
		private bool FindDevice(string devString, string devconOutput, PictureBox statusPicBox)
		{
			int currPos;
			string deviceBlock = null;
			bool retVal;

			deviceBlock = "";

			// The quotes are added only for the command line, so the output is searched with the
			// bare ID.
			string deviceId = devString.Replace("\"", "");
			// The match is case-sensitive, so the output must spell the ID exactly as the table
			// does.
			currPos = devconOutput.IndexOf(deviceId);

			if (currPos != -1)
			{
				// Example: in "USB\VID_09DB&PID_0076\1\n  Driver is running.\nUSB\VID_1409...",
				// the block runs from the ID up to the newline before the next entry.
				int nextPos = devconOutput.IndexOf("\nUSB\\VID_", currPos+1);
				if (nextPos != -1)
				{
					deviceBlock = devconOutput.Substring(currPos, nextPos-currPos);
				}
				else
				{
					deviceBlock = devconOutput.Substring(currPos, devconOutput.Length-currPos);
				}

				// Searching only this block keeps another device's problem from flagging this one.
				if (deviceBlock.IndexOf("Device has a problem") != -1)
				{
					statusPicBox.Image = exclaimBitmap;
					// The same 0x10 bit is set whichever kind has the problem, so the handler
					// cannot tell which device needs repair.
					hardwareStatus |= 0x10;
				}
				else
				{
					statusPicBox.Image = checkBitmap;
				}
				retVal = true;
			}
			else
			{
				retVal = false;
			}

			return retVal;
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCamera));
			this.btnNext = new System.Windows.Forms.Button();
			this.lblAuthDevice = new System.Windows.Forms.Label();
			this.lblIODevice = new System.Windows.Forms.Label();
			this.lblImagingDevice = new System.Windows.Forms.Label();
			this.picBoxIO = new System.Windows.Forms.PictureBox();
			this.picBoxCam = new System.Windows.Forms.PictureBox();
			this.picBoxAuth = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.picBoxRegistry = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblTestName = new System.Windows.Forms.Label();
			this.txtBoxStatus = new System.Windows.Forms.TextBox();
			this.picBoxLogo = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picBoxIO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxCam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxAuth)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBoxRegistry)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).BeginInit();
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnNext.Location = new System.Drawing.Point(8, 400);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(360, 40);
			this.btnNext.TabIndex = 0;
			this.btnNext.Text = "Start";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// lblAuthDevice
			// 
			this.lblAuthDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblAuthDevice.Location = new System.Drawing.Point(8, 160);
			this.lblAuthDevice.Name = "lblAuthDevice";
			this.lblAuthDevice.Size = new System.Drawing.Size(296, 20);
			this.lblAuthDevice.TabIndex = 3;
			this.lblAuthDevice.Text = "TruCheck USB Authentication Device";
			this.lblAuthDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblIODevice
			// 
			this.lblIODevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblIODevice.Location = new System.Drawing.Point(8, 96);
			this.lblIODevice.Name = "lblIODevice";
			this.lblIODevice.Size = new System.Drawing.Size(296, 20);
			this.lblIODevice.TabIndex = 4;
			this.lblIODevice.Text = "TruCheck USB IO Device";
			this.lblIODevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblImagingDevice
			// 
			this.lblImagingDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblImagingDevice.Location = new System.Drawing.Point(8, 128);
			this.lblImagingDevice.Name = "lblImagingDevice";
			this.lblImagingDevice.Size = new System.Drawing.Size(296, 20);
			this.lblImagingDevice.TabIndex = 5;
			this.lblImagingDevice.Text = "TruCheck USB Imaging Device";
			this.lblImagingDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// picBoxIO
			// 
			this.picBoxIO.Image = ((System.Drawing.Image)(resources.GetObject("picBoxIO.Image")));
			this.picBoxIO.Location = new System.Drawing.Point(328, 96);
			this.picBoxIO.Name = "picBoxIO";
			this.picBoxIO.Size = new System.Drawing.Size(20, 20);
			this.picBoxIO.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxIO.TabIndex = 7;
			this.picBoxIO.TabStop = false;
			// 
			// picBoxCam
			// 
			this.picBoxCam.Image = ((System.Drawing.Image)(resources.GetObject("picBoxCam.Image")));
			this.picBoxCam.Location = new System.Drawing.Point(328, 128);
			this.picBoxCam.Name = "picBoxCam";
			this.picBoxCam.Size = new System.Drawing.Size(20, 20);
			this.picBoxCam.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxCam.TabIndex = 8;
			this.picBoxCam.TabStop = false;
			// 
			// picBoxAuth
			// 
			this.picBoxAuth.Image = ((System.Drawing.Image)(resources.GetObject("picBoxAuth.Image")));
			this.picBoxAuth.Location = new System.Drawing.Point(328, 160);
			this.picBoxAuth.Name = "picBoxAuth";
			this.picBoxAuth.Size = new System.Drawing.Size(20, 20);
			this.picBoxAuth.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxAuth.TabIndex = 9;
			this.picBoxAuth.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.picBoxRegistry);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.lblTestName);
			this.panel2.Controls.Add(this.picBoxCam);
			this.panel2.Controls.Add(this.picBoxIO);
			this.panel2.Controls.Add(this.lblImagingDevice);
			this.panel2.Controls.Add(this.lblIODevice);
			this.panel2.Controls.Add(this.lblAuthDevice);
			this.panel2.Controls.Add(this.picBoxAuth);
			this.panel2.Location = new System.Drawing.Point(0, 91);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(376, 192);
			this.panel2.TabIndex = 10;
			// 
			// picBoxRegistry
			// 
			this.picBoxRegistry.Location = new System.Drawing.Point(328, 64);
			this.picBoxRegistry.Name = "picBoxRegistry";
			this.picBoxRegistry.Size = new System.Drawing.Size(20, 20);
			this.picBoxRegistry.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxRegistry.TabIndex = 12;
			this.picBoxRegistry.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 20);
			this.label1.TabIndex = 11;
			this.label1.Text = "TruCheck USB Registry";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTestName
			// 
			this.lblTestName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTestName.Location = new System.Drawing.Point(8, 8);
			this.lblTestName.Name = "lblTestName";
			this.lblTestName.Size = new System.Drawing.Size(352, 40);
			this.lblTestName.TabIndex = 10;
			this.lblTestName.Text = "Please click on \'Start\' to begin";
			// 
			// txtBoxStatus
			// 
			this.txtBoxStatus.Location = new System.Drawing.Point(8, 288);
			this.txtBoxStatus.Multiline = true;
			this.txtBoxStatus.Name = "txtBoxStatus";
			this.txtBoxStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBoxStatus.Size = new System.Drawing.Size(360, 104);
			this.txtBoxStatus.TabIndex = 11;
			// 
			// picBoxLogo
			// 
			this.picBoxLogo.Dock = System.Windows.Forms.DockStyle.Top;
			this.picBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("picBoxLogo.Image")));
			this.picBoxLogo.Location = new System.Drawing.Point(0, 0);
			this.picBoxLogo.Name = "picBoxLogo";
			this.picBoxLogo.Size = new System.Drawing.Size(378, 88);
			this.picBoxLogo.TabIndex = 12;
			this.picBoxLogo.TabStop = false;
			// 
			// FrmCamera
			// 
			this.ClientSize = new System.Drawing.Size(378, 448);
			this.Controls.Add(this.picBoxLogo);
			this.Controls.Add(this.txtBoxStatus);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FrmCamera";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Hardware Wizard";
			((System.ComponentModel.ISupportInitialize)(this.picBoxIO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxCam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxAuth)).EndInit();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBoxRegistry)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxLogo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
