/*
 * Holds the settings for a generated signal: shape, run mode, trigger start point, amplitude,
 * offset, frequency, sweep, duration and duty cycle, each with its own units string. The
 * constructor sets defaults and creates the D2A_hardware instance whose clock rate and memory
 * depth set m_max_duration. DecipherScaleUnits turns any of the units strings into a scale factor.
 * Dispose only calls an empty destructor.
 */
using System.Resources;
using System;
using System.Windows.Forms;


namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class Waveform : IDisposable
    {
        /// <summary>
        /// Each enum member has an explicit number, so casting to or from the int m_radio_* fields
        /// gives stable values.
        /// </summary>
        public enum MODE
        {
            REPETITIVE = 0
            ,SINGLESHOT = 1
            ,BURST = 2
        };
        public enum STARTPT
        {
            BEGIN = 0
            ,ZEROCROSS = 1
            ,FIRSTPEAK = 2
            ,NONE = 3
        };
        public enum WAVFRMS
        {
            SINE = 0
            ,SQUARE = 1
            ,PULSE = 2
            ,TRIANGLE = 3
            ,SAWTOOTH = 4
            ,HALF_RECTIFY = 5
            ,FULL_RECTIFY = 6
            ,PRE_RECORDED = 7
        };

        /// <summary>
        /// Readonly, so the converter is created once in the constructor and m_max_duration stays
        /// tied to its clock rate and memory depth.
        /// </summary>
        public readonly D2A_hardware m_d2a;


        int m_version;
        public int m_sync_pos;
        public double m_period;
        public double m_max_duration;
        public double m_amplitude;
        public double m_freq;
        public int m_burst_off_cnt;
        public int m_burst_on_cnt;
        public double m_duty_cyle;
        public double m_offset;
        public double m_sweep_start_freq;
        public double m_sweep_stop_freq;
        public double m_sweep_time;
        public double m_trigger_offset;
        public string m_offset_units;
        public string m_amplitude_units;
        public string m_freq_units;
        public string m_start_freq_units;
        public string m_stop_freq_units;
        public string m_sweep_time_units;
        public string m_trig_ofs_units;
        public int m_radio_waveform;
        public int m_radio_trigger;
        public int m_radio_run_mode;
        public double m_duration;
        public string m_duration_units;
        public double m_duty_cycle;
        public bool m_invert_wvfm;
        double m_burst_on_flt;
        double m_burst_off_flt;

        public Waveform()
        {
            m_version = 0x100;
            m_sync_pos = 0;
            // Period 0.005 s matches the default 200 Hz frequency.
            m_period = 0.005;
            m_amplitude = 1.0;
            m_offset = 1.6;
            m_freq = 200.0;
            m_burst_off_cnt = 0;
            m_burst_on_cnt = 0;
            m_sweep_start_freq = 0.0;
            m_sweep_stop_freq = 0.0;
            m_sweep_time = 0.0;
            m_trigger_offset = 0.0;
            m_offset_units = "Vdc";
            m_amplitude_units = "Vpp";
            m_freq_units = "Hz";
            // Strings are immutable, so the start and stop units get "Hz" now and do not follow
            // later changes to m_freq_units.
            m_start_freq_units = m_freq_units;
            m_stop_freq_units = m_freq_units;
            m_sweep_time_units = "Sec";
            m_trig_ofs_units = "Cycles";
            m_radio_waveform = 0;
            // Trigger 3 is STARTPT.NONE.
            m_radio_trigger = 3;
            m_radio_run_mode = 0;
            m_duration = 5.0;
            // Duration units start as "Cycles", so the default duration of 5.0 is read in cycles,
            // with a scale of 1.0.
            m_duration_units = m_trig_ofs_units;
            m_duty_cycle = 50.0;
            m_invert_wvfm = false;

            m_d2a = new D2A_hardware();
            // The longest waveform that fits in the converter's memory, which is memory depth
            // divided by clock rate.
            m_max_duration = (1.0 / (m_d2a.m_clock_freq_hz)) * m_d2a.m_memory_depth;
        }

        void destructor()
        {
        }


        //! This function takes a units string and returns a value that the number must be divided
        //! by to convert to that unit.
        public double DecipherScaleUnits(string tst)
        {
            // The order matters because Contains("Hz") also matches "KHz" and "MHz". Checking the
            // prefixed forms first makes "KHz" return 1E3 instead of 1.0.
            if (tst.Contains("KHz")) return 1E3;
            if (tst.Contains("MHz")) return 1E6;
            if (tst.Contains("Hz")) return 1.0;

            // "mSec" and "uSec" come before "Sec" for the same reason, as "mVdc", "mVpk", "mVpp"
            // and "mVrms" do before their plain volt forms.
            if (tst.Contains("mSec")) return 1.0E-3;
            if (tst.Contains("uSec")) return 1.0E-6;
            if (tst.Contains("Sec"))  return 1.0;

            // Contains is case-sensitive, so the upper-case spelling needs its own test.
            if (tst.Contains("SEC"))  return 1.0;

            if (tst.Contains("mVdc")) return 1.0E-3;
            if (tst.Contains("Vdc"))  return 1.0;

            if (tst.Contains("mVpk")) return 1.0E-3;
            if (tst.Contains("Vpk"))  return 1.0;

            if (tst.Contains("mVpp")) return 1.0E-3;
            if (tst.Contains("Vpp"))  return 1.0;

            if (tst.Contains("mVrms")) return 1.0E-3;
            if (tst.Contains("Vrms")) return 1.0;

            if (tst.Contains("Cycles"))  return 1.0;
            

            // An unknown string shows a message box and returns -1.0. No recognised unit gives a
            // negative value, so callers can test for it. A null string throws on the first
            // Contains call.
            MessageBox.Show("Unrecognized units -- \"" + tst + " -- encountered \"DecipherScaleUnits\" function");
            return -1.0;
        }

        
        /// <summary>
        /// Only managed cleanup runs, and only when disposing is true. There is no finalizer, so
        /// the false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                destructor();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Holds raw pointers, so any code that reads or sets these fields must run in an unsafe
        /// context.
        /// </summary>
        public class m_display_info
        {
            public unsafe SByte* param;
            public unsafe double* val;
            public unsafe SByte* units;
        }

    } //Class Waveform

}
