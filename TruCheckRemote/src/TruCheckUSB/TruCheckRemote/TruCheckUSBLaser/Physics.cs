/*
 * Solves motion from rest under constant acceleration with d = a·t²/2, v = a·t and v² = 2·a·d.
 * Each method takes two of distance, time, final velocity and acceleration and writes the other
 * two through pointers; units follow the parameter names. A false result means a divisor was zero
 * and not every output was written.
 */
using System;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class Physics : IDisposable
    {
        void destructor()
        { }

        /// <summary>
        /// a = 2d/t², then v = a·t; d 8 and t 2 give a 4 and v 8.
        /// </summary>
        public unsafe bool mCalcVA(double dist_in, double time_Sec, double* tgt_vel_inpsec, double* accel_inpsecpsec)
        {
            double Vbb;
            bool retVal = false;

            if (time_Sec != 0)
            {
                Vbb = dist_in * 2.0 / (time_Sec * time_Sec);
                *accel_inpsecpsec = Vbb;
                *tgt_vel_inpsec = Vbb * time_Sec;
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// v = √(2·a·d) is written even when a is 0, in which case the method returns false without
        /// setting a time; a 4 and d 8 give v 8 and t 2. A negative product gives NaN from
        /// Math.Pow.
        /// </summary>
        public unsafe bool mCalcTV(double dist_in, double* time_Sec, double* tgt_vel_inpsec, double accel_inpsecpsec)
        {
            double Vbb;
            bool retVal = false;

            Vbb = System.Math.Pow(accel_inpsecpsec * 2.0 * dist_in, 0.5);
            *tgt_vel_inpsec = Vbb;
            if (accel_inpsecpsec != 0)
            {
                *time_Sec = Vbb / accel_inpsecpsec;
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Uses no division, so it always returns true; t 2 and a 4 give v 8 and d 8.
        /// </summary>
        public unsafe bool mCalcDV(double* dist_in, double time_Sec, double* tgt_vel_inpsec, double accel_inpsecpsec)
        {
            {
                *tgt_vel_inpsec = time_Sec * accel_inpsecpsec;
                *dist_in = accel_inpsecpsec * 0.5 * time_Sec * time_Sec;
                return true;
            }
        }

        /// <summary>
        /// a = v²/(2d), then t = v/a; if v is 0, an acceleration of 0 is written but the time is
        /// not. v 8 and d 8 give a 4 and t 2.
        /// </summary>
        public unsafe bool mCalcTA(double dist_in, double* time_Sec, double tgt_vel_inpsec, double* accel_inpsecpsec)
        {
            double Vbb;
            bool retVal = false;

            if (dist_in != 0)
            {
                Vbb = tgt_vel_inpsec * tgt_vel_inpsec / (dist_in * 2.0);
                *accel_inpsecpsec = Vbb;
                if (Vbb != 0)
                {
                    *time_Sec = tgt_vel_inpsec / Vbb;
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// a = v/t, then d = a·t²/2; t 2 and v 8 give a 4 and d 8.
        /// </summary>
        public unsafe bool mCalcDA(double* dist_in, double time_Sec, double tgt_vel_inpsec, double* accel_inpsecpsec)
        {
            double Vbb;
            bool retVal = false;
            
            if (time_Sec != 0)
            {
                Vbb = tgt_vel_inpsec / time_Sec;
                *accel_inpsecpsec = Vbb;
                *dist_in = Vbb * 0.5 * time_Sec * time_Sec;
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// t = v/a, then d = a·t²/2; v 8 and a 4 give t 2 and d 8.
        /// </summary>
        public unsafe bool mCalcDT(double* dist_in, double* time_Sec, double tgt_vel_inpsec, double accel_inpsecpsec)
        {
            double Vbb;
            bool retVal = false;

            if (accel_inpsecpsec != 0)
            {
                Vbb = tgt_vel_inpsec / accel_inpsecpsec;
                *time_Sec = Vbb;
                *dist_in = accel_inpsecpsec * 0.5 * Vbb * Vbb;
                retVal = true;
            }
            return retVal;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destructor();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    } //Class Physics

}
