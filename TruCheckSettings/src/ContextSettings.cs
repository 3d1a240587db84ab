/*
 * Holds one verification context's settings: symbology enables, selection codes, stick and
 * x-dimension limits, print and suppress flags, and a nested report-settings object. These are
 * saved and loaded through custom ISerializable code. The parameterless constructor sets defaults.
 * The reading constructor does not run it, so loaded objects can keep CLR defaults (null strings,
 * a null array, false flags) where older data lacks keys. Validate repairs those nulls, rebuilds
 * missing report settings and pulls selection codes back into range. IsContextValid then tests the
 * symbology flags against the context type and the laser mode.
 */
using System;
using System.Runtime.Serialization;

namespace TruCheckUSB
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter calls GetObjectData on save and
    /// the (SerializationInfo, StreamingContext) constructor on load, instead of copying fields by
    /// itself, so each field that should persist must appear in both.
    /// </summary>
    [Serializable]
    class ContextSettings : ISerializable
    {
        public bool verifyDmx;
        public bool verifyQr;
        public bool verifyAztec;
        public bool verifyMaxi;
        public bool verifyPn;
        public bool verifyPharma;
        public bool verifyMSI;
        public bool verifyPdf;
        public bool verifyRss;
        public bool verifyUpdf;
        public bool verifyUpcSup;
        /// <summary>
        /// selectUpcSup, selectI25ITF14, rssNameSelect and msiMode hold enum members stored as
        /// SByte; Validate casts each enum to SByte to compare and replaces any value that matches
        /// none of the listed members with a fixed default.
        /// </summary>
        public SByte selectUpcSup;
        public SByte selectI25ITF14;
        public SByte rssNameSelect;
        public bool checkHIBC;
        public bool enableISO15434;
        public SByte msiMode;
        /// <summary>
        /// A loaded array is used with whatever length was saved; only the constructor, Validate
        /// and the reading constructor's fallback create the four-entry form.
        /// </summary>
        public Int16[] apertureArray;
        /// <summary>
        /// Holds a UccMode member as an int. Neither context branch of Validate touches it, so the
        /// range check near the end of Validate is its only bound.
        /// </summary>
        public int uccMode;
        /// <summary>
        /// Validate clamps each of these four limits to zero or more, and its matrix branch sets
        /// all four to 0.
        /// </summary>
        public int stickMax;
        public int stickMin;
        public int xDimMax;
        public int xDimMin;
        public int startAngle;
        public bool iso15434Auto;
        public bool iso15434Always;
        public bool enableI25;
        public bool enableDotPeen;
        public bool enableDpmGrade;
        public bool enableAvgAngles;
        public bool linearAutoDetect;
        public bool ladderOrientation;
        public bool LegacyRSSLguardBarChecking;
        public bool enableInvertImage;
        public bool enableMil130FormatCheck;

        /// <summary>
        /// Saved under its own key as one nested object. When it is absent from saved data,
        /// Validate builds it from the loose print flags below.
        /// </summary>
        public ReportSettings PDF_report_settings;

        /// <summary>
        /// Validate copies ten of these flags into a new ReportSettings when none was loaded;
        /// printAim, printAs9132, printMil130Grade, printIsoAs and printIsoAim have no place in
        /// that mapping.
        /// </summary>
        public bool printSrp;
        public bool printGrid;
        public bool printAve;
        public bool printCws;
        public bool printCwsYield;
        public bool printTrad;
        public bool printSec;
        public bool printBars;
        public bool printAim;
        public bool printAs9132;
        public bool printMil130Grade;
        public bool printIsoAs;
        public bool printIsoAim;
        public bool printValueGrid;
        public bool printAscii;

        public bool suppressISO15415onFail;
        public bool suppressISO16022onFail;
        public bool suppressDPMonFail;
        public bool suppressAS9132onFail;
        /// <summary>
        /// These four strings start as "Don't Check", "1", "0" and "50", and Validate restores the
        /// same values when one is null after loading.
        /// </summary>
        public string passGrade;
        public string txtInclNd;
        public string txtLedMode;
        public string txtImgAper;
        /// <summary>
        /// Holds a ContextTypes member as an int; IsContextValid switches on it, and only the
        /// matrix and linear members can ever give a valid result.
        /// </summary>
        public int contextType;
        public MilStandardSpec lastMilSpec;
        public bool unicodeData;
        public bool printEncodationTable;
        /// <summary>
        /// Aperture entries of -1 mark each of the four slots as unset.
        /// </summary>
        public ContextSettings()
        {
            // printAve is the only flag this constructor sets to true. A loaded object gets
            // printAve from saved data alone, because the reading constructor does not run this
            // constructor.
            printAve = true;
            txtInclNd = "1";
            txtLedMode = "0";
            passGrade = "Don't Check";
            txtImgAper = "50";
            contextType = 0;
            lastMilSpec = MilStandardSpec.None;
            // A new object starts with report settings, so Validate's rebuild from the print flags
            // applies only to loaded data where the object is null.
            PDF_report_settings = new ReportSettings();
            apertureArray = new Int16[4];
            apertureArray[0] = -1;
            apertureArray[1] = -1;
            apertureArray[2] = -1;
            apertureArray[3] = -1;
        }

        /// <summary>
        /// Repairs data after loading: restores null strings and arrays, builds report settings
        /// from the loose print flags when none were saved, and pulls enum-like fields back into
        /// their known ranges.
        /// </summary>
        public void Validate()
        {
            if (txtInclNd == null) { txtInclNd = "1"; }
            if (txtLedMode == null) { txtLedMode = "0"; }
            if (passGrade == null) { passGrade = "Don't Check"; }
            if (txtImgAper == null) { txtImgAper = "50"; }
            // The array is null when the reading constructor stopped at a missing required key
            // before it reached the aperture read.
            if (apertureArray == null)
            {
                apertureArray = new Int16[4];
                apertureArray[0] = -1;
                apertureArray[1] = -1;
                apertureArray[2] = -1;
                apertureArray[3] = -1;
            }

            // Settings loaded without a report object take their values from the loose print
            // flags, with printAve mapped to the ISO details section.
            if (PDF_report_settings == null)
            {
                // Example: loaded data with printAve true, printGrid false and no report key gives
                // printISOdetails true and printGrid false. The values are copied once, so later
                // changes to the print flags do not reach this object.
                this.PDF_report_settings = new ReportSettings
                {
                    printASCIIValues = this.printAscii,
                    printCodeWords = this.printCws,
                    printCodewordYield = this.printCwsYield,
                    printGrid = this.printGrid,
                    printISOdetails = this.printAve,
                    printModulationValues = this.printBars,
                    printSec_EccDetails = this.printSec,
                    printSRP = this.printSrp,
                    printTradParams = this.printTrad,
                    printValueGrid = this.printValueGrid
                };
            }

            // Any unknown context type is forced to matrix before the clearing below, so exactly
            // one of the two branches always runs.
            if (contextType != (int)ContextTypes.contextMatrix && contextType != (int)ContextTypes.contextLinear)
            {
                contextType = (int)ContextTypes.contextMatrix;
            }
            // The matrix context clears the matrix-symbology flags and their DPM, AS9132 and stick
            // or x-dimension limits. IsContextValid only accepts a matrix context when all of
            // these flags are false.
            if (contextType == (int)ContextTypes.contextMatrix)
            {
                this.verifyDmx = false;
                this.verifyQr = false;
                this.verifyAztec = false;
                this.verifyMaxi = false;
                this.verifyPn = false;

                this.enableDotPeen = false;
                this.enableDpmGrade = false;
                this.enableAvgAngles = false;
                //fix repoprt settings
                this.printAim = false;
                this.printAs9132 = false;
                this.printIsoAs = false;
                this.printIsoAim = false;

                this.suppressISO15415onFail = false;
                this.suppressISO16022onFail = false;
                this.suppressDPMonFail = false;
                this.suppressAS9132onFail = false;
                // Zeroing the limits here happens before the negative clamps below, so those
                // clamps change nothing for a matrix context.
                this.stickMax = 0;
                this.stickMin = 0;
                this.xDimMax = 0;
                this.xDimMin = 0;
                this.startAngle = 0;
                this.lastMilSpec = MilStandardSpec.None;

            }
            else if (contextType == (int)ContextTypes.contextLinear)
            {
                // Clearing these flags makes the five flags IsContextValid tests for a linear
                // context all false. A linear context therefore leaves Validate valid unless the
                // laser is active.
                this.verifyPharma = false;
                this.verifyMSI = false;
                this.verifyPdf = false;
                this.verifyRss = false;
                this.verifyUpdf = false;
                this.verifyUpcSup = false;
                // These four codes are set to the same defaults the range checks below fall back
                // to, so for a linear context those checks leave them unchanged.
                this.selectUpcSup = (SByte)UPC_Supp_Types.UPCsupp_None;
                this.selectI25ITF14 = (SByte)I25_ITF14.I25_CHRoff;
                this.rssNameSelect = (SByte)RSS_EXKExp.RSS_XK_EXP;
                this.msiMode = (SByte)MSI_Mode.Msi_autoDetect;
                this.enableI25 = false;
                this.linearAutoDetect = false;
                this.ladderOrientation = false;
                this.LegacyRSSLguardBarChecking = false;
                this.printValueGrid = false;
            }
            // The range checks run for both context types, but they matter only for a matrix
            // context. There a saved UPC supplement code that is not None, E2, E5 or Both is
            // replaced by None.
            if (selectUpcSup != (SByte)UPC_Supp_Types.UPCsupp_None &&
                selectUpcSup != (SByte)UPC_Supp_Types.UPCsupp_E2 &&
                selectUpcSup != (SByte)UPC_Supp_Types.UPCsupp_E5 &&
                selectUpcSup != (SByte)UPC_Supp_Types.UPCsupp_Both)
            {
                selectUpcSup = (SByte)UPC_Supp_Types.UPCsupp_None;
            }
            if (selectI25ITF14 != (SByte)I25_ITF14.I25_CHRoff && selectI25ITF14 != (SByte)I25_ITF14.I25_CHRon)
            {
                selectI25ITF14 = (SByte)I25_ITF14.I25_CHRoff;
            }
            if (rssNameSelect != (SByte)RSS_EXKExp.RSS_XK_EXP && rssNameSelect != (SByte)RSS_EXKExp.RSS_EXP)
            {
                rssNameSelect = (SByte)RSS_EXKExp.RSS_XK_EXP;
            }
            // msiMode must be between 0 and 7 inclusive; for example, 8 or -1 is reset to
            // auto-detect.
            if (msiMode < 0 || msiMode > 7)
            {
                msiMode = (SByte)MSI_Mode.Msi_autoDetect;
            }
            // Any stored int that is not one of the four listed UccMode members, including one
            // written by other code, becomes Autodetect.
            if (uccMode != (int)UccMode.UCC_Autodetect && uccMode != (int)UccMode.UCC_DataMatrix && uccMode != (int)UccMode.UCC_ECC200 && uccMode != (int)UccMode.UCC_FormatCheck)
            {
                uccMode = (int)UccMode.UCC_Autodetect;
            }
            // Negative limits are clamped to 0, but there is no check that a minimum does not
            // exceed its maximum.
            if (stickMax < 0) { stickMax = 0; }
            if (stickMin < 0) { stickMin = 0; }
            if (xDimMax < 0) { xDimMax = 0; }
            if (xDimMin < 0) { xDimMin = 0; }
            // startAngle must be between 0 and 5 inclusive.
            if (startAngle < 0 || startAngle > 5) { startAngle = 0; }
        }

        /// <summary>
        /// A context is valid only if none of the symbology flags checked for its type are set; an
        /// unknown type is never valid.
        /// </summary>
        public bool IsContextValid(bool isLaserActive)
        {
            bool valid = false;
            switch (contextType)
            {
                case (int)ContextTypes.contextMatrix:
                    // Example: a matrix context with verifyQr true gives false; with verifyAztec,
                    // verifyDmx, verifyQr, verifyMaxi and verifyPn all false it gives true.
                    valid = !(verifyAztec || verifyDmx || verifyQr || verifyMaxi || verifyPn);
                    break;
                case (int)ContextTypes.contextLinear:
                    // verifyUpcSup is not part of this test, so a linear context can be valid with
                    // it set.
                    valid = !(verifyPdf || verifyPharma || verifyRss || verifyUpdf || verifyMSI);
                    break;
                default:
                    valid = false;
                    break;
            }
            // In Laser context only the Matrix context is allowed...
            if (isLaserActive)
            {
                // The &= can only turn true into false. Example: a valid linear context becomes
                // invalid when the laser is active, while a matrix context keeps the result of its
                // flag test.
                valid &= contextType == (int)ContextTypes.contextMatrix;
            }
            return valid;
        }

        #region ISerializable Members

        /// <summary>
        /// Keys are the field names. The reading constructor depends on these keys, so keep the two
        /// lists in step.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each value is stored with an explicit type, and the reading constructor asks for the
            // same type under the same key, such as SByte for the selection codes and bool for the
            // flags.
            info.AddValue("verifyDmx", this.verifyDmx, typeof(bool));
            info.AddValue("verifyQr", this.verifyQr, typeof(bool));
            info.AddValue("verifyAztec", this.verifyAztec, typeof(bool));
            info.AddValue("verifyMaxi", this.verifyMaxi, typeof(bool));
            info.AddValue("verifyPn", this.verifyPn, typeof(bool));
            info.AddValue("verifyPharma", this.verifyPharma, typeof(bool));
            info.AddValue("verifyMSI", this.verifyMSI, typeof(bool));
            info.AddValue("verifyPdf", this.verifyPdf, typeof(bool));
            info.AddValue("verifyRss", this.verifyRss, typeof(bool));
            info.AddValue("verifyUpdf", this.verifyUpdf, typeof(bool));
            info.AddValue("verifyUpcSup", this.verifyUpcSup, typeof(bool));
            info.AddValue("selectUpcSup", this.selectUpcSup, typeof(SByte));
            info.AddValue("selectI25ITF14", this.selectI25ITF14, typeof(SByte));
            info.AddValue("rssNameSelect", this.rssNameSelect, typeof(SByte));
            info.AddValue("checkHIBC", this.checkHIBC, typeof(bool));
            info.AddValue("msiMode", this.msiMode, typeof(SByte));
            // The whole array is stored as one value, so the reading side gets back the saved
            // length and contents, including any -1 markers.
            info.AddValue("apertureArray", this.apertureArray, typeof(Int16[]));
            info.AddValue("uccMode", this.uccMode, typeof(int));
            info.AddValue("stickMax", this.stickMax, typeof(int));
            info.AddValue("stickMin", this.stickMin, typeof(int));
            info.AddValue("xDimMax", this.xDimMax, typeof(int));
            info.AddValue("xDimMin", this.xDimMin, typeof(int));
            info.AddValue("startAngle", this.startAngle, typeof(int));

            info.AddValue("enableI25", this.enableI25, typeof(bool));
            info.AddValue("enableDotPeen", this.enableDotPeen, typeof(bool));
            info.AddValue("enableDpmGrade", this.enableDpmGrade, typeof(bool));
            info.AddValue("enableAvgAngles", this.enableAvgAngles, typeof(bool));
            info.AddValue("linearAutoDetect", this.linearAutoDetect, typeof(bool));
            info.AddValue("ladderOrientation", this.ladderOrientation, typeof(bool));
            info.AddValue("LegacyRSSLguardBarChecking", this.LegacyRSSLguardBarChecking, typeof(bool));
            info.AddValue("enableInvertImage", this.enableInvertImage, typeof(bool));
            info.AddValue("enableMil130FormatCheck", this.enableMil130FormatCheck, typeof(bool));

            // The report object is serialized as a nested graph, so ReportSettings must itself be
            // serializable by the formatter for this save to succeed.
            info.AddValue("PDF_report_settings", this.PDF_report_settings, typeof(ReportSettings));

            info.AddValue("printSrp", this.printSrp, typeof(bool));
            info.AddValue("printGrid", this.printGrid, typeof(bool));
            info.AddValue("printAve", this.printAve, typeof(bool));
            info.AddValue("printCws", this.printCws, typeof(bool));
            info.AddValue("printCwsYield", this.printCwsYield, typeof(bool));
            info.AddValue("printTrad", this.printTrad, typeof(bool));
            info.AddValue("printSec", this.printSec, typeof(bool));
            info.AddValue("printBars", this.printBars, typeof(bool));
            info.AddValue("printAim", this.printAim, typeof(bool));
            info.AddValue("printAs9132", this.printAs9132, typeof(bool));
            info.AddValue("printMil130Grade", this.printMil130Grade, typeof(bool));
            info.AddValue("printIsoAs", this.printIsoAs, typeof(bool));
            info.AddValue("printIsoAim", this.printIsoAim, typeof(bool));
            info.AddValue("printValueGrid", this.printValueGrid, typeof(bool));
            info.AddValue("printAscii", this.printAscii, typeof(bool));

            info.AddValue("suppressISO15415onFail", this.suppressISO15415onFail, typeof(bool));
            info.AddValue("suppressISO16022onFail", this.suppressISO16022onFail, typeof(bool));
            info.AddValue("suppressDPMonFail", this.suppressDPMonFail, typeof(bool));
            info.AddValue("suppressAS9132onFail", this.suppressAS9132onFail, typeof(bool));
            info.AddValue("passGrade", this.passGrade, typeof(string));
            info.AddValue("txtInclNd", this.txtInclNd, typeof(string));
            info.AddValue("txtLedMode", this.txtLedMode, typeof(string));
            info.AddValue("txtImgAper", this.txtImgAper, typeof(string));
            info.AddValue("contextType", this.contextType, typeof(int));
            // Stored as the enum type, so the reading constructor gets it back as MilStandardSpec
            // rather than as a plain int.
            info.AddValue("lastMilSpec", this.lastMilSpec, typeof(MilStandardSpec));
            info.AddValue("enableISO15434", this.enableISO15434, typeof(bool));
            info.AddValue("iso15434Auto", this.iso15434Auto, typeof(bool));
            info.AddValue("iso15434Always", this.iso15434Always, typeof(bool));
            info.AddValue("unicodeData", this.unicodeData, typeof(bool));
            info.AddValue("printEncodationTable", this.printEncodationTable, typeof(bool));
        }

		/// <summary>
		/// Keys present in every saved version are read in one outer try, so a missing one stops
		/// the load there and leaves later fields at CLR defaults, with no constructor defaults.
		/// Keys added later each get their own try with a fallback.
		/// </summary>
		public ContextSettings(SerializationInfo info, StreamingContext context)
		{
			// Example: data missing printSrp skips every later read. passGrade and the other
			// strings stay null, apertureArray stays null, contextType stays 0 and the optional
			// fields keep CLR defaults, which Validate then has to repair.
			try
			{
				verifyDmx = (bool)info.GetValue("verifyDmx", typeof(bool));
				verifyQr = (bool)info.GetValue("verifyQr", typeof(bool));
				verifyAztec = (bool)info.GetValue("verifyAztec", typeof(bool));
				verifyMaxi = (bool)info.GetValue("verifyMaxi", typeof(bool));
				verifyPharma = (bool)info.GetValue("verifyPharma", typeof(bool));
				verifyPdf = (bool)info.GetValue("verifyPdf", typeof(bool));
				verifyRss = (bool)info.GetValue("verifyRss", typeof(bool));
				verifyUpdf = (bool)info.GetValue("verifyUpdf", typeof(bool));
				verifyUpcSup = (bool)info.GetValue("verifyUpcSup", typeof(bool));
				selectUpcSup = (SByte)info.GetValue("selectUpcSup", typeof(SByte));
				selectI25ITF14 = (SByte)info.GetValue("selectI25ITF14", typeof(SByte));
				rssNameSelect = (SByte)info.GetValue("rssNameSelect", typeof(SByte));

				checkHIBC = (bool)info.GetValue("checkHIBC", typeof(bool));

				uccMode = (int)info.GetValue("uccMode", typeof(int));
				stickMax = (int)info.GetValue("stickMax", typeof(int));
				stickMin = (int)info.GetValue("stickMin", typeof(int));
				xDimMax = (int)info.GetValue("xDimMax", typeof(int));
				xDimMin = (int)info.GetValue("xDimMin", typeof(int));
				startAngle = (int)info.GetValue("startAngle", typeof(int));
                enableI25 = (bool)info.GetValue("enableI25", typeof(bool));
				enableDotPeen = (bool)info.GetValue("enableDotPeen", typeof(bool));
                enableDpmGrade = (bool)info.GetValue("enableDpmGrade", typeof(bool));
                enableAvgAngles = (bool)info.GetValue("enableAvgAngles", typeof(bool));
                linearAutoDetect = (bool)info.GetValue("linearAutoDetect", typeof(bool));
                enableInvertImage = (bool)info.GetValue("enableInvertImage", typeof(bool));
				enableMil130FormatCheck = (bool)info.GetValue("enableMil130FormatCheck", typeof(bool));

				// This is null in data saved before report settings existed, and Validate then
				// rebuilds it from the print flags.
				try { PDF_report_settings = (ReportSettings)info.GetValue("PDF_report_settings", typeof(ReportSettings)); }
				catch (SerializationException) { PDF_report_settings = null; }

				// printCwsYield is written among these flags but read below in its own try, so
				// data without it still gets through the required list.
				printSrp = (bool)info.GetValue("printSrp", typeof(bool));
				printGrid = (bool)info.GetValue("printGrid", typeof(bool));
				printAve = (bool)info.GetValue("printAve", typeof(bool));
				printCws = (bool)info.GetValue("printCws", typeof(bool));
				printTrad = (bool)info.GetValue("printTrad", typeof(bool));
				printSec = (bool)info.GetValue("printSec", typeof(bool));
				printBars = (bool)info.GetValue("printBars", typeof(bool));
				printAim = (bool)info.GetValue("printAim", typeof(bool));
				printAs9132 = (bool)info.GetValue("printAs9132", typeof(bool));
                printMil130Grade = (bool)info.GetValue("printMil130Grade", typeof(bool));
				printIsoAs = (bool)info.GetValue("printIsoAs", typeof(bool));
				printIsoAim = (bool)info.GetValue("printIsoAim", typeof(bool));
				printValueGrid = (bool)info.GetValue("printValueGrid", typeof(bool));
				printAscii = (bool)info.GetValue("printAscii", typeof(bool));

				suppressISO15415onFail = (bool)info.GetValue("suppressISO15415onFail", typeof(bool));
				suppressISO16022onFail = (bool)info.GetValue("suppressISO16022onFail", typeof(bool));
				suppressDPMonFail = (bool)info.GetValue("suppressDPMonFail", typeof(bool));
                suppressAS9132onFail = (bool)info.GetValue("suppressAS9132onFail", typeof(bool));
                passGrade = (string)info.GetValue("passGrade", typeof(string));
				txtInclNd = (string)info.GetValue("txtInclNd", typeof(string));
				txtLedMode = (string)info.GetValue("txtLedMode", typeof(string));
				txtImgAper = (string)info.GetValue("txtImgAper", typeof(string));
				// contextType is the last required key. The optional reads after it run only when
				// every required key above was found.
				contextType = (int)info.GetValue("contextType", typeof(int));

				// Each optional key has its own try, so its absence sets a default and the next
				// read still runs. A key added to GetObjectData belongs here, because putting it
				// in the required list would make older data stop at it.
				try { msiMode = (SByte)info.GetValue("msiMode", typeof(SByte)); }
				catch (SerializationException) { msiMode = (SByte)MSI_Mode.Msi_autoDetect; }
				
				// verifyPn and verifyMSI are written with the other verify flags but read here as
				// optional, defaulting to false when older data lacks them.
				try { verifyPn = (bool)info.GetValue("verifyPn", typeof(bool)); }
				catch (SerializationException) { verifyPn = false; }
				
				try { verifyMSI = (bool)info.GetValue("verifyMSI", typeof(bool)); }
				catch (SerializationException) { verifyMSI = false;}
				
				try { printCwsYield = (bool)info.GetValue("printCwsYield", typeof(bool)); }
				catch (SerializationException) { printCwsYield = false;}

				// Older data without apertures gets the four unset entries (-1) that the
				// constructor uses.
				try { apertureArray = (Int16[])info.GetValue("apertureArray", typeof(Int16[])); }
				catch (SerializationException) 
				{
					apertureArray = new Int16[4];
					apertureArray[0] = -1;
					apertureArray[1] = -1;
					apertureArray[2] = -1;
					apertureArray[3] = -1;
				}

				try { ladderOrientation = (bool)info.GetValue("ladderOrientation", typeof(bool)); }
				catch (SerializationException) { ladderOrientation = false;}

                try { LegacyRSSLguardBarChecking = (bool)info.GetValue("LegacyRSSLguardBarChecking", typeof(bool)); }
                catch (SerializationException) { LegacyRSSLguardBarChecking = false; }

                // The default None matches both the constructor and the reset in Validate's matrix
                // branch.
                try { lastMilSpec = (MilStandardSpec)info.GetValue("lastMilSpec", typeof(MilStandardSpec)); }
                catch (SerializationException) { lastMilSpec = MilStandardSpec.None; }

                try { enableISO15434 = (bool)info.GetValue("enableISO15434", typeof(bool)); }
                catch (SerializationException) { enableISO15434 = false; }

                try { iso15434Auto = (bool)info.GetValue("iso15434Auto", typeof(bool)); }
                catch (SerializationException) { iso15434Auto = false; }

                try { iso15434Always = (bool)info.GetValue("iso15434Always", typeof(bool)); }
                catch (SerializationException) { iso15434Always = false; }

                try { unicodeData = (bool)info.GetValue("unicodeData", typeof(bool)); }
                catch(SerializationException) {   unicodeData = false; }

                // This is the last optional key. The outer catch that follows swallows a
                // SerializationException from any required key, so a partial load returns normally
                // and leaves the unread fields at CLR defaults.
                try { printEncodationTable = (bool)info.GetValue("printEncodationTable", typeof(bool)); }
                catch(SerializationException) {   printEncodationTable = false; }

            }
			catch (SerializationException){}
		}

        #endregion
    }
}
