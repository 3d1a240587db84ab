/*
 * Progress window that a worker thread can drive: the properties and the show and close methods go
 * through the window's Dispatcher with Invoke, which blocks until the UI thread has run the
 * action, so each getter can return the value captured in its lambda. The constructor touches the
 * controls directly and so must run on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for CloseWindow.xaml
    /// </summary>
    public partial class CloseWindow : Window
    {
        public int StepSize { get; set; }
        public int ProgressMaximum
        {
            get
            {
                int retVal = 0;
                this.progressBar.Dispatcher.Invoke(new Action(() =>
                    {
                        retVal = (int)this.progressBar.Maximum;
                    }));
                return retVal;
            }

            set
            {
                this.progressBar.Dispatcher.Invoke(new Action(() =>
                {
                    this.progressBar.Maximum = value;
                }));
            }
        }

        public string Message
        {
            get
            {
                string msg = "";
                statusText.Dispatcher.Invoke(new Action(() =>
                            {
                                msg = this.statusText.Text;
                            }));
                return msg;
            }

            set
            {
                statusText.Dispatcher.Invoke(new Action(() =>
                            {
                                this.statusText.Text = value;
                            }));
            }
        }
        /// <summary>
        /// Only the minimum is set here; the maximum stays at the progress bar's default until
        /// ProgressMaximum is assigned.
        /// </summary>
        public CloseWindow(string msg, int progressInitial)
        {
            InitializeComponent();
            StepSize = 1;
            statusText.Text = msg;
            progressBar.Value = progressInitial;
            progressBar.Minimum = 0;
        }

        /// <summary>
        /// Queues the increment with BeginInvoke and returns at once, so a worker does not wait for
        /// the UI thread; each call adds the current StepSize, which starts at 1.
        /// </summary>
        public void PerformStep()
        {
            progressBar.Dispatcher.BeginInvoke(new Action(() =>
            {
                progressBar.Value += StepSize;
            }));
        }

        /// <summary>
        /// ShowDialog runs inside Invoke, so the calling thread waits here until the window is
        /// closed, for example by CloseDialog from another thread.
        /// </summary>
        public void ShowAsDialog()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.ShowDialog();
            }));
        }

        public void CloseDialog()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Close();
            }));
        }
    }
}
