using System;
using System.Linq;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;

namespace HardwareWizard
{
    class NativeMethods
    {
        /// <summary>
        /// The function's return value reports only whether the call succeeded. The out value is
        /// true only for a WOW64 process.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi )]
        public static extern bool IsWow64Process(
            [In] IntPtr hProcess,
            [Out, MarshalAs( UnmanagedType.Bool )] out bool lpSystemInfo
            );
    }

    /// <summary>
    /// Describes the USB PID and VID values for the specific device.
    /// </summary>
    public class Device
    {
        public string Description;
        public string ID;
        public string Class;
        public string Status;
        public string DeviceID;
        public string Present;
        public string DevicePath;
    };

    /// <summary>
    /// Manages the USB devices and also manages the USB device states.
    /// </summary>
    public class DeviceManager
    {

        #region Public Methods

        /// <summary>
        /// Returns a list of the USB devices that are currently connected to the system.
        /// </summary>
        /// <returns>A list of devices currently attached to the system.</returns>
        public List<Device> GetUsbDeviceList()
        {
            List<Device> deviceList = new List<Device>();
			bool use64bit = false;
			// The branch depends on the WOW64 flag. If the call itself fails, null is returned
			// instead of a list.
			if (NativeMethods.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out use64bit))
			{
				if (use64bit == true)
				{
					// Under WOW64, Win32_PnPEntity is queried directly for device IDs that begin
					// with USB.
					ManagementObjectSearcher wmiSearch = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB%'");
					foreach (ManagementObject mObj in wmiSearch.Get())
					{
						Device theDevice = new Device();
						theDevice.Description = mObj.GetPropertyValue("Name") == null ? string.Empty : mObj.GetPropertyValue("Name").ToString();  // Device Description
						theDevice.ID = mObj.GetPropertyValue("DeviceID") == null ? string.Empty : mObj.GetPropertyValue("DeviceID").ToString();  // Device ID Format: USB\VID_xxx&PID_xxx\Serial Number
						theDevice.Class = mObj.GetPropertyValue("PNPClass") == null ? string.Empty : mObj.GetPropertyValue("PNPClass").ToString(); // Device Class
						theDevice.Status = mObj.GetPropertyValue("Status") == null ? string.Empty : mObj.GetPropertyValue("Status").ToString();  // Device Status  UNK, OK, Degraded, Error, Starting, Stopping, Service
						deviceList.Add(theDevice);
					}
					return deviceList;
				}
				else
				{
					// Otherwise, the controller-to-device associations are listed, and each
					// Dependent object path is resolved to its PnP entity in a second query.
					ManagementObjectSearcher wmiSearch = new ManagementObjectSearcher("SELECT * FROM Win32_USBControllerDevice");
					foreach (ManagementObject mObj in wmiSearch.Get())
					{
						Device theDevice = new Device();
						theDevice.DevicePath = mObj.GetPropertyValue("Dependent") == null ? string.Empty : mObj.GetPropertyValue("Dependent").ToString();  // Dependent device path
						deviceList.Add(theDevice);
					}
					int i = 0;
					foreach (Device theDevice in deviceList.ToArray())
					{
						ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity where deviceid=@DevicePath");  // Format: USB\VID_xxx&PID_xxx\Serial Number
						// DeviceID keeps the untrimmed Dependent path, while DevicePath is reduced
						// to the text after the first '=' with its quotes removed.
						theDevice.DeviceID = string.Copy(theDevice.DevicePath);
						int indexCenterPoint = theDevice.DevicePath.IndexOf(@"=", 0);
						theDevice.DevicePath = theDevice.DevicePath.Substring(indexCenterPoint + 1).Replace(@"""", "");
						searcher.Query.QueryString = searcher.Query.QueryString.Replace("@DevicePath", theDevice.DevicePath);
						// When no entity matches, Status, Description, Class, Present and ID stay
						// unset for this device.
						foreach (ManagementObject device in searcher.Get())
						{
							theDevice.Status = device.GetPropertyValue("Status") == null ? string.Empty : device.GetPropertyValue("Status").ToString();  // Device Status  UNK, OK, Degraded, Error, Starting, Stopping, Service
							theDevice.Description = device.GetPropertyValue("Name") == null ? string.Empty : device.GetPropertyValue("Name").ToString();  // Device Description
							theDevice.Class = device.GetPropertyValue("PNPClass") == null ? string.Empty : device.GetPropertyValue("PNPClass").ToString(); // Device Class
							theDevice.Present = device.GetPropertyValue("Present") == null ? string.Empty : device.GetPropertyValue("Present").ToString(); // Device Present
							theDevice.ID = device.GetPropertyValue("DeviceID") == null ? string.Empty : device.GetPropertyValue("DeviceID").ToString();  // Device ID
						}
						deviceList[i++] = theDevice;
					}
					return deviceList;
				}
			}
			else
			{
				return null;
			}
        }
        #endregion
    }
}
