/*
 * A small dialog asks for a lot or batch number; on OK or Enter it writes the typed text into the
 * UserInfo it was given and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for BatchEntry.xaml
    /// </summary>
    public partial class BatchEntry : Window
    {
        private UserInfo userInfo;

        public BatchEntry()
        {
            this.InitializeComponent();
            this.batchNumTxtBx.Focus();
        }

        /// <summary>
        /// This overload takes its title and label text from control.StringResources and keeps
        /// userinfo so that OK can store the entry.
        /// </summary>
        public BatchEntry(UserInfo userinfo, ZendaNor control)
        {
            this.InitializeComponent();
            this.Title = (string)control.StringResources["batchEntry"];
            this.batchLbl.Content = (string)control.StringResources["lotBatchNumber"];
            userInfo = userinfo;
            this.batchNumTxtBx.Focus();
        }

        private void batchOKBtn_Click(object sender, RoutedEventArgs e)
        {
            userInfo.BatchNumber = batchNumTxtBx.Text;
            this.Close();
        }

        private void batchNumTxtBx_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                // Enter reuses the OK handler, which ignores its arguments, so null event data is
                // enough.
                batchOKBtn_Click(sender, null);
            }
        }
    }
}
