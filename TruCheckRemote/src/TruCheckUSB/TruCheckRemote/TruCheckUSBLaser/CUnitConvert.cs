/*
 * Converts motion values among stepper units, metric and imperial lengths, and a scans-per-inch
 * rate, and supplies the unit labels used to fill combo boxes. Distance, velocity and acceleration
 * each have three parts: a switch from index to label, a switch that turns a value in any unit
 * into inches (or in/s, in/s²), and a converter. The converter turns the old value into inches and
 * divides by one new unit expressed in inches. Step-based factors come from the shared fields for
 * travel per revolution and steps per revolution, so the setters must run before converting if the
 * defaults do not match the motor. double.MaxValue is the error sentinel throughout, and an
 * unknown index usually also raises a message box.
 */
using System;
using System.Windows.Forms;
namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class CUnitConvert : IDisposable
    {
        /// <summary>
        /// Linear travel for one motor revolution in thousandths of an inch. Dividing by 1000 in
        /// the step factors turns it into inches per revolution.
        /// </summary>
        private double m_mils_trvl_per_rev;
        /// <summary>
        /// Full steps per revolution. Every step-unit factor divides by it, and a zero here makes
        /// those factors return the double.MaxValue sentinel.
        /// </summary>
        private double m_full_step_per_rev;
        /// <summary>
        /// Twice the full-step count, kept in step by the setters. The constructor leaves it at
        /// zero until one of them runs.
        /// </summary>
        private double m_half_step_per_rev;
        /// <summary>
        /// Degrees turned per step. The setters derive it from the step counts, or derive the step
        /// counts from it.
        /// </summary>
        private double m_ang_step_deg_per_full_step;
        /// <summary>
        /// Scan rate in hertz, read only by the scans-per-inch velocity unit (index 24).
        /// </summary>
        private double m_scanner_freq;

        /// <summary>
        /// Defaults are 200 full steps per revolution at 1.8 degrees each (200 × 1.8 = 360) and a
        /// 50 Hz scanner.
        /// </summary>
        public CUnitConvert()
        {
            this.m_mils_trvl_per_rev = 41.666666666666664;
            this.m_ang_step_deg_per_full_step = 1.8;
            this.m_full_step_per_rev = 200.0;
            this.m_scanner_freq = 50.0;
        }

        private void InitializeComponent()
        {
        }


        /// <summary>
        /// Refills Cbx with distance labels for indices skip_from_beg_thru+1 through
        /// excl_thru_eol−1, so combo position p maps to unit index p + skip_from_beg_thru + 1.
        /// Passing −1 and DISTANCE.DIST_LAST (8) lists all eight units; passing 1 and 8 starts at
        /// mm, so position 0 is unit 2. bBrief picks the short label over the long one, and a null
        /// box returns with nothing done.
        /// </summary>
        public void mInitDistCbxList(ComboBox Cbx, bool bBrief, int excl_thru_eol, int skip_from_beg_thru)
        {
            int indx;
            string cs = null;
            string abrev_item_txt = null;
            if (Cbx != null)
            {
                Cbx.Items.Clear();
            }
            else
            {
                return;
            }
            for (indx = skip_from_beg_thru + 1; indx < excl_thru_eol; indx++)
            {
                mGetDistStr(indx, ref cs, ref abrev_item_txt);
                if ((cs != null) && (abrev_item_txt != null))
                {
                    string val = "";
                    if (bBrief)
                    {
                        val = abrev_item_txt;
                    }
                    else
                    {
                        val = cs;
                    }
                    Cbx.Items.Add(val);
                }
            }
        }

        /// <summary>
        /// Same indexing scheme as the distance list, over velocity indices. Using
        /// VELOCITY.VELOCITY_LAST (25) as the end includes the scans-per-inch entry at 24.
        /// </summary>
        public void mInitVelCbxList(ComboBox Cbx, bool bBrief, int excl_thru_eol, int skip_from_beg_thru)
        {
            int vel_indx;
            string cs = null;
            string abrev_item_txt = null;
            if (Cbx != null)
            {
                Cbx.Items.Clear();
            }
            else
            {
                return;
            }
            for (vel_indx = skip_from_beg_thru + 1; vel_indx < excl_thru_eol; vel_indx++)
            {
                mGetVelocityStr(vel_indx, ref cs, ref abrev_item_txt);
                string val = "";
                if (bBrief)
                {
                    val = abrev_item_txt;
                }
                else
                {
                    val = cs;
                }
                Cbx.Items.Add(val);
            }
        }

        /// <summary>
        /// Same indexing scheme over acceleration indices. ACCELERATE.ACCEL_LAST (24) as the end
        /// covers exactly the labels mAccelStr defines.
        /// </summary>
        public void mInitAccelCbxList(ComboBox Cbx, bool bBrief, int excl_thru_eol, int skip_from_beg_thru)
        {
            int accel_indx;
            string cs = null;
            string abrev_item_txt = null;
            if (Cbx != null)
            {
                Cbx.Items.Clear();
            }
            else
            {
                return;
            }
            for (accel_indx = skip_from_beg_thru + 1; accel_indx < excl_thru_eol; accel_indx++)
            {
                mAccelStr(accel_indx, ref cs, ref abrev_item_txt);
                string val = "";
                if (bBrief)
                {
                    val = abrev_item_txt;
                }
                else
                {
                    val = cs;
                }
                Cbx.Items.Add(val);
            }
        }

        /// <summary>
        /// Writes a long and a short label for a DISTANCE index through the ref parameters and
        /// returns the index unchanged. Several cases assign the short text to both and then
        /// overwrite the long one, so index 6 yields short "in" and long "inch". Indices outside
        /// 0–7 set both to "???" and show a message box, so callers should stay below
        /// DISTANCE.DIST_LAST.
        /// </summary>
        public int mGetDistStr(int len_indx, ref string cs_full_desc, ref string cs_abrev)
        {
            switch (len_indx)
            {
                case 0:
                    {
                        cs_full_desc = (cs_abrev = "1/2 Step");
                        break;
                    }
                case 1:
                    {
                        cs_full_desc = (cs_abrev = "Steps");
                        break;
                    }
                case 2:
                    {
                        cs_abrev = "mm";
                        cs_full_desc = "Milli-meter";
                        break;
                    }
                case 3:
                    {
                        cs_full_desc = (cs_abrev = "cm");
                        cs_full_desc = "Centi-meter";
                        break;
                    }
                case 4:
                    {
                        cs_full_desc = (cs_abrev = "meters");
                        break;
                    }
                case 5:
                    {
                        cs_full_desc = (cs_abrev = "mil");
                        break;
                    }
                case 6:
                    {
                        cs_full_desc = (cs_abrev = "in");
                        cs_full_desc = "inch";
                        break;
                    }
                case 7:
                    {
                        cs_full_desc = (cs_abrev = "ft");
                        cs_full_desc = "foot";
                        break;
                    }
                default:
                    {
                        cs_full_desc = (cs_abrev = "???");
                        MessageBox.Show("Unrecognized Length or Distance Unit in \"f(CUnitConvert::m_GetLenStr())\"\n");
                        break;
                    }
            }
            return len_indx;
        }



        /// <summary>
        /// Writes long and short labels for a VELOCITY index in the same way; step-based and mil
        /// units use one text for both. Any other index gives "???" plus a message box. The case
        /// numbers must stay aligned with mGetVelocityIPS and the VELOCITY enum, which use the same
        /// indices.
        /// </summary>
        public int mGetVelocityStr(int vel_indx, ref string cs_full_desc, ref string cs_abrev)
        {
            switch (vel_indx)
            {
                case 0:
                    {
                        cs_full_desc = (cs_abrev = "1/2 step/sec");
                        break;
                    }
                case 1:
                    {
                        string txt = "1/2 step/min";
                        cs_abrev = txt;
                        cs_full_desc = txt;
                        break;
                    }
                case 2:
                    {
                        cs_full_desc = (cs_abrev = "1/2 step/hr");
                        break;
                    }
                case 3:
                    {
                        cs_full_desc = (cs_abrev = "step/sec");
                        break;
                    }
                case 4:
                    {
                        cs_full_desc = (cs_abrev = "step/min");
                        break;
                    }
                case 5:
                    {
                        cs_full_desc = (cs_abrev = "step/hr");
                        break;
                    }
                case 6:
                    {
                        cs_abrev = "mm/sec";
                        cs_full_desc = "Milli-meters/sec";
                        break;
                    }
                case 7:
                    {
                        cs_abrev = "mm/Min";
                        cs_full_desc = "Milli-meters/Min";
                        break;
                    }

                case 8:
                    {
                        cs_abrev = "mm/Hr";
                        cs_full_desc = "Milli-meters/Hr";
                        break;
                    }

                case 9:
                    {
                        cs_abrev = "cm/sec";
                        cs_full_desc = "Centi-meters/sec";
                        break;
                    }

                case 10:
                    {
                        cs_abrev = "cm/Min";
                        cs_full_desc = "Centi-meters/Min";
                        break;
                    }

                case 11:
                    {
                        cs_abrev = "cm/Hr";
                        cs_full_desc = "Centi-meters/Hr";
                        break;
                    }

                case 12:
                    {
                        cs_abrev = "m/sec";
                        cs_full_desc = "meters/sec";
                        break;
                    }

                case 13:
                    {
                        cs_abrev = "m/Min";
                        cs_full_desc = "meters/Min";
                        break;
                    }

                case 14:
                    {
                        cs_abrev = "m/hr";
                        cs_full_desc = "meters/hr";
                        break;
                    }
                case 15:
                    {
                        cs_full_desc = (cs_abrev = "mil/sec");
                        break;
                    }

                case 16:
                    {
                        cs_full_desc = (cs_abrev = "mil/min");
                        break;
                    }

                case 17:
                    {
                        cs_full_desc = (cs_abrev = "mil/hr");
                        break;
                    }

                case 18:
                    {
                        cs_abrev = "in/sec";
                        cs_full_desc = "Inches/Sec";
                        break;
                    }

                case 19:
                    {
                        cs_abrev = "in/Min";
                        cs_full_desc = "Inches/Min";
                        break;
                    }

                case 20:
                    {
                        cs_abrev = "in/Hr";
                        cs_full_desc = "Inches/Hr";
                        break;
                    }

                case 21:
                    {
                        cs_abrev = "ft/Sec";
                        cs_full_desc = "Feet/Sec";
                        break;
                    }

                case 22:
                    {
                        cs_abrev = "ft/Min";
                        cs_full_desc = "Feet/Min";
                        break;
                    }

                case 23:
                    {
                        cs_full_desc = (cs_abrev = "ft/Hr");
                        cs_full_desc = "Feet/Hr";
                        break;
                    }
                // Index 24 is a rate given as scans per inch rather than distance over time.
                // mGetVelocityIPS and mConvertVelocity handle it differently from the other units.
                case 24:
                    {
                        string txt = "Scans / In";
                        cs_abrev = txt;
                        cs_full_desc = txt;
                        break;
                    }

                default:
                    {
                        cs_full_desc = (cs_abrev = "???");
                        MessageBox.Show("Unrecognized Velocity Unit in \"f(CUnitConvert::m_GetVelStr())\"\n");
                        break;
                    }
            }
            return vel_indx;
        }


        /// <summary>
        /// Writes long and short labels for an ACCELERATE index (0–23). There is no default branch,
        /// so an index outside 0–23 shows no message and leaves both ref strings holding what the
        /// caller passed in.
        /// </summary>
        public int mAccelStr(int accel_indx, ref string cs_full_desc, ref string cs_abrev)
        {
            switch (accel_indx)
            {
                case 0:
                    {
                        cs_full_desc = (cs_abrev = "1/2 step/sec^2");
                        break;
                    }

                case 1:
                    {
                        string txt = "1/2 step/min^2";
                        cs_abrev = txt;
                        cs_full_desc = txt;
                        break;
                    }

                case 2:
                    {
                        cs_full_desc = (cs_abrev = "1/2 step/hr^2");
                        break;
                    }

                case 3:
                    {
                        cs_full_desc = (cs_abrev = "step/sec^2");
                        break;
                    }

                case 4:
                    {
                        cs_full_desc = (cs_abrev = "step/min^2");
                        break;
                    }

                case 5:
                    {
                        cs_full_desc = (cs_abrev = "step/hr^2");
                        break;
                    }

                case 6:
                    {
                        cs_abrev = "mm/sec^2";
                        cs_full_desc = "milli-meters/sec^2";
                        break;
                    }

                case 7:
                    {
                        cs_abrev = "mm/min^2";
                        cs_full_desc = "milli-meters/min^2";
                        break;
                    }

                case 8:
                    {
                        cs_full_desc = (cs_abrev = "mm/hr^2");
                        cs_full_desc = "milli-meters/hr^2";
                        break;
                    }

                case 9:
                    {
                        cs_full_desc = (cs_abrev = "cm/sec^2");
                        cs_full_desc = "centi-meters/sec^2";
                        break;
                    }

                case 10:
                    {
                        cs_full_desc = (cs_abrev = "cm/min^2");
                        cs_full_desc = "centi-meters/min^2";
                        break;
                    }

                case 11:
                    {
                        cs_full_desc = (cs_abrev = "cm/hr^2");
                        cs_full_desc = "centi-meters/hr^2";
                        break;
                    }

                case 12:
                    {
                        cs_full_desc = (cs_abrev = "m/sec^2");
                        cs_full_desc = "meters/sec^2";
                        break;
                    }

                case 13:
                    {
                        cs_full_desc = (cs_abrev = "m/min^2");
                        cs_full_desc = "meters/min^2";
                        break;
                    }

                case 14:
                    {
                        cs_full_desc = (cs_abrev = "m/hr^2");
                        cs_full_desc = "meters/hr^2";
                        break;
                    }

                case 15:
                    {
                        cs_full_desc = (cs_abrev = "mil/sec^2");
                        break;
                    }

                case 16:
                    {
                        cs_full_desc = (cs_abrev = "mil/min^2");
                        break;
                    }

                case 17:
                    {
                        cs_full_desc = (cs_abrev = "mil/hr^2");
                        break;
                    }

                case 18:
                    {
                        cs_abrev = "in/sec^2";
                        cs_full_desc = "Inches/sec^2";
                        break;
                    }

                case 19:
                    {
                        cs_abrev = "in/min^2";
                        cs_full_desc = "Inches/min^2";
                        break;
                    }

                case 20:
                    {
                        cs_full_desc = (cs_abrev = "in/hr^2");
                        cs_full_desc = "Inches/hr^2";
                        break;
                    }

                case 21:
                    {
                        cs_full_desc = (cs_abrev = "ft/sec^2");
                        cs_full_desc = "Feet/sec^2";
                        break;
                    }

                case 22:
                    {
                        cs_full_desc = (cs_abrev = "ft/min^2");
                        cs_full_desc = "Feet/min^2";
                        break;
                    }

                case 23:
                    {
                        cs_full_desc = (cs_abrev = "ft/hr^2");
                        cs_full_desc = "Feet/hr^2";
                        break;
                    }
            }
            return accel_indx;
        }


        /// <summary>
        /// Returns length, given in the unit at index units, as inches by multiplying it by an
        /// inches-per-unit factor. With the defaults one full step is 41.666…/(200 × 1000) ≈
        /// 0.000208 in and a half step is half that, so 1000 steps come to about 0.208 in. A mm is
        /// 1/25.4 in, scaled by 10 for cm and 1000 for m; a mil is 0.001 in and a foot 12 in. A
        /// zero step count or an unknown unit returns the double.MaxValue sentinel, the unknown
        /// unit after a message box.
        /// </summary>
        public double mGetDistanceIn(double length, int units)
        {
            double num;
            switch (units)
            {
                case 0:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        // 2000 is 1000 mils per inch times 2 half steps per full step.
                        num = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0);
                        break;
                    }
                case 1:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        num = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0);
                        break;
                    }
                case 2:
                    {
                        num = 0.03937007874015748;
                        break;
                    }
                case 3:
                    {
                        num = 0.39370078740157477;
                        break;
                    }
                case 4:
                    {
                        num = 39.37007874015748;
                        break;
                    }
                case 5:
                    {
                        num = 0.001;
                        break;
                    }
                case 6:
                    {
                        num = 1.0;
                        break;
                    }
                case 7:
                    {
                        num = 12.0;
                        break;
                    }
                default:
                    {
                        MessageBox.Show("Unrecognized Length Unit \"UnitConvert.cpp\" f(mGetDistanceIn())");
                        return 1.7976931348623157E+308;
                    }
            }
            // A zero factor, for example after mSetRotational2LinearFactor(0), returns the
            // sentinel instead of a plain 0.
            if (num == 0.0)
            {
                return 1.7976931348623157E+308;
            }
            return (num * length);
        }

        /// <summary>
        /// Returns spd, given in the unit at index units, as inches per second. Each factor is the
        /// unit's distance factor divided by 60 for per-minute units and by 3600 for per-hour
        /// units: index 22 (ft/min) is 12/60 = 0.2 and index 20 (in/hr) is 1/3600. Step units use
        /// the motor fields and return the sentinel when the full-step count is zero.
        /// </summary>
        public double mGetVelocityIPS(double spd, int units)
        {
            double m;
            switch (units)
            {
                case 0:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0);
                        break;
                    }
                case 1:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = (this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0)) / 60.0;
                        break;
                    }
                case 2:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = (this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0)) / 3600.0;
                        break;
                    }
                case 3:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0);
                        break;
                    }
                case 4:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = (this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0)) / 60.0;
                        break;
                    }
                case 5:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = (this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0)) / 3600.0;
                        break;
                    }
                case 6:
                    {
                        m = 0.03937007874015748;
                        break;
                    }
                case 7:
                    {
                        m = 0.0006561679790026247;
                        break;
                    }
                case 8:
                    {
                        m = 1.0936132983377077E-05;
                        break;
                    }
                case 9:
                    {
                        m = 0.39370078740157477;
                        break;
                    }
                case 10:
                    {
                        m = 0.006561679790026246;
                        break;
                    }
                case 11:
                    {
                        m = 0.00010936132983377077;
                        break;
                    }
                case 12:
                    {
                        m = 39.37007874015748;
                        break;
                    }
                case 13:
                    {
                        m = 0.6561679790026247;
                        break;
                    }
                case 14:
                    {
                        m = 0.010936132983377078;
                        break;
                    }
                case 15:
                    {
                        m = 0.001;
                        break;
                    }
                case 16:
                    {
                        m = 1.6666666666666667E-05;
                        break;
                    }
                case 17:
                    {
                        m = 2.7777777777777776E-07;
                        break;
                    }
                case 18:
                    {
                        m = 1.0;
                        break;
                    }
                case 19:
                    {
                        m = 0.016666666666666666;
                        break;
                    }
                case 20:
                    {
                        m = 0.0002777777777777778;
                        break;
                    }
                case 21:
                    {
                        m = 12.0;
                        break;
                    }
                case 22:
                    {
                        m = 0.2;
                        break;
                    }
                case 23:
                    {
                        m = 0.0033333333333333335;
                        break;
                    }
                // At m_scanner_freq scans per second, spd scans per inch means freq/spd inches per
                // second. The factor therefore absorbs the value, and spd is reset to 1 before the
                // final multiply. With 50 Hz and 100 scans/in the result is 0.5 in/s.
                case 24:
                    {
                        m = this.m_scanner_freq / spd;
                        spd = 1.0;
                        break;
                    }
                default:
                    {
                        MessageBox.Show("Unrecognized Velocity Unit \"UnitConvert.cpp\" f(mGetVelocityIPS()");
                        return 1.7976931348623157E+308;
                    }
            }
            // A zero factor maps to the sentinel; this includes a zero scanner frequency for index
            // 24.
            if (m == 0.0)
            {
                return 1.7976931348623157E+308;
            }
            return (m * spd);
        }

        /// <summary>
        /// Returns accel, given in the unit at index units, as inches per second squared.
        /// Per-minute² units multiply the per-second factor by (1/60)² and per-hour² units by
        /// (1/3600)², so ft/min² (22) is 12/3600 ≈ 0.00333. Metric units divide by 25.4, 2.54 or
        /// 0.0254. This method has no scans-per-inch unit: index 24 and above return the sentinel
        /// after a message box.
        /// </summary>
        public double mGetAccelIPS2(double accel, int units)
        {
            double m;
            switch (units)
            {
                case 0:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0);
                        break;
                    }
                case 1:
                    {
                        // A zero step count leaves m at 0 instead of returning at once. The zero
                        // check after the switch then returns the sentinel, the same result cases
                        // 0 and 3 reach directly.
                        m = 0.0;
                        if (this.m_full_step_per_rev != 0.0)
                        {
                            m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0);
                        }
                        m = Math.Pow(0.016666666666666666, 2.0) * m;
                        break;
                    }
                case 2:
                    {
                        m = 0.0;
                        if (this.m_full_step_per_rev != 0.0)
                        {
                            m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 2000.0);
                        }
                        m = Math.Pow(0.0002777777777777778, 2.0) * m;
                        break;
                    }
                case 3:
                    {
                        if (this.m_full_step_per_rev == 0.0)
                        {
                            return 1.7976931348623157E+308;
                        }
                        m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0);
                        break;
                    }
                case 4:
                    {
                        m = 0.0;
                        if (this.m_full_step_per_rev != 0.0)
                        {
                            m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0);
                        }
                        m = Math.Pow(0.016666666666666666, 2.0) * m;
                        break;
                    }
                case 5:
                    {
                        m = 0.0;
                        if (this.m_full_step_per_rev != 0.0)
                        {
                            m = this.m_mils_trvl_per_rev / (this.m_full_step_per_rev * 1000.0);
                        }
                        m = Math.Pow(0.0002777777777777778, 2.0) * m;
                        break;
                    }
                case 6:
                    {
                        m = 0.03937007874015748;
                        break;
                    }
                case 7:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0) / 25.4;
                        break;
                    }
                case 8:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0) / 25.4;
                        break;
                    }
                case 9:
                    {
                        m = 0.39370078740157477;
                        break;
                    }
                case 10:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0) / 2.54;
                        break;
                    }
                case 11:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0) / 2.54;
                        break;
                    }
                case 12:
                    {
                        m = 39.37007874015748;
                        break;
                    }
                case 13:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0) / 0.0254;
                        break;
                    }
                case 14:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0) / 0.0254;
                        break;
                    }
                case 15:
                    {
                        m = 0.001;
                        break;
                    }
                case 16:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0) * 0.001;
                        break;
                    }
                case 17:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0) * 0.001;
                        break;
                    }
                case 18:
                    {
                        m = 1.0;
                        break;
                    }
                case 19:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0);
                        break;
                    }
                case 20:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0);
                        break;
                    }
                case 21:
                    {
                        m = 12.0;
                        break;
                    }
                case 22:
                    {
                        m = Math.Pow(0.016666666666666666, 2.0) * 12.0;
                        break;
                    }
                case 23:
                    {
                        m = Math.Pow(0.0002777777777777778, 2.0) * 12.0;
                        break;
                    }
                default:
                    {
                        MessageBox.Show("Unrecognized Acceleration Unit \"UnitConvert.cpp\" f(mGetAccelIPS2()");
                        return 1.7976931348623157E+308;
                    }
            }
            if (m == 0.0)
            {
                return 1.7976931348623157E+308;
            }
            return (m * accel);
        }

        /// <summary>
        /// Converts old_val from old_units to new_units by way of inches and writes the result
        /// through new_val, which must point to writable memory. Equal units, or an old value equal
        /// to the sentinel, copy the input unchanged and return true. Otherwise the value in inches
        /// is divided by one new unit in inches. With the defaults, 2 mm becomes 2 × 0.03937 =
        /// 0.07874 in, and 0.07874 / 0.000208 ≈ 378 steps. The result is false only when the new
        /// unit's factor is the sentinel.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool mConvertDistance(double old_val, int old_units, double* new_val, int new_units)
        {
            bool return_val = true;
            *new_val = old_val;
            if ((old_units != new_units) && (old_val != 1.7976931348623157E+308))
            {
                *new_val = this.mGetDistanceIn(old_val, old_units);
                double new_pos_in_new_units = this.mGetDistanceIn(1.0, new_units);
                double temp = *new_val / new_pos_in_new_units;
                *new_val = temp;
                if (new_pos_in_new_units == 1.7976931348623157E+308)
                {
                    return_val = false;
                }
                // Step and half-step targets (indices 1 and 0) are rounded to the nearest whole
                // count. Math.Round rounds exact halves to the even neighbour.
                if ((new_units == 1) || (new_units == 0))
                {
                    *new_val = Math.Round(temp);
                }
            }
            return return_val;
        }

        /// <summary>
        /// Velocity counterpart of mConvertDistance, working through inches per second, with the
        /// same copy-through, sentinel and return rules.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool mConvertVelocity(double old_val, int old_units, double* new_val, int new_units)
        {
            bool return_val = true;
            *new_val = old_val;
            if ((old_units != new_units) && (old_val != 1.7976931348623157E+308))
            {
                *new_val = this.mGetVelocityIPS(old_val, old_units);
                double new_pos_in_new_units = this.mGetVelocityIPS(1.0, new_units);
                double temp = *new_val / new_pos_in_new_units;
                *new_val = temp;
                // Scans per inch is inversely proportional to speed, so dividing by the one-unit
                // factor gives the reciprocal, and inverting it restores scans per inch. With 50
                // Hz, 0.5 in/s gives temp = 0.5/50 = 0.01, which inverts to 100 scans/in. A zero
                // result is left at 0 rather than inverted.
                if (temp != 0.0)
                {
                    if (new_units == 24)
                    {
                        *new_val = 1.0 / temp;
                    }
                }
                if (new_pos_in_new_units == 1.7976931348623157E+308)
                {
                    return_val = false;
                }
                // Every step-based velocity unit (indices 0–5) is rounded to a whole count.
                switch (new_units)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        {
                            *new_val = Math.Round(*new_val);
                            break;
                        }
                }
            }
            return return_val;
        }

        /// <summary>
        /// Acceleration counterpart of mConvertDistance, working through inches per second squared.
        /// Step-based targets 0–5 are rounded to whole counts.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool mConvertAccel(double old_val, int old_units, double* new_val, int new_units)
        {
            bool return_val = true;
            *new_val = old_val;
            if ((old_units != new_units) && (old_val != 1.7976931348623157E+308))
            {
                *new_val = this.mGetAccelIPS2(old_val, old_units);
                double new_pos_in_new_units = this.mGetAccelIPS2(1.0, new_units);
                double temp = *new_val / new_pos_in_new_units;
                *new_val = temp;
                if (new_pos_in_new_units == 1.7976931348623157E+308)
                {
                    return_val = false;
                }
                switch (new_units)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        {
                            *new_val = Math.Round(temp);
                            break;
                        }
                }
            }
            return return_val;
        }

        /// <summary>
        /// Sets the travel per revolution, in mils, that every step-based factor scales by. There
        /// is no zero check here; a zero value makes those factors return the sentinel.
        /// </summary>
        public void mSetRotational2LinearFactor(double mils_per_rev)
        {
            m_mils_trvl_per_rev = mils_per_rev;
        }

        /// <summary>
        /// Sets the full-step count and derives the others: 200 gives 400 half steps and 360/200 =
        /// 1.8 degrees. Zero is ignored, which keeps the division defined and leaves the previous
        /// values in place.
        /// </summary>
        public void mSetFullStepsPerRev(int step_per_rev)
        {
            if (step_per_rev != 0)
            {
                double step_per_rev_ = (double)step_per_rev;
                m_full_step_per_rev = step_per_rev_;
                m_half_step_per_rev = step_per_rev_ * 2.0;
                m_ang_step_deg_per_full_step = 360.0 / step_per_rev_;
            }
        }

        /// <summary>
        /// Takes a half-step count and sets the full-step count to half of it, so 400 gives 200.
        /// The angle field is set to 360 divided by the given half-step count (0.9 for 400). Zero
        /// is ignored.
        /// </summary>
        public void mSetHalfStepsPerRev(int half_step_per_rev)
        {
            if (half_step_per_rev != 0)
            {
                double half_step_per_rev_ = (double)half_step_per_rev;
                m_half_step_per_rev = half_step_per_rev_;
                m_full_step_per_rev = half_step_per_rev_ * 0.5;
                m_ang_step_deg_per_full_step = 360.0 / half_step_per_rev_;
            }
        }

        /// <summary>
        /// Takes whole degrees per step and derives the counts: 2 gives 180 full steps and 360 half
        /// steps. Zero is ignored.
        /// </summary>
        public void mSetAngRotDegPerStep(int ang_rot_deg_per_step)
        {
            if (ang_rot_deg_per_step != 0)
            {
                double step_deg_ = (double)ang_rot_deg_per_step;
                m_ang_step_deg_per_full_step = step_deg_;
                double step_ = 360.0 / step_deg_;
                m_full_step_per_rev = step_;
                m_half_step_per_rev = step_ * 2.0;
            }
        }

        /// <summary>
        /// Sets the rate read only by the scans-per-inch velocity unit; it takes effect on the next
        /// conversion.
        /// </summary>
        public void mSetScannerFreq(double freq_hz)
        {
            m_scanner_freq = freq_hz;
        }

        /// <summary>
        /// The class holds no resources, so disposing does nothing beyond suppressing finalization.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Values match the case numbers of mAccelStr and mGetAccelIPS2. ACCEL_LAST is the unit
        /// count, usable as the exclusive end in mInitAccelCbxList.
        /// </summary>
        public enum ACCELERATE
        {
            hsteppsec2 = 0,
            hsteppmin2 = 1,
            hstepphr2 = 2,
            steppsec2 = 3,
            steppmin2 = 4,
            stepphr2 = 5,
            mmpsec2 = 6,
            mmpmin2 = 7,
            mmphr2 = 8,
            cmpsec2 = 9,
            cmpmin2 = 10,
            cmphr2 = 11,
            mpsec2 = 12,
            mpmin2 = 13,
            mphr2 = 14,
            milpsec2 = 15,
            milpmin2 = 16,
            milph2 = 17,
            inchpsec2 = 18,
            inchpmin2 = 19,
            inchphr2 = 20,
            ftpsec2 = 21,
            ftpmin2 = 22,
            ftphr2 = 23,
            ACCEL_LAST = 24
        }
        /// <summary>
        /// Values match the case numbers of mGetDistStr and mGetDistanceIn. DIST_LAST (8) is the
        /// count of distance units.
        /// </summary>
        public enum DISTANCE
        {
            hstep = 0,
            step = 1,
            mm = 2,
            cm = 3,
            m = 4,
            mil = 5,
            inch = 6,
            ft = 7,
            DIST_LAST = 8
        }

        public enum UOM_OPTS
        {
            UOM_NONE = 0,
            UOM_DIST = 1,
            UOM_VEL = 2,
            UOM_EOL_UOM_OPTS = 3
        }

        /// <summary>
        /// Values match the case numbers of mGetVelocityStr and mGetVelocityIPS. scanspin (24) is
        /// the scans-per-inch unit and VELOCITY_LAST (25) the unit count.
        /// </summary>
        public enum VELOCITY
        {
            hsteppsec = 0,
            hsteppmin = 1,
            hstepphr = 2,
            steppsec = 3,
            steppmin = 4,
            stepphr = 5,
            mmpsec = 6,
            mmpmin = 7,
            mmphr = 8,
            cmpsec = 9,
            cmpmin = 10,
            cmphr = 11,
            mpsec = 12,
            mpmin = 13,
            mphr = 14,
            milpsec = 15,
            milpmin = 16,
            milphr = 17,
            inpsec = 18,
            inpmin = 19,
            inphr = 20,
            ftpsec = 21,
            ftpmin = 22,
            ftphr = 23,
            scanspin = 24,
            VELOCITY_LAST = 25
        }
    }
}
