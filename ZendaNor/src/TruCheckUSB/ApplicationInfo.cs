/*
 * Reads command-line switches into static flags that any code can read. Unknown arguments are
 * ignored.
 */
using System;
using System.Diagnostics;


namespace TruCheckUSB
{
	public class ApplicationInfo
	{
		public static void ProcessCmdLineArgs(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				String sArg = args[i];

				// Matching is exact and case-sensitive; "Debug" makes the trace switch verbose.
				if (sArg.Equals("AllowLoop"))
					ApplicationInfo.AllowLoop = true;
				else if (sArg.Equals("NoPDF"))
					ApplicationInfo.DontInitPDF = true;
				else if (sArg.Equals("Debug"))
					ApplicationInfo.AppTraceSwitch.Level = TraceLevel.Verbose;
				else if (sArg.Equals("ffs"))
					ApplicationInfo.FormatFileSystem = true;
			}
		}

		public static bool AllowLoop = false;
		public static bool DontInitPDF = false;
		public static bool FormatFileSystem = false;
		public static TraceSwitch AppTraceSwitch = new TraceSwitch("General", "Entire Application");
		
		// Static fields
		static private String[] cmdLineArgs;
	}
}
