/*
 * Holds fixed default settings for the D2A_hardware output: a 12-bit resolution, a memory depth of
 * 65536, a 1e6 Hz clock, unity gain, and peak and DC offset voltage limits. The class only stores
 * these values.
 */
using CyUSB;



namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class D2A_hardware
    {
        public int m_version;
        public double m_clock_freq_hz;
        public int m_resolution;
        public int m_memory_depth;
        public double m_output_gain;
        public double m_max_pos_peak_volts;
        public double m_max_neg_peak_volts;
        public double m_max_pos_dc_ofs_volts;
        public double m_max_neg_dc_ofs_volts;

        public D2A_hardware()
        {
            m_version = 0x100;
            m_clock_freq_hz = 1e6;
            m_max_pos_peak_volts = 2.5;
            m_max_neg_peak_volts = 0.5;
            m_max_pos_dc_ofs_volts = 2.0;
            // -0.0 compares equal to 0.0, so this limit behaves as zero.
            m_max_neg_dc_ofs_volts = -0.0;
            m_output_gain = 1.0;
            m_resolution = 12;
            m_memory_depth = 65536;

        }

    }
}
