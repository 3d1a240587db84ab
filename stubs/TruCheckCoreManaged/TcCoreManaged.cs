// Stand-in for the native verification engine's managed wrapper (TcCoreManaged). The engine
// itself is not present here: this class keeps what the program sets on it, gets its image and
// shows its results through the callbacks the program registers, and decodes with ZXing.Net.
// It grades nothing; grades read back in their "no grade" form. IsCoreValidated is the hardware
// authentication check and always answers false.
using System;
using System.IO;
using System.Runtime.InteropServices;
using TruCheckUSB;

namespace TruCheckCoreManaged
{
    public unsafe partial class TcCoreManaged : IDisposable
    {
        const int ScanSlots = 1000;   // as many scans as the program's laser image has rows
        const int SamplesPerScan = 11000;

        uint rows, cols;
        IntPtr imageMem, rowPtrs;
        readonly IntPtr scanMem, scanPtrs, scanLens, scanTrims;
        readonly uint[] scanPositions = new uint[ScanSlots];

        FncClearGridDelegate clearGrid;
        FncCodeAreaDelegate codeArea;
        FncDrawACircleDelegate drawCircle;
        FncPixelOnScreenDelegate pixelOnScreen;
        FncSetCameraLightsDelegate cameraLights;
        FncDrawSegmentLineDelegate drawSegment;
        FncSetVideoExposureDelegate videoExposure;
        FncCaptureVideoImageDelegate captureImage;
        FncCaptureShadeCorrectedImageDelegate captureShadeCorrected;
        FncSaveDebugInfoDelegate saveDebugInfo;
        FncStoreImageUsedToDecodeDelegate storeImageUsedToDecode;

        public event MultiVerifyProcessUpdateDelegate OnMultiVerifyProcessUpdate;

        // The program's settings as last handed over (the engine's "CSS").
        SystemSettings css;
        bool isLaser, hardwarePresent, switchMode, allowLaserEmulation, enableECCfailGrid, focusOverrideUsed, mirrorMode, useContinuousGrade;
        string settingsFile = "", nativeDir = "";
        int v0 = 16, v1 = 220, whiteRef, blackRef, pixelMil = 200, specularMode, setPixDimension, truMaster, camera, includeNd;
        int potSettings0, potSettings1, potSettings2, potSettings3, dpmVersion, iso15415Version, iso15416Version;
        int laserNumSteps, laserSimulationMode, linearScanLineSlope, inCalibrateMode, isGetFromFile, isMultiMode, currentStep;
        int verificationSymbolId, currentArea, dDist, doBlur, doBlurContext, remoteType;
        uint milFactor = 893;
        sbyte systemPixDimmed, simpleReport;
        byte isDPMCamera;
        double luminationGain = 1.2;
        SystemSettings.ImageRotations imageRotation;
        readonly sbyte[] dotPeen = new sbyte[4], newGrade = new sbyte[4], useModCenters = new sbyte[4];
        string serialNumber = "", softwareVersion = "", lastCalibrationDate = "";
        string[] userInfo = { "", "", "", "", "", "" };
        DateTime verifyDate = DateTime.Now;
        volatile bool abort;

        public TcCoreManaged(uint rows, uint cols)
        {
            AllocImage(rows, cols);
            scanMem = Marshal.AllocHGlobal(ScanSlots * SamplesPerScan);
            scanPtrs = Marshal.AllocHGlobal(ScanSlots * IntPtr.Size);
            for (int i = 0; i < ScanSlots; i++)
                ((IntPtr*)scanPtrs)[i] = scanMem + i * SamplesPerScan;
            scanLens = Marshal.AllocHGlobal(ScanSlots * sizeof(int));
            scanTrims = Marshal.AllocHGlobal(ScanSlots * sizeof(int));
            for (int i = 0; i < ScanSlots; i++)
                ((int*)scanLens)[i] = ((int*)scanTrims)[i] = 0;
        }

        ~TcCoreManaged() { Free(); }

        public void Dispose()
        {
            Free();
            GC.SuppressFinalize(this);
        }

