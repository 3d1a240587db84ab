using FFTTools;
using Xunit;

namespace Tests.Camera
{
    public class FftTests
    {
        [Fact]
        public void FFT2D_OfAnImpulse_IsFlat_AndBack()
        {
            ComplexManaged[,] c = new ComplexManaged[4, 4];
            // This is a unit impulse. The forward transform (last argument 1) divides by the 16
            // points, so every term becomes 1/16. The inverse (0) brings back 1 with no further
            // scaling.
            c[0, 0].real = 1f;
            Assert.True(FastFourierTransform2D.FFT2D(c, 4, 4, 1));
            foreach (ComplexManaged v in c)
            {
                Assert.Equal(1f / 16, v.real, 5);
                Assert.Equal(0f, v.imag, 5);
            }
            FastFourierTransform2D.FFT2D(c, 4, 4, 0);
            Assert.Equal(1f, c[0, 0].real, 5);
            Assert.Equal(0f, c[1, 2].real, 5);
        }

        [Fact]
        public void FFT2D_OfOneWave_PeaksAtItsFrequency()
        {
            // cos(2 pi x / 4) along x: half at frequencies x = 1 and x = 3, nothing elsewhere.
            ComplexManaged[,] c = new ComplexManaged[4, 2];
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++)
                    c[x, y].real = new[] { 1f, 0f, -1f, 0f }[x];
            // Unscaled, term (1, 0) sums to 1 - (-1) = 2 along x, over both rows 4. Divided by the
            // 8 points, that gives 0.5.
            FastFourierTransform2D.FFT2D(c, 4, 2, 1);
            for (int x = 0; x < 4; x++)
                for (int y = 0; y < 2; y++)
                    Assert.Equal((x == 1 || x == 3) && y == 0 ? 0.5f : 0f, c[x, y].real, 5);
        }

        [Fact]
        public void FFT2D_RefusesSizesNotPowersOfTwo()
        {
            // 6 is not a power of two, so the call returns false instead of transforming.
            Assert.False(FastFourierTransform2D.FFT2D(new ComplexManaged[6, 4], 6, 4, 1));
        }
    }
}
