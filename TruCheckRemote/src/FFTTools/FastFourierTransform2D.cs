/*
 * Runs an in-place radix-2 complex FFT over separate real and imaginary double arrays. It applies
 * this to a float complex grid row by row, then column by column, copying each line into double
 * buffers and back. A separate bilinear sampler reads a rounded real value from such a grid for
 * any pixel of a larger or smaller image.
 */
using System;
using System.Runtime.InteropServices;

namespace FFTTools
{
	/// <summary>
	/// Float pair in declared order, so it is laid out as interleaved real and imaginary parts.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct ComplexManaged
	{
		public float real;
		public float imag;

        /// <summary>
        /// Magnitude, computed in double after widening both floats.
        /// </summary>
        public double abs()
		{
            double real = this.real;
            double imag = this.imag;
            return Math.Sqrt(real * real + imag * imag);
		}
	}

    partial class FastFourierTransform2D
	{
        /// <summary>
        /// m and twopm are written even when the result is false. For nx = 512, m = 9 and twopm =
        /// 512, so true; for nx = 600, m = 9 and twopm = 512, so false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Bool)]
        public static unsafe bool Powerof2( int nx, Int32 *m, Int32 *twopm)
        {
            *m = (int)log2((double)nx);
            *twopm = (int)((float)Math.Pow(2.0, (double)(float)*m) + 0.5);
            return *twopm == nx;
        }

        /// <summary>
        /// In-place iterative transform of 2^m points, with x holding real and y imaginary parts.
        /// Both arrays need at least 2^m elements. dir 1 is the forward transform scaled by 1/2^m;
        /// any other value gives the unscaled inverse. Always returns 1.
        /// </summary>
        public static unsafe int FFT(int dir, int m, Double *x, Double *y)
        {
            // number of points
            int nn = 1;
            for (int i = 0; i < m; i++)
            {
                nn <<= 1;
            }

            // bit reversal
            int i2 = nn >> 1;
            int j = 0;
            // Bit-reversal reorder: j tracks the bit reverse of i, and swapping only when i < j
            // moves each pair once. The last index maps to itself, so the loop stops before it.
            for (int i = 0; i < nn - 1; i++)
            {
                if (i < j)
                {
                    double tx = x[i];
                    double ty = y[i];
                    x[i] = x[j];
                    y[i] = y[j];
                    x[j] = tx;
                    y[j] = ty;
                }
                int k = i2;
                while (k <= j)
                {
                    j -= k;
                    k >>= 1;
                }
                j += k;
            }

            // butterflies
            double c1 = -1.0;
            // c1 and c2 are the cosine and sine of the stage angle, starting at pi for the 2-point
            // stage; u1 and u2 hold the running twiddle, advanced by one complex multiply per j.
            double c2 = 0.0;
            int l2 = 1;
            for (int l = 0; l < m; l++)
            {
                int l1 = l2;
                l2 <<= 1;
                double u1 = 1.0;
                double u2 = 0.0;
                for (j = 0; j < l1; j++)
                {
                    for (int i = j; i < nn; i += l2)
                    {
                        int i1 = i + l1;
                        double t1 = u1 * x[i1] - u2 * y[i1];
                        double t2 = u2 * x[i1] + u1 * y[i1];
                        x[i1] = x[i] - t1;
                        y[i1] = y[i] - t2;
                        x[i] += t1;
                        y[i] += t2;
                    }
                    double z = u1 * c1 - u2 * c2;
                    u2 = u1 * c2 + u2 * c1;
                    u1 = z;
                }
                // Half-angle step to the next stage: the sine uses the old c1, so it must be
                // computed before c1 is replaced. From (-1, 0) this gives sine 1 (negated to -1
                // for dir 1) and cosine 0, the angle pi/2.
                c2 = Math.Sqrt((1.0 - c1) * 0.5);
                if (dir == 1)
                {
                    c2 = -c2;
                }
                c1 = Math.Sqrt((c1 + 1.0) * 0.5);
            }

            // scaling for the forward transform
            if (dir == 1)
            {
                for (int i = 0; i < nn; i++)
                {
                    x[i] /= nn;
                    y[i] /= nn;
                }
            }
            return 1;
        }

