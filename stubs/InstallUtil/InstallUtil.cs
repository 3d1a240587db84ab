// Stand-in for the installer host (the setup program, or .NET's installutil) that runs an
// assembly's [RunInstaller(true)] classes. Mono's installutil loads them but hands them no
// context (so no /targetdir), never calls Uninstall and hides their errors; Mono's InstallContext
// keeps the "/" in parameter names and lowercases the values (paths too), so the parameters are set
// here one by one.
// Usage: InstallUtil [/u] [/name=value ...] Assembly.dll
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

static class InstallUtil
{
	static int Main(string[] args)
	{
		bool uninstall = args.Contains("/u");
		InstallContext context = new InstallContext();
		foreach (string arg in args.Where(a => a.StartsWith("/") && a.Contains("=")))
			context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
		try
		{
			foreach (Type type in Assembly.LoadFrom(args.Last()).GetTypes())
			{
				RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (!type.IsSubclassOf(typeof(Installer)) || run == null || !run.RunInstaller)
					continue;
				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = context;
				IDictionary savedState = new Hashtable();
				if (uninstall)
				{
					installer.Uninstall(savedState);
				}
				else
				{
					installer.Install(savedState);
					installer.Commit(savedState);
				}
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine((e.InnerException ?? e).Message);
			return 1;
		}
		return 0;
	}
}
