using System.Windows;

// The default styles of SplitButton, CameraPanel and LaserPanel are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
