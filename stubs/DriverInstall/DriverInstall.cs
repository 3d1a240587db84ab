// Stand-in for the driver setup tools W64Install.exe / W32Install.exe (no Windows driver store
// here): records the argument it was given (i install, p pre-install, u uninstall) as a line of
// install.log in its working directory.
using System.IO;

static class DriverInstall
{
	static int Main(string[] args)
	{
		File.AppendAllText("install.log", string.Join(" ", args) + "\n");
		return 0;
	}
}
