/*
 * Modal prompt with Yes, No and Skip buttons. ShowAsDialog sets the owner, caption and text, then
 * blocks in ShowDialog, and returns the result that the clicked button stored before closing the
 * window.
 */
using System.Windows.Controls;
using System.Windows;

namespace TruCheckUSB
{
    public partial class CustomMessageBox : Window
    {
        private CustomMessageBoxResult result;
        public CustomMessageBox()
        {
            InitializeComponent();
        }

        public CustomMessageBoxResult ShowAsDialog(Window owner, string message, string caption)
        {
            // Reset first, so that closing the window without pressing a button reports No.
            result = CustomMessageBoxResult.No;
            this.Owner = owner;
            Title = caption;
            displayMessage.Text = message;
            this.ShowDialog();
            return result;
        }

        private void no_Click(object sender, RoutedEventArgs e)
        {
            result = CustomMessageBoxResult.No;
            Close();
        }

        private void yes_Click(object sender, RoutedEventArgs e)
        {
            result = CustomMessageBoxResult.Yes;
            Close();
        }

        private void skip_Click(object sender, RoutedEventArgs e)
        {
            result = CustomMessageBoxResult.Skip;
            Close();
        }
    }
}
