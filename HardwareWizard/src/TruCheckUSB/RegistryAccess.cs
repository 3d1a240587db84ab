/*
 * Stores string settings under the current user's Software subkey, in a company subkey and then an
 * application subkey, and reads or writes the RootDir value of the machine-wide Universal Library
 * key. The getters return the caller's default when a key or value is missing. The setters handle
 * missing keys differently, as noted at each one.
 */
using System;
using Microsoft.Win32;


namespace TruCheckUSB
{
    class RegistryAccess
    {
		/// <summary>
		/// Looks for the value by exact, case-sensitive name match over GetValueNames, then casts
		/// the result to String, which throws if the stored value is not a string, such as a DWORD.
		/// </summary>
		public static String GetStringRegistryValue(String key, String defaultValue)
		{
			String[] Names;
			String valueName;
			RegistryKey registryKey = null;
			RegistryKey companyKey = null;
			String RegistryValue = null;
			RegistryValue = defaultValue;
			registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, false);
			companyKey = registryKey.OpenSubKey(COMPANY_NAME, false);
			
			if (companyKey != null)
			{
				registryKey = companyKey.OpenSubKey(APPLICATION_NAME, true);
				if (registryKey != null)
				{
					Names = registryKey.GetValueNames();
					for (int i = 0; i < Names.Length; i++)
					{
						valueName = Names[i];
						if (valueName.Equals(key))
						{
							RegistryValue = (String)registryKey.GetValue(valueName);
							return RegistryValue;
						}
					}
				}
			}
			return RegistryValue;
		}

		/// <summary>
		/// CreateSubKey opens a key that already exists, so the company and application subkeys are
		/// created only once, and a repeated key name overwrites the earlier value.
		/// </summary>
		public static void SetStringRegistryValue(String key, String stringValue)
		{
			RegistryKey softwareKey = null, companyKey = null;
			RegistryKey appKey = null;


			softwareKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SOFTWARE_KEY, true);
			companyKey = softwareKey.CreateSubKey(COMPANY_NAME);

			if (companyKey != null)
			{
				appKey = companyKey.CreateSubKey(APPLICATION_NAME);
				if (appKey != null)
				{
					appKey.SetValue(key, stringValue);
				}
			}
		}

		/// <summary>
		/// Uses the same exact-name search as GetStringRegistryValue, here for RootDir.
		/// </summary>
		public static String GetLibraryPath(String defaultValue)
		{
			RegistryKey libraryKey = null;
			String[] Names;
			String valueName;
			String RegistryValue = null;

			// Opened read-only: opening HKLM for writing needs administrator rights, and a refused
			// open throws instead of returning null.
			libraryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Universal Library", false);
			if (libraryKey != null)
			{
				Names = libraryKey.GetValueNames();
				for (int i = 0; i < Names.Length; i++)
				{
					valueName = Names[i];
					if (valueName.Equals("RootDir"))
					{
						RegistryValue = (String)libraryKey.GetValue(valueName);
						return RegistryValue;
					}
				}
			}
			return defaultValue;
		}
		
		/// <summary>
		/// Unlike SetStringRegistryValue, this creates no key, so nothing is written when Universal
		/// Library is absent.
		/// </summary>
		public static void SetLibraryPath(String stringValue)
		{
			RegistryKey libraryKey = null;

			libraryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Universal Library", true);
			if (libraryKey != null)
			{
				libraryKey.SetValue("RootDir", stringValue);
			}
		}

		/// <summary>
		/// Combined, these give the per-user path Software, then company, then application.
		/// </summary>
		private static String SOFTWARE_KEY = "Software";  

		private static String COMPANY_NAME = "Ralmevio Inc";

		private static String APPLICATION_NAME = "TruCheckUSB";  
    
    }

}