        /// <summary>
        /// Maps the pixel linearly so column 0 and bufferWidth - 1 land on grid indices 0 and
        /// fftSize - 1, and rows likewise; c is indexed [x, y]. Neighbours past fftSize - 1 are
        /// left out. With fftSize 512 and bufferWidth 1024, column 1023 maps to 511 with weight 1.
        /// Column 512 maps to about 255.75, weighting indices 255 and 256 by 0.25 and 0.75. The sum
        /// is rounded by adding 0.5 and truncating.
        /// </summary>
        public static int GetRealInterpolatedPoint(ComplexManaged[,] c, int fftSize, int row, int col, int bufferWidth, int bufferHeight)
        {
            int XfloorIndex;
            int YfloorIndex;
            int XCeilIndex;
            int YCeilIndex;

            float XPercent;
            float YPercent;
            float Real = 0f;

            float FftMaxSize = (float)(fftSize - 1);
            XPercent = (float)col / (float)(bufferWidth - 1) * FftMaxSize;
            YPercent = (float)row / (float)(bufferHeight - 1) * FftMaxSize;

            YfloorIndex = (int)YPercent;
            XfloorIndex = (int)XPercent;
            XCeilIndex = (int)(XPercent + 1);
            YCeilIndex = (int)(YPercent + 1);

            float XFloor = (float)XCeilIndex - XPercent;
            float YFloor = (float)YCeilIndex - YPercent;

            Real += c[XfloorIndex, YfloorIndex].real * XFloor * YFloor;

            if (XCeilIndex < fftSize)
            {
                Real += c[XCeilIndex, YfloorIndex].real * (XPercent - XfloorIndex) * YFloor;
            }
            if (YCeilIndex < fftSize)
            {
                Real += c[XfloorIndex, YCeilIndex].real * XFloor * (YPercent - YfloorIndex);
            }
            if (XCeilIndex < fftSize && YCeilIndex < fftSize)
            {
                Real += c[XCeilIndex, YCeilIndex].real * (XPercent - XfloorIndex) * (YPercent - YfloorIndex);
            }
            return (int)(Real + 0.5f );
        }

        /// <summary>
        /// Two-dimensional transform in place of c, indexed [x, y]: FFT over every row, then over
        /// every column, with dir as in FFT. nx and ny must be powers of two; false when not.
        /// </summary>
        public static unsafe bool FFT2D(ComplexManaged[,] c, int nx, int ny, int dir)
        {
            int m, twopm;
            if (!Powerof2(nx, &m, &twopm))
            {
                return false;
            }
            double[] real = new double[nx];
            double[] imag = new double[nx];
            for (int j = 0; j < ny; j++)
            {
                for (int i = 0; i < nx; i++)
                {
                    real[i] = c[i, j].real;
                    imag[i] = c[i, j].imag;
                }
                fixed (double* x = real, y = imag)
                {
                    FFT(dir, m, x, y);
                }
                for (int i = 0; i < nx; i++)
                {
                    c[i, j].real = (float)real[i];
                    c[i, j].imag = (float)imag[i];
                }
            }

            // ny is checked only here, after the row pass has already rewritten c.
            if (!Powerof2(ny, &m, &twopm))
            {
                return false;
            }
            real = new double[ny];
            imag = new double[ny];
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    real[j] = c[i, j].real;
                    imag[j] = c[i, j].imag;
                }
                fixed (double* x = real, y = imag)
                {
                    FFT(dir, m, x, y);
                }
                for (int j = 0; j < ny; j++)
                {
                    c[i, j].real = (float)real[j];
                    c[i, j].imag = (float)imag[j];
                }
            }
            return true;
        }

        public static double log2(double x)
        {
            // The small bias keeps exact powers of two from truncating one short in Powerof2,
            // since the quotient of logs can land just below the integer.
            return Math.Log(x) / Math.Log(2.0) + 0.001;
        }
	}
}
