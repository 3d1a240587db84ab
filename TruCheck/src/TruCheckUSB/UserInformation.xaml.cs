/*
 * Edits operator, job and batch details stored on a UserInfo. The constructor fills the fields
 * from the given name and the UserInfo, sets the radio buttons from NoBatchSelection and applies
 * the auto-capture enable rules. Checking the Windows user name box puts that name in the name
 * field and locks it. Save writes every field back to the same UserInfo and records the box in
 * UseWindowsUserName; Cancel writes nothing. The company button edits the same UserInfo directly,
 * so those changes stay even if this window is cancelled.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for UserInformation.xaml
    /// </summary>
    public partial class UserInformation : Window
    {
        //UserInformation Form Related Variables
        private UserInfo userInfo;

        //UserInformation Form Miscellaneous Variables
        internal bool UseWindowsUserName { get; set; }

        //UserInformation Form Constructors
        public UserInformation()
        {
            InitializeComponent();
        }

        public UserInformation(bool useWindowsUserName, string currUserName, UserInfo userinfo)
            : this()
        {

            userInfo = userinfo;
            // A passed-in name wins; the stored UserName is used only when no name is passed and
            // the stored name is non-empty.
            if (currUserName != "")
            {
                userName.Text = currUserName;
            }
            else
            {
                if (userinfo != null)
                {
                    if (userinfo.UserName != "")
                        userName.Text = userinfo.UserName;
                }
            }
            if (userinfo != null)
            {
                batchNumber.Text = userinfo.BatchNumber;
                jobNumber.Text = userinfo.JobNumber;
                productName.Text = userinfo.ProductName;

                batchNumAutoChkBx.IsChecked = userInfo.BatchAutoCapture;

                // Any value other than UserEntry or UseNoBatch selects the skip option.
                if (userInfo.NoBatchSelection == UserInfo.NoBatchSelections.UserEntry)
                {
                    batchUsrEntryRb.IsChecked = true;
                    noBatchRb.IsChecked = false;
                    skipBatchRb.IsChecked = false;
                }
                else if (userInfo.NoBatchSelection == UserInfo.NoBatchSelections.UseNoBatch)
                {
                    batchUsrEntryRb.IsChecked = false;
                    noBatchRb.IsChecked = true;
                    skipBatchRb.IsChecked = false;
                }
                else
                {
                    batchUsrEntryRb.IsChecked = false;
                    noBatchRb.IsChecked = false;
                    skipBatchRb.IsChecked = true;
                }
            }

            // Runs after the check box and radio buttons are set, so the enabled states match the
            // loaded values.
            enableDisableBatchComponent();

            UseWindowsUserName = useWindowsUserName;
            // If this changes the box to checked, its Checked handler replaces the name text with
            // the Windows user name and disables the field.
            cbUseWindowsUserName.IsChecked = useWindowsUserName;
        }

        //UserInformation Form Events
        private void UseWindowsUserName_Checked(object sender, RoutedEventArgs e)
        {
            userName.Text = ApplicationInfo.TCControl.WindowsUserName;
            userName.IsEnabled = false;
        }

        private void UseWindowsUserName_UnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the field rather than restoring the name shown before.
            userName.Text = "";
            userName.IsEnabled = true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) state counts as unchecked.
            UseWindowsUserName = cbUseWindowsUserName.IsChecked.GetValueOrDefault() && cbUseWindowsUserName.IsChecked.HasValue;
            userInfo.UserName = userName.Text;
            userInfo.JobNumber = jobNumber.Text;
            userInfo.BatchNumber = batchNumber.Text;
            userInfo.ProductName = productName.Text;
            userInfo.BatchAutoCapture = batchNumAutoChkBx.IsChecked.Value;
            // The radio buttons are tested in order: user entry, then no batch; if neither is
            // checked, skip is saved.
            if (batchUsrEntryRb.IsChecked.Value)
                userInfo.NoBatchSelection = UserInfo.NoBatchSelections.UserEntry;
            else if (noBatchRb.IsChecked.Value)
                userInfo.NoBatchSelection = UserInfo.NoBatchSelections.UseNoBatch;
            else
                userInfo.NoBatchSelection = UserInfo.NoBatchSelections.SkipBatch;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void compInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            CompanyInformation compInfo = new CompanyInformation(this.userInfo);
            compInfo.Owner = this;
            // Modal; when saved, CompanyInformation writes straight into this.userInfo.
            compInfo.ShowDialog();
        }

        private void enableDisableBatchComponent()
        {
            // With auto capture on, the manual batch number is locked and the options for handling
            // a missing batch are enabled; with it off, the reverse applies.
            if (batchNumAutoChkBx.IsChecked.Value)
            {
                batchNumber.IsEnabled = false;
                batchUsrEntryRb.IsEnabled = true;
                noBatchRb.IsEnabled = true;
                skipBatchRb.IsEnabled = true;
            }
            else
            {
                batchNumber.IsEnabled = true;
                batchUsrEntryRb.IsEnabled = false;
                noBatchRb.IsEnabled = false;
                skipBatchRb.IsEnabled = false;
            }
        }

        private void batchNumAutoChkBx_Checked(object sender, RoutedEventArgs e)
        {
            enableDisableBatchComponent();
        }
    }
}
