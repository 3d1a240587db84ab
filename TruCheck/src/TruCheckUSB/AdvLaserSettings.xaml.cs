/*
 * Lets a user view and edit advanced laser scan settings held by a ZendaNor controller, then write
 * them back. The ShowDialog overload is the entry point. It stores the controller, pulls a
 * SystemSettings object and the EEPROM metrics, and fills the form from them. Only then does it
 * open the window modally. The Save handler parses the form back into that same settings object
 * and hands it to SetSystemSettings, while the other buttons call controller operations directly
 * (defaults, flatness calibration, override flags, EEPROM write). A Ctrl+Alt+Shift+A key chord
 * toggles a hidden panel for editing the assembly number and revision.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;

using TruCheckUSB.TruCheckRemote;
using TruCheckUSBLaser = TruCheckUSB.TruCheckRemote.TruCheckUSBLaser;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for AdvLaserSettings.xaml
    /// </summary>
    public partial class AdvLaserSettings : Window
    {
        /// <summary>
        /// Set by the ShowDialog overload and used by most handlers, so the window works only when
        /// opened through that overload.
        /// </summary>
        ZendaNor control;
        /// <summary>
        /// Settings snapshot read when the dialog opens; save_Click edits this same object and
        /// passes it back to the controller.
        /// </summary>
        SystemSettings settings;
        /// <summary>
        /// EEPROM data fetched at open; it is shown and edited only through the hidden assembly
        /// panel.
        /// </summary>
        TruCheckUSBLaser.ConfigMetrics assemblyInfo;

        /// <summary>
        /// Builds the controls only; the fields stay unset until the ShowDialog overload runs.
        /// </summary>
        public AdvLaserSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The form must be filled before the base ShowDialog call, because that call blocks until
        /// the window closes; its result is returned unchanged.
        /// </summary>
        public bool? ShowDialog(ZendaNor con, bool hardware)
        {
            control = con;
            settings = control.GetSystemSettings();
            assemblyInfo = (TruCheckUSBLaser.ConfigMetrics)control.GetEEPROMData();
            

            forwardSOS.Text = Convert.ToString(settings.forwardSos);
            forwardCenter.Text = Convert.ToString(settings.forwardCenter);
            reverseCenter.Text = Convert.ToString(settings.reverseCenter);
            midZone.Text = Convert.ToString(settings.midZone);

            scanOnHotkey.IsChecked = settings.scanOnHotkey;

            // Emulated aperture and flatness correction depend on a valid flatness calibration.
            // Without one, both boxes are cleared and locked, so a later save stores false for
            // both.
            if (control.LaserFlatnessCalibrationIsValid())
            {
                allowEmultedAperture.IsChecked = settings.allow_emulated_aperture;
                allowEmultedAperture.IsEnabled = true;

                applyFlatness.IsChecked = settings.use_flatness_correction;
                applyFlatness.IsEnabled = true;
            }
            else
            {
                allowEmultedAperture.IsChecked = false;
                allowEmultedAperture.IsEnabled = false;

                applyFlatness.IsChecked = false;
                applyFlatness.IsEnabled = false;
            }

            // A negative cutout value means use the default: the text box is disabled and its
            // Default box ticked, e.g. cutoutWidth -1 leaves width empty and locked. save_Click
            // writes -1 back while Default is ticked.
            if (settings.cutoutWidth < 0)
            {
                width.IsEnabled = false;
                defaultWidth.IsChecked = true;
            }
            else
            {
                width.Text = Convert.ToString(settings.cutoutWidth);
            }

            if (settings.cutoutHeight < 0)
            {
                height.IsEnabled = false;
                defaultHeight.IsChecked = true;
            }
            else
            {
                height.Text = Convert.ToString(settings.cutoutHeight);
            }

            if (settings.cutoutOffset < 0)
            {
                offset.IsEnabled = false;
                defaultOffset.IsChecked = true;
            }
            else
            {
                offset.Text = Convert.ToString(settings.cutoutOffset);
            }

            // The two status labels reflect the controller's flags at open time and are refreshed
            // again after each set or clear button.
            UpdateOverrideFlagStatus();
            UpdateLocalOverrideFlagStatus();

            return base.ShowDialog();
        }

        /// <summary>
        /// Collapses a nullable check state to a bool, reading null (indeterminate) as false.
        /// </summary>
        private bool GetResult(bool? value)
        {
            if (value == null)
                return false;
            else
                return (bool)value;
        }

        private void saveDefault_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Are you sure you want to overwrite the existing default configuration files?", "Confirm", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                control.SaveCurrentSettingsAsDefault();

                System.Windows.MessageBox.Show("Default settings saved successfully", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Shared handler for the three Default check boxes: a ticked box disables its matching
        /// text box, e.g. ticking defaultHeight sets height.IsEnabled to false and unticking it
        /// enables height again.
        /// </summary>
        private void defaultCheckedChanged(object sender, RoutedEventArgs e)
        {
            bool res = !GetResult((sender as System.Windows.Controls.CheckBox).IsChecked);

            if (sender == defaultWidth)
                width.IsEnabled = res;
            else if (sender == defaultHeight)
                height.IsEnabled = res;
            else if (sender == defaultOffset)
                offset.IsEnabled = res;
        }

        /// <summary>
        /// Reports only the controller's success flag; the fields already shown on this form are
        /// left as they were.
        /// </summary>
        private void loadDefault_Click(object sender, RoutedEventArgs e)
        {
            if (control.LoadDefaultSettings())
                System.Windows.MessageBox.Show("Default settings loaded successfully", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            else
                System.Windows.MessageBox.Show("Unable to load default settings", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }

        /// <summary>
        /// Every field is parsed before SetSystemSettings is called. Any Convert failure, such as
        /// empty or non-numeric text, jumps to the catch, which shows the message and stack trace.
        /// In that case the window stays open and nothing is sent to the controller.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                settings.forwardSos = Convert.ToInt32(forwardSOS.Text);
                settings.forwardCenter = Convert.ToInt32(forwardCenter.Text);
                settings.reverseCenter = Convert.ToInt32(reverseCenter.Text);
                settings.midZone = Convert.ToInt32(midZone.Text);

                settings.use_flatness_correction = GetResult(applyFlatness.IsChecked);

                settings.scanOnHotkey = GetResult(scanOnHotkey.IsChecked);
                settings.allow_emulated_aperture = GetResult(allowEmultedAperture.IsChecked);

                // With emulated aperture off, the spot size is pinned to the laser's own spot
                // width.
                if (!GetResult(allowEmultedAperture.IsChecked))
                {
                    settings.spotSize = settings.laserSpotWidth;
                }

                // A ticked Default box stores the -1 sentinel that ShowDialog later reads back as
                // default.
                if (!GetResult(defaultWidth.IsChecked))
                    settings.cutoutWidth = Convert.ToDouble(width.Text);
                else
                    settings.cutoutWidth = -1;

                if (!GetResult(defaultHeight.IsChecked))
                    settings.cutoutHeight = Convert.ToDouble(height.Text);
                else
                    settings.cutoutHeight = -1;

                if (!GetResult(defaultOffset.IsChecked))
                    settings.cutoutOffset = Convert.ToDouble(offset.Text);
                else
                    settings.cutoutOffset = -1;

                control.SetSystemSettings(settings);

                // Reached only after every parse succeeded and the settings were handed over.
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Ctrl, Alt and Shift are read from the live keyboard state, so either left or right keys
        /// count. With all three held, A toggles the assembly panel and reloads its boxes from the
        /// EEPROM data each time. This happens only when that data is not null, and marking the
        /// event handled keeps the A from reaching the focused control.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (e.Key == Key.A && assemblyInfo != null)
                        {
                            this.assembly.Text = Convert.ToString(assemblyInfo.m_Assy);
                            this.revision.Text = Convert.ToString(assemblyInfo.m_AssyRev);

                            if (this.assemblyInformation.Visibility == Visibility.Collapsed)
                            {
                                this.assemblyInformation.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                this.assemblyInformation.Visibility = Visibility.Collapsed;
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses both boxes into the EEPROM data object and sends the whole object with
        /// SetEEPROMData; a parse or write exception is shown instead of the success message.
        /// </summary>
        private void writeAssemblyInformation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                assemblyInfo.m_Assy = Convert.ToInt32(assembly.Text);
                assemblyInfo.m_AssyRev = Convert.ToInt32(revision.Text);

                control.SetEEPROMData(assemblyInfo);

                System.Windows.MessageBox.Show("Successfully updated assembly information on the remote!!!", "Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Runs the shading calibration and waits until the scan is done, so the validity check
        /// afterwards sees the new result. A valid result only re-enables the two boxes and leaves
        /// their ticks as they were.
        /// </summary>
        private void calibrateFlatness_Click(object sender, RoutedEventArgs e)
        {
            control.ShadingCalibration();
            control.WaitTillScanDone();

            if (control.LaserFlatnessCalibrationIsValid())
            {
                allowEmultedAperture.IsEnabled = true;
                applyFlatness.IsEnabled = true;
            }
            else
            {
                allowEmultedAperture.IsChecked = false;
                allowEmultedAperture.IsEnabled = false;
                
                applyFlatness.IsChecked = false;
                applyFlatness.IsEnabled = false;
            }
        }

        private void btnSaveCurrentSettings_Click(object sender, RoutedEventArgs e)
        {
            control.SaveActiveRemoteConfig();
        }

        /// <summary>
        /// Each set or clear button re-queries the controller through its update method, so the
        /// label shows the flag the controller now reports.
        /// </summary>
        private void btnSetConfigOverride_Click(object sender, RoutedEventArgs e)
        {
            control.SetActiveRemoteConfigOverrideFlag();
            UpdateOverrideFlagStatus();
        }

        private void btnClearConfigOverride_Click(object sender, RoutedEventArgs e)
        {
            control.ClearActiveRemoteConfigOverrideFlag();
            UpdateOverrideFlagStatus();
        }

        private void btnSetLocalOverride_Click(object sender, RoutedEventArgs e)
        {
            control.SetActiveRemoteLocalOverrideFlag();
            UpdateLocalOverrideFlagStatus();
        }

        private void btnClearLocalOverride_Click(object sender, RoutedEventArgs e)
        {
            control.ClearActiveRemoteLocalOverrideFlag();
            UpdateLocalOverrideFlagStatus();
        }

        /// <summary>
        /// Label text comes from the controller's current flag value, not from any state kept in
        /// this window.
        /// </summary>
        private void UpdateOverrideFlagStatus()
        {
            if (control.GetActiveRemoteConfigOverrideFlagStatus())
                tbOverrideStatus.Text = "Local settings will override remote";
            else
                tbOverrideStatus.Text = "Local settings will not override remote";
        }

        private void UpdateLocalOverrideFlagStatus()
        {
            if (control.GetActiveRemoteLocalOverrideFlagStatus())
                tbLocalOverrideStatus.Text = "Local settings will override remote";
            else
                tbLocalOverrideStatus.Text = "Local settings will not override remote";
        }
    }
}
