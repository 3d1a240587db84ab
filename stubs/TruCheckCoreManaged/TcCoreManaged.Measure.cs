// Stand-in for the native verification engine's managed wrapper (TcCoreManaged): measurements
// on the image in the camera rows or on the laser scans: histograms, focus, reflectance levels
// for calibration, laser flatness tables, exposure.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace TruCheckCoreManaged
{
    public unsafe partial class TcCoreManaged
    {
        bool forwardFound, reverseFound;
        int focusRow, focusCol;

        // Pixels of the camera rows as they are now (the program may have just captured into them).
        byte[] Live(Rectangle area)
        {
            Rectangle full = new Rectangle(0, 0, (int)cols, (int)rows);
            if (area.Width <= 0 || area.Height <= 0 || area.Left < 0 || area.Top < 0) area = full;
            area.Intersect(full);
            var pixels = new byte[Math.Max(0, area.Width * area.Height)];
            for (int y = 0; y < area.Height; y++)
                Marshal.Copy(imageMem + (area.Top + y) * (int)cols + area.Left, pixels, y * area.Width, area.Width);
            return pixels;
        }

        static uint[] Histogram(byte[] pixels)
        {
            var h = new uint[256];
            foreach (byte p in pixels) h[p]++;
            return h;
        }

        // Otsu's threshold: the level that best separates dark from light (the middle of the
        // levels that tie, so a two-level image splits halfway between its levels).
        static uint Threshold(uint[] h)
        {
            double total = 0, sum = 0;
            for (int i = 0; i < 256; i++) { total += h[i]; sum += i * (double)h[i]; }
            double sumB = 0, wB = 0, best = -1;
            uint level = 128, last = 128;
            for (int t = 0; t < 256; t++)
            {
                wB += h[t];
                if (wB == 0) continue;
                double wF = total - wB;
                if (wF == 0) break;
                sumB += t * (double)h[t];
                double mB = sumB / wB, mF = (sum - sumB) / wF;
                double between = wB * wF * (mB - mF) * (mB - mF);
                if (between > best) { best = between; level = last = (uint)t; }
                else if (between == best) last = (uint)t;
            }
            return (level + last) / 2;
        }

        static uint Mean(uint[] h, int from, int to)
        {
            double n = 0, s = 0;
            for (int i = from; i <= to; i++) { n += h[i]; s += i * (double)h[i]; }
            return n == 0 ? 0 : (uint)Math.Round(s / n);
        }

        public bool CalculateHistogramData(DMXVerificationInfoManaged info)
        {
            int area = (int)info.areaID;
            Rectangle r = AreaOf(area);
            if (r.Width < 1 || r.Height < 1) return info.histogramDataIsValid = false;
            byte[] pixels = Crop(r);
            info.symbolAreaHistogram = Histogram(pixels);
            SymbolResult s = At(area < results.Count ? area : -1);
            info.symbolDecoded = s.Decoded;
            info.centersHistogram = new uint[256];
            if (s.Decoded && s.Rows > 1 && s.Cols > 0)
            {
                for (int row = 0; row < s.Rows; row++)
                    for (int col = 0; col < s.Cols; col++)
                    {
                        PointF c = ModuleCenter(area < results.Count ? area : -1, row, col);
                        int x = (int)c.X, y = (int)c.Y;
                        if (x >= 0 && y >= 0 && x < lastWidth && y < lastHeight)
                            info.centersHistogram[lastImage[y * lastWidth + x]]++;
                    }
            }
            uint[] basis = info.symbolDecoded && s.Rows > 1 ? info.centersHistogram : info.symbolAreaHistogram;
            info.globalThreshold = Threshold(info.symbolAreaHistogram);
            info.darkMean = Mean(basis, 0, (int)info.globalThreshold);
            info.lightMean = Mean(basis, (int)info.globalThreshold + 1, 255);
            int min = 0, max = 255;
            while (min < 255 && info.symbolAreaHistogram[min] == 0) min++;
            while (max > 0 && info.symbolAreaHistogram[max] == 0) max--;
            info.rMin = (byte)min;
            info.rMax = (byte)max;
            info.newGrade = css != null && css.enableDpmGrade ? 1 : 0;
            return info.histogramDataIsValid = true;
        }

        /// <summary>A/D level to reflectance (in tenths of a percent) on the calibrated scale.</summary>
        public double GetAdToRefl(int level)
        {
            if (v1 <= v0 || whiteRef <= blackRef) return level * 1000.0 / 255;
            return (blackRef + (level - v0) * (double)(whiteRef - blackRef) / (v1 - v0)) * 10;
        }

        /// <summary>
        /// Sharpness of a window of the camera rows: the mean absolute difference between
        /// neighbouring pixels (the finest level of a Haar wavelet).
        /// </summary>
        public float CheckWaveletFocus(uint x1, uint x2, uint y1, uint y2)
        {
            Rectangle r = Rectangle.FromLTRB((int)x1, (int)y1, (int)x2, (int)y2);
            r.Intersect(new Rectangle(0, 0, (int)cols, (int)rows));
            if (r.Width < 2 || r.Height < 2) return 0;
            byte[] p = Live(r);
            double sum = 0;
            for (int y = 0; y < r.Height - 1; y++)
                for (int x = 0; x < r.Width - 1; x++)
                {
                    int v = p[y * r.Width + x];
                    sum += Math.Abs(v - p[y * r.Width + x + 1]) + Math.Abs(v - p[(y + 1) * r.Width + x]);
                }
            return (float)(sum / ((r.Width - 1) * (r.Height - 1) * 2));
        }

        /// <summary>
        /// Finds the focus laser spot (the centroid of the brightest pixels); true keeps it as the
        /// reference, the pointer the focus check compares the spot with.
        /// </summary>
        public void CheckFocusState(bool setReference)
        {
            byte[] p = Live(Rectangle.Empty);
            int max = 0;
            foreach (byte b in p) if (b > max) max = b;
            long n = 0, sr = 0, sc = 0;
            for (int i = 0; i < p.Length; i++)
                if (p[i] >= max - 8) { n++; sr += i / (int)cols; sc += i % (int)cols; }
            focusRow = n == 0 ? 0 : (int)(sr / n);
            focusCol = n == 0 ? 0 : (int)(sc / n);
            if (setReference && css != null) { css.pointerRow = focusRow; css.pointerCol = focusCol; }
        }

        public int GetFocusLaserRow() { return focusRow; }
        public int GetFocusLaserCol() { return focusCol; }

        static Rectangle Area(int top, int bottom, int left, int right)
        {
            return top < 0 || left < 0 || bottom <= top || right <= left ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Calibrates a camera head on the card in the given area: the dark and light levels of a
        /// shade-corrected capture become v0 and v1, and the exposure is scaled so the light level
        /// comes near 200.
        /// </summary>
        public void CalibrateRemoteWrap(bool useDmxCalCard, sbyte isDPMOptions, int top, int bottom, int left, int right)
        {
            if (captureShadeCorrected != null) captureShadeCorrected((short)(css != null ? css.subV0 : 0), (byte**)rowPtrs);
            else captureImage?.Invoke((byte**)rowPtrs, 0, 0, rows, cols);
            uint[] h = Histogram(Live(Area(top, bottom, left, right)));
            uint t = Threshold(h);
            uint dark = Mean(h, 0, (int)t), light = Mean(h, (int)t + 1, 255);
            if (light > 0 && videoExposure != null)
            {
                luminationGain = videoExposure(luminationGain * 200.0 / light);
                captureImage?.Invoke((byte**)rowPtrs, 0, 0, rows, cols);
                h = Histogram(Live(Area(top, bottom, left, right)));
                t = Threshold(h);
                dark = Mean(h, 0, (int)t);
                light = Mean(h, (int)t + 1, 255);
            }
            v0 = (int)dark;
            v1 = (int)light;
            potSettings1 = (int)Mean(h, 0, 255);
            potSettings3 = (int)light;
        }

        /// <summary>
        /// Live-mode exposure check on the area: 0 when its light level is within 150 to 230,
        /// otherwise the exposure is moved towards 200 and 1 is answered.
        /// </summary>
        public int AdjustContrastBrightness(int contrast, int brightness, int top, int bottom, int left, int right, int adjust)
        {
            captureImage?.Invoke((byte**)rowPtrs, 0, 0, rows, cols);
            uint[] h = Histogram(Live(Area(top, bottom, left, right)));
            uint light = Mean(h, (int)Threshold(h) + 1, 255);
            if (light >= 150 && light <= 230) return 0;
            if (adjust != 0 && light > 0 && videoExposure != null)
                luminationGain = videoExposure(luminationGain * 200.0 / light);
            return 1;
        }

        byte[] Scan(int index, out byte direction)
        {
            int length = index >= 0 && index < ScanSlots ? ((int*)scanLens)[index] : 0;
            var samples = new byte[Math.Max(0, Math.Min(length, SamplesPerScan))];
            if (samples.Length > 0) Marshal.Copy(((IntPtr*)scanPtrs)[index], samples, 0, samples.Length);
            direction = samples.Length > 0 ? (byte)(samples[samples.Length - 1] & 1) : (byte)0;
            return samples;
        }

        /// <summary>Notes which scan directions have been seen (forward is the settings' forwardSos).</summary>
        public void AnalyzeCapturedScan(int scanIndex, bool inCalibration)
        {
            byte direction;
            if (Scan(scanIndex, out direction).Length == 0) return;
            if (direction == (css != null ? css.forwardSos : 1)) forwardFound = true;
            else reverseFound = true;
        }

        /// <summary>The dark and light levels of the scan become v0 and v1.</summary>
        public void CalibrateLaserRemote(int scanIndex)
        {
            byte direction;
            byte[] samples = Scan(scanIndex, out direction);
            if (samples.Length == 0) return;
            uint[] h = Histogram(samples);
            uint t = Threshold(h);
            v0 = (int)Mean(h, 0, (int)t);
            v1 = (int)Mean(h, (int)t + 1, 255);
        }

        /// <summary>
        /// A flatness calibration run (the program sets use_flatness_correction and 1D module
        /// centres for it): the mean level at each sample of the forward scans, and of the reverse
        /// scans, becomes that direction's flatness table. A direction with no scans, or with a
        /// level at or below the dark level v0 (nothing there to correct), keeps its table.
        /// </summary>
        void WriteFlatnessTables(int scanCount)
        {
            int forward = css != null ? css.forwardSos : 1;
            for (int d = 0; d < 2; d++)
            {
                long[] sum = null;
                int n = 0;
                for (int i = 0; i < Math.Min(scanCount, ScanSlots); i++)
                {
                    byte direction;
                    byte[] samples = Scan(i, out direction);
                    if (samples.Length == 0 || (direction == forward) != (d == 0)) continue;
                    if (sum == null || samples.Length < sum.Length) Array.Resize(ref sum, samples.Length);
                    for (int k = 0; k < sum.Length; k++) sum[k] += samples[k];
                    n++;
                }
                if (n == 0) continue;
                byte[] table = Array.ConvertAll(sum, s => (byte)(s / n));
                if (Array.TrueForAll(table, level => level > v0)) File.WriteAllBytes(FlatnessFile(d), table);
            }
        }

        public int FoundForwardScan() { return forwardFound ? 1 : 0; }
        public int FoundReverseScan() { return reverseFound ? 1 : 0; }
    }
}