        void Free()
        {
            if (scanMem == IntPtr.Zero || imageMem == IntPtr.Zero) return;
            Marshal.FreeHGlobal(imageMem);
            imageMem = IntPtr.Zero;
            Marshal.FreeHGlobal(rowPtrs);
            Marshal.FreeHGlobal(scanMem);
            Marshal.FreeHGlobal(scanPtrs);
            Marshal.FreeHGlobal(scanLens);
            Marshal.FreeHGlobal(scanTrims);
            FreeStrings();
        }

        void AllocImage(uint newRows, uint newCols)
        {
            if (imageMem != IntPtr.Zero) Marshal.FreeHGlobal(imageMem);
            if (rowPtrs != IntPtr.Zero) Marshal.FreeHGlobal(rowPtrs);
            rows = newRows;
            cols = newCols;
            imageMem = Marshal.AllocHGlobal((int)Math.Max(1, rows * cols));
            rowPtrs = Marshal.AllocHGlobal((int)Math.Max(1, rows) * IntPtr.Size);
            for (int i = 0; i < rows; i++)
                ((IntPtr*)rowPtrs)[i] = imageMem + (int)(i * cols);
        }

        /// <summary>The hardware authentication check: this stand-in never validates.</summary>
        public static bool IsCoreValidated() { return false; }

        public byte** GetCameraRows() { return (byte**)rowPtrs; }
        public void ChangeImageSize(uint width, uint height) { AllocImage(height, width); }
        public uint** GetImageScansArray() { return (uint**)scanPtrs; }
        public int* GetScanLenArray() { return (int*)scanLens; }
        public int* GetScanTrimArray() { return (int*)scanTrims; }
        public void SetCapturedScanPositions(int index, uint positionInMils) { if (index >= 0 && index < ScanSlots) scanPositions[index] = positionInMils; }

        #region Callbacks the program registers
        public void SetClearGridFunc(FncClearGridDelegate f) { clearGrid = f; }
        public void SetCodeAreaFunc(FncCodeAreaDelegate f) { codeArea = f; }
        public void DrawACircleFunc(FncDrawACircleDelegate f) { drawCircle = f; }
        public void PixelOnScreenFunc(FncPixelOnScreenDelegate f) { pixelOnScreen = f; }
        public void SetCameraLightsFunc(FncSetCameraLightsDelegate f) { cameraLights = f; }
        public void DrawSegmentLineFunc(FncDrawSegmentLineDelegate f) { drawSegment = f; }
        public void SetExposureVideoWrap(FncSetVideoExposureDelegate f) { videoExposure = f; }
        public void SetCaptureImage(FncCaptureVideoImageDelegate f) { captureImage = f; }
        public void SetCaptureShadeCorrectedImage(FncCaptureShadeCorrectedImageDelegate f) { captureShadeCorrected = f; }
        public void SaveDebugInfoFunc(FncSaveDebugInfoDelegate f) { saveDebugInfo = f; }
        public void StoreImageUsedToDecode(FncStoreImageUsedToDecodeDelegate f) { storeImageUsedToDecode = f; }
        #endregion

        #region Values kept and read back
        public void SetNativeParamsWrap(sbyte* settingsFileName, sbyte* workingDir)
        {
            if (settingsFileName != null) settingsFile = new string(settingsFileName);
            if (workingDir != null) nativeDir = new string(workingDir);
        }
        public void IsHardwarePresent(bool present) { hardwarePresent = present; }
        public void InitTruCheck(bool switchToMode) { switchMode = switchToMode; }
        public void SetReportStrings() { }
        public void SetNotUsedSystemSettings() { }
        public void SetRemoteInfo(byte dpmCamera, int typeOfRemote) { isDPMCamera = dpmCamera; remoteType = typeOfRemote; }
        public void SetImageRotation(SystemSettings.ImageRotations rotation) { imageRotation = rotation; }
        public void SetAllowLaserEmulation(bool allow) { allowLaserEmulation = allow; }
        public void SetEnableECCfailGrid(bool enable) { enableECCfailGrid = enable; }
        public void SetFocusOverrideUsed(bool used) { focusOverrideUsed = used; }
        public void SetDPMVersion(int version) { dpmVersion = version; }
        public void SetIso15415Version(int version) { iso15415Version = version; }
        public void SetIso15416Version(int version) { iso15416Version = version; }
        public void SetLaserNumSteps(int steps) { laserNumSteps = steps; }
        public void SetLaserSimulationMode(int mode) { laserSimulationMode = mode; }
        public void SetLinearScanLineSlope(int slope) { linearScanLineSlope = slope; }
        public void SetInCalibrateMode(int mode) { inCalibrateMode = mode; }
        public void SetIsGetFromFile(int fromFile) { isGetFromFile = fromFile; }
        public void SetIsMultiMode(int multi) { isMultiMode = multi; }
        public void SetCurrentStep(int step) { currentStep = step; }
        public void SetCurrentArea(int area) { currentArea = area; }
        public void SetVerificationSymbolId(int id) { verificationSymbolId = id; }
        public void SetSerialNumber(string serial) { serialNumber = serial ?? ""; }
        public void SetSoftwareVersion(string version) { softwareVersion = version ?? ""; }
        public void SetLastCalibrationDate(string date) { lastCalibrationDate = date ?? ""; }
        public void SetVerifyDateAndTime(DateTime dt) { verifyDate = dt; }
        public void SetUserInfo(string userName, string companyName, string logoImageURL, string batchNumber, string jobNumber, string productName)
        {
            userInfo = new[] { userName ?? "", companyName ?? "", logoImageURL ?? "", batchNumber ?? "", jobNumber ?? "", productName ?? "" };
        }

