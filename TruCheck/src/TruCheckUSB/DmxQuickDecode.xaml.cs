/*
 * Edits decode settings for one symbol kind through a dialog: the constructor copies the
 * orientation bit mask, X dimension, row and column counts from a SystemSettings object into the
 * controls, and Save writes them back into that same object before closing with DialogResult true.
 * The caller sees the changes through its own reference to that object, while Close leaves it
 * untouched and returns false.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;


namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for DmxQuickDecode.xaml
    /// </summary>
    public partial class DmxQuickDecode : Window
    {
        //fields
        SystemSettings currentSettings;

        public DmxQuickDecode(SystemSettings settings)
        {
            InitializeComponent();
            currentSettings = settings;
            // Each orientation is one bit of the mask: 1 is 0°, 2 is 90°, 4 is 180° and 8 is 270°,
            // so a mask of 5 checks 0° and 180°.
            if ((currentSettings.symbolOrientation & 1) == 1)
                degrees0.IsChecked = true;
            else
                degrees0.IsChecked = false;
            if ((currentSettings.symbolOrientation & 2) == 2)
                degrees90.IsChecked = true;
            else
                degrees90.IsChecked = false;
            if ((currentSettings.symbolOrientation & 4) == 4)
                degrees180.IsChecked = true;
            else
                degrees180.IsChecked = false;
            if ((currentSettings.symbolOrientation & 8) == 8)
                degrees270.IsChecked = true;
            else
                degrees270.IsChecked = false;
            // The X dimension is kept in tenths, so a stored 75 is shown as 7.5.
            txtBxXdim.Text = Convert.ToString(currentSettings.symbolXdim/10.0);
            txtBxSymbRows.Text = Convert.ToString(currentSettings.symbolRows);
            txtBxSymbCols.Text = Convert.ToString(currentSettings.symbolCols);
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The mask is rebuilt from zero so that unchecked boxes clear their bits.
            currentSettings.symbolOrientation = 0;
            if (degrees0.IsChecked == true)
                currentSettings.symbolOrientation |= 1;
            if (degrees90.IsChecked == true)
                currentSettings.symbolOrientation |= 2;
            if (degrees180.IsChecked == true)
                currentSettings.symbolOrientation |= 4;
            if (degrees270.IsChecked == true)
                currentSettings.symbolOrientation |= 8;
            // Each field is parsed on its own, so a bad entry shows a message and keeps the old
            // value while the other fields still save.
            try
            {
                currentSettings.symbolRows = Convert.ToInt32(this.txtBxSymbRows.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Symbol Rows must be an integer number greater than 0. Symbol Rows value not changed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            try
            {
                currentSettings.symbolCols = Convert.ToInt32(this.txtBxSymbCols.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("Symbol Columns must be an integer number greater than 0. Symbol Columns value not changed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            try
            {
                currentSettings.symbolXdim = Convert.ToDouble(this.txtBxXdim.Text);
                // This reverses the display scaling, so entering 7.5 stores 75.
                currentSettings.symbolXdim *= 10;
            }
            catch (Exception)
            {
                MessageBox.Show("Symbol X Dimension must be a positive number. Symbol X Dimension value not changed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            // The dialog reports true even if some fields failed to parse.
            this.DialogResult = true;
            this.Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
