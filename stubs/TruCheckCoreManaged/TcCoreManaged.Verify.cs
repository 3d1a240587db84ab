// Stand-in for the native verification engine's managed wrapper (TcCoreManaged): verification.
// The image comes through the program's capture callback (or, for a laser head, the scans the
// program wrote into GetImageScansArray); ZXing.Net decodes it; the results are kept per area
// and drawn through the program's drawing callbacks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using TruCheckUSB;
using ZXing;
using ZXing.Common;

namespace TruCheckCoreManaged
{
    public unsafe partial class TcCoreManaged
    {
        // Codes GetSymbolSymbology answers, as the program draws them: 0 adds the QR outline, 4 is
        // MaxiCode's staggered layout, the others a grid of rows and columns.
        const int SymQR = 0, SymDataMatrix = 1, SymAztec = 3, SymMaxiCode = 4, SymPdf417 = 6, SymLinear = 7;

        class SymbolResult
        {
            public bool Decoded;
            public string Text = "";
            public string Message = "";
            public BarcodeFormat Format;
            public string SymbologyId = "";
            public int Rows, Cols;
            public PointF UL, UR, LL, LR;
            public Rectangle Area;
            public bool Ecc200Failed;
            public bool Laser;
        }

        readonly List<SymbolResult> results = new List<SymbolResult>();
        SymbolResult overall = new SymbolResult { Message = "(no verification)" };
        byte[] lastImage = new byte[0];
        int lastWidth, lastHeight;

        #region Verification calls
        public void AbortVerification() { abort = true; }
        public void InitLaserNewDecode() { abort = false; forwardFound = reverseFound = false; }
        public void ClearImageList() { results.Clear(); }
        public void ResetSymbolDecodeInfoList(int count) { results.Clear(); results.Capacity = Math.Max(count, 1); }
        public void InitReport() { abort = false; }
        public void InitReportFilesWrap() { }
        public void InitSRP(int areaCount, int srpCount) { }
        public void FinilizeReport() { WriteReport(); }

        public void UpdateOnMultiVerificationProcess(int area)
        {
            OnMultiVerifyProcessUpdate?.Invoke(area);
        }

        public void VerifySymbolWrap(SystemSettings settings, bool laserActive, byte lights, uint scanCount, int top, int bottom, int left, int right,
            DateTime dt, short mode, sbyte useSimpleReport)
        {
            verifyDate = dt;
            results.Clear();
            // The program saves its debug file (when asked to before a verify) once the image used
            // to decode is stored, or before the laser's scans are decoded.
            if (laserActive) saveDebugInfo?.Invoke();
            SymbolResult r = laserActive ? DecodeScans(settings, (int)scanCount) : CaptureAndDecode(settings, 0, top, bottom, left, right, mode, saveDebugInfo);
            Keep(r);
            // The pixels/mil the program set before this scan (SetSetPixDimension) is taken on a
            // symbol found; the flag tells the program to save it.
            if (setPixDimension != 0 && r.Decoded)
            {
                systemPixDimmed = 1;
                setPixDimension = 0;
            }
            WriteReport();
        }

        public void VerifyCycleSymbols(SystemSettings settings, int areaIndex, int cycleIndex, int top, int bottom, int left, int right, byte lights, short mode)
        {
            Keep(CaptureAndDecode(settings, areaIndex, top, bottom, left, right, mode));
        }

        public void VerifyMultiCycleSymbols(SelectedAreaInfo area, SystemSettings settings, int areaIndex, int passNumber, int top, int bottom, int left, int right,
            int width, int height, byte lights, short mode, sbyte useSimpleReport)
        {
            OnMultiVerifyProcessUpdate?.Invoke(areaIndex);
            Keep(CaptureAndDecode(settings ?? area.Settings, areaIndex, top, bottom, left, right, mode), areaIndex);
        }

