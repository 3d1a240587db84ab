/*
 * Declares the enumerations for option ids, lighting and calibration slots, image and report
 * kinds, and small engine codes. OneD, TwoD and Global are ushort enums laid end to end: OneD runs
 * 0 to 29 with EndOfOneD at 30, TwoD runs 30 to 69 with EndOfTwoD at 70, and Global runs 70 to 93.
 * Apart from the End members, every option therefore has its own number, even where a name
 * repeats, such as PassGrade, which is 6 in OneD and 40 in TwoD.
 */
namespace TruCheckUSB
{
    using System.ComponentModel;

    /// <summary>
    /// Starts at 70, where TwoD ends (EndOfTwoD is 70), so the three option enums share one ushort
    /// id space without overlap. useContinuousGrade is 70 + 21 = 91; the members after it go on
    /// from 92.
    /// </summary>
    public enum Global : ushort
    {
        SaveReport = 70,
        AppendToPDF,
        UseMetricUnits,
        SaveReportPath,
        AutoPrintReport,
        SaveReportAsXML,
        SaveReportAsCSV,
        SaveReportAsPDF,
        SaveReportAsHTML,
        SaveReportAsText,
        SaveSummaryReport,
        AppendPDFFilename,
        ReportFileNameFormat,
        AutoPrintStripReport,
        SaveSummaryReportPath,
        PromptToAppendToExcel,
        AutoPrintSummaryReport,
        StripPrinterType,
        AppendToSummaryPDF,
        AppendSummaryFilename,
        ActiveContext,
        useContinuousGrade,                                         // 91
        AutomaticPrint,
        StripPrinterName,
    }

    /// <summary>
    /// Numbered implicitly from 0, so EndOfOneD lands on 30, the value TwoD.TryQR takes explicitly;
    /// a member added before EndOfOneD pushes it to 31, and the last 1D option would then share 30
    /// with TryQR.
    /// </summary>
    public enum OneD : ushort
    {
        ///*********** 1D SYMBOL DECODING OPTIONS ************/
        TryPDF417 = 0, //															// 0
        TryMicroPDF,
        TryMSIPlessy,
        TryGS1DataBar,
        TryPharmaCode,
        LabelGS1DataBarAsRSS,
        PassGrade,
        ParseGS1Data,
        ParseHIBCData,
        ImageMode,
        I25ITF14Mode,
        NumberOfScans,
        MSIPlessyMode,
        ApertureGlobal,
        AutoDetectLinear,										// 14
        UPCSupplementMode,                                      // 15
        LegacyRSSLguardBarChecking,                             // 16
        InLadderOrientation,
        TruncateMSIPlessyCheckDigit,
        UseISO15415,
        PrintSRP,
        PrintSymbolImage,
        PrintElementWidths,
        PrintQualityParams,
        PrintDataCodewords,
        PrintValueGradeGrid,
        PrintLetterGradeGrid,
        PrintTraditionalParams,
        PrintErrorCorrectionDetails,
        PrintDataCodewordYield,
        EndOfOneD,
    }

