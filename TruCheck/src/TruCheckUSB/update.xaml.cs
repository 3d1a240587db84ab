/*
 * Dialog for choosing how often to check for updates and for downloading and installing an update.
 * ShowAsDialog copies the stored schedule into the radio buttons, runs the update check, prepares
 * the save dialog, and sets the main button from the update state. downloadState drives that
 * button: 0 starts a download, 1 cancels it, and 2 marks the update for install and closes. The
 * download runs on a BackgroundWorker that writes the response in chunks and pushes progress and
 * status text to the UI through the dispatcher. The completion handler runs on the UI thread,
 * deletes the file after a failure or cancel, and resets the button.
 */
namespace TruCheckUSB
{
    using Microsoft.Win32;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;

    public partial class Update : Window
    {

        private BackgroundWorker dlWorker;
        private SaveFileDialog saveFileDialog;
        private BinaryReader webFile;
        private BinaryWriter localFile;
        private WebRequest webReq;
        private WebResponse webResp;
        /// <summary>
        /// 0 = ready to download, 1 = downloading or failed/cancelled, 2 = file downloaded and
        /// ready to install.
        /// </summary>
        private int downloadState;
        /// <summary>
        /// Response length in bytes, used as the progress bar maximum.
        /// </summary>
        private ulong downloadFileLength;
        /// <summary>
        /// Bytes per read, and also the amount added to the progress bar on each increment.
        /// </summary>
        private ulong stepIncrementSize;
        private string statusText;
        private UpdateInfo updateInfo;

        /// <summary>
        /// Delegate types used to re-invoke the UI helpers on the dispatcher thread.
        /// </summary>
        private delegate void ProgressBarChanger();
        private delegate void UpdateAvailabilityChanger();

        public Update()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Cancellation support lets download_Click in state 1 ask the worker to stop. DoWork runs
        /// on a pool thread; RunWorkerCompleted returns to the UI thread because the worker is
        /// started from a click handler.
        /// </summary>
        public Update(UpdateInfo updInfo): this() 
        {
            this.updateInfo = updInfo;

            dlWorker = new BackgroundWorker();
            dlWorker.WorkerSupportsCancellation = true;
            dlWorker.DoWork += new DoWorkEventHandler(dlWorker_DoWork);
            dlWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dlWorker_RunWorkerCompleted);
        }

        public bool? ShowAsDialog(Window owner)
        {
            // Sizes are cleared before each showing so stale values from an earlier download are
            // not reused.
            this.stepIncrementSize = 0;
            this.downloadFileLength = 0;
            if (this.updateInfo != null) 
            {
                // Stored values 0, 1 and 2 select the no/all/critical radio buttons. Any other
                // value leaves them as designed.
                switch (this.updateInfo.whenToCheck) 
                {
                    case 0:
                        this.noUpdates.IsChecked = true;
                        break;

                    case 1:
                        this.allUpdates.IsChecked = true;
                        break;

                    case 2:
                        this.onlyCriticalUpdates.IsChecked = true;
                        break;

                    default:
                        break;
                }

                // The check runs synchronously before the dialog appears, and its status message
                // is shown as the initial label.
                this.updateInfo.CheckForUpdate();
                this.updateAvailability.Content = this.updateInfo.statusMessage;
                if (this.saveFileDialog == null)
                {
                    this.saveFileDialog = new SaveFileDialog();
                }
                this.saveFileDialog.FileName = this.updateInfo.fileName;
                this.saveFileDialog.DefaultExt = "*.zip";
                this.saveFileDialog.Filter = "Executable files|*.exe";
                this.saveFileDialog.RestoreDirectory = true;
                this.saveFileDialog.Title = "Save update file";

                ZendaNor control = ApplicationInfo.TCControl;

                // Labels come from the controller's string resources when loaded, with English
                // text as the fallback. In the initial stage the button stays disabled.
                switch (this.updateInfo.state) 
                {
                    case UpdateState.InitialStage:
                        this.downloadState = 0;
                        this.download.Content = control.StringResources == null ? "Download" : control.StringResources["download"];
                        this.download.IsEnabled = false;
                        break;

                    case UpdateState.DownloadAvailable:
                        this.downloadState = 0;
                        this.download.Content = control.StringResources == null ? "Download" : control.StringResources["download"];
                        this.download.IsEnabled = true;
                        break;

                    case UpdateState.UpdateAvailable:
                        this.downloadState = 2;
                        this.download.Content = control.StringResources == null ? "Install" : control.StringResources["Install"];
                        this.download.IsEnabled = true;
                        break;
                }
            }

            base.Owner = owner;

            return ShowDialog();
        }