        public void VerifyMultipleSymbols(SelectedAreaInfo[] areas, byte lights, DateTime dt, double shutter, short mode, sbyte useSimpleReport)
        {
            verifyDate = dt;
            results.Clear();
            if (videoExposure != null) luminationGain = videoExposure(shutter);
            Capture();
            for (int i = 0; i < areas.Length && !abort; i++)
            {
                OnMultiVerifyProcessUpdate?.Invoke(i);
                SelectedAreaInfo a = areas[i];
                SymbolResult r = Decode(a.Settings ?? css, new Rectangle(a.Left, a.Top, a.Width, a.Height), mode);
                Keep(r);
                DrawResult(r);
            }
            WriteReport();
        }

        // One result per area: a later pass at an area already kept replaces it unless it decoded less.
        void Keep(SymbolResult r, int area = -1)
        {
            if (area < 0 || area >= results.Count) results.Add(r);
            else if (r.Decoded || !results[area].Decoded) results[area] = r;
            if (r.Decoded || !overall.Decoded || results.Count == 1)
                overall = results.FirstOrDefault(x => x.Decoded) ?? r;
        }

        void Capture()
        {
            cameraLights?.Invoke(1);
            if (captureImage != null)
                captureImage((byte**)rowPtrs, 0, 0, rows, cols);
            storeImageUsedToDecode?.Invoke();
            lastWidth = (int)cols;
            lastHeight = (int)rows;
            lastImage = new byte[rows * cols];
            Marshal.Copy(imageMem, lastImage, 0, lastImage.Length);
        }

        SymbolResult CaptureAndDecode(SystemSettings settings, int areaIndex, int top, int bottom, int left, int right, short mode, FncSaveDebugInfoDelegate afterCapture = null)
        {
            abort = false;
            Capture();
            afterCapture?.Invoke();
            OnMultiVerifyProcessUpdate?.Invoke(areaIndex);
            SymbolResult r = Decode(settings ?? css, Rectangle.FromLTRB(left, top, right, bottom), mode);
            DrawResult(r);
            return r;
        }
        #endregion

        #region Decoding
        static IList<BarcodeFormat> Formats(SystemSettings settings, short mode)
        {
            var s = Copy(settings ?? new SystemSettings());
            var formats = new List<BarcodeFormat>();
            bool both = mode == 3;
            if (both || s.activeContext == SystemSettings.ContextType.Context2D)
            {
                s.activeContext = SystemSettings.ContextType.Context2D;
                if (s.verifyDmx) formats.Add(BarcodeFormat.DATA_MATRIX);
                if (s.verifyQr) formats.Add(BarcodeFormat.QR_CODE);
                if (s.verifyAztec) formats.Add(BarcodeFormat.AZTEC);
                if (s.verifyMaxi) formats.Add(BarcodeFormat.MAXICODE);
            }
            if (both || s.activeContext == SystemSettings.ContextType.Context1D)
            {
                s.activeContext = SystemSettings.ContextType.Context1D;
                formats.AddRange(new[] { BarcodeFormat.CODE_128, BarcodeFormat.CODE_39, BarcodeFormat.CODE_93, BarcodeFormat.CODABAR,
                    BarcodeFormat.EAN_13, BarcodeFormat.EAN_8, BarcodeFormat.UPC_A, BarcodeFormat.UPC_E, BarcodeFormat.ITF });
                if (s.verifyPdf) formats.Add(BarcodeFormat.PDF_417);
                if (s.verifyRss) { formats.Add(BarcodeFormat.RSS_14); formats.Add(BarcodeFormat.RSS_EXPANDED); }
                if (s.verifyMSI) formats.Add(BarcodeFormat.MSI);
                if (s.verifyUpcSup || s.selectUpcSup != 0) formats.Add(BarcodeFormat.UPC_EAN_EXTENSION);
            }
            return formats;
        }

