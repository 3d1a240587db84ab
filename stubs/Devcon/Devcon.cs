// Stand-in for the Windows devcon tool (no Windows device manager here). It answers "status" and
// "update" from the stand-in device list devices.txt in the working directory: one plugged-in
// device a line, "<instance ID> <OK|Error> <name>". "update" mends the matching devices.
using System;
using System.IO;
using System.Linq;

static class Devcon
{
	static int Main(string[] args)
	{
		string[] lines = File.Exists("devices.txt") ? File.ReadAllLines("devices.txt") : new string[0];
		// Hardware IDs match the start of an instance ID: USB\VID_x&PID_y\serial.
		Func<string, bool> matches = line => line.Length > 0
			&& args.Skip(args[0] == "update" ? 2 : 1).Any(id => line.StartsWith(id + "\\", StringComparison.OrdinalIgnoreCase));
		int count = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			if (!matches(lines[i]))
				continue;
			string[] device = lines[i].Split(new[] { ' ' }, 3);
			count++;
			if (args[0] == "status")
			{
				Console.WriteLine(device[0]);
				Console.WriteLine("    Name: " + (device.Length > 2 ? device[2] : ""));
				Console.WriteLine(device.Length > 1 && device[1] == "OK" ? "    Driver is running." : "    Device has a problem.");
			}
			else if (args[0] == "update")
			{
				lines[i] = device[0] + " OK" + (device.Length > 2 ? " " + device[2] : "");
			}
		}
		if (args[0] == "update")
		{
			File.WriteAllLines("devices.txt", lines);
			Console.WriteLine(count > 0 ? "Updated drivers for " + args[2] + " from " + args[1] + "." : "No devices match " + args[2] + ".");
			return count > 0 ? 0 : 1;
		}
		Console.WriteLine(count > 0 ? count + " matching device(s) found." : "No matching devices found.");
		return 0;
	}
}
