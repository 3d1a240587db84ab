using System.Reflection;
using System.Runtime.CompilerServices;

// The settings streams carry this version: CrossVersionDeserializationBinder reads streams of
// 2.2.3 or older as OldSystemSettings.
[assembly: AssemblyTitle("TruCheckSettings")]
[assembly: AssemblyVersion(VersionInfo._TRUCHECKUSB_VERSION)]
[assembly: AssemblyFileVersion(VersionInfo._TRUCHECKUSB_FILE_VERSION)]
[assembly: InternalsVisibleTo("ZendaNor")]
[assembly: InternalsVisibleTo("Tests")]
