/*
 * Dialog that collects a job ID, operator ID and roll ID. Create copies the three text boxes into
 * public fields and returns true. Cancel returns false and leaves the fields null.
 */
namespace TruCheckUSB
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class NewJob : Window
    {
        public NewJob()
        {
            this.InitializeComponent();
            // Puts the cursor in the job ID box when the dialog opens.
            this.jobId.Focus();
        }

        private void create_Click(object sender, RoutedEventArgs e)
        {            
            this.operatorStr = string.Copy(this.operatorId.Text);
            this.rollStr = string.Copy(this.rollId.Text);
            this.jobName = string.Copy(this.jobId.Text);
            base.DialogResult = true;
            base.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
            base.Close();
        }

        /// <summary>
        /// The public fields stay null unless Create was clicked.
        /// </summary>
        public string operatorStr;

        public string rollStr;

        public string jobName;
    }

}
