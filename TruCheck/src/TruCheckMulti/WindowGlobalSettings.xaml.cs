/*
 * Edits the global settings and the user's company details in a dialog window. The constructor
 * loads a SystemSettings and UserInfo pair into the controls through UpdateFormBasedOnSettings.
 * Nothing is written back until saveBtn_Click, which copies the controls into the same two objects
 * and closes with DialogResult true; Cancel closes with false. MakeSettingsConsistent ties the
 * enabled state of the path controls to their checkboxes and turns PDF output on whenever
 * appending to a PDF is selected. "Not Set" is a stored sentinel that is shown as the localized
 * notSet string and mapped back on save. A typed or browsed logo path is turned into a file URL
 * and probed asynchronously with a WebClient.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Forms;
using TruCheckUSB;
using System.Net;
using System.Windows;
namespace TruCheckMulti
{
    /// <summary>
    /// Interaction logic for WindowGlobalSettings.xaml
    /// </summary>
    public partial class WinGlobalSettings : Window
    {
        /// <summary>
        /// These fields refer to the objects passed to the constructor, and saveBtn_Click writes
        /// the control values into those same objects.
        /// </summary>
        private UserInfo userinfo;
        private SystemSettings currentSystemSetup;
        /// <summary>
        /// The file and folder dialogs are created and given their filters in Window_Loaded, then
        /// reused on each browse click.
        /// </summary>
        FolderBrowserDialog getReportPath;
        Microsoft.Win32.OpenFileDialog getAppendFile;
        Microsoft.Win32.OpenFileDialog getLogoFile;
        Microsoft.Win32.OpenFileDialog getExcelFile;
        /// <summary>
        /// Used only to test whether the logo URL can be opened; its completion is handled by
        /// webClient_OpenReadCompleted.
        /// </summary>
        private WebClient webClient;

        public WinGlobalSettings()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Calls the parameterless constructor first so that InitializeComponent has created the
        /// controls before UpdateFormBasedOnSettings writes to them. Both fields must be assigned
        /// before that call because it reads both of them.
        /// </summary>
        public WinGlobalSettings(UserInfo userInfo, SystemSettings settings)
            : this()
        {
            userinfo = userInfo;
            currentSystemSetup = settings;
            UpdateFormBasedOnSettings();
            // One client is shared by all logo checks, and validateLogoURI skips a check while a
            // previous one is still running.
            webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
        }

    private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
            getReportPath = new FolderBrowserDialog();
            getAppendFile = new Microsoft.Win32.OpenFileDialog();
            // The append dialog lists only PDF files and the logo dialog only common image types.
            getAppendFile.Filter = "PDF Files|*.pdf";
            getAppendFile.DefaultExt = "*.pdf";
            getAppendFile.Title = "Append reports to";
            getLogoFile = new Microsoft.Win32.OpenFileDialog();
            getLogoFile.Filter = "Image Files|*.jpg;*.jpeg;*.bmp;*.png;*.gif";
            getExcelFile = new Microsoft.Win32.OpenFileDialog();
            getExcelFile.Filter = "Ralmevio Excel Spreadsheet|Ralmevio Data Capture*.xlsm";
        }

    /// <summary>
    /// Called after loading and again before saving. The path box, its browse button and the file
    /// format group follow the save-report checkbox, and the append path controls follow the append
    /// checkbox.
    /// </summary>
    private void MakeSettingsConsistent()
    {
        // disable report file types group box if option is disabled
        txtReportPath.IsEnabled = cbSaveReport.IsChecked.Value;
        btnReportPath.IsEnabled = cbSaveReport.IsChecked.Value;
        gb_FileFormat.IsEnabled = cbSaveReport.IsChecked.Value;
        // enable browse button for append file only if checkbox is selected
        txtAppendFile.IsEnabled = checkBoxPdfAppend.IsChecked.Value;
        btnAppendFile.IsEnabled = checkBoxPdfAppend.IsChecked.Value;
        // make sure we're selecting for an option to create a PDF if appending is selected
            if (checkBoxAdobePDF.IsChecked.Value == false && checkBoxPdfAppend.IsChecked.Value == true)
                checkBoxAdobePDF.IsChecked = true;

            // After both steps, PDF is checked whenever appending is checked, so saving with
            // append on always stores outputPDF as true. When neither box is checked, PDF stays
            // unchecked.
            if (checkBoxAdobePDF.IsChecked == true || checkBoxPdfAppend.IsChecked == true)
                checkBoxAdobePDF.IsChecked = true;
            else
                checkBoxAdobePDF.IsChecked = false;
    }

        /// <summary>
        /// Sets the UI controls to use the current user setting
        /// </summary>
        private void UpdateFormBasedOnSettings()
        {
            ZendaNor theTC = ApplicationInfo.TCControl;
            // Boolean settings map directly onto checkboxes.
            cbMetric.IsChecked = currentSystemSetup.metricSystem;
            cbAutoPrint.IsChecked = currentSystemSetup.enableAutoPrint;
            checkBoxAdobePDF.IsChecked = currentSystemSetup.outputPDF;
            checkBoxText.IsChecked = currentSystemSetup.outputTXT;
            checkBoxCSV.IsChecked = currentSystemSetup.outputCSV;
            checkBoxHTML.IsChecked = currentSystemSetup.outputHTML;
            
            // excelFile is stored as the string "true" or "false". Any value other than "true"
            // leaves the checkbox at its XAML default.
            if (currentSystemSetup.excelFile.Equals("true"))
                cbAutoPromptExcel.IsChecked = true;

            cbSaveReport.IsChecked = currentSystemSetup.saveReport;
            // The stored "Not Set" sentinel is shown as the localized notSet text when string
            // resources are loaded, and as-is otherwise. saveBtn_Click turns either form back into
            // "Not Set".
            if (currentSystemSetup.reportPath == "Not Set")
                txtReportPath.Text = theTC.StringResources == null ? currentSystemSetup.reportPath : (string)theTC.StringResources["notSet"];
            else
                txtReportPath.Text = currentSystemSetup.reportPath;
            
            // Report Append
            checkBoxPdfAppend.IsChecked = currentSystemSetup.pdfAppendMode;
            if (currentSystemSetup.reportFileToAppend == "Not Set")
                txtAppendFile.Text = theTC.StringResources == null ? currentSystemSetup.reportFileToAppend : (string)theTC.StringResources["notSet"];
            else
                txtAppendFile.Text = currentSystemSetup.reportFileToAppend;
            // Company Information
            txtCompanyName.Text = userinfo.CompanyName;
            // A user name saved in the settings takes precedence over the one in the user info. If
            // both are empty, the box keeps its XAML text.
            if (currentSystemSetup.currUserName != "")
                txtUserName.Text = currentSystemSetup.currUserName;
            else
                if (userinfo.UserName != "")
                    txtUserName.Text = userinfo.UserName;
            txtBatchNum.Text = userinfo.BatchNumber;
            txtJobNum.Text = userinfo.JobNumber;
            txtLogoURL.Text = userinfo.LogoImageURL ;
            cbAutoPrintStrip.IsChecked = currentSystemSetup.enableAutoPrintStrip;
            // Printer types are stored as 0 Thermal, 1 Generic and 2 Dot Matrix, and saveBtn_Click
            // maps the same texts back. Any other value leaves the combo box text unchanged.
            switch (currentSystemSetup.printerType)
            {
                case 0:
                    cbPrinterType.Text = "Thermal";
                    break;
                case 1:
                    cbPrinterType.Text = "Generic";
                    break;
                case 2:
                    cbPrinterType.Text = "Dot Matrix";
                    break;
            }
            // Applies the enable and PDF rules to the freshly loaded values. For example, append
            // on with PDF off in the settings is shown with PDF checked.
            MakeSettingsConsistent();
        }

        /// <summary>
        /// Dialog to get report path
        /// </summary>
        /// <param name="sender">
        /// This contains information about the button that was clicked
        /// </param>
        /// <param name="e">
        /// this contains the routed event data
        /// </param>
        private void btnReportPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog opens at the saved report path rather than the text box value. While
                // that path is "Not Set" it falls back to the user's documents folder.
                if (currentSystemSetup.reportPath.Equals("Not Set"))
                    getReportPath.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                else
                    getReportPath.SelectedPath = currentSystemSetup.reportPath;

                if (getReportPath.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The path is stored with a trailing backslash. "C:\Reports" becomes
                    // "C:\Reports\", while "C:\" already ends in one and is kept as it is.
                    if (getReportPath.SelectedPath.LastIndexOf("\\") != (getReportPath.SelectedPath.Length - 1))
                        txtReportPath.Text = getReportPath.SelectedPath + "\\";
                    else
                        txtReportPath.Text = getReportPath.SelectedPath;
                }
            }
            catch (Exception exce)
            {
                // A dialog failure is reported to the user and leaves the text box unchanged.
                System.Windows.MessageBox.Show(exce.Message, "Error", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Dialog to get report to append filepath
        /// </summary>
        /// <param name="sender">
        /// This contains information about the button that was clicked
        /// </param>
        /// <param name="e">
        /// this contains the routed event data
        /// </param>
        private void btnAppendFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog starts in the saved report folder, or in the documents folder while
                // that is "Not Set". Only the text box changes until Save is pressed.
                if (currentSystemSetup.reportPath.Equals("Not Set"))
                    getAppendFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                else
                    getAppendFile.InitialDirectory = currentSystemSetup.reportPath;

                if (getAppendFile.ShowDialog() == true)
                {
                    txtAppendFile.Text = getAppendFile.FileName;
                }
            }
            catch (Exception exce)
            {
                System.Windows.MessageBox.Show(exce.Message, "Error", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

    /// <summary>
    /// Cancel Button to return to previous window
    /// </summary>
    /// <param name="sender">
    /// This contains information about the button that was clicked
    /// </param>
    /// <param name="e">
    /// this contains the routed event data
    /// </param>
    private void cancelBtn_Click(object sender, RoutedEventArgs e)
    {
        // Nothing has been written to the settings or user info yet, so closing here discards all
        // edits.
        this.DialogResult = false;
        this.Close();
    }

        /// <summary>
        /// Save Button for settings
        /// </summary>
        /// <param name="sender">
        /// This contains information about the button that was clicked
        /// </param>
        /// <param name="e">
        /// this contains the routed event data
        /// </param>
    private void saveBtn_Click(object sender, RoutedEventArgs e)
    {
        ZendaNor theTC = ApplicationInfo.TCControl; 

        // Runs first so that the PDF checkbox is already forced on for append mode before its
        // value is stored below.
        MakeSettingsConsistent();

        currentSystemSetup.metricSystem= cbMetric.IsChecked.Value;
        currentSystemSetup.enableAutoPrint =  cbAutoPrint.IsChecked.Value;
        currentSystemSetup.enableAutoPrintStrip = cbAutoPrintStrip.IsChecked.Value;

        // Combo text that matches none of the three names leaves the previous printerType in
        // place.
        if (cbPrinterType.Text.Equals("Thermal"))
            currentSystemSetup.printerType = 0;
        else if (cbPrinterType.Text.Equals("Generic"))
            currentSystemSetup.printerType = 1;
        else if (cbPrinterType.Text.Equals("Dot Matrix"))
            currentSystemSetup.printerType = 2;

        // Stored as a string to match the "true" check in UpdateFormBasedOnSettings.
        if (cbAutoPromptExcel.IsChecked == true )
            currentSystemSetup.excelFile = "true";
        else
            currentSystemSetup.excelFile = "false";

        currentSystemSetup.saveReport = cbSaveReport.IsChecked.Value;
        // Both the raw sentinel and its localized display text are saved as "Not Set", so the
        // localized placeholder is never stored as a real path.
        if (txtReportPath.Text == "Not Set" || (theTC.StringResources != null && txtReportPath.Text == (string)theTC.StringResources["notSet"]))
            currentSystemSetup.reportPath = "Not Set";
        else
            currentSystemSetup.reportPath = txtReportPath.Text;

        currentSystemSetup.pdfAppendMode = checkBoxPdfAppend.IsChecked.Value;
        if (txtAppendFile.Text == "Not Set" || (theTC.StringResources != null && txtAppendFile.Text == (string)theTC.StringResources["notSet"]))
            currentSystemSetup.reportFileToAppend = "Not Set";
        else
            currentSystemSetup.reportFileToAppend = txtAppendFile.Text;

        currentSystemSetup.outputPDF = checkBoxAdobePDF.IsChecked.Value;
        currentSystemSetup.outputTXT = checkBoxText.IsChecked.Value;
        currentSystemSetup.outputCSV = checkBoxCSV.IsChecked.Value;
        currentSystemSetup.outputHTML = checkBoxHTML.IsChecked.Value;

        // The user name is written into both objects, so UpdateFormBasedOnSettings shows it
        // whichever source it reads.
        currentSystemSetup.currUserName = txtUserName.Text;
        userinfo.UserName = txtUserName.Text;
        userinfo.CompanyName = txtCompanyName.Text;
        userinfo.JobNumber = txtJobNum.Text;
        userinfo.BatchNumber = txtBatchNum.Text;
        userinfo.LogoImageURL = txtLogoURL.Text;
        // DialogResult true is returned from ShowDialog to the opener, and the two objects now
        // hold the edited values.
        this.DialogResult = true;
        this.Close();
    }

    /// <summary>
    /// Repeats only the path part of MakeSettingsConsistent, so the controls follow the checkbox as
    /// soon as it is clicked.
    /// </summary>
    private void cbSaveReport_Click(object sender, System.Windows.RoutedEventArgs e)
    {
            // disable report file types group box if option is disabled
        txtReportPath.IsEnabled = cbSaveReport.IsChecked.Value;
        btnReportPath.IsEnabled = cbSaveReport.IsChecked.Value;
        gb_FileFormat.IsEnabled = cbSaveReport.IsChecked.Value;
    }

    /// <summary>
    /// With append on, checking PDF keeps append on. Unchecking PDF is not undone here; the
    /// MakeSettingsConsistent call in saveBtn_Click checks it again before outputPDF is stored.
    /// </summary>
    private void checkBoxAdobePDF_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (checkBoxPdfAppend.IsChecked.Value == true)
        {
            if (checkBoxAdobePDF.IsChecked.Value == true)
                checkBoxPdfAppend.IsChecked = true;
        }
    }

    /// <summary>
    /// Checking append also checks PDF, and the append path controls follow the append checkbox.
    /// </summary>
    private void checkBoxPdfAppend_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // make sure we're selecting for an option to create a PDF if appending is selected
            if (checkBoxAdobePDF.IsChecked.Value == false && checkBoxPdfAppend.IsChecked.Value == true)
                checkBoxAdobePDF.IsChecked = true;

            if (checkBoxAdobePDF.IsChecked == true || checkBoxPdfAppend.IsChecked == true)
                checkBoxAdobePDF.IsChecked = true;
            else
                checkBoxAdobePDF.IsChecked = false;

        // enable browse button for append file only if checkbox is selected
        txtAppendFile.IsEnabled = checkBoxPdfAppend.IsChecked.Value;
        btnAppendFile.IsEnabled = checkBoxPdfAppend.IsChecked.Value;
    }

        private void btnLogoURL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog starts at the drive of the running executable. For
                // "C:\Apps\Tool.exe", the text before the first backslash gives "C:".
                string currentExecDirectory = System.Windows.Forms.Application.ExecutablePath;
                currentExecDirectory = currentExecDirectory.Substring(0, currentExecDirectory.IndexOf("\\"));
                getLogoFile.InitialDirectory = currentExecDirectory;

                if( getLogoFile.ShowDialog()==true)
                {
                    txtLogoURL.Text = "file:///" + getLogoFile.FileName.Replace('\\', '/').Replace(" ", "%20");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checking on focus loss and again on Enter covers both ways of finishing a typed path.
        /// </summary>
        private void txtLogoURL_LostFocus(object sender, RoutedEventArgs e)
        {
            validateLogoURI();
        }

        private void txtLogoURL_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                validateLogoURI();
        }

        private void validateLogoURI()
        {
            if (txtLogoURL.Text == "")
                return;

            if (txtLogoURL.Text.IndexOf(':') == 1)
            {
                txtLogoURL.Text = "file:///" + txtLogoURL.Text.Replace('\\', '/').Replace(" ", "%20");
            }
            try
            {
                // The probe runs asynchronously, and the check is skipped if an earlier probe is
                // still running. The result is handled in webClient_OpenReadCompleted.
                if (!webClient.IsBusy)
                    webClient.OpenReadAsync(new Uri(txtLogoURL.Text));
            }
            catch (UriFormatException ex)
            {
                // Only a malformed URI is caught here, and the box text is left for the user to
                // correct.
                System.Windows.MessageBox.Show("The URI entered as the company logo path is invalid", "Invalid logo URI", MessageBoxButton.OK);
                return;
            }
        }

        /// <summary>
        /// On success the opened stream is closed at once, since only whether it opens matters. A
        /// failure shows a message, and a cancelled read with no error shows nothing. The box text
        /// is never changed here.
        /// </summary>
        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                e.Result.Close();
                return;
            }
            else if (e.Error != null)
            {
                System.Windows.MessageBox.Show("Could not find an image at the company logo path URL", "No Image Found", MessageBoxButton.OK);

            }           
        }
    }
}
