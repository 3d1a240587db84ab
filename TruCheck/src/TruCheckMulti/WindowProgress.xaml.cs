using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

namespace TruCheckMulti
{
    /// <summary>
    /// Interaction logic for WindowProgress.xaml
    /// </summary>
    public partial class WindowProgress : Window
    {
        private int numAreas;
        public WindowProgress()
        {
            InitializeComponent();
        }

        #region Public methods
        /// <summary>
        /// Displays the window initially/
        /// </summary>
        /// <param name="numberOfAreas">The number of areas in which to inspect</param>
        public void Show(int numberOfAreas)
        {
            // Must run before either UpdateProgress overload, because both divide by numAreas + 1.
            this.numAreas = numberOfAreas;

            this.statusText.Text = string.Format("Processing area 1 of the {0} areas selected", numAreas);
            base.Show();
        }

        /// <summary>
        /// Tell the window that another Area has been processed.
        /// </summary>
        /// <param name="currentArea">The pdfImage index of the last verifed area. Note:  Not the index to process.</param>
        public void UpdateProgress(int currentArea)
        {
            // BeginInvoke lets worker threads report progress. The update runs later on the
            // window's thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, ((System.Threading.SendOrPostCallback)delegate(object arg)
            {
                statusText.SetValue(TextBlock.TextProperty, string.Format("Processing area {0} of the {1} areas selected", (currentArea + 1), numAreas));
                // The bar has numAreas + 1 steps, the last one being the report. With 4 areas and
                // currentArea 1, the text reads "area 2 of 4" and the bar shows 1/5 = 0.2.
                progress.SetValue(ProgressBar.ValueProperty, currentArea / (double)(numAreas + 1));
            }), null);
        }

        /// <summary>
        /// Tell the window that it is ready to run the report.
        /// </summary>
        /// <param name="isReportDone">When true, input of 1.0 into progress bar will stop transitional display and
        /// leave progress bar at 100%</param>
        public void UpdateProgress(bool isReportDone)
        {
            // Before the report is done the bar stays one step short of full, e.g. 4/5 = 0.8 for 4
            // areas.
            double progressVal = (isReportDone) ? 1.0 : numAreas / (double)(numAreas + 1);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, ((System.Threading.SendOrPostCallback)delegate(object arg)
            {
                statusText.SetValue(TextBlock.TextProperty, "Generating verification report");
                progress.SetValue(ProgressBar.ValueProperty, progressVal);
            }), null);
        }

        public void Finish()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, ((System.Threading.SendOrPostCallback)delegate(object arg)
            {
                this.Close();
            }), null);
        }

        #endregion
    }
}
