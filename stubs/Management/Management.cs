// Stand-in for WMI's System.Management (Mono does not implement it). Queries are answered from
// the stand-in device list devices.txt in the working directory, the file the devcon stand-in
// reads: one plugged-in device a line, "<instance ID> <OK|Error> <name>".
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
	public class ObjectQuery
	{
		public string QueryString { get; set; }
	}

	public class ManagementObject
	{
		private readonly Dictionary<string, object> properties;

		internal ManagementObject(Dictionary<string, object> properties)
		{
			this.properties = properties;
		}

		public object GetPropertyValue(string propertyName)
		{
			object value;
			properties.TryGetValue(propertyName, out value);
			return value;
		}
	}

	public class ManagementObjectSearcher
	{
		public ManagementObjectSearcher(string queryString)
		{
			Query = new ObjectQuery { QueryString = queryString };
		}

		public ObjectQuery Query { get; private set; }

		/// <summary>
		/// SELECT * FROM Win32_PnPEntity | Win32_USBControllerDevice [WHERE property = value | LIKE 'pattern'].
		/// </summary>
		public List<ManagementObject> Get()
		{
			Match query = Regex.Match(Query.QueryString, @"from\s+(\w+)(?:\s+where\s+(\w+)\s*(=|like)\s*'?([^']*)'?)?\s*$", RegexOptions.IgnoreCase);
			string pattern = query.Groups[3].Value == "=" ? Regex.Escape(query.Groups[4].Value.Replace(@"\\", @"\"))
				: Regex.Escape(query.Groups[4].Value).Replace("%", ".*").Replace("_", ".");
			List<ManagementObject> result = new List<ManagementObject>();
			foreach (string line in File.ReadAllLines("devices.txt"))
			{
				string[] device = line.Split(new[] { ' ' }, 3);
				Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				if (query.Groups[1].Value.Equals("Win32_USBControllerDevice", StringComparison.OrdinalIgnoreCase))
				{
					properties["Dependent"] = @"\\" + Environment.MachineName + @"\root\cimv2:Win32_PnPEntity.DeviceID=""" + device[0].Replace(@"\", @"\\") + @"""";
				}
				else if (query.Groups[1].Value.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
				{
					properties["DeviceID"] = device[0];
					properties["Status"] = device.Length > 1 ? device[1] : "OK";
					properties["Name"] = device.Length > 2 ? device[2] : "";
					properties["Present"] = true;
				}
				object value;
				if (line.Length > 0 && properties.Count > 0 && (!query.Groups[2].Success || (properties.TryGetValue(query.Groups[2].Value, out value)
					&& Regex.IsMatch(value.ToString(), "^" + pattern + "$", RegexOptions.IgnoreCase))))
				{
					result.Add(new ManagementObject(properties));
				}
			}
			return result;
		}
	}
}
