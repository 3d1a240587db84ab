/*
 * Shows a splash window on its own STA thread while the caller keeps working, and later closes it
 * through a polling timer. All state is static, so at most one splash exists at a time.
 * ShowSplashScreen starts it, SetStatusMessage changes its text, and CloseSplashScreen only raises
 * a flag that the timer acts on.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop; 

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary> 
    public partial class SplashScreen : Window
    {
        static private bool closeWindow = false;
        static private String initialMessage = "";
        static private SplashScreen splashWindow = null;
        static private Thread splashThread = null;
        /// <summary>
        /// Created when the class is first used, so it belongs to that thread's dispatcher, not the
        /// splash thread's. The Tick handler therefore marshals Close onto the splash window's own
        /// dispatcher.
        /// </summary>
        static private readonly DispatcherTimer splashTimer = new DispatcherTimer();
        public SplashScreen()
        {
            lock(App.appSyncObj)
                InitializeComponent();
        } 

        public SplashScreen(String message): this()
        {
            txtStatus.Content = message;
            splashTimer.Tick += new EventHandler(splashTimer_Tick);
            splashTimer.Interval = new TimeSpan(0, 0, 0, 0, 200); //approximately 5 times per second
            splashTimer.IsEnabled = true;
        }

        public static void ShowSplashScreen(String message)
        {
            // A second call while a splash thread or window exists is ignored.
            if (splashWindow != null || splashThread != null)
                return;

            closeWindow = false;
            initialMessage = message;

            splashThread = new Thread(ShowForm);
            splashThread.Name = "SplashThread";
            splashThread.ApartmentState = ApartmentState.STA;
            splashThread.Start();
        }

        public static void SetStatusMessage(String message)
        {
            // If the splash thread has not built the window yet, or it has already closed, the
            // message is dropped.
            if (splashWindow != null)
                splashWindow.Dispatcher.Invoke(new Action(() => splashWindow.txtStatus.Content = message), null);
        }

        public static void CloseSplashScreen()
        {
            // The window closes on the next timer tick, up to about 200 ms later.
            closeWindow = true;
        }

        static private void ShowForm()
        {
            splashWindow = new SplashScreen(initialMessage);
            splashWindow.ShowDialog();
        }

        static private void splashTimer_Tick(object sender, EventArgs e)
        {
            if (closeWindow && splashWindow != null)
            {
                splashTimer.Stop();
                splashWindow.Dispatcher.Invoke(new Action(()=>splashWindow.Close()), null);
                splashThread = null;
                splashWindow = null;
            }
        }           
    }
}
