/*
 * Converts between calendar timestamps and Modified Julian Dates, with the time of day folded in
 * as a fraction of a day. Both forward methods treat January and February as months 13 and 14 of
 * the previous year. They add the Gregorian century correction only after the October 1582
 * calendar change, and mGetCalendarDate undoes the same steps.
 */
using System;
using CyUSB;



namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class JulianDate
    {
        /* Compute Julian Date (Fliegel & Van Flandern 1968) */
        public double mGetModJulianDate(short yr, short mo, short day, short hr, short min, short sec, short mSec, short uSec, short nSec)
        {
            // Only upper bounds are checked; a rejected field returns double.MaxValue instead of
            // throwing.
            if (mo > 12) return double.MaxValue;
            if (day > 31) return double.MaxValue;
            if (hr > 24) return double.MaxValue;
            if (min > 60) return double.MaxValue;
            if (sec > 60) return double.MaxValue;
            if (mSec > 999) return double.MaxValue;
            if (uSec > 999) return double.MaxValue;
            if (nSec > 999) return double.MaxValue;
            /* Mod_Jul = Jul - 2400000.5 */
            double Mo, Yr, b, Day, e;
            Mo = mo; Day = day;
            Day = hr / 24.0 + Day; Day = min / 1440.0 + Day; Day = sec / 86400.0 + Day;
            Day = mSec / 86400000.0 + Day; Day = uSec / 86400000000.0 + Day; Day = nSec / 86400000000000.0 + Day;
            Yr = yr;
            if ((Mo == 1) || (Mo == 2)) { /* Jan, Feb */
                Yr -= 1;/* Jan is month 13, Feb is month 14 of previous year */
                Mo += 12;
            }

            b = (short)(Yr / 100.0); //b = B <integer>               
            // The correction is 2 - b + b/4 for integer century b, and it is zeroed through 15
            // October 1582 inclusive. Example for 2000-01-01: Yr 1999, b 19, e -13 and Mo 13, so
            // 428 + 2452653 + 1 - 13 - 1524.5 - 2400000.5 = 51544.
            e = (short)(b * .25) + (2.0 - b); //Gregorian Date Lower bound
            if (yr < 1582 || (yr <= 1582 && (mo < 10 || (mo <= 10 && day <= 15))))
            {
                e = 0.0; //CUTOFF_CASE
            }
           
            return ((short)((Mo + 1) * 30.6001) + (int)((Yr + 4716) * 365.25) + Day + e - 1524.5 - 2400000.5);
        }


        /// <summary>
        /// DateTime form, using whole milliseconds. The correction is dropped only before
        /// 1582-10-15 00:00, so here the 15th itself is corrected.
        /// </summary>
        public double mGetModJulianDate(DateTime ts)
        {
            //Modified Julian Date from JD: MJD = JD - 2400000.5

            double day, hh, mm, ss, mon, yr;

            DateTime reference = new DateTime(1582, 10, 4, 23, 59, 59);
            DateTime COLLAPSE_BOUNDARY = new DateTime(1582, 10, 15, 0, 0, 0);

            day = ts.Day;
            day = ((ts.Hour / 24.0) + day);
            day = ((ts.Minute / 1440.0) + day);
            day = ((ts.Second / 86400.0) + day);
            day = ((ts.Millisecond / 86400000.0) + day);
            mon = ts.Month;
            yr = ts.Year;

            if ((mon == 1) || (mon == 2))
            {
                yr -= 1;
                mon += 12;
            }
            
            double M, A, B;
            B = (int)(yr / 100.0);
            M = (int)(B * 0.25) + (2 - B);

            if (ts < COLLAPSE_BOUNDARY) M = 0;




            // Subtracting the truncated negative product equals adding (int)((mon + 1) * 30.6001),
            // because the int cast truncates toward zero; for mon 13 both give 428.
            double jd = ((int)((yr + 4716) * 365.25) - (int)((mon + 1) * (-30.6001))) + day + M - 1524.5 - 2400000.5;
            return jd;
        }



        /// <summary>
        /// Adds 2400000.5 and 0.5 so that Z is the day number and F the time of day. It applies the
        /// Gregorian correction from Z 2299161, then gets month and year from DJD, where 14 or 15
        /// means January or February. Example: MJD 51544 gives Z 2451545, A 2451558, C 6715 and DJD
        /// 14, so 2000-01-01.
        /// </summary>
        public unsafe ValueType mGetCalendarDate(double MJD, int* Yr, int *Mo, int* Day, int* Hr, int* Min, int* Sec, int *mSec)
        {
            //		DJD	Julian Date
            //		yr	Year
            //		a	Month
            //		toTime	Day

            double a = double.MaxValue, x;
            double toTime;

            double alpha, Z, F, A, B, C, DJD, yr;
            yr = double.MaxValue;
			
			DateTime retVal = new DateTime(1, 1, 1, 0, 0, 0); //default
            //Julian Date
            DJD = MJD + 2400000.5 + 0.5;
            Z = (int)DJD; F = Z; //Z Integer; F fractional part
            F = (DJD - F);
            if (Z < 2299161.0)
            {
                A = Z;
            }
            else
            {
                alpha = (int)((Z - 1867216.25) / 36524.25); //Integer
                A = Z + (alpha - (int)(alpha / 4));
                A += 1.0;           //specific to J Date determination
            }

            B = A + 1524.0; C = (int)((B - 122.1) / 365.25); x = (int)(365.25 * C);//Integer
            DJD = (int)((B - x) / 30.6001); //Integer

            toTime = B - (int)(30.6001 * DJD) - x + F;


            if (((short)DJD) < 14.0) a = (short)DJD - 1.0;
            if ((((short)DJD) == 14.0) || (((short)DJD) == 15.0)) { a = (short)DJD - 13.0; }

            if (a > 2.0) yr = ((int)C - 4716.0);
            if ((a == 1.0) || (a == 2.0)) yr = ((int)C - 4715.0);

            double toDay = toTime;
            toDay = Math.Truncate(toDay);
            double day_fraction = toTime - toDay;
            double toHour = Math.Truncate(day_fraction * 24);
            double hour_fraction = day_fraction - (toHour / 24.0);
            double toMinute = Math.Truncate(hour_fraction * 1440);
            double minute_fraction = hour_fraction - (toMinute / 1440.0);
            double toSeconds = Math.Truncate(minute_fraction * 86400);
            double MSEC = Math.Truncate(((minute_fraction - (toSeconds / 86400.0)) * 86400.0 * 1000.0));
            // Out-of-range results keep the 0001-01-01 default, and the out parameters are written
            // either way. The returned DateTime holds whole seconds; milliseconds come back only
            // through *mSec.
            if ((yr >= 1) && (yr <= 9999) &&
                (a >= 1) && (a <= 12) &&
                (toDay >= 1) && (toDay <= 31) &&
                (toHour >= 0) && (toHour <= 23)
                && (toMinute >= 0) && (toMinute <= 59)
                && (toSeconds >= 0) && (toSeconds <= 59)
                )
            {
                retVal = new DateTime((int)yr, (int)a, (int)toDay, (int)toHour, (int)toMinute, (int)toSeconds);
            }
			
			*Yr = (int)yr;
			*Mo = (int)a;
			*Day = (int)toDay;
			*Hr = (int)toHour;
			*Min = (int)toMinute;
			*Sec = (int)toSeconds;
			*mSec = (int)MSEC;
            return retVal;
        }

    }
}
