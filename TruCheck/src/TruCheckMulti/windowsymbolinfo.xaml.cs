/*
 * Shows a modal window with the verification results for one decoded symbol, and hosts the shared
 * ZendaNor control that draws that symbol's diagnostic image. ShowDialog is the entry point: it
 * stores the control, its report and the settings, then UpdateFormBasedOnSettings clears the
 * fields and shows or hides them, and UpdateResults fills them from the report before the window
 * opens. After that the toolbar and grid-menu handlers keep lastImage, enlarge, isGridEnabled and
 * showGrid in step and pass them to ShowDiagnosticImage on each change. The SRP and modulation
 * controls are attached the first time their tabs are selected, the histogram is recomputed on
 * each selection, and Window_Closing releases the borrowed controls and the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TruCheckUSB;

namespace TruCheckMulti {
	/// <summary>
	/// Interaction logic for windowsymbolinfo.xaml
	/// </summary>

	public partial class WinSymbolInfo : Window
	{

        public ImageSource BWImage { get; set; }
        public ImageSource BlurredImage { get; set; }
        public ImageSource OriginalImage { get; set; }
        /// <summary>
        /// Supplies Left and Width to zendaNor's SRP control when the SRP tab is first opened.
        /// </summary>
        public SelectedAreaInfo AreaInfo { get; set; }
        /// <summary>
        /// Index into zendaNor.SelectedAreas; it is passed to every report and diagnostic-image
        /// call so they all refer to the same symbol.
        /// </summary>
        private int symbolID;
        /// <summary>
        /// Bit set of ScaledImage grid flags built from the grid menu items. When the grid toggle
        /// is off, the handlers pass 0 instead of this value, so the chosen flags survive toggling
        /// the grid off and on.
        /// </summary>
        private byte showGrid;
        /// <summary>
        /// Records whether the decoded-data label and text sit in the lower layout that leaves room
        /// for the acceptance row. ShowDialog sets it true, so the first time the row is hidden the
        /// margins are moved up.
        /// </summary>
        private bool isMilTextVisible;
        private bool isGridEnabled;
        /// <summary>
        /// Toggled by toolbar button index 2 and passed as the second argument of every
        /// ShowDiagnosticImage call made here.
        /// </summary>
        private bool enlarge;
        /// <summary>
        /// Write-only. ShowDialog sets it before any other step, because every other member reads
        /// zendaNor.
        /// </summary>
        public ZendaNor CoreControl {
            set { this.zendaNor = value; }
        }
        private TranslateHTML transHTML;
        private Report report;
        /// <summary>
        /// Which diagnostic image (Original, BW or Blurred) is on screen; it is reused whenever the
        /// grid or the enlarge state is redrawn.
        /// </summary>
        private ImageType lastImage;
        private SystemSettings settings;
        private ZendaNor zendaNor;
        public WinSymbolInfo() { InitializeComponent(); transHTML = new TranslateHTML(); }

        /// <summary>
        /// Hosts the shared ZendaNor in this window and fills every field for one symbol. A
        /// WPF element can have only one parent, so the control must not be attached anywhere else
        /// when this is called, or the Add below throws. Window_Closing detaches it again.
        /// </summary>
        public Nullable<bool> ShowDialog(int id, ZendaNor control, SystemSettings areaSettings, ImageSource originalImage, ImageSource blackAndWhiteImage, ImageSource blurredImage, SelectedAreaInfo areaInfo) {
            // Must come first: the report and SelectedAreas below are read through zendaNor.
            CoreControl = control;
            report = zendaNor.report;
            symbolID = id;
            settings = areaSettings;
            // A decodeType of 1 selects the 2D context and any other value selects 1D. symbolID
            // must be a valid index into SelectedAreas.
            settings.activeContext = zendaNor.SelectedAreas[symbolID].decodeType == 1 ? SystemSettings.ContextType.Context2D : SystemSettings.ContextType.Context1D;

            // Milspec text initially visible, changes label content and grid position/size
            isMilTextVisible = true;

            AreaInfo = areaInfo;
            BWImage = blackAndWhiteImage;
            BlurredImage = blurredImage;
            OriginalImage = originalImage;

            // Fixes the hosted control at 512 by 384 in the first row and column of controlGrid.
            this.zendaNor.Height = 384;
            this.zendaNor.Width = 512;
            Grid.SetRow(this.zendaNor, 0);
            Grid.SetColumn(this.zendaNor, 0);
            this.controlGrid.Children.Add(this.zendaNor); 
            
            enlarge = true;
            toolBarBtn3.IsChecked = false;
            // This value is temporary: UpdateResults later forces both the grid button and
            // isGridEnabled to true.
            isGridEnabled = toolBarBtn4.IsChecked;
            if (settings.printAs9132)
            {
                menuItem5.Visibility = Visibility.Visible;
            }
            menuItem1.IsChecked = true;
            menuItem2.IsChecked = true;
            // These are ORed onto the current value, so on a new window showGrid becomes LW0 |
            // LW1, matching menuItem1 and menuItem2 checked above.
            showGrid |= ScaledImage.ShowLW0Grid;
            showGrid |= ScaledImage.ShowLW1Grid;

            // Layout runs before the results are written because ResetFields empties the texts and
            // grids that UpdateResults then fills.
            UpdateFormBasedOnSettings();

            // If the report throws, the message is shown and the dialog still opens with whatever
            // fields were filled before the failure.
            try {
                UpdateResults(symbolID);
            } catch (Exception e) {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // The base parameterless ShowDialog blocks until the window closes and returns its
            // DialogResult.
            return ShowDialog();
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            
        }

        private void UpdateResults(int symbolID) {
            // Must run before the Main_ getters so that they describe this symbol.
            report.InitializeUIResults(symbolID);

            symbology.Text = report.Main_Symbology();
            decodedData.Text = report.Main_DecodedData();

            isoGrade.Text = report.Main_IsoGrade();
            as9132Grade.Text = report.Main_AS9132Grade();
            iso16022Grade.Text = report.Main_Iso16022Grade();
            parsingGrade.Text = report.Main_ParsingGrade();


            acceptanceCriteria.Text = report.Main_AcceptanceCriteria();
            // PASS is tested before FAIL, so text containing both counts as a pass. The size
            // toggles around 12: a FAIL at 12 doubles it to 24, and a later PASS halves 24 back to
            // 12. ResetFields applies the same halving.
            if (acceptanceCriteria.Text.Contains("PASS")) {
                if (acceptanceCriteria.FontSize > 12) {
                    acceptanceCriteria.FontSize /= 2;
                }
                acceptanceCriteria.Background = new SolidColorBrush(Color.FromArgb(255, 13, 210, 50));
            } else if (acceptanceCriteria.Text.Contains("FAIL")) {
                if (acceptanceCriteria.FontSize <= 12) {
                    acceptanceCriteria.FontSize *= 2;
                }
                acceptanceCriteria.Background = Brushes.Red;
            }

            // Each call translates one report section into rows of the target grid; ResetFields
            // has already cleared those grids' children and row definitions.
            transHTML.ExecTranslateHTML(qualityGrid, zendaNor.report.QualityDetails());
            transHTML.ExecTranslateHTML(dataDetailGrid, zendaNor.report.DataDetails());
            transHTML.ExecTranslateHTML(generalCharGrid, zendaNor.report.GeneralCharacteristics());
            transHTML.ExecTranslateHTML(advancedDetailGrid, zendaNor.report.AdvancedDetails());
            // Every refresh starts on the original image with the grid on and enlarged, whatever
            // the toolbar showed before.
            lastImage = ImageType.Original;

            toolBarBtn4.IsChecked = true;
            isGridEnabled = true;
            zendaNor.ShowDiagnosticImage(lastImage, true, showGrid, symbolID);
        }

        /// <summary>
        /// In laser mode the image toolbar is collapsed, because ToolBarBtn_Click ignores clicks
        /// then. Otherwise the enlarge and grid toggles are cleared.
        /// </summary>
        private void ResetFields()
        {
            if (!IsLaserActive() )
            {
                toolBarMain.Visibility = Visibility.Visible;
                toolBarBtn3.IsChecked = false;
                toolBarBtn4.IsChecked = false;
                
            }
            else
            {
                toolBarMain.Visibility = Visibility.Collapsed;
                
            }
            as9132Grade.Text = "";
            generalCharGrid.Children.Clear();
            generalCharGrid.RowDefinitions.Clear();

            symbology.Text = "";
            qualityGrid.Children.Clear();
            qualityGrid.RowDefinitions.Clear();

            isoGrade.Text = "";
            iso16022Grade.Text = "";
            advancedDetailGrid.Children.Clear();
            advancedDetailGrid.RowDefinitions.Clear();

            dataDetailGrid.Children.Clear();
            dataDetailGrid.RowDefinitions.Clear();

            decodedData.Text = "";
            acceptanceCriteria.Text = "";
            parsingGrade.Text = "";
            acceptanceCriteria.Background = Brushes.White;
            // Undoes the doubling applied for a FAIL result, so a later run starts from the
            // smaller size.
            if (acceptanceCriteria.FontSize > 12) {
                acceptanceCriteria.FontSize /= 2;
            }

        }

        private bool IsLaserActive()
        {
            return zendaNor.ActiveRemoteType == TruCheckUSB.TruCheckRemote.RemoteType.Laser;
        }

        private void UpdateToolbarAndMenus()
        {
            // For laser only the context changes, to 2D, overriding what ShowDialog derived from
            // decodeType. Otherwise the image toggles mirror lastImage and the button images are
            // set.
            if (zendaNor.ActiveRemoteType == TruCheckUSB.TruCheckRemote.RemoteType.Laser)
            {
                settings.activeContext = SystemSettings.ContextType.Context2D;
            }
            else
            {
                sepGridImage.Visibility = Visibility.Visible;
                toolBarBtn3.IsChecked = false;
                toolBarBtn4.IsChecked = false;
                toolBarBtn5.IsChecked = (lastImage == ImageType.Original);
                toolBarBtn6.IsChecked = (lastImage == ImageType.BW);
                toolBarBtn7.IsChecked = (lastImage == ImageType.Blurred);

                toolBarBtn3.NormalImage = "Resources/tbEnlarge_off.png";
                toolBarBtn3.PressedImage = "Resources/tbEnlarge.png";
                toolBarBtn4.NormalImage = "Resources/tbGrid_off.png";
                toolBarBtn4.PressedImage = "Resources/tbGrid.png";
                toolBarBtn5.NormalImage = "Resources/tbOriginal_off.png";
                toolBarBtn5.PressedImage = "Resources/tbOriginal.png";
                toolBarBtn6.NormalImage = "Resources/tbBW_off.png";
                toolBarBtn6.PressedImage = "Resources/tbBW.png";
                toolBarBtn7.NormalImage = "Resources/tbBlur_off.png";
                toolBarBtn7.PressedImage = "Resources/tbBlur.png";
            }

        }

        /// <summary>
        /// Clears and resets the toolbar first, then decides each label's visibility and text from
        /// settings. Parsing grade and data format start hidden and are revealed only by the GS1 or
        /// MIL-130 format cases below.
        /// </summary>
        private void UpdateFormBasedOnSettings()
        {
            ResetFields();
            UpdateToolbarAndMenus();

            parsingGrade.Visibility = System.Windows.Visibility.Hidden;
            lblDataFormat.Visibility = System.Windows.Visibility.Hidden;
            // Check if using ACCEPTANCE CRITERIA BASED ON MILSTD-130 or GS1
            if (settings.printMil130Grade || settings.uccMode == 2 || settings.uccMode == 3 || settings.uccMode == 4 || !settings.passGrade.Equals("Don't Check"))
            {
                lblAcceptance.Visibility = System.Windows.Visibility.Visible;
                acceptanceCriteria.Visibility = System.Windows.Visibility.Visible;
                // Showing the acceptance row pushes the decoded data down: its top margin becomes
                // 96 instead of the 22 used when the row is hidden.
                if (!isMilTextVisible)
                {
                    isMilTextVisible = true;
                    decodedData.Margin = new Thickness(4, 96, 4, 8);
                    lblDecodedData.Margin = new Thickness(4, 76, 4, 0);
                }

                // Milspec label changes text based on Mil130 revision used
                if (settings.uccMode == 2 || settings.uccMode == 4 || settings.uccMode == 3) {
                    lblAcceptance.Content = "GS1 Acceptance Criteria";
                    lblDataFormat.Content = "GS1 Format Grade";
                    lblDataFormat.Visibility = System.Windows.Visibility.Visible;
                    parsingGrade.Visibility = System.Windows.Visibility.Visible;
                }
                else if (settings.printMil130Grade) {
                    // A lastMilSpec outside these five leaves both labels with whatever content
                    // they already had.
                    if (settings.lastMilSpec == MilStandardSpec.MilSpecL) {
                        lblDataFormat.Content = "MIL-130L Format Grade";
                        lblAcceptance.Content = "MIL-130L Acceptance Criteria";
                    } else if (settings.lastMilSpec == MilStandardSpec.MilSpecLChange1) {
                        lblDataFormat.Content = "MIL-130L (Change 1) Format Grade";
                        lblAcceptance.Content = "MIL-130L (Change 1) Acceptance Criteria";
                    } else if (settings.lastMilSpec == MilStandardSpec.MilSpecM) {
                        lblDataFormat.Content = "MIL-130M Format Grade";
                        lblAcceptance.Content = "MIL-130M Acceptance Criteria";
                    } else if (settings.lastMilSpec == MilStandardSpec.MilSpecMChange1) {
                        lblDataFormat.Content = "MIL-130M (Change 1) Format Grade";
                        lblAcceptance.Content = "MIL-130M (Change 1) Acceptance Criteria";
                    } else if (settings.lastMilSpec == MilStandardSpec.MilSpecN) {
                        lblDataFormat.Content = "MIL-130N Format Grade";
                        lblAcceptance.Content = "MIL-130N Acceptance Criteria";
                    }

                    // The MIL-130 format grade is shown only when its format check is enabled.
                    if (settings.enableMil130FormatCheck) {
                        parsingGrade.Visibility = System.Windows.Visibility.Visible;                                            
                        lblDataFormat.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else {
                    lblAcceptance.Content = "Acceptance Criteria";
                }
            }
            else
            {
                // otherwise turn off the milspec label
                if (isMilTextVisible)
                {
                    isMilTextVisible = false;
                    decodedData.Margin = new Thickness(4, 22, 4, 8);
                    lblDecodedData.Margin = new Thickness(4, 2, 4, 0);
                }
                lblAcceptance.Visibility = System.Windows.Visibility.Hidden;
                acceptanceCriteria.Visibility = System.Windows.Visibility.Hidden;
            }

            // check if we should print ISO16022 data based on settings
            lblISO16022.Visibility = (settings.printAim) ? Visibility.Visible : Visibility.Collapsed;
            iso16022Grade.Visibility = lblISO16022.Visibility;

            // check if we should print AS9132 data based on settings
            lblAS9132.Visibility = (settings.printAs9132) ? Visibility.Visible : Visibility.Collapsed;
            as9132Grade.Visibility = lblAS9132.Visibility;

            // check if we should print ISO15415/29158 data based on settings
            if (settings.printAve || settings.enableDpmGrade) {

                if (settings.verifyDmx || settings.verifyQr || settings.verifyAztec || settings.verifyMaxi || settings.verifyPn) {
                    if (settings.enableDpmGrade && !settings.printAve) {
                        lblISO15415.Content = "Overall ISO29158 Grade";
                    } else if (settings.printAve && !settings.enableDpmGrade) {
                        lblISO15415.Content = "Overall ISO15415 Grade";
                    } else {
                        lblISO15415.Content = "Overall Grade";
                    }
                } else {
                    lblISO15415.Content = "Overall Symbol Grade";
                }

                lblISO15415.Visibility = Visibility.Visible;
                isoGrade.Visibility = Visibility.Visible;
            } else {
                lblISO15415.Visibility = Visibility.Collapsed;
                isoGrade.Visibility = Visibility.Collapsed;
            }

            // Any enabled 2D symbology shows the histogram tab instead of the SRP tab; with none
            // enabled the SRP tab is shown.
            if (settings.verifyDmx || settings.verifyQr || settings.verifyAztec || settings.verifyMaxi || settings.verifyPn) {
                tabSRP.Visibility = System.Windows.Visibility.Collapsed;
                tabHistogram.Visibility = System.Windows.Visibility.Visible;
            } else {
                tabHistogram.Visibility = System.Windows.Visibility.Collapsed;
                tabSRP.Visibility = System.Windows.Visibility.Visible;
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            // Subscribed here and removed in Window_Closing. Removal matches on target and method,
            // so the new delegate instance built there removes this one.
            zendaNor.SwitchToMainTabEvent += new SwitchToMainTabHandler(zendaNor_SwitchToMainTabEvent);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {            
            zendaNor.SwitchToMainTabEvent -= new SwitchToMainTabHandler(zendaNor_SwitchToMainTabEvent);

            // The SRP and modulation controls belong to zendaNor, and an element can have
            // only one parent. Releasing them here lets another window host them.
            tabSRP.Content = null;
            modulationContentControl.Content = null;

            // The canvas is cleared before the control leaves this grid, so it can be added to
            // another window's grid later.
            if (this.controlGrid.Children.Contains(this.zendaNor))
            {
                zendaNor.ClearGridCanvas();
                this.controlGrid.Children.Remove(this.zendaNor);
            }
        }

        private void ToolBarBtn_Click(object sender, RoutedEventArgs e)
        {
            // In laser mode the image toolbar is collapsed and clicks do nothing.
            if (IsLaserActive())
            {
                return;
            }
            // The sender is expected to be an ImageButton. ButtonIndex 2 toggles enlarge, 3
            // toggles the grid, and 4 to 6 select the Original, BW or Blurred image.
            ImageButton btn = sender as ImageButton;
            switch (btn.ButtonIndex) {
                case 2:
                    enlarge = !enlarge;
                    zendaNor.ShowDiagnosticImage(lastImage, enlarge, isGridEnabled ? showGrid : (byte)0x0, symbolID);
                    break;
                case 3:
                    // Without DMX, QR, Aztec or Maxi verification the grid is forced off and no
                    // redraw happens.
                    if (!settings.verifyAztec && !settings.verifyDmx && !settings.verifyMaxi && !settings.verifyQr) {
                        toolBarBtn4.IsChecked = false;
                        isGridEnabled = false;
                        break;
                    }
                    if (isGridEnabled) {
                        toolBarBtn4.IsChecked = false;
                        isGridEnabled = false;
                        zendaNor.ShowDiagnosticImage(lastImage, enlarge, 0x0, symbolID);
                    } else {
                        toolBarBtn4.IsChecked = true;
                        isGridEnabled = true;
                        zendaNor.ShowDiagnosticImage(lastImage, enlarge, showGrid, symbolID);
                    }
                    break;
                case 4:
                    // Cases 4 to 6 act as a radio group: the chosen button is checked, the image
                    // redraws with the current grid state, and the other two are unchecked.
                    toolBarBtn5.IsChecked = true;
                    if (toolBarBtn5.IsChecked) {
                        lastImage = ImageType.Original;
                        if (isGridEnabled) {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, showGrid, symbolID);
                        } else {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, 0x0, symbolID);
                        }
                        toolBarBtn6.IsChecked = false;
                        toolBarBtn7.IsChecked = false;
                    }
                    break;
                case 5:
                    toolBarBtn6.IsChecked = true;
                    if (toolBarBtn6.IsChecked) {
                        lastImage = ImageType.BW;
                        if (isGridEnabled) {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, showGrid, symbolID);
                        } else {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, 0x0, symbolID);
                        }
                        toolBarBtn5.IsChecked = false;
                        toolBarBtn7.IsChecked = false;
                    }
                    break;
                case 6:
                    toolBarBtn7.IsChecked = true;
                    if (toolBarBtn7.IsChecked) {
                        lastImage = ImageType.Blurred;
                        if (isGridEnabled) {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, showGrid, symbolID);
                        } else {
                            zendaNor.ShowDiagnosticImage(lastImage, enlarge, 0x0, symbolID);
                        }
                        toolBarBtn5.IsChecked = false;
                        toolBarBtn6.IsChecked = false;
                    }
                    break;
            }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged bubbles up from nested selectors, so only changes raised by the
            // main tab control are handled.
            if (e.OriginalSource == tabCtrlMain) {
                // Leaving the histogram tab drops any minimum window size back to 0.
                if (tabCtrlMain.SelectedItem != tabHistogram) {
                    MinHeight = 0;
                    MinWidth = 0;
                }

                if (tabCtrlMain.SelectedItem == tabHistogram) {
                    // CalculateAreaHistogram fills the control by ref and returns whether there is
                    // data. The redraw is queued on the dispatcher, so it runs after the layout
                    // update rather than inside this handler.
                    if (tabHistogram.IsVisible && zendaNor.CalculateAreaHistogram(ref histogramControl) ) {
                        histogramControl.calculateHistogramData();
                        histogramControl.UpdateLayout();
                        histogramControl.isDirty = true;
                        histogramControl.Dispatcher.BeginInvoke(new TruCheckHistogramControl.updateHistogramDelegate(histogramControl.redrawHistogramChart), null);
                    }
                }
                else if (tabCtrlMain.SelectedItem == tabSRP) {
                    // The SRP control is set up only once per window, with this symbol's original
                    // image and an empty Int32Rect. Window_Closing sets Content back to null so
                    // the next window sets it up again.
                    if (tabSRP.Content == null) {
                        zendaNor.SRPControl.AreaLeft = AreaInfo.Left;
                        zendaNor.SRPControl.AreaWidth = AreaInfo.Width;
                        zendaNor.SRPControl.SetupForArea(symbolID, ImageHelper.ConvertBitmapToBitmapSource(zendaNor.GetDiagnosticImage(ImageType.Original, symbolID)), new System.Windows.Int32Rect(), zendaNor.InMultiMode);
                        tabSRP.Content = zendaNor.SRPControl;
                    }
                } else if (tabCtrlMain.SelectedItem == tabAdvancedDetail ) {
                    // The modulation grid is attached and filled for this symbol only the first
                    // time the advanced tab opens in this window.
                    if (modulationContentControl.Content == null) {
                        modulationContentControl.Content = zendaNor.ModulationGridControl;
                        zendaNor.ModulationGridControl.UpdateModulationGrid(symbolID);
                    }                    
                }
            }
        }

        private void toolBarSplitBtns_DropDownMenuClick(object sender, RoutedEventArgs e)
        {
            // Only ButtonIndex 3, the grid split button, has a drop-down. It opens the grid-mode
            // menu below that button, or closes it if it is already open, and only when the grid
            // toggle is on and drop-down is allowed.
            var controlSender = sender as TruCheckUSB.SplitButton;

            switch (controlSender.ButtonIndex)
            {
                case 0:
                case 1:
                case 2:
                    break;
                case 3:
                    if (toolBarBtn4.IsChecked == true && toolBarBtn4.AllowDropDown == true)
                    {
                        gridModesContextMenu.IsEnabled = true;
                        gridModesContextMenu.PlacementTarget = toolBarBtn4;
                        gridModesContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                        gridModesContextMenu.IsOpen = !gridModesContextMenu.IsOpen;
                        // The error-grid-assisted item is offered only when AS9132 printing is
                        // enabled.
                        menuItem5.Visibility = settings.printAs9132 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        gridModesContextMenu.IsEnabled = false;
                        gridModesContextMenu.IsOpen = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// menuItem2 and menuItem3 are kept mutually exclusive. showGrid is then rebuilt from all
        /// five items: for example, items 1 and 3 give LW0 | LW2.
        /// </summary>
        private void GridMenuOptionChanged(object sender, RoutedEventArgs e)
        {
            if (sender == menuItem2)
            {
                if (menuItem2.IsChecked)
                {
                    menuItem3.IsChecked = false;
                }
            }
            else if (sender == menuItem3)
            {
                if (menuItem3.IsChecked)
                {
                    menuItem2.IsChecked = false;
                }
            }

            showGrid = 0;

            if (menuItem1.IsChecked)
            {
                showGrid |= ScaledImage.ShowLW0Grid;
            }
            if (menuItem2.IsChecked)
            {
                showGrid |= ScaledImage.ShowLW1Grid;
            }
            if (menuItem3.IsChecked)
            {
                showGrid |= ScaledImage.ShowLW2Grid;
            }
            if (menuItem4.IsChecked)
            {
                showGrid |= ScaledImage.ShowErrorGridFull;
            }
            if (menuItem5.IsChecked)
            {
                showGrid |= ScaledImage.ShowErrorGridAssisted;
            }
            // Stores the flags on zendaNor and redraws only the grid overlay, at the offsets
            // zendaNor saved, without reloading the image.
            zendaNor.savedWhichGrid = showGrid;
            zendaNor.ReDrawScaledGridsSeparately(zendaNor.savedPreviousOffsetX, zendaNor.savedPreviousOffsetY);
        }

        /// <summary>
        /// Sets showGrid to a fixed code from the first combination that matches, so items 1 and 2
        /// together take precedence over items 1 and 3. It does not redraw.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (menuItem1.IsChecked && menuItem2.IsChecked)
            {
                showGrid = 0x01;
            }
            else if (menuItem1.IsChecked && menuItem3.IsChecked)
            {
                showGrid = 0x02;
            }
            else if (menuItem1.IsChecked && menuItem4.IsChecked)
            {
                showGrid = 0x05;
            }
            else if (menuItem1.IsChecked)
            {
                showGrid = 0x03;
            }
            else if (menuItem3.IsChecked)
            {
                showGrid = 0x04;
            }
            else if (menuItem4.IsChecked)
            {
                showGrid = 0x06;
            }
            else if (menuItem5.IsChecked)
            {
                showGrid = 0x07;
            }
            else if (!menuItem1.IsChecked && !menuItem2.IsChecked && !menuItem3.IsChecked && !menuItem4.IsChecked && !menuItem5.IsChecked)
            {
                showGrid = 0x00;
            }
        }

        /// <summary>
        /// Keeps menuItem5's visibility in line with the AS9132 setting, then reads the grid toggle
        /// and redraws the current image with showGrid or with no grid.
        /// </summary>
        private void toolBarSplitBtns_MainButtonClick(object sender, RoutedEventArgs e)
        {
            if (settings.printAs9132)
            {
                menuItem5.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                menuItem5.Visibility = System.Windows.Visibility.Collapsed;
            }

            isGridEnabled = toolBarBtn4.IsChecked;
            if (isGridEnabled)
            {
                zendaNor.ShowDiagnosticImage(lastImage, enlarge, showGrid, symbolID);
            }
            else
            {
                zendaNor.ShowDiagnosticImage(lastImage, enlarge, 0x0, symbolID);
            }
        }

        /// <summary>
        /// Raised by zendaNor; brings the main results tab to the front.
        /// </summary>
        private void zendaNor_SwitchToMainTabEvent()
        {
            tabCtrlMain.SelectedItem = tabMain;
        }
	}
}
