/*
 * Shows a modal two-button dialog with a caller-supplied title, message and button labels, plays
 * the system exclamation sound, and returns which button closed it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Media;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for MessageBoxCustom.xaml
    /// </summary>
    public partial class MessageBoxCustom : Window
    {
        /// <summary>
        /// Stays false unless the true button is clicked, so closing the window any other way makes
        /// Show return false.
        /// </summary>
        private bool result = false;

        public MessageBoxCustom()
        {
            InitializeComponent();
        }

        public bool Show(string message, string title, string buttonTrueText, string buttonFalseText)
        {
            SystemSounds.Exclamation.Play();

            this.Title = title;
            this.tbMessage.Text = message;
            this.btnOptionTrue.Content = buttonTrueText;
            this.btnOptionFalse.Content = buttonFalseText;

            // ShowDialog blocks until the window closes, so result is read only after any click
            // handler has run.
            this.ShowDialog();
            return result;
        }

        private void btnOptionTrue_Click(object sender, RoutedEventArgs e)
        {
            result = true;
            this.Close();
        }

        private void btnOptionFalse_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            this.Close();
        }

    }
}
