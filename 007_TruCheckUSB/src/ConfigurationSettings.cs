namespace TruCheckUSB
{
    using System.ComponentModel;

    /// <summary>
    /// Starts at 70, where TwoD ends (EndOfTwoD is 70), so the three option enums share one ushort
    /// id space without overlap. The last member, useContinuousGrade, is 70 + 21 = 91.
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
    }

    /// <summary>
    /// Values run from 0, and EndOfOneD is 30, the same as TwoD.TryQR. It marks the boundary and is
    /// not an option itself.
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
        /// <summary>
        /// Names such as PassGrade and ApertureGlobal also appear in TwoD. There they have other
        /// values, so ids must be compared within their own enum.
        /// </summary>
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

    /// <summary>
    /// Continues from 30. EndOfTwoD is 70, the first Global value.
    /// </summary>
    public enum TwoD : ushort
    {
        TryQR = 30,  //															// 30
        TryAztec,
        TryMaxiCode,
        TryDataMatrix,
        TryPn,
        /// <summary>
        /// The explicit 35 equals the implicit next value after TryPn (34), so inserting a member
        /// before it would collide.
        /// </summary>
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
        [Description("Maxi Code")]
        MaxiCode = 171,
        [Description("Post Net")]
        PostNet = 172
    }
    /// <summary>
    /// The order differs from SelectedLighting, so integer values do not line up between the two.
    /// For example, Q45_DPM is 1 here, but 1 is Q30 there.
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
    }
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
        None
    }
    public enum ImageType
    {
        Original,
        BW,
        Blurred,
        Srp
    }
    internal enum ReportDetailLevel
    {
        Minimal,
        Partial,
        Complete,
        Custom
    }
    public enum MilStandardSpec
    {
        None,
        MilSpecL,
        MilSpecLChange1,
        MilSpecM,
        MilSpecMChange1,
        MilSpecN,
        MilSpecNChange1,
        /// <summary>
        /// Sentinel (7) after the last real spec. Keep it last when adding specs.
        /// </summary>
        LastMilSpecNumber
    }
}
