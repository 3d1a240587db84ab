/*
 * Starts the WPF application and records fatal crashes. Main can attach a trace log, hooks the
 * unhandled-exception handler, and enforces a single running instance by offering to kill the
 * others. It then sets the thread culture from an optional UI= argument, shows a splash screen and
 * runs the application with an ApplicationInfo built from the arguments. When an exception
 * escapes, the handler appends a crash log, shows a message, writes a dump and debug data, zips
 * whichever of those files exist into a time-stamped archive, deletes the originals and passes the
 * stored ApplicationInfo to CleanUp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Windows;
using Ionic.Zip;

namespace TruCheckUSB
{
	public class App : Application
	{
		public static object appSyncObj = new object();

		/// <summary>
		/// Kept static so the crash handler can hand the running ApplicationInfo to CleanUp; it is
		/// still null if a crash happens before Main assigns it.
		/// </summary>
		private static ApplicationInfo AppObj { get; set; }

		/// <summary>
		/// Both cultures are set on the thread that runs Main, which is the same thread that later
		/// calls Run.
		/// </summary>
		public App(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentCulture = ci; //sets the current formatInfo, known as: format provider
			Thread.CurrentThread.CurrentUICulture = ci;
		}

		[STAThread]
		private static void Main(string[] args)
		{
			bool createApp = false;

			/* This block of code determines if the application is being run in Trace mode
			 * (which will save tracing data to disk for debugging purposes).
			 * Trace Mode is triggered by the user supplying an argument
			 * on the command line when launching TruCheck.exe.  For example:
			 *      C:> TruCheck.exe trace
			 * 
			 * NOTE: When run in Trace mode the application is A LOT slower.
			 * This is due to the fact that data is being written to disk.
			 * Please exit the application normally.
			 * Killing the process (using TaskManager) prevents the data from being flushed.
			 */
			if (args.Contains("trace"))
			{
				// File.AppendText keeps the output of earlier traced runs and throws if this
				// folder does not exist yet.
				string traceLogFilename =
					string.Format("{0}\\traceLog.txt", 
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ralmevio Inc\\TruCheck");
				TextWriterTraceListener tl = 
                    new TextWriterTraceListener(File.AppendText(traceLogFilename));
				Debug.Listeners.Add(tl);
			}

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			
			// The result includes this process too, so more than one match means another instance
			// is already running.
			Process[] localByName = Process.GetProcessesByName("TruCheck");
			if (localByName.Length > 1)
			{
				if (MessageBox.Show("There is another instance of the application already running.\nOnly a single instance of the application can be running at any given time.\nDo you want to close the other instance of the application?", "Multiple instance warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
				{
					using (Process current = Process.GetCurrentProcess())
					{
						// The list is fetched again because processes may have started or exited
						// while the message box was open.
						localByName = Process.GetProcessesByName("TruCheck");
						foreach (var p in localByName)
						{
							if (p.Id != current.Id)
							{
								// Kill throws InvalidOperationException when the process has
								// already exited, and that case is ignored.
								try
								{
									p.Kill();
								}
								catch (InvalidOperationException)
								{

								}
							}
							p.Dispose();
						}
					}
					createApp = true;
				}
			}
			else
			{
				createApp = true;
			}

			// Choosing No leaves createApp false, so this instance returns without creating the
			// application.
			if (createApp)
			{
				string uiCulture = Thread.CurrentThread.CurrentCulture.ToString();
				foreach(string arg in args)
				{
					if(arg.StartsWith("UI="))
					{
						// Only the text after the first '=' is kept, so UI=de-DE gives de-DE, and
						// the last UI= argument wins; an unknown culture name makes the
						// CultureInfo constructor throw.
						uiCulture = arg.Split('=')[1];
					}
				}

				App app = new App(new CultureInfo(uiCulture));

				Trace.WriteLine("\r\nStarting Application (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
				Trace.Flush();
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
				SplashScreen.ShowSplashScreen("Starting Application");

				AppObj = new ApplicationInfo(args);
				// Run blocks until the application shuts down, so the trace lines below only mark
				// a normal exit.
				app.Run(AppObj);

				Trace.IndentLevel = 0;
				Trace.WriteLine("Done Application");
				Trace.Flush();
			}
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			DateTime time = DateTime.Now;
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Ralmevio Inc\\TruCheck";
			// Only hours, minutes and seconds are used, so a crash at 14:05:09 gives
			// CrashLog_14_05_09.zip.
			string zipFilename = string.Format("CrashLog_{0}.zip", time.ToString("HH_mm_ss", DateTimeFormatInfo.InvariantInfo));

			Exception ex = e.ExceptionObject as Exception;

			// The splash screen is closed before the message box is shown.
			SplashScreen.CloseSplashScreen();
			try
			{
				// This catch swallows any failure in logging, the message, the dump or the debug
				// save, so the finally block still builds the archive.
				try
				{
					using (FileStream crashLogFile = new FileStream(folderPath + "\\crashlog.txt", System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None))
					{
						using (StreamWriter crashLogWriter = new StreamWriter(crashLogFile))
						{
							crashLogWriter.WriteLine(string.Format("Software Version: {0}.{1}({2:G})", "3.03.74", "3753", time));
							crashLogWriter.WriteLine("------------------------------------------------------------------------");
							crashLogWriter.WriteLine(ex.Message);
							crashLogWriter.WriteLine(ex.StackTrace);
							crashLogWriter.WriteLine("------------------------------------------------------------------------");
							crashLogWriter.WriteLine(" ");
							crashLogWriter.Close();
						}
						crashLogFile.Close();
					}


					// Fallback text for when the thrown object is not an Exception.
					string errorText = "Send Crashlog for more info";
					if (e.ExceptionObject is Exception)
					{
						errorText = (e.ExceptionObject as Exception).Message;
					}

					MessageBox.Show("The application has encountered an unexpected problem and will exit\n" +
									"after saving a crash log. Please contact Ralmevio technical support\n" +
									"via support@support.example for further assistance.\n\n" +
									"(" + errorText + ")\n\n" +
									"Please include the following file in the email," + "\n" +
									"  1. " + folderPath + "\\" + zipFilename,
									"Fatal Error", MessageBoxButton.OK, MessageBoxImage.Hand);

					MiniDump.Write(folderPath + "\\crashlog.dmp");

					ApplicationInfo.TCControl.SaveDebugBeforeVerify = true;
					ApplicationInfo.TCControl.SaveDebugInfo();
				}
				catch { }
			}
			finally
			{
				Trace.IndentLevel = 0;
				Trace.WriteLine("Appliation crashed (" + DateTime.Now.ToString("ddd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + ")");
				Trace.Flush();
				// Only files that exist are added, so the archive holds whatever the steps above
				// managed to write. The originals are deleted afterwards, so the next crash starts
				// a new crashlog.txt instead of appending to this one.
				using (ZipFile zipFile = new ZipFile())
				{
					zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
					if (File.Exists(folderPath + "\\crashlog.txt"))
					{
						zipFile.AddFile(folderPath + "\\crashlog.txt");
					}
					if (File.Exists(folderPath + "\\crashlog.dmp"))
					{
						zipFile.AddFile(folderPath + "\\crashlog.dmp");
					}
                    if (File.Exists(folderPath + "\\debug.wdf"))
                    {
                        zipFile.AddFile(folderPath + "\\debug.wdf");
                    }
                    zipFile.Save(folderPath + "\\" + zipFilename);
				}

				if (File.Exists(folderPath + "\\crashlog.txt"))
				{
					File.Delete(folderPath + "\\crashlog.txt");
				}
				if (File.Exists(folderPath + "\\crashlog.dmp"))
				{
					File.Delete(folderPath + "\\crashlog.dmp");
				}
                if (File.Exists(folderPath + "\\debug.wdf"))
                {
                    File.Delete(folderPath + "\\debug.wdf");
                }
            }
            // CleanUp runs after the finally block, so it is skipped if zipping or deleting
            // throws.
            ApplicationInfo.CleanUp(AppObj);
		}
	}
}
