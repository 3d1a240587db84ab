/*
 * Grab-bag of unsafe static helpers that share the partial class's fields (imageWidth,
 * imageHeight, codeScale, codeArea, maxiDecoder). They fit a view rectangle around a code region,
 * draw pairs of guide lines, integrate circle areas and run an in-place radix-2 FFT. They also do
 * finite-field arithmetic through a pair of log/antilog tables, sample and fill byte grids, and
 * compute width ratios. Many routines read or write MaxiDecoder, TdmFinder, ClockTrack and similar
 * structs at fixed byte offsets, so they only work while those layouts stay as they are.
 */
using System;
using System.Drawing;

internal static unsafe partial class Globals
{
	/// <summary>
	/// Multiplying a natural log by this gives a base-2 log; log2 and Powerof2 both rely on it.
	/// </summary>
	private static readonly double inverseLog2 = 1d / Math.Log(2d);

	internal static void setCodeArea(int x, int y, int width, int height, int num_quad)
	{
		// Each scale would make that box dimension fill 80% of the image; the smaller of the two
		// keeps both dimensions inside.
		float scaleX = (float)(imageWidth * 0.8 / Math.Abs(width));
		float scaleY = (float)(imageHeight * 0.8 / Math.Abs(height));
		if (scaleX <= scaleY)
			codeScale = scaleX;
		else
			codeScale = scaleY;

		// The scale is capped at 2. If it is 1 or less the method returns early, leaving codeArea
		// unchanged even though codeScale has already been overwritten.
		if (codeScale > 2f)
			codeScale = 2f;
		else if (!(codeScale > 1f))
			return;

		// Traced example: a 640x480 image with a 100x100 box gives a scale of 3.84, capped to 2.
		// The view is then 320x240 and the rectangle starts at (x-110, y-70), so the box sits in
		// its centre.
		double viewHeight = (double)(float)imageHeight / (double)codeScale;
		double viewWidth = (double)(float)imageWidth / (double)codeScale;
		codeArea = new Rectangle(
			(int)((float)x - (viewWidth - (float)width) * 0.5),
			(int)((float)y - (viewHeight - (float)height) * 0.5),
			(int)viewWidth,
			(int)viewHeight);
	}

	internal static void setVideoBrightness(int level)
	{
	}

	internal static void setVideoContrast(int level)
	{
	}

	internal static void SetAngle(int number)
	{
		int startX, startY, endX, endY;
		double slope;

		// Each branch draws two lines from one start point, one with colour argument 14 and one
		// with 4. With b = startY - slope*startX, the first kind ends at a fixed endY with x =
		// (endY - b)/slope. The second kind ends at a fixed endX with y = b + slope*endX.
		if (number == 1)
		{
			startX = imageWidth - imageWidth / 4;
			startY = imageHeight / 2;
			endY = startY - imageHeight / 2;
			slope = Math.Tan(1.0995574287563947);
			draw_line(startX, startY, (int)((endY - (startY - slope * startX)) / slope), endY, 14);
			endX = startX - imageWidth / 2;
			slope = Math.Tan(-0.4712388980384552);
			draw_line(startX, startY, endX, (int)(startY - slope * startX + endX * slope), 4);
		}
		else if (number == 2)
		{
			startX = imageWidth - imageWidth / 4;
			startY = imageHeight / 4;
			endX = startX - imageWidth / 2;
			slope = Math.Tan(-0.15707963267948521);
			draw_line(startX, startY, endX, (int)(startY - slope * startX + endX * slope), 14);
			endY = imageHeight / 2 + startY;
			slope = Math.Tan(-1.7278759594743351);
			draw_line(startX, startY, (int)((endY - (startY - slope * startX)) / slope), endY, 4);
		}
		else if (number == 3)
		{
			startX = imageWidth / 4;
			startY = imageHeight / 4;
			endY = imageHeight / 2 + startY;
			slope = Math.Tan(-4.555309347705065);
			draw_line(startX, startY, (int)((endY - (startY - slope * startX)) / slope), endY, 14);
			endX = imageWidth / 2 + startX;
			slope = Math.Tan(-6.1261056744999145);
			draw_line(startX, startY, endX, (int)(startY - slope * startX + endX * slope), 4);
		}
		else if (number == 4)
		{
			startX = imageWidth / 4;
			startY = imageHeight - imageHeight / 3;
			endX = imageWidth / 2 + startX;
			slope = Math.Tan(6.754424205217855);
			draw_line(startX, startY, endX, (int)(startY - slope * startX + endX * slope), 14);
			endY = startY - imageHeight / 2;
			slope = Math.Tan(5.183627878423005);
			draw_line(startX, startY, (int)((endY - (startY - slope * startX)) / slope), endY, 4);
		}
		else
		{
			// Any number other than 1 to 4 derives the angle linearly from number. The second line
			// uses the same angle with the 1.5707... term taken back off.
			double angle = number * 1.25663706143588 + 0.785398163397425 + 1.57079632679485;
			startX = imageWidth / 2;
			startY = imageHeight - imageHeight / 4;
			endY = startY - imageHeight / 2;
			slope = Math.Tan(angle);
			draw_line(startX, startY, (int)((endY - (startY - startX * slope)) / slope), endY, 14);
			endY = startY - imageHeight / 2;
			slope = Math.Tan(angle - 1.57079632679485);
			draw_line(startX, startY, (int)((endY - (startY - slope * startX)) / slope), endY, 4);
		}
	}

