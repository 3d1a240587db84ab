/*
 * Shows the About window: the constructor fills the title, version and release date once, and
 * UpdateConfigInfo later fills the camera and board serial fields, swapping the "N/A" marker for
 * localized text whenever string resources are loaded.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            // Falls back to the literal word when no string resources are loaded, so the window
            // can still open before localization is set up.
            string build = ApplicationInfo.TCControl.StringResources == null ? "build" : (string)(ApplicationInfo.TCControl.StringResources["build"]);
            this.Title = this.Title + " (" + build + " 3753)";
            this.version.Text = "3.03.74";
            CultureInfo provider = CultureInfo.InvariantCulture;
            string releaseDateString = "03/05/2026";
            DateTime parsedReleaseDate = DateTime.ParseExact(releaseDateString, "MM/dd/yyyy", provider);
            // Parsed with the invariant culture but printed with the current culture; splitting at
            // the first space keeps only the date part of the date-and-time text.
            this.releaseDate.Text = parsedReleaseDate.ToString().Split(' ')[0];
            this.debugIndicator.Visibility = Visibility.Collapsed;

        }

        public void UpdateConfigInfo(String CameraSN, String BoardSN)
        {
            if (CameraSN == "N/A" && ApplicationInfo.TCControl.StringResources != null)
            {
                CameraSN = (string)(ApplicationInfo.TCControl.StringResources["aboutWindowNotApplicable"]);
            }
            if (BoardSN == "N/A" && ApplicationInfo.TCControl.StringResources != null)
            {
                BoardSN = (string)(ApplicationInfo.TCControl.StringResources["aboutWindowNotApplicable"]);
            }
            this.cameraSN.Text = CameraSN;
            this.boardSN.Text = BoardSN;
        }
    }
}
