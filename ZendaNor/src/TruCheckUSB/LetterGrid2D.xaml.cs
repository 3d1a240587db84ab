/*
 * Fills a two-column WPF grid with one row per grade parameter that the core object reports for
 * area index 0. Each row pairs a clickable label naming the parameter with a read-only,
 * colour-coded text box showing its value, decimal grade and letter. The owning control must be
 * passed to the constructor, and the core object set through TCCoreObj, before UpdateLetterGrid
 * runs, because both are dereferenced without null checks. UpdateLetterGrid calls ClearGrid first
 * and then builds the rows. Clicking a label opens a popup whose title and text come from
 * GetNameFromParamType and GetToolTipFromParamType; clicking a value asks the owning control to
 * switch to its advanced tab.
 */
using System;
using System.Linq;

namespace TruCheckUSB
{
    // LetterGrid2D - This class is responsible for handling the display/functionality of the grading subsections in the 2D advanced subtab
    public partial class LetterGrid2D : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Write-only hook for the core object. UpdateLetterGrid reads it through tcObj, so it must
        /// be assigned before the first update, or that call throws a NullReferenceException.
        /// </summary>
        internal TruCheckCoreManaged.TcCoreManaged TCCoreObj { set { tcObj = value; } }

        private TruCheckCoreManaged.TcCoreManaged tcObj = null;
        /// <summary>
        /// The owning control. Every text lookup reads its StringResources, label type 15 reads its
        /// system settings, and value clicks call its SwitchToAdvTab.
        /// </summary>
        private ZendaNor control = null;
        /// <summary>
        /// Holds the result of the latest GetAreaProperties call and is overwritten on every
        /// update, including with null. Only UpdateLetterGrid reads it.
        /// </summary>
        private TruCheckCoreManaged.SRPAreaPropertiesManaged areaProperties = null;

        //Initializes control
        public LetterGrid2D(ZendaNor con)
        {
            // The owner has to be stored before the heading call below, because
            // GetParameterHeading dereferences this.control. Passing a null owner therefore makes
            // the constructor throw.
            this.control = con;
            // Creates the XAML-declared elements (gbGradeParams, primaryGrid, the popup and its
            // text blocks) that the rest of the class addresses by name.
            this.InitializeComponent();

            // Runs the heading lookup for the enum's default value and discards the string it
            // returns. The only visible effect is that a null owner fails here, at construction.
            this.GetParameterHeading(default(TruCheckCoreManaged.GradeStandardManaged));
        }

        /// <summary>
        /// Rebuilds the whole grade table from the core object's current data for area index 0. It
        /// adds one label and one text box per grade entry, skipping any entry whose letterGrade
        /// equals 90. Repeated calls do not pile up rows, because ClearGrid runs first.
        /// </summary>
        public void UpdateLetterGrid()
        {
            // Clearing before the fetch means that when no properties come back, the grid is left
            // empty with the default heading instead of showing stale rows.
            ClearGrid();

            // Assigns and tests in one step. A null result ends the update early, leaving the
            // cleared grid in place.
            if ((areaProperties = this.tcObj.GetAreaProperties(0)) == null)
                return;

            // The group box header follows the grade standard reported for this area, so the title
            // changes with each update.
            this.gbGradeParams.Header = this.GetParameterHeading(areaProperties.gradeStandard);
            // i counts rows actually created, while j walks every grade entry. Keeping them apart
            // stops skipped entries from leaving empty rows. For example, letterGrades [40, 90,
            // 25] give rows 0 and 1 only.
            int i = 0;
            for (int j = 0; j < areaProperties.grades.Count(); j++)
            {
                if (areaProperties.grades[j].letterGrade != 90)
                {
                    // The row definition has to exist before Grid.SetRow uses index i below. Auto
                    // height lets each row size itself to its label and text box.
                    this.primaryGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = System.Windows.GridLength.Auto });
                    ParamLabel tb1 = new ParamLabel();
                    System.Windows.Controls.TextBox tb2 = new System.Windows.Controls.TextBox();
                    tb1.FontSize = 10;
                    // The parameter type is stored on the label itself, so the MouseUp handler can
                    // recover which parameter was clicked from the sender alone.
                    tb1.paramType = areaProperties.grades[j].paramType;
                    tb1.Content = GetNameFromParamType(tb1.paramType);
                    // Label clicks open the explanation popup through ttANSIParamInfo_MouseUp.
                    tb1.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.ttANSIParamInfo_MouseUp);