    public enum TwoD : ushort
    {
        /// <summary>
        /// ApertureQR = 35 repeats the value implicit numbering already gives, since TryPn is 34;
        /// the rest run on to EndOfTwoD at 70, Global.SaveReport's value, so a member added here
        /// would overlap Global unless Global's start moves too.
        /// </summary>
        TryQR = 30,  //															// 30
        TryAztec,
        TryMaxiCode,
        TryDataMatrix,
        TryPn,
        ApertureQR = 35,
        ApertureAztec,
        ApertureGlobal,
        ApertureMaxiCode,
        ApertureDataMatrix,
        PassGrade,
        ParseGS1Data,
        MILStandardSpec,
        ParseMILStandardData,
        UseDotPeen,
        InvertImage,
        xDimRangeMin,
        xDimRangeMax,
        Average5Angles,
        QRDecodeOption,
        UseAS9132,
        UseAIMDPM,
        UseISO16022,
        UseISO15415,
        SuppressAS9132OnFail,
        SuppressAIMDPMOnFail,
        SuppressISO16022OnFail,
        SuppressISO15415OnFail,
        PrintAS9132CellSizeDiag,
        PrintAS9132QualityParams,
        PrintAIMDPMQualityParams,
        PrintISO16022QualityParams,
        PrintISO15415QualityParams,
        PrintSymbolImage,
        PrintASCIIValues,
        PrintDataCodewords,
        PrintModulationValues,
        PrintTraditionalParams,
        PrintErrorCorrectionDetails,
        dataMatrixStabilityMode,
        EndOfTwoD,
    }
    public enum AddOnFeatures
    {
        /// <summary>
        /// The Description attribute from System.ComponentModel carries a spaced display text apart
        /// from the member name.
        /// </summary>
        [Description("Maxi Code")]
        MaxiCode = 171,
        [Description("Post Net")]
        PostNet = 172
    }
    /// <summary>
    /// Members up to None are implicit (Q45 0, DomeDPM 18, None 19), and the later groups restart
    /// at 0 and then jump to 20, so many values carry two names, such as Q45 and
    /// DPM_ULTRAVIOLET_ON_OFF, which are both 0. ToString on such a value may give either name, and
    /// a switch cannot list both aliases as cases. A member added before None moves None to 20,
    /// onto DpmMed.
    /// </summary>
    public enum SelectedCalibration
    {
        Q45,
        Q45_DPM,
        Q30,
        EastWest,
        NorthSouth,
        North,
        South,
        East,
        West,
        Q30_DPM,
        EastWestDPM,
        NorthSouthDPM,
        NorthDPM,
        SouthDPM,
        EastDPM,
        WestDPM,
        TopSpecular,
        Dome,
        DomeDPM,
        None,
        // The 19 slots of the calibration table (RemoteCalibration) as the colour-light heads
        // name them: the same indexes 0 to 18 as the members above.
        DPM_ULTRAVIOLET_ON_OFF = 0,
        WET_ULTRAVIOLET_ON_OFF,
        DPM_BLUE_ON_OFF,
        DPM_ORANGE_ON_OFF,
        DPM_RED_ON_OFF,
        DPM_RED_TO_WHITE_ON_OFF,
        DPM_RED_TO_BLUE_ON_OFF,
        DPM_WHITE_TO_RED_ON_OFF,
        DPM_WHITE_ON_OFF,
        WET_BLUE_ON_OFF,
        WET_ORANGE_ON_OFF,
        WET_RED_ON_OFF,
        WET_RED_TO_WHITE_ON_OFF,
        WET_RED_TO_BLUE_ON_OFF,
        WET_WHITE_TO_RED_ON_OFF,
        WET_WHITE_ON_OFF,
        COAXIAL_ON_OFF,
        DPM_AMBIENT_ON_OFF,
        WET_AMBIENT_ON_OFF,
        // Slots of the medium-lighting heads; they go on after None.
        DpmMed = 20,
        MediumUV,
        DpmMedUv,
        MediumIR,
        DpmMedIr,
        MediumFront,
        DpmMedFront,
        MediumSide,
        DpmMedSide,
        MediumWhite,
        DpmMedWhite,
        MediumRed,
        DpmMedRed,
        MediumGreen,
        DpmMedGreen,
        MedTruMaster,
        DpmMedTruMaster,
    }
    /// <summary>
    /// Numbered from 0 in declaration order (Q45 0, None 10, Coax395 48), so an inserted member
    /// renumbers every later one. Shared names do not share numbers with SelectedCalibration: Q30
    /// is 1 here and 2 there, and None is 10 here and 19 there.
    /// </summary>
    public enum SelectedLighting
    {
        Q45,
        Q30,
        EastWest,
        NorthSouth,
        North,
        South,
        East,
        West,
        TopSpecular,
        Dome,
        None,
        AutoLightSelect,
        AllLightsOn,
        AllOffExcept_D_D1_OD,
        AllOffExcept_D1_OD,
        AllOffExcept_D,
        AllOffExcept_D1,
        AllOffExcept_OD,
        AllOffExcept_VD2,
        AllOffExcept_OL,
        AllOffExcept_CU,
        Optimize_EQ,
        Normal,
        DPM,
        Focus,
        Front,
        Side,
        Offaxis,
        RedOffAxis,
        TruMaster,
        ULTRAVIOLET,
        BLUE,
        ORANGE,
        RED,
        RED_TO_WHITE,
        RED_TO_BLUE,
        WHITE_TO_RED,
        WHITE,
        COAXIAL,
        AMBIENT,
        Green,
        IR,
        Full,
        LEDTop,
        UVLP,
        UVBP,
        UVSP,
        Coax380,
        Coax395
    }
    public enum ImageType
    {
        Original,
        BW,
        Blurred,
        Srp,
        VIDEO_IMAGE,
        Image20Raw,
        NormalReport,
        DiagReport,
        Decode
    }
    internal enum ReportDetailLevel
    {
        Minimal,
        Partial,
        Complete,
        Custom
    }
    /// <summary>
    /// LastMilSpecNumber is 7, one past MilSpecNChange1, so it equals the count of members before
    /// it, None included.
    /// </summary>
    public enum MilStandardSpec
    {
        None,
        MilSpecL,
        MilSpecLChange1,
        MilSpecM,
        MilSpecMChange1,
        MilSpecN,
        MilSpecNChange1,
        LastMilSpecNumber
    }

    // The engine's option codes that ContextSettings checks its fields against.
    // contextMatrix is the context at index 0 (SystemSettings.ContextType.Context1D): Validate
    // clears its 2D flags, and a laser allows only it.
    internal enum ContextTypes
    {
        contextMatrix = 0,
        contextLinear = 1
    }

    // Same values as UserSettings.UPCSupplementMode (1 is auto, either supplement).
    internal enum UPC_Supp_Types : sbyte
    {
        /// <summary>
        /// Values jump from 2 to 5, so 3 and 4 have no member.
        /// </summary>
        UPCsupp_None = 0,
        UPCsupp_Both = 1,
        UPCsupp_E2 = 2,
        UPCsupp_E5 = 5
    }

    // Same values as UserSettings.I25ITF14Mode.
    internal enum I25_ITF14 : sbyte
    {
        I25_CHRoff = 0,
        I25_CHRon = 1
    }

    // rssNameSelect: 0 when the RSS-14 name is chosen, 1 (the default) otherwise.
    internal enum RSS_EXKExp : sbyte
    {
        RSS_EXP = 0,
        RSS_XK_EXP = 1
    }

    internal enum MSI_Mode : sbyte
    {
        Msi_autoDetect = 0
    }

    // Same values as UserSettings.GS1DataParsingMode (0 none, 2 always, 3 auto), and 4 the GS1
    // format check the Settings window stores.
    internal enum UccMode
    {
        UCC_ECC200 = 0,
        UCC_DataMatrix = 2,
        UCC_Autodetect = 3,
        UCC_FormatCheck = 4
    }
}
