/*
 * Loads a SystemSettings object into the controls of a modal settings window, keeps dependent
 * controls consistent while the user edits, and writes the controls back into the same object on
 * save. A caller picks a ShowDialog overload, which decides whether the symbol section, the global
 * section or both can be edited, and whether laser spot sizes replace the 1D aperture list.
 * Window_Loaded binds each size combo to its own Apertures object, fills every control through
 * UpdateFormBasedOnSettings and only then clears disableEvents, the flag that mutes most change
 * handlers. save_Click validates, rereads the controls section by section and closes with
 * DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using ComboBox = System.Windows.Controls.ComboBox;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    ///
    public partial class Settings : Window
    {
        public string ApertureDM { get; set; }
        public string ApertureQR { get; set; }
        public string ApertureAZ { get; set; }
        public string ApertureMC { get; set; }

        /// <summary>
        /// Lower-case marker searched for in the lower-cased txtImgAper. When a per-symbology
        /// aperture is still -1, a match seeds it with 2048, the same code save_Click stores when
        /// the second apertureValues entry is chosen.
        /// </summary>
        private static string _autoaperture = "auto aperture";

        /// <summary>
        /// Set by the three-argument ShowDialog. When true, the 2D tab is removed, the spot size
        /// list replaces the 1D aperture combo, and save_Click reads spotSize instead of
        /// aperture1D.
        /// </summary>
        private bool isLaserActive;
        /// <summary>
        /// Gate for the change handlers. While it is true, most CheckedChanged handlers return at
        /// once and the EventGate handlers mark focus and mouse events as handled. It is true from
        /// construction until the end of Window_Loaded. It is set again from the start of the save
        /// pass until the dialog closes or an early return clears it. xDimOptions_IsEnabledChanged
        /// also raises it for a moment.
        /// </summary>
        private bool disableEvents;
        /// <summary>
        /// Together with editSymbolOptions, selects which half of the form is read and written. The
        /// constructor sets both flags. Each two-argument ShowDialog overload keeps only one of
        /// them, and Window_Loaded then hides the other section and shrinks the window by its
        /// rendered height.
        /// </summary>
        private bool editGlobalOptions;
        private bool editSymbolOptions;
        /// <summary>
        /// Passed to the UserInformation dialog; after that dialog closes, its UserName is copied
        /// into currUserName. The symbol-only overload stores null here.
        /// </summary>
        private UserInfo userinfo;
        /// <summary>
        /// Taken from the ApertureValues window resource and added, in order, to the four 2D
        /// aperture combos. Index 0 is the item the load code selects for aperture code 0, and
        /// index 1 is the item it selects for 2048. SanitizeApertureText and save_Click test
        /// entered text against these same two entries.
        /// </summary>
        private string[] apertureValues;
        /// <summary>
        /// The settings object that is shown and edited. The load pass already writes some
        /// normalised values into it. save_Click writes section by section, so an early return from
        /// the save pass leaves the fields written before that point with their new values.
        /// </summary>
        private SystemSettings currentSystemSetup;
        /// <summary>
        /// Stored X dimension limits in tenths of a mil, kept at load time.
        /// xDimOptions_IsEnabledChanged rebuilds the combo text from them when the X dimension
        /// group is enabled again, with 0 meaning the default item.
        /// </summary>
        private int tempXDimMin;
        private int tempXDimMax;
        public bool _doNotSave = false;

        /// <summary>
        /// One Apertures object for each editable size combo, set as that combo's DataContext in
        /// Window_Loaded. save_Click checks isValid on each of them except _aperturesSpotSize
        /// before writing anything. comboBox_LostKeyboardFocus shows each object's Error at most
        /// once, tracked through shownError.
        /// </summary>
        private Apertures _apertures = new Apertures();
        private Apertures _aperturesQR = new Apertures();
        private Apertures _aperturesAZ = new Apertures();
        private Apertures _aperturesMaxi = new Apertures();
        private Apertures _aperturesDimMin = new Apertures();
        private Apertures _aperturesDimMax = new Apertures();
        private Apertures _apertures1D = new Apertures();
        private Apertures _aperturesSpotSize = new Apertures();
        /// <summary>
        /// Invariant format, used for values kept as plain integer strings: scan count, wavelength
        /// and the sanitised aperture codes. cfi, below, is the current culture and is used for the
        /// mil values the user sees and types.
        /// </summary>
        private readonly NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
        private readonly NumberFormatInfo cfi = NumberFormatInfo.CurrentInfo;

        /// <summary>
        /// Default minimum X dimension label, built with the current culture's decimal separator so
        /// it reads 7.5 mil or 7,5 mil. convertXdim turns either form back into 75.
        /// </summary>
        private readonly string _xdimdefault = 7 + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "5 mil";

        /// <summary>
        /// Runs once the window has loaded, after ShowDialog has stored the settings and flags. It
        /// fills the aperture lists, gives every size combo a current-culture Apertures DataContext
        /// and populates all controls. disableEvents is cleared only afterwards, so the selection
        /// changes made while filling do not run the handlers. It then shrinks the window by the
        /// height of any hidden section and clamps the size to the desktop work area.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            apertureValues = Resources["ApertureValues"] as string[];
            // Raised again here so the Items.Add calls and the selections made in
            // UpdateFormBasedOnSettings cannot trigger handler logic partway through loading.
            disableEvents = true;
            for (int i = 0; i < apertureValues.Length; i++)
            {
                apertureDM.Items.Add(apertureValues[i]);
                apertureQR.Items.Add(apertureValues[i]);
                apertureAZ.Items.Add(apertureValues[i]);
                apertureMC.Items.Add(apertureValues[i]);
            }
            // aperture1D is visible only when no laser is active, because ShowDialog hides it in
            // laser mode. Only then is the auto item's caption replaced with the localized text.
            if (aperture1D.Visibility == Visibility.Visible)
            {
                cbItemAutoApr.Content = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
            }

            // Each Apertures object receives the thread's current culture, the same culture cfi
            // formats with. The "x mil" labels written into the combos therefore use a separator
            // the bound objects expect.
            _apertures1D.cultureInfo = Thread.CurrentThread.CurrentCulture;
            aperture1D.DataContext = _apertures1D;

            _apertures.cultureInfo = Thread.CurrentThread.CurrentCulture;
            _aperturesAZ.cultureInfo = Thread.CurrentThread.CurrentCulture;
            _aperturesMaxi.cultureInfo = Thread.CurrentThread.CurrentCulture;
            _aperturesQR.cultureInfo = Thread.CurrentThread.CurrentCulture;
            _aperturesDimMax.cultureInfo = Thread.CurrentThread.CurrentCulture;
            _aperturesDimMin.cultureInfo = Thread.CurrentThread.CurrentCulture;

            _aperturesSpotSize.cultureInfo = Thread.CurrentThread.CurrentCulture;
            spotSize.DataContext = _aperturesSpotSize;

            apertureDM.DataContext = _apertures;
            apertureAZ.DataContext = _aperturesAZ;
            apertureMC.DataContext = _aperturesMaxi;
            apertureQR.DataContext = _aperturesQR;

            xDimMax.DataContext = _aperturesDimMax;
            xDimMin.DataContext = _aperturesDimMin;

            // Must run before disableEvents is cleared; otherwise every IsChecked assignment
            // inside it would fire the matching handler, and those handlers can open message
            // boxes.
            UpdateFormBasedOnSettings();

            IsEnabled = true;
            disableEvents = false;

            // RenderSize is read here, after layout, so the height removed is the section's actual
            // rendered height. Visibility.Hidden keeps the layout slot, which is why Height is
            // reduced by hand.
            if (editGlobalOptions && !editSymbolOptions)
            {
                Height = Height - tabControl.RenderSize.Height;
                tabControl.Visibility = Visibility.Hidden;
            }
            else if (!editGlobalOptions && editSymbolOptions)
            {
                Height = Height - globalOptions.RenderSize.Height;
                globalOptions.Visibility = Visibility.Hidden;
            }

            {
                // Builds a System.Drawing.Rectangle from the WPF work area in device-independent
                // units, truncated to int. The window is then clamped to it, so a tall settings
                // window still fits a small desktop.
                var workingArea = System.Windows.SystemParameters.WorkArea;
                {
                    var screen = new System.Drawing.Rectangle((int)workingArea.Location.X,
                        (int)SystemParameters.WorkArea.Location.Y, (int)SystemParameters.WorkArea.Size.Width,
                        (int)SystemParameters.WorkArea.Size.Height);
                    if (screen.Width < Width)
                    {
                        Width = screen.Width;
                    }

                    if (screen.Height < Height)
                    {
                        Height = screen.Height;
                    }
                }
            }
        }

        /// <summary>
        /// Both sections start editable. disableEvents is set before InitializeComponent, so the
        /// Checked events raised while XAML values are applied return early in the guarded
        /// handlers.
        /// </summary>
        public Settings()
        {
            disableEvents = true;
            editGlobalOptions = true;
            editSymbolOptions = true;
            InitializeComponent();
        }

        /// <summary>
        /// Symbol-only entry: the global options are hidden, no user info is passed, and the laser
        /// path is off.
        /// </summary>
        public bool? ShowDialog(SystemSettings settings)
        {
            editSymbolOptions = true;
            editGlobalOptions = false;
            return ShowDialog(null, settings, false);
        }

        /// <summary>
        /// Global-only entry: only report, output, printing and user options are editable, and the
        /// symbol tab control is hidden on load.
        /// </summary>
        public bool? ShowDialog(UserInfo userInfo, SystemSettings settings)
        {
            editSymbolOptions = false;
            editGlobalOptions = true;
            return ShowDialog(userInfo, settings, false);
        }

        /// <summary>
        /// Stores the inputs and adjusts the controls that depend on hardware before the base
        /// ShowDialog loads the window. When this overload is called directly, both edit flags keep
        /// the constructor's true, and in that case the summary report controls start disabled. In
        /// laser mode, the 2D tab is removed and spot size items are shown according to
        /// laserSpotWidth.
        /// </summary>
        public bool? ShowDialog(UserInfo userInfo, SystemSettings settings, bool laserActive)
        {
            userinfo = userInfo;
            isLaserActive = laserActive;
            currentSystemSetup = settings;

            // The 1D aperture help tooltip stays open for 30000 ms, that is 30 seconds, instead of
            // the default duration.
            ToolTipService.SetShowDuration(apertureHelp1D, 30000);

            if (editGlobalOptions && editSymbolOptions)
            {
                saveSummaryReport.IsEnabled = false;
                summaryReportPath.IsEnabled = false;
                summaryAppendPath.IsEnabled = false;
                summaryAppendReport.IsEnabled = false;
                autoPrintSummaryReport.IsEnabled = false;
                summaryReportPathBrowse.IsEnabled = false;
                summaryAppendPathBrowse.IsEnabled = false;
            }

            // Laser emulation can be chosen only when the settings allow it and no real laser is
            // active.
            if (!currentSystemSetup.allowLaserEmulation || isLaserActive)
            {
                cbLaserEmulationMode.IsEnabled = false;
                cbLaserEmulationMode.SelectedIndex = 0;
            }
            else
            {
                cbLaserEmulationMode.IsEnabled = true;
            }

            // Replaces the XAML caption of the 7.5 mil item with the culture-specific label, so it
            // matches what convertXdim and the aimDpm and dotPeen handlers write.
            xDimMin75.Content = _xdimdefault;

            if (isLaserActive)
            {
                twoDimTab.IsEnabled = false;
                // Removing the tab, not just disabling it, means tabControl.SelectedItem can never
                // be twoDimTab. save_Click therefore always ends in the 1D context in laser mode.
                tabControl.Items.Remove(twoDimTab);
                aperture1DLabel.Visibility = Visibility.Hidden;
                aperture1D.Visibility = Visibility.Hidden;
                apertureHelp1D.Visibility = Visibility.Hidden;
                spotSizeLabel.Visibility = Visibility.Visible;
                spotSize.Visibility = Visibility.Visible;

                spotSizeLabel.IsEnabled = true;
                wavelengthLabel.IsEnabled = true;
                wavelength.IsEnabled = true;
                wavelength.IsReadOnly = true;
                wavelength.Background = Brushes.White;
                linearAutoDetect.IsEnabled = true;
                LegacyRSSLguardBarCheckingFull.IsEnabled = true;
                ladderOrientation.IsEnabled = false;
                symbolImage1D.IsEnabled = false;

                // With emulation allowed, the native item equal to laserSpotWidth is shown, and
                // every larger size is shown as an emulated item. Example: width 5 shows spot5,
                // spot6emulated, spot10emulated and spot20emulated, and hides spot6. spot6 is the
                // one item this code hides rather than shows.
                if (currentSystemSetup.allow_emulated_aperture)
                {
                    if (currentSystemSetup.laserSpotWidth < 3)
                    {
                        spot3emulated.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth == 3)
                    {
                        spot3.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth < 5)
                    {
                        spot5emulated.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth == 5)
                    {
                        spot5.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth < 6)
                    {
                        spot6emulated.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth != 6)
                    {
                        spot6.Visibility = Visibility.Hidden;
                    }

                    if (currentSystemSetup.laserSpotWidth < 10)
                    {
                        spot10emulated.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth == 10)
                    {
                        spot10.Visibility = Visibility.Visible;
                    }

                    // A spot width of 3 gets no emulated 20 item, although it gets emulated 5, 6
                    // and 10 items.
                    if (currentSystemSetup.laserSpotWidth < 20 && currentSystemSetup.laserSpotWidth != 3)
                    {
                        spot20emulated.Visibility = Visibility.Visible;
                    }

                    if (currentSystemSetup.laserSpotWidth == 20)
                    {
                        spot20.Visibility = Visibility.Visible;
                    }

                    // Auto aperture is offered only for spot widths 3, 6 and 10. Any other width
                    // hides it, whatever spotSize holds.
                    if ((currentSystemSetup.laserSpotWidth == 3) || (currentSystemSetup.laserSpotWidth == 6) || (currentSystemSetup.laserSpotWidth == 10))
                    {
                        autoAperture.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        autoAperture.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // Without emulation, only the native item is shown and preselected. Width 4
                    // has no item, so nothing is selected. Width 6 keeps spot6 visible but leaves
                    // it unselected here; UpdateFormBasedOnSettings selects it later from
                    // spotSize.
                    autoAperture.Visibility = Visibility.Hidden;
                    switch (currentSystemSetup.laserSpotWidth)
                    {
                        case 3:
                            spot3.Visibility = Visibility.Visible;
                            spot3.IsSelected = true;
                            break;
                        case 5:
                            spot5.Visibility = Visibility.Visible;
                            spot5.IsSelected = true;
                            break;
                        case 10:
                            spot10.Visibility = Visibility.Visible;
                            spot10.IsSelected = true;
                            break;
                        case 20:
                            spot20.Visibility = Visibility.Visible;
                            spot20.IsSelected = true;
                            break;
                        case 4:
                            //This is a special case where we dont have the aperture.
                            break;
                    }

                    if (currentSystemSetup.laserSpotWidth != 6)
                    {
                        spot6.Visibility = Visibility.Hidden;
                    }

                    cbMirrorMode.IsChecked = settings.mirrorMode;
                }
            }

            // The base ShowDialog blocks until the window closes, and Window_Loaded runs inside
            // it. The result is true only when save_Click reaches DialogResult = true.
            return ShowDialog();
        }

        /// <summary>
        /// Collapses a three-state IsChecked to bool. Indeterminate (null) counts as unchecked, so
        /// every test in this class treats a third state as off.
        /// </summary>
        private static bool GetResult(bool? value)
        {
            if (!value.HasValue)
            {
                return false;
            }

            return value.Value;
        }

        /// <summary>
        /// Applies all the dependency rules in one pass, at the end of loading and at the start of
        /// saving. Each block runs only for the section being edited. Unlike most individual
        /// handlers, it also sets checked states, so it can override stored values. The order
        /// matters: later rules read checkboxes that earlier rules have just changed.
        /// </summary>
        private void MakeSettingsConsistent()
        {
            if (editSymbolOptions)
            {
                // handle dependent 2D settings
                as9132Options.IsEnabled = GetResult(dataMatrix.IsChecked);
                iso16022Options.IsEnabled = GetResult(dataMatrix.IsChecked);

                // GS1 for 2D is available only while at least one of dataMatrix, aztec or qr is
                // checked. With all three off, GS1 is both cleared and disabled.
                if (!GetResult(dataMatrix.IsChecked) && !GetResult(aztec.IsChecked) && !GetResult(qr.IsChecked))
                    use2DGs1.IsChecked = use2DGs1.IsEnabled = false;
                else
                    use2DGs1.IsEnabled = true;

                gs1Auto2D.IsEnabled = GetResult(use2DGs1.IsChecked);
                gs1Always2D.IsEnabled = GetResult(use2DGs1.IsChecked);

                // gs1Auto2D stays checked once checked. It is also turned on when GS1 is in use
                // and gs1Always2D is not, so with GS1 on at least one of the two modes is marked.
                gs1Auto2D.IsChecked = (GetResult(gs1Auto2D.IsChecked) || GetResult(use2DGs1.IsChecked) && !GetResult(gs1Always2D.IsChecked));


                // GS1 in use forces the GS1 format check on and locks it, and disables the ISO
                // 15434 option without changing its checked state. At least one 15434 mode stays
                // marked.
                if (GetResult(use2DGs1.IsChecked))
                {
                    gs1FormatCheck2D.IsChecked = true;
                    gs1FormatCheck2D.IsEnabled = false;
                    iso15434_2D.IsEnabled = false;
                    iso15434Auto2D.IsEnabled = iso15434_2D.IsEnabled;
                    iso15434Always2D.IsEnabled = iso15434_2D.IsEnabled;
                    if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                        iso15434Auto2D.IsChecked = true;
                }

                // HIBC clears and locks both format checks, GS1 and ISO 15434.
                if (GetResult(hibc2D.IsChecked))
                {
                    gs1FormatCheck2D.IsChecked = false;
                    gs1FormatCheck2D.IsEnabled = false;
                    iso15434_2D.IsChecked = false;
                    iso15434_2D.IsEnabled = false;
                    iso15434Auto2D.IsEnabled = iso15434_2D.IsEnabled;
                    iso15434Always2D.IsEnabled = iso15434_2D.IsEnabled;
                    if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                        iso15434Auto2D.IsChecked = true;
                }

                // The 2D pass grade applies only when none of GS1, MIL-130 or HIBC is active. This
                // runs before GS1 is cleared a few steps later, so it sees the GS1 state as it was
                // on entry.
                usePassGrade2D.IsChecked = !GetResult(use2DGs1.IsChecked) && !GetResult(mil130Std.IsChecked) && !GetResult(hibc2D.IsChecked);

                // useMilStd clears and locks both format checks, as HIBC does.
                if (GetResult(useMilStd.IsChecked))
                {
                    gs1FormatCheck2D.IsChecked = false;
                    gs1FormatCheck2D.IsEnabled = false;
                    iso15434_2D.IsChecked = false;
                    iso15434_2D.IsEnabled = false;
                    iso15434Auto2D.IsEnabled = iso15434_2D.IsEnabled;
                    iso15434Always2D.IsEnabled = iso15434_2D.IsEnabled;
                    if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                        iso15434Auto2D.IsChecked = true;
                }
                // GS1 is dropped whenever useMilStd or HIBC is checked, so GS1 gives way when they
                // conflict.
                use2DGs1.IsChecked = GetResult(use2DGs1.IsChecked) && !GetResult(useMilStd.IsChecked) && !GetResult(hibc2D.IsChecked);
                // The MIL-130 sub-controls follow useMilStd, both enabled and checked, so
                // unchecking useMilStd also clears mil130Std and uidFormat.
                mil130Std.IsEnabled = GetResult(useMilStd.IsChecked);
                milLetter.IsEnabled = GetResult(useMilStd.IsChecked);
                uidFormat.IsEnabled = GetResult(useMilStd.IsChecked);
                mil130Std.IsChecked = GetResult(useMilStd.IsChecked);
                uidFormat.IsChecked = GetResult(useMilStd.IsChecked);
                // Each MIL-130 letter keeps a different set of grading standards. L keeps only
                // iso16022 and as9132, and turns iso16022 on if neither is on. L-ch 1 and M keep
                // iso15415 and as9132 and clear aimDpm and dotPeen. M-ch 1, N and N-ch 1 also
                // allow aimDpm and clear iso16022. An empty or None letter becomes N first.
                if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
                {
                    if (milLetter.Text == "None" || milLetter.Text == "")
                        milLetter.Text = "N";

                    if (milLetter.Text == "L")
                    {
                        iso15415.IsChecked = false;
                        aimDpm.IsChecked = false;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso16022.IsChecked))
                            iso16022.IsChecked = true;
                    }
                    else if (milLetter.Text == "L-ch 1")
                    {
                        iso16022.IsChecked = false;
                        aimDpm.IsChecked = false;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "M")
                    {
                        iso16022.IsChecked = false;
                        aimDpm.IsChecked = false;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "M-ch 1")
                    {
                        iso16022.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "N" || milLetter.Text == "N-ch 1")
                    {
                        iso16022.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                            iso15415.IsChecked = true;
                    }
                }

                // With the pass grade off, the combo shows the localized N/A text. save_Click
                // compares against the same resource to store Don't Check.
                if (!GetResult(usePassGrade2D.IsChecked))
                {
                    passGrade2D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
                }

                passGrade2D.IsEnabled = GetResult(usePassGrade2D.IsChecked);

                // When averaging is on, index 6 of the angle list is not kept and falls back to
                // index 0.
                if (GetResult(useAvgAngles.IsChecked) && angle.SelectedIndex == 6)
                {
                    angle.SelectedIndex = 0;
                }

                // X dimension limits are editable only with aimDpm or dotPeen. Changing IsEnabled
                // here raises xDimOptions_IsEnabledChanged, which refills or blanks the two combos
                // once disableEvents is false.
                xDimOptions.IsEnabled = GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked);
                iso15415_SuppressFailure.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415_EccDetails.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415_Codewords.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415_ModValues.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415_QualityParameters.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415Version2011.IsEnabled = GetResult(iso15415.IsChecked);
                iso15415Version2024.IsEnabled = GetResult(iso15415.IsChecked);
                aimDpm_SuppressFailure.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpm_EccDetails.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpm_Codewords.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpm_ModValues.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpm_QualityParameters.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpmVersion2011.IsEnabled = GetResult(aimDpm.IsChecked);
                aimDpmVersion2020.IsEnabled = GetResult(aimDpm.IsChecked);
                as9132_SuppressFailure.IsEnabled = GetResult(as9132.IsChecked);
                as9132_AdvancedDetails.IsEnabled = GetResult(as9132.IsChecked);
                as9132_QualityParameters.IsEnabled = GetResult(as9132.IsChecked);
                iso16022_EccDetails.IsEnabled = GetResult(iso16022.IsChecked);
                iso16022_SuppressFailure.IsEnabled = GetResult(iso16022.IsChecked);
                iso16022_Codewords.IsEnabled = GetResult(iso16022.IsChecked);
                iso16022_QualityParameters.IsEnabled = GetResult(iso16022.IsChecked);

                // The detail boxes share one stored value across standards. The iso15415 box is
                // the source and is copied to the aimDpm and iso16022 boxes, matching save_Click,
                // which stores printSec, printBars and printCws from the iso15415 boxes only.
                aimDpm_EccDetails.IsChecked = GetResult(iso15415_EccDetails.IsChecked);
                iso16022_EccDetails.IsChecked = GetResult(iso15415_EccDetails.IsChecked);

                aimDpm_ModValues.IsChecked = GetResult(iso15415_ModValues.IsChecked);

                aimDpm_Codewords.IsChecked = GetResult(iso15415_Codewords.IsChecked);
                iso16022_Codewords.IsChecked = GetResult(iso15415_Codewords.IsChecked);
            }

            if (editSymbolOptions)
            {
                // handle dependent 1D settings
                rssName.IsEnabled = GetResult(rss.IsChecked);

                // The GS1 Auto and Always choices for 1D are enabled together, and only while
                // use1DGs1 is checked.
                gs1Auto1D.IsEnabled = gs1Always1D.IsEnabled = GetResult(use1DGs1.IsChecked);

                // One GS1 mode is kept marked even while GS1 is off, so turning GS1 on later
                // starts in Auto.
                if (!GetResult(gs1Always1D.IsChecked) && !GetResult(gs1Auto1D.IsChecked))
                {
                    gs1Auto1D.IsChecked = true;
                }
                // GS1 for 1D forces and locks the GS1 format check, disables all ISO 15434
                // controls, and pins i25Name to index 1. Without GS1, i25Name is unlocked but
                // keeps its index.
                if (GetResult(use1DGs1.IsChecked))
                {
                    gs1FormatCheck1D.IsChecked = true;
                    gs1FormatCheck1D.IsEnabled = false;
                    iso15434_1D.IsEnabled = false;
                    iso15434Auto1D.IsEnabled = false;
                    iso15434Always1D.IsEnabled = false;
                    if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                        iso15434Auto1D.IsChecked = true;
                    i25Name.SelectedIndex = 1;
                    i25Name.IsEnabled = false;
                }
                else
                {
                    i25Name.IsEnabled = true;
                }
                if (GetResult(hibc1D.IsChecked))
                {
                    gs1FormatCheck1D.IsChecked = false;
                    gs1FormatCheck1D.IsEnabled = false;
                    iso15434_1D.IsChecked = false;
                    iso15434_1D.IsEnabled = false;
                    iso15434Auto1D.IsEnabled = false;
                    iso15434Always1D.IsEnabled = false;
                    if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                        iso15434Auto1D.IsChecked = true;
                }

                // The 1D pass grade applies only when neither HIBC nor GS1 is checked.
                usePassGrade1D.IsChecked = !GetResult(hibc1D.IsChecked) && !GetResult(use1DGs1.IsChecked);

                passGrade1D.IsEnabled = GetResult(usePassGrade1D.IsChecked);
                if (!GetResult(usePassGrade1D.IsChecked))
                {
                    passGrade1D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
                }

                // A checked value grid implies the letter grid, and perScanResults then follows
                // the letter grid. Both grid boxes are enabled only while perScanResults is
                // checked. Example: value grid checked and letter grid unchecked leads to all
                // three checked and both grid boxes enabled.
                letterGrid.IsChecked = GetResult(letterGrid.IsChecked) || GetResult(valueGrid.IsChecked);
                perScanResults.IsChecked = GetResult(letterGrid.IsChecked);
                valueGrid.IsEnabled = GetResult(perScanResults.IsChecked);
                letterGrid.IsEnabled = GetResult(perScanResults.IsChecked);
            }

            // handle dependent global settings
            if (editGlobalOptions)
            {
                // Each path box and its browse button are enabled only while the option that uses
                // it is checked.
                reportPath.IsEnabled = GetResult(saveReport.IsChecked);
                reportPathBrowse.IsEnabled = GetResult(saveReport.IsChecked);
                summaryReportPath.IsEnabled = GetResult(saveSummaryReport.IsChecked);
                summaryReportPathBrowse.IsEnabled = GetResult(saveSummaryReport.IsChecked);
                fileFormatOptions.IsEnabled = GetResult(saveReport.IsChecked);
                appendPath.IsEnabled = GetResult(appendReport.IsChecked);
                appendPathBrowse.IsEnabled = GetResult(appendReport.IsChecked);
                summaryAppendPath.IsEnabled = GetResult(summaryAppendReport.IsChecked);
                summaryAppendPathBrowse.IsEnabled = GetResult(summaryAppendReport.IsChecked);


                // Appending to a PDF needs PDF output, so appendReport forces pdfOutput on; PDF
                // output is never turned off here.
                pdfOutput.IsChecked = GetResult(pdfOutput.IsChecked) || GetResult(appendReport.IsChecked);
            }
        }

        /// <summary>
        /// Copies every stored value into the controls. Reads are grouped under activeContext: 2D
        /// first, then 1D, and the caller's context is restored at the end. New reads belong in the
        /// block for their context. The pass also normalises some stored values in place, such as a
        /// -1 aperture, a missing MIL letter and the spotSize auto bit, and these changes remain
        /// even if the dialog is cancelled.
        /// </summary>
        void UpdateFormBasedOnSettings()
        {
            SystemSettings.ContextType oldContext = currentSystemSetup.activeContext;

            // The tab that opens selected follows the caller's context, captured before the
            // context is switched for reading.
            if (oldContext == SystemSettings.ContextType.Context2D)
                tabControl.SelectedItem = twoDimTab;
            else
                tabControl.SelectedItem = oneDimTab;

            cbMirrorMode.IsChecked = currentSystemSetup.mirrorMode;
            cbMirrorMode1D.IsChecked = currentSystemSetup.mirrorMode;

            currentSystemSetup.activeContext = SystemSettings.ContextType.Context2D;
            dataMatrix.IsChecked = currentSystemSetup.verifyDmx;
            qr.IsChecked = currentSystemSetup.verifyQr;
            aztec.IsChecked = currentSystemSetup.verifyAztec;
            maxicode.IsChecked = currentSystemSetup.verifyMaxi;
            postnet.IsChecked = currentSystemSetup.verifyPn;

            // The 2D invert box is shown checked if either the negative flag or the invert flag is
            // set. save_Click writes both flags from this one box.
            if (currentSystemSetup.enableNegative || currentSystemSetup.enableInvertImage)
            {
                invertImage.IsChecked = true;
            }
            else
            {
                invertImage.IsChecked = false;
            }
            dotPeen.IsChecked = currentSystemSetup.enableDotPeen;

            useAvgAngles.IsChecked = currentSystemSetup.enableAvgAngles;
            // With averaging off, the angle combo is disabled and shows angleNone. With it on,
            // startAngle values 1 to 5 map to list indices 0, 2, 3, 4 and 5, and anything else
            // falls back to 0. Index 1 is never chosen here. save_Click reverses the mapping and
            // writes 1 for any index outside 2 to 5.
            if (!GetResult(useAvgAngles.IsChecked))
            {
                angleLabel.IsEnabled = false;
                angleNone.Visibility = Visibility.Visible;
                angleNone.IsSelected = true;
                angle.IsEnabled = false;
            }
            else
            {
                angleLabel.IsEnabled = true;
                angleNone.Visibility = Visibility.Hidden;
                angle.IsEnabled = true;
                if (currentSystemSetup.startAngle == 1)
                {
                    angle.SelectedIndex = 0; //All
                }
                else if (currentSystemSetup.startAngle == 2)
                {
                    angle.SelectedIndex = 2; // 0
                }
                else if (currentSystemSetup.startAngle == 3)
                {
                    angle.SelectedIndex = 3; // 0-90
                }
                else if (currentSystemSetup.startAngle == 4)
                {
                    angle.SelectedIndex = 4; // 0-180
                }
                else if (currentSystemSetup.startAngle == 5)
                {
                    angle.SelectedIndex = 5; // 0-270
                }
                else
                    angle.SelectedIndex = 0;
            }

            // -1 means this symbology has no aperture of its own yet. It is seeded from the 1D
            // txtImgAper: 2048 when that text names auto aperture, otherwise the text is parsed as
            // a short. Example: "50" seeds 50, shown as 5 mil. Text that is not an integer makes
            // Convert.ToInt16 throw here.
            if (currentSystemSetup.symbologyAperture[0] == -1)
            {
                if (currentSystemSetup.txtImgAper.ToLower().Contains(_autoaperture))
                {
                    currentSystemSetup.symbologyAperture[0] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[0] = Convert.ToInt16(currentSystemSetup.txtImgAper);
                }
            }

            // Aperture codes are in tenths of a mil. 0 selects list item 0, 2048 selects item 1,
            // and any other code is written as text. Example: 50 becomes 5.0 and is shown as "5
            // mil"; 75 is shown as "7.5 mil", or "7,5 mil" with a comma separator. The bound
            // Apertures object gets the same label through Name.
            switch (currentSystemSetup.symbologyAperture[0])
            {
                case 0:
                    apertureDM.SelectedIndex = 0;
                    _apertures.isDimMax = false;
                    _apertures.isDimMin = false;
                    _apertures.Name = ApplicationInfo.TCControl.StringResources["apertureAuto80"].ToString();
                    break;
                case 2048:
                    apertureDM.SelectedIndex = 1;
                    _apertures.isDimMax = false;
                    _apertures.isDimMin = false;
                    _apertures.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                    break;
                default:
                    var cellSize =
                        Convert.ToDouble(currentSystemSetup.symbologyAperture[0], cfi) / 10.0;
                    apertureDM.Text = Convert.ToString(cellSize, cfi) + " mil";
                    _apertures.isDimMax = false;
                    _apertures.isDimMin = false;
                    _apertures.Name = Convert.ToString(cellSize, cfi) + " mil";
                    break;
            }

            // Same seeding and mapping for symbologyAperture[1], which is shown in apertureQR.
            if (currentSystemSetup.symbologyAperture[1] == -1)
            {
                if (currentSystemSetup.txtImgAper.ToLower().Contains(_autoaperture))
                {
                    currentSystemSetup.symbologyAperture[1] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[1] = Convert.ToInt16(currentSystemSetup.txtImgAper);
                }
            }

            switch (currentSystemSetup.symbologyAperture[1])
            {
                case 0:
                    apertureQR.SelectedIndex = 0;
                    _aperturesQR.isDimMax = false;
                    _aperturesQR.isDimMin = false;
                    _aperturesQR.Name = ApplicationInfo.TCControl.StringResources["apertureAuto80"].ToString();
                    break;
                case 2048:
                    apertureQR.SelectedIndex = 1;
                    _aperturesQR.isDimMax = false;
                    _aperturesQR.isDimMin = false;
                    _aperturesQR.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                    break;
                default:
                    var cellSize =
                        Convert.ToDouble(currentSystemSetup.symbologyAperture[1], cfi) / 10.0;
                    apertureQR.Text = Convert.ToString(cellSize, cfi) + " mil";
                    _aperturesQR.isDimMax = false;
                    _aperturesQR.isDimMin = false;
                    _aperturesQR.Name = Convert.ToString(cellSize, cfi) + " mil";
                    break;
            }

            // Same seeding and mapping for symbologyAperture[2], which is shown in apertureAZ.
            if (currentSystemSetup.symbologyAperture[2] == -1)
            {
                if (currentSystemSetup.txtImgAper.ToLower().Contains(_autoaperture))
                {
                    currentSystemSetup.symbologyAperture[2] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[2] = Convert.ToInt16(currentSystemSetup.txtImgAper);
                }
            }

            switch (currentSystemSetup.symbologyAperture[2])
            {
                case 0:
                    apertureAZ.SelectedIndex = 0;
                    _aperturesAZ.Name = ApplicationInfo.TCControl.StringResources["apertureAuto80"].ToString();
                    _aperturesAZ.isDimMax = false;
                    _aperturesAZ.isDimMin = false;
                    break;
                case 2048:
                    apertureAZ.SelectedIndex = 1;
                    _aperturesAZ.isDimMax = false;
                    _aperturesAZ.isDimMin = false;
                    _aperturesAZ.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                    break;
                default:
                    var cellSize =
                        Convert.ToDouble(currentSystemSetup.symbologyAperture[2], cfi) /
                        10.0;
                    apertureAZ.Text = Convert.ToString(cellSize, cfi) + " mil";
                    _aperturesAZ.isDimMax = false;
                    _aperturesAZ.isDimMin = false;
                    _aperturesAZ.Name = Convert.ToString(cellSize, cfi) + " mil";
                    break;
            }

            // Same seeding and mapping for symbologyAperture[3], which is shown in apertureMC.
            // save_Click writes this slot without the 2048 test the other three get.
            if (currentSystemSetup.symbologyAperture[3] == -1)
            {
                if (currentSystemSetup.txtImgAper.ToLower().Contains(_autoaperture))
                {
                    currentSystemSetup.symbologyAperture[3] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[3] = Convert.ToInt16(currentSystemSetup.txtImgAper);
                }
            }

            switch (currentSystemSetup.symbologyAperture[3])
            {
                case 0:
                    apertureMC.SelectedIndex = 0;
                    _aperturesMaxi.isDimMax = false;
                    _aperturesMaxi.isDimMin = false;
                    _aperturesMaxi.Name = ApplicationInfo.TCControl.StringResources["apertureAuto80"].ToString();
                    break;
                case 2048:
                    apertureMC.SelectedIndex = 1;
                    _aperturesMaxi.isDimMax = false;
                    _aperturesMaxi.isDimMin = false;
                    _aperturesMaxi.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                    break;
                default:
                    var cellSize =
                        Convert.ToDouble(currentSystemSetup.symbologyAperture[3], cfi) /
                        10.0;
                    apertureMC.Text = Convert.ToString(cellSize, cfi) + " mil";
                    _aperturesMaxi.isDimMax = false;
                    _aperturesMaxi.isDimMin = false;
                    _aperturesMaxi.Name = Convert.ToString(cellSize, cfi) + " mil";
                    break;
            }

            // An X dimension of 0 selects the default xDimMax250 item. Any other value is tenths
            // of a mil shown as "n mil"; for example 250 becomes "25 mil".
            if (currentSystemSetup.xDimMax == 0)
            {
                xDimMax.SelectedItem = xDimMax250;
                _aperturesDimMax.isDimMax = true;
                _aperturesDimMax.isDimMin = false;
                _aperturesDimMax.Name = xDimMax250.Content.ToString();
            }
            else
            {
                var xDimM = Convert.ToDouble(currentSystemSetup.xDimMax, cfi) / 10.0;
                xDimMax.Text = Convert.ToString(xDimM, cfi) + " mil";
                _aperturesDimMax.isDimMax = true;
                _aperturesDimMax.isDimMin = false;
                _aperturesDimMax.Name = Convert.ToString(xDimM, cfi) + " mil";
            }

            // The stored maximum is kept before the N/A override below, so it can be restored when
            // the X dimension group is enabled again.
            tempXDimMax = currentSystemSetup.xDimMax;

            if (currentSystemSetup.xDimMin == 0)
            {
                xDimMin.SelectedItem = xDimMin75;
                _aperturesDimMin.isDimMax = false;
                _aperturesDimMin.isDimMin = true;
                _aperturesDimMin.Name = xDimMin75.Content.ToString();
            }
            else
            {
                var xDimM = Convert.ToDouble(currentSystemSetup.xDimMin, cfi) / 10.0;
                xDimMin.Text = Convert.ToString(xDimM, cfi) + " mil";
                _aperturesDimMin.isDimMax = false;
                _aperturesDimMin.isDimMin = true;
                _aperturesDimMin.Name = Convert.ToString(xDimM, cfi) + " mil";
            }

            // With neither DPM grading nor dot peen, both X dimension combos show their N/A items,
            // replacing the values just set. save_Click leaves the stored limits unchanged when it
            // parses N/A, because convertXdim returns 0 for it.
            if (!currentSystemSetup.enableDpmGrade && !currentSystemSetup.enableDotPeen)
            {
                xDimMinNA.Visibility = Visibility.Visible;
                xDimMaxNA.Visibility = Visibility.Visible;
                xDimMin.SelectedItem = xDimMinNA;
                xDimMax.SelectedItem = xDimMaxNA;
            }

            tempXDimMin = currentSystemSetup.xDimMin;
            // Each X dimension object gets the other's current label. comboBox_GotFocus refreshes
            // these from the live text whenever either combo gets focus.
            _aperturesDimMax.DimMinValue = _aperturesDimMin.Name;
            _aperturesDimMin.DimMaxValue = _aperturesDimMax.Name;

            // uccMode 2 means GS1 Always, 3 means GS1 Auto, and 4 means only the GS1 format check;
            // any other value leaves GS1 off. save_Click writes the same codes back from these
            // boxes.
            switch (currentSystemSetup.uccMode)
            {
                case 2:
                    use2DGs1.IsChecked = true;
                    gs1Always2D.IsChecked = true;
                    break;
                case 3:
                    use2DGs1.IsChecked = true;
                    gs1Auto2D.IsChecked = true;
                    break;
                case 4:
                    gs1FormatCheck2D.IsChecked = true;
                    break;
                default:
                    use2DGs1.IsChecked = false;
                    break;
            }
            // A stored MIL-130 format check alone is enough to turn useMilStd on, even when no
            // letter is recorded.
            uidFormat.IsChecked = currentSystemSetup.enableMil130FormatCheck;
            if (currentSystemSetup.enableMil130FormatCheck)
                useMilStd.IsChecked = true;

            // Printing the MIL-130 grade with no letter recorded defaults the stored letter to N.
            // This writes into the settings during load.
            if (currentSystemSetup.printMil130Grade)
            {
                if (currentSystemSetup.lastMilSpec == MilStandardSpec.None)
                    currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecN; // default to "N"...
            }

            // Each stored letter turns on useMilStd and mil130Std and sets the combo text. L, L-ch
            // 1 and M also clear dotPeen, since dotPeen_Click treats those letters as incompatible
            // with dot peen. Any other value turns MIL-130 off and shows None.
            switch (currentSystemSetup.lastMilSpec)
            {
                case MilStandardSpec.MilSpecL:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "L";
                    dotPeen.IsChecked = false;
                    break;
                case MilStandardSpec.MilSpecLChange1:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "L-ch 1";
                    dotPeen.IsChecked = false;
                    break;
                case MilStandardSpec.MilSpecM:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "M";
                    dotPeen.IsChecked = false;
                    break;
                case MilStandardSpec.MilSpecMChange1:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "M-ch 1";
                    break;
                case MilStandardSpec.MilSpecN:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "N";
                    break;
                case MilStandardSpec.MilSpecNChange1:
                    useMilStd.IsChecked = true;
                    mil130Std.IsChecked = true;
                    milLetter.Text = "N-ch 1";
                    break;
                default:
                    useMilStd.IsChecked = false;
                    mil130Std.IsChecked = false;
                    milLetter.Text = "None";
                    break;
            }
            hibc2D.IsChecked = currentSystemSetup.checkHIBC;
            iso15434_2D.IsChecked = currentSystemSetup.enableISO15434;
            iso15434Always2D.IsChecked = currentSystemSetup.iso15434Always;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Auto2D.IsChecked = currentSystemSetup.iso15434Auto;
            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            // Same rule as in MakeSettingsConsistent, except that it reads useMilStd where the
            // consistency pass reads mil130Std.
            usePassGrade2D.IsChecked =
                !GetResult(use2DGs1.IsChecked) && !GetResult(useMilStd.IsChecked) && !GetResult(hibc2D.IsChecked);
            if (!GetResult(usePassGrade2D.IsChecked))
            {
                passGrade2D.IsEnabled = false;
                passGrade2D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
            }
            else if (currentSystemSetup.passGrade == "Don't Check")
                passGrade2D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
            else
            {
                // Letter grades are matched in either case and select list items 0 to 4, with E
                // not among them. Any other string is written as free text into the combo.
                switch (currentSystemSetup.passGrade)
                {
                    case "A":
                    case "a":
                        passGrade2D.SelectedIndex = 0;
                        break;
                    case "B":
                    case "b":
                        passGrade2D.SelectedIndex = 1;
                        break;
                    case "C":
                    case "c":
                        passGrade2D.SelectedIndex = 2;
                        break;
                    case "D":
                    case "d":
                        passGrade2D.SelectedIndex = 3;
                        break;
                    case "F":
                    case "f":
                        passGrade2D.SelectedIndex = 4;
                        break;
                    default:
                        passGrade2D.Text = currentSystemSetup.passGrade;
                        break;
                }
            }
            // These stored flags are read under the 2D context. The 1D block below reads
            // printImage, printBars, printCws, printSec and printTrad again into its own controls.
            iso15415.IsChecked = currentSystemSetup.printAve;
            aimDpm.IsChecked = currentSystemSetup.enableDpmGrade;
            as9132.IsChecked = currentSystemSetup.printAs9132;
            iso16022.IsChecked = currentSystemSetup.printAim;
            iso15415_QualityParameters.IsChecked = currentSystemSetup.printISOdetails;
            iso15415_ModValues.IsChecked = currentSystemSetup.printBars;
            iso15415_Codewords.IsChecked = currentSystemSetup.printCws;
            iso15415_EccDetails.IsChecked = currentSystemSetup.printSec;
            iso15415_SuppressFailure.IsChecked = currentSystemSetup.suppressISO15415onFail;
            aimDpm_QualityParameters.IsChecked = currentSystemSetup.printDPMdetails;
            aimDpm_ModValues.IsChecked = currentSystemSetup.printBars;
            aimDpm_Codewords.IsChecked = currentSystemSetup.printCws;
            aimDpm_EccDetails.IsChecked = currentSystemSetup.printSec;
            aimDpm_SuppressFailure.IsChecked = currentSystemSetup.suppressDPMonFail;

            // 2011 and 2020 select their radio buttons, and any other value selects the 2024
            // radio. save_Click writes 2025 for that third radio, and this else branch maps it
            // back.
            if (currentSystemSetup.dpmVersion == 2011)
            {
                aimDpmVersion2011.IsChecked = true;
                aimDpmVersion2020.IsChecked = false;
                aimDpmVersion2024.IsChecked = false;
            }
            else if (currentSystemSetup.dpmVersion == 2020)
            {
                aimDpmVersion2011.IsChecked = false;
                aimDpmVersion2020.IsChecked = true;
                aimDpmVersion2024.IsChecked = false;
            }
            else
            {
                aimDpmVersion2011.IsChecked = false;
                aimDpmVersion2020.IsChecked = false;
                aimDpmVersion2024.IsChecked = true;
            }

            // Only 2011 selects the older 15415 radio. Every other value, including 0 and 2024,
            // selects the 2024 radio.
            if (currentSystemSetup.iso15415Version == 2011)
            {
                iso15415Version2011.IsChecked = true;
                iso15415Version2024.IsChecked = false;
            }
            else if (currentSystemSetup.iso15415Version == 2024)
            {
                iso15415Version2011.IsChecked = false;
                iso15415Version2024.IsChecked = true;
            }
            else
            {
                iso15415Version2011.IsChecked = false;
                iso15415Version2024.IsChecked = true;
            }

            as9132_QualityParameters.IsChecked = currentSystemSetup.printAS9132details;
            as9132_AdvancedDetails.IsChecked = currentSystemSetup.printAS9132ClockTrackDetails;
            as9132_SuppressFailure.IsChecked = currentSystemSetup.suppressAS9132onFail;
            iso16022_QualityParameters.IsChecked = currentSystemSetup.printAIMdetails;
            iso16022_Codewords.IsChecked = currentSystemSetup.printCws;
            iso16022_EccDetails.IsChecked = currentSystemSetup.printSec;
            iso16022_SuppressFailure.IsChecked = currentSystemSetup.suppressISO16022onFail;
            traditionalParameters2D.IsChecked = currentSystemSetup.printTrad;
            image2D.IsChecked = currentSystemSetup.printImage;
            asciiValues.IsChecked = currentSystemSetup.printAscii;
            unicodeData.IsChecked = currentSystemSetup.unicodeData;
            encodationTbl.IsChecked = currentSystemSetup.printEncodationTable;

            // These combined flags force their standards and suppress boxes on after the
            // individual flags have been read. save_Click sets them back only when every part is
            // still checked.
            if (currentSystemSetup.printIsoAs)
            {
                iso15415.IsChecked = true;
                iso15415_SuppressFailure.IsChecked = true;
                as9132.IsChecked = true;
                as9132_SuppressFailure.IsChecked = true;
            }

            if (currentSystemSetup.printIsoAim)
            {
                iso15415.IsChecked = true;
                aimDpm.IsChecked = true;
            }

            // qrReducedQZMode 1 selects the poly film radio and 2 the mobile radio; anything else
            // selects ISO. save_Click writes the same codes.
            switch (currentSystemSetup.qrReducedQZMode)
            {
                case 1:
                    rbQRISO.IsChecked = false;
                    rbQRMobile.IsChecked = false;
                    rbQRPolyFilm.IsChecked = true;
                    break;
                case 2:
                    rbQRISO.IsChecked = false;
                    rbQRMobile.IsChecked = true;
                    rbQRPolyFilm.IsChecked = false;
                    break;
                default:
                    rbQRISO.IsChecked = true;
                    rbQRMobile.IsChecked = false;
                    rbQRPolyFilm.IsChecked = false;
                    break;
            }

            // dataMatrixStabilityMode 1 means warn and 2 means fail; anything else disables the
            // check.
            switch (currentSystemSetup.dataMatrixStabilityMode)
            {
                case 1:
                    rbStabDisable.IsChecked = false;
                    rbStabWarn.IsChecked = true;
                    rbStabFail.IsChecked = false;
                    break;
                case 2:
                    rbStabDisable.IsChecked = false;
                    rbStabWarn.IsChecked = false;
                    rbStabFail.IsChecked = true;
                    break;
                default:
                    rbStabDisable.IsChecked = true;
                    rbStabWarn.IsChecked = false;
                    rbStabFail.IsChecked = false;
                    break;
            }

            // FlipXY is shown on the rbImgRotationRotate radio, and save_Click maps that radio
            // back to FlipXY. Unknown values select None.
            switch (currentSystemSetup.ImageRotation)
            {
                case SystemSettings.ImageRotations.FlipX:
                    rbImgRotationNone.IsChecked = false;
                    rbImgRotationFlipX.IsChecked = true;
                    rbImgRotationFlipY.IsChecked = false;
                    rbImgRotationRotate.IsChecked = false;
                    break;
                case SystemSettings.ImageRotations.FlipY:
                    rbImgRotationNone.IsChecked = false;
                    rbImgRotationFlipX.IsChecked = false;
                    rbImgRotationFlipY.IsChecked = true;
                    rbImgRotationRotate.IsChecked = false;
                    break;
                case SystemSettings.ImageRotations.FlipXY:
                    rbImgRotationNone.IsChecked = false;
                    rbImgRotationFlipX.IsChecked = false;
                    rbImgRotationFlipY.IsChecked = false;
                    rbImgRotationRotate.IsChecked = true;
                    break;
                default:
                    rbImgRotationNone.IsChecked = true;
                    rbImgRotationFlipX.IsChecked = false;
                    rbImgRotationFlipY.IsChecked = false;
                    rbImgRotationRotate.IsChecked = false;
                    break;
            }

            cbDisableFlippingForResults.IsChecked = currentSystemSetup.disableFlippingForResults;

            // From here on, reads come from the 1D context. Fields such as uccMode, checkHIBC and
            // passGrade are read again and fill the 1D controls.
            currentSystemSetup.activeContext = SystemSettings.ContextType.Context1D;
            pdf.IsChecked = currentSystemSetup.verifyPdf;
            uPdf.IsChecked = currentSystemSetup.verifyUpdf;
            pharma.IsChecked = currentSystemSetup.verifyPharma;
            msiPlessy.IsChecked = currentSystemSetup.verifyMSI;
            rss.IsChecked = currentSystemSetup.verifyRss;

            // Only 0 and 1 are kept; any other stored value selects index 0.
            switch (currentSystemSetup.rssNameSelect)
            {
                case 0:
                    rssName.SelectedIndex = 0;
                    break;
                case 1:
                    rssName.SelectedIndex = 1;
                    break;
                default:
                    rssName.SelectedIndex = 0;
                    break;
            }

            switch (currentSystemSetup.uccMode)
            {
                case 2:
                    use1DGs1.IsChecked = true;
                    gs1Always1D.IsChecked = true;
                    break;
                case 3:
                    use1DGs1.IsChecked = true;
                    gs1Auto1D.IsChecked = true;
                    break;
                case 4:
                    gs1FormatCheck1D.IsChecked = true;
                    break;
                default:
                    use1DGs1.IsChecked = false;
                    break;
            }
            hibc1D.IsChecked = currentSystemSetup.checkHIBC;
            iso15434_1D.IsChecked = currentSystemSetup.enableISO15434;
            iso15434Auto1D.IsChecked = currentSystemSetup.iso15434Auto;
            iso15434Auto1D.IsEnabled = iso15434_1D.IsChecked.Value;
            iso15434Always1D.IsChecked = currentSystemSetup.iso15434Always;
            iso15434Always1D.IsEnabled = iso15434_1D.IsChecked.Value;
            // "Don't Check" and an empty string both show N/A. Any other grade is shown as text
            // and turns usePassGrade1D on. MakeSettingsConsistent may turn it off again when HIBC
            // or GS1 is checked.
            if (currentSystemSetup.passGrade == "Don't Check")
            {
                passGrade1D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
            }
            else if (currentSystemSetup.passGrade == "")
            {
                passGrade1D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
            }
            else
            {
                passGrade1D.Text = currentSystemSetup.passGrade;
                usePassGrade1D.IsChecked = true;
            }

            linearAutoDetect.IsChecked = currentSystemSetup.linearAutoDetect;
            ladderOrientation.IsChecked = currentSystemSetup.ladderOrientation;

            LegacyRSSLguardBarCheckingEased.IsChecked = currentSystemSetup.LegacyRSSLguardBarChecking;
            LegacyRSSLguardBarCheckingFull.IsChecked = !currentSystemSetup.LegacyRSSLguardBarChecking;

            // A wavelength of 0 is shown as the white LED label; otherwise the integer is
            // formatted invariantly with an " nm" suffix.
            if (currentSystemSetup.wavelength != 0)
            {
                wavelength.Text = Convert.ToString(currentSystemSetup.wavelength, nfi) + " nm";
            }
            else
            {
                wavelength.Text = "White LED";
            }

            numScans.Text = Convert.ToString(currentSystemSetup.scanCount, nfi);

            // Bit 128 of spotSize marks auto aperture; save_Click writes laserSpotWidth with that
            // bit set. Without emulation, the bit is cleared in the stored settings and the low
            // bits pick the item: the native item when they equal laserSpotWidth, the emulated one
            // otherwise. Example: 131 becomes 3, which selects spot3 on a width-3 laser and
            // spot3emulated on any other.
            if (isLaserActive)
            {
                if ((currentSystemSetup.spotSize & 128) == 128 && currentSystemSetup.allow_emulated_aperture)
                {
                    autoAperture.IsSelected = true;
                    _aperturesSpotSize.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                }
                else
                {
                    if ((currentSystemSetup.spotSize & 128) == 128)
                    {
                        currentSystemSetup.spotSize &= 127; //Switch them off so next case statement does the selections.
                    }

                    switch (currentSystemSetup.spotSize)
                    {
                        // Code 4 selects nothing, matching ShowDialog, which offers no item for a
                        // spot width of 4.
                        case 4:
                            break; //Default selection. No apertures at all.
                        case 3:
                            if (currentSystemSetup.laserSpotWidth == 3)
                            {
                                spot3.IsSelected = true;
                                _aperturesSpotSize.Name = spot3.Content.ToString();
                            }
                            else
                            {
                                spot3emulated.IsSelected = true;
                                _aperturesSpotSize.Name = spot3emulated.Content.ToString();
                            }
                            break;
                        case 5:
                            if (currentSystemSetup.laserSpotWidth == 5)
                            {
                                spot5.IsSelected = true;
                                _aperturesSpotSize.Name = spot5.Content.ToString();
                            }
                            else
                            {
                                spot5emulated.IsSelected = true;
                                _aperturesSpotSize.Name = spot5emulated.Content.ToString();
                            }
                            break;
                        case 6:
                            if (currentSystemSetup.laserSpotWidth == 6)
                            {
                                spot6.IsSelected = true;
                                _aperturesSpotSize.Name = spot6.Content.ToString();
                            }
                            else
                            {
                                spot6emulated.IsSelected = true;
                                _aperturesSpotSize.Name = spot6emulated.Content.ToString();
                            }
                            break;
                        case 10:
                            if (currentSystemSetup.laserSpotWidth == 10)
                            {
                                spot10.IsSelected = true;
                                _aperturesSpotSize.Name = spot10.Content.ToString();
                            }
                            else
                            {
                                spot10emulated.IsSelected = true;
                                _aperturesSpotSize.Name = spot10emulated.Content.ToString();
                            }
                            break;
                        case 20:
                            if (currentSystemSetup.laserSpotWidth == 20)
                            {
                                spot20.IsSelected = true;
                                _aperturesSpotSize.Name = spot20.Content.ToString();
                            }
                            else
                            {
                                spot20emulated.IsSelected = true;
                                _aperturesSpotSize.Name = spot20emulated.Content.ToString();
                            }
                            break;
                    }
                }
            }
            else
            {
                if (currentSystemSetup.txtImgAper.ToLower().Contains("auto aperture"))
                {
                    aperture1D.Text = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                    _apertures1D.Name = ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString();
                }
                else
                {
                    var cellSize = Convert.ToDouble(currentSystemSetup.txtImgAper, cfi) / 10.0;
                    aperture1D.Text = Convert.ToString(cellSize, cfi) + " mil";
                    _apertures1D.Name = Convert.ToString(cellSize, cfi) + " mil";
                }
            }

            // selectUpcSup 1, 2 and 5 map to list indices 1, 2 and 3; anything else selects index
            // 0. save_Click reverses the mapping.
            switch (currentSystemSetup.selectUpcSup)
            {
                case 1:
                    upcSup.SelectedIndex = 1;
                    break;
                case 2:
                    upcSup.SelectedIndex = 2;
                    break;
                case 5:
                    upcSup.SelectedIndex = 3;
                    break;
                default:
                    upcSup.SelectedIndex = 0;
                    break;
            }

            switch (currentSystemSetup.selectI25ITF14)
            {
                case 1:
                    i25Name.SelectedIndex = 1;
                    break;
                default:
                    i25Name.SelectedIndex = 0;
                    break;
            }

            // Bits 0 and 1 of msiMode together pick index 1, and bit 0 alone picks index 0. Bit 2
            // is the check digit flag. Example: 7 gives index 1 with the check digit; 5 gives
            // index 0 with it; 2 leaves the combo as it is.
            if ((currentSystemSetup.msiMode & 3) == 3)
            {
                msiModesCmbBx.SelectedIndex = 1;
            }
            else if ((currentSystemSetup.msiMode & 1) == 1)
            {
                msiModesCmbBx.SelectedIndex = 0;
            }

            if ((currentSystemSetup.msiMode & 4) == 4)
            {
                msiChkDgt.IsChecked = true;
            }
            else
            {
                msiChkDgt.IsChecked = false;
            }

            // enableInvertImage takes precedence and selects mode index 3. Otherwise
            // newNegativeEnable 1 or 2 selects the index of the same number, and anything else
            // selects 0.
            if (currentSystemSetup.enableInvertImage)
            {
                mode.SelectedIndex = 3;
            }
            else if (currentSystemSetup.newNegativeEnable == 1)
            {
                mode.SelectedIndex = 1;
            }
            else if (currentSystemSetup.newNegativeEnable == 2)
            {
                mode.SelectedIndex = 2;
            }
            else
            {
                mode.SelectedIndex = 0;
            }

            // Each simulation value maps to a fixed list index from 1 to 6, and None or an unknown
            // value maps to 0. This runs after ShowDialog has forced index 0, so the stored value
            // decides the selection even when the combo is disabled.
            switch (currentSystemSetup.LaserSimulation)
            {
                case SystemSettings.LaserSimulations.unidirectional:
                    cbLaserEmulationMode.SelectedIndex = 1;
                    break;
                case SystemSettings.LaserSimulations.multidirectional:
                    cbLaserEmulationMode.SelectedIndex = 2;
                    break;
                case SystemSettings.LaserSimulations.DiamondTel:
                    cbLaserEmulationMode.SelectedIndex = 3;
                    break;
                case SystemSettings.LaserSimulations.TriplePass:
                    cbLaserEmulationMode.SelectedIndex = 4;
                    break;
                case SystemSettings.LaserSimulations.diamond_robot:
                    cbLaserEmulationMode.SelectedIndex = 5;
                    break;
                case SystemSettings.LaserSimulations.diamond_robot_reverse:
                    cbLaserEmulationMode.SelectedIndex = 6;
                    break;
                default:
                    cbLaserEmulationMode.SelectedIndex = 0;
                    break;
            }

            qualityParameters1D.IsChecked = currentSystemSetup.printISOdetails;
            valueGrid.IsChecked = currentSystemSetup.printValueGrid;
            letterGrid.IsChecked = currentSystemSetup.printGrid;
            symbolImage1D.IsChecked = currentSystemSetup.printImage;
            elementWidths.IsChecked = currentSystemSetup.printBars;
            srp.IsChecked = currentSystemSetup.printSrp;
            codewords1D.IsChecked = currentSystemSetup.printCws;
            eccDetails1D.IsChecked = currentSystemSetup.printSec;
            traditionalParameters1D.IsChecked = currentSystemSetup.printTrad;
            encodationTbl_1D.IsChecked = currentSystemSetup.printEncodationTable;
            codewordYieldChkBx_1D.IsChecked = currentSystemSetup.printCwsYield;

            metric.IsChecked = currentSystemSetup.metricSystem;
            csvDetails.IsChecked = currentSystemSetup.outputTenScansToExcel;
            autoPrint.IsChecked = currentSystemSetup.enableAutoPrint;
            autoPrintSummaryReport.IsChecked = currentSystemSetup.enableAutoSummaryPrint;

            // A nonzero iso15416Version wins: 2000 selects the legacy radio, 2024 selects the 2024
            // radio, and any other nonzero value selects continuous grading. Only when it is 0
            // does the older useContinuousGrade flag decide between continuous and legacy.
            if (currentSystemSetup.iso15416Version != 0)
            {
                switch (currentSystemSetup.iso15416Version)
                {
                    case 2000:
                        rbContinuousGrading15416.IsChecked = false;
                        rbLegacy15416.IsChecked = true;
                        rb154162024.IsChecked = false;
                        break;
                    case 2024:
                        rbContinuousGrading15416.IsChecked = false;
                        rbLegacy15416.IsChecked = false;
                        rb154162024.IsChecked = true;
                        break;
                    default:
                        rbContinuousGrading15416.IsChecked = true;
                        rbLegacy15416.IsChecked = false;
                        rb154162024.IsChecked = false;
                        break;
                }
            }
            else
            {
                rbContinuousGrading15416.IsChecked = currentSystemSetup.useContinuousGrade;
                rbLegacy15416.IsChecked = !currentSystemSetup.useContinuousGrade;
                rb154162024.IsChecked = false;
            }

            pdfOutput.IsChecked = currentSystemSetup.outputPDF;
            textOutput.IsChecked = currentSystemSetup.outputTXT;
            csvOutput.IsChecked = currentSystemSetup.outputCSV;
            htmlOutput.IsChecked = currentSystemSetup.outputHTML;

            // excelFile holds the text "true" or "false", and only an exact "true" checks the box.
            // Any other text leaves the box as it is.
            if (currentSystemSetup.excelFile.Equals("true"))
            {
                autoPromptExcel.IsChecked = true;
            }

            saveReport.IsChecked = currentSystemSetup.saveReport;
            saveSummaryReport.IsChecked = currentSystemSetup.saveSummaryReport;

            // "Not Set" is a stored sentinel shown as the localized notSet text when string
            // resources exist. save_Click turns either form back into "Not Set".
            if (currentSystemSetup.reportPath == "Not Set")
            {
                reportPath.Text = ApplicationInfo.TCControl.StringResources == null
                    ? currentSystemSetup.reportPath
                    : (string)ApplicationInfo.TCControl.StringResources["notSet"];
            }
            else
            {
                reportPath.Text = currentSystemSetup.reportPath;
            }

            if (currentSystemSetup.reportSummaryPath == "Not Set")
            {
                summaryReportPath.Text = ApplicationInfo.TCControl.StringResources == null
                    ? currentSystemSetup.reportSummaryPath
                    : (string)ApplicationInfo.TCControl.StringResources["notSet"];
            }
            else
            {
                summaryReportPath.Text = currentSystemSetup.reportSummaryPath;
            }

            appendReport.IsChecked = currentSystemSetup.pdfAppendMode;
            summaryAppendReport.IsChecked = currentSystemSetup.pdfSummaryAppendMode;

            if (currentSystemSetup.reportFileToAppend == "Not Set")
            {
                appendPath.Text = ApplicationInfo.TCControl.StringResources == null
                    ? currentSystemSetup.reportFileToAppend
                    : (string)ApplicationInfo.TCControl.StringResources["notSet"];
            }
            else
            {
                appendPath.Text = currentSystemSetup.reportFileToAppend;
            }

            if (currentSystemSetup.reportSummaryFileToAppend == "Not Set")
            {
                summaryAppendPath.Text = ApplicationInfo.TCControl.StringResources == null
                    ? currentSystemSetup.reportSummaryFileToAppend
                    : (string)ApplicationInfo.TCControl.StringResources["notSet"];
            }
            else
            {
                summaryAppendPath.Text = currentSystemSetup.reportSummaryFileToAppend;
            }

            autoPrintStrip.IsChecked = currentSystemSetup.enableAutoPrintStrip;
            // Stored printer types 1 and 2 sit at list indices 2 and 1, swapped, and save_Click
            // swaps them back. Other values leave the selection unchanged.
            switch (currentSystemSetup.printerType)
            {
                case 0:
                    stripPrinterType.SelectedIndex = 0;
                    break;
                case 1:
                    stripPrinterType.SelectedIndex = 2;
                    break;
                case 2:
                    stripPrinterType.SelectedIndex = 1;
                    break;
            }

            // When an add-on feature is enabled, its tooltip gets the enable text. The
            // PreviewMouseDown handlers open the tooltip and block clicks only while the feature
            // is disabled.
            if (ApplicationInfo.TCControl.IsFeatureEnabled(AddOnFeatures.MaxiCode))
            {
                maxiToolTip.Content = (string)ApplicationInfo.TCControl.StringResources["enableMaxiCode"];
            }

            if (ApplicationInfo.TCControl.IsFeatureEnabled(AddOnFeatures.PostNet))
            {
                postNetToolTip.Content = (string)ApplicationInfo.TCControl.StringResources["enablePostNet"];
            }

            // The caller's context is restored before the consistency pass, which works on
            // controls only and does not read from the settings.
            currentSystemSetup.activeContext = oldContext;
            MakeSettingsConsistent();
        }

        /// <summary>
        /// Opens a folder browser that starts at the stored reportPath when the text box names an
        /// existing folder, and at the user's documents folder otherwise. The chosen folder, if it
        /// still exists, is written into the box ending in a directory separator. Any exception is
        /// shown in an error box rather than allowed to propagate.
        /// </summary>
        private void reportPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using(var folderDlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    if(!Directory.Exists(reportPath.Text))
                    {
                        folderDlg.SelectedPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal);
                    }
                    else
                    {
                        folderDlg.SelectedPath = currentSystemSetup.reportPath;
                    }
                    if(folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK
                        && Directory.Exists(folderDlg.SelectedPath))
                    {
                        // A separator is appended only when the selected path does not already end
                        // in one, so a root path keeps its single trailing separator.
                        if(folderDlg.SelectedPath.LastIndexOf(Path.DirectorySeparatorChar)
                            != folderDlg.SelectedPath.Length - 1)
                        {
                            reportPath.Text = folderDlg.SelectedPath + Path.DirectorySeparatorChar;
                        }
                        else
                        {
                            reportPath.Text = folderDlg.SelectedPath;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void appendPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // CheckFileExists is false, so the user can name a new PDF to append to as well as
                // pick an existing one. AddExtension adds .pdf when it is left out.
                var fileDlg = new OpenFileDialog
                    {
                        Filter = "PDF Documents (.pdf)|*.pdf",
                        Title = "Append PDF reports to",
                        CheckFileExists = false,
                        AddExtension = true,
                        DefaultExt = ".pdf"
                    };
                // The starting folder comes from the stored reportPath, not from the text box, so
                // a path typed but not yet saved is not used here.
                if (!Directory.Exists(currentSystemSetup.reportPath))
                {
                    fileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                else
                {
                    fileDlg.InitialDirectory = currentSystemSetup.reportPath;
                }
                if (fileDlg.ShowDialog() == true)
                {
                    appendPath.Text = fileDlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closes without setting DialogResult and without the save pass. Values already written
        /// during load, or by the file name and user information dialogs, stay in the settings.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Turns a displayed aperture into an integer string in tenths of a mil. With a separator,
        /// the separator and " mil" are removed; without one, " mil" becomes "0". Examples: "7.5
        /// mil" gives "75" and "5 mil" gives "50". For 2D apertures (dim 2), N/A or the first list
        /// entry gives "0", and the second entry or the fixed auto label gives "-1". Anything that
        /// does not parse as a short gives "0".
        /// </summary>
        private string SanitizeApertureText(string aperText, short dim)
        {
            if (aperText.Contains("."))
            {
                aperText = aperText.Replace(".", "");
                aperText = aperText.Replace(" mil", "");
            }
            else if (aperText.Contains(","))
            {
                aperText = aperText.Replace(",", "");
                aperText = aperText.Replace(" mil", "");
            }
            else
            {
                aperText = aperText.Replace(" mil", "0");
            }
            if (dim == 2)
            {
                if (aperText.Contains("N/A") || aperText.Contains(apertureValues[0]))
                {
                    aperText = "0";
                }
                else if (aperText.Contains(apertureValues[1]) || aperText.Contains("Auto-Messblende"))
                {
                    aperText = "-1";
                }
            }

            try
            {
                // Test parse: a format error or a value beyond the short range turns the text into
                // "0", so the final conversion cannot throw.
                Convert.ToInt16(aperText, nfi);
            }
            catch (Exception)
            {
                aperText = "0";
            }
            return Convert.ToInt16(aperText, nfi).ToString();
        }

        /// <summary>
        /// Accepts integers from 0 to 100 inclusive, parsed with the invariant format. Anything
        /// else shows the exception message in an error box and returns false. Example: "150"
        /// reports the 100 maximum, and "abc" reports the FormatException text.
        /// </summary>
        private bool ValidateScanNumber(string scanNum)
        {
            int scanNumInt = 0;
            bool retval = false;
            try
            {
                scanNumInt = Convert.ToInt32(scanNum, nfi);
                if (scanNumInt > 100)
                {
                    throw new OverflowException("Maximum Number of scans is 100");
                }

                if (scanNumInt < 0)
                {
                    throw new OverflowException("Number of scans cannot be negative");
                }

                retval = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "# Scans value error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return retval;
        }

        /// <summary>
        /// Writes the form back into the settings. First each Apertures object must be valid; the
        /// first invalid one shows its error, receives focus and stops the save. Then disableEvents
        /// is raised and MakeSettingsConsistent runs, so the written values follow the dependency
        /// rules. The 2D, 1D and global blocks follow in that order. Returns after the scan count
        /// check or the GS1 and MIL-130 check leave earlier writes in place.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            if (!_apertures1D.isValid)
            {
                MessageBox.Show(_apertures1D.Error);
                aperture1D.Focus();
                return;
            }

            if (!_apertures.isValid)
            {
                MessageBox.Show(_apertures.Error);
                apertureDM.Focus();
                return;
            }

            if (!_aperturesAZ.isValid)
            {
                MessageBox.Show(_aperturesAZ.Error);
                apertureAZ.Focus();
                return;
            }

            if (!_aperturesQR.isValid)
            {
                MessageBox.Show(_aperturesQR.Error);
                apertureQR.Focus();
                return;
            }

            if (!_aperturesMaxi.isValid)
            {
                MessageBox.Show(_aperturesMaxi.Error);
                apertureMC.Focus();
                return;
            }

            if (!_aperturesDimMax.isValid)
            {
                MessageBox.Show(_aperturesDimMax.Error);
                xDimMax.Focus();
                return;
            }

            if (!_aperturesDimMin.isValid)
            {
                MessageBox.Show(_aperturesDimMin.Error);
                xDimMin.Focus();
                return;
            }
            _doNotSave = false;

            disableEvents = true;
            MakeSettingsConsistent();

            // 2D values are written under the 2D context, with the 1D symbologies switched off.
            // The 1D block below does the reverse, so each context verifies only its own family.
            if (editSymbolOptions)
            {
                currentSystemSetup.activeContext = SystemSettings.ContextType.Context2D;
                currentSystemSetup.verifyQr = GetResult(qr.IsChecked);
                currentSystemSetup.verifyDmx = GetResult(dataMatrix.IsChecked);
                currentSystemSetup.verifyAztec = GetResult(aztec.IsChecked);
                currentSystemSetup.verifyMaxi = GetResult(maxicode.IsChecked);
                currentSystemSetup.verifyPn = GetResult(postnet.IsChecked);
                currentSystemSetup.verifyPdf = false;
                currentSystemSetup.verifyRss = false;
                currentSystemSetup.verifyUpdf = false;
                currentSystemSetup.verifyPharma = false;
                currentSystemSetup.verifyMSI = false;

                // Inverse of the load mapping: GS1 off gives 4 with the format check or 0 without
                // it, Auto gives 3 and Always gives 2. If GS1 is on but neither mode is checked,
                // uccMode keeps its old value.
                if (!GetResult(use2DGs1.IsChecked))
                {
                    if (GetResult(gs1FormatCheck2D.IsChecked))
                    {
                        currentSystemSetup.uccMode = 4;
                    }
                    else
                    {
                        currentSystemSetup.uccMode = 0;
                    }
                }
                else if (GetResult(gs1Auto2D.IsChecked))
                {
                    currentSystemSetup.uccMode = 3;
                }
                else if (GetResult(gs1Always2D.IsChecked))
                {
                    currentSystemSetup.uccMode = 2;
                }

                currentSystemSetup.mirrorMode = GetResult(cbMirrorMode.IsChecked);
                // Both MIL-130 flags require useMilStd, so a sub-box left checked while useMilStd
                // is off is not saved as on.
                currentSystemSetup.enableMil130FormatCheck = GetResult(uidFormat.IsChecked) && GetResult(useMilStd.IsChecked);
                currentSystemSetup.printMil130Grade = GetResult(mil130Std.IsChecked) && GetResult(useMilStd.IsChecked);
                // Records the letter and applies the letter rules once more to the checkboxes.
                // These corrections happen before printAve, printAim and the other standard flags
                // are read below, so they are what gets saved. An unknown letter stores None and
                // turns the grade off.
                if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
                {
                    if (milLetter.Text == "L")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecL;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso16022.IsChecked))
                            iso16022.IsChecked = true;
                    }
                    else if (milLetter.Text == "L-ch 1")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecLChange1;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "M")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecM;
                        dotPeen.IsChecked = false;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "M-ch 1")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecMChange1;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "N")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecN;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else if (milLetter.Text == "N-ch 1")
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.MilSpecNChange1;
                        if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                            iso15415.IsChecked = true;
                    }
                    else
                    {
                        currentSystemSetup.lastMilSpec = MilStandardSpec.None;
                        currentSystemSetup.printMil130Grade = false;
                    }
                }
                else
                {
                    currentSystemSetup.lastMilSpec = MilStandardSpec.None;
                    currentSystemSetup.printMil130Grade = false;
                }
                currentSystemSetup.checkHIBC = GetResult(hibc2D.IsChecked);
                currentSystemSetup.enableISO15434 = GetResult(iso15434_2D.IsChecked);
                currentSystemSetup.iso15434Always = GetResult(iso15434Always2D.IsChecked);
                currentSystemSetup.iso15434Auto = GetResult(iso15434Auto2D.IsChecked);
                // Stores Don't Check when the pass grade is off and GS1 Auto is not active, or
                // when the combo shows the N/A text. MakeSettingsConsistent, run at the top of the
                // save pass, already puts N/A into the combo whenever the pass grade is off.
                if ((!GetResult(usePassGrade2D.IsChecked) && (!GetResult(use2DGs1.IsChecked) || !GetResult(gs1Auto2D.IsChecked))) || passGrade2D.Text == (string)ApplicationInfo.TCControl.StringResources["passGradeNA"])
                {
                    currentSystemSetup.passGrade = "Don't Check";
                }
                else
                {
                    currentSystemSetup.passGrade = passGrade2D.Text;
                }
                currentSystemSetup.enableNegative = GetResult(invertImage.IsChecked);
                currentSystemSetup.enableInvertImage = GetResult(invertImage.IsChecked);
                currentSystemSetup.enableDotPeen = GetResult(dotPeen.IsChecked);
                currentSystemSetup.enableAvgAngles = GetResult(useAvgAngles.IsChecked);
                // Inverse of the load mapping. Indices 2 to 5 store the same number, and any other
                // index stores 1. With averaging off, 0 is stored.
                if (currentSystemSetup.enableAvgAngles)
                {
                    if (angle.SelectedIndex == 2)
                    {
                        currentSystemSetup.startAngle = 2; // 0
                    }
                    else if (angle.SelectedIndex == 3)
                    {
                        currentSystemSetup.startAngle = 3; // 0-90
                    }
                    else if (angle.SelectedIndex == 4)
                    {
                        currentSystemSetup.startAngle = 4; // 0-180
                    }
                    else if (angle.SelectedIndex == 5)
                    {
                        currentSystemSetup.startAngle = 5; // 0-270
                    }
                    else
                    {
                        currentSystemSetup.startAngle = 1; // All
                    }
                }
                else
                {
                    currentSystemSetup.startAngle = 0;
                }
                // Text containing the second list entry stores 2048, the code the load pass shows
                // as that entry; any other text goes through SanitizeApertureText.
                if (apertureQR.Text.Contains(apertureValues[1]))
                {
                    currentSystemSetup.symbologyAperture[1] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[1] =
                        Convert.ToInt16(SanitizeApertureText(apertureQR.Text, 2), nfi);
                }

                if (apertureDM.Text.Contains(apertureValues[1]))
                {
                    currentSystemSetup.symbologyAperture[0] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[0] =
                        Convert.ToInt16(SanitizeApertureText(apertureDM.Text, 2), nfi);
                }

                if (apertureAZ.Text.Contains(apertureValues[1]))
                {
                    currentSystemSetup.symbologyAperture[2] = 2048;
                }
                else
                {
                    currentSystemSetup.symbologyAperture[2] =
                        Convert.ToInt16(SanitizeApertureText(apertureAZ.Text, 2), nfi);
                }

                // This slot has no 2048 test. Choosing the second entry therefore stores -1 from
                // SanitizeApertureText, and the next load seeds it from txtImgAper again.
                currentSystemSetup.symbologyAperture[3] =
                    Convert.ToInt16(SanitizeApertureText(apertureMC.Text, 2), nfi);

                // convertXdim returns 0 for N/A or unparsable text, and then the stored limit is
                // left as it is. Example: "25 mil" gives 250, and stickMax becomes (int)(1.1 ×
                // 250) = 275. Likewise "7.5 mil" gives 75, and stickMin becomes (int)(0.5 × 75) =
                // 37.
                int numerator = convertXdim(xDimMax.Text);
                if (numerator != 0)
                {
                    currentSystemSetup.xDimMax = numerator;
                    currentSystemSetup.stickMax = (int)(1.1 * (float)currentSystemSetup.xDimMax);
                }

                numerator = convertXdim(xDimMin.Text);
                if (numerator != 0)
                {
                    currentSystemSetup.xDimMin = numerator;
                    currentSystemSetup.stickMin = (int)(0.5 * (float)currentSystemSetup.xDimMin);
                }

                // In the 2D context, the UPC supplement and the two text fields are always reset
                // to 0.
                currentSystemSetup.selectUpcSup = 0;
                currentSystemSetup.txtInclNd = "0";
                currentSystemSetup.txtLedMode = "0";

                currentSystemSetup.printTrad = GetResult(traditionalParameters2D.IsChecked);
                currentSystemSetup.printImage = GetResult(image2D.IsChecked);
                currentSystemSetup.printAscii = GetResult(asciiValues.IsChecked);
                currentSystemSetup.unicodeData = GetResult(unicodeData.IsChecked);
                currentSystemSetup.printEncodationTable = GetResult(encodationTbl.IsChecked);
                currentSystemSetup.printAve = GetResult(iso15415.IsChecked);
                currentSystemSetup.printISOdetails = GetResult(iso15415_QualityParameters.IsChecked);
                currentSystemSetup.printBars = GetResult(iso15415_ModValues.IsChecked);
                currentSystemSetup.printCws = GetResult(iso15415_Codewords.IsChecked);
                currentSystemSetup.printCwsYield = false;
                currentSystemSetup.printSec = GetResult(iso15415_EccDetails.IsChecked);
                currentSystemSetup.suppressISO15415onFail = GetResult(iso15415_SuppressFailure.IsChecked);

                // The third DPM radio stores 2025. The load pass shows any value other than 2011
                // or 2020 on that radio.
                if (GetResult(aimDpmVersion2011.IsChecked))
                {
                    currentSystemSetup.dpmVersion = 2011;
                }
                else if (GetResult(aimDpmVersion2020.IsChecked))
                {
                    currentSystemSetup.dpmVersion = 2020;
                }
                else
                {
                    currentSystemSetup.dpmVersion = 2025;
                }

                if (GetResult(iso15415Version2011.IsChecked))
                {
                    currentSystemSetup.iso15415Version = 2011;
                }
                else
                {
                    currentSystemSetup.iso15415Version = 2024;
                }

                // The 15416 version is written in the 2D block from the 1D radios: 2024,
                // continuous grading as 2016, or legacy as 2000. The 1D block stores the matching
                // useContinuousGrade flag.
                if (GetResult(rb154162024.IsChecked))
                {
                    currentSystemSetup.iso15416Version = 2024;
                }
                else if (GetResult(rbContinuousGrading15416.IsChecked))
                {
                    currentSystemSetup.iso15416Version = 2016;
                }
                else
                {
                    currentSystemSetup.iso15416Version = 2000;
                }

                currentSystemSetup.enableDpmGrade = GetResult(aimDpm.IsChecked);
                currentSystemSetup.printDPMdetails = GetResult(aimDpm_QualityParameters.IsChecked);
                currentSystemSetup.suppressDPMonFail = GetResult(aimDpm_SuppressFailure.IsChecked);
                // IsEnabled is part of the test, so a ticked but disabled AS9132 box is not saved
                // as on. The same applies to iso16022 below.
                currentSystemSetup.printAs9132 = GetResult(as9132.IsChecked) && as9132.IsEnabled;
                currentSystemSetup.printAS9132details = GetResult(as9132_QualityParameters.IsChecked);
                currentSystemSetup.printAS9132ClockTrackDetails = GetResult(as9132_AdvancedDetails.IsChecked);
                currentSystemSetup.suppressAS9132onFail = GetResult(as9132_SuppressFailure.IsChecked);
                currentSystemSetup.printAim = GetResult(iso16022.IsChecked) && iso16022.IsEnabled;
                currentSystemSetup.printAIMdetails = GetResult(iso16022_QualityParameters.IsChecked);
                currentSystemSetup.suppressISO16022onFail = GetResult(iso16022_SuppressFailure.IsChecked);
                // These combined flags are true only when every part is still checked. On the next
                // load they force the parts back on.
                currentSystemSetup.printIsoAs = GetResult(iso15415.IsChecked) &&
                                                GetResult(iso15415_SuppressFailure.IsChecked) &&
                                                GetResult(as9132.IsChecked) &&
                                                as9132.IsEnabled &&
                                                GetResult(as9132_SuppressFailure.IsChecked);
                currentSystemSetup.printIsoAim = GetResult(iso15415.IsChecked) &&
                                                 GetResult(aimDpm.IsChecked);

                if (GetResult(rbQRPolyFilm.IsChecked))
                {
                    currentSystemSetup.qrReducedQZMode = 1;
                }
                else if (GetResult(rbQRMobile.IsChecked))
                {
                    currentSystemSetup.qrReducedQZMode = 2;
                }
                else
                {
                    currentSystemSetup.qrReducedQZMode = 0;
                }

                if (GetResult(rbStabWarn.IsChecked))
                {
                    currentSystemSetup.dataMatrixStabilityMode = 1;
                }
                else if (GetResult(rbStabFail.IsChecked))
                {
                    currentSystemSetup.dataMatrixStabilityMode = 2;
                }
                else
                {
                    currentSystemSetup.dataMatrixStabilityMode = 0;
                }

                currentSystemSetup.printCwsYield = false;
                // If no rotation radio is checked, ImageRotation keeps its previous value.
                if (GetResult(rbImgRotationNone.IsChecked))
                {
                    currentSystemSetup.ImageRotation = SystemSettings.ImageRotations.None;
                }
                else if (GetResult(rbImgRotationFlipX.IsChecked))
                {
                    currentSystemSetup.ImageRotation = SystemSettings.ImageRotations.FlipX;
                }
                else if (GetResult(rbImgRotationFlipY.IsChecked))
                {
                    currentSystemSetup.ImageRotation = SystemSettings.ImageRotations.FlipY;
                }
                else if (GetResult(rbImgRotationRotate.IsChecked))
                {
                    currentSystemSetup.ImageRotation = SystemSettings.ImageRotations.FlipXY;
                }

                currentSystemSetup.disableFlippingForResults = GetResult(cbDisableFlippingForResults.IsChecked);
            }

            // 1D values are written under the 1D context. This block runs right after the 2D
            // block, so both contexts are saved in a single save pass.
            if (editSymbolOptions)
            {
                currentSystemSetup.activeContext = SystemSettings.ContextType.Context1D;
                currentSystemSetup.verifyPdf = GetResult(pdf.IsChecked);
                currentSystemSetup.verifyUpdf = GetResult(uPdf.IsChecked);
                currentSystemSetup.verifyPharma = GetResult(pharma.IsChecked);
                currentSystemSetup.verifyMSI = GetResult(msiPlessy.IsChecked);
                currentSystemSetup.verifyRss = GetResult(rss.IsChecked);

                if (rssName.SelectedIndex == 0)
                {
                    currentSystemSetup.rssNameSelect = 0;
                }
                else if (rssName.SelectedIndex == 1)
                {
                    currentSystemSetup.rssNameSelect = 1;
                }

                currentSystemSetup.verifyQr = false;
                currentSystemSetup.verifyDmx = false;
                currentSystemSetup.verifyAztec = false;
                currentSystemSetup.verifyMaxi = false;
                currentSystemSetup.verifyPn = false;

                if (!GetResult(use1DGs1.IsChecked))
                {
                    if (GetResult(gs1FormatCheck1D.IsChecked))
                    {
                        currentSystemSetup.uccMode = 4;
                    }
                    else
                    {
                        currentSystemSetup.uccMode = 0;
                    }
                }
                else if (GetResult(gs1Auto1D.IsChecked))
                {
                    currentSystemSetup.uccMode = 3;
                }
                else if (GetResult(gs1Always1D.IsChecked))
                {
                    currentSystemSetup.uccMode = 2;
                }

                currentSystemSetup.checkHIBC = GetResult(hibc1D.IsChecked);
                currentSystemSetup.enableISO15434 = GetResult(iso15434_1D.IsChecked);
                currentSystemSetup.iso15434Always = GetResult(iso15434Always1D.IsChecked);
                currentSystemSetup.iso15434Auto = GetResult(iso15434Auto1D.IsChecked);
                // The N/A text stores Don't Check. Otherwise CheckValidPassGrade decides whether
                // the 1D combo text is stored, and it returns true in every case.
                if (passGrade1D.Text == (string)ApplicationInfo.TCControl.StringResources["passGradeNA"])
                {
                    currentSystemSetup.passGrade = "Don't Check";
                }
                else if (CheckValidPassGrade())
                {
                    currentSystemSetup.passGrade = passGrade1D.Text;
                }

                // An invalid scan count leaves the dialog open. It clears disableEvents so the
                // handlers work again, but keeps everything already written in the 2D block and
                // earlier in this block.
                if (ValidateScanNumber(numScans.Text))
                {
                    currentSystemSetup.scanCount = Convert.ToInt32(numScans.Text, nfi);
                }
                else
                {
                    disableEvents = false;
                    return;
                }

                // The first size string found in the selected text wins, checked in the order 3,
                // 5, 6, 10, 20. Auto with emulation allowed stores laserSpotWidth with bit 128
                // set; for example, width 6 gives 134. If nothing matches, spotSize is left
                // unchanged.
                if (isLaserActive)
                {
                    if (spotSize.Text.Contains("3"))
                    {
                        currentSystemSetup.spotSize = 3;
                    }
                    else if (spotSize.Text.Contains("5"))
                    {
                        currentSystemSetup.spotSize = 5;
                    }
                    else if (spotSize.Text.Contains("6"))
                    {
                        currentSystemSetup.spotSize = 6;
                    }
                    else if (spotSize.Text.Contains("10"))
                    {
                        currentSystemSetup.spotSize = 10;
                    }
                    else if (spotSize.Text.Contains("20"))
                    {
                        currentSystemSetup.spotSize = 20;
                    }
                    else if (spotSize.Text.Contains(ApplicationInfo.TCControl.StringResources["apertureAuto"].ToString()) && currentSystemSetup.allow_emulated_aperture)
                    {
                        currentSystemSetup.spotSize = currentSystemSetup.laserSpotWidth;
                        currentSystemSetup.spotSize |= 128;
                    }
                }
                else if (aperture1D.Text.Contains(apertureValues[1]))
                {
                    // The load pass finds this text with a lower-case search for auto aperture.
                    currentSystemSetup.txtImgAper = "Auto Aperture";
                }
                else
                {
                    // For the 1D aperture (dim 1), SanitizeApertureText does no N/A or auto
                    // mapping, so text it cannot parse becomes "0".
                    currentSystemSetup.txtImgAper = SanitizeApertureText(aperture1D.Text, 1);
                }

                switch (i25Name.SelectedIndex)
                {
                    case 0:
                        currentSystemSetup.selectI25ITF14 = 0;
                        break;
                    case 1:
                        currentSystemSetup.selectI25ITF14 = 1;
                        break;
                }

                // msiMode is rebuilt from scratch: index 0 sets bit 0, index 1 sets bits 0 and 1,
                // and the check digit adds bit 2. Example: index 1 with the check digit gives 7.
                currentSystemSetup.msiMode = 0;
                if (msiModesCmbBx.SelectedIndex == 0)
                {
                    currentSystemSetup.msiMode |= 1;
                }
                else if (msiModesCmbBx.SelectedIndex == 1)
                {
                    currentSystemSetup.msiMode |= 3;
                }

                if (msiChkDgt.IsChecked == true)
                {
                    currentSystemSetup.msiMode |= 4;
                }

                switch (upcSup.SelectedIndex)
                {
                    case 1:
                        currentSystemSetup.selectUpcSup = 1;
                        break;
                    case 2:
                        currentSystemSetup.selectUpcSup = 2;
                        break;
                    case 3:
                        currentSystemSetup.selectUpcSup = 5;
                        break;
                    default:
                        currentSystemSetup.selectUpcSup = 0;
                        break;
                }

                // Inverse of the load mapping. Index 3 is the only one that sets
                // enableInvertImage, and it stores newNegativeEnable 0.
                if (mode.SelectedIndex == 0)
                {
                    currentSystemSetup.newNegativeEnable = 0;
                    currentSystemSetup.enableInvertImage = false;
                }
                else if (mode.SelectedIndex == 1)
                {
                    currentSystemSetup.newNegativeEnable = 1;
                    currentSystemSetup.enableInvertImage = false;
                }
                else if (mode.SelectedIndex == 2)
                {
                    currentSystemSetup.newNegativeEnable = 2;
                    currentSystemSetup.enableInvertImage = false;
                }
                else if (mode.SelectedIndex == 3)
                {
                    currentSystemSetup.newNegativeEnable = 0;
                    currentSystemSetup.enableInvertImage = true;
                }

                currentSystemSetup.linearAutoDetect = GetResult(linearAutoDetect.IsChecked);
                currentSystemSetup.ladderOrientation = GetResult(ladderOrientation.IsChecked);
                // The lifted ! keeps null as null, so an indeterminate Full box stores false, the
                // same as a checked one.
                currentSystemSetup.LegacyRSSLguardBarChecking = GetResult(!LegacyRSSLguardBarCheckingFull.IsChecked);

                if (cbLaserEmulationMode.SelectedIndex == 0)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.None;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 1)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.unidirectional;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 2)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.multidirectional;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 3)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.DiamondTel;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 4)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.TriplePass;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 5)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.diamond_robot;
                }
                else if (cbLaserEmulationMode.SelectedIndex == 6)
                {
                    currentSystemSetup.LaserSimulation = SystemSettings.LaserSimulations.diamond_robot_reverse;
                }

                // The 1D context never keeps X dimension or stick limits, always sets printAve,
                // and has DPM grading and Unicode data turned off.
                currentSystemSetup.stickMax = 0;
                currentSystemSetup.stickMin = 0;
                currentSystemSetup.xDimMax = 0;
                currentSystemSetup.xDimMin = 0;
                currentSystemSetup.txtInclNd = "0";
                currentSystemSetup.txtLedMode = "0";
                currentSystemSetup.printAve = true;
                currentSystemSetup.printISOdetails = GetResult(qualityParameters1D.IsChecked);
                currentSystemSetup.printGrid = GetResult(letterGrid.IsChecked);
                currentSystemSetup.printValueGrid = GetResult(valueGrid.IsChecked);
                currentSystemSetup.printBars = GetResult(elementWidths.IsChecked);
                currentSystemSetup.printSrp = GetResult(srp.IsChecked);
                currentSystemSetup.printImage = GetResult(symbolImage1D.IsChecked) && symbolImage1D.IsEnabled;
                currentSystemSetup.printCws = GetResult(codewords1D.IsChecked);
                currentSystemSetup.printSec = GetResult(eccDetails1D.IsChecked);
                currentSystemSetup.printTrad = GetResult(traditionalParameters1D.IsChecked);
                currentSystemSetup.printEncodationTable = GetResult(encodationTbl_1D.IsChecked);
                currentSystemSetup.printCwsYield = GetResult(codewordYieldChkBx_1D.IsChecked);
                // Both continuous grading and the 2024 radio count as continuous. Only legacy
                // stores false.
                currentSystemSetup.useContinuousGrade = GetResult(rbContinuousGrading15416.IsChecked) ||
                                                        GetResult(rb154162024.IsChecked);
                currentSystemSetup.enableDpmGrade = false;
                currentSystemSetup.unicodeData = false;
            }

            if (editGlobalOptions)
            {
                currentSystemSetup.metricSystem = GetResult(metric.IsChecked);
                currentSystemSetup.outputTenScansToExcel = GetResult(csvDetails.IsChecked);
                currentSystemSetup.enableAutoPrint = GetResult(autoPrint.IsChecked);
                currentSystemSetup.enableAutoSummaryPrint = GetResult(autoPrintSummaryReport.IsChecked);
                currentSystemSetup.enableAutoPrintStrip = GetResult(autoPrintStrip.IsChecked);

                // Inverse of the load swap: index 1 stores type 2 and index 2 stores type 1.
                if (stripPrinterType.SelectedIndex == 0)
                {
                    currentSystemSetup.printerType = 0;
                }
                else if (stripPrinterType.SelectedIndex == 1)
                {
                    currentSystemSetup.printerType = 2;
                }
                else if (stripPrinterType.SelectedIndex == 2)
                {
                    currentSystemSetup.printerType = 1;
                }

                if (GetResult(autoPromptExcel.IsChecked))
                {
                    currentSystemSetup.excelFile = "true";
                }
                else
                {
                    currentSystemSetup.excelFile = "false";
                }
                currentSystemSetup.saveReport = GetResult(saveReport.IsChecked);
                currentSystemSetup.saveSummaryReport = GetResult(saveSummaryReport.IsChecked);

                // Both the literal sentinel and its localized display text are stored as "Not
                // Set", which the load pass translates again.
                if (reportPath.Text == "Not Set" || reportPath.Text == (string)ApplicationInfo.TCControl.StringResources["notSet"])
                {
                    currentSystemSetup.reportPath = "Not Set";
                }
                else
                {
                    currentSystemSetup.reportPath = reportPath.Text;
                }

                if (summaryReportPath.Text == "Not Set" || summaryReportPath.Text == (string)ApplicationInfo.TCControl.StringResources["notSet"])
                {
                    currentSystemSetup.reportSummaryPath = "Not Set";
                }
                else
                {
                    currentSystemSetup.reportSummaryPath = summaryReportPath.Text;
                }

                currentSystemSetup.pdfAppendMode = GetResult(appendReport.IsChecked);
                currentSystemSetup.pdfSummaryAppendMode = GetResult(summaryAppendReport.IsChecked);
                if (appendPath.Text == "Not Set" || appendPath.Text == (string)ApplicationInfo.TCControl.StringResources["notSet"])
                {
                    currentSystemSetup.reportFileToAppend = "Not Set";
                }
                else
                {
                    currentSystemSetup.reportFileToAppend = appendPath.Text;
                }

                if (summaryAppendPath.Text == "Not Set" || summaryAppendPath.Text == (string)ApplicationInfo.TCControl.StringResources["notSet"])
                {
                    currentSystemSetup.reportSummaryFileToAppend = "Not Set";
                }
                else
                {
                    currentSystemSetup.reportSummaryFileToAppend = summaryAppendPath.Text;
                }

                currentSystemSetup.outputPDF = GetResult(pdfOutput.IsChecked);
                currentSystemSetup.outputTXT = GetResult(textOutput.IsChecked);
                currentSystemSetup.outputCSV = GetResult(csvOutput.IsChecked);
                currentSystemSetup.outputHTML = GetResult(htmlOutput.IsChecked);
            }

            // The context left active matches the selected tab. On the 2D tab, MIL-130 together
            // with GS1 blocks the close. That check comes after every value has been written, so
            // the settings already hold the conflicting choice.
            if (editSymbolOptions)
            {
                if (tabControl.SelectedItem == twoDimTab)
                {
                    currentSystemSetup.activeContext = SystemSettings.ContextType.Context2D;
                    if ((currentSystemSetup.printMil130Grade || GetResult(uidFormat.IsChecked)) && GetResult(use2DGs1.IsChecked))
                    {
                        MessageBox.Show("Please uncheck GS1 Data Format or\nuncheck MIL-130", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        disableEvents = false;
                        return;
                    }
                }
                else
                {
                    currentSystemSetup.activeContext = SystemSettings.ContextType.Context1D;
                }
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns true for any input.
        /// </summary>
        private bool validatePassGradeString(string PassGradeString)
        {
            return true;
        }

        /// <summary>
        /// Only an exception from validatePassGradeString changes anything: the combo text then
        /// becomes Don't Check and the result is still true.
        /// </summary>
        private bool CheckValidPassGrade()
        {
            bool retVal = false;
            try
            {
                retVal = validatePassGradeString(passGrade1D.Text);
            }
            catch (Exception)
            {
                passGrade1D.Text = "Don't Check";
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Reapplies, on the fly, the dataMatrix rules from MakeSettingsConsistent: the AS9132 and
        /// ISO 16022 option groups, and whether GS1 is available.
        /// </summary>
        private void dataMatrix_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            as9132Options.IsEnabled = GetResult(dataMatrix.IsChecked);
            iso16022Options.IsEnabled = GetResult(dataMatrix.IsChecked);
            if (!GetResult(dataMatrix.IsChecked) && !GetResult(aztec.IsChecked) && !GetResult(qr.IsChecked))
                use2DGs1.IsChecked = use2DGs1.IsEnabled = false;
            else
                use2DGs1.IsEnabled = true;
        }

        /// <summary>
        /// GS1 and MIL-130 exclude each other: checking GS1 clears useMilStd, and unchecking GS1
        /// leaves useMilStd alone. With GS1 on, Auto is marked if no mode is, and the GS1 format
        /// check is forced and locked. With GS1 off, the format check is unlocked and cleared, and
        /// ISO 15434 becomes available again.
        /// </summary>
        private void use2DGs1_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            gs1Auto2D.IsEnabled = GetResult(use2DGs1.IsChecked);
            gs1Always2D.IsEnabled = GetResult(use2DGs1.IsChecked);

            useMilStd.IsChecked = GetResult(useMilStd.IsChecked) && !GetResult(use2DGs1.IsChecked);

            if (GetResult(use2DGs1.IsChecked) && !GetResult(gs1Auto2D.IsChecked) && !GetResult(gs1Always2D.IsChecked))
                gs1Auto2D.IsChecked = true;

            if (GetResult(use2DGs1.IsChecked))
            {
                gs1FormatCheck2D.IsChecked = true;
                gs1FormatCheck2D.IsEnabled = false;
                iso15434_2D.IsEnabled = false;
            }
            else
            {
                gs1FormatCheck2D.IsEnabled = true;
                gs1FormatCheck2D.IsChecked = false;
                iso15434_2D.IsEnabled = true;
            }
            // The 15434 mode buttons are enabled only while ISO 15434 is checked, and Auto is
            // marked if neither mode is.
            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                iso15434Auto2D.IsChecked = true;
        }

        /// <summary>
        /// Enables the report path and format choices with saveReport, then makes sure at least one
        /// output format is on.
        /// </summary>
        private void saveReport_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            reportPath.IsEnabled = GetResult(saveReport.IsChecked);
            reportPathBrowse.IsEnabled = GetResult(saveReport.IsChecked);
            fileFormatOptions.IsEnabled = GetResult(saveReport.IsChecked);
            shouldPDFturnedOn();
        }

        /// <summary>
        /// Appending forces PDF output on and enables the append path controls. Unchecking it
        /// leaves PDF output as it is.
        /// </summary>
        private void appendReport_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            pdfOutput.IsChecked = GetResult(pdfOutput.IsChecked) || GetResult(appendReport.IsChecked);
            appendPath.IsEnabled = GetResult(appendReport.IsChecked);
            appendPathBrowse.IsEnabled = GetResult(appendReport.IsChecked);
        }

        /// <summary>
        /// Enables the AS9132 sub-options with the box. Under MIL-130, unchecking AS9132 when no
        /// other required standard for the letter remains opens a choice. For L the choice is
        /// ISO16022, for L-ch 1 and M it is ISO15415, and for M-ch 1, N and N-ch 1 it is ISO15415
        /// or AIM-DPM. Any answer other than the listed alternatives, including closing the box,
        /// checks AS9132 again.
        /// </summary>
        private void as9132_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            as9132_SuppressFailure.IsEnabled = GetResult(as9132.IsChecked);
            as9132_AdvancedDetails.IsEnabled = GetResult(as9132.IsChecked);
            as9132_QualityParameters.IsEnabled = GetResult(as9132.IsChecked);

            if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked) && !GetResult(as9132.IsChecked))
            {
                if (milLetter.Text == "L" && !GetResult(iso16022.IsChecked))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate ISO16022");
                    buttons.Add("Activate AS9132");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL 130 STD {0}, ISO16022 or AS9132 must be selected.", milLetter.Text), buttons, this, Icon);
                    if (answer == "Activate ISO16022")
                        iso16022.IsChecked = true;
                    else
                        as9132.IsChecked = true;
                }
                else if (!GetResult(iso15415.IsChecked) && (milLetter.Text == "L-ch 1" || milLetter.Text == "M"))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate ISO15415");
                    buttons.Add("Activate AS9132");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL 130 STD {0}, ISO15415 or AS9132 must be selected.", milLetter.Text), buttons, this, Icon);
                    if (answer == "Activate ISO15415")
                        iso15415.IsChecked = true;
                    else
                        as9132.IsChecked = true;
                }
                else if (!GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked) &&
                    (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1"))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate ISO15415");
                    buttons.Add("Activate AIM-DPM");
                    buttons.Add("Activate AS9132");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL STD 130 {0}, ISO15415, AIM-DPM, or AS9132 must be selected.", milLetter.Text), buttons, this, Icon);
                    if (answer == "Activate ISO15415")
                        iso15415.IsChecked = true;
                    else if (answer == "Activate AIM-DPM")
                        aimDpm.IsChecked = true;
                    else
                        as9132.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Enables the DPM sub-options and the X dimension group. Under MIL-130, checking DPM for
        /// L, L-ch 1 or M is refused with a message and the box is cleared. Unchecking it for M-ch
        /// 1, N or N-ch 1, with neither ISO15415 nor AS9132 on, asks which standard to turn on; any
        /// other answer checks DPM again.
        /// </summary>
        private void aimDpm_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            xDimOptions.IsEnabled = GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked);

            aimDpm_SuppressFailure.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpm_EccDetails.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpm_Codewords.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpm_ModValues.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpm_QualityParameters.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpmVersion2011.IsEnabled = GetResult(aimDpm.IsChecked);
            aimDpmVersion2020.IsEnabled = GetResult(aimDpm.IsChecked);

            if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
            {
                if (GetResult(aimDpm.IsChecked) && (
                    milLetter.Text == "L" || milLetter.Text == "L-ch 1" || milLetter.Text == "M"))
                {
                    string message = string.Format("AIM-DPM does not apply to MIL-130 STD {0}.{1}AIM-DPM applies to MIL-130 Standards M-ch 1, N, and N-ch 1.", milLetter.Text, Environment.NewLine);
                    MessageBox.Show(message, "Not an Applicable Standard", MessageBoxButton.OK);
                    aimDpm.IsChecked = false;
                }
                else if (!GetResult(aimDpm.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(as9132.IsChecked) && (
                    milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1"))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate ISO15415");
                    buttons.Add("Activate AS9132");
                    buttons.Add("Activate AIM-DPM");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL STD 130 {0}, ISO15415, AS9132, or AIM-DPM must be selected.", milLetter.Text),
                            buttons, this, Icon);

                    if (answer == "Activate AS9132")
                        as9132.IsChecked = true;
                    else if (answer == "Activate ISO15415")
                        iso15415.IsChecked = true;
                    else
                        aimDpm.IsChecked = true;
                }
            }

            // For the letters that allow DPM, the X dimension limits are reset to the defaults of
            // 7.5 mil and 25 mil whenever DPM or dot peen is on.
            if (GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked))
            {
                if (GetResult(mil130Std.IsChecked))
                {
                    if (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1")
                    {
                        xDimMin.Text = _xdimdefault;
                        xDimMax.Text = "25 mil";
                    }
                }
            }
        }

        /// <summary>
        /// Enables all ISO 15415 sub-options, including both version radios, only while ISO 15415
        /// is checked.
        /// </summary>
        private void iso15415_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_SuppressFailure.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415_EccDetails.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415_Codewords.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415_ModValues.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415_QualityParameters.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415Version2011.IsEnabled = GetResult(iso15415.IsChecked);
            iso15415Version2024.IsEnabled = GetResult(iso15415.IsChecked);
        }

        /// <summary>
        /// The ECC detail box is shared by three standards, and a change in any one copies to the
        /// other two. WPF raises Checked or Unchecked only when the value actually changes, so the
        /// copies stop after one round.
        /// </summary>
        private void iso15415_EccDetails_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            aimDpm_EccDetails.IsChecked = GetResult(iso15415_EccDetails.IsChecked);
            iso16022_EccDetails.IsChecked = GetResult(iso15415_EccDetails.IsChecked);
        }

        private void aimDpm_EccDetails_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_EccDetails.IsChecked = GetResult(aimDpm_EccDetails.IsChecked);
            iso16022_EccDetails.IsChecked = GetResult(aimDpm_EccDetails.IsChecked);
        }

        private void iso16022_EccDetails_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_EccDetails.IsChecked = GetResult(iso16022_EccDetails.IsChecked);
            aimDpm_EccDetails.IsChecked = GetResult(iso16022_EccDetails.IsChecked);
        }

        /// <summary>
        /// The module value boxes for ISO 15415 and DPM are kept equal in both directions.
        /// </summary>
        private void iso15415_ModValues_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            aimDpm_ModValues.IsChecked = GetResult(iso15415_ModValues.IsChecked);
        }

        private void aimDpm_ModValues_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_ModValues.IsChecked = GetResult(aimDpm_ModValues.IsChecked);
        }

        /// <summary>
        /// Codeword boxes are mirrored across the three standards, like the ECC boxes.
        /// </summary>
        private void iso15415_Codewords_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            aimDpm_Codewords.IsChecked = GetResult(iso15415_Codewords.IsChecked);
            iso16022_Codewords.IsChecked = GetResult(iso15415_Codewords.IsChecked);
        }

        private void aimDpm_Codewords_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_Codewords.IsChecked = GetResult(aimDpm_Codewords.IsChecked);
            iso16022_Codewords.IsChecked = GetResult(aimDpm_Codewords.IsChecked);
        }

        private void iso16022_Codewords_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso15415_Codewords.IsChecked = GetResult(iso16022_Codewords.IsChecked);
            aimDpm_Codewords.IsChecked = GetResult(iso16022_Codewords.IsChecked);
        }

        /// <summary>
        /// Warns when ISO 15415 is graded under a letter that expects a 5 mil aperture and
        /// apertureDM shows any other text, then resets the X dimension defaults for the DPM
        /// letters. Finally mil130Std, uidFormat and the letter combo are tied to useMilStd again,
        /// so mil130Std cannot be unchecked on its own while useMilStd is checked.
        /// </summary>
        private void mil130Std_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            if (GetResult(mil130Std.IsChecked) && GetResult(iso15415.IsChecked))
            {
                if (milLetter.Text == "L-ch 1" ||
                    milLetter.Text == "M" ||
                    milLetter.Text == "M-ch 1" ||
                    milLetter.Text == "N" ||
                    milLetter.Text == "N-ch 1")
                {
                    // This is an exact text comparison, so "5.0 mil" or a comma-separated form
                    // also triggers the warning.
                    if (apertureDM.Text != "5 mil")
                    {
                        MessageBox.Show(string.Format("Aperture must be 5 mil per MIL 130 STD {0}.", milLetter.Text), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }

            if (GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked))
            {
                if (GetResult(mil130Std.IsChecked))
                {
                    if (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1")
                    {
                        xDimMin.Text = _xdimdefault;
                        xDimMax.Text = "25 mil";
                    }
                }
            }

            milLetter.IsEnabled = GetResult(useMilStd.IsChecked);
            mil130Std.IsChecked = mil130Std.IsEnabled = GetResult(useMilStd.IsChecked);
            uidFormat.IsChecked = uidFormat.IsEnabled = GetResult(useMilStd.IsChecked);
            if (milLetter.Text == "None" || milLetter.Text == "")
            {
                if (GetResult(useMilStd.IsChecked))
                    milLetter.Text = "N";
            }
        }

        /// <summary>
        /// The X dimension group depends on both DPM and dot peen, so this runs on every change to
        /// either box.
        /// </summary>
        private void dotPeen_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            xDimOptions.IsEnabled = GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked);
        }

        private void rss_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            rssName.IsEnabled = GetResult(rss.IsChecked);
        }

        /// <summary>
        /// Parses an X dimension into tenths of a mil. Text containing "mil" or a separator is
        /// taken as mils and multiplied by 10. N/A gives 0, and a bare number is taken as tenths
        /// already. Parse errors give 0. Examples: "25 mil" gives 250, "7,5 mil" in a comma culture
        /// gives 75, and "250" gives 250.
        /// </summary>
        int convertXdim(string xdim)
        {
            bool mils = false;
            string xdimTmp = xdim;

            if (xdimTmp.IndexOf("mil") != -1 || xdimTmp.IndexOf(".") != -1 || xdimTmp.IndexOf(",") != -1)
            {
                mils = true;
                xdimTmp = xdimTmp.Replace(" ", "");
                xdimTmp = xdimTmp.Replace("mil", "");
            }
            else if (xdimTmp.IndexOf("N/A") != -1)
            {
                xdimTmp = "0";
            }

            int retVal;
            try
            {
                if (mils)
                {
                    retVal = (int)(Convert.ToDouble(xdimTmp, cfi) * 10.0);
                }
                else
                {
                    retVal = (int)Convert.ToDouble(xdimTmp, cfi);
                }
            }
            catch (Exception)
            {
                retVal = 0;
            }
            return retVal;
        }

        /// <summary>
        /// Unchecking the letter grid also clears the value grid and perScanResults. Checking it
        /// restores neither.
        /// </summary>
        private void letterGrid_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            valueGrid.IsChecked = GetResult(valueGrid.IsChecked) && GetResult(letterGrid.IsChecked);
            perScanResults.IsChecked = GetResult(perScanResults.IsChecked) && GetResult(letterGrid.IsChecked);
        }

        /// <summary>
        /// Click fires only for user clicks, not for IsChecked set in code, so these MIL-130
        /// prompts run only on a direct toggle. ISO 15415 is refused for L. Unchecking it for L-ch
        /// 1 or M without AS9132, or for M-ch 1, N or N-ch 1 without AS9132 or DPM, asks what to
        /// turn on. Checking it for the other letters repeats the 5 mil aperture warning.
        /// </summary>
        private void iso15415_Click(object sender, RoutedEventArgs e)
        {
            if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
            {
                if (GetResult(iso15415.IsChecked) && milLetter.Text == "L")
                {
                    string message = string.Format("ISO15415 does not apply to MIL-130 STD L.{0}ISO15415 applies to all other MIL Standards.", Environment.NewLine);
                    MessageBox.Show(message, "Not an Applicable Standard", MessageBoxButton.OK);
                    iso15415.IsChecked = false;
                }
                else if (!GetResult(iso15415.IsChecked) && !GetResult(as9132.IsChecked) && (milLetter.Text == "L-ch 1" || milLetter.Text == "M"))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate AS9132");
                    buttons.Add("Activate ISO15415");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL STD 130 {0}, ISO15415 or AS9132 must be selected.", milLetter.Text),
                            buttons, this, Icon);

                    if (answer == "Activate AS9132")
                        as9132.IsChecked = true;
                    else
                        iso15415.IsChecked = true;
                }
                else if (!GetResult(iso15415.IsChecked) && !GetResult(as9132.IsChecked) && !GetResult(aimDpm.IsChecked) &&
                    (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1"))
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate AS9132");
                    buttons.Add("Activate AIM-DPM");
                    buttons.Add("Activate ISO15415");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL STD 130 {0}, ISO15415, AS9132, or AIM-DPM must be selected.", milLetter.Text),
                            buttons, this, Icon);

                    if (answer == "Activate AS9132")
                        as9132.IsChecked = true;
                    else if (answer == "Activate AIM-DPM")
                        aimDpm.IsChecked = true;
                    else
                        iso15415.IsChecked = true;
                }
                else if (GetResult(iso15415.IsChecked))
                {
                    if (milLetter.Text == "L-ch 1" ||
                        milLetter.Text == "M" ||
                        milLetter.Text == "M-ch 1" ||
                        milLetter.Text == "N" ||
                        milLetter.Text == "N-ch 1")
                    {
                        if (apertureDM.Text != "5 mil")
                        {
                            MessageBox.Show(string.Format("Aperture must be 5 mil for ISO 15415 per MIL 130 STD {0}.", milLetter.Text), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Under MIL-130, ISO 16022 is required for L unless AS9132 is on, and it is refused for
        /// every other letter. Any answer other than AS9132 checks ISO 16022 again.
        /// </summary>
        private void iso16022_Click(object sender, RoutedEventArgs e)
        {
            if (GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
            {
                if (!GetResult(iso16022.IsChecked) && !GetResult(as9132.IsChecked) && milLetter.Text == "L")
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Activate AS9132");
                    buttons.Add("Activate ISO16022");

                    string answer = CustomButtonMessageBox.Show("MIL 130 Minimum Standard Requirements",
                            string.Format("Under MIL STD 130 {0}, AS9132 or ISO16022 must be selected.", milLetter.Text),
                            buttons, this, Icon);

                    if (answer == "Activate AS9132")
                        as9132.IsChecked = true;
                    else
                        iso16022.IsChecked = true;
                }
                else if (GetResult(iso16022.IsChecked) && milLetter.Text != "L")
                {
                    string message = string.Format("ISO16022 does not apply to MIL 130 STD {0}.{1}ISO16022 only applies to MIL 130 STD L.", milLetter.Text, Environment.NewLine);
                    MessageBox.Show(message, "Not an Applicable Standard", MessageBoxButton.OK);
                    iso16022.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Resets the X dimension defaults for the DPM letters. Checking dot peen under L, L-ch 1
        /// or M offers a switch to N, M-ch 1 or N-ch 1; any other answer clears dot peen. Changing
        /// milLetter.Text here does not run milLetter_SelectionChanged, which fires only on a
        /// selection change.
        /// </summary>
        private void dotPeen_Click(object sender, RoutedEventArgs e)
        {
            if (GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked))
            {
                if (GetResult(mil130Std.IsChecked))
                {
                    if (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1")
                    {
                        xDimMin.Text = _xdimdefault;
                        xDimMax.Text = "25 mil";
                    }
                }
            }

            if (GetResult(dotPeen.IsChecked) && GetResult(useMilStd.IsChecked) && GetResult(mil130Std.IsChecked))
            {
                if (milLetter.Text == "L" || milLetter.Text == "L-ch 1" || milLetter.Text == "M")
                {
                    List<string> buttons = new List<string>();
                    buttons.Add("Use MIL-STD-130-N");
                    buttons.Add("Use MIL-STD-130-M-ch 1");
                    buttons.Add("Use MIL-STD-130-N-ch 1");
                    buttons.Add("Do not use dot peen");

                    string answer = CustomButtonMessageBox.Show("Incompatible Settings",
                            string.Format("Dot Peen is not compatible with MIL-STD-130-{0}.", milLetter.Text),
                            buttons, this, Icon);

                    if (answer == "Use MIL-STD-130-N")
                        milLetter.Text = "N";
                    else if (answer == "Use MIL-STD-130-M-ch 1")
                        milLetter.Text = "M-ch 1";
                    else if (answer == "Use MIL-STD-130-N-ch 1")
                        milLetter.Text = "N-ch 1";
                    else
                        dotPeen.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// This handler has no disableEvents check, so it also runs during loading.
        /// </summary>
        private void usePassGrade2D_CheckedChanged(object sender, RoutedEventArgs e)
        {
            passGrade2D.IsEnabled = GetResult(usePassGrade2D.IsChecked);
        }

        /// <summary>
        /// While disableEvents is set, lost-focus and left-button events are marked handled, so
        /// they do not go on to the handlers after this one.
        /// </summary>
        private void EventGate_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            e.Handled = disableEvents;
        }

        private void EventGate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = disableEvents;
        }

        /// <summary>
        /// Turning PDF off also turns appending off, because appending needs PDF. shouldPDFturnedOn
        /// then turns PDF back on if saving is enabled and no other format is left.
        /// </summary>
        private void pdfOutput_Click(object sender, RoutedEventArgs e)
        {
            appendReport.IsChecked = GetResult(appendReport.IsChecked) && GetResult(pdfOutput.IsChecked);
            shouldPDFturnedOn();
        }

        /// <summary>
        /// perScanResults drives both grid boxes: the letter grid copies its state, and the value
        /// grid can stay checked only while perScanResults is checked.
        /// </summary>
        private void perScanResults_Click(object sender, RoutedEventArgs e)
        {
            valueGrid.IsChecked = GetResult(valueGrid.IsChecked) && GetResult(perScanResults.IsChecked);
            letterGrid.IsChecked = GetResult(perScanResults.IsChecked);
            valueGrid.IsEnabled = GetResult(perScanResults.IsChecked);
            letterGrid.IsEnabled = GetResult(perScanResults.IsChecked);
        }

        /// <summary>
        /// Refills the X dimension combos when the group is enabled and shows N/A when it is
        /// disabled. disableEvents is raised around the changes so they cannot trigger handlers.
        /// When enabled, the values come from tempXDimMin and tempXDimMax, which hold the values
        /// from load time, not edits made since.
        /// </summary>
        private void xDimOptions_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            disableEvents = true;
            if (xDimOptions.IsEnabled)
            {
                if (tempXDimMax == 0)
                {
                    xDimMax.SelectedItem = xDimMax250;
                }
                else
                {
                    // Same tenths-to-mil conversion as the load pass; for example 250 becomes "25
                    // mil".
                    var cellSize = Convert.ToDouble(tempXDimMax, cfi) / 10.0;
                    xDimMax.Text = Convert.ToString(cellSize, cfi) + " mil";
                }

                if (tempXDimMin == 0)
                {
                    xDimMin.SelectedItem = xDimMin75;
                }
                else
                {
                    var cellSize = Convert.ToDouble(tempXDimMin, cfi) / 10.0;
                    xDimMin.Text = Convert.ToString(cellSize, cfi) + " mil";
                }

                xDimMinNA.Visibility = Visibility.Hidden;
                xDimMaxNA.Visibility = Visibility.Hidden;
            }
            else
            {
                xDimMinNA.Visibility = Visibility.Visible;
                xDimMaxNA.Visibility = Visibility.Visible;
                xDimMin.SelectedItem = xDimMinNA;
                xDimMax.SelectedItem = xDimMaxNA;
            }

            disableEvents = false;
        }

        /// <summary>
        /// Applies the same letter rules as MakeSettingsConsistent directly to the checkboxes,
        /// after the aperture warning. Once a letter is in place, the X dimension defaults are
        /// applied again for the DPM letters.
        /// </summary>
        private void milLetter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            if (GetResult(mil130Std.IsChecked) && GetResult(iso15415.IsChecked))
            {
                if (milLetter.Text == "L-ch 1" ||
                    milLetter.Text == "M" ||
                    milLetter.Text == "M-ch 1" ||
                    milLetter.Text == "N" ||
                    milLetter.Text == "N-ch 1")
                {
                    if (apertureDM.Text != "5 mil")
                    {
                        MessageBox.Show(string.Format("Aperture must be 5 mil per MIL 130 STD {0}.", milLetter.Text), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }

            if (milLetter.Text == "L")
            {
                iso15415.IsChecked = false;
                aimDpm.IsChecked = false;
                dotPeen.IsChecked = false;
                if (!GetResult(as9132.IsChecked) && !GetResult(iso16022.IsChecked))
                    iso16022.IsChecked = true;
            }
            else if (milLetter.Text == "L-ch 1")
            {
                iso16022.IsChecked = false;
                aimDpm.IsChecked = false;
                dotPeen.IsChecked = false;
                if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                    iso15415.IsChecked = true;
            }
            else if (milLetter.Text == "M")
            {
                iso16022.IsChecked = false;
                aimDpm.IsChecked = false;
                dotPeen.IsChecked = false;
                if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked))
                    iso15415.IsChecked = true;
            }
            else if (milLetter.Text == "M-ch 1")
            {
                iso16022.IsChecked = false;
                if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                    iso15415.IsChecked = true;
            }
            else if (milLetter.Text == "N" || milLetter.Text == "N-ch 1")
            {
                iso16022.IsChecked = false;
                if (!GetResult(as9132.IsChecked) && !GetResult(iso15415.IsChecked) && !GetResult(aimDpm.IsChecked))
                    iso15415.IsChecked = true;
            }

            if (GetResult(aimDpm.IsChecked) || GetResult(dotPeen.IsChecked))
            {
                if (milLetter.Text == "M-ch 1" || milLetter.Text == "N" || milLetter.Text == "N-ch 1")
                {
                    xDimMin.Text = _xdimdefault;
                    xDimMax.Text = "25 mil";
                }
            }
        }

        /// <summary>
        /// Enables the ISO 16022 sub-options only while ISO 16022 is checked.
        /// </summary>
        private void iso16022_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            iso16022_QualityParameters.IsEnabled = GetResult(iso16022.IsChecked);
            iso16022_Codewords.IsEnabled = GetResult(iso16022.IsChecked);
            iso16022_EccDetails.IsEnabled = GetResult(iso16022.IsChecked);
            iso16022_SuppressFailure.IsEnabled = GetResult(iso16022.IsChecked);
        }

        /// <summary>
        /// MIL-130 checks or clears its two sub-boxes and, with an empty letter, selects
        /// milLetterN. It also clears and locks both data format checks. Unchecking MIL-130 unlocks
        /// those checks without checking them again.
        /// </summary>
        private void useMilStd_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            mil130Std.IsChecked = GetResult(useMilStd.IsChecked);
            uidFormat.IsChecked = GetResult(useMilStd.IsChecked);
            if (milLetter.Text == "" && GetResult(useMilStd.IsChecked))
            {
                milLetterN.IsSelected = true;
            }

            if (GetResult(useMilStd.IsChecked))
            {
                iso15434_2D.IsChecked = false;
                iso15434_2D.IsEnabled = false;
                gs1FormatCheck2D.IsChecked = false;
                gs1FormatCheck2D.IsEnabled = false;
            }
            else
            {
                iso15434_2D.IsEnabled = true;
                gs1FormatCheck2D.IsEnabled = true;
            }
            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                iso15434Auto2D.IsChecked = true;
        }

        /// <summary>
        /// With averaging on, the angle combo is enabled. If angleNone is selected, it is hidden
        /// and angleAll5 is selected instead. With averaging off, the combo is disabled and shows
        /// angleNone.
        /// </summary>
        private void useAvgAngles_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            if (GetResult(useAvgAngles.IsChecked))
            {
                angle.IsEnabled = true;
                angleLabel.IsEnabled = true;
                if (angleNone.IsSelected)
                {
                    angleNone.IsSelected = false;
                    angleNone.Visibility = Visibility.Hidden;
                    angleAll5.IsSelected = true;
                }
            }
            else
            {
                angleLabel.IsEnabled = false;
                angleNone.Visibility = Visibility.Visible;
                angleNone.IsSelected = true;
                angle.IsEnabled = false;
            }
        }

        /// <summary>
        /// Same grid rule as perScanResults_Click, for changes made without a click.
        /// </summary>
        private void perScanResults_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            letterGrid.IsChecked = GetResult(perScanResults.IsChecked);
            valueGrid.IsChecked = GetResult(valueGrid.IsChecked) && GetResult(perScanResults.IsChecked);
            letterGrid.IsEnabled = GetResult(perScanResults.IsChecked);
            valueGrid.IsEnabled = GetResult(perScanResults.IsChecked);
        }

        /// <summary>
        /// GS1 for 1D forces and locks the GS1 format check, disables ISO 15434, and pins i25Name
        /// to index 1. Turning GS1 off clears the format check and moves i25Name back to index 0.
        /// </summary>
        private void use1DGs1_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            gs1Auto1D.IsEnabled = gs1Always1D.IsEnabled = GetResult(use1DGs1.IsChecked);
            if (GetResult(use1DGs1.IsChecked))
            {
                gs1FormatCheck1D.IsChecked = true;
                gs1FormatCheck1D.IsEnabled = false;
                iso15434_1D.IsEnabled = false;
                i25Name.SelectedIndex = 1;
                i25Name.IsEnabled = false;
            }
            else
            {
                gs1FormatCheck1D.IsEnabled = true;
                gs1FormatCheck1D.IsChecked = false;
                iso15434_1D.IsEnabled = true;
                i25Name.IsEnabled = true;
                i25Name.SelectedIndex = 0;
            }
            iso15434Auto1D.IsEnabled = iso15434_1D.IsChecked.Value;
            iso15434Always1D.IsEnabled = iso15434_1D.IsChecked.Value;
            if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                iso15434Auto1D.IsChecked = true;
        }

        /// <summary>
        /// Disabling the 1D pass grade puts the N/A text in the combo, which save_Click stores as
        /// Don't Check.
        /// </summary>
        private void usePassGrade1D_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            passGrade1D.IsEnabled = GetResult(usePassGrade1D.IsChecked);
            if (!passGrade1D.IsEnabled)
            {
                passGrade1D.Text = (string)ApplicationInfo.TCControl.StringResources["passGradeNA"];
            }
        }

        /// <summary>
        /// Toggles the sender's tooltip open or closed on mouse-up, for help icons that open on
        /// click rather than on hover.
        /// </summary>
        private void ToolTipElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (((FrameworkElement)sender).ToolTip as ToolTip).IsOpen = !(((FrameworkElement)sender).ToolTip as ToolTip).IsOpen;
        }

        /// <summary>
        /// Closes the 1D aperture help tooltip if it is open, so a tooltip opened by click does not
        /// stay on screen after the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (apertureHelp1D != null && apertureHelp1D.ToolTip != null && (apertureHelp1D.ToolTip as ToolTip).IsOpen)
            {
                (apertureHelp1D.ToolTip as ToolTip).IsOpen = false;
            }
        }

        /// <summary>
        /// Same GS1 availability rule as for dataMatrix, run on a click on aztec.
        /// </summary>
        private void Aztec_Click(object sender, RoutedEventArgs e)
        {
            if (!GetResult(dataMatrix.IsChecked) && !GetResult(aztec.IsChecked) && !GetResult(qr.IsChecked))
                use2DGs1.IsChecked = use2DGs1.IsEnabled = false;
            else
                use2DGs1.IsEnabled = true;
        }

        /// <summary>
        /// While the MaxiCode feature is disabled, a press opens the tooltip and is marked handled,
        /// so the checkbox never toggles.
        /// </summary>
        private void maxicode_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ApplicationInfo.TCControl.IsFeatureEnabled(AddOnFeatures.MaxiCode))
            {
                ((ToolTip)maxicode.ToolTip).IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes the tooltip opened by the press handler when the pointer leaves.
        /// </summary>
        private void maxicode_MouseLeave(object sender, MouseEventArgs e)
        {
            if (maxicode.ToolTip != null)
            {
                ((ToolTip)maxicode.ToolTip).IsOpen = false;
            }
        }

        /// <summary>
        /// Same gate as for maxicode, for the PostNet add-on feature.
        /// </summary>
        private void postnet_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ApplicationInfo.TCControl.IsFeatureEnabled(AddOnFeatures.PostNet))
            {
                ((ToolTip)postnet.ToolTip).IsOpen = true;
                e.Handled = true;
            }
        }

        private void postnet_MouseLeave(object sender, MouseEventArgs e)
        {
            if (postnet.ToolTip != null)
            {
                ((ToolTip)postnet.ToolTip).IsOpen = false;
            }
        }

        /// <summary>
        /// Same GS1 availability rule, run on a click on qr.
        /// </summary>
        private void qr_Click(object sender, RoutedEventArgs e)
        {
            if (!GetResult(dataMatrix.IsChecked) && !GetResult(aztec.IsChecked) && !GetResult(qr.IsChecked))
                use2DGs1.IsChecked = use2DGs1.IsEnabled = false;
            else
                use2DGs1.IsEnabled = true;
        }

        /// <summary>
        /// Enables the summary report path and its browse button only while saving summary reports
        /// is checked.
        /// </summary>
        private void saveSummaryReport_Checked(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            summaryReportPath.IsEnabled = GetResult(saveSummaryReport.IsChecked);
            summaryReportPathBrowse.IsEnabled = GetResult(saveSummaryReport.IsChecked);
        }

        /// <summary>
        /// Same folder picker as for the report path, except that the starting folder comes from
        /// the stored summary path.
        /// </summary>
        private void summaryReportPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (var folderDlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    if (!Directory.Exists(summaryReportPath.Text))
                    {
                        folderDlg.SelectedPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.Personal);
                    }
                    else
                    {
                        folderDlg.SelectedPath = currentSystemSetup.reportSummaryPath;
                    }

                    if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK
                        && Directory.Exists(folderDlg.SelectedPath))
                    {
                        if (folderDlg.SelectedPath.LastIndexOf(Path.DirectorySeparatorChar)
                            != folderDlg.SelectedPath.Length - 1)
                        {
                            summaryReportPath.Text = folderDlg.SelectedPath + Path.DirectorySeparatorChar;
                        }
                        else
                        {
                            summaryReportPath.Text = folderDlg.SelectedPath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Enables the summary append path and its browse button only while summary appending is
        /// checked.
        /// </summary>
        private void summaryAppendReport_Checked(object sender, RoutedEventArgs e)
        {
            if (disableEvents)
            {
                return;
            }

            summaryAppendPath.IsEnabled = GetResult(summaryAppendReport.IsChecked);
            summaryAppendPathBrowse.IsEnabled = GetResult(summaryAppendReport.IsChecked);
        }

        /// <summary>
        /// Same PDF picker as for appendPath, except that it starts from the stored summary path.
        /// </summary>
        private void summaryAppendPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileDlg = new OpenFileDialog
                {
                    Filter = "PDF Documents (.pdf)|*.pdf",
                    Title = "Append Summary PDF reports to",
                    CheckFileExists = false,
                    AddExtension = true,
                    DefaultExt = ".pdf"
                };
                if (!Directory.Exists(currentSystemSetup.reportSummaryPath))
                {
                    fileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                else
                {
                    fileDlg.InitialDirectory = currentSystemSetup.reportSummaryPath;
                }
                if (fileDlg.ShowDialog() == true)
                {
                    summaryAppendPath.Text = fileDlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Edits the file name components directly in the settings, creating an empty list first if
        /// needed. The result is kept even if the dialog is later cancelled.
        /// </summary>
        private void fileNameFormat_Click(object sender, RoutedEventArgs e)
        {
            if (currentSystemSetup.fileNameComponents == null)
            {
                currentSystemSetup.fileNameComponents = new List<string>();
            }

            var fileNameFormat = new FileNameFormat(currentSystemSetup.fileNameComponents)
            {
                Owner = this
            };
            fileNameFormat.ShowDialog();
            currentSystemSetup.fileNameComponents = fileNameFormat.DefaultFilenameComps;
        }

        /// <summary>
        /// When user and job info is restricted, a password dialog must be confirmed and the
        /// password must pass VerifyUserPassword. Cancelling counts as a failure. On success the
        /// user dialog opens, and its results go straight into the settings, without the save pass.
        /// </summary>
        private void userInformation_Click(object sender, RoutedEventArgs e)
        {
            bool passwordGood = true;
            if (currentSystemSetup.restrictUserJobInfo)
            {
                Password promptPW = new Password
                {
                    Owner = this,
                    Icon = this.Icon
                };
                if (promptPW.ShowDialog() == true)
                {
                    passwordGood = ApplicationInfo.TCControl.VerifyUserPassword(promptPW.GetPassword());
                    if (!passwordGood)
                    {
                        MessageBox.Show("Password error please try again!!!", "Password Error");
                    }
                }
                else
                {
                    passwordGood = false;
                }

            }
            if (passwordGood)
            {
                UserInformation userInformation = new UserInformation(
                    currentSystemSetup.useWindowsUserName,
                    currentSystemSetup.currUserName, userinfo)
                {
                    Owner = this
                };
                userInformation.ShowDialog();
                // The user name is read back from userinfo, which the UserInformation dialog
                // received. In the symbol-only overload, userinfo is null.
                currentSystemSetup.currUserName = userinfo.UserName;
                currentSystemSetup.useWindowsUserName = userInformation.UseWindowsUserName;
            }
        }

        /// <summary>
        /// Forwards to the keyboard-focus handler with null event arguments, which that handler
        /// does not read.
        /// </summary>
        private void comboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            comboBox_LostKeyboardFocus(sender, null);
        }

        /// <summary>
        /// Keeps the 2D and 1D mirror mode boxes equal. Only cbMirrorMode is written by save_Click.
        /// </summary>
        private void cbMirrorMode1D_Checked(object sender, RoutedEventArgs e)
        {
            cbMirrorMode.IsChecked = cbMirrorMode1D.IsChecked;
        }

        private void cbMirrorMode_Checked(object sender, RoutedEventArgs e)
        {
            cbMirrorMode1D.IsChecked = cbMirrorMode.IsChecked;
        }

        /// <summary>
        /// Picks the Apertures object by the combo's lower-cased name and refreshes the field from
        /// the DataContext. If the object is invalid, its error is shown once, tracked through
        /// shownError, and focus goes back to the combo. Names not listed are ignored.
        /// </summary>
        private void comboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var control = (ComboBox)sender;
            switch (control.Name.ToLower())
            {
                case "aperturedm":
                    _apertures = (Apertures)apertureDM.DataContext;
                    if (!_apertures.isValid && !_apertures.shownError)
                    {
                        _apertures.shownError = true;
                        MessageBox.Show(_apertures.Error);
                        apertureDM.Focus();
                    }
                    break;
                case "aperturemc":
                    _aperturesMaxi = (Apertures)apertureMC.DataContext;
                    if (!_aperturesMaxi.isValid && !_aperturesMaxi.shownError)
                    {
                        _aperturesMaxi.shownError = true;
                        MessageBox.Show(_aperturesMaxi.Error);
                        Keyboard.Focus(apertureMC);
                    }
                    break;
                case "apertureaz":
                    _aperturesAZ = (Apertures)apertureAZ.DataContext;
                    if (!_aperturesAZ.isValid && !_aperturesAZ.shownError)
                    {
                        _aperturesAZ.shownError = true;
                        MessageBox.Show(_aperturesAZ.Error);
                        Keyboard.Focus(apertureAZ);
                    }
                    break;
                case "apertureqr":
                    _aperturesQR = (Apertures)apertureQR.DataContext;
                    if (!_aperturesQR.isValid && !_aperturesQR.shownError)
                    {
                        _aperturesQR.shownError = true;
                        MessageBox.Show(_aperturesQR.Error);
                        Keyboard.Focus(apertureQR);
                    }
                    break;
                case "aperture1d":
                    _apertures1D = (Apertures)aperture1D.DataContext;
                    if (!_apertures1D.isValid && !_apertures1D.shownError)
                    {
                        _apertures1D.shownError = true;
                        MessageBox.Show(_apertures1D.Error);
                        Keyboard.Focus(aperture1D);
                    }
                    break;
                case "xdimmax":
                    _aperturesDimMax = (Apertures)xDimMax.DataContext;
                    if (!_aperturesDimMax.isValid && !_aperturesDimMax.shownError)
                    {
                        _aperturesDimMax.shownError = true;
                        MessageBox.Show(_aperturesDimMax.Error);
                        Keyboard.Focus(xDimMax);
                    }
                    break;
                case "xdimmin":
                    _aperturesDimMin = (Apertures)xDimMin.DataContext;
                    if (!_aperturesDimMin.isValid && !_aperturesDimMin.shownError)
                    {
                        _aperturesDimMin.shownError = true;
                        MessageBox.Show(_aperturesDimMin.Error);
                        Keyboard.Focus(xDimMin);
                    }
                    break;
            }
        }

        /// <summary>
        /// Before an X dimension combo is edited, its object receives the other combo's current
        /// text, so the two limits can be compared against the latest values.
        /// </summary>
        private void comboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var control = (ComboBox)sender;
            switch (control.Name.ToLower())
            {
                case "xdimmax":
                    _aperturesDimMax = (Apertures)xDimMax.DataContext;
                    _aperturesDimMax.DimMinValue = xDimMin.Text;
                    break;
                case "xdimmin":
                    _aperturesDimMin = (Apertures)xDimMin.DataContext;
                    _aperturesDimMin.DimMaxValue = xDimMax.Text;
                    break;
            }
        }

        /// <summary>
        /// ISO 15434 and the GS1 format check exclude each other. Checking 15434 clears the GS1
        /// check, the 15434 mode buttons follow it, and Auto is marked if no mode is.
        /// </summary>
        private void iso15434_2D_Checked(object sender, RoutedEventArgs e)
        {
            if (iso15434_2D.IsChecked == true)
            {
                gs1FormatCheck2D.IsChecked = false;
            }

            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                iso15434Auto2D.IsChecked = true;
        }

        /// <summary>
        /// The reverse direction: the GS1 format check clears ISO 15434, which also disables both
        /// 15434 mode buttons.
        /// </summary>
        private void gs1FormatCheck2D_Checked(object sender, RoutedEventArgs e)
        {
            iso15434_2D.IsChecked = false;
            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                iso15434Auto2D.IsChecked = true;
        }

        private void iso15434_1D_Checked(object sender, RoutedEventArgs e)
        {
            if (iso15434_1D.IsChecked == true)
            {
                gs1FormatCheck1D.IsChecked = false;
            }

            iso15434Auto1D.IsEnabled = iso15434_1D.IsChecked.Value;
            iso15434Always1D.IsEnabled = iso15434_1D.IsChecked.Value;
            if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                iso15434Auto1D.IsChecked = true;
        }

        private void gs1FormatCheck1D_Checked(object sender, RoutedEventArgs e)
        {
            iso15434_1D.IsChecked = false;
            iso15434Auto1D.IsEnabled = iso15434_1D.IsChecked.Value;
            iso15434Always1D.IsEnabled = iso15434_1D.IsChecked.Value;
            if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                iso15434Auto1D.IsChecked = true;
        }

        /// <summary>
        /// HIBC clears and locks both 1D data format checks. Unchecking HIBC only unlocks them.
        /// </summary>
        private void hibc1D_Checked(object sender, RoutedEventArgs e)
        {
            if (GetResult(hibc1D.IsChecked))
            {
                iso15434_1D.IsChecked = false;
                iso15434_1D.IsEnabled = false;
                gs1FormatCheck1D.IsChecked = false;
                gs1FormatCheck1D.IsEnabled = false;
            }
            else
            {
                iso15434_1D.IsEnabled = true;
                gs1FormatCheck1D.IsEnabled = true;
            }
            iso15434Auto1D.IsEnabled = iso15434_1D.IsChecked.Value;
            iso15434Always1D.IsEnabled = iso15434_1D.IsChecked.Value;
            if (!GetResult(iso15434Auto1D.IsChecked) && !GetResult(iso15434Always1D.IsChecked))
                iso15434Auto1D.IsChecked = true;
        }

        private void hibc2D_Checked(object sender, RoutedEventArgs e)
        {
            if (GetResult(hibc2D.IsChecked))
            {
                iso15434_2D.IsChecked = false;
                iso15434_2D.IsEnabled = false;
                gs1FormatCheck2D.IsChecked = false;
                gs1FormatCheck2D.IsEnabled = false;
            }
            else
            {
                iso15434_2D.IsEnabled = true;
                gs1FormatCheck2D.IsEnabled = true;
            }
            iso15434Auto2D.IsEnabled = iso15434_2D.IsChecked.Value;
            iso15434Always2D.IsEnabled = iso15434_2D.IsChecked.Value;
            if (!GetResult(iso15434Auto2D.IsChecked) && !GetResult(iso15434Always2D.IsChecked))
                iso15434Auto2D.IsChecked = true;
        }

        /// <summary>
        /// With report saving on and HTML, CSV and text all unchecked, PDF is turned on, so a saved
        /// report always has at least one format. With saving off, nothing changes.
        /// </summary>
        private void shouldPDFturnedOn()
        {
            if (saveReport.IsChecked == true)
            {
                if (htmlOutput.IsChecked == false && csvOutput.IsChecked == false && textOutput.IsChecked == false)
                {
                    pdfOutput.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Each format checkbox rechecks the at-least-one-format rule after a click.
        /// </summary>
        private void htmlOutput_Click(object sender, RoutedEventArgs e)
        {
            shouldPDFturnedOn();
        }

        private void csvOutput_Click(object sender, RoutedEventArgs e)
        {
            shouldPDFturnedOn();
        }

        private void textOutput_Click(object sender, RoutedEventArgs e)
        {
            shouldPDFturnedOn();
        }
    }
}
