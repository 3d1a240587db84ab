/*
 * Keeps a flat list of verifier settings, each found by a 1D, 2D or global key, and copies them to
 * and from a SystemSettings object. The constructor fills the list from a table of defaults. Three
 * public indexers all route to one private ushort lookup, so callers can read or change any entry.
 * CopyTo and CopyFrom visit the same fields in the same three groups: they set
 * SystemSettings.activeContext to Context2D, then Context1D, around each group and set the active
 * context again at the end, so the same SystemSettings field names are written once per group. On
 * each pass, values such as apertures are converted between this class's units and SystemSettings'
 * tenths and marker values.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TruCheckUSB
{
    /// <summary>
    /// Holds one TCSetting per key; the list is filled once in the constructor, and this class
    /// never adds to it or removes from it afterwards.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// The numbers go straight to SystemSettings.uccMode as sbyte in CopyTo and are cast back
        /// in CopyFrom, so 0, 2 and 3 are the values SystemSettings sees; renumbering a member
        /// changes the mode stored there.
        /// </summary>
        public enum GS1DataParsingMode : sbyte
        {
            None = 0,
            Always = 2,
            Auto = 3
        }

        /// <summary>
        /// Cast to sbyte for SystemSettings.selectI25ITF14 and back, so the numeric values are what
        /// is exchanged.
        /// </summary>
        public enum I25ITF14Mode : sbyte
        {
            Standard = 0,
            GS1 = 1
        }

        /// <summary>
        /// Values 1 and 3 go to SystemSettings.msiMode unchanged; CopyFrom also reads bit 0x4 of
        /// msiMode to set TruncateMSIPlessyCheckDigit.
        /// </summary>
        public enum MSIPlessyMode : sbyte
        {
            Mode1 = 1,
            Mode2 = 3
        }

        /// <summary>
        /// The numbers go to SystemSettings.selectUpcSup in the 1D pass of CopyTo, while the 2D
        /// pass writes 0 there.
        /// </summary>
        public enum UPCSupplementMode : sbyte
        {
            None = 0,
            Auto = 1,
            TwoDigit = 2,
            FiveDigit = 5
        }

        /// <summary>
        /// Stored as SystemSettings.startAngle. Zero (None) also turns averaging off, because
        /// CopyTo sets enableAvgAngles only for a nonzero startAngle, and CopyFrom maps a disabled
        /// average back to None.
        /// </summary>
        public enum FiveAngles : sbyte
        {
            None = 0,
            FortyFive = 1,
            OneSeventeen = 2,
            OneEightyNine = 3,
            TwoSixtyOne = 4,
            ThreeThirtyThree = 5
        }

        /// <summary>
        /// Sent as SystemSettings.newNegativeEnable. On the way back, CopyFrom yields Normal unless
        /// enableInvertImage is set, and turns a newNegativeEnable of 0 with inversion on into
        /// InvertImage (3).
        /// </summary>
        public enum ImageMode : sbyte
        {
            Normal = 0,
            PrePressNegative = 1,
            PrePressPositive = 2,
            InvertImage = 3
        }

        /// <summary>
        /// Cast to sbyte for SystemSettings.qrReducedQZMode and back.
        /// </summary>
        public enum QRDecodeOptions : sbyte
        {
            ISO18004 = 0,
            Substrates = 1,
            Mobile = 2
        }

        /// <summary>
        /// Cast to sbyte for SystemSettings.dataMatrixStabilityMode and back.
        /// </summary>
        public enum DataMatrixStabilityModes: sbyte
        {
            Disabled = 0,
            WarnIfUnstable = 1,
            FailIfUnstable = 2
        }

        /// <summary>
        /// Cast to sbyte for SystemSettings.printerType and back, so the numeric values are what is
        /// exchanged.
        /// </summary>
        public enum StripPrintetType : sbyte
        {
            Thermal = 0,
            Generic = 1,
            DotMatrix = 2
        }
        
        #region Private fields

        /// <summary>
        /// Entry store for the keys of all three enums. Lookups are linear, so each indexer call
        /// scans the list; the readonly reference keeps the same list for the life of the object.
        /// </summary>
        private readonly List<TCSetting> _settings = new List<TCSetting>();

        /// <summary>
        /// Resolves a raw key to its entry. It builds a probe TCSetting from the key and lets
        /// List.IndexOf find the first element that Equals reports equal to it, so which entry is
        /// found depends on TCSetting's equality. A key with no entry throws
        /// IndexOutOfRangeException instead of returning null.
        /// </summary>
        private TCSetting this[ushort setting]
        {
            get
            {
                TCSetting find = new TCSetting(setting);
                int index = _settings.IndexOf(find);
                if (index != -1) {
                    return _settings[index];
                }
                throw new IndexOutOfRangeException("Requested setting does not exist");
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Each public indexer casts its enum key to ushort and uses the private lookup, so OneD,
        /// TwoD and Global keys all search the same list. The indexers are get-only, but the
        /// returned entry's Value can be assigned, which is how CopyFrom updates settings.
        /// </summary>
        public TCSetting this[OneD setting] { get { return this[(ushort)setting]; } }
        public TCSetting this[TwoD setting] { get { return this[(ushort)setting]; } }
        public TCSetting this[Global setting] { get { return this[(ushort) setting]; } }

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the default table into the list, then drops the array reference so this instance
        /// no longer holds the table. Field initializers have already run when this body executes,
        /// so settingsArray is populated here.
        /// </summary>
        public UserSettings()
        {
            _settings.AddRange(settingsArray);
            settingsArray = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes every entry into the system settings in three passes. The 2D fields are written
        /// while activeContext is Context2D, the 1D fields while it is Context1D, and activeContext
        /// is finally set from Global.ActiveContext. Moving a write into another pass changes which
        /// context it is made under, so keep each field in its own block.
        /// </summary>
        public void CopyTo(SystemSettings settings)
        {
            // 2D pass: every SystemSettings write from here down to the Context1D switch is made
            // under Context2D.
            settings.activeContext = SystemSettings.ContextType.Context2D;
            // Each read casts Value to bool, which matches the false or true defaults these
            // entries have in the table.
            settings.verifyQr = (bool)this[TwoD.TryQR].Value;
            settings.verifyDmx = (bool)this[TwoD.TryDataMatrix].Value;
            settings.verifyMaxi = (bool)this[TwoD.TryMaxiCode].Value;
            settings.verifyAztec = (bool)this[TwoD.TryAztec].Value;
            settings.verifyPn = (bool)this[TwoD.TryPn].Value;
            // The 1D-only symbologies are switched off in this pass, and the 1D pass below
            // switches the 2D ones off in turn, so each pass enables only its own family.
            settings.verifyPdf = false;
            settings.verifyMSI = false;
            settings.verifyRss = false;
            settings.verifyUpdf = false;
            settings.verifyPharma = false;
            // The boxed value is unboxed to GS1DataParsingMode and then narrowed to sbyte; for
            // example Auto is stored as 3.
            settings.uccMode = (sbyte)(GS1DataParsingMode)this[TwoD.ParseGS1Data].Value;
            settings.checkHIBC = false;
            settings.passGrade = (string)this[TwoD.PassGrade].Value;
            settings.lastMilSpec = (MilStandardSpec)this[TwoD.MILStandardSpec].Value;
            // Both MIL-130 flags come from the one ParseMILStandardData entry; CopyFrom reads back
            // only enableMil130FormatCheck.
            settings.printMil130Grade = (bool) this[TwoD.ParseMILStandardData].Value;
            settings.enableMil130FormatCheck = (bool)this[TwoD.ParseMILStandardData].Value;
            // The FiveAngles member becomes the start angle index. For example OneSeventeen gives
            // 2 and the next line sets enableAvgAngles to true, while None gives 0 and turns
            // averaging off.
            settings.startAngle = (sbyte)(FiveAngles)this[TwoD.Average5Angles].Value;
            settings.enableAvgAngles = settings.startAngle != 0;
            settings.enableDotPeen = (bool) this[TwoD.UseDotPeen].Value;
            // Both the negative and the inversion flag follow InvertImage; CopyFrom turns
            // InvertImage on if either one is set.
            settings.enableNegative = (bool) this[TwoD.InvertImage].Value;
            settings.enableInvertImage = (bool)this[TwoD.InvertImage].Value;
            // Aperture text encoding: -1 becomes the text Global Aperture, -2 becomes Auto
            // Aperture, and any other value is scaled to tenths and written as digits. For example
            // 5.0 becomes 50 and is stored as "50". Convert.ToInt16 rounds to the nearest integer
            // and sends halves to the even neighbour, so 0.25 gives 2.
            if ((double)this[TwoD.ApertureGlobal].Value == -1)
                settings.txtImgAper = "Global Aperture";
            else if ((double)this[TwoD.ApertureGlobal].Value == -2)
                settings.txtImgAper = "Auto Aperture";
            else
                settings.txtImgAper = Convert.ToInt16((double)this[TwoD.ApertureGlobal].Value * 10, SystemSettings.NFI).ToString();
            // Per-symbology apertures use the same scaling but a different marker scheme: -1 stays
            // -1 and -2 becomes 2048. The array slots are 0 Data Matrix, 1 QR, 2 Aztec and 3
            // MaxiCode, matching the switches in CopyFrom, so keep both sides in step. For example
            // a QR aperture of 7.5 gives 75 in slot 1.
            if ((double)this[TwoD.ApertureQR].Value == -1)
                settings.symbologyAperture[1] = -1;
            else if ((double)this[TwoD.ApertureQR].Value == -2)
                settings.symbologyAperture[1] = 2048;
            else
                settings.symbologyAperture[1] = Convert.ToInt16((double)this[TwoD.ApertureQR].Value * 10, SystemSettings.NFI);
            if ((double)this[TwoD.ApertureDataMatrix].Value == -1)
                settings.symbologyAperture[0] = -1;
            else if ((double)this[TwoD.ApertureDataMatrix].Value == -2)
                settings.symbologyAperture[0] = 2048;
            else
                settings.symbologyAperture[0] = Convert.ToInt16((double)this[TwoD.ApertureDataMatrix].Value * 10, SystemSettings.NFI);
            if ((double)this[TwoD.ApertureAztec].Value == -1)
                settings.symbologyAperture[2] = -1;
            else if ((double)this[TwoD.ApertureAztec].Value == -2)
                settings.symbologyAperture[2] = 2048;
            else
                settings.symbologyAperture[2] = Convert.ToInt16((double)this[TwoD.ApertureAztec].Value * 10, SystemSettings.NFI);
            if ((double)this[TwoD.ApertureMaxiCode].Value == -1)
                settings.symbologyAperture[3] = -1;
            else if ((double)this[TwoD.ApertureMaxiCode].Value == -2)
                settings.symbologyAperture[3] = 2048;
            else
                settings.symbologyAperture[3] = Convert.ToInt16((double)this[TwoD.ApertureMaxiCode].Value * 10, SystemSettings.NFI);
            // Module size limits are also stored in tenths, and the stick limits are derived from
            // them: stickMax is 110% of xDimMax and stickMin is 50% of xDimMin, both truncated
            // toward zero.
            settings.xDimMax = Convert.ToInt16((double)this[TwoD.xDimRangeMax].Value * 10, SystemSettings.NFI);
            // For example an xDimRangeMax of 5.0 gives xDimMax 50 and stickMax 55; the float
            // product is cast with (int), which truncates.
            settings.stickMax = (int)(1.1F * settings.xDimMax);
            settings.xDimMin = Convert.ToInt16((double)this[TwoD.xDimRangeMin].Value * 10, SystemSettings.NFI);
            // For example an xDimRangeMin of 0.5 gives xDimMin 5 and stickMin 2, since 2.5 is
            // truncated. With the default of 0, both are 0.
            settings.stickMin = (int)(0.5F * settings.xDimMin);
            // UPC supplement, ND inclusion and LED mode have no 2D entry, so this pass writes
            // fixed values.
            settings.selectUpcSup = 0;
            settings.txtInclNd = "0";
            settings.txtLedMode = "0";
            settings.printTrad = (bool)this[TwoD.PrintTraditionalParams].Value;
            settings.printImage = (bool)this[TwoD.PrintSymbolImage].Value;
            settings.printAscii = (bool)this[TwoD.PrintASCIIValues].Value;
            // printAve carries the UseISO15415 switch in this context. CopyFrom reads it back into
            // the same entry, and the printIsoAs and printIsoAim flags below also depend on it.
            settings.printAve = (bool)this[TwoD.UseISO15415].Value;
            settings.printCws = (bool)this[TwoD.PrintDataCodewords].Value;
            settings.printSec = (bool)this[TwoD.PrintErrorCorrectionDetails].Value;
            settings.printBars = (bool)this[TwoD.PrintModulationValues].Value;
            settings.printISOdetails = (bool)this[TwoD.PrintISO15415QualityParams].Value;
            settings.suppressISO15415onFail = (bool)this[TwoD.SuppressISO15415OnFail].Value;
            settings.enableDpmGrade = (bool)this[TwoD.UseAIMDPM].Value;
            settings.printDPMdetails = (bool)this[TwoD.PrintAIMDPMQualityParams].Value;
            settings.suppressDPMonFail = (bool)this[TwoD.SuppressAIMDPMOnFail].Value;
            settings.printAs9132 = (bool)this[TwoD.UseAS9132].Value;
            settings.printAS9132details = (bool)this[TwoD.PrintAS9132QualityParams].Value;
            settings.printAS9132ClockTrackDetails = (bool)this[TwoD.PrintAS9132CellSizeDiag].Value;
            settings.suppressAS9132onFail = (bool)this[TwoD.SuppressAS9132OnFail].Value;
            settings.printAim = (bool)this[TwoD.UseISO16022].Value;
            settings.printAIMdetails = (bool)this[TwoD.PrintISO16022QualityParams].Value;
            settings.suppressISO16022onFail = (bool)this[TwoD.SuppressISO16022OnFail].Value;
            // printIsoAs is true only when ISO 15415 and AS9132 grading are both on and
            // suppress-on-fail is set for both; when CopyFrom sees this flag, it turns all four
            // entries on.
            settings.printIsoAs = (bool)this[TwoD.UseISO15415].Value &&
                (bool) this[TwoD.SuppressISO15415OnFail].Value &&
                (bool) this[TwoD.UseAS9132].Value && 
                (bool) this[TwoD.SuppressAS9132OnFail].Value;
            // printIsoAim is true only when ISO 15415 and AIM DPM grading are both on; CopyFrom
            // uses it to turn both back on.
            settings.printIsoAim = (bool)this[TwoD.UseISO15415].Value &&
                (bool)this[TwoD.UseAIMDPM].Value;
            settings.qrReducedQZMode = (sbyte)(QRDecodeOptions)this[TwoD.QRDecodeOption].Value;
            settings.dataMatrixStabilityMode = (sbyte)(DataMatrixStabilityModes)this[TwoD.dataMatrixStabilityMode].Value;

            #region Symbol/Local settings added in 3.3

            // 1D pass: the writes below are made under Context1D and reuse several field names
            // already written in the 2D pass.
            settings.activeContext = SystemSettings.ContextType.Context1D;

            settings.verifyPdf = (bool)this[OneD.TryPDF417].Value;
            settings.verifyMSI = (bool)this[OneD.TryMSIPlessy].Value;
            settings.verifyRss = (bool)this[OneD.TryGS1DataBar].Value;
            settings.verifyUpdf = (bool)this[OneD.TryMicroPDF].Value;
            settings.verifyPharma = (bool)this[OneD.TryPharmaCode].Value;
            // rssNameSelect is 0 when DataBar is to be labelled as RSS and 1 otherwise; CopyFrom
            // maps 0 back to true.
            settings.rssNameSelect = (sbyte)((bool)this[OneD.LabelGS1DataBarAsRSS].Value ? 0 : 1);

            // 2D symbologies are switched off under the 1D context.
            settings.verifyQr = false;
            settings.verifyDmx = false;
            settings.verifyMaxi = false;
            settings.verifyAztec = false;
            settings.verifyPn = false;

            settings.uccMode = (sbyte)(GS1DataParsingMode)this[OneD.ParseGS1Data].Value;
            settings.checkHIBC = (bool)this[OneD.ParseHIBCData].Value;
            settings.passGrade = (string)this[OneD.PassGrade].Value;
            // The (int) cast matches the int default of 10 given to NumberOfScans in the table.
            settings.scanCount = (int)this[OneD.NumberOfScans].Value;
            // Same aperture text encoding as in the 2D pass, but read from the 1D ApertureGlobal
            // entry, whose default of 6.0 becomes "60".
            if ((double)this[OneD.ApertureGlobal].Value == -1)
                settings.txtImgAper = "Global Aperture";
            else if ((double)this[OneD.ApertureGlobal].Value == -2)
                settings.txtImgAper = "Auto Aperture";
            else
                settings.txtImgAper = Convert.ToInt16((double)this[OneD.ApertureGlobal].Value * 10, SystemSettings.NFI).ToString();
            settings.msiMode = (sbyte)(MSIPlessyMode)this[OneD.MSIPlessyMode].Value;
            settings.selectUpcSup = (sbyte)(UPCSupplementMode)this[OneD.UPCSupplementMode].Value;
            settings.selectI25ITF14 = (sbyte)(I25ITF14Mode)this[OneD.I25ITF14Mode].Value;
            // The ImageMode value goes to sbyte unchanged, so Normal sends 0 and InvertImage sends
            // 3.
            settings.newNegativeEnable = (sbyte)this[OneD.ImageMode].Value;
            settings.linearAutoDetect = (bool)this[OneD.AutoDetectLinear].Value;
            settings.ladderOrientation = (bool)this[OneD.InLadderOrientation].Value;
            settings.LegacyRSSLguardBarChecking = (bool)this[OneD.LegacyRSSLguardBarChecking].Value;

            // The 2D-only geometry, ND and LED fields are zeroed in this context, and DPM grading
            // is off.
            settings.stickMax = 0;
            settings.stickMin = 0;
            settings.xDimMax = 0;
            settings.xDimMin = 0;
            settings.txtInclNd = "0";
            settings.txtLedMode = "0";
            settings.enableDpmGrade = false;
            // Averages are always printed for 1D. OneD.UseISO15415 is not read.
            settings.printAve = true;
            settings.printISOdetails = (bool)this[OneD.PrintQualityParams].Value;
            settings.printGrid = (bool)this[OneD.PrintLetterGradeGrid].Value;
            settings.printValueGrid = (bool)this[OneD.PrintValueGradeGrid].Value;
            settings.printBars = (bool)this[OneD.PrintElementWidths].Value;
            settings.printSrp = (bool)this[OneD.PrintSRP].Value;
            settings.printImage = (bool)this[OneD.PrintSymbolImage].Value;
            settings.printCws = (bool)this[OneD.PrintDataCodewords].Value;
            settings.printCwsYield = (bool)this[OneD.PrintDataCodewordYield].Value;
            settings.printSec = (bool)this[OneD.PrintErrorCorrectionDetails].Value;
            settings.printTrad = (bool)this[OneD.PrintTraditionalParams].Value;


            // Global pass: activeContext is set last, from the stored ActiveContext that CopyFrom
            // records before it starts switching. A CopyFrom followed by a CopyTo therefore leaves
            // SystemSettings in the context it started in, and the remaining writes happen under
            // that context.
            settings.activeContext = (SystemSettings.ContextType)this[Global.ActiveContext].Value;
            settings.useContinuousGrade = (bool)this[Global.useContinuousGrade].Value;
            settings.metricSystem = (bool)this[Global.UseMetricUnits].Value;
            settings.enableAutoPrint = (bool)this[Global.AutoPrintReport].Value;
            settings.enableAutoSummaryPrint = (bool)this[Global.AutoPrintSummaryReport].Value;
            settings.enableAutoPrintStrip = (bool)this[Global.AutoPrintStripReport].Value;
            settings.printerType = (sbyte)(StripPrintetType)this[Global.StripPrinterType].Value;
            // excelFile holds the flag as the text "true" or "false"; CopyFrom compares it exactly
            // with "true", so any other text reads back as false.
            settings.excelFile = (bool)this[Global.PromptToAppendToExcel].Value ? "true" : "false";
            settings.saveReport = (bool)this[Global.SaveReport].Value;
            settings.saveSummaryReport = (bool)this[Global.SaveSummaryReport].Value;
            settings.reportPath = (string)this[Global.SaveReportPath].Value;
            settings.reportSummaryPath = (string)this[Global.SaveSummaryReportPath].Value;
            settings.pdfAppendMode = (bool)this[Global.AppendToPDF].Value;
            settings.pdfSummaryAppendMode = (bool)this[Global.AppendToSummaryPDF].Value;
            settings.reportFileToAppend = (string)this[Global.AppendPDFFilename].Value;
            settings.reportSummaryFileToAppend = (string)this[Global.AppendSummaryFilename].Value;
            settings.outputPDF = (bool)this[Global.SaveReportAsPDF].Value;
            settings.outputTXT = (bool)this[Global.SaveReportAsText].Value;
            settings.outputCSV = (bool)this[Global.SaveReportAsCSV].Value;
            settings.outputHTML = (bool) this[Global.SaveReportAsHTML].Value;

            #endregion
        }

        public void CopyFrom(SystemSettings settings)
        {
            #region Symbol/Local settings added in 3.3

            // Save the caller's context before the next line overwrites it; the last line of the
            // method restores it from this entry.
            this[Global.ActiveContext].Value = settings.activeContext;
            settings.activeContext = SystemSettings.ContextType.Context2D;

            this[TwoD.TryDataMatrix].Value = settings.verifyDmx;
            this[TwoD.TryQR].Value = settings.verifyQr;
            this[TwoD.TryAztec].Value = settings.verifyAztec;
            this[TwoD.TryMaxiCode].Value = settings.verifyMaxi;
            this[TwoD.TryPn].Value = settings.verifyPn;
            // Either the negative or the inversion flag turns InvertImage on.
            this[TwoD.InvertImage].Value = settings.enableNegative || settings.enableInvertImage;
            this[TwoD.UseDotPeen].Value = settings.enableDotPeen;
            
            // When averaging is off, the start angle is ignored and None is stored, whatever
            // startAngle holds.
            this[TwoD.Average5Angles].Value = (FiveAngles)(sbyte)(settings.enableAvgAngles ? settings.startAngle : 0);
            // This reverses CopyTo's aperture text: the two marker texts map to -1 and -2, and
            // digits are read as tenths, so "50" becomes 5.0. Equals here is an exact,
            // case-sensitive comparison.
            if (settings.txtImgAper.Equals("Global Aperture"))
                this[TwoD.ApertureGlobal].Value = -1d;
            else if (settings.txtImgAper.Equals("Auto Aperture"))
                this[TwoD.ApertureGlobal].Value = -2d;
            else
                this[TwoD.ApertureGlobal].Value = Convert.ToDouble(settings.txtImgAper, SystemSettings.NFI) / 10;
            // This reverses CopyTo's slot encoding: -1 stays -1, 2048 becomes -2 and any other
            // value is divided by 10, so 75 in slot 0 gives a Data Matrix aperture of 7.5.
            switch (settings.symbologyAperture[0]) {
                case -1:
                    this[TwoD.ApertureDataMatrix].Value = -1d; break;
                case 2048:
                    this[TwoD.ApertureDataMatrix].Value = -2d; break;
                default:
                    this[TwoD.ApertureDataMatrix].Value =
                        Convert.ToDouble(settings.symbologyAperture[0], SystemSettings.NFI) / 10; break;
            }
            switch (settings.symbologyAperture[1]) {
                case -1:
                    this[TwoD.ApertureQR].Value = -1d; break;
                case 2048:
                    this[TwoD.ApertureQR].Value = -2d; break;
                default:
                    this[TwoD.ApertureQR].Value =
                        Convert.ToDouble(settings.symbologyAperture[1], SystemSettings.NFI) / 10; break;
            }
            switch (settings.symbologyAperture[2]) {
                case -1:
                    this[TwoD.ApertureAztec].Value = -1d; break;
                case 2048:
                    this[TwoD.ApertureAztec].Value = -2d; break;
                default:
                    this[TwoD.ApertureAztec].Value =
                        Convert.ToDouble(settings.symbologyAperture[2], SystemSettings.NFI) / 10; break;
            }
            switch (settings.symbologyAperture[3]) {
                case -1:
                    this[TwoD.ApertureMaxiCode].Value = -1d; break;
                case 2048:
                    this[TwoD.ApertureMaxiCode].Value = -2d; break;
                default:
                    this[TwoD.ApertureMaxiCode].Value =
                        Convert.ToDouble(settings.symbologyAperture[3], SystemSettings.NFI) / 10; break;
            }
            // Module sizes come back from tenths, so xDimMax 50 gives 5.0. The stick limits are
            // not read, since CopyTo derives them from these.
            this[TwoD.xDimRangeMax].Value = Convert.ToDouble(settings.xDimMax, SystemSettings.NFI) / 10;
            this[TwoD.xDimRangeMin].Value = Convert.ToDouble(settings.xDimMin, SystemSettings.NFI) / 10;
            // uccMode is read here under Context2D, and again below under Context1D for the 1D
            // entry.
            this[TwoD.ParseGS1Data].Value = (GS1DataParsingMode)(sbyte)settings.uccMode;
            this[TwoD.ParseMILStandardData].Value = settings.enableMil130FormatCheck;
            this[TwoD.MILStandardSpec].Value = settings.lastMilSpec;
            
            this[TwoD.PassGrade].Value = settings.passGrade;
            this[TwoD.UseAS9132].Value = settings.printAs9132;
            this[TwoD.UseAIMDPM].Value = settings.enableDpmGrade;
            this[TwoD.UseISO15415].Value = settings.printAve;
            this[TwoD.UseISO16022].Value = settings.printAim;
            this[TwoD.SuppressAS9132OnFail].Value = settings.suppressAS9132onFail;
            this[TwoD.SuppressAIMDPMOnFail].Value = settings.suppressDPMonFail;
            this[TwoD.SuppressISO15415OnFail].Value = settings.suppressISO15415onFail;
            this[TwoD.SuppressISO16022OnFail].Value = settings.suppressISO16022onFail;
            this[TwoD.PrintAS9132CellSizeDiag].Value = settings.printAS9132ClockTrackDetails;
            this[TwoD.PrintAS9132QualityParams].Value = settings.printAS9132details;
            this[TwoD.PrintAIMDPMQualityParams].Value = settings.printDPMdetails;
            this[TwoD.PrintISO15415QualityParams].Value = settings.printISOdetails;
            this[TwoD.PrintISO16022QualityParams].Value = settings.printAIMdetails;
            this[TwoD.PrintSymbolImage].Value = settings.printImage;
            this[TwoD.PrintASCIIValues].Value = settings.printAscii;
            this[TwoD.PrintDataCodewords].Value = settings.printCws;
            this[TwoD.PrintModulationValues].Value = settings.printBars;
            this[TwoD.PrintTraditionalParams].Value = settings.printTrad;
            this[TwoD.PrintErrorCorrectionDetails].Value = settings.printSec;

            // The combined flags run after the individual assignments and only set entries to
            // true, so they can turn grading on but never off. Moving them above the individual
            // lines would let those lines overwrite them.
            if (settings.printIsoAs) {
                this[TwoD.UseISO15415].Value = true;
                this[TwoD.SuppressISO15415OnFail].Value = true;
                this[TwoD.UseAS9132].Value = true;
                this[TwoD.SuppressAS9132OnFail].Value = true;
            }
            // Same rule for the ISO 15415 plus AIM DPM combination.
            if (settings.printIsoAim) {
                this[TwoD.UseISO15415].Value = true;
                this[TwoD.UseAIMDPM].Value = true;    
            }

            this[TwoD.QRDecodeOption].Value = (QRDecodeOptions)(sbyte)settings.qrReducedQZMode;
            this[TwoD.dataMatrixStabilityMode].Value = (DataMatrixStabilityModes)(sbyte)settings.dataMatrixStabilityMode;
            
            #endregion

            // 1D group: from here on, the fields are read under Context1D.
            settings.activeContext = SystemSettings.ContextType.Context1D;
            this[OneD.TryPDF417].Value = settings.verifyPdf;
            this[OneD.TryMicroPDF].Value = settings.verifyUpdf;
            this[OneD.TryPharmaCode].Value = settings.verifyPharma;
            this[OneD.TryMSIPlessy].Value = settings.verifyMSI;
            this[OneD.TryGS1DataBar].Value = settings.verifyRss;
            // An rssNameSelect of 0 means label as RSS; any other value gives false.
            this[OneD.LabelGS1DataBarAsRSS].Value = (settings.rssNameSelect == 0);
            
            this[OneD.ParseGS1Data].Value = (GS1DataParsingMode)(sbyte)settings.uccMode;
            this[OneD.ParseHIBCData].Value = settings.checkHIBC;
            this[OneD.PassGrade].Value = settings.passGrade;
            this[OneD.AutoDetectLinear].Value = settings.linearAutoDetect;
            this[OneD.InLadderOrientation].Value = settings.ladderOrientation;
            this[OneD.LegacyRSSLguardBarChecking].Value = settings.LegacyRSSLguardBarChecking;
            this[OneD.NumberOfScans].Value = settings.scanCount;
            // Same aperture parsing as in the 2D group, now read under Context1D into the 1D
            // entry.
            if (settings.txtImgAper.Equals("Global Aperture"))
                this[OneD.ApertureGlobal].Value = -1d;
            else if (settings.txtImgAper.Equals("Auto Aperture"))
                this[OneD.ApertureGlobal].Value = -2d;
            else
                this[OneD.ApertureGlobal].Value = Convert.ToDouble(settings.txtImgAper,SystemSettings.NFI)/10;
            // Mode fields are cast straight to the enums, so a number with no named member is kept
            // as that numeric enum value.
            this[OneD.I25ITF14Mode].Value = (I25ITF14Mode)settings.selectI25ITF14;
            this[OneD.MSIPlessyMode].Value = (MSIPlessyMode)settings.msiMode;
            this[OneD.UPCSupplementMode].Value = (UPCSupplementMode)settings.selectUpcSup;
            // TruncateMSIPlessyCheckDigit is true when bit 0x4 of msiMode is clear. For example
            // msiMode 3 gives 3 & 4 = 0, so true, while 7 gives 4, so false.
            this[OneD.TruncateMSIPlessyCheckDigit].Value = !((settings.msiMode & 0x4) == 0x4);
            // With enableInvertImage off, the mode is Normal whatever newNegativeEnable holds.
            // With it on, 0 maps to InvertImage and any other value is cast to ImageMode, for
            // example 1 to PrePressNegative.
            this[OneD.ImageMode].Value =
                settings.enableInvertImage ? 
                    settings.newNegativeEnable == 0 ?
                        ImageMode.InvertImage :
                        (ImageMode)settings.newNegativeEnable : 
                    ImageMode.Normal;
            this[OneD.PrintSRP].Value = settings.printSrp;
            this[OneD.PrintSymbolImage].Value = settings.printImage;
            this[OneD.PrintElementWidths].Value = settings.printBars;
            this[OneD.PrintDataCodewords].Value = settings.printCws;
            this[OneD.PrintDataCodewordYield].Value = settings.printCwsYield;
            this[OneD.PrintQualityParams].Value = settings.printISOdetails;
            this[OneD.PrintValueGradeGrid].Value = settings.printValueGrid;
            this[OneD.PrintLetterGradeGrid].Value = settings.printGrid;
            this[OneD.PrintTraditionalParams].Value = settings.printTrad;
            this[OneD.PrintErrorCorrectionDetails].Value = settings.printSec;

            this[Global.useContinuousGrade].Value = settings.useContinuousGrade;
            this[Global.UseMetricUnits].Value = settings.metricSystem;
            this[Global.AutoPrintReport].Value = settings.enableAutoPrint;
            this[Global.AutoPrintSummaryReport].Value = settings.enableAutoSummaryPrint;
            this[Global.SaveReportAsPDF].Value = settings.outputPDF;
            this[Global.SaveReportAsText].Value = settings.outputTXT;
            this[Global.SaveReportAsCSV].Value = settings.outputCSV;
            this[Global.SaveReportAsHTML].Value = settings.outputHTML;
            // Only the exact text "true" gives true.
            this[Global.PromptToAppendToExcel].Value = settings.excelFile.Equals("true");
            this[Global.SaveReport].Value = settings.saveReport;
            this[Global.SaveSummaryReport].Value = settings.saveSummaryReport;
            this[Global.SaveReportPath].Value = settings.reportPath;
            this[Global.SaveSummaryReportPath].Value = settings.reportSummaryPath;
            this[Global.AppendToPDF].Value = settings.pdfAppendMode;
            this[Global.AppendToSummaryPDF].Value = settings.pdfSummaryAppendMode;
            this[Global.AppendPDFFilename].Value = settings.reportFileToAppend;
            this[Global.AppendSummaryFilename].Value = settings.reportSummaryFileToAppend;
            this[Global.AutoPrintStripReport].Value = settings.enableAutoPrintStrip;
            this[Global.StripPrinterType].Value = (StripPrintetType) settings.printerType;

            // Put back the context recorded at the start, undoing the Context2D and Context1D
            // switches made above.
            settings.activeContext = (SystemSettings.ContextType)this[Global.ActiveContext].Value;
        }

        #endregion

        #region Private data

        /// <summary>
        /// Default entries, which the constructor copies into _settings and then releases. CopyTo
        /// and CopyFrom cast each Value to a fixed type, so each default is written in that type:
        /// double literals such as 6d for apertures and module sizes, an int for NumberOfScans,
        /// strings for grades and paths, and enum members for modes. An entry missing from this
        /// table makes its indexer lookup throw IndexOutOfRangeException when CopyTo or CopyFrom
        /// reaches it.
        /// </summary>
        private TCSetting[] settingsArray =
            {
                // One-D Settings
                new TCSetting(OneD.TryPDF417, false, false, true, "Enables verification for PDF417 symbols"),
                new TCSetting(OneD.TryMicroPDF, false, false, true, "Enables verification for uPDF symbols"),
                new TCSetting(OneD.TryMSIPlessy, false, false, true, "Enables verification for MSI Plessy symbols"), 
                new TCSetting(OneD.TryGS1DataBar, false, false, true, "Enables verification for GS1 DataBar symbols"), 
                new TCSetting(OneD.TryPharmaCode, false, false, true, "Enables verification for PharmaCode symbols"),
                new TCSetting(OneD.LabelGS1DataBarAsRSS, true, false, true),
                new TCSetting(OneD.PassGrade, "Don't Check", "A", "D", "Specifies the grade level at which to pass symbols (A through D, set to 'Don't Check' to disable)"),
                new TCSetting(OneD.ParseGS1Data, GS1DataParsingMode.None, null, null, "Control data parsing as per GS1 specification (0 - off, 1 - always, 2 - auto)"), 
                new TCSetting(OneD.ParseHIBCData, false, false, true),
                new TCSetting(OneD.ImageMode, ImageMode.Normal),
                new TCSetting(OneD.I25ITF14Mode, I25ITF14Mode.Standard),
                new TCSetting(OneD.NumberOfScans, 10, 1, 100),
                new TCSetting(OneD.MSIPlessyMode, MSIPlessyMode.Mode1),
                new TCSetting(OneD.ApertureGlobal, 6d, -1d, 30d),
                new TCSetting(OneD.AutoDetectLinear, false, false, true),
                new TCSetting(OneD.TruncateMSIPlessyCheckDigit, false, false, true),
                new TCSetting(OneD.UPCSupplementMode, UPCSupplementMode.None),
                new TCSetting(OneD.LegacyRSSLguardBarChecking, true, false, true, "Supress the changes made in the (newer) version of the GS1 DataBar specification. (ISO/IEC 24724:2011)"),
                new TCSetting(OneD.InLadderOrientation, false, false, true),
                new TCSetting(OneD.UseISO15415, true, false, true),
                new TCSetting(OneD.PrintElementWidths, false, false, true),
                new TCSetting(OneD.PrintDataCodewords, false, false, true),
                new TCSetting(OneD.PrintSymbolImage, true, false, true, "Enables printing of the symbol image on the report"),
                new TCSetting(OneD.PrintDataCodewordYield, false, false, true),
                new TCSetting(OneD.PrintLetterGradeGrid, false, false ,true),
                new TCSetting(OneD.PrintQualityParams, true, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(OneD.PrintErrorCorrectionDetails, false, false, true),
                new TCSetting(OneD.PrintSRP, false, false, true),
                new TCSetting(OneD.PrintTraditionalParams, false, false, true, "Enables printing of traditional parameters on the report"),
                new TCSetting(OneD.PrintValueGradeGrid, false, false, true),
                // 2D Settings
                new TCSetting(TwoD.TryQR, false, false, true, "Enables verification for QR symbols"),
                new TCSetting(TwoD.TryAztec, false, false, true, "Enables verification for Aztec symbols"),
                new TCSetting(TwoD.TryMaxiCode, false, false, true, "Enables verification for MaxiCode symbols"),
                new TCSetting(TwoD.TryDataMatrix, false, false, true, "Enables verification for Data Matrix symbols"),
                new TCSetting(TwoD.TryPn, false, false, true),
                new TCSetting(TwoD.ApertureQR, 0d, -1d, 30d, "Aperture used for verification of QR symbols (Set to NaN to use Global Aperture)"),
                new TCSetting(TwoD.ApertureAztec, 0d, -1d, 30d, "Aperture used for verification of Aztec symbols (Set to NaN to use Global Aperture)"),
                new TCSetting(TwoD.ApertureGlobal, 5d, -1d, 30d, "Aperture used for verification of all symbologies that do not specify an aperture (Set to 0 to use Auto 80%)"),
                new TCSetting(TwoD.ApertureMaxiCode, 0d, -1d, 30d, "Aperture used for verification of MaxiCode symbols (Set to NaN to use Global Aperture)"),
                new TCSetting(TwoD.ApertureDataMatrix, 0d, -1d, 30d, "Aperture used for verification of Data Matrix symbols (Set to NaN to use Global Aperture)"),
                new TCSetting(TwoD.PassGrade, "Don't Check", "A", "D", "Specifies the grade level at which to pass symbols (A through D, set to 'Don't Check' to disable)"),
                new TCSetting(TwoD.ParseGS1Data, GS1DataParsingMode.None, null, null, "Control data parsing as per GS1 specification (0 - off, 1 - always, 2 - auto)"),
                new TCSetting(TwoD.MILStandardSpec, MilStandardSpec.None, null, null, "Specifies which revision of the MIL-130 specification to use when verifying Data Matrix symbols"),
                new TCSetting(TwoD.ParseMILStandardData, false, false, true, "Enable data parsing as per MIL-130 specification"),
                new TCSetting(TwoD.UseDotPeen, false, false, true, "Enables dot peen methodology of grading"),
                new TCSetting(TwoD.InvertImage, false, false, true, "Enables image inversion to verify white on black symbols"),
                new TCSetting(TwoD.xDimRangeMin, 0d, 0d, 50d, "Set's the minimum allowed module size"),
                new TCSetting(TwoD.xDimRangeMax, 0d, 0d, 50d, "Set's the maximum allowed module size"),
                new TCSetting(TwoD.Average5Angles, FiveAngles.None, null, null, "Enables 5-angle verification of Data Matrix symbols"),
                new TCSetting(TwoD.QRDecodeOption, QRDecodeOptions.ISO18004, null, null, "Specify decode options to be used while verifying QR symbols"),
                new TCSetting(TwoD.dataMatrixStabilityMode, DataMatrixStabilityModes.Disabled, null, null),
                new TCSetting(TwoD.UseAS9132, false, false, true),
                new TCSetting(TwoD.UseAIMDPM, false, false, true),
                new TCSetting(TwoD.UseISO15415, true, false, true),
                new TCSetting(TwoD.UseISO16022, false, false, true),
                new TCSetting(TwoD.SuppressAS9132OnFail, false, false, true),
                new TCSetting(TwoD.SuppressAIMDPMOnFail, false, false, true),
                new TCSetting(TwoD.SuppressISO15415OnFail, true, false, true),
                new TCSetting(TwoD.SuppressISO16022OnFail, false, false, true),
                new TCSetting(TwoD.PrintAS9132CellSizeDiag, false, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(TwoD.PrintAS9132QualityParams, false, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(TwoD.PrintAIMDPMQualityParams, false, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(TwoD.PrintISO15415QualityParams, true, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(TwoD.PrintISO16022QualityParams, false, false, true, "Enables printing of quality parameters on the report"),
                new TCSetting(TwoD.PrintSymbolImage, true, false, true, "Enables printing of the symbol image on the report"),
                new TCSetting(TwoD.PrintASCIIValues, false, false, true, "Enables printing of data ASCII values on the report"),
                new TCSetting(TwoD.PrintDataCodewords, false, false, true),
                new TCSetting(TwoD.PrintModulationValues, false, false, true),
                new TCSetting(TwoD.PrintTraditionalParams, false, false, true, "Enables printing of traditional parameters on the report"),
                new TCSetting(TwoD.PrintErrorCorrectionDetails, false, false, true),
                // Global Settings
                new TCSetting(Global.UseMetricUnits, false, false, true),
                new TCSetting(Global.useContinuousGrade, true, false, true),
                new TCSetting(Global.SaveReportAsCSV, false, false, true),
                new TCSetting(Global.SaveReportAsPDF, false, false, true),
                new TCSetting(Global.SaveReportAsHTML, false, false, true),
                new TCSetting(Global.SaveReportPath, ""),
                new TCSetting(Global.AutoPrintReport, false, false, true),
                new TCSetting(Global.AutomaticPrint, false, false, true),
                new TCSetting(Global.SaveReport, false, false, true),
                new TCSetting(Global.AppendToPDF, false, false, true),
                new TCSetting(Global.AppendPDFFilename, ""),
                new TCSetting(Global.StripPrinterName, ""),
                new TCSetting(Global.AppendSummaryFilename, ""),
                new TCSetting(Global.PromptToAppendToExcel, false, false, true),
                new TCSetting(Global.SaveSummaryReportPath, ""),
                new TCSetting(Global.SaveReportAsText, false, false, true),
                new TCSetting(Global.SaveSummaryReport, false, false, true),
                new TCSetting(Global.AutoPrintStripReport, false, false, true),
                new TCSetting(Global.AutoPrintSummaryReport, false, false, true),
                new TCSetting(Global.StripPrinterType, StripPrintetType.Thermal),
                new TCSetting(Global.AppendToSummaryPDF, false, false, true),
                new TCSetting(Global.ActiveContext, SystemSettings.ContextType.Context1D),
            };

        #endregion
    }
}
