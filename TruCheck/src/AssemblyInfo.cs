using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("TruCheck")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Cognex, Inc.")]
[assembly: AssemblyProduct("TruCheck")]
[assembly: AssemblyCopyright("\x00a9 1999-2020, Cognex")]
[assembly: AssemblyTrademark("Cognex®")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("Tests")]

// This sets the default ordering of resource dictionaries:
// In the local file, in the theme files, or in the generic/base file
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: AssemblyVersion("3.03.74")]
[assembly: AssemblyFileVersion("3.03.74.3753")]