        SymbolResult Decode(SystemSettings settings, Rectangle area, short mode)
        {
            Rectangle full = new Rectangle(0, 0, lastWidth, lastHeight);
            if (area.Width <= 0 || area.Height <= 0 || area.Left < 0 || area.Top < 0) area = full;
            area.Intersect(full);
            var r = new SymbolResult { Area = area };
            if (area.Width < 1 || area.Height < 1)
            {
                r.Message = "(no image)";
                return r;
            }
            byte[] crop = new byte[area.Width * area.Height];
            for (int y = 0; y < area.Height; y++)
                Buffer.BlockCopy(lastImage, (area.Top + y) * lastWidth + area.Left, crop, y * area.Width, area.Width);
            var formats = Formats(settings, mode);
            if (formats.Count == 0)
            {
                r.Message = "(no symbology enabled)";
                return r;
            }
            var hints = new Dictionary<DecodeHintType, object>
            {
                { DecodeHintType.POSSIBLE_FORMATS, formats },
                { DecodeHintType.TRY_HARDER, true }
            };
            LuminanceSource source = new RGBLuminanceSource(crop, area.Width, area.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            var bitmap = new BinaryBitmap(new HybridBinarizer(source));
            var reader = new MultiFormatReader();
            Result zr = reader.decode(bitmap, hints);
            if (zr == null && settings != null && (settings.enableInvertImage || settings.enableNegative))
            {
                bitmap = new BinaryBitmap(new HybridBinarizer(source.invert()));
                zr = reader.decode(bitmap, hints);
            }
            if (zr == null)
            {
                r.Message = "(no symbol found)";
                if (formats.Contains(BarcodeFormat.DATA_MATRIX) && DetectDataMatrix(bitmap.BlackMatrix) != null)
                {
                    r.Ecc200Failed = true;
                    r.Message = "(Data Matrix found, data not recovered)";
                }
                return r;
            }
            r.Decoded = true;
            r.Text = zr.Text ?? "";
            r.Format = zr.BarcodeFormat;
            if (zr.ResultMetadata != null && zr.ResultMetadata.ContainsKey(ResultMetadataType.SYMBOLOGY_IDENTIFIER))
                r.SymbologyId = (string)zr.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER];
            SetGeometry(r, zr, bitmap.BlackMatrix);
            return r;
        }

        static DetectorResult DetectDataMatrix(BitMatrix bits)
        {
            try { return new ZXing.Datamatrix.Internal.Detector(bits).detect(); }
            catch (ReaderException) { return null; }
        }

        void SetGeometry(SymbolResult r, Result zr, BitMatrix bits)
        {
            var pts = zr.ResultPoints.Where(p => p != null).Select(p => new PointF(p.X + r.Area.Left, p.Y + r.Area.Top)).ToArray();
            DetectorResult det = null;
            try
            {
                if (r.Format == BarcodeFormat.DATA_MATRIX) det = DetectDataMatrix(bits);
                else if (r.Format == BarcodeFormat.QR_CODE) det = new ZXing.QrCode.Internal.Detector(bits).detect(null);
                else if (r.Format == BarcodeFormat.AZTEC) det = new ZXing.Aztec.Internal.Detector(bits).detect(false);
            }
            catch (ReaderException) { det = null; }
            if (det != null)
            {
                r.Cols = det.Bits.Width;
                r.Rows = det.Bits.Height;
            }
            if (r.Format == BarcodeFormat.QR_CODE && pts.Length >= 3 && r.Cols > 7)
            {
                // Finder centres (bottom-left, top-left, top-right) sit 3.5 modules in from the edges.
                PointF bl = pts[0], tl = pts[1], tr = pts[2];
                float n = r.Cols;
                var ex = new PointF((tr.X - tl.X) / (n - 7), (tr.Y - tl.Y) / (n - 7));
                var ey = new PointF((bl.X - tl.X) / (n - 7), (bl.Y - tl.Y) / (n - 7));
                r.UL = new PointF(tl.X - 3.5f * (ex.X + ey.X), tl.Y - 3.5f * (ex.Y + ey.Y));
                r.UR = new PointF(r.UL.X + n * ex.X, r.UL.Y + n * ex.Y);
                r.LL = new PointF(r.UL.X + n * ey.X, r.UL.Y + n * ey.Y);
                r.LR = new PointF(r.UR.X + n * ey.X, r.UR.Y + n * ey.Y);
            }
            else if (pts.Length >= 3)
            {
                // Outer corners by position: top-left has the smallest x + y, and so on.
                r.UL = pts.OrderBy(p => p.X + p.Y).First();
                r.LR = pts.OrderBy(p => p.X + p.Y).Last();
                r.UR = pts.OrderBy(p => p.X - p.Y).Last();
                r.LL = pts.OrderBy(p => p.X - p.Y).First();
            }
            else if (pts.Length == 2)
            {
                // A linear symbol: the decoded row from its first to its last bar.
                r.UL = r.LL = pts[0];
                r.UR = r.LR = pts[1];
                r.Rows = 1;
            }
            else
            {
                r.UL = new PointF(r.Area.Left, r.Area.Top);
                r.UR = new PointF(r.Area.Right, r.Area.Top);
                r.LL = new PointF(r.Area.Left, r.Area.Bottom);
                r.LR = new PointF(r.Area.Right, r.Area.Bottom);
            }
        }

