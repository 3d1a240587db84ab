using System.Windows;
using Microsoft.Win32;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for FeatureManager.xaml: activates a feature key file on the control.
    /// </summary>
    public partial class FeatureManager : Window
    {
        private ZendaNor control;

        public FeatureManager(ZendaNor control)
        {
            InitializeComponent();
            this.control = control;
        }

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Feature Keys (*.wlc)|*.wlc|All Files (*.*)|*.*";
            if (ofd.ShowDialog(this) != true)
                return;

            // validityInDays is "-1" for a key without end date, else its days of validity.
            string validityInDays;
            if (control.ActivateFeature(ofd.FileName, out validityInDays))
                MessageBox.Show(this, validityInDays == "-1" ? "The feature is activated." : "The feature is activated for " + validityInDays + " days.",
                    Title, MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show(this, "The feature key is not valid for this unit.", Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