        public void SetLuminationGain(double gain) { luminationGain = gain; }
        public double GetLuminationGain() { return luminationGain; }
        public void SetSettingV0(int value) { v0 = value; }
        public int GetSettingV0() { return v0; }
        public void SetSettingV1(int value) { v1 = value; }
        public int GetSettingV1() { return v1; }
        public void SetSettingWhiteRef(int value) { whiteRef = value; }
        public int GetSettingWhiteRef() { return whiteRef; }
        public void SetSettingBlackRef(int value) { blackRef = value; }
        public int GetSettingBlackRef() { return blackRef; }
        public void SetSettingPixelMil(int value) { pixelMil = value; }
        public int GetSettingPixelMil() { return pixelMil; }
        public void SetSettingMilFactor(uint value) { milFactor = value; }
        public uint GetSettingMilFactor() { return milFactor; }
        public void SetSettingPotSettings0(int value) { potSettings0 = value; }
        public void SetSettingPotSettings2(int value) { potSettings2 = value; }
        public void SetSettingPotSettings3(int value) { potSettings3 = value; }
        public int GetSettingPotSettings1() { return potSettings1; }
        public int GetSettingPotSettings3() { return potSettings3; }
        public void SetSettingSpecularMode(int mode) { specularMode = mode; }
        public int GetSettingSpecularMode() { return specularMode; }
        public void SetSystemPixDimmed(sbyte value) { systemPixDimmed = value; }
        public int GetSystemPixDimmed() { return systemPixDimmed; }
        public void SetSetPixDimension(int value) { setPixDimension = value; }
        public void SetSettingCamera(int value) { camera = value; }
        public void SetSettingTruMaster(int value) { truMaster = value; }
        public void SetSettingIncludeNd(int value) { includeNd = value; }
        public void SetSettingD_Dist(uint value) { dDist = (int)value; }
        public void SetSettingDoBlur(int value, int context) { doBlur = value; doBlurContext = context; }
        public void SetSettingMirrorMode(bool value) { mirrorMode = value; }
        public void SetSettingUseContinuousGrade(bool value) { useContinuousGrade = value; }
        public void SetSettingDotPeen(sbyte value, int context) { dotPeen[context & 3] = value; }
        public void SetSettingNewGrade(sbyte value, int context) { newGrade[context & 3] = value; }
        public void SetSettingUseModCenters(sbyte value, int context) { useModCenters[context & 3] = value; }
        public bool GetSettingSuppressFocusWarning() { return css != null && css.suppressFocusWarning; }
        public int GetStartDecodeAngle() { return css != null ? css.startAngle : 0; }

