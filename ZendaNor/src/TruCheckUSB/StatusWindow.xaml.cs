/*
 * Status window with a message and a progress bar that other threads can drive. Each accessor
 * hands its work to the window's dispatcher. Reads use Invoke, which waits, so the value is
 * captured before it is returned. PerformStep queues its change and returns at once.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for StatusWindow.xaml
    /// </summary>
    internal partial class StatusWindow : Window
    {
        /// <summary>
        /// Amount PerformStep adds to the bar; the constructor sets it to 1.
        /// </summary>
        public int StepSize
        {
            get;
            set;
        }
        
        public int ProgressMaximum
        {
            get
            {
                int retVal = 0;
                this.progressBar.Dispatcher.Invoke((Action)(() => { retVal = (int)this.progressBar.Maximum; }));

                return retVal;
            }
            set
            {
                this.progressBar.Dispatcher.Invoke((Action)(() => { this.progressBar.Maximum = value; }));
            }
        }


        public string Message
        {
            get
            {
                string msg = "";
                this.statusText.Dispatcher.Invoke((Action)(() => { msg = this.statusText.Text; }));

                return msg;
            }
            set
            {
                this.statusText.Dispatcher.Invoke((Action)(() => { this.statusText.Text = value; }));
            }
        }

        public StatusWindow(string msg, int progressInitial)
        {
            InitializeComponent();
            StepSize = 1;
            this.statusText.Text = msg;
            this.progressBar.Value = progressInitial;
            this.progressBar.Minimum = 0;
        }

        public void PerformStep()
        {
            // BeginInvoke does not wait, so the bar may not have moved when this returns, and
            // StepSize is read only when the queued action runs.
            this.progressBar.Dispatcher.BeginInvoke((Action)(() => { this.progressBar.Value += StepSize; }));
        }

        /// <summary>
        /// ShowDialog returns only when the window closes, so this call blocks its caller until
        /// CloseDialog or the user closes it.
        /// </summary>
        public void ShowAsDialog()
        {
            this.Dispatcher.Invoke((Action)(() => { this.ShowDialog(); }));
        }

        public void CloseDialog()
        {
            this.Dispatcher.Invoke((Action)(() => { this.Close(); }));
        }
    }
}