	internal static sbyte getHexOfDecimal(sbyte hex_char)
	{
		// ASCII mapping: 0..9 become '0'..'9' (+48) and 10..15 become 'A'..'F' (+55). For example,
		// 11 gives 66, which is 'B'.
		if (hex_char > 9)
			hex_char = (sbyte)(hex_char + 55);
		else
			hex_char = (sbyte)(hex_char + 48);
		return hex_char;
	}

	internal static void DecodeDPMAllLights()
	{
	}

	/// <summary>
	/// Antiderivative of sqrt(r^2 - u^2), which is (u*root + r^2*atan(u/root))/2. Beyond the circle
	/// it is clamped to -pi*r^2/4 or +pi*r^2/4, the values at u = -r and u = +r.
	/// </summary>
	private static float circleSegmentArea(float offset, double radiusSquared)
	{
		double remainder = radiusSquared - (double)offset * offset;
		if (offset < 0f && remainder <= 0d)
			return (float)(-radiusSquared * (float)Math.PI * 0.25);
		if (remainder <= 0d)
			return (float)(radiusSquared * (float)Math.PI * 0.25);
		float root = (float)Math.Sqrt((float)remainder);
		return (float)(((float)Math.Atan(offset / root) * radiusSquared + (double)root * offset) * 0.5);
	}

	/// <summary>
	/// Area between x1 and x2 under the upper half of the circle centred at xc. For example, x1 =
	/// xc-r and x2 = xc+r give pi*r^2/4 - (-pi*r^2/4), which is half the disc. The yc argument does
	/// not enter the result.
	/// </summary>
	internal static float getArea(float x1, float x2, float xc, float yc, float rc)
	{
		float left = (float)((double)x1 - xc);
		float right = (float)((double)x2 - xc);
		double radiusSquared = (double)rc * rc;
		float lower = circleSegmentArea(left, radiusSquared);
		float upper = circleSegmentArea(right, radiusSquared);
		return (float)((double)upper - lower);
	}

	internal static double log2(double x)
	{
		// The 0.001 bias keeps a power of two such as 8 from truncating to 2 when the division
		// rounds slightly low.
		return Math.Log(x) * inverseLog2 + 0.001;
	}

	internal static bool Powerof2(int nx, int* m, int* twopm)
	{
		*m = (int)(Math.Log(nx) * inverseLog2 + 0.001);
		*twopm = (int)((float)Math.Pow(2d, (float)*m) + 0.5);
		// m is floor(log2 nx) and twopm is 2^m, so the test holds only for powers of two. For
		// example, 12 gives m=3 and twopm=8, so the result is false.
		return *twopm == nx;
	}

