using System.Windows;
using System.Windows.Controls;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for FirstTimeSetup.xaml
    /// </summary>
    public partial class FirstTimeSetup : Window
    {
        internal bool uid;
        internal bool autoPrint;

        public FirstTimeSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ref arguments are copied into fields. Later changes are made to these fields, which
        /// the caller reads back after the dialog closes.
        /// </summary>
        public FirstTimeSetup(ref bool uid, ref bool autoPrint)
            :this()
        {
            this.uid = uid;
            this.autoPrint = autoPrint;
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private bool GetResult(bool? value)
        {
            if (value == null)
                return false;
            else
                return (bool)value;
        }

        /// <summary>
        /// All four radio buttons share this handler. Both choices are recomputed from the named
        /// buttons, and an unchecked named button means the other option.
        /// </summary>
        private void radioBtn_CheckedChanged(object sender, RoutedEventArgs e)
        {
            this.uid = GetResult(this.uidApplication.IsChecked);
            this.autoPrint = GetResult(this.print.IsChecked);
        }
    }
}
