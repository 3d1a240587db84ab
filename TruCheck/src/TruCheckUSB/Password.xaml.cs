namespace TruCheckUSB
{
    using System.Windows;
    using System.Windows.Input;
    /// <summary>
    /// Interaction logic for Password.xaml
    /// </summary>
    public partial class Password : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Password"/> class.
        /// </summary>
        public Password()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <returns>Returns password</returns>
        public string GetPassword()
        {
            return this.password.Password;
        }

        /// <summary>
        /// Called when cancel button is clicked.
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter not used</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel never sets DialogResult, so ShowDialog returns false, and GetPassword then
            // returns "-1" rather than what was typed.
            this.password.Password = "-1";
            this.Close();
        }

        /// <summary>
        /// Called when ok button is pressed
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter not used</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set on a window opened with ShowDialog; this is the only
            // path that makes ShowDialog return true.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Called when the key is pressed in the password box.
        /// </summary>
        /// <param name="sender">Parameter not used</param>
        /// <param name="e">Parameter used</param>
        private void Password_Keydown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marks Enter handled so it goes no further, then reuses the OK path; Ok_Click
                // never reads the null args.
                e.Handled = true;
                this.Ok_Click(sender, null);
            }
        }
    }
}