	/// <summary>
	/// In-place iterative radix-2 transform on nn = 2^m points. x holds real parts and y holds
	/// imaginary parts, and each array needs at least nn entries.
	/// </summary>
	internal static int FFT(int dir, int m, double* x, double* y)
	{
		int nn = 1;
		for (int level = 0; level < m; level++)
			nn <<= 1;

		int half = nn >> 1;
		int j = 0;
		// Puts the data in bit-reversed order. The i < j test swaps each pair once. The inner
		// while adds one to j in reversed bit order; for nn=8, j runs 0,4,2,6,1,5,3,7.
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
			int k = half;
			while (k <= j)
			{
				j -= k;
				k >>= 1;
			}
			j += k;
		}

		// (c1, c2) starts as the cosine and sine for the first stage, whose butterflies span 1.
		// Each later stage halves the angle.
		double c1 = -1d;
		double c2 = 0d;
		int l2 = 1;
		for (int level = 0; level < m; level++)
		{
			int l1 = l2;
			l2 <<= 1;
			double u1 = 1d;
			double u2 = 0d;
			for (int k = 0; k < l1; k++)
			{
				// Butterfly: the lower element is multiplied by the twiddle (u1, u2), then
				// subtracted from and added to the upper element.
				for (int i = k; i < nn; i += l2)
				{
					int i1 = i + l1;
					double t1 = x[i1] * u1 - y[i1] * u2;
					double t2 = x[i1] * u2 + y[i1] * u1;
					x[i1] = x[i] - t1;
					y[i1] = y[i] - t2;
					x[i] = t1 + x[i];
					y[i] = y[i] + t2;
				}
				// Rotates the twiddle by (c1, c2) for the next k by complex multiplication.
				double z = u1 * c1 - u2 * c2;
				u2 = u1 * c2 + u2 * c1;
				u1 = z;
			}
			// Half-angle formulas. c2 must be computed from the old c1 before c1 is replaced. dir
			// == 1 negates the sine.
			c2 = Math.Sqrt((1d - c1) * 0.5);
			if (dir == 1)
				c2 = -c2;
			c1 = Math.Sqrt((c1 + 1d) * 0.5);
		}

