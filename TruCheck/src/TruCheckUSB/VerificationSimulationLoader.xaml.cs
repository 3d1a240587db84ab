/*
 * Presents a grouped, sorted list of demo verification scenarios read from an embedded XML map,
 * each with a preview image. For the chosen scenario it shows a talking-points page and loads that
 * scenario's image file into the ZendaNor controller. The list is built on Loaded, and both the
 * Load button and a double-click call one toggle that switches between the list and the talking
 * points. Closing only hides the window, so the same instance and its list are reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Xml;


namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for VerificationSimulationLoader.xaml
    /// </summary>
    public partial class VerificationSimulationLoader : Window
    {
        /// <summary>
        /// Attribute names read from each scenario element. If any attribute is missing, that
        /// element's item throws and is skipped.
        /// </summary>
        private const String kVerificationScenarioName = "description";
        private const String kVerificationFileName = "file";
        private const String kVerificationTalkingPointsName = "promptcontentfile";
        private const String kVerificationCategory = "category";

        //will store data loaded from the XML file with scenario information
        private XmlDocument verificationScenarioXMLDocument;

        private List<VerificationSimulatorListBoxItem> verificationScenarioList = new List<VerificationSimulatorListBoxItem>();

        /// <summary>
        /// Must be set before the window loads, because every preview image is loaded through it.
        /// </summary>
        public ZendaNor zendaNor { get; set; }

        //keeps track of whether or not we're viewing html talking points
        bool isViewingTalkingPoints = false;
        //delegate to allow Dispatcher.BeginInvoke below
        public delegate void TalkingPointsLoadDelegate(Stream streamToLoad);

        public VerificationSimulationLoader()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Puts the controller into emulator mode as soon as the window is created.
        /// </summary>
        public VerificationSimulationLoader(ref ZendaNor tcControl)
        {
            this.InitializeComponent();
            zendaNor = tcControl;
            zendaNor.InEmulatorMode = true;
            this.Topmost = true;
        }

        /// <summary>
        /// Cancelling the close and hiding the window keeps it and its loaded list for reuse; the
        /// close button never destroys it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            base.OnClosing(e);
            this.Hide();
        }

        /// <summary>
        /// loads verification scenario from an XML file located in the resources folder
        /// </summary>
        private void LoadVerificationScenarioData()
        {
            StreamResourceInfo xmlMapSri = Application.GetResourceStream(new Uri("pack://application:,,,/TruCheck;component/Resources/VerificationWDFMap.xml"));
            
            // Forcing layout first makes verificationListbox.ActualWidth current for the item
            // widths set below.
            this.UpdateLayout();

            XmlReader r = XmlReader.Create(xmlMapSri.Stream);

            verificationScenarioXMLDocument = new XmlDocument();
            verificationScenarioXMLDocument.Load(r); 

            // Each child of the VerificationScenarios root becomes one item, in file order; the
            // view below re-sorts them.
            XmlNode node = verificationScenarioXMLDocument["VerificationScenarios"];

            for (int nodeCounter = 0; nodeCounter < node.ChildNodes.Count; nodeCounter++)
            {
                // Errors are caught per element, so one bad entry is written to the console and
                // the rest still load.
                try
                {
                    XmlNode currentElement = node.ChildNodes[nodeCounter];

                    VerificationSimulatorListBoxItem newItem = new VerificationSimulatorListBoxItem();
                    newItem.ScenarioTitle = currentElement.Attributes[kVerificationScenarioName].Value;
                    newItem.WidFileName = currentElement.Attributes[kVerificationFileName].Value;
                    newItem.TalkingPointsFileName = currentElement.Attributes[kVerificationTalkingPointsName].Value;
                    newItem.BarcodeCategory = currentElement.Attributes[kVerificationCategory].Value;
 
                    String resourceImagePath = "pack://application:,,,/TruCheck;component/Resources/" + newItem.WidFileName;

                    BitmapSource loadedImage = zendaNor.LoadDebugFileImage(resourceImagePath);

                    newItem.verificationEmulatorScenarioImage.Source = loadedImage;

                    // Items take the list box width divided by 2.15; a 430-unit-wide list gives
                    // 200-unit items.
                    newItem.MaxWidth = verificationListbox.ActualWidth / 2.15;
                    newItem.Width = verificationListbox.ActualWidth / 2.15; 

                    verificationScenarioList.Add(newItem);
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Error reading info from the XML file: {0}", ex.Message);
                }
            }

            //needs to be set up *after* we load the list of elements
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = verificationScenarioList;
            
            viewSource.GroupDescriptions.Clear();

            // Grouped by category and sorted by category, then by title, so the groups appear in
            // ascending order with their titles ordered inside each one.
            viewSource.GroupDescriptions.Add(new PropertyGroupDescription("BarcodeCategory"));

            viewSource.SortDescriptions.Add(new SortDescription("BarcodeCategory", ListSortDirection.Ascending));
            viewSource.SortDescriptions.Add(new SortDescription("ScenarioTitle", ListSortDirection.Ascending));
            
            ICollectionView view = viewSource.View;
            
            verificationListbox.ItemsSource = view;        
        }       

        private void loadButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the click is ignored, which also ensures the toggle always
            // finds a selected item.
            if (verificationListbox.SelectedIndex != -1)
            {
                handleEmulationScenarioSelected();
            }
        }
        
        private void verificationListbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //otherwise will be triggered by grouped-item user interaction
            if (typeof(Microsoft.Windows.Themes.ScrollChrome).Equals(e.OriginalSource.GetType()) == false)
            {
                if (verificationListbox.SelectedIndex != -1)
                {
                    handleEmulationScenarioSelected();
                }
            }
        }

        private void loadVerificationDebugFile(VerificationSimulatorListBoxItem lbi)
        {
            VerificationSimulatorListBoxItem item = lbi;

            if (zendaNor != null)
            {
                String widPath = "pack://application:,,,/TruCheck;component/Resources/" + item.WidFileName;

                // BeginInvoke queues the load on the controller's dispatcher and returns at once.
                this.zendaNor.Dispatcher.BeginInvoke(new Action(() => { zendaNor.LoadDebugFile(widPath, true); }));
            }
        }

        /// <summary>
        /// Each call flips between two states. One shows the selected scenario's talking points,
        /// hides the list, loads the scenario file and labels the button "Return to List". The
        /// other clears the page, shows the list again and labels the button "Load". The first two
        /// lines make both panels visible before the branch sets them.
        /// </summary>
        private void handleEmulationScenarioSelected()
        {
            verificationListbox.Visibility = System.Windows.Visibility.Visible;
            this.browserHostingCanvas.Visibility = System.Windows.Visibility.Visible;

            VerificationSimulatorListBoxItem itemToLoad = (VerificationSimulatorListBoxItem)this.verificationListbox.SelectedItem;

            //toggle whether or not we're loading talking points listbox item
            isViewingTalkingPoints = !isViewingTalkingPoints;
            // The talking-points resource stream is opened now but handed to NavigateToStream
            // through the dispatcher queue.
            if (isViewingTalkingPoints)
            {
                //view talking points
                talkingPointsTextBlock.Dispatcher.BeginInvoke
                    (new TalkingPointsLoadDelegate(this.talkingPointsTextBlock.NavigateToStream),
                    Application.GetResourceStream(new Uri("pack://application:,,,/TruCheck;component/Resources/" + itemToLoad.TalkingPointsFileName)).Stream);

                verificationListbox.Visibility = System.Windows.Visibility.Hidden;
                this.browserHostingCanvas.Visibility = System.Windows.Visibility.Visible;
  
                loadVerificationDebugFile((VerificationSimulatorListBoxItem)this.verificationListbox.SelectedItem);

                loadButton.Content = "Return to List";
            }
            else
            {
                // Clearing Source drops the displayed page before the list is shown again.
                talkingPointsTextBlock.Source = null;  
                verificationListbox.Visibility = System.Windows.Visibility.Visible;
                this.browserHostingCanvas.Visibility = System.Windows.Visibility.Hidden;

                loadButton.Content = "Load";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor so the list box has a width. If
            // zendaNor is not set, every item fails inside the try and the list stays
            // empty.
            LoadVerificationScenarioData();
        }
    }
}
