using System.Windows;

namespace TruCheckUSB
{
    /// <summary>
    /// Asks the host to show a message box (ZendaNor.OnComponentMessage, Report.OnMessageBox).
    /// </summary>
    public delegate void MessageBoxEventHandler(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon);
}