                    tb2.MinWidth = 50;
                    tb2.TextAlignment = System.Windows.TextAlignment.Right;
                    // The value box is display-only: typing is blocked, and the hand cursor and
                    // tooltip advertise it as a link to the advanced tab.
                    tb2.IsReadOnly = true;
                    // PreviewMouseDown tunnels before the TextBox handles the press itself, so the
                    // tab switch fires even though the box would otherwise take the click for
                    // caret placement or selection.
                    tb2.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.gotoAdvTab);
                    tb2.Cursor = System.Windows.Input.Cursors.Hand;
                    tb2.ToolTip = "Click to view the modulation grid in the advanced details tab.";

                    //NO GRADES
                    if (areaProperties.grades[j].paramValue == -1)
                    {
                        // The dash character compared as a number marks an entry with no grade. It
                        // is shown as the single character "-", with no value or letter.
                        if (areaProperties.grades[j].letterGrade == '-')
                        {
                            tb2.Text = Convert.ToString((char)areaProperties.grades[j].letterGrade);
                        }
                        else
                        {
                            // Without a measured value, only the grade is shown. letterGrade holds
                            // tenths, so the integer division and remainder split it into a
                            // decimal. For example, 35 becomes "3.5", followed by two spaces and
                            // the letter that LetterGrid.GetLetterFromGrade returns for 35.
                            tb2.Text = Convert.ToString(areaProperties.grades[j].letterGrade / 10) + "." + Convert.ToString(areaProperties.grades[j].letterGrade % 10) + "  " + LetterGrid.GetLetterFromGrade(areaProperties.grades[j].letterGrade);
                        }
                    }
                    else
                    {
                        // The same no-grade check is repeated in this branch, so a dash grade
                        // hides the measured value as well.
                        if (areaProperties.grades[j].letterGrade == '-')
                        {
                            tb2.Text = Convert.ToString((char)areaProperties.grades[j].letterGrade);
                        }
                        else
                        {
                            // Shows value, grade and letter separated by two spaces. When
                            // paramValueF is -1, the integer paramValue is used; otherwise the
                            // float is formatted to one decimal. For example, paramValue 68 with
                            // paramValueF -1 and letterGrade 35 gives "68  3.5  " plus the letter,
                            // while paramValueF 12.34 would show "12.3".
                            tb2.Text = (areaProperties.grades[j].paramValueF == -1 ? Convert.ToString(areaProperties.grades[j].paramValue) : areaProperties.grades[j].paramValueF.ToString("0.0")) + "  " + Convert.ToString(areaProperties.grades[j].letterGrade / 10) + "." + Convert.ToString(areaProperties.grades[j].letterGrade % 10) + "  " + LetterGrid.GetLetterFromGrade(areaProperties.grades[j].letterGrade);
                        }
                    }

                    // The background colour comes from LetterGrid.GetColorFromGrade for every row,
                    // including rows whose grade is the dash character.
                    tb2.Background = new System.Windows.Media.SolidColorBrush(LetterGrid.GetColorFromGrade(areaProperties.grades[j].letterGrade));

                    // Both elements must be children of primaryGrid for the attached Grid.Column
                    // and Grid.Row values set next to place them.
                    this.primaryGrid.Children.Add(tb1);
                    this.primaryGrid.Children.Add(tb2);
                    // The label goes in column 0 and the value box in column 1 of the same row i,
                    // so the two stay aligned as a pair.
                    System.Windows.Controls.Grid.SetColumn(tb1, 0);
                    System.Windows.Controls.Grid.SetRow(tb1, i);
                    System.Windows.Controls.Grid.SetColumn(tb2, 1);
                    System.Windows.Controls.Grid.SetRow(tb2, i);
                    i++;
                }
            }
        }

        //GetParameterHeading - retrieve grade type from passed grade standard
        public string GetParameterHeading(TruCheckCoreManaged.GradeStandardManaged gradeStandard)
        {
            // Picks the group box title from the grade standard: one heading each for the two
            // standards named below, and a generic heading for every other value. Each branch
            // returns the owner's resource string when StringResources is not null, and otherwise
            // a built-in English fallback.
            switch (gradeStandard)
            {
                case TruCheckCoreManaged.GradeStandardManaged.GRADE_STANDARD_ISO_USS_DM:
                    return this.control.StringResources != null ? (string)this.control.StringResources["letterGridISOParams"] : "ISO 15415 Parameters";
                case TruCheckCoreManaged.GradeStandardManaged.GRADE_STANDARD_AIMD_DPM:
                    return this.control.StringResources != null ? (string)this.control.StringResources["letterGridAIMDPMParams"] : "ISO 29158 Parameters";
                default:
                    return this.control.StringResources != null ? (string)this.control.StringResources["letterGridGradeParams"] : "Grade Parameters";
            }
        } // public string

        //GetNameFromParamType - retrieve name associated with param from passed int param type
        public string GetNameFromParamType(int paramType)
        {
            // Maps a numeric parameter type to a display name, using the owner's resource string
            // when StringResources is not null and an English fallback otherwise. Some types share
            // a name: 7 and 26 both give Decode, 8 and 27 Decodability, 25 and 62 Minimum
            // Reflectance, and 28 and 29 GuardBar. Unlisted types return "Unknown".
            switch (paramType)
            {
                case 1: return this.control.StringResources != null ? (string)this.control.StringResources["edge"] : "Edge";
                case 2: return this.control.StringResources != null ? (string)this.control.StringResources["rmin"] : "Rmin";
                case 3: return this.control.StringResources != null ? (string)this.control.StringResources["sc"] : "Symbol Contrast";
                case 4: return this.control.StringResources != null ? (string)this.control.StringResources["ec"] : "Edge Contrast";
                case 5: return this.control.StringResources != null ? (string)this.control.StringResources["modulation"] : "Modulation";
                case 6: return this.control.StringResources != null ? (string)this.control.StringResources["defect"] : "Defect";
                case 7: return
                    this.control.StringResources != null ? (string)this.control.StringResources["decode"] : "Decode";
                case 26: return
                    this.control.StringResources != null ? (string)this.control.StringResources["decode"] : "Decode";
                case 8: return this.control.StringResources != null ? (string)this.control.StringResources["decodability"] : "Decodability";
                case 27: return this.control.StringResources != null ? (string)this.control.StringResources["decodability"] : "Decodability";
                case 9: return this.control.StringResources != null ? (string)this.control.StringResources["quietZoneHoriz"] : "Quiet Zone";
                case 10: return this.control.StringResources != null ? (string)this.control.StringResources["uec"] : "Unused Error Correction";
                case 11: return this.control.StringResources != null ? (string)this.control.StringResources["anu"] : "Axial Nonuniformity";
                case 12: return this.control.StringResources != null ? (string)this.control.StringResources["gnu"] : "Grid Nonuniformity";
                case 13: return this.control.StringResources != null ? (string)this.control.StringResources["ttr"] : "Top Transition Ratio";
                case 14: return this.control.StringResources != null ? (string)this.control.StringResources["rtr"] : "Right Transition Ratio";
                // This is the only name that depends on settings. When the system settings report
                // an ISO 15415 version at or above the value checked here, a fixed English name is
                // returned even if resources are loaded. Otherwise the usual resource-or-fallback
                // lookup applies.
                case 15:
                    if (this.control.GetSystemSettings().iso15415Version >= 2024)
                        return "Distributed Fixed Pattern Damage";
                    return this.control.StringResources != null ? (string)this.control.StringResources["ag"] : "Average Grade";
                case 24: return this.control.StringResources != null ? (string)this.control.StringResources["aimbwg"] : "AIMBWG";
                case 25: return this.control.StringResources != null ? (string)this.control.StringResources["mr"] : "Minimum Reflectance";
                case 62: return this.control.StringResources != null ? (string)this.control.StringResources["mr"] : "Minimum Reflectance";
                case 82: return this.control.StringResources != null ? (string)this.control.StringResources["cc"] : "Cell Contrast";
                case 28: return this.control.StringResources != null ? (string)this.control.StringResources["guardBar"] : "GuardBar";
                case 29: return this.control.StringResources != null ? (string)this.control.StringResources["guardBar"] : "GuardBar";
                case 30: return this.control.StringResources != null ? (string)this.control.StringResources["rm"] : "Reflectance Margin";
                case 31: return this.control.StringResources != null ? (string)this.control.StringResources["fpd"] : "Fixed Pattern Damage";
                case 32: return this.control.StringResources != null ? (string)this.control.StringResources["lls"] : "Left 'L' Side";
                case 33: return this.control.StringResources != null ? (string)this.control.StringResources["bls"] : "Bottom 'L' Side";
                case 34: return this.control.StringResources != null ? (string)this.control.StringResources["lqz"] : "Left Quiet Zone";
                case 35: return this.control.StringResources != null ? (string)this.control.StringResources["bqz"] : "Bottom Quiet Zone";
                case 36: return this.control.StringResources != null ? (string)this.control.StringResources["tqz"] : "Top Quiet Zone";
                case 37: return this.control.StringResources != null ? (string)this.control.StringResources["rqz"] : "Right Quiet Zone";
                case 40: return this.control.StringResources != null ? (string)this.control.StringResources["tct"] : "Top Clock Track";
                case 41: return this.control.StringResources != null ? (string)this.control.StringResources["rct"] : "Right Clock Track";
                case 42: return this.control.StringResources != null ? (string)this.control.StringResources["ulqz"] : "Upper Left Quiet Zone";
                case 43: return this.control.StringResources != null ? (string)this.control.StringResources["urqz"] : "Upper Right Quiet Zone";
                case 44: return this.control.StringResources != null ? (string)this.control.StringResources["ruqz"] : "Right Upper Quiet Zone";
                case 45: return this.control.StringResources != null ? (string)this.control.StringResources["rlqz"] : "Right Lower Quiet Zone";
                case 46: return this.control.StringResources != null ? (string)this.control.StringResources["ulqttr"] : "Upper Left Top Transition Ratio";
                case 47: return this.control.StringResources != null ? (string)this.control.StringResources["urqttr"] : "Upper Right Top Transition Ratio";
                case 48: return this.control.StringResources != null ? (string)this.control.StringResources["llqttr"] : "Lower Left Top Transition Ratio";
                case 49: return this.control.StringResources != null ? (string)this.control.StringResources["lrqttr"] : "Lower Right Top Transition Ratio";
                case 50: return this.control.StringResources != null ? (string)this.control.StringResources["ulqrtr"] : "Upper Left Right Transition Ratio";
                case 51: return this.control.StringResources != null ? (string)this.control.StringResources["urqrtr"] : "Upper Right Right Transition Ratio";
                case 52: return this.control.StringResources != null ? (string)this.control.StringResources["llqrtr"] : "Lower Left Right Transition Ratio";
                case 53: return this.control.StringResources != null ? (string)this.control.StringResources["lrqrtr"] : "Lower Right Right Transition Ratio";
                case 54: return this.control.StringResources != null ? (string)this.control.StringResources["ulqtct"] : "Upper Left Top Clock Track";
                case 55: return this.control.StringResources != null ? (string)this.control.StringResources["urqtct"] : "Upper Right Top Clock Track";
                case 56: return this.control.StringResources != null ? (string)this.control.StringResources["llqtct"] : "Lower Left Top Clock Track";
                case 57: return this.control.StringResources != null ? (string)this.control.StringResources["lrqtct"] : "Lower Right Top Clock Track";
                case 58: return this.control.StringResources != null ? (string)this.control.StringResources["ulqrct"] : "Upper Left Right Clock Track";
                case 59: return this.control.StringResources != null ? (string)this.control.StringResources["urqrct"] : "Upper Right Right Clock Track";
                case 60: return this.control.StringResources != null ? (string)this.control.StringResources["llqrct"] : "Lower Left Right Clock Track";
                case 61: return this.control.StringResources != null ? (string)this.control.StringResources["lrqrct"] : "Lower Right Right Clock Track";
                case 63: return this.control.StringResources != null ? (string)this.control.StringResources["ddg"] : "Distributed Damage Grade";
                case 72: return this.control.StringResources != null ? (string)this.control.StringResources["lqttr"] : "Left Quadrant Top Transition Ratio";
                case 73: return this.control.StringResources != null ? (string)this.control.StringResources["rqttr"] : "Right Quadrant Top Transition Ratio";
                case 74: return this.control.StringResources != null ? (string)this.control.StringResources["lqrtr"] : "Left Quadrant Right Transition Ratio";
                case 75: return this.control.StringResources != null ? (string)this.control.StringResources["rqrtr"] : "Right Quadrant Right Transition Ratio";
                case 76: return this.control.StringResources != null ? (string)this.control.StringResources["lqtct"] : "Left Quadrant Top Clock Track";
                case 77: return this.control.StringResources != null ? (string)this.control.StringResources["rqtct"] : "Right Quadrant Top Clock Track";
                case 78: return this.control.StringResources != null ? (string)this.control.StringResources["lqrct"] : "Left Quadrant Right Clock Track";
                case 79: return this.control.StringResources != null ? (string)this.control.StringResources["rqrct"] : "Right Quadrant Right Clock Track";
                case 64: return this.control.StringResources != null ? (string)this.control.StringResources["ulp"] : "Upper Left Pattern";
                case 65: return this.control.StringResources != null ? (string)this.control.StringResources["urp"] : "Upper Right Pattern";
                case 66: return this.control.StringResources != null ? (string)this.control.StringResources["llp"] : "Lower Left Pattern";
                case 67: return this.control.StringResources != null ? (string)this.control.StringResources["hct"] : "Horizontal Clock Track";
                case 68: return this.control.StringResources != null ? (string)this.control.StringResources["vct"] : "Vertical Clock Track";
                case 69: return this.control.StringResources != null ? (string)this.control.StringResources["alp"] : "Allignment Patterns";
                case 70: return this.control.StringResources != null ? (string)this.control.StringResources["vib"] : "Version Information Block";
                case 71: return this.control.StringResources != null ? (string)this.control.StringResources["fib"] : "Format Information Block";
                case 80: return this.control.StringResources != null ? (string)this.control.StringResources["sega"] : "Segment A";
                case 81: return this.control.StringResources != null ? (string)this.control.StringResources["segb"] : "Secment B";
                case 83: return this.control.StringResources != null ? (string)this.control.StringResources["cm"] : "Cell Mod";
                // Types 84 and 85 return fixed English text and never consult StringResources, so
                // localisation does not change them.
                case 84: return "Print Growth";
                case 85: return "Distributed FPD";
                default: return "Unknown";
            }
        } // public string

        //GetToolTipFromParamType - retrieve tool tip associated with param from passed int param type
        public string GetToolTipFromParamType(int paramType)
        {
            // Maps a parameter type to the explanatory text shown in the label popup, using the
            // same resource-or-fallback pattern as the name lookup but mostly with separate keys.
            // Types 6 through 10, 7's alias 26 and 8's alias 27 reuse the name keys, so their
            // popup text matches their name. Types with no case, such as 83 and 85, return an
            // empty string.
            switch (paramType)
            {
                case 1: return this.control.StringResources != null ? (string)this.control.StringResources["edgeParameterDescription"] : "Edge";
                case 2: return this.control.StringResources != null ? (string)this.control.StringResources["minReflParameterDescription"] : "Rmin";
                case 3: return this.control.StringResources != null ? (string)this.control.StringResources["symbolContrastParameterDescription"] : "Symbol Contrast";
                case 4: return this.control.StringResources != null ? (string)this.control.StringResources["minECParameterDescription"] : "Edge Contrast";
                case 5: return this.control.StringResources != null ? (string)this.control.StringResources["modtt"] : "Grade based on consistency of color across all the modules in the symbols..";
                case 6: return this.control.StringResources != null ? (string)this.control.StringResources["defect"] : "Defect";
                case 7: return this.control.StringResources != null ? (string)this.control.StringResources["decode"] : "Decode";
                case 26: return this.control.StringResources != null ? (string)this.control.StringResources["decode"] : "Decode";
                case 8: return this.control.StringResources != null ? (string)this.control.StringResources["decodability"] : "Decodability";
                case 27: return this.control.StringResources != null ? (string)this.control.StringResources["decodability"] : "Decodability";
                case 9: return this.control.StringResources != null ? (string)this.control.StringResources["quietZoneHoriz"] : "Quiet Zone";
                case 10: return this.control.StringResources != null ? (string)this.control.StringResources["uec"] : "Unused Error Correction";
                case 11: return this.control.StringResources != null ? (string)this.control.StringResources["anutt"] : "Deviation from 1:1 aspect ratio of 2D matrix";
                case 12: return this.control.StringResources != null ? (string)this.control.StringResources["gnutt"] : "Deviation from evenly spaced grid centers";
                case 13: return this.control.StringResources != null ? (string)this.control.StringResources["ttrtt"] : "Top clock track transitions compared to transitions in top quiet zone. \"Noise\" in quiet zone will reduce transition ratio grade.";
                case 14: return this.control.StringResources != null ? (string)this.control.StringResources["rtrtt"] : "Right clock track transitions compared to transitions in right quiet zone.  \"Noise\" in quiet zone will reduce transition ratio grade.";
                // Unlike GetNameFromParamType, the explanation for type 15 does not check the
                // system settings version, so it stays the same whichever name that method
                // returns.
                case 15: return this.control.StringResources != null ? (string)this.control.StringResources["agtt"] : "A paramter that lowers the data matrix finder pattern grade when a plurality of segments of the finder pattern have some imperfections.";
                case 24: return this.control.StringResources != null ? (string)this.control.StringResources["aimbwgtt"] : "Bar Width Growth grade defined as a traditional measurement in AIM USS Data Matrix specification.";
                case 25: return this.control.StringResources != null ? (string)this.control.StringResources["mrtt"] : "AIM DPM test of the absolute level of reflectance before image adjustment.";
                case 62: return this.control.StringResources != null ? (string)this.control.StringResources["mrtt"] : "AIM DPM test of the absolute level of reflectance before image adjustment.";
                case 82: return this.control.StringResources != null ? (string)this.control.StringResources["cctt"] : "Cell Contrast";
                case 28: return this.control.StringResources != null ? (string)this.control.StringResources["guardBartt"] : "A fixed bar or space used to delineate data elements of a 1D symbol";
                case 29: return this.control.StringResources != null ? (string)this.control.StringResources["guardBartt"] : "A fixed bar or space used to delineate data elements of a 1D symbol";
                case 30: return this.control.StringResources != null ? (string)this.control.StringResources["rmtt"] : "Grade of Modulation in data modules that counts modules in error as having modulation of 0";
                case 31: return this.control.StringResources != null ? (string)this.control.StringResources["fpdtt"] : "The grade based on checks of the structural patterns that define a 2D symbol. Usually the lowest of grades of several segments of the fixed pattern listed below.";
                case 32: return this.control.StringResources != null ? (string)this.control.StringResources["llstt"] : "Grade is based on number of modules with low modulation in the segment of Data Matrix fixed pattern that is a solid bar on the left of the symbol.  Grade is computed by fraction of modules with low modulation or wrong color. Also, longest continuous gap in this segment must be less than 4 modules.";
                case 33: return this.control.StringResources != null ? (string)this.control.StringResources["blstt"] : "Grade is based on number of modules with low modulation in the segment of Data Matrix fixed pattern that is a solid bar on the bottom of the symbol.  Grade is computed by fraction of modules with low modulation or wrong color. Also, longest continuous gap in this segment must be less than 4 modules.";
                case 34: return this.control.StringResources != null ? (string)this.control.StringResources["lqztt"] : "Grade is based on the fraction of modules with low modulation in the segment of Data Matrix fixed pattern that is a solid space on the left of the symbol adjacent of the left L side.";
                case 35: return this.control.StringResources != null ? (string)this.control.StringResources["bqztt"] : "The segment of Data Matrix fixed pattern that is a solid space  on the bottom of the symbol (below the bottom L side). Grade is based on number of modules with low modulation.";
                case 36: return this.control.StringResources != null ? (string)this.control.StringResources["tqztt"] : "The segment of Data Matrix fixed pattern that is a solid space  on the top of the symbol (above the top clock track). Grade is based on number of modules with low modulation.";
                case 37: return this.control.StringResources != null ? (string)this.control.StringResources["rqztt"] : "The segment of Data Matrix fixed pattern that is a solid space to the right of the symbol (adjacent to the right clock track). Grade is based on number of modules with low modulation.";
                case 40: return this.control.StringResources != null ? (string)this.control.StringResources["tcttt"] : "The segment of the Data Matrix fixed pattern consisting of alternating bar and space modules forming the top border of the symbol. Graded by counting the number of modules with low modulation within a rolling group of five clock track elements.";
                case 41: return this.control.StringResources != null ? (string)this.control.StringResources["rcttt"] : "The segment of the Data Matrix fixed pattern consisting of alternating bar and space modules forming the right border of the symbol. Graded by counting the number of modules with low modulation within a rolling group of five clock track elements.";
                case 42: return this.control.StringResources != null ? (string)this.control.StringResources["ulqztt"] : "Same as top quiet zone, but applied to the top-left region of a 4 quadrant symbol.The segment of Data Matrix fixed pattern that is a solid space on the top of the symbol (above the top clock track).";
                case 43: return this.control.StringResources != null ? (string)this.control.StringResources["urqztt"] : "Same as top quiet zone, but applied to the top-right region of a 4 quadrant symbol.The segment of Data Matrix fixed pattern that is a solid space on the top of the symbol (above the top clock track).";
                case 44: return this.control.StringResources != null ? (string)this.control.StringResources["ruqztt"] : "Same as right quiet zone, but applied to the top-right region of a 4 quadrant symbol.The segment of Data Matrix fixed pattern that is a solid space on the top of the symbol (above the top clock track).";
                case 45: return this.control.StringResources != null ? (string)this.control.StringResources["rlqztt"] : "Same as right quiet zone, but applied to the bottom-right region of a 4 quadrant symbol.The segment of Data Matrix fixed pattern that is a solid space on the top of the symbol (above the top clock track).";
                case 46: return this.control.StringResources != null ? (string)this.control.StringResources["ulqttrtt"] : "Same as top transition ratio, but applied to the top clock track of the top-left region of a 4 quadrant data matrix symbol.";
                case 47: return this.control.StringResources != null ? (string)this.control.StringResources["urqttrtt"] : "Same as top transition ratio, but applied to the top clock track of the top-right region of a 4 quadrant data matrix symbol.";
                case 48: return this.control.StringResources != null ? (string)this.control.StringResources["llqttrtt"] : "Same as top transition ratio, but applied to the top clock track of the bottom-left region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case if actually a solid bar inside the symbol.";
                case 49: return this.control.StringResources != null ? (string)this.control.StringResources["lrqttrtt"] : "Same as top transition ratio, but applied to the top clock track of the bottom-right region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case if actually a solid bar inside the symbol.";
                case 50: return this.control.StringResources != null ? (string)this.control.StringResources["ulqrtrtt"] : "Same as right transition ratio, but applied to the right clock track of the top-left region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case if actually a solid bar inside the symbol.";
                case 51: return this.control.StringResources != null ? (string)this.control.StringResources["urqrtrtt"] : "Same as right transition ratio, but applied to the right clock track of the top-right region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case is actually the top half of the right quiet zone of the overall symbol.";
                case 52: return this.control.StringResources != null ? (string)this.control.StringResources["llqrtrtt"] : "Same as right transition ratio, but applied to the right clock track of the bottom-left region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case if actually a solid bar inside the symbol.";
                case 53: return this.control.StringResources != null ? (string)this.control.StringResources["lrqrtrtt"] : "Same as right transition ratio, but applied to the right clock track of the bottom-right region of a 4 quadrant data matrix symbol. The \"quiet zone\" in this case is actually the lower half of the right quiet zone of the overall symbol.";
                case 54: return this.control.StringResources != null ? (string)this.control.StringResources["ulqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the top-left region of a 4 quadrant data matrix symbol.";
                case 55: return this.control.StringResources != null ? (string)this.control.StringResources["urqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the top-right region of a 4 quadrant data matrix symbol.";
                case 56: return this.control.StringResources != null ? (string)this.control.StringResources["llqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the bottom-left region of a 4 quadrant data matrix symbol.";
                case 57: return this.control.StringResources != null ? (string)this.control.StringResources["lrqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the bottom-right region of a 4 quadrant data matrix symbol.";
                case 58: return this.control.StringResources != null ? (string)this.control.StringResources["ulqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the top-left region of a 4 quadrant data matrix symbol.";
                case 59: return this.control.StringResources != null ? (string)this.control.StringResources["urqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the top-right region of a 4 quadrant data matrix symbol.";
                case 60: return this.control.StringResources != null ? (string)this.control.StringResources["llqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the bottom-left region of a 4 quadrant data matrix symbol.";
                case 61: return this.control.StringResources != null ? (string)this.control.StringResources["lrqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the bottom-right region of a 4 quadrant data matrix symbol.";
                case 63: return this.control.StringResources != null ? (string)this.control.StringResources["ddgtt"] : "Grade based on multiple segments of data matrix symbol in AIM DPM grading, intended to reduce grade below grade of lowest segment when low grades are distributed trhoughout multiple segments in the fixed pattern.";
                case 72: return this.control.StringResources != null ? (string)this.control.StringResources["lqttrtt"] : "Same as Top Transition Ratio, but applied to the top clock track of the left region of a rectangular data matrix symbol with two regions.";
                case 73: return this.control.StringResources != null ? (string)this.control.StringResources["rqttrtt"] : "Same as Top Transition Ratio, but applied to the top clock track of the right region of a rectangular data matrix symbol with two regions.";
                case 74: return this.control.StringResources != null ? (string)this.control.StringResources["lqrtrtt"] : "Same as Right Transition Ratio, but applied to the top clock track of the left region of a rectangular data matrix symbol with two regions.";
                case 75: return this.control.StringResources != null ? (string)this.control.StringResources["rqrtrtt"] : "Same as Right Transition Ratio, but applied to the top clock track of the right region of a rectangular data matrix symbol with two regions.";
                case 76: return this.control.StringResources != null ? (string)this.control.StringResources["lqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the left region of a rectangular data matrix symbol with two regions.";
                case 77: return this.control.StringResources != null ? (string)this.control.StringResources["rqtcttt"] : "Same as Top Clock Track, but applied to the top clock track of the right region of a rectangular data matrix symbol with two regions.";
                case 78: return this.control.StringResources != null ? (string)this.control.StringResources["lqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the left region of a rectangular data matrix symbol with two regions.";
                case 79: return this.control.StringResources != null ? (string)this.control.StringResources["rqrcttt"] : "Same as Right Clock Track, but applied to the top clock track of the right region of a rectangular data matrix symbol with two regions.";
                case 64: return this.control.StringResources != null ? (string)this.control.StringResources["ulptt"] : "Grade based on the number of incorrect modules in the \"Pattern A\" with is the 7x7 square pattern at the top-left of a QR Code symbol.";
                case 65: return this.control.StringResources != null ? (string)this.control.StringResources["urptt"] : "Grade based on the number of incorrect modules in the \"Pattern B\" with is the 7x7 square pattern at the top-right of a QR Code symbol.";
                case 66: return this.control.StringResources != null ? (string)this.control.StringResources["llptt"] : "Grade based on the number of incorrect modules in the \"Pattern C\" with is the 7x7 square pattern at the bottom-right of a QR Code symbol.";
                case 67: return this.control.StringResources != null ? (string)this.control.StringResources["hcttt"] : "Grade based on fraction of modules with low modulation, or wrong color, within the clock track which runs between the upper left pattern and the upper right pattern.";
                case 68: return this.control.StringResources != null ? (string)this.control.StringResources["vcttt"] : "Grade based on fraction of modules with low modulation, or wrong color, within the clock track which runs between the upper  left pattern and the lower left pattern.";
                case 69: return this.control.StringResources != null ? (string)this.control.StringResources["alptt"] : "Grade based on worst case of all alignment patterns (small \"eye\" patterns) within a QR Code symbol. Each alignment pattern is graded by counting the  number of modules with low modulation, or the wrong color.";
                case 70: return this.control.StringResources != null ? (string)this.control.StringResources["vibtt"] : "Grade based on number of modules with low modulation, or wrong color, within the version information blocks in a QR Code symbol.";
                case 71: return this.control.StringResources != null ? (string)this.control.StringResources["fibtt"] : "Grade based on number of modules with low modulation, or wrong color, within the format information blocks in a QR Code symbol.";
                case 80: return this.control.StringResources != null ? (string)this.control.StringResources["segatt"] : "Grade based on the number of modules with low modulation, or wrong color, within the central finder pattern of an Aztec Code symbol.";
                case 81: return this.control.StringResources != null ? (string)this.control.StringResources["segbtt"] : "Grade based on the number of modules with low modulation, or wrong color, within the clock track patterns in an Aztec Code symbol.";
                // As with its name, type 84's explanation is fixed English text, independent of
                // StringResources.
                case 84: return "Grade based on growth or reduction in size of cells in fixed structures";
                default: return "";
            }
        }

        /// <summary>
        /// Handles MouseUp on each parameter label. It fills the popup title and text from the
        /// clicked label's stored paramType and shows the popup at the mouse. The sender cast holds
        /// because UpdateLetterGrid attaches this handler only to ParamLabel instances.
        /// </summary>
        private void ttANSIParamInfo_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The popup is closed before being reopened, so that a click on another label while it
            // is showing repositions the popup at the new mouse position rather than leaving it
            // where it was.
            this.ansiExplanationPopup.IsOpen = false;
            this.tbPopupTitle.Text = GetNameFromParamType(((ParamLabel)sender).paramType);
            this.tbPopupText.Text = GetToolTipFromParamType(((ParamLabel)sender).paramType);
            this.ansiExplanationPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            this.ansiExplanationPopup.IsOpen = true;
        }

        //ClearGrid - Resets grid when updating
        public void ClearGrid()
        {
            // Resets the header to whatever heading the enum's default value maps to. It then
            // removes every label and value box along with all row definitions, so a later rebuild
            // can number rows again from 0.
            gbGradeParams.Header = GetParameterHeading(default(TruCheckCoreManaged.GradeStandardManaged));
            primaryGrid.Children.Clear();
            primaryGrid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Handles PreviewMouseDown on every value box. It ignores which box was clicked and
        /// delegates the navigation entirely to the owning control.
        /// </summary>
        private void gotoAdvTab(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.control.SwitchToAdvTab();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    } // public partial class LetterGrid2D : UserControl
} // namespace TruCheckUSB
