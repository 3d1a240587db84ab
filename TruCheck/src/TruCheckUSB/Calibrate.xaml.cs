namespace TruCheckUSB
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Background for the calibrate page object.
    /// </summary>
    public partial class Calibrate : Window
    {
        /// <summary>
        /// Control
        /// </summary>
        private ZendaNor control;

        /// <summary>
        /// Determines if hardware is present.
        /// </summary>
        private bool hardwarePresent;

        /// <summary>
        /// Initializes a new instance of the <see cref="Calibrate"/> class.
        /// </summary>
        public Calibrate()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Displays the calibration dialog.
        /// </summary>
        /// <param name="con">Thread control</param>
        /// <param name="hardware">Determines hardware</param>
        /// <returns>Boolean value</returns>
        public new bool? ShowDialog(ZendaNor con, bool hardware)
        {
            // WindowClosing dereferences control, so the window must be shown through this
            // overload, not the inherited ShowDialog.
            this.control = con;
            this.hardwarePresent = hardware;
            this.rmin.Text = Convert.ToString(this.control.GetBlackRef());
            this.rmax.Text = Convert.ToString(this.control.GetWhiteRef());

            if (this.control.GetBlackRef() == 0 && this.control.GetWhiteRef() == 0)
            {
                // If RMin and RMax are not set, default to sensible values.
                this.rmin.Text = "5";
                this.rmax.Text = "85";
            }

            this.dateLastCalibrated.Text = this.control.GetLastCalDate();
            this.reminderTime.Text = Convert.ToString(this.control.GetCalRemindDays());

            if (this.control.ActiveRemoteType == TruCheckRemote.RemoteType.Laser)
            {
                // Only the linear card can be used.
                this.linearCard.IsChecked = true;

                // Hidden, not Collapsed, so the card list keeps its layout.
                this.dataMatrixCard.Visibility = Visibility.Hidden;
                this.laserNote.Visibility = Visibility.Visible;
            }
            else if (this.control.ActiveRemoteType == TruCheckRemote.RemoteType.Q45WideAngleCamera)
            {
                this.linearCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/WA.jpg"));
                this.dataMatrixCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/WADATA.jpg"));
            }
            else if (this.control.ActiveRemoteType.ToString().ToLower().Contains("optima") || this.control.ActiveRemoteType.ToString().ToLower().Contains("wideangleplus"))
            {
                this.linearCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/OptimaLinear.jpg"));
                this.dataMatrixCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/OptimaDataMatrix.jpg"));
            }
            else
            {
                this.linearCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/OmniLinear.JPG"));
                this.dataMatrixCardImage.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/OmniDataMatrix.jpg"));
            }

            if (this.hardwarePresent)
            {
                // Need to refresh the UI so the remote button is flashing again.
                this.control.ResetRemotePanel();
            }

            return base.ShowDialog();
        }

        /// <summary>
        /// Converts from nullable to bool.
        /// </summary>
        /// <param name="var">Nullable bool value</param>
        /// <returns>Boolean value</returns>
        private bool GetResult(bool? value)
        {
            // An unset (null) radio button counts as unchecked.
            if (value == null)
            {
                return false;
            }

            return (bool)value;
        }

        /// <summary>
        /// Called when the close button is pressed.
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter not used</param>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Called when the window is closed.
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter used</param>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Closing is refused while calibrating, but the reminder below is still applied on
            // that attempt.
            if (this.control.IsCurrentlyCalibrating())
            {
                MessageBox.Show("Please wait till calibration is completed!!!", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                e.Cancel = true;
            }

            try
            {
                // Convert.ToUInt32 uses the current culture; empty or non-numeric text throws
                // FormatException, negative text such as "-3" throws OverflowException, and zero
                // is accepted. Either failure keeps the window open.
                this.control.SetCalReminder(Convert.ToUInt32(this.reminderTime.Text));
            }
            catch (Exception)
            {
                StringBuilder displayMessage = new StringBuilder("The value entered for number of days must be numeric and positive");
                MessageBox.Show(Convert.ToString(displayMessage), "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the calibrate button is pressed.
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter not used</param>
        private void CalibrateClick(object sender, RoutedEventArgs e)
        {
            // One card type must be chosen; the radio group allows at most one.
            if (!this.GetResult(this.linearCard.IsChecked) && !this.GetResult(this.dataMatrixCard.IsChecked))
            {
                MessageBox.Show("Please select the type of calibration card being used.", "Type not selected", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return;
            }

            try
            {
                // Values above 15 (RMin) or 400 (RMax) are taken as tenths of a percent
                // and rounded to whole percent.
                int rmin = (int)Math.Round(Convert.ToDouble(this.rmin.Text, NumberFormatInfo.InvariantInfo), MidpointRounding.AwayFromZero);
                int rmax = (int)Math.Round(Convert.ToDouble(this.rmax.Text, NumberFormatInfo.InvariantInfo), MidpointRounding.AwayFromZero);

                // The test runs on the already rounded value: 15.4 stays 15, but 15.5 becomes 16
                // and then 2. Likewise 852 becomes 85, while 400 stays 400.
                if (rmin > 15)
                {
                    rmin = (int)Math.Round((double)rmin / 10, MidpointRounding.AwayFromZero);
                }

                if (rmax > 400)
                {
                    rmax = (int)Math.Round((double)rmax / 10, MidpointRounding.AwayFromZero);
                }

                // Written back before validation, so the boxes show the checked values even when
                // one is rejected.
                this.rmin.Text = Convert.ToString(rmin);
                this.rmax.Text = Convert.ToString(rmax);

                // Equal values pass; the order check runs before the zero check.
                if (rmax < rmin)
                {
                    MessageBox.Show("RMin and RMax values are reversed", "Check RMax and RMin", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                    return;
                }
                else if (rmax == 0 || rmin == 0)
                {
                    MessageBox.Show("RMin or RMax value cannot be zero", "Check RMax and RMin", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                    return;
                }

                if (this.hardwarePresent)
                {
                    // False selects the linear card.
                    this.control.Calibrate(rmin, rmax, this.GetResult(this.dataMatrixCard.IsChecked));
                }
                else
                {
                    // Without hardware nothing is sent to the reader.
                    MessageBox.Show("Successfully set RMax and RMin. (but not really because we're in demo mode)", "Calibration Successful", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                }
            }
            catch (Exception exceptionInfo)
            {
                // Parse errors and anything thrown by Calibrate both end up here, with the
                // exception message appended.
                StringBuilder displayMessage = new StringBuilder("The values entered for RMax and RMin must be numeric\n");
                displayMessage.Append(exceptionInfo.Message);
                MessageBox.Show(Convert.ToString(displayMessage), "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }
    }
}