		// Only dir == 1 divides by nn; any other dir leaves the output unscaled.
		if (dir == 1)
		{
			double count = nn;
			for (int i = 0; i < nn; i++)
			{
				x[i] = x[i] / count;
				y[i] = y[i] / count;
			}
		}
		return 1;
	}

	internal static double complexMagnitude(COMPLEX* value)
	{
		// COMPLEX is read as two doubles, real at offset 0 and imaginary at offset 8.
		double real = *(double*)value;
		double imaginary = *(double*)((byte*)value + 8);
		return Math.Sqrt(real * real + imaginary * imaginary);
	}

	internal static _Point* initPoint(_Point* point)
	{
		*(int*)point = 0;
		*(int*)((byte*)point + 4) = 0;
		return point;
	}

	internal static _Point* initPoint(_Point* point, int one, int two)
	{
		*(int*)point = one;
		*(int*)((byte*)point + 4) = two;
		return point;
	}

	internal static MaxiDecoder* initMaxiDecoder(MaxiDecoder* decoder)
	{
		byte* raw = (byte*)decoder;
		*(int*)(raw + 8584) = 0;
		*(int*)(raw + 8588) = 0;
		*(raw + 8440) = 120;
		*(int*)(raw + 4815016) = 0;
		*(int*)(raw + 4815020) = 0;
		*(int*)(raw + 900) = 0;
		*(int*)(raw + 904) = 0;
		*(int*)(raw + 892) = 0;
		*(int*)(raw + 8420) = 0;
		*(void**)(raw + 896) = newArray(144u);
		return decoder;
	}

	internal static int rsEvaluate(int* plRawData, int lCount, int lIndex, int* plIndxToEle, int* plEleToIndx)
	{
		// Horner evaluation in the field. Coefficients run from plRawData[0] up to
		// plRawData[lCount], with the highest degree last. Multiplying by the element whose index
		// is lIndex means adding lIndex to the log before the antilog lookup. Zero is handled
		// separately because it has no log.
		int* data = plRawData + lCount;
		int result = *data;
		data--;
		int* powers = plIndxToEle + lIndex;
		while (lCount > 0)
		{
			lCount--;
			if (result == 0)
				result = *data;
			else
				result = powers[plEleToIndx[result]] ^ *data;
			data--;
		}
		return result;
	}

	/// <summary>
	/// Strided copy of lCount ints. A skip of 0 repeats the same source or target cell.
	/// </summary>
	internal static void rsCopy(int* plFrom, int* plTo, int lFromSkip, int lToSkip, int lCount)
	{
		while (lCount > 0)
		{
			*plTo = *plFrom;
			plFrom += lFromSkip;
			plTo += lToSkip;
			lCount--;
		}
	}

	internal static void rsClear(int* plVector0, int* plVector1, int lSkip0, int lSkip1, int lCount)
	{
		while (lCount > 0)
		{
			*plVector0 = 0;
			*plVector1 = 0;
			plVector0 += lSkip0;
			plVector1 += lSkip1;
			lCount--;
		}
	}

	/// <summary>
	/// B[i] = Lambda[i] * lDeltaInv, formed as antilog(log a + log b), then Lambda[i] takes T[i]. B
	/// has to be written first so it uses the old Lambda.
	/// </summary>
	internal static void rsShiftScaled(int lDeltaInv, int* plLambda, int* plT, int* plB, int* plIndxToEle, int* plEleToIndx, int lCount)
	{
		while (lCount > 0)
		{
			lCount--;
			*plB = plIndxToEle[plEleToIndx[*plLambda] + plEleToIndx[lDeltaInv]];
			plB++;
			*plLambda = *plT;
			plLambda++;
			plT++;
		}
	}

	/// <summary>
	/// plElement1 walks backwards while plElement2 walks forwards, so the XOR sum is a[0]b[0] +
	/// a[-1]b[1] + ..., one coefficient of a polynomial product. Neither operand is checked for
	/// zero.
	/// </summary>
	internal static int rsConvolve(int* plElement1, int* plElement2, int* plIndxToEle, int* plEleToIndx, int lCount)
	{
		int result = 0;
		while (lCount > 0)
		{
			lCount--;
			result ^= plIndxToEle[plEleToIndx[*plElement1] + plEleToIndx[*plElement2]];
			plElement2++;
			plElement1--;
		}
		return result;
	}

	internal static int rsInverse(int lDelta, int* plIndxToEle, int* plEleToIndx, int lCodeBlkLen)
	{
		// Inverse as antilog(n - log d). lDelta must be non-zero.
		return plIndxToEle[lCodeBlkLen - plEleToIndx[lDelta]];
	}

	internal static int rsDivide(int lDividend, int lDivisor, int* plIndxToEle, int* plEleToIndx, int lCodeBlkLen)
	{
		// Adding lCodeBlkLen keeps the index non-negative. For example, log a = 3, log b = 10 and
		// n = 255 give index 248. A zero operand returns 0.
		if (lDividend != 0 && lDivisor != 0)
			return plIndxToEle[plEleToIndx[lDividend] - plEleToIndx[lDivisor] + lCodeBlkLen];
		return 0;
	}

	internal static void rsUpdate(int* plT, int* plLambda, int lDelta, int* plB, int* plIndxToEle, int* plEleToIndx, int lCount)
	{
		while (lCount > 0)
		{
			lCount--;
			*plT = plIndxToEle[plEleToIndx[*plB] + plEleToIndx[lDelta]] ^ *plLambda;
			plT++;
			plB++;
			plLambda++;
		}
	}

	internal static void mcwta(byte** stin, byte** stout, int* ct)
	{
		byte* inputStart = *stin;
		byte* outputStart = *stout;
		// Whatever distance dsetA moves *stout is returned in *ct as a byte count. Both stream
		// pointers are then put back at their starting values.
		dsetA(stin, stout, ct);
		*stin = inputStart;
		*ct = (int)(*stout - outputStart);
		*stout = outputStart;
	}

	internal static int Runmaxi(Bitmapfile* bmp)
	{
		return 0;
	}

	internal static sbyte letterg(int n)
	{
		if (n == 0)
			return (sbyte)'F';
		// n=0 gives 'F', n=1 gives 'D' and n=2 gives 'C'.
		return (sbyte)('E' - n);
	}

	internal static byte getmaximod(int x, int y)
	{
		// Reads the global maxiDecoder as a row-major grid with 33 bytes per x.
		return *((byte*)maxiDecoder + 4219744 + x * 33 + y);
	}

	internal static double maxiKernel(MaxiDecoder* decoder, double x, double y)
	{
		// Radial profile of distance d. Below 2.04 (2.04 squared is 4.1616) it is cos(0.77d). Up
		// to 15.48 (squared, 239.6304) it is -sin(1.17(d-2.04)). Beyond that it is zero.
		double distanceSquared = x * x + y * y;
		if (distanceSquared < 4.1616)
			return Math.Cos(Math.Sqrt(distanceSquared) * 0.77);
		if (distanceSquared < 239.6304)
			return -Math.Sin((Math.Sqrt(distanceSquared) - 2.04) * 1.17);
		return 0d;
	}

	internal static void clearBullseye(MaxiDecoder* decoder)
	{
		double radius = Math.Ceiling(30.96);
		int start = (int)(-radius);
		for (int row = start; row <= radius; row++)
		{
			// Rows are 256 bytes apart and both row and col go negative, so the base offset marks
			// the centre. Every byte within radius 31 of it is zeroed.
			sbyte* line = (sbyte*)((byte*)decoder + 4270276 + row * 256);
			for (int col = start; col <= radius; col++)
			{
				if (col * col + row * row <= radius * radius)
					line[col] = 0;
			}
		}
	}

	internal static bool* sampleModuleBits(MaxiDecoder* decoder, double* x, double* y, int index)
	{
		byte* raw = (byte*)decoder;
		byte* image = raw + 4667460;
		byte threshold = raw[8440];
		// The returned 3-entry array is newly allocated for each call and handed to the caller.
		bool* bits = (bool*)newArray(3u);

		moveToNeighbor(decoder, x, y, index, 6);
		// Coordinates are rounded and shifted by 64 into a buffer with a 384-byte stride. A bit is
		// true when the pixel is at or above the threshold.
		bits[0] = image[(int)(*x + 0.5 + 64d) * 384 + (int)(*y + 0.5 + 64d)] >= threshold;

		moveToNeighbor(decoder, x, y, index, 1);
		bits[1] = image[(int)(*x + 0.5 + 64d) * 384 + (int)(*y + 0.5 + 64d)] >= threshold;

		double stepX = *(double*)(raw + 8448 + index * 8);
		double stepY = *(double*)(raw + 8496 + index * 8);
		double length = Math.Sqrt(stepX * stepX + stepY * stepY);
		// acos only covers 0..pi, so a negative stepY mirrors the angle to 2pi - angle. Adding
		// 2.094... rad then rotates the step vector before the third move.
		double angle = Math.Acos(stepX / length);
		if (stepY < 0d)
			angle = 6.283185307179586 - angle;
		angle += 2.0943951023931953;
		*x = Math.Cos(angle) * length + *x;
		*y = Math.Sin(angle) * length + *y;
		// Unlike the first two samples, this one wraps both indices modulo 256.
		bits[2] = image[(int)(*x + 0.5 + 64d) % 256 * 384 + (int)(*y + 0.5 + 64d) % 256] >= threshold;

		return bits;
	}

	internal static void floodFill(MaxiDecoder* decoder, int x, int y, int* p)
	{
		byte* row = (byte*)decoder + 4302916 + x * 512;
		// Four-way fill that turns 0 bytes into 128 in a buffer with a 512-byte stride. Any
		// non-zero cell stops a branch. *p counts marked cells across all calls, and the limit of
		// 200 also bounds recursion depth.
		if (row[y] == 0 && *p < 200)
		{
			*p = *p + 1;
			row[y] = 128;
			floodFill(decoder, x - 1, y, p);
			floodFill(decoder, x + 1, y, p);
			floodFill(decoder, x, y - 1, p);
			floodFill(decoder, x, y + 1, p);
		}
	}

	internal static void measureGridDeviation(MaxiDecoder* decoder)
	{
		byte* raw = (byte*)decoder;
		double* gridX = (double*)(raw + 4203904);
		double* gridY = (double*)(raw + 4211824);
		double* maxDeviation = (double*)(raw + 4220856);
		*maxDeviation = 0d;

		// The grid holds 30 rows of 33 points, at index n*33 + col. Row 0 and row 29 fix the top
		// and bottom edges, and ideal points are interpolated between them.
		double topSpanX = gridX[32] - gridX[0];
		double topStepX = topSpanX * 2d;
		double topSpanY = gridY[32] - gridY[0];
		double topStepY = topSpanY * 2d;
		double bottomSpanX = gridX[29 * 33 + 32] - gridX[29 * 33];
		double bottomStepX = bottomSpanX * 2d;
		double bottomSpanY = gridY[29 * 33 + 32] - gridY[29 * 33];
		double bottomStepY = bottomSpanY * 2d;
		double topX = gridX[0] + 64d;
		double topY = gridY[0] + 64d;
		double bottomX = gridX[29 * 33] + 64d;
		double bottomY = gridY[29 * 33] + 64d;

		double rowDx = 0d;
		double rowDy = 0d;
		for (int row = 0; 2 * row - 1 < 33; row++)
		{
			double prevDx = rowDx;
			double prevDy = rowDy;
			double position = row;
			// topStepX*row/32 equals topSpanX*col/32, so even column col starts col/32 of the way
			// along the top edge.
			double startX = position * topStepX * 0.03125 + topX;
			double startY = topStepY * position * 0.03125 + topY;
			rowDx = bottomStepX * position * 0.03125 + bottomX - startX;
			rowDy = bottomStepY * position * 0.03125 + bottomY - startY;

			int col = 2 * row;
			for (int n = 0; n < 30; n++)
			{
				// Ideal row n lies n/29 of the way down the column. The +64 in startX/startY is
				// cancelled by the -64 here.
				double offsetY = n * rowDy / 29d + startY - gridY[n * 33 + col] - 64d;
				double offsetX = n * rowDx / 29d + startX - gridX[n * 33 + col] - 64d;
				double deviation = Math.Sqrt(offsetY * offsetY + offsetX * offsetX);
				if (deviation > *maxDeviation)
					*maxDeviation = deviation;
			}

			if (row != 0)
			{
				double middle = 2 * row - 1;
				// (prev + current)/116 is half of one row step of the averaged neighbouring
				// columns. Odd columns therefore start half a row lower, end half a row higher,
				// and span 28 steps.
				double shiftX = (prevDx + rowDx) / 116d;
				double midStartX = middle * topSpanX * 0.03125 + topX + shiftX;
				double shiftY = (prevDy + rowDy) / 116d;
				double midStartY = middle * topSpanY * 0.03125 + topY + shiftY;
				double midDx = middle * bottomSpanX * 0.03125 + bottomX - shiftX - midStartX;
				double midDy = middle * bottomSpanY * 0.03125 + bottomY - shiftY - midStartY;

				int midCol = col - 1;
				for (int n = 0; n < 29; n++)
				{
					double offsetX = n * midDx / 28d + midStartX - gridX[n * 33 + midCol] - 64d;
					double offsetY = n * midDy / 28d + midStartY - gridY[n * 33 + midCol] - 64d;
					double deviation = Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
					if (deviation > *maxDeviation)
						*maxDeviation = deviation;
				}
			}
		}
	}

	internal static float FindInterception(TempEdgeInfo* edgeinfo, MyFloatPoint intsection, LINETYPE l_type, float l_slope)
	{
		// Each endpoint is two floats, x then y.
		float* firstPoint = (float*)((byte*)edgeinfo + 664);
		float* secondPoint = (float*)((byte*)edgeinfo + 672);
		float firstDistance = MgeEuclidean(*(MyFloatPoint*)firstPoint, intsection);
		float secondDistance = MgeEuclidean(*(MyFloatPoint*)secondPoint, intsection);

		// Uses the endpoint farther from intsection. Vertical lines are x = slope*y + b, so b = x
		// - slope*y; others are y = slope*x + b.
		if ((double)firstDistance > (double)secondDistance)
		{
			if (l_type == LINETYPE.VERTICAL)
				return (float)(firstPoint[0] - (double)firstPoint[1] * l_slope);
			return (float)(firstPoint[1] - (double)l_slope * firstPoint[0]);
		}
		if (l_type == LINETYPE.VERTICAL)
			return (float)(secondPoint[0] - (double)secondPoint[1] * l_slope);
		return (float)(secondPoint[1] - (double)secondPoint[0] * l_slope);
	}

	internal static float getFirstClockRatio(TdmFinder* finder)
	{
		byte* raw = (byte*)finder;
		// This byte selects which ClockTrack pointers are used. A value of 4 combines two tracks,
		// 2 uses the pair at 524/532, and anything else uses the single track at 1420.
		byte finderCount = raw[1372];
		if (finderCount == 4)
			return getClockTrackRatio(finder, *(ClockTrack**)(raw + 532), *(ClockTrack**)(raw + 548));
		if (finderCount == 2)
			return getClockTrackRatio(finder, *(ClockTrack**)(raw + 524), *(ClockTrack**)(raw + 532));
		return getClockTrackRatio(finder, *(ClockTrack**)(raw + 1420), null);
	}

	internal static float getSecondClockRatio(TdmFinder* finder)
	{
		byte* raw = (byte*)finder;
		byte finderCount = raw[1372];
		// Here a value of 2 uses one track only, unlike getFirstClockRatio.
		if (finderCount == 4)
			return getClockTrackRatio(finder, *(ClockTrack**)(raw + 544), *(ClockTrack**)(raw + 552));
		if (finderCount == 2)
			return getClockTrackRatio(finder, *(ClockTrack**)(raw + 536), null);
		return getClockTrackRatio(finder, *(ClockTrack**)(raw + 1416), null);
	}

	internal static float getClockTrackRatio(TdmFinder* finder, ClockTrack* cfinder1, ClockTrack* cfinder2)
	{
		int trackCount = cfinder2 != null ? 2 : 1;
		float oddSum = 0f;
		float evenSum = 0f;
		for (int track = 0; track < trackCount; track++)
		{
			ClockTrack* clock = track == 0 ? cfinder1 : cfinder2;
			int count = *(int*)((byte*)clock + 49356);
			float* widths = (float*)((byte*)clock + 48160);
			// k runs 1..count-1 and adds widths[k-1]. Even indices go to oddSum and odd indices to
			// evenSum, and the last width is left out. Example: widths 3,1,3 with count 4 give
			// 6/(6+1). When count <= 1 everywhere, both sums are 0 and the result is NaN.
			for (int k = 1; k < count; k++)
			{
				if ((k & 1) != 0)
					oddSum = (float)((double)widths[k - 1] + oddSum);
				else
					evenSum = (float)((double)widths[k - 1] + evenSum);
			}
		}
		double odd = oddSum;
		return (float)(odd / (evenSum + odd));
	}

	internal static SaveClockTrack* AllocClockTrack()
	{
		// Takes a 39896-byte block from the memory bank and treats it as a SaveClockTrack.
		return (SaveClockTrack*)AllocFromMemoryBank(39896);
	}
}