        /// <summary>
        /// Unchecked and indeterminate radio buttons both count as false.
        /// </summary>
        private static bool GetResult(bool? value)
        {
            if (!value.HasValue) 
            {
                return false;
            }
            return value.Value;
        }

        /// <summary>
        /// When called from the worker, CheckAccess is false, so the method re-runs itself on the
        /// UI thread with a blocking Invoke. That sets Maximum before the first increment.
        /// </summary>
        private void InitializeProgressBar()
        {
            if (this.downloadProgressBar.Dispatcher.CheckAccess())
            {
                this.downloadProgressBar.Value = 0;
                this.downloadProgressBar.IsEnabled = true;
                this.downloadProgressBar.Maximum = this.downloadFileLength;
            }
            else
            {
                this.downloadProgressBar.Dispatcher.Invoke(new ProgressBarChanger(this.InitializeProgressBar));
            }
        }

        /// <summary>
        /// Uses non-blocking BeginInvoke, so the increment is read from stepIncrementSize when the
        /// queued call runs, not when it is queued.
        /// </summary>
        private void IncrementProgressBar()
        {
            if (this.downloadProgressBar.Dispatcher.CheckAccess())
            {
                this.downloadProgressBar.Value += this.stepIncrementSize;
            }
            else
            {
                this.downloadProgressBar.Dispatcher.BeginInvoke(new ProgressBarChanger(this.IncrementProgressBar));
            }
        }

        private void UpdateStatusLabel()
        {
            if (this.updateAvailability.Dispatcher.CheckAccess())
            {
                this.updateAvailability.Content = this.statusText;
            }
            else
            {
                // The label and progress bar belong to the same window, so the progress bar's
                // dispatcher is also the label's UI thread.
                this.downloadProgressBar.Dispatcher.Invoke(new UpdateAvailabilityChanger(this.UpdateStatusLabel));
            }
        }

        /// <summary>
        /// Runs on the worker thread: opens the chosen local file, requests the update link, and
        /// copies the response into the file while reporting progress.
        /// </summary>
        private void dlWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker instance = (BackgroundWorker)sender;

