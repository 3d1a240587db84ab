/*
 * Startup window that prepares the shared data folder, parses command-line switches into static
 * flags, and then runs the application's main window as a modal loop. The constructor creates the
 * shared TCControl, sets DataPath as the current directory and migrates settings from older data
 * folders; a permissions failure there sets dontRun. When the window loads, system power and
 * session events are hooked and ShowMainWindow opens the single or multi main window. That window
 * can be reopened in the other mode through SwitchMode, and the event handlers can force it closed
 * through ForceClose and AppWindow. CleanUp then releases the control and may launch an installer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Diagnostics;
using Microsoft.Win32;

namespace TruCheckUSB
{
	/// <summary>
	/// Interaction logic for ApplicationInfo.xaml
	/// </summary>
	public partial class ApplicationInfo : Window
	{
		/// <summary>
		/// Set when the settings folder cannot be written; Window_Loaded then closes instead of
		/// showing the main window.
		/// </summary>
		static bool dontRun;

		/// <summary>
		/// Runs once the main-window loop ends; the installer starts only after the control is
		/// uninitialised and this window is closed, and only when InstallUpdate is true, which the
		/// constructor clears.
		/// </summary>
		public static void CleanUp(ApplicationInfo cleanUpObj)
		{
			TCControl.UnInitControl();
			cleanUpObj.Close();
			if (InstallUpdate) Process.Start(InstallerFilename);
		}

		[DllImport("ole32.dll")]
		private static extern void CoFreeUnusedLibraries();

		public static bool AllowLoop { get; set; }
		public static bool SwitchMode { get; set; }
		public static bool DontInitPDF { get; set; }
		public static bool InstallUpdate { get; set; }
		public static bool SystemSuspended { get; set; }
		public static bool FormatFileSystem { get; set; }

		public static bool DisplayCU { get; set; }
		public static bool UseSoftwareRendering { get; set; }
		public static bool ForceClose { get; set; }
		public static bool allowEmulatorMode { get; set; }
		public static string DataPath { get; set; }
		public static string InstallerFilename { get; set; }
		public static string[] CmdLineArgs { get; set; }

		public static bool IsHardwarePresent { get; set; }		
		/// <summary>
		/// The main window currently shown by ShowMainWindow; the power and session handlers close
		/// it and set it to null.
		/// </summary>
		public static Window AppWindow;
		public static ZendaNor TCControl { get; set; }
		
		public ApplicationInfo()
		{
			lock (App.appSyncObj)
			{
				InitializeComponent();
			}
		}

		public ApplicationInfo(string[] args): this()
		{
			// These statics are reset on each construction, but the flags set from arguments below
			// are only ever set to true, never cleared here.
			dontRun = false;
			SwitchMode = false;
			InstallUpdate = false;
			SystemSuspended = false;
			UseSoftwareRendering = false;
			ForceClose = false;
			CmdLineArgs = args;
			InstallerFilename = null;
			TCControl = new ZendaNor();
			TCControl.SetCmdLineArgs(CmdLineArgs);
			TCControl.StringResources = this.stringResources;
			DataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			DataPath += @"\Ralmevio Inc\TruCheck";
			// After this call, relative file paths used elsewhere resolve under the data folder.
			Directory.SetCurrentDirectory(DataPath);
		 
			foreach (string cmdLineArg in CmdLineArgs)
			{
				// Matching is exact and case-sensitive; unknown arguments are ignored and "Debug"
				// is accepted with no effect.
				if (cmdLineArg.Equals("AllowLoop"))
					AllowLoop = true;
				else if (cmdLineArg.Equals("NoPDF"))
					DontInitPDF = true;
				else if (cmdLineArg.Equals("Debug")){}
				else if (cmdLineArg.Equals("ffs")){
					FormatFileSystem = true;
				}
				else if (cmdLineArg.Equals("sr"))
				{
					UseSoftwareRendering = true;
				}
				else if (cmdLineArg.Equals("DisplayCU"))
				{
					DisplayCU = true;
				}
				else if (cmdLineArg.Equals("emulator"))
					allowEmulatorMode = true;
			}
			
			SplashScreen.SetStatusMessage("Checking for and moving old Settings");
			CheckForAndMoveOldSettingsFolders();
		}

		/// <summary>
		/// Ensures DataPath\Settings exists and is writable, copies settings from the older Omni
		/// and USB folders, and then renames each old folder to a backup under DataPath.
		/// </summary>
		static void CheckForAndMoveOldSettingsFolders()
		{
			Trace.IndentLevel = 1;
			Trace.WriteLine("Check for osf");
			Trace.Flush();
			bool i_somethingMoved = false;
			string s_file = null;
			string s_commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string s_defDataFolder = ApplicationInfo.DataPath + @"\Settings";
			string s_usbFolder = s_commonAppData + @"\Ralmevio Inc\TruCheckUSB";
			string s_omniFolder = s_commonAppData + @"\Ralmevio Inc\TruCheck Omni";
			

			try
			{
				// If the folder already exists, creating access.txt tests write access, so a
				// read-only folder throws UnauthorizedAccessException and is reported below.
				if (!Directory.Exists(s_defDataFolder))
					Directory.CreateDirectory(s_defDataFolder);
				else //test writing to it
					File.Create(s_defDataFolder + @"\access.txt").Close();

				if (Directory.Exists(s_omniFolder))
				{
					if (Directory.Exists(s_omniFolder + @"\Settings"))
					{
						Trace.IndentLevel = 2;
						Trace.WriteLine("Moving oof");
						Trace.Flush();
						//copy the setting files
						string[] omniFiles = Directory.GetFiles(s_omniFolder + @"\Settings");
						foreach (string setFile in omniFiles)
						{
							// This is set even when the only file is nocal.dat, which is not
							// copied, so that alone still stops the USB settings from being
							// copied.
							i_somethingMoved = true;
							s_file = Path.GetFileName(setFile);
							if (s_file != "nocal.dat") //don't backup no calibration file
								File.Copy(setFile, Path.Combine(s_defDataFolder, s_file), true);
						}

						Trace.IndentLevel = 2;
						Trace.WriteLine("Done oof");
						Trace.Flush();
					}
					//move whole Omni folder to a backup folder
					Directory.Move(s_omniFolder, DataPath + @"\BackupOmni");
				}

				//check USB Settings next
				if (Directory.Exists(s_usbFolder))
				{
					//don't overwrite Settings on Omni if they existed
					if (!i_somethingMoved && Directory.Exists(s_usbFolder + @"\Settings"))
					{
						Trace.IndentLevel = 2;
						Trace.WriteLine("Moving ouf");
						Trace.Flush();
						string[] usbFiles = Directory.GetFiles(s_usbFolder + @"\Settings");
						foreach (string setFile in usbFiles)
						{
							i_somethingMoved = true;
							s_file = Path.GetFileName(setFile);
							if (s_file != "nocal.dat")
								File.Copy(setFile, Path.Combine(s_defDataFolder, s_file), true);
						}
						Trace.IndentLevel = 2;
						Trace.WriteLine("Done ouf");
						Trace.Flush();
					}

					//move whole USB folder to a backup folder
					Directory.Move(s_usbFolder, DataPath + @"\BackupUSB");
				}
				//remove the access file if it exists
				if (File.Exists(s_defDataFolder + @"\access.txt"))
					File.Delete(s_defDataFolder + @"\access.txt");
			}
			catch (UnauthorizedAccessException)
			{
				// Any other exception is swallowed by the next catch, so only a permission failure
				// stops the application from running.
				dontRun = true;
				MessageBox.Show("Unable to access the application's data folder. Please advise\nyour IT administrator to provide read/write permissions to all\nusers using the application for the following folder:\n" +
				                s_commonAppData + @"\Ralmevio Inc" + "\n\nThe application will exit.", 
				               "Permission Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			catch	//do nothing, file copying and deletion don't have to be perfect its
			{}		//okay if some leftover files exist
			Trace.IndentLevel = 1;
			Trace.WriteLine("Done osf");
			Trace.Flush();

		} //CheckForAndMoveOldSettingsFolders

		/// <summary>
		/// On suspend, an active remote laser forces the application to close; otherwise scanning
		/// stops, the configuration is saved and the devices are released. On resume, the devices
		/// are reopened only if hardware was present before.
		/// </summary>
		static void PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			if (AppWindow != null && e.Mode == PowerModes.Suspend)
			{
				if (TCControl.IsActiveRemoteLaser())
				{
					ForceClose = true;
					AppWindow.Close();
					AppWindow = null;
					return;
				}
				
				SystemSuspended = true;
				//stop scan
				TCControl.AbortScan();
				//save active configuration (turns off the laser on close too, etc.)
				TCControl.SaveActiveRemoteConfig();
				//go to gallery mode
				TCControl.SetToNonLiveMode();
				//close all the devices
				if (IsHardwarePresent)
					TCControl.UnInitDevices();
			}
			else if (e.Mode == PowerModes.Resume)
			{
				SystemSuspended = false;
				Stopwatch watch = new Stopwatch();
				long n_elapsedMS = 0;
				//delay to let things settle down (reduce chance of Omni fail)
				System.Threading.Thread.Sleep(3000);
				if(IsHardwarePresent)
				{
					IsHardwarePresent = false;
					// The stopwatch is not started before the first pass, so that pass reads 0 ms
					// and timing begins after it; InitDevices is then retried until it succeeds or
					// about 60 seconds have passed.
					while (!IsHardwarePresent && n_elapsedMS < 60000 )
					{
						//try 60 seconds
						IsHardwarePresent = TCControl.InitDevices();
						watch.Stop();
						n_elapsedMS = watch.ElapsedMilliseconds;
						watch.Start();
					}
					watch.Stop();
					// If the devices never come back, the main window is force-closed, which ends
					// the loop in ShowMainWindow.
					if(!IsHardwarePresent)
					{
						ForceClose = true;
						AppWindow.Close();
						AppWindow = null;
					}
				}
			}
		} //PowerModeChanged

		static void SessionEnded(object sender, SessionEndedEventArgs e)
		{
			// Only a system shutdown forces the close; a logoff does nothing here.
			if (e.Reason == SessionEndReasons.SystemShutdown)
			{
				ForceClose = true;
				AppWindow.Close();
				AppWindow = null;
			}
		} //SessionEnded

		/// <summary>
		/// The window type comes from the registry and defaults to "Single". The loop shows one
		/// modal main window per pass and repeats only while SwitchMode is true after that window
		/// closes.
		/// </summary>
		void ShowMainWindow()
		{
			string s_winTypeVal = RegistryAccess.GetStringRegistryValue("WindowType", "Single");

			SplashScreen.SetStatusMessage("Initializing Verification Engine");
			Trace.IndentLevel = 1;
			Trace.WriteLine("Initializing control");
			Trace.Flush();
			//initiate control
			IsHardwarePresent = TCControl.InitControl(DataPath, false);
			Trace.IndentLevel = 1;
			Trace.WriteLine("Done init control");
			Trace.Flush();
			do
			{
				SwitchMode = false;
			
				//check what main window we should use
				if (s_winTypeVal.Equals("Multi"))
				{
					//either hardware does not exist (software or emulator)
					//  - OR -
					//physical hardware exists and a camera exists,then
					if (!IsHardwarePresent || TCControl.IsCameraPresent)
						AppWindow = new TruCheckMulti.MainWindow();
					else
						AppWindow = new Main();
				}
				else
					AppWindow = new Main();


				TCControl.SetControlParentWindow(AppWindow);
				
				// This blocks until the window closes, so all further application work happens
				// inside this call.
				AppWindow.ShowDialog();


				// If SwitchMode is true while suspended, the loop repeats with the same window
				// type and the registry is not updated.
				if (!SystemSuspended && SwitchMode)
				{
					//switch windows
					if (AppWindow.GetType() == typeof(Main))
						s_winTypeVal = "Multi";
					else if (AppWindow.GetType() == typeof(TruCheckMulti.MainWindow))
						s_winTypeVal = "Single";

					// The reference is dropped before GC.Collect so that the closed window's
					// memory can be reclaimed.
					AppWindow = null;
					
					RegistryAccess.SetStringRegistryValue("WindowType", s_winTypeVal);
					
					//refreshes application bitmap memory, so it doesn't use too much
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}

			} while (SwitchMode);
			// This is reached only after the last main window closes, so this startup window
			// closes last.
			CleanUp(this);
		} //ShowMainWindow

		/// <summary>
		/// The handlers are attached before ShowMainWindow blocks, so suspend and shutdown events
		/// can close the main window while it is open.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) 
		{
			Microsoft.Win32.SystemEvents.PowerModeChanged += PowerModeChanged;
			Microsoft.Win32.SystemEvents.SessionEnded += SessionEnded;
			if (!dontRun)
				ShowMainWindow(); 
			else
				Close();
		} //Window_Loaded

		private void Window_Closed(object sender, EventArgs e)
		{
			// SystemEvents are static events, so unsubscribing here stops them from calling the
			// handlers after the window has closed.
			Microsoft.Win32.SystemEvents.PowerModeChanged -= PowerModeChanged;
			Microsoft.Win32.SystemEvents.SessionEnded -= SessionEnded;
		} //Window_Closed
	} //ApplicationInfo
}
