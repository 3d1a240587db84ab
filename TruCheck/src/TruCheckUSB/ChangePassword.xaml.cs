/*
 * Dialog that lets the user change the stored password and edit four access-restriction flags held
 * in a SystemSettings object. ShowDialog(SystemSettings) loads the flags into check boxes before
 * showing the window. The password button updates the password at once, while Save writes the
 * flags back and Cancel closes without writing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for ChangePassword.xaml
    /// </summary>
    public partial class ChangePassword : Window
    {
        /// <summary>
        /// Set only by the ShowDialog overload; the parameterless ShowDialog inherited from Window
        /// leaves it null for the button handlers.
        /// </summary>
        SystemSettings systemSettings;

        public ChangePassword()
        {
            InitializeComponent();
        }


        public bool? ShowDialog(SystemSettings set)
        {
            systemSettings = set;
            restrictSettings.IsChecked = set.restrictSettings;
            restrictCalibration.IsChecked = set.restrictCalibration;
            restrictToolbar.IsChecked = set.restrictToolbar;
            restrictUserJobInfo.IsChecked = set.restrictUserJobInfo;

            return base.ShowDialog();
        }

        private void changePassword_Click(object sender, RoutedEventArgs e)
        {
            // Both checks must pass before userPass changes. The comparisons are ordinal and
            // case-sensitive, and the window stays open afterwards.
            if (!(newPassword.Password.Equals(newPasswordAgain.Password)))
            {
                MessageBox.Show("New passwords do not match.\nPlease check.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }

            if (!oldPassword.Password.Equals(systemSettings.userPass))
            {
                MessageBox.Show("Incorrect password.\nPlease check.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            systemSettings.userPass = newPassword.Password;
            MessageBox.Show("Password changed successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);


        }

        /// <summary>
        /// An indeterminate (null) check box counts as false.
        /// </summary>
        private bool GetResult(bool? value)
        {
            if (value == null)
                return false;

            return (bool)value;
        }


        private void save_Click(object sender, RoutedEventArgs e)
        {
            systemSettings.restrictCalibration = GetResult(restrictCalibration.IsChecked);
            systemSettings.restrictSettings = GetResult(restrictSettings.IsChecked);
            systemSettings.restrictToolbar = GetResult(restrictToolbar.IsChecked);
            systemSettings.restrictUserJobInfo = GetResult(restrictUserJobInfo.IsChecked);
            Close();
        }

        /// <summary>
        /// Cancel discards flag edits but not a password change already made with the password
        /// button.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
