using System.Windows;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for RevisionLog.xaml
    /// </summary>
    public partial class RevisionLog : Window
    {
        public RevisionLog()
        {
            InitializeComponent();
        }
    }
}