        // A laser head: each captured scan is one row of samples; the low bit of its last sample
        // is the scan direction.
        SymbolResult DecodeScans(SystemSettings settings, int scanCount)
        {
            var r = new SymbolResult { Laser = true, Message = "(no symbol found)" };
            scanCount = Math.Min(scanCount, ScanSlots);
            if (settings != null && settings.use_flatness_correction && useModCenters[1] != 0) WriteFlatnessTables(scanCount);
            int width = 0;
            for (int i = 0; i < scanCount; i++) width = Math.Max(width, ((int*)scanLens)[i]);
            lastWidth = width;
            lastHeight = scanCount;
            lastImage = new byte[width * scanCount];
            for (int i = 0; i < scanCount; i++)
                Marshal.Copy(((IntPtr*)scanPtrs)[i], lastImage, i * width, Math.Min(((int*)scanLens)[i], width));
            if (width == 0 || scanCount == 0) return r;
            var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.POSSIBLE_FORMATS, Formats(settings, 0) }, { DecodeHintType.TRY_HARDER, true } };
            var reader = new MultiFormatReader();
            for (int i = 0; i < scanCount && !abort; i++)
            {
                byte[] row = new byte[width * 3];
                for (int k = 0; k < 3; k++) Buffer.BlockCopy(lastImage, i * width, row, k * width, width);
                Result zr = reader.decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(row, width, 3, RGBLuminanceSource.BitmapFormat.Gray8))), hints);
                if (zr == null) continue;
                r.Decoded = true;
                r.Text = zr.Text ?? "";
                r.Format = zr.BarcodeFormat;
                r.Area = new Rectangle(0, i, width, 1);
                var pts = zr.ResultPoints.Where(p => p != null).ToArray();
                r.UL = r.LL = new PointF(pts.Length > 0 ? pts[0].X : 0, i);
                r.UR = r.LR = new PointF(pts.Length > 1 ? pts[pts.Length - 1].X : width, i);
                r.Rows = 1;
                break;
            }
            return r;
        }

        void DrawResult(SymbolResult r)
        {
            clearGrid?.Invoke();
            if (!r.Decoded) return;
            float minX = Math.Min(Math.Min(r.UL.X, r.UR.X), Math.Min(r.LL.X, r.LR.X));
            float minY = Math.Min(Math.Min(r.UL.Y, r.UR.Y), Math.Min(r.LL.Y, r.LR.Y));
            float maxX = Math.Max(Math.Max(r.UL.X, r.UR.X), Math.Max(r.LL.X, r.LR.X));
            float maxY = Math.Max(Math.Max(r.UL.Y, r.UR.Y), Math.Max(r.LL.Y, r.LR.Y));
            codeArea?.Invoke((int)minX, (int)minY, Math.Max(1, (int)(maxX - minX)), Math.Max(1, (int)(maxY - minY)), 0);
            if (drawSegment == null) return;
            // Green (2) outline: i is the row, j the column.
            drawSegment(2, r.UL.Y, r.UL.X, r.UR.Y, r.UR.X, 2);
            drawSegment(2, r.UR.Y, r.UR.X, r.LR.Y, r.LR.X, 2);
            drawSegment(2, r.LR.Y, r.LR.X, r.LL.Y, r.LL.X, 2);
            drawSegment(2, r.LL.Y, r.LL.X, r.UL.Y, r.UL.X, 2);
        }
        #endregion

        #region Results the program reads
        SymbolResult At(int area)
        {
            if (area >= 0 && area < results.Count) return results[area];
            return area < 0 ? overall : new SymbolResult();
        }

        static bool Is2D(BarcodeFormat f)
        {
            return f == BarcodeFormat.DATA_MATRIX || f == BarcodeFormat.QR_CODE || f == BarcodeFormat.AZTEC || f == BarcodeFormat.MAXICODE;
        }

        public int GetIsVerifyValid() { return overall.Decoded ? 1 : 0; }
        public int Decoded1D() { return overall.Decoded && !Is2D(overall.Format) ? 1 : 0; }
        public byte Decoded2D() { return (byte)(overall.Decoded && Is2D(overall.Format) ? 1 : 0); }
        public int ResultECC200() { return overall.Ecc200Failed ? 4 : 0; }
        public bool GetSymbolResultsAvailable(int area) { return At(area).Decoded; }

        public int GetSymbolSymbology(int area)
        {
            switch (At(area).Format)
            {
                case BarcodeFormat.QR_CODE: return SymQR;
                case BarcodeFormat.DATA_MATRIX: return SymDataMatrix;
                case BarcodeFormat.AZTEC: return SymAztec;
                case BarcodeFormat.MAXICODE: return SymMaxiCode;
                case BarcodeFormat.PDF_417: return SymPdf417;
                default: return SymLinear;
            }
        }

        public int GetSymbolRows(int area) { return At(area).Rows; }
        public int GetSymbolCols(int area) { return At(area).Cols; }
        public int GetSymbolNumDataRegions(int area) { return 0; }

        /// <summary>The quiet zone the symbology's specification asks for, in modules.</summary>
        public int GetSymbolQZmodules(int area)
        {
            switch (At(area).Format)
            {
                case BarcodeFormat.QR_CODE: return 4;
                case BarcodeFormat.DATA_MATRIX: return 1;
                case BarcodeFormat.MAXICODE: return 1;
                case BarcodeFormat.PDF_417: return 2;
                case BarcodeFormat.AZTEC: return 0;
                default: return 10;
            }
        }

        /// <summary>The module pitch in pixels.</summary>
        public int GetSymbolDiameter(int area)
        {
            SymbolResult r = At(area);
            if (r.Cols <= 0) return 0;
            return (int)Math.Round(Distance(r.UL, r.UR) / r.Cols);
        }

        public int GetTiltDegrees() { return Tilt(overall); }

        static int Tilt(SymbolResult r)
        {
            if (!r.Decoded) return 0;
            return (int)Math.Round(Math.Atan2(r.UR.Y - r.UL.Y, r.UR.X - r.UL.X) * 180 / Math.PI);
        }

        static double Distance(PointF a, PointF b) { return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)); }

        public double GetSymbolUpperLeftX(int area, int region) { return At(area).UL.X; }
        public double GetSymbolUpperLeftY(int area, int region) { return At(area).UL.Y; }
        public double GetSymbolLowerLeftX(int area, int region) { return At(area).LL.X; }
        public double GetSymbolLowerLeftY(int area, int region) { return At(area).LL.Y; }
        public double GetSymbolLowerRightX(int area, int region) { return At(area).LR.X; }
        public double GetSymbolLowerRightY(int area, int region) { return At(area).LR.Y; }

        PointF ModuleCenter(int area, int row, int col)
        {
            SymbolResult r = At(area);
            if (r.Rows <= 0 || r.Cols <= 0) return r.UL;
            float u = (col + 0.5f) / r.Cols, v = (row + 0.5f) / r.Rows;
            return new PointF(
                (1 - u) * (1 - v) * r.UL.X + u * (1 - v) * r.UR.X + (1 - u) * v * r.LL.X + u * v * r.LR.X,
                (1 - u) * (1 - v) * r.UL.Y + u * (1 - v) * r.UR.Y + (1 - u) * v * r.LL.Y + u * v * r.LR.Y);
        }

        // Module centres from the decoded corners; both directions give the same grid here.
        public double GetCenterXDir(int area, int direction, int row, int col) { return ModuleCenter(area, row, col).X; }
        public double GetCenterYDir(int area, int direction, int row, int col) { return ModuleCenter(area, row, col).Y; }

        // One region: the whole symbol, its corners in module rows and columns, and in the image.
        public int GetNumberOfDefinedRegions(int area) { return At(area).Rows > 1 ? 1 : 0; }
        public double GetRegionXCoordinate(int area, int region, int vertex) { return vertex == 1 || vertex == 3 ? At(area).Cols - 1 : 0; }
        public double GetRegionYCoordinate(int area, int region, int vertex) { return vertex >= 2 ? At(area).Rows - 1 : 0; }
        public int GetRegionVertexCount(int area, int region) { return 4; }
        PointF Corner(int area, int vertex)
        {
            SymbolResult r = At(area);
            switch (vertex & 3) { case 0: return r.UL; case 1: return r.UR; case 2: return r.LR; default: return r.LL; }
        }
        public double GetRegionXDir(int area, int region, int vertex) { return Corner(area, vertex).X; }
        public double GetRegionYDir(int area, int region, int vertex) { return Corner(area, vertex).Y; }
        public byte GetRegionEdgeColor(int area, int region, int edge) { return (byte)(At(area).Decoded ? 2 : 4); }

        // No grading: no module colours, no AS9132 bad modules.
        public byte GetCircleColor(int area, int row, int col) { return 0; }
        public int GetSymbolAS9132NumBadModules(int area) { return 0; }
        public byte GetSymbolModColorAS9132BadModule(int area, int module) { return 0; }
        public double GetSymbolXCornerPointAS9132BadModule(int area, int module, int corner) { return 0; }
        public double GetSymbolYCornerPointAS9132BadModule(int area, int module, int corner) { return 0; }
        public short GetOverallNumericGrade() { return -1; }
        public sbyte ResultIso15415GradeLetter() { return GradeManaged.NoGrade; }

        public SRPAreaPropertiesManaged GetAreaProperties(int area)
        {
            // Every verified area has its properties (no scan profiles when nothing decoded).
            if (area < 0 || area >= results.Count) return null;
            SymbolResult r = results[area];
            return new SRPAreaPropertiesManaged
            {
                left = r.Area.Left,
                top = r.Area.Top,
                gradeStandard = css != null && css.enableDpmGrade ? GradeStandardManaged.GRADE_STANDARD_AIMD_DPM : GradeStandardManaged.GRADE_STANDARD_ISO_USS_DM
            };
        }

        // Scan reflectance profiles come from the grading engine: none here.
        public int GetAreaSRPCount(int area) { return 0; }
        public bool SetCurrentSRPIndex(int area, int srp) { return false; }
        public void SetCurrentSRPElementIndex(int element) { }
        public int GetSRPElementCount() { return 0; }
        public SRPPropertiesManaged GetSRPProperties() { return null; }
        public SRPElementPropertiesManaged GetSRPElementProperties() { return null; }
        public bool GetSRPDecImplemented() { return false; }
        public int GetSRPCurrentElementGrade(SRPParameterTypeManaged type) { return GradeManaged.NoGrade; }
        public float GetSRPCurrentElementGradeVal(SRPParameterTypeManaged type) { return -1; }
        public bool GetSRPCurrentElementGradePrintable(SRPParameterTypeManaged type) { return false; }
        public int GetCurrentNumberOfElementGrades() { return 0; }
        public void SetCurrentGradeParamIndex(int index) { }
        public SRPParameterTypeManaged GetCurrentGradeType() { return SRPParameterTypeManaged.SRPPGT_OVERALL_SYMBOL_GRADE; }
        public int GetCurrentGradeParamValue() { return -1; }
        public int GetCurrentGradeValueGrade() { return GradeManaged.NoGrade; }
        #endregion
    }
}
