/*
 * Walks the user through checking and repairing two USB devices by running a bundled devcon
 * executable and reading its console output. A single button drives a small state machine: Start
 * runs a status query, Repair runs driver updates and then queries again, and Quit closes the
 * form. CheckHardware builds one status command covering every device ID. FindDevice then scans
 * the captured text for each ID, sets that device's icon and records results as bit flags in
 * hardwareStatus, which the click handler reads to choose the next mode. All devcon output is
 * written to log.txt.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace HardwareWizard
{
	public class FrmLaser : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.PictureBox picBoxBootloader;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblTestName;
		private System.Windows.Forms.PictureBox picBoxLaser;
		private System.Windows.Forms.Label lblIODevice;
		private System.Windows.Forms.TextBox txtBoxStatus;
		private System.Windows.Forms.Button btnNext;
		private Bitmap checkBitmap, crossBitmap, exclaimBitmap;
		private StreamWriter debugFile; 
		private Process process;
		private String systemFolder;
		/// <summary>
		/// Each row holds a name ("Boot" or "Laser"), an enabled flag parsed by Convert.ToBoolean,
		/// and a quoted hardware ID passed to devcon; the quotes are stripped again before
		/// searching the output.
		/// </summary>
		private String[,] deviceIDs;
		/// <summary>
		/// 0 means the next click checks, 1 means it repairs, 2 means it closes the form.
		/// </summary>
		private short buttonMode;
		/// <summary>
		/// Bit flags rebuilt by each CheckHardware: 0x1 means the bootloader was found, 0x3 (both
		/// low bits) means the laser was found, and 0x10 means a found device reported a problem.
		/// </summary>
		private short hardwareStatus;

		public FrmLaser()
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
				
				deviceIDs = new String[2,3] 
				{ 
					{"Boot", "True", "\"USB\\VID_1FCE&PID_0002\""},
					{"Laser", "True", "\"USB\\VID_1FCE&PID_0003\""}
				};

				buttonMode = 0; // start mode

				hardwareStatus = 0x0;

				// Get system folder path
				systemFolder = "%WINDIR%\\System32";
				systemFolder = System.Environment.ExpandEnvironmentVariables(systemFolder);

				System.Resources.ResourceManager resources = 
					new System.Resources.ResourceManager(typeof(FrmLaser));

				// The three status icons are read from resources stored under other controls'
				// names; a missing key leaves the field null.
				checkBitmap = ((Bitmap)(resources.GetObject("picBoxAuth.Image")));
				crossBitmap = ((Bitmap)(resources.GetObject("picBoxCam.Image")));
				exclaimBitmap = ((Bitmap)(resources.GetObject("picBoxIO.Image")));

				// Use devcon to find out whats wrong with the hardware
				process = new Process();

				// Picks the devcon build from a folder relative to the working directory.
				if(Is64Bit())
				{
					process.StartInfo.FileName = ".\\x64\\devcon.exe"; // only 64-bit binaries for x64
				}
				else
				{
					process.StartInfo.FileName = ".\\x86\\devcon.exe"; // only 32-bit binaries for x86
				}

				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				// Output is redirected so each run's text can be parsed and logged; redirection
				// requires UseShellExecute to be false.
				process.StartInfo.RedirectStandardOutput = true;

				// Replaces any earlier log.txt in the working directory; the writer stays open
				// until Dispose.
				debugFile = new StreamWriter("log.txt", false);
			}
			catch(Exception)
			{
				// Releases whatever the form already created before passing the failure on to the
				// caller.
				base.Dispose(true);
				throw;
			}
		}

		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		internal static extern bool IsWow64Process([System.Runtime.InteropServices.In] IntPtr hProcess,
			[System.Runtime.InteropServices.Out] out bool wow64Process);

		/// <summary>
		/// IsWow64Process reports true for a 32-bit process running on 64-bit Windows.
		/// </summary>
		private bool Is64Bit()
		{
			bool retVal;

			IsWow64Process(Process.GetCurrentProcess().Handle, out retVal);

			return retVal;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			txtBoxStatus.Text = "";

			if(buttonMode == 0) /* check */
			{
				lblTestName.Text = "Checking for problem(s)";

				CheckHardware();

				// Any found device (either low bit) counts as connected. If nothing is found, the
				// mode stays 0 so the next click scans again.
				if((hardwareStatus & 0x3) != 0x0)
				{
					if((hardwareStatus & 0x10) != 0x0)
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
				else
				{
					lblTestName.Text = "Please check connections. Click 'Start' to scan again";
				}
			}
			else if(buttonMode == 1) /* repair */
			{
				// Repair is followed by a fresh check. Only a found laser sets both low bits, so a
				// bootloader-only result (0x1) falls back to Start.
				if((hardwareStatus & 0x10) != 0x0)
				{
					RepairHardware();
				}
				
				CheckHardware();

				if((hardwareStatus & 0x3) != 0x3)
				{
					lblTestName.Text = "Please wait for hardware installation to complete, then click \"Start\" to scan again to verify hardware installation";
					btnNext.Text = "Start";
					buttonMode = 0;
				}
				else
				{
					lblTestName.Text = "Finished repairing!!!";
					btnNext.Text = "Quit";
					buttonMode = 2;
				}
			}
			else /* exit */
			{
				this.Close();
			}
		}

		/// <summary>
		/// Polls instead of blocking, so Application.DoEvents keeps the form painting and handling
		/// input while devcon runs.
		/// </summary>
		private void WaitForExit()
		{
			while(process.HasExited == false)
			{
				Application.DoEvents();
			}
		}

		private void RepairHardware()
		{
			int i;
			String tmpString;

			// The array has three columns, so total elements divided by 3 gives the row count: 6 /
			// 3 = 2 here.
			int numDevIDs = deviceIDs.Length/3;
			
			tmpString = "";
			
			for(i=0; i<numDevIDs; i++)
			{
				// Disabled rows are skipped; each enabled ID gets its own devcon "update
				// trucheck.inf" run.
				if(Convert.ToBoolean(deviceIDs[i,1]))
				{
					if(deviceIDs[i,0].Equals("Boot"))
					{
						process.StartInfo.Arguments = "update trucheck.inf "+deviceIDs[i,2];
					}
					else if(deviceIDs[i,0].Equals("Laser"))
					{
						process.StartInfo.Arguments = "update trucheck.inf "+deviceIDs[i,2];
					}
					
					process.Start();
					// Reading all output before waiting keeps devcon from stalling on a full pipe.
					tmpString = process.StandardOutput.ReadToEnd();
					WaitForExit();
					// write to log file
					debugFile.Write(tmpString);
					debugFile.Flush();
				}
			}
		}


		private void CheckHardware()
		{
			int i;
			String tmpString;
			bool foundBootloader, foundLaser;

			int numDevIDs = deviceIDs.Length/3;
			
			foundBootloader = false; // assume TruCheckUSB1 is not plugged-in
			foundLaser = false; // assume TruCheckUSB2 is not plugged-in
			tmpString = "";
			// Cleared first so the flags describe only this scan, including the 0x10 problem bit
			// that FindDevice may set.
			hardwareStatus = 0x0;

			// find state of hardware
			process.StartInfo.Arguments = "status ";
			// Joins the IDs with " & ", e.g. status "USB\VID_1FCE&PID_0002" &
			// "USB\VID_1FCE&PID_0003", so one devcon run reports both devices.
			for(i=0; i<numDevIDs; i++)
			{
				if(i<(numDevIDs-1))
				{
					process.StartInfo.Arguments += deviceIDs[i,2];
					process.StartInfo.Arguments += " & ";
				}
				else
				{
					process.StartInfo.Arguments += deviceIDs[i,2];
				}
			}
						
			process.Start();
			tmpString = process.StandardOutput.ReadToEnd();
			WaitForExit();
			debugFile.Write(tmpString);
			debugFile.Flush();
			
			for(i=0; i<numDevIDs; i++)
			{
				if(deviceIDs[i,0].Equals("Boot"))
				{
					foundBootloader |= FindDevice(deviceIDs[i,2], tmpString, picBoxBootloader);
				}
				else if(deviceIDs[i,0].Equals("Laser"))
				{
					foundLaser |= FindDevice(deviceIDs[i,2], tmpString, picBoxLaser);
				}
			}
			
			// If neither device was found, FindDevice never reached its match branch, so
			// hardwareStatus stays 0 and both icons show crosses.
			if((foundLaser == false) && (foundBootloader == false))
			{
				picBoxLaser.Image = crossBitmap;
				picBoxBootloader.Image = crossBitmap;					
				txtBoxStatus.AppendText("Unable to find the TruCheck Laser USB device. Please make sure that the unit is connected to a USB 2.0 port on the PC\r\n\r\n");
			}
			else
			{
				if(foundBootloader == true) { hardwareStatus |= 0x1; }
				
				if(foundLaser == false)
				{
					picBoxLaser.Image = crossBitmap;
					txtBoxStatus.AppendText("Unable to find the TruCheck Laser USB device. Please make sure that the unit is connected to a USB 2.0 port on the PC\r\n\r\n");
				}
				else
				{
					picBoxBootloader.Image = checkBitmap;
				
					// A found laser sets both low bits and shows the bootloader check, replacing
					// any icon FindDevice chose for the bootloader.
					hardwareStatus |= 0x3;
				}
			}
		}

		/// <summary>
		/// Returns whether devString appears in devconOutput. As a side effect it sets statusPicBox
		/// and may set the 0x10 problem bit.
		/// </summary>
		private bool FindDevice(String devString, String devconOutput, PictureBox statusPicBox)
		{				
			int i, j;
			String returnString;
			bool found;
			
			returnString = "";

			String processedString;			
			processedString = devString.Replace("\"", ""); // remove quotes from device ID

			i = devconOutput.IndexOf(processedString);
			
			if(i != -1)
			{
				// The device's section runs from its ID to the next line starting with a USB
				// vendor ID, or to the end of the output. This keeps a problem message belonging
				// to another device from being matched here.
				j = devconOutput.IndexOf("\nUSB\\VID_", (i+1));
				if(j != -1)
				{
					returnString = devconOutput.Substring(i, j-i);
				}
				else
				{
					returnString = devconOutput.Substring(i, devconOutput.Length - i);
				}
				
				if(returnString.IndexOf("Device has a problem") != -1) 
				{
					statusPicBox.Image = exclaimBitmap;
					hardwareStatus |= 0x10;
				}
				else 
				{
					statusPicBox.Image = checkBitmap;
				}
				
				found = true;
			}
			else 
			{
				found = false;
			}

			return found;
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
					// Closes the log so buffered text and the file handle are released before the
					// base disposal in finally.
					debugFile.Close();

					if (components != null) 
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		protected void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLaser));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picBoxBootloader = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblTestName = new System.Windows.Forms.Label();
			this.picBoxLaser = new System.Windows.Forms.PictureBox();
			this.lblIODevice = new System.Windows.Forms.Label();
			this.txtBoxStatus = new System.Windows.Forms.TextBox();
			this.btnNext = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picBoxBootloader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxLaser)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(378, 88);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.picBoxBootloader,
																				 this.label1,
																				 this.lblTestName,
																				 this.picBoxLaser,
																				 this.lblIODevice});
			this.panel1.Location = new System.Drawing.Point(0, 91);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(378, 129);
			this.panel1.TabIndex = 1;
			// 
			// picBoxBootloader
			// 
			this.picBoxBootloader.Location = new System.Drawing.Point(328, 64);
			this.picBoxBootloader.Name = "picBoxBootloader";
			this.picBoxBootloader.Size = new System.Drawing.Size(20, 20);
			this.picBoxBootloader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxBootloader.TabIndex = 17;
			this.picBoxBootloader.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 20);
			this.label1.TabIndex = 16;
			this.label1.Text = "TruCheck Laser USB Bootloader";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTestName
			// 
			this.lblTestName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTestName.Location = new System.Drawing.Point(8, 8);
			this.lblTestName.Name = "lblTestName";
			this.lblTestName.Size = new System.Drawing.Size(352, 40);
			this.lblTestName.TabIndex = 15;
			this.lblTestName.Text = "Please click on \'Start\' to begin";
			// 
			// picBoxLaser
			// 
			this.picBoxLaser.Location = new System.Drawing.Point(328, 96);
			this.picBoxLaser.Name = "picBoxLaser";
			this.picBoxLaser.Size = new System.Drawing.Size(20, 20);
			this.picBoxLaser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picBoxLaser.TabIndex = 14;
			this.picBoxLaser.TabStop = false;
			// 
			// lblIODevice
			// 
			this.lblIODevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblIODevice.Location = new System.Drawing.Point(8, 96);
			this.lblIODevice.Name = "lblIODevice";
			this.lblIODevice.Size = new System.Drawing.Size(296, 20);
			this.lblIODevice.TabIndex = 13;
			this.lblIODevice.Text = "TruCheck Laser USB";
			this.lblIODevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtBoxStatus
			// 
			this.txtBoxStatus.Location = new System.Drawing.Point(9, 230);
			this.txtBoxStatus.Multiline = true;
			this.txtBoxStatus.Name = "txtBoxStatus";
			this.txtBoxStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBoxStatus.Size = new System.Drawing.Size(360, 118);
			this.txtBoxStatus.TabIndex = 2;
			// 
			// btnNext
			// 
			this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnNext.Location = new System.Drawing.Point(9, 360);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(360, 40);
			this.btnNext.TabIndex = 0;
			this.btnNext.Text = "Start";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// FrmLaser
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(378, 412);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnNext,
																		  this.txtBoxStatus,
																		  this.panel1,
																		  this.pictureBox1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "FrmLaser";
			this.Text = "Hardware Wizard";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picBoxBootloader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBoxLaser)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
