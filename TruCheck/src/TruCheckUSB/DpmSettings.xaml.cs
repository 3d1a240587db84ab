/*
 * Dialog for choosing DPM lighting configurations and a cycling mode, editing two short arrays
 * owned by the caller in place. In retValue, 1 means on and -1 means off. 45Q is stored in slots 0
 * and 1, 30Q in slots 2 and 9, and the seven directional and specular options in slots 10 to 16,
 * while slots 3 to 8 are written -1 on every save. CycleOptions holds three 0/1 flags for no
 * cycling, cycle until pass and cycle all. The constructor loads the boxes, Save writes them back
 * and sets DialogResult true, and Cancel sets it false.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace TruCheckUSB
{
    /// <summary>
    /// Interaction logic for DpmSettings.xaml
    /// </summary>
    public partial class DpmSettings : Window
    {
        /// <summary>
        /// This is the caller's lighting array, edited in place. It needs at least 17 slots, since
        /// indices up to 16 are read and written.
        /// </summary>
        short[] retValue;
        /// <summary>
        /// The caller's three-slot cycle array, also edited in place.
        /// </summary>
        short[] CycleOptions;
        SystemSettings systemSettings;

        public DpmSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Use this constructor: the parameterless one leaves the arrays and settings null, and
        /// every handler except Cancel reads them.
        /// </summary>
        public DpmSettings(short[] value, bool isDPMCamera, short[] cycleOptions, SystemSettings currentSettings)
            : this()
        {
            retValue = value;
            this.CycleOptions = cycleOptions;
            systemSettings = currentSettings;

            // Without a DPM camera only 45Q is usable: it is ticked and every other lighting box
            // is disabled. The cycle boxes are not loaded from CycleOptions in that case.
            if (isDPMCamera)
            {
                // 45Q shows ticked when slot 1 (written when DPM grading is on) or slot 0 (written
                // when print averaging is on) is 1. 30Q likewise uses slots 9 and 2.
                if ((short)value.GetValue(1) == (short)1)
                {
                    q45.IsChecked = true;
                }
                else if ((short)value.GetValue(0) == (short)1)
                {
                    q45.IsChecked = true;
                }
                else
                {
                    q45.IsChecked = false;
                }

                if ((short)value.GetValue(9) == (short)1)
                {
                    q30.IsChecked = true;
                }
                else if ((short)value.GetValue(2) == (short)1)
                {
                    q30.IsChecked = true;
                }
                else
                {
                    q30.IsChecked = false;
                }

                // With DPM grading off, the directional and specular options are cleared and
                // locked.
                if (!systemSettings.enableDpmGrade)
                {
                    eastWest.IsChecked = false;
                    eastWest.IsEnabled = false;
                    northSouth.IsChecked = false;
                    northSouth.IsEnabled = false;
                    north.IsChecked = false;
                    north.IsEnabled = false;
                    south.IsChecked = false;
                    south.IsEnabled = false;
                    east.IsChecked = false;
                    east.IsEnabled = false;
                    west.IsChecked = false;
                    west.IsEnabled = false;
                    specular90.IsChecked = false;
                    specular90.IsEnabled = false;

                    // !q30.IsChecked == true holds only when the box is false, not when it is
                    // null. If neither 45Q nor 30Q is ticked, 45Q is ticked so at least one
                    // lighting stays selected.
                    if (!q30.IsChecked == true)
                    {
                        if (!q45.IsChecked == true)
                        {
                            q45.IsChecked = true;
                        }
                    }
                }
                else
                {
                    eastWest.IsEnabled = true;
                    northSouth.IsEnabled = true;
                    north.IsEnabled = true;
                    south.IsEnabled = true;
                    east.IsEnabled = true;
                    west.IsEnabled = true;
                    specular90.IsEnabled = true;

                    // Slots 10 to 16 map one-to-one onto the seven boxes; any value but 1 leaves a
                    // box unticked.
                    if ((short)value.GetValue(10) == (short)1)
                    {
                        eastWest.IsChecked = true;
                    }
                    else
                    {
                        eastWest.IsChecked = false;
                    }

                    if ((short)value.GetValue(11) == (short)1)
                    {
                        northSouth.IsChecked = true;
                    }
                    else
                    {
                        northSouth.IsChecked = false;
                    }

                    if ((short)value.GetValue(12) == (short)1)
                    {
                        north.IsChecked = true;
                    }
                    else
                    {
                        north.IsChecked = false;
                    }

                    if ((short)value.GetValue(13) == (short)1)
                    {
                        south.IsChecked = true;
                    }
                    else
                    {
                        south.IsChecked = false;
                    }

                    if ((short)value.GetValue(14) == (short)1)
                    {
                        east.IsChecked = true;
                    }
                    else
                    {
                        east.IsChecked = false;
                    }

                    if ((short)value.GetValue(15) == (short)1)
                    {
                        west.IsChecked = true;
                    }
                    else
                    {
                        west.IsChecked = false;
                    }

                    if ((short)value.GetValue(16) == (short)1)
                    {
                        specular90.IsChecked = true;
                    }
                    else
                    {
                        specular90.IsChecked = false;
                    }
                }

                // Only 0 or 1 changes a cycle box; any other value leaves the box as it was.
                if (CycleOptions[0] == (short)0)
                {
                    noCycle.IsChecked = false;
                }
                else if (CycleOptions[0] == (short)1)
                {
                    noCycle.IsChecked = true;
                }

                if (CycleOptions[1] == (short)0)
                {
                    cycleUntilPass.IsChecked = false;
                }
                else if (CycleOptions[1] == (short)1)
                {
                    cycleUntilPass.IsChecked = true;
                }

                if (CycleOptions[2] == (short)0)
                {
                    cycleAll.IsChecked = false;
                }
                else if (CycleOptions[2] == (short)1)
                {
                    cycleAll.IsChecked = true;
                }
            }
            else
            {
                q45.IsChecked = true;
                q30.IsEnabled = false;
                eastWest.IsEnabled = false;
                northSouth.IsEnabled = false;
                north.IsEnabled = false;
                south.IsEnabled = false;
                east.IsEnabled = false;
                west.IsEnabled = false;
                specular90.IsEnabled = false;
            }
        }

        /// <summary>
        /// An indeterminate (null) box counts as false.
        /// </summary>
        private bool GetResult(bool? value)
        {
            if (value == null)
                return false;

            return (bool)value;
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            //Lighting Configuration selection based on ISO15415 restriction
            if (!systemSettings.enableDpmGrade && systemSettings.printAve)
            {
                // With print averaging but no DPM grading, only 45Q and 30Q may be saved. Any
                // ticked directional or specular box is cleared here and the dialog stays open.
                if (GetResult(eastWest.IsChecked) || GetResult(northSouth.IsChecked)
                    || GetResult(north.IsChecked) || GetResult(south.IsChecked)
                    || GetResult(east.IsChecked) || GetResult(west.IsChecked) || GetResult(specular90.IsChecked))
                {
                    // Nothing has been written to the arrays at this point, so cancelling
                    // afterwards keeps the caller's previous values.
                    MessageBox.Show("Lighting Configurations 45Q and 30Q are only allowed with ISO15415",
                                        "Lighting Configuration selection error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    eastWest.IsChecked = false;
                    northSouth.IsChecked = false;
                    north.IsChecked = false;
                    south.IsChecked = false;
                    east.IsChecked = false;
                    west.IsChecked = false;
                    specular90.IsChecked = false;
                    return;
                }
            }

            // A ticked 45Q sets slot 0 to 1 only with print averaging, and slot 1 to 1 only with
            // DPM grading. For example, print averaging on and grading off gives slot 0 = 1 and
            // slot 1 = -1, while with both off both slots are -1.
            if (GetResult(q45.IsChecked))
            {
                if (systemSettings.printAve)
                    retValue.SetValue((short)1, 0);
                else
                    retValue.SetValue((short)-1, 0);
                if (systemSettings.enableDpmGrade)
                    retValue.SetValue((short)1, 1);
                else
                    retValue.SetValue((short)-1, 1);
            }
            else
            {
                retValue.SetValue((short)-1, 1);
                retValue.SetValue((short)-1, 0);
            }

            // 30Q follows the same pattern, with slot 2 for print averaging and slot 9 for DPM
            // grading.
            if (GetResult(q30.IsChecked))
            {
                if (systemSettings.printAve)
                    retValue.SetValue((short)1, 2);
                else
                    retValue.SetValue((short)-1, 2);
                if (systemSettings.enableDpmGrade)
                    retValue.SetValue((short)1, 9);
                else
                    retValue.SetValue((short)-1, 9);
            }
            else
            {
                retValue.SetValue((short)-1, 2);
                retValue.SetValue((short)-1, 9);
            }

            if (GetResult(eastWest.IsChecked))
                retValue.SetValue((short)1, 10);
            else
                retValue.SetValue((short)-1, 10);

            // Slots 3 to 8 are reset to -1 on every save, interleaved with the directional
            // options; no box sets them to 1.
            retValue.SetValue((short)-1, 3);

            if (GetResult(northSouth.IsChecked))
                retValue.SetValue((short)1, 11);
            else
                retValue.SetValue((short)-1, 11);

            retValue.SetValue((short)-1, 4);

            if (GetResult(north.IsChecked))
                retValue.SetValue((short)1, 12);
            else
                retValue.SetValue((short)-1, 12);

            retValue.SetValue((short)-1, 5);

            if (GetResult(south.IsChecked))
                retValue.SetValue((short)1, 13);
            else
                retValue.SetValue((short)-1, 13);

            retValue.SetValue((short)-1, 6);

            if (GetResult(east.IsChecked))
                retValue.SetValue((short)1, 14);
            else
                retValue.SetValue((short)-1, 14);

            retValue.SetValue((short)-1, 7);

            if (GetResult(west.IsChecked))
                retValue.SetValue((short)1, 15);
            else
                retValue.SetValue((short)-1, 15);

            retValue.SetValue((short)-1, 8);

            if (GetResult(specular90.IsChecked))
                retValue.SetValue((short)1, 16);
            else
                retValue.SetValue((short)-1, 16);

            // Each cycle box is copied to its slot as 1 when ticked and 0 otherwise.
            if (GetResult(noCycle.IsChecked))
                CycleOptions.SetValue((short)1, 0);
            else
                CycleOptions.SetValue((short)0, 0);

            if (GetResult(cycleUntilPass.IsChecked))
                CycleOptions.SetValue((short)1, 1);
            else
                CycleOptions.SetValue((short)0, 1);

            if (GetResult(cycleAll.IsChecked))
                CycleOptions.SetValue((short)1, 2);
            else
                CycleOptions.SetValue((short)0, 2);

            //If no cycle option is set, cycle all when more than one lighting is selected, otherwise no cycle
            if (CycleOptions[0] == 0 && CycleOptions[1] == 0 && CycleOptions[2] == 0)
            {
                // Counts slots equal to 1 and stops at the second. For example, 45Q with print
                // averaging only (slot 0) plus east-west (slot 10) gives 2, so cycle all is
                // chosen, while 45Q alone gives 1 and no cycling. 45Q with both print averaging
                // and grading fills slots 0 and 1 and so counts as 2 by itself.
                int i;
                int trueCount = 0;
                for (i = 0; i < retValue.Length; i++)
                {
                    if (retValue[i] == 1)
                    {
                        trueCount++;
                        if (trueCount > 1)
                            break;
                    }
                }
                if (trueCount > 1)
                    CycleOptions.SetValue((short)1, 2);
                else
                    CycleOptions.SetValue((short)1, 0);
            }
            // Setting DialogResult makes ShowDialog return true to the caller; the arrays were
            // already updated above.
            DialogResult = true;
            Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the arrays as they are, including any writes already made by Select
            // All or Clear All.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Ticks each box only if it is enabled, with 45Q always ticked, and writes 1 into slots 1
        /// and 9 to 16 of the caller's array right away. Save later rewrites slots 0 to 16 from the
        /// boxes and settings.
        /// </summary>
        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            q45.IsChecked = true;
            retValue.SetValue((short)1, 1);
            q30.IsChecked = q30.IsEnabled;
            retValue.SetValue((short)1, 9);
            eastWest.IsChecked = eastWest.IsEnabled;
            retValue.SetValue((short)1, 10);
            northSouth.IsChecked = northSouth.IsEnabled;
            retValue.SetValue((short)1, 11);
            north.IsChecked = north.IsEnabled;
            retValue.SetValue((short)1, 12);
            south.IsChecked = south.IsEnabled;
            retValue.SetValue((short)1, 13);
            east.IsChecked = east.IsEnabled;
            retValue.SetValue((short)1, 14);
            west.IsChecked = west.IsEnabled;
            retValue.SetValue((short)1, 15);
            specular90.IsChecked = specular90.IsEnabled;
            retValue.SetValue((short)1, 16);
        }

        /// <summary>
        /// Unticks every box and writes -1 into every slot of the caller's array immediately,
        /// including any slots beyond 16.
        /// </summary>
        private void clearAll_Click(object sender, RoutedEventArgs e)
        {
            q45.IsChecked = false;
            q30.IsChecked = false;
            eastWest.IsChecked = false;
            northSouth.IsChecked = false;
            north.IsChecked = false;
            south.IsChecked = false;
            east.IsChecked = false;
            west.IsChecked = false;
            specular90.IsChecked = false;
            for (int i = 0; i < retValue.Length; i++)
            {
                retValue.SetValue((short)-1, i);
            }
        }
    }
}