        /// <summary>
        /// Takes the program's settings (and its own calibration values) over. The engine works on
        /// the settings object handed over, so what the program sets on it afterwards (a new
        /// calibration date, laser offset and gain) is not put back to older values by
        /// UpdateActiveContextFromCSS.
        /// </summary>
        public void UpdateCSSFromActiveContext(SystemSettings settings, bool laserActive, sbyte useSimpleReport)
        {
            css = settings;
            isLaser = laserActive;
            simpleReport = useSimpleReport;
            v0 = settings.v0; v1 = settings.v1;
            whiteRef = settings.whiteRef; blackRef = settings.blackRef;
            pixelMil = settings.pixelMil; milFactor = (uint)settings.milFactor;
            mirrorMode = settings.mirrorMode; useContinuousGrade = settings.useContinuousGrade;
            if (settings.potSettings != null && settings.potSettings.Length >= 4)
            {
                potSettings0 = settings.potSettings[0]; potSettings1 = settings.potSettings[1];
                potSettings2 = settings.potSettings[2]; potSettings3 = settings.potSettings[3];
            }
        }

        /// <summary>Hands the settings back with what the engine measured (levels, calibration).</summary>
        public void UpdateActiveContextFromCSS(SystemSettings settings)
        {
            if (css != null && !ReferenceEquals(css, settings))
                settings.CopyFrom(css);
            settings.v0 = v0; settings.v1 = v1;
            settings.whiteRef = whiteRef; settings.blackRef = blackRef;
            settings.pixelMil = pixelMil; settings.milFactor = (int)milFactor;
            settings.potSettings = new[] { potSettings0, potSettings1, potSettings2, potSettings3 };
        }

        /// <summary>An area keeps its own symbol settings and takes the head's calibration.</summary>
        public void UpdateAreaActiveContextFromActiveContext(SystemSettings active, SystemSettings area)
        {
            if (area == null || active == null) return;
            area.v0 = active.v0; area.v1 = active.v1; area.subV0 = active.subV0;
            area.whiteRef = active.whiteRef; area.blackRef = active.blackRef;
            area.pixelMil = active.pixelMil; area.milFactor = active.milFactor;
            area.potSettings = (int[])active.potSettings?.Clone();
            area.ImageRotation = active.ImageRotation;
            area.currentMode = active.currentMode;
        }

        static SystemSettings Copy(SystemSettings settings)
        {
            var copy = new SystemSettings();
            copy.CopyFrom(settings);
            return copy;
        }

        /// <summary>
        /// Legacy text settings (tcset.txt, lines "name value") are read into the engine's settings;
        /// 0 when there is no such file.
        /// </summary>
        public int ReadSystemSettingsFromFile()
        {
            if (!File.Exists("tcset.txt")) return 0;
            if (css == null) css = new SystemSettings();
            ReadNameValueFile("tcset.txt", css);
            return 1;
        }

        /// <summary>Legacy calibration values (tccal.txt): v0, v1, pixelMil, milFactor, ...</summary>
        public void ReadCalibrationSettingsFromFile()
        {
            if (!File.Exists("tccal.txt")) return;
            var s = css ?? new SystemSettings();
            ReadNameValueFile("tccal.txt", s);
            v0 = s.v0; v1 = s.v1; pixelMil = s.pixelMil; milFactor = (uint)s.milFactor;
            whiteRef = s.whiteRef; blackRef = s.blackRef;
        }

        static void ReadNameValueFile(string file, SystemSettings target)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(new[] { ' ', '\t', '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 2) continue;
                var prop = typeof(SystemSettings).GetProperty(parts[0].Trim());
                if (prop == null || !prop.CanWrite) continue;
                try
                {
                    object value = prop.PropertyType.IsEnum ? Enum.Parse(prop.PropertyType, parts[1].Trim())
                        : Convert.ChangeType(parts[1].Trim(), prop.PropertyType, SystemSettings.NFI);
                    prop.SetValue(target, value, null);
                }
                catch (FormatException) { }
                catch (ArgumentException) { }
                catch (OverflowException) { }
            }
        }

        /// <summary>Both laser flatness tables (see WriteFlatnessTables) are there.</summary>
        public bool GetLaserFlatnessFilesValid()
        {
            return File.Exists(FlatnessFile(0)) && File.Exists(FlatnessFile(1));
        }

        /// <summary>
        /// The forward (0) or reverse (1) flatness table: beside the engine's settings, under the
        /// settings name, as the program keeps it with the remote (name_f.dat, name_r.dat).
        /// </summary>
        string FlatnessFile(int direction) { return nativeDir + settingsFile + (direction == 0 ? "_f.dat" : "_r.dat"); }
        #endregion
    }
}
