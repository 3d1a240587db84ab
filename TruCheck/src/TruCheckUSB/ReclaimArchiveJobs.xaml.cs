/*
 * Moves .xls job files between an active folder and an archive folder, listing each folder's files
 * in its own list box. The constructor fills both lists and stores the two folder paths with a
 * trailing backslash. The archive and reclaim handlers build source and target paths by appending
 * each selected item's string form to those paths. Browsing for a new archive folder re-lists it
 * and replaces archivePath and the public archiveDir, which a caller can read after the window
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ReclaimArchiveJobs.xaml
    /// </summary>
    public partial class ReclaimArchiveJobs : Window
    {
        /// <summary>
        /// Results of GetFiles, taken at load and, for the archive, again after each browse; the
        /// list items are these FileInfo objects.
        /// </summary>
        private FileInfo[] activeXls;
        private FileInfo[] archiveXls;

        /// <summary>
        /// Folder paths ending in a backslash, so an item's string form can be appended directly.
        /// </summary>
        private string activePath;
        private string archivePath;
        private System.Windows.Forms.FolderBrowserDialog archiveFolderDialog;

        /// <summary>
        /// Public so the caller can see which archive folder was chosen last.
        /// </summary>
        public DirectoryInfo archiveDir;

        public ReclaimArchiveJobs()
        {
            InitializeComponent();
        }

        public ReclaimArchiveJobs(DirectoryInfo activeDirInfo, DirectoryInfo archiveDirInfo)
            : this()
        {
            archiveFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            archiveFolderDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // Rebuilt from the full name instead of keeping the passed object.
            archiveDir = new DirectoryInfo(archiveDirInfo.FullName);

            activeXls = activeDirInfo.GetFiles("*.xls");
            archiveXls = archiveDirInfo.GetFiles("*.xls");

            for (int i = 0; i < activeXls.Count(); i++)
            {
                this.activeJobs.Items.Add(activeXls[i]);
            }

            for (int i = 0; i < archiveXls.Count(); i++)
            {
                this.archivedJobs.Items.Add(archiveXls[i]);
            }

            activePath = activeDirInfo.FullName + "\\";
            archivePath = archiveDirInfo.FullName + "\\";

            archiveFolder.Text = archivePath;
        }

        /// <summary>
        /// The selection is copied to an array first because items are removed from activeJobs
        /// inside the loop. Each file is probed by opening it for writing, and an IOException there
        /// is taken to mean the job is open, so that file is skipped with a message. A failed move
        /// also skips its file, which means the lists change only for files that actually moved.
        /// </summary>
        private void archive_Click(object sender, RoutedEventArgs e)
        {
            object[] selectedItems;

            selectedItems = new object[activeJobs.SelectedItems.Count];

            this.activeJobs.SelectedItems.CopyTo(selectedItems, 0);

            for (int i = 0; i < selectedItems.Length; i++)
            {
                bool flag = true;

                try
                {
                    FileStream fs = System.IO.File.OpenWrite(activePath + selectedItems[i]);
                    fs.Close();
                }
                catch(IOException)
                {
                    flag = false;
                }

                if (flag)
                {
                    try
                    {
                        System.IO.File.Move(activePath + selectedItems[i], archivePath + selectedItems[i]);
                    }
                    catch (IOException)
                    {
                        MessageBox.Show("This job could not be archived. A job with the same name may already exist in the archive folder.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        continue;
                    }
                    activeJobs.Items.Remove(selectedItems[i]);
                    archivedJobs.Items.Add(selectedItems[i]);
                }
                else
                {
                    MessageBox.Show("This job is currently open. Please close the job before attempting to archive it.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// All selected items are added to activeJobs before any move runs. On success an item
        /// leaves archivedJobs; on IOException it is taken back out of activeJobs. For example, if
        /// two are selected and one move fails, both are added and the failed one is removed again.
        /// </summary>
        private void reclaim_Click(object sender, RoutedEventArgs e)
        {
            object[] selectedItems;

            selectedItems = new object[archivedJobs.SelectedItems.Count];

            this.archivedJobs.SelectedItems.CopyTo(selectedItems, 0);

            for (int i = 0; i < selectedItems.Length; i++)
            {
                activeJobs.Items.Add(selectedItems[i]);

            }

            for (int i = 0; i < selectedItems.Length; i++)
            {
                try
                {
                    System.IO.File.Move(archivePath + selectedItems[i], activePath + selectedItems[i]);
                    archivedJobs.Items.Remove(selectedItems[i]);
                }
                catch (IOException)
                {
                    activeJobs.Items.Remove(selectedItems[i]);
                    MessageBox.Show("This job could not be reclaimed. It may be open, or a job with the same name may already be active.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Setting DialogResult to true before closing makes the caller's ShowDialog return true.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Only an OK result changes anything: the archive list is cleared and rebuilt from the
        /// chosen folder, and archivePath is updated to match.
        /// </summary>
        private void browse_Click(object sender, RoutedEventArgs e)
        {
            if (archiveFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                archiveFolder.Text = archiveFolderDialog.SelectedPath;
                archiveDir = new DirectoryInfo(archiveFolderDialog.SelectedPath);
                archiveXls = archiveDir.GetFiles("*.xls");
                archivedJobs.Items.Clear();

                for (int i = 0; i < archiveXls.Count(); i++)
                {
                    this.archivedJobs.Items.Add(archiveXls[i]);
                }

                archivePath = archiveDir.FullName + "\\";
            }
        }
    }
}