            using (this.localFile = new BinaryWriter(this.saveFileDialog.OpenFile()))
            {
                try 
                {
                    this.webReq = WebRequest.Create(this.updateInfo.updateLink);
                    this.webResp = this.webReq.GetResponse();

                    using (this.webFile = new BinaryReader(this.webResp.GetResponseStream()))
                    {
                        this.downloadFileLength = (ulong)this.webResp.ContentLength;
                        this.InitializeProgressBar();

                        this.statusText = ApplicationInfo.TCControl.StringResources == null ? "Download started" : ApplicationInfo.TCControl.StringResources["downloadStarted"] as string;
                        this.UpdateStatusLabel();

                        this.stepIncrementSize = 4096;
                        // Full chunks first. For example, 10000 bytes gives 10000 / 4096 = 2
                        // chunks (8192 bytes); the remaining 1808 are read after the loop.
                        for (ulong i = 0; i < this.downloadFileLength / this.stepIncrementSize; i++)
                        {
                            byte[] chunk = this.webFile.ReadBytes((int)this.stepIncrementSize);
                            // An empty read means the stream ended before the expected length.
                            if (chunk.Length == 0)
                            {
                                break;
                            }
                            this.localFile.Write(chunk);
                            this.IncrementProgressBar();
                            // Cancellation is checked after each chunk, so at most one more chunk
                            // is written after CancelAsync.
                            if (instance.CancellationPending)
                            {
                                break;
                            }
                        }

                        // Writes the tail: length % 4096, for example 10000 % 4096 = 1808 bytes.
                        this.localFile.Write(this.webFile.ReadBytes((int)(this.downloadFileLength % this.stepIncrementSize)));

                        this.stepIncrementSize %= this.downloadFileLength;

                        this.IncrementProgressBar();
                        this.webResp.Close();
                        this.webFile.Close();
                    }
                }
                finally
                {
                    // Runs even when the download throws. An exception still reaches
                    // RunWorkerCompleted as e.Error, and that handler overrides the state set
                    // here.
                    this.localFile.Close();
                    if (instance.CancellationPending)
                    {
                        e.Cancel = true;
                        this.downloadState = 1;
                    }
                    else
                    {
                        this.downloadState = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. An error forces state 1 so that the partial file is deleted
        /// below.
        /// </summary>
        private void dlWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.downloadState = 1;
                // The error text is appended directly to the prefix message.
                this.statusText = (ApplicationInfo.TCControl.StringResources == null ? "Unable to check for updates at this time." : ApplicationInfo.TCControl.StringResources["downloadCancelled"] as string) + e.Error.Message;
            }
            else if (e.Cancelled)
            {
                this.downloadProgressBar.Value = 0;
                this.statusText = ApplicationInfo.TCControl.StringResources == null ? "Download cancelled" : ApplicationInfo.TCControl.StringResources["downloadCancelled"] as string;
            }
            else
            {
                this.statusText = ApplicationInfo.TCControl.StringResources == null ? "Download completed.\nClick 'Install' to install the update." : ApplicationInfo.TCControl.StringResources["downloadCompleted"] as string;
            }
            this.UpdateStatusLabel();

            // State 1 (failed or cancelled) removes the local file, returns to state 0 and
            // re-enables Close. The underscore marks the button's access key.
            if (this.downloadState == 1)
            {
                if (File.Exists(this.saveFileDialog.FileName))
                {
                    File.Delete(this.saveFileDialog.FileName);
                }
                this.downloadState = 0;
                this.close.IsEnabled = true;
                this.download.Content = "_Download";
            }
            else if (this.downloadState == 2)
            {
                this.close.IsEnabled = true;
                this.download.Content = "_Install";
            }
        }

        /// <summary>
        /// Saves the selected schedule into updateInfo before closing. If no radio button is
        /// checked, whenToCheck is left unchanged.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            if (Update.GetResult(this.noUpdates.IsChecked))
            {
                this.updateInfo.whenToCheck = 0;
            }
            else if (Update.GetResult(this.allUpdates.IsChecked))
            {
                this.updateInfo.whenToCheck = 1;
            }
            else if (Update.GetResult(this.onlyCriticalUpdates.IsChecked))
            {
                this.updateInfo.whenToCheck = 2;
            }
            base.Close();
        }

        private void download_Click(object sender, RoutedEventArgs e)
        {
            switch (this.downloadState)
            {
                case 0:
                    // Close stays disabled during the download and is re-enabled by the completion
                    // handler.
                    this.close.IsEnabled = false;
                    this.download.Content = "Cancel";
                    // Switching to 1 before starting makes the next click on this button cancel
                    // the download.
                    this.downloadState = 1;
                    this.dlWorker.RunWorkerAsync();
                    return;

                case 1:
                    this.dlWorker.CancelAsync();
                    return;

                case 2:
                    // Only sets the install flag and saves the schedule; the update itself is not
                    // run in this dialog.
                    this.updateInfo.installUpdate = true;
                    if (Update.GetResult(this.noUpdates.IsChecked))
                    {
                        this.updateInfo.whenToCheck = 0;
                    }
                    else if (Update.GetResult(this.allUpdates.IsChecked))
                    {
                        this.updateInfo.whenToCheck = 1;
                    }
                    else if (Update.GetResult(this.onlyCriticalUpdates.IsChecked))
                    {
                        this.updateInfo.whenToCheck = 2;
                    }
                    base.Close();
                    return;

                default:
                    return;
            }
        }
    }

}
