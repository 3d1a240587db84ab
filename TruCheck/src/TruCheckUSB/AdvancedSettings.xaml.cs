/*
 * Lets a user view and edit device settings held by a ZendaNor controller, and run calibration and
 * focus checks. Open it with the ShowDialog(ZendaNor, bool) overload, which stores the controller
 * and fills every field before the window appears. The set buttons for the EEPROM, pixel and mil
 * factor values write one value at once; with hardware present, a successful write re-reads all
 * values. Save applies the wavelength, focus and checkbox fields and then closes. A hidden key
 * chord opens the remote configuration editor.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for AdvSettings.xaml
    /// </summary>
    public partial class AdvSettings : Window
    {
        /// <summary>
        /// Set only by ShowDialog(ZendaNor, bool), and every handler calls through it, so the
        /// window must be opened with that overload.
        /// </summary>
        ZendaNor control;
        /// <summary>
        /// When false, writeEeprom_Click does nothing, and the pixel and mil factor setters still
        /// write but skip the refresh afterwards.
        /// </summary>
        bool hardwarePresent;
        /// <summary>
        /// Set by CheckFocus_Click and cleared by FocusDone_Click; the focus polling loop runs only
        /// while it stays true.
        /// </summary>
        bool focusActive;

        public AdvSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the controller and flag before ShowCurrentValues, because that method reads
        /// through control. It then blocks in the base modal loop and returns its DialogResult.
        /// </summary>
        public bool? ShowDialog(ZendaNor con, bool hardware)
        {
            control = con;
            hardwarePresent = hardware;
            ShowCurrentValues();
            return base.ShowDialog();
        }

        /// <summary>
        /// Copies a fresh SystemSettings snapshot into the fields, which overwrites any unsaved
        /// text in the boxes. It runs on open and after each successful immediate write while
        /// hardware is present.
        /// </summary>
        public void ShowCurrentValues()
        {
            SystemSettings settings = control.GetSystemSettings();
            pixelMil.Text = Convert.ToString(settings.pixelMil);
            milFactor.Text = Convert.ToString(settings.milFactor);
            wavelength.Text = Convert.ToString(settings.wavelength);
            focusRowA.Text = Convert.ToString(settings.pointerRow);
            focusColumnB.Text = Convert.ToString(settings.pointerCol);
            correction.IsChecked = settings.useAdvancedCorrection;
            suppressFocusPopUp.IsChecked = settings.suppressFocusWarning;
            enableECCfailGrid.IsChecked = settings.enableECCfailGrid;
            cbQuickDmxDecode.IsChecked = settings.enable2DQuickDec;
            cbAllowLaserEmulation.IsChecked = settings.allowLaserEmulation;
            

            // GetEEPROMData returns an object. An empty string shows the shutter time instead, a
            // non-empty string is shown as it is, and a value of any other type leaves the box
            // unchanged.
            object eVal = control.GetEEPROMData();
            if (eVal.GetType() == typeof(String))
            {
                if ((String)eVal == "")
                {
                    eeprom.Text = control.GetShutterTime().ToString();
                }
                else
                {
                    eeprom.Text = (String)eVal;
                }
            }

            tbFileName.Text = control.GetSettingsFileName();

            // Both override labels come from the controller's current flag status, not from the
            // settings snapshot.
            UpdateOverrideFlagStatus();
            UpdateLocalOverrideFlagStatus();

            focusSpotShutter.Text = settings.focusSpotShutter.ToString();
        }

        private void writeEeprom_Click(object sender, RoutedEventArgs e)
        {
            if (hardwarePresent)
            {
                try
                {
                    control.SetEEPROMData(eeprom.Text);
                }
                catch (Exception ex)
                {
                    StringBuilder errorMessage = new StringBuilder("Unable to write value!!!");
                    errorMessage.Append("\n");
                    errorMessage.Append(ex.Message);
                    MessageBox.Show(Convert.ToString(errorMessage), "Error", 
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);   
                    // Returning here skips the refresh, so the rejected text stays in the box for
                    // correction.
                    return;
                }
                ShowCurrentValues();
            }
        }

        private void setPixMil_Click(object sender, RoutedEventArgs e)
        {
            if (hardwarePresent)
            {
                try
                {
                    // Convert.ToInt32 throws on text such as "12a". That error, and anything
                    // SetPixDimension throws, reaches the message below.
                    control.SetPixDimension(Convert.ToInt32(pixelMil.Text));
                }
                catch (Exception ex)
                {
                    StringBuilder errorMessage = new StringBuilder("Check Value of Pix Mil!!!");
                    errorMessage.Append("\n");
                    errorMessage.Append(ex.Message);
                    MessageBox.Show(Convert.ToString(errorMessage), "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    return;
                }
                ShowCurrentValues();
            }
            else
            {
                // Same write without hardware, but success is not followed by a refresh, so the
                // box keeps the typed text.
                try
                {
                    control.SetPixDimension(Convert.ToInt32(pixelMil.Text));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Check Value of Pix Mil!!!\n" + ex.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }
        }

        private void setMilFactor_Click(object sender, RoutedEventArgs e)
        {
            if (hardwarePresent)
            {
                try
                {
                    // ToUInt32 rejects negatives: "-5" raises an OverflowException and is reported
                    // by the message below.
                    control.SetMilFactor(Convert.ToUInt32(milFactor.Text));
                }
                catch (Exception ex)
                {
                    StringBuilder errorMessage = new StringBuilder("Check Value of Mil Factor!!!");
                    errorMessage.Append("\n");
                    errorMessage.Append(ex.Message);
                    MessageBox.Show(Convert.ToString(errorMessage), "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    return;
                }
              ShowCurrentValues();
            }
            else
            {
                try
                {
                    control.SetMilFactor(Convert.ToUInt32(milFactor.Text));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Check Value of Mil Factor!!!\n" + ex.Message, "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
            }
        }

        private void advancedCalibrate_Click(object sender, RoutedEventArgs e)
        {
            control.ShadingCalibration();
        }

        private void loadDef_Click(object sender, RoutedEventArgs e)
        {
            if (control.LoadDefaultSettings())
            {
                MessageBox.Show("Default settings loaded successfully", "Success",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
            else
            {
                MessageBox.Show("Unable to load default settings", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
            }
        }

        private void saveDef_Click(object sender, RoutedEventArgs e)
        {
            control.SaveCurrentSettingsAsDefault();
            MessageBox.Show("Default settings saved successfully", "Success",
                MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }

        /// <summary>
        /// Applies the remaining fields in order. A failing numeric field shows its own message,
        /// and the later fields are still applied. The window closes even when some fields failed.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Int16 allows -32768 to 32767, so "40000" overflows and is reported as a
                // wavelength error.
                control.SetWavelength(Convert.ToInt16(wavelength.Text));
            }
            catch (Exception)
            {
                MessageBox.Show("Please check wavelength value", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
            try
            {
                // Both coordinates are parsed before the call, so one bad value means
                // SetFocusCenter is not called at all.
                control.SetFocusCenter(Convert.ToInt16(focusRowA.Text), Convert.ToInt16(focusColumnB.Text));
            }
            catch (Exception )
            {
                MessageBox.Show("Please check focus coordinate values.","Error",
                    MessageBoxButton.OK,MessageBoxImage.Hand,MessageBoxResult.OK);
            }

            // GetResult turns an indeterminate (null) checkbox into false before it is stored.
            control.SetAllowLaserEmulation(GetResult(cbAllowLaserEmulation.IsChecked));

            control.SetUseAdvancedCorrection(GetResult(correction.IsChecked));
            control.SetFocusWarningSuppress(GetResult(suppressFocusPopUp.IsChecked));
            control.SetEnableECCfailGrid(GetResult(enableECCfailGrid.IsChecked));
            control.SetSettingEnable2DQuickDecode(GetResult(cbQuickDmxDecode.IsChecked));
            try
            {
                control.SetFocusSpotShutter((Convert.ToSingle(focusSpotShutter.Text)));
            }
            catch (Exception)
            {
                MessageBox.Show("Please check focus spot shutter value.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
            Close();
        }

        private bool GetResult(Boolean? value)
        {
            if (value == null)
                return false;
            return (bool)value;
        }

        private void setFocus_Click(object sender, RoutedEventArgs e)
        {
            SystemSettings settings = control.GetSystemSettings();
            // The settings are read again after calibration so the boxes show the row and column
            // that FocusCalibrate produced.
            control.FocusCalibrate();
            settings = control.GetSystemSettings();
            focusRowA.Text = Convert.ToString(settings.pointerRow);
            focusColumnB.Text = Convert.ToString(settings.pointerCol);
        }

        private void CheckFocus_Click(object sender, RoutedEventArgs e)
        {
            focusActive = true;
            // Runs on the UI thread until Done is clicked or the window closes. The empty Background-priority Invoke
            // below lets pending input and rendering run first. That is what updates the label and
            // lets the Done click clear focusActive.
            while (focusActive && IsVisible)
            {
                // Each pass takes one reading. The loop has no delay, so readings repeat as fast
                // as CheckWaveletFocus returns.
                float focusPointValue = control.CheckWaveletFocus();               
                lblFocusValue.Text = "Focus Value : " + Convert.ToString(focusPointValue);
                //Push the changes out to the UI
                Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new System.Windows.Forms.MethodInvoker(delegate { }));
            }
        }

        private void FocusDone_Click(object sender, RoutedEventArgs e)
        {
            // Only clears the flag. The loop in CheckFocus_Click sees it at its next test, after
            // the current reading finishes.
            focusActive = false;
        }
        
        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void enableECCfailGrid_Checked(object sender, RoutedEventArgs e)
        {  
        }

        /// <summary>
        /// PreviewKeyDown reaches the window before the focused control, so Ctrl+Alt+Shift+A works
        /// from any field, and either left or right modifier keys count.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) )
            {
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        if (e.Key == Key.A)
                        {
                            RemoteConfig edit = new RemoteConfig();
                            edit.Owner = this;
                            // The controller's RemoteConfig is replaced only when the editor
                            // returns true; cancelling leaves it as it was.
                            if (edit.ShowDialog(control.RemoteConfig) == true)
                            {
                                control.RemoteConfig = edit.remoteConfig;
                            }
                            // Marking the event handled keeps the A keystroke from reaching the
                            // focused text box.
                            e.Handled = true; 
                       }
                    }
                }
            }
        }

        private void QuickDmxSettings_Click(object sender, RoutedEventArgs e)
        {
	        // The same settings object is handed to the dialog, and it is written back with
	        // SetSystemSettings only when the dialog returns true.
	        SystemSettings settings = control.GetSystemSettings();
            DmxQuickDecode dmxQuickDecodeSettings = new DmxQuickDecode(settings);
            if (dmxQuickDecodeSettings.ShowDialog() == true)
            {
                control.SetSystemSettings(settings);
            }
        }

        private void btnSaveCurrentSettings_Click(object sender, RoutedEventArgs e)
        {
            control.SaveActiveRemoteConfig();
        }

        private void btnSetConfigOverride_Click(object sender, RoutedEventArgs e)
        {
            // After each flag change, the label is rebuilt from the status the controller reports,
            // not from the assumed new value.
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
        /// Falls back to fixed English text when StringResources is null; otherwise it reads the
        /// LocalSettingsWill or LocalSettingsNot resource. Both status methods use the same two
        /// texts.
        /// </summary>
        private void UpdateOverrideFlagStatus()
        {
            if (control.GetActiveRemoteConfigOverrideFlagStatus())
            {
                tbOverrideStatus.Text = control.StringResources == null ? "Local settings will override remote" : control.StringResources["LocalSettingsWill"].ToString();
            }
            else
            {
                tbOverrideStatus.Text = control.StringResources == null ? "Local settings will not override remote" : control.StringResources["LocalSettingsNot"].ToString();
            }
        }

        private void UpdateLocalOverrideFlagStatus()
        {
            if (control.GetActiveRemoteLocalOverrideFlagStatus())
            {
                tbLocalOverrideStatus.Text = control.StringResources == null ? "Local settings will override remote" : control.StringResources["LocalSettingsWill"].ToString();
            }
            else
            {
                tbLocalOverrideStatus.Text = control.StringResources == null ? "Local settings will not override remote" : control.StringResources["LocalSettingsNot"].ToString();
            }
        }

        private void btnFlipCurrentImage_Click(object sender, RoutedEventArgs e)
        {
            control.FlipCurrentImageInBuffer();
        }
    }
}
