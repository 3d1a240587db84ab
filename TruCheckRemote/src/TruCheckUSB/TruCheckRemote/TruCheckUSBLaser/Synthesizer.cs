/*
 * Renders one waveform into a sample buffer sized to the D2A hardware's memory depth. mInitBufr
 * reads its settings from the shared Waveform (shape, amplitude, frequency, period, duration, duty
 * cycle, run mode, inversion and offset) and from its D2A_hardware (clock rate and memory depth).
 * It computes how many samples to write, fills them with the chosen shape centred on zero, then
 * optionally negates the buffer and adds the offset. It also writes values back to the Waveform:
 * the duration in run mode 0, and the frequency and duty cycle for pulses. Disposing the
 * synthesizer disposes that Waveform.
 */
using System;

namespace TruCheckUSB.TruCheckRemote.TruCheckUSBLaser
{
    class Synthesizer : IDisposable
    {
        /// <summary>
        /// Source of every setting, and also modified by mInitBufr; it is disposed together with
        /// this object.
        /// </summary>
        public readonly Waveform m_Wavfrm;

        /// <summary>
        /// Output samples. Each mInitBufr call reallocates this array with m_d2a.m_memory_depth
        /// entries.
        /// </summary>
        public double[] m_hBufr;
        /// <summary>
        /// Whole periods that fit in memory: set in run mode 0, zeroed in mode 1, left unchanged in
        /// mode 2.
        /// </summary>
        public int m_CyclesInBuffer;
        /// <summary>
        /// Samples written per pass: set in run mode 0, zeroed in mode 1, left unchanged in mode 2.
        /// </summary>
        public int m_BufferReloadCnt;
        public int m_version;

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Rebuilds m_hBufr and returns 1, or shows a message box and returns 0 when the needed
        /// sample count exceeds memory depth. The steps run in order: allocate and zero, size by
        /// run mode, draw the shape, invert, then offset. Inversion and offset cover the full
        /// memory depth, so samples past nBufrSz end up holding the offset value.
        /// </summary>
        public int mInitBufr()
        {
            bool boo = true;
            double m = 0d;
            int indx = 0;
            int nBufrSz = 0;

            Waveform wvfm = this.m_Wavfrm;
            double halfAmp = wvfm.m_amplitude * 0.5d;

            m_hBufr = new double[wvfm.m_d2a.m_memory_depth];
            indx = 0;
            D2A_hardware d2a_hw = wvfm.m_d2a;
            if (0 < d2a_hw.m_memory_depth)
            {
                double[] mhBufr = m_hBufr;
                Waveform Wavfrm;
                Wavfrm = this.m_Wavfrm;
                do
                {
                    mhBufr[indx] = 0;
                    indx++;
                } while (indx < Wavfrm.m_d2a.m_memory_depth);
            }

            // m is the sample interval in seconds, and numCounts is samples per period. A 1 MHz
            // clock with a 100 µs period gives about 100 (the int cast truncates).
            m = 1.0 / d2a_hw.m_clock_freq_hz;
            int numCounts = (int)(wvfm.m_period / m);

            switch (wvfm.m_radio_run_mode)
            {
                case 0:
                    {
                        // Fits as many whole periods as memory allows: 1000 samples at 1 µs with a
                        // 100 µs period gives 10 cycles. The duration is then set to exactly those
                        // cycles, so the buffer ends on a period boundary.
                        int cycles = (int)(d2a_hw.m_memory_depth * m / wvfm.m_period);
                        m_CyclesInBuffer = cycles;
                        wvfm.m_duration = wvfm.m_period * cycles;
                        nBufrSz = (int)(wvfm.m_duration / m);
                        m_BufferReloadCnt = nBufrSz;
                        break;
                    }

                case 1:
                    {
                        // Modes 1 and 2 take the sample count from the waveform's own duration.
                        // That count can exceed memory and trip the check below.
                        nBufrSz = (int)(m_Wavfrm.m_duration / m);
                        m_BufferReloadCnt = m_CyclesInBuffer = 0;
                        break;
                    }

                case 2:
                    {
                        nBufrSz = (int)(m_Wavfrm.m_duration / m);
                        break;
                    }
            }
            if (nBufrSz > m_Wavfrm.m_d2a.m_memory_depth)
            {
                System.Windows.Forms.MessageBox.Show("Buffer Requirement Exceeds Available Size < f(Synthesizer::InitBufr()) >");
                return 0;
            }
            switch (m_Wavfrm.m_radio_waveform)
            {
                case 0:
                    {
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            Waveform wavfrm = this.m_Wavfrm;
                            // Atan(1) × 8 is 2π, so the sine argument is 2π·f·t with t = indx × m.
                            double atanOne = System.Math.Atan(1.0);
                            m_hBufr[indx] = System.Math.Sin(((atanOne * 4.0 * 2.0) * wavfrm.m_freq) * indx * m) * halfAmp;
                        }
                        break;
                    }
                case 1:
                    {
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            Waveform wavfrm = this.m_Wavfrm;
                            double atanOne = System.Math.Atan(1.0);
                            m_hBufr[indx] = System.Math.Sin(((atanOne * 4.0 * 2.0) * wavfrm.m_freq) * indx * m) * halfAmp;
                            double[] mhBufr = m_hBufr;
                            // Square wave: the sign of the sine picks +halfAmp or −halfAmp.
                            // Samples where the sine is exactly zero, such as indx 0, go low.
                            if (mhBufr[indx] > 0f)
                            {
                                mhBufr[indx] = halfAmp;
                            }
                            else
                            {
                                mhBufr[indx] = -(halfAmp);
                            }
                        }
                        break;
                    }
                case 2:
                    {
                        // High samples per period come from the duty percentage, truncated. A 25%
                        // duty cycle over 100 counts gives 25 high and 75 low.
                        int pulBufrAndReloadLengths = (int)(wvfm.m_duty_cycle * numCounts / 100.0);
                        int numAlwysOff = numCounts - pulBufrAndReloadLengths;
                        int periodCounts;
                        if (numCounts <= 0)
                        {
                            periodCounts = 1;
                        }
                        else
                        {
                            periodCounts = numCounts;
                        }
                        // Writes back the frequency and duty cycle that whole samples actually
                        // produce. periodCounts keeps the frequency division defined when
                        // numCounts is 0 or less.
                        m_Wavfrm.m_freq = (float)(1.0 / (periodCounts * m));
                        wvfm.m_duty_cycle = (double)pulBufrAndReloadLengths / (double)numCounts;
                        wvfm.m_duty_cycle *= 100.0;

                        // Worked case: with nBufrSz 1000 and numCounts 100, the loop writes nine
                        // periods and stops at indx 900, because 100 + 900 is not below 1000. The
                        // last 100 samples stay at zero.
                        indx = 0;
                        // Emits whole high/low periods. The body runs when one full period fits in
                        // the buffer and stops once another full period would pass nBufrSz.
                        if (0 < numCounts && numCounts <= m_hBufr.Length)
                        do
                        {
                            if (0 < pulBufrAndReloadLengths)
                            {
                                int highCnt = pulBufrAndReloadLengths;
                                do
                                {
                                    m_hBufr[indx] = halfAmp;
                                    indx++;
                                    highCnt--;
                                } while (highCnt > 0);
                            }
                            if (0 < numAlwysOff)
                            {
                                double lowLevel = -(halfAmp);
                                int lowCnt = numAlwysOff;
                                do
                                {
                                    m_hBufr[indx] = lowLevel;
                                    indx++;
                                    lowCnt--;
                                } while (lowCnt > 0);
                            }
                        } while ((numCounts + indx) < nBufrSz);
                        break;
                    }
                case 3:
                    {
                        double segStart = 0.0;
                        double time = 0.0;
                        double baseLevel = 0.0;
                        // Triangle: rises from 0 to +halfAmp over the first quarter period. After
                        // that, each half period reverses the slope and starts again from the peak
                        // just reached, so the signal swings between ±halfAmp. time advances by m
                        // per sample.
                        double segEnd = wvfm.m_period * 0.25;
                        double slope = halfAmp / segEnd;
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            if (time > segEnd)
                            {
                                segStart = segEnd;
                                segEnd = (wvfm.m_period * 0.5) + segEnd;
                                slope *= -1.0;
                                if (slope > 0f)
                                {
                                    baseLevel = -(halfAmp);
                                }
                                else
                                {
                                    baseLevel = halfAmp;
                                }
                            }
                            m_hBufr[indx] = ((time - segStart) * slope) + baseLevel;
                            time += m;
                        }
                        break;
                    }
                case 4:
                    {
                        double segStart = 0.0;
                        double time = 0.0;
                        double startLevel = halfAmp;
                        double segEnd = (double)this.m_Wavfrm.m_period;
                        // Falling sawtooth: each period starts at +halfAmp and drops by the full
                        // amplitude to −halfAmp, then restarts.
                        double slope = (double)this.m_Wavfrm.m_amplitude / this.m_Wavfrm.m_period * -1d;
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            if (time > segEnd)
                            {
                                segStart = segEnd;
                                segEnd = (double)this.m_Wavfrm.m_period + segEnd;
                            }
                            m_hBufr[indx] = ((time - segStart) * slope) + startLevel;
                            time += m;
                        }
                        break;
                    }
                case 5:
                    {
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            Waveform wavfrm = this.m_Wavfrm;
                            double atanOne = System.Math.Atan(1.0);
                            this.m_hBufr[indx] = System.Math.Sin(((atanOne * 4.0 * 2.0) * wavfrm.m_freq) * indx * m) * halfAmp;
                            double[] mhBufr = m_hBufr;
                            // Half-wave rectified sine: negative lobes are clipped to 0.
                            if (mhBufr[indx] < 0.0)
                            {
                                mhBufr[indx] = 0.0;
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        for (indx = 0; indx < nBufrSz; indx++)
                        {
                            Waveform wavfrm = this.m_Wavfrm;
                            double atanOne = System.Math.Atan(1.0);
                            m_hBufr[indx] = System.Math.Sin(((atanOne * 4.0 * 2.0) * wavfrm.m_freq) * indx * m) * halfAmp;

                            double[] mhBufr = m_hBufr;
                            // Full-wave rectified sine: negative lobes are flipped positive.
                            if (mhBufr[indx] < 0.0)
                            {
                                mhBufr[indx] = mhBufr[indx] * -1.0;
                            }
                        }
                        break;
                    }
                // Index 7 writes nothing and leaves the zeroed buffer, which later receives only
                // the offset.
                case 7:
                    {
                        break;
                    }
                default:
                    {
                        System.Windows.Forms.MessageBox.Show("Unrecognized Waveform type in \"f(Synthesizer::InitBufr)\"");
                        break;
                    }
            }
            wvfm = this.m_Wavfrm;
            // Inversion negates every sample across the full memory depth. It runs before the
            // offset is added, so the offset itself is not inverted.
            if (wvfm.m_invert_wvfm == boo)
            {
                indx = 0;
                if (0 < wvfm.m_d2a.m_memory_depth)
                {
                    Waveform Wavfrm;
                    Wavfrm = this.m_Wavfrm;
                    do
                    {
                        double[] mhBufr = m_hBufr;
                        mhBufr[indx] = mhBufr[indx] * -1.0;
                        indx++;
                    } while (indx < Wavfrm.m_d2a.m_memory_depth);
                }
            }
            indx = 0;
            D2A_hardware d2a_hw2 = wvfm.m_d2a;
            if (0 < d2a_hw2.m_memory_depth)
            {
                Waveform Wavfrm;
                Wavfrm = this.m_Wavfrm;
                do
                {
                    double[] mhBufr = m_hBufr;
                    // Adds the DC offset to every memory-depth sample, including the zero tail
                    // beyond nBufrSz.
                    mhBufr[indx] = mhBufr[indx] + wvfm.m_offset;
                    indx++;
                } while (indx < Wavfrm.m_d2a.m_memory_depth);
            }
            return 1;
        }

        /// <summary>
        /// When called from Dispose(), also disposes the Waveform held in m_Wavfrm.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ((IDisposable)this.m_Wavfrm).Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
