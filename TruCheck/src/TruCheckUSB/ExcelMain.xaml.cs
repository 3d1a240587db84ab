/*
 * A WPF dialog for choosing a spreadsheet job action, started with a data folder, job name,
 * operator and roll. The constructor makes sure an active-spreadsheet folder exists and resolves
 * an archive folder, using a registry value with a default under the data folder. Each button
 * handler either opens a child dialog or records the choice in public fields and closes. The
 * caller reads buttonClicked (0 cancel, 1 new, 2 open, 3 close job, 4 new operator/roll, 5 close
 * and archive) along with targetPath, sourcePath and the copied strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.IO;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ExcelMain.xaml
    /// </summary>
    public partial class ExcelMain : Window
    {
        /// <summary>
        /// Folder holding job spreadsheets; the open handler lists it and the new-job handler
        /// builds target paths in it.
        /// </summary>
        DirectoryInfo getActiveExcelFileInfo;
        /// <summary>
        /// Wraps templatePath; the new-job and modify-template handlers search it for the template
        /// workbook.
        /// </summary>
        DirectoryInfo getRootExcelFileInfo;
        /// <summary>
        /// Archive folder handed to the reclaim dialog and replaced by whatever folder that dialog
        /// ends on.
        /// </summary>
        DirectoryInfo getArchivedExcelFileInfo;
        System.Windows.Forms.FolderBrowserDialog archiveFolderDialog;
        public string targetPath;
        public string sourcePath;
        public string templatePath;
        /// <summary>
        /// Result code for the caller; each handler resets it to 0 or sets it just before closing.
        /// </summary>
        public byte buttonClicked;
        public string operStr;
        public string rollStr;
        public string jobNum;
        public bool newJob;
        /// <summary>
        /// Sets up only the XAML controls; every folder and path field stays null unless the
        /// four-argument constructor runs.
        /// </summary>
        public ExcelMain()
        {
            InitializeComponent();
        }
        public ExcelMain(string dataPath, string nameJob, string operNum, string rollNum) : this()
        {

            buttonClicked = 0;
            newJob = false;

            this.templatePath = dataPath;

            // The active folder is always under dataPath and is created when missing, so later
            // GetFiles calls have a directory to read.
            string tempPath = dataPath + "\\Active Spreadsheets";

            bool exists = System.IO.Directory.Exists(tempPath);

            if (!exists)
            {
                System.IO.Directory.CreateDirectory(tempPath);
            }
            getActiveExcelFileInfo = new DirectoryInfo(tempPath);

            // A missing registry value falls back to the default archive folder under dataPath.
            tempPath = RegistryAccess.GetStringRegistryValue("ExcelArchiveFolder", dataPath + "\\Archived Spreadsheets");

            exists = System.IO.Directory.Exists(tempPath);

            if (!exists)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                catch (Exception)
                {
                    // Reached only when the stored path cannot be created. If the user cancels the
                    // folder browser, tempPath keeps that stored path.
                    MessageBox.Show("Excel Archive Folder path not found. Please select new folder.", "Path Error", 
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    this.archiveFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    this.archiveFolderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

                    if (archiveFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        tempPath = archiveFolderDialog.SelectedPath;
                        // The chosen folder is a parent; the subfolder name is added before
                        // creating it and saving it to the registry.
                        tempPath += "\\Archived Spreadsheets";

                        System.IO.Directory.CreateDirectory(tempPath);
                        RegistryAccess.SetStringRegistryValue("ExcelArchiveFolder", tempPath);
                    }
                }
            }
            getArchivedExcelFileInfo = new DirectoryInfo(tempPath);
            getRootExcelFileInfo = new DirectoryInfo(templatePath);

            jobId.Text = nameJob;
            operatorId.Text = operNum;
            rollId.Text = rollNum;
        }
        #region Jobs Button Functions
        private void newJob_Click(object sender, RoutedEventArgs e)
        {

            NewJob newjb = new NewJob();
            newjb.Owner = this;
            newjb.Icon = this.Icon;
            this.buttonClicked = 0;
            FileInfo[] Files;
            DateTime now;
            if ((newjb.ShowDialog() ?? false) == true)
            {
                // Uses the last match GetFiles returns as the template. With no match, an error
                // box is shown and the dialog stays open.
                Files = getRootExcelFileInfo.GetFiles("Ralmevio Data Capture*.xlsm");

                if (Files.Length > 0)
                {
                    sourcePath = getRootExcelFileInfo.FullName + "\\" + Files[Files.Length - 1].Name;

                    // An empty job name is built from the template name without its extension,
                    // plus "_" and a "yy-MM-dd HH_mm_ss" timestamp. For example "Ralmevio Data
                    // Capture.xlsm" becomes "Ralmevio Data Capture_" and then the timestamp.
                    // Underscores stand in for colons, which Windows file names do not allow.
                    if (newjb.jobName.Equals("") == true)
                    {
                        now = System.DateTime.Now;
                        newjb.jobName = Files[Files.Length - 1].Name;
                        newjb.jobName = newjb.jobName.Substring(0, newjb.jobName.LastIndexOf("."));
                        newjb.jobName = newjb.jobName + "_" + now.ToString("yy-MM-dd HH_mm_ss");
                    }

                    // The job file sits in the active folder with an .xls extension, whatever the
                    // template's extension.
                    targetPath = getActiveExcelFileInfo.FullName + "\\" + newjb.jobName + ".xls";

                    this.newJob = true;

                    // Copies the child dialog's strings into this window so the caller can read
                    // them after both dialogs close.
                    this.operStr = string.Copy(newjb.operatorStr);
                    this.rollStr = string.Copy(newjb.rollStr);
                    this.jobNum = string.Copy(newjb.jobName);
                    this.buttonClicked = 1;
                    DialogResult = true;
                    Close();
                }
                else
                {
                    MessageBox.Show("The Ralmevio Excel template spreadsheet has been misplaced. " + 
                        "Please place the following file into the Ralmevio Inc\\TruCheckUSB folder:\n" +
                        "Ralmevio Data Capture*.xlsm", "Ralmevio Excel Template Misplaced",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }
        }

        private void reclaimArchiveJobs_Click(object sender, RoutedEventArgs e)
        {
        
            ReclaimArchiveJobs archive = new ReclaimArchiveJobs(getActiveExcelFileInfo, getArchivedExcelFileInfo);
            archive.Owner = this;
            archive.Icon = this.Icon;
            archive.ShowDialog();
            // Runs whatever the reclaim dialog returns, so the folder it ended on is stored in the
            // registry even if nothing was reclaimed.
            getArchivedExcelFileInfo = new DirectoryInfo(archive.archiveDir.FullName);
            RegistryAccess.SetStringRegistryValue("ExcelArchiveFolder", getArchivedExcelFileInfo.FullName);
        }

        private void openJob_Click(object sender, RoutedEventArgs e)
        {

            FileInfo[] templateXlsFiles;
            ActiveXlsList list;
            // A three-letter extension pattern such as "*.xls" also matches longer extensions
            // beginning with it, such as .xlsx and .xlsm.
            templateXlsFiles = getActiveExcelFileInfo.GetFiles("*.xls");
         
            list = new ActiveXlsList(templateXlsFiles);
            list.Owner = this;
            list.Icon = this.Icon;
            this.buttonClicked = 0;

            if ((list.ShowDialog() ?? false) == true)
            {
                // targetSpreadsheet is a file name relative to the active folder.
                targetPath = getActiveExcelFileInfo.FullName + "\\" + list.targetSpreadsheet;

                DialogResult = true;
                this.buttonClicked = 2;
                Close();
            }
        }

        private void modifyTemplate_Click(object sender, RoutedEventArgs e)
        {

            FileInfo[] Files;
            ModifyTemplateSpreadsheet modify;

            // Same last-match template lookup as for a new job. Here a missing template is ignored
            // silently and no code is set.
            Files = getRootExcelFileInfo.GetFiles("Ralmevio Data Capture*.xlsm");

            if (Files.Length > 0)
            {
                sourcePath = getRootExcelFileInfo.FullName + "\\" + Files[Files.Length - 1].Name;
                modify = new ModifyTemplateSpreadsheet(sourcePath);
                modify.Owner = this;
                modify.Icon = this.Icon;
                modify.ShowDialog();
            }
        }

        private void closeJob_Click(object sender, RoutedEventArgs e)
        {

            DialogResult = true;
            this.buttonClicked = 3;
            Close();
        }
        #endregion

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
          
            // Code 0 with a false result tells the caller nothing was chosen.
            DialogResult = false;
            this.buttonClicked = 0;
            Close();
        }

        private void newOperatorRoll_Click(object sender, RoutedEventArgs e)
        {

            // Reads the editable fields, so values typed here replace those passed to the
            // constructor.
            this.operStr = string.Copy(operatorId.Text);
            this.rollStr = string.Copy(rollId.Text);
            // An empty operator or roll needs a Yes answer; No leaves the window open with the
            // fields already copied.
            if (this.operStr == "" || this.rollStr == "")
            {
                if (MessageBox.Show("Operator and/or Roll fields are not defined.Proceed?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    DialogResult = true;
                    this.buttonClicked = 4;
                    Close();
                }
            }
            else
            {
                DialogResult = true;
                this.buttonClicked = 4;
                Close();
            }
        }

        private void closeAndArchiveJob_Click(object sender, RoutedEventArgs e)
        {
            // Like closing a job but with its own code, 5, so the caller can also archive the
            // spreadsheet.
            DialogResult = true;
            this.buttonClicked = 5;
            Close();
        }
    }
}
