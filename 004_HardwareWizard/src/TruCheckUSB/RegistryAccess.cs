using System;
using Microsoft.Win32;


namespace TruCheckUSB
{
    class RegistryAccess
    {
		public static String GetStringRegistryValue(String key, String defaultValue)
		{
			String[] Names;
			String valueName;
			RegistryKey rkh = null;
			RegistryKey rkw = null;
			String RegistryValue = null;
			RegistryValue = defaultValue;
			// This throws when HKCU has no Software key, because the result is used without a null
			// check.
			rkh = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, false);
			rkw = rkh.OpenSubKey(COMPANY_NAME, false);
			
			if (rkw != null)
			{
				// Opened writable although this method only reads.
				rkh = rkw.OpenSubKey(APPLICATION_NAME, true);
				if (rkh != null)
				{
					Names = rkh.GetValueNames();
					for (int i = 0; i < Names.Length; i++)
					{
						valueName = Names[i];
						if (valueName.Equals(key))
						{
							// This cast throws if the matching value is stored as a non-string
							// registry type.
							RegistryValue = (String)rkh.GetValue(valueName);
							return RegistryValue;
						}
					}
				}
			}
			return RegistryValue;
		}

		public static void SetStringRegistryValue(String key, String stringValue)
		{
			RegistryKey rkh = null, rkw = null;
			RegistryKey rkodbc = null;


			rkh = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, true);
			// CreateSubKey opens the key if it already exists, so repeated saves reuse the same
			// company and application keys.
			rkw = rkh.CreateSubKey(COMPANY_NAME);

			if (rkw != null)
			{
				rkodbc = rkw.CreateSubKey(APPLICATION_NAME);
				if (rkodbc != null)
				{
					rkodbc.SetValue(key, stringValue);
				}
			}
		}

		public static String GetLibraryPath(String defaultValue)
		{
			RegistryKey rkh = null;
			String[] Names;
			String valueName;
			String RegistryValue = null;

			// Opening HKLM for writing needs administrator rights, and a refused open throws
			// instead of returning null.
			rkh = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Universal Library", false);
			if (rkh != null)
			{
				Names = rkh.GetValueNames();
				for (int i = 0; i < Names.Length; i++)
				{
					valueName = Names[i];
					if (valueName.Equals("RootDir"))
					{
						RegistryValue = (String)rkh.GetValue(valueName);
						return RegistryValue;
					}
				}
			}
			// A RootDir value found under the key is returned as stored, while the default is used
			// only when the key or value is absent.
			return defaultValue;
		}
		
		public static void SetLibraryPath(String stringValue)
		{
			RegistryKey rkodbc = null;

			rkodbc = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Universal Library", true);
			if (rkodbc != null)
			{
				rkodbc.SetValue("RootDir", stringValue);
			}
		}

		private static String SOFTWARE_KEY = "Software";  

		private static String COMPANY_NAME = "Ralmevio Inc";

		private static String APPLICATION_NAME = "TruCheckUSB";  
    
    }

}
