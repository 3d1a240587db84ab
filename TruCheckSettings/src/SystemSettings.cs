/*
 * Holds the program's persistent settings: scanner and calibration numbers, report output choices,
 * access restrictions and symbology verification options. The symbology and report-detail options
 * live in two ContextSettings slots, one for linear (1D) work and one for 2D work. Every
 * per-context property reads and writes the slot chosen by activeContext, so code that targets a
 * particular slot switches activeContext first and restores it afterwards, as the constructor,
 * both CopyFrom overloads and SetFromFile do. Values arrive by binary serialization (GetObjectData
 * and the matching constructor), from an XML file applied by property name through reflection, or
 * by copying another instance. Validate replaces null or out-of-range values with fallbacks;
 * nothing in this class calls it, so callers run it after loading.
 */
using System.Xml;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System;
using System.Globalization;

namespace TruCheckUSB
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter does not copy fields by itself.
    /// GetObjectData decides what is written and the (SerializationInfo, StreamingContext)
    /// constructor decides what is read back. A new field therefore persists only if it is added to
    /// both methods under the same entry name.
    /// </summary>
    [Serializable()]

    public class SystemSettings : ISerializable
    {
        /// <summary>
        /// Its members are numbered 0 to 3, four values in all. CopyFrom copies exactly four
        /// entries of each context's symbologyAperture array, so the aperture array must hold at
        /// least four elements.
        /// </summary>
        public enum ApertureType {

            DMX = 0,
            QR = 1,
            Aztec = 2,
            MaxiCode = 3

        } ;

        /// <summary>
        /// The numeric values are used directly as indexes into _csArray, so Context1D selects slot
        /// 0 and Context2D selects slot 1. The constructor sizes the array to 2 and CopyFrom loops
        /// i from 0 to 1. A third member would therefore need changes in all of those places.
        /// </summary>
        public enum ContextType {

            Context1D = 0,
            Context2D = 1

        } ;

        /// <summary>
        /// FlipXY's value 3 is FlipY (1) and FlipX (2) combined bitwise, although the enum is not
        /// marked Flags. SetFromFile accepts either the member name or its number, so "FlipXY" and
        /// "3" set the same value.
        /// </summary>
        public enum ImageRotations {

            None = 0,
            FlipY = 1,
            FlipX = 2,
            FlipXY = 3

        } ;


        /// <summary>
        /// Members without an explicit value continue counting from the previous one. LaserMarker
        /// is 9, so unidirectional is 10, multidirectional 11, DiamondTel 12, TriplePass 13,
        /// diamond_robot 14 and diamond_robot_reverse 15. Values 3, 4 and 6 have no name. Inserting
        /// a member before the implicit ones would renumber them and change what previously stored
        /// numbers mean.
        /// </summary>
        public enum LaserSimulations {



            None = 0,
            Paper = 1,
            Foil1 = 2,
            Foil2 = 5,
            Ptp1 = 7,
            Ptp2 = 8,
            LaserMarker = 9,
            unidirectional,
            multidirectional,
            DiamondTel,
            TriplePass,
            diamond_robot,
            diamond_robot_reverse
        } ;



        /// <summary>
        /// Slot 0 holds the 1D context and slot 1 the 2D context. Every per-context property and
        /// the activeContext setter dereference _csArray[(int)_activeContext]. The array and both
        /// slots must therefore exist before any of them is touched, which is why the constructors
        /// create them first.
        /// </summary>
        private ContextSettings[] _csArray;
        /// <summary>
        /// The public uccMode property reads and writes the active ContextSettings, not this field.
        /// This field is only carried through GetObjectData and the deserializing constructor.
        /// </summary>
        private int _uccMode;
        private bool _enableNegative;
        private bool _enableAutoPrint;
        private bool _enableAutoPrintStrip;
        private bool _enableAutoSummaryPrint;
        /// <summary>
        /// The value is a signed byte. Validate keeps only 0, 1 or 2 and turns anything else, such
        /// as -1 or 3, back into 0.
        /// </summary>
        private sbyte _newNegativeEnable;
        private bool _saveReport;
        private bool _saveSummaryReport;
        private bool _outputPDF;
        private bool _outputHTML;
        private bool _outputTXT;
        private bool _outputCSV;
        private bool _outputWDO;
        private bool _metricSystem;
        private bool _pdfBatchMode;
        private bool _pdfAppendMode;
        private bool _pdfSummaryAppendMode;
        private bool _outputTenScansToExcel;
        private string _reportPath;
        private string _reportSummaryPath;
        private string _reportFileToAppend;
        private string _reportSummaryFileToAppend;
        /// <summary>
        /// The parameterless constructor starts with an empty list. A serialized stream without
        /// this entry leaves it null. CopyFrom assigns the other instance's list reference, so
        /// after a copy both objects share one list and edits through either one show in both.
        /// </summary>
        private List<string> _fileNameComponents;
        private bool _restrictSettings;
        private bool _restrictCalibration;
        /// <summary>
        /// Validate and the deserializing constructor put the same fixed default back when this is
        /// null or missing from the stream. For userPass, a null value becomes an empty string
        /// instead.
        /// </summary>
        private string _advPass;
        private string _userPass;
        private string _currUserName;
        /// <summary>
        /// The parameterless constructor does not set these three, so they start at 0 there. A
        /// serialized stream that lacks the entries gives 5, 200 and 0 respectively.
        /// </summary>
        private int _v0;
        private int _v1;
        private int _subV0;
        private int _midZone;

        /// <summary>
        /// The parameterless constructor leaves both at 0. A stream without the entries gives 85
        /// for _whiteRef and 5 for _blackRef. Validate does not check either one.
        /// </summary>
        private int _whiteRef;
        private int _blackRef;
        private int _pixelMil;
        /// <summary>
        /// Validate keeps a spot size of 3, 5, 6, 10 or 20, or any value whose low seven bits equal
        /// _laserSpotWidth. Every other value is replaced by 6.
        /// </summary>
        private int _spotSize;
        private int _laserSpotWidth;
        private int _scanCount;
        private int _milFactor;
        private int _magFactor;
        private int _wavelength;
        private int _lmagFactor;
        private int _forwardSos;
        private int _revMilFactor;
        private int _revMagFactor;
        private int _revLmagFactor;
        private int _forwardSosLen;
        private int _reverseSosLen;
        /// <summary>
        /// Validate raises negative values to 0. Both constructors start it at 0.
        /// </summary>
        private int _remindToCal;
        private int _remoteHeight;
        private int _forwardCenter;
        private int _reverseCenter;
        private int _pointerRow;
        private int _pointerCol;
        private int _printerType;
        /// <summary>
        /// The parameterless constructor sets _spin to false, while a stream missing the entry
        /// gives true. Both fallbacks set _left to false.
        /// </summary>
        private bool _spin;
        private bool _left;
        private bool _isTruMaster;
        private bool _scanOnHotkey;
        private bool _drawSquareImage;
        private bool _use_mod_centers;
        private bool _suppressFocusWarning;
        private bool _mirrorMode;
        private bool _useContinuousGrade;
        private bool _useAdvancedCorrection;
        private bool _use_flatness_correction;
        private bool _allow_emulated_aperture;
        private bool _allowLaserEmulation;

        /// <summary>
        /// The parameterless constructor sets beginPos to 0.0 and scanLength to 1.0, and leaves the
        /// three cutout values at -1.0. A stream without cutout entries gives 2.5 for width, 2.125
        /// for height and 0.5 for offset. Validate does not range-check any of these doubles.
        /// </summary>
        private double _beginPos;
        private double _scanLength;
        private double _laserOffset;
        private double _cutoutWidth;
        private double _cutoutHeight;
        private double _cutoutOffset;
        private double _digitalGain;

        /// <summary>
        /// The parameterless constructor and Validate create four zeroed entries. The deserializing
        /// constructor accepts the stored array either as int[] or as short[], widening the short
        /// form element by element.
        /// </summary>
        private int[] _potSettings;

        private string _excelFile;
        private string _lastCalDate;
        private string _boardSerial;

        /// <summary>
        /// Validate accepts only integer values 0 through 9 and resets anything else to
        /// SelectedLighting.Q45.
        /// </summary>
        private SelectedLighting _lastSelectedLights;
        /// <summary>
        /// This holds the lastMilSpec of whichever context is active. The activeContext setter
        /// saves it into the outgoing slot and loads the incoming slot's value, so it behaves as a
        /// per-context value even though it is a single field here.
        /// </summary>
        private MilStandardSpec _lastMilSpec;
        /// <summary>
        /// The field defaults to Context1D (0), both as an enum default and as the deserialization
        /// fallback, so the first activeContext switch in the parameterless constructor saves into
        /// slot 0.
        /// </summary>
        private ContextType _activeContext;

        private ImageRotations _imageRotation;

        private bool _disableFlippingForResults;

        //used for laser simulation
        private LaserSimulations _laserSimulation;

        /// <summary>
        /// Validate remaps only -1 to 0. Any other value, including other negatives, is kept as it
        /// is.
        /// </summary>
        private int _qrReducedQZMode;
        private int _dataMatrixStabilityMode;

        private bool _enableECCfailGrid;
        private bool _useWindowsUserName;

        /// <summary>
        /// Both the parameterless constructor and the deserialization fallback use 3. Validate does
        /// not check it.
        /// </summary>
        private short _currentMode;

        /// <summary>
        /// Validate resets this to 0 only when none of bits 1, 2, 4 and 8 is set. For example, 16
        /// becomes 0, but 17 is kept as 17 because bit 1 is set.
        /// </summary>
        private int _symbolOrientation;
        private int _symbolRows;
        private int _symbolCols;

        private double _symbolXdim;

        private bool _enable2DQuickDec;
        private bool _restrictToolbar;
        /// <summary>
        /// Validate keeps values from 0.01 to 250 inclusive. Anything below or above that range, 0
        /// included, ends up as 0.
        /// </summary>
        private float _focusSpotShutter;
        /// <summary>
        /// This field has an inline initializer, and the constructor assigns false again later.
        /// </summary>
        private bool _restrictUserJobInfo = false;

        //Symbol Quality guideline version settings:

        private int _dpmVersion;
        /// <summary>
        /// The parameterless constructor sets 2006 and 2016 for these two. A stream without the
        /// entries gives 2011 and 2024, while _dpmVersion gets 2020 on both paths.
        /// </summary>
        private int _iso15415Version;
        private int _iso15416Version;



        /// <summary>
        /// The properties from here through focusSpotShutter wrap fields of this object and are
        /// shared by both contexts. SetFromFile finds properties through Type.GetProperty with the
        /// exact, case-sensitive name from the XML. Renaming one of these properties stops existing
        /// files from setting it and makes SetFromFile throw on that entry.
        /// </summary>
        public int v0 { get { return _v0; } set { _v0 = value; } }

        public int v1 { get { return _v1; } set { _v1 = value; } }

        public int subV0 { get { return _subV0; } set { _subV0 = value; } }

        public int whiteRef { get { return _whiteRef; } set { _whiteRef = value; } }

        public int blackRef { get { return _blackRef; } set { _blackRef = value; } }

        public int pixelMil { get { return _pixelMil; } set { _pixelMil = value; } }


        /// <summary>
        /// Validate treats 0 as unset and replaces it with 10. Negative counts pass through
        /// unchanged.
        /// </summary>
        public int scanCount { get { return _scanCount; } set { _scanCount = value; } }

        public int forwardSos { get { return _forwardSos; } set { _forwardSos = value; } }

        /// <summary>
        /// Validate replaces 0 with 893, the same value the parameterless constructor and the
        /// deserialization fallback use. Negative values are not changed.
        /// </summary>
        public int milFactor { get { return _milFactor; } set { _milFactor = value; } }

        public int magFactor { get { return _magFactor; } set { _magFactor = value; } }

        public int lmagFactor { get { return _lmagFactor; } set { _lmagFactor = value; } }

        public int revMilFactor { get { return _revMilFactor; } set { _revMilFactor = value; } }

        public int revMagFactor { get { return _revMagFactor; } set { _revMagFactor = value; } }

        public int revLmagFactor { get { return _revLmagFactor; } set { _revLmagFactor = value; } }

        public int forwardSosLen { get { return _forwardSosLen; } set { _forwardSosLen = value; } }

        public int reverseSosLen { get { return _reverseSosLen; } set { _reverseSosLen = value; } }

        public int remindToCal { get { return _remindToCal; } set { _remindToCal = value; } }

        /// <summary>
        /// Validate replaces any value below 1 with 200.
        /// </summary>
        public int midZone { get { return _midZone; } set { _midZone = value; } }

        public int spotSize { get { return _spotSize; } set { _spotSize = value; } }

        /// <summary>
        /// Validate checks spotSize against this value before clamping this value to 0..20. So the
        /// spotSize test uses the width as it was loaded, not the clamped width.
        /// </summary>
        public int laserSpotWidth { get { return _laserSpotWidth; } set { _laserSpotWidth = value; } }

        /// <summary>
        /// The parameterless constructor stores -1, and Validate turns every negative into 660. So
        /// a fresh object run through Validate ends with 660, the same value a stream without the
        /// entry gives.
        /// </summary>
        public int wavelength { get { return _wavelength; } set { _wavelength = value; } }

        public int remoteHeight { get { return _remoteHeight; } set { _remoteHeight = value; } }

        /// <summary>
        /// Validate replaces negative centers with 4000. It raises negative pointer coordinates
        /// (pointerRow, pointerCol) only to 0, not to the 800 and 600 the constructors use.
        /// </summary>
        public int forwardCenter { get { return _forwardCenter; } set { _forwardCenter = value; } }

        public int reverseCenter { get { return _reverseCenter; } set { _reverseCenter = value; } }

        public int pointerRow { get { return _pointerRow; } set { _pointerRow = value; } }

        public int pointerCol { get { return _pointerCol; } set { _pointerCol = value; } }




        public bool suppressFocusWarning { get { return _suppressFocusWarning; } set { _suppressFocusWarning = value; } }

        public bool mirrorMode { get { return _mirrorMode; } set { _mirrorMode = value; } }

        public bool useContinuousGrade { get { return _useContinuousGrade; } set { _useContinuousGrade = value; } }


        /// <summary>
        /// Validate keeps 0, 1 or 2 and turns anything else into 0.
        /// </summary>
        public int printerType { get { return _printerType; } set { _printerType = value; } }

        public bool scanOnHotkey { get { return _scanOnHotkey; } set { _scanOnHotkey = value; } }

        public bool isTruMaster { get { return _isTruMaster; } set { _isTruMaster = value; } }

        public bool enableNegative { get { return _enableNegative; } set { _enableNegative = value; } }

        /// <summary>
        /// Because this is an sbyte, SetFromFile parses it with Convert.ToSByte. A file value
        /// outside -128..127, such as 200, raises an OverflowException.
        /// </summary>
        public sbyte newNegativeEnable { get { return _newNegativeEnable; } set { _newNegativeEnable = value; } }



        public bool enableAutoPrint { get { return _enableAutoPrint; } set { _enableAutoPrint = value; } }

        public bool enableAutoSummaryPrint { get { return _enableAutoSummaryPrint; } set { _enableAutoSummaryPrint = value; } }
        
        public bool enableAutoPrintStrip { get { return _enableAutoPrintStrip; } set { _enableAutoPrintStrip = value; } }

        public bool saveReport { get { return _saveReport; } set { _saveReport = value; } }

        public bool saveSummaryReport { get { return _saveSummaryReport; } set { _saveSummaryReport = value; } }

        public bool outputPDF { get { return _outputPDF; } set { _outputPDF = value; } }

        public bool outputHTML { get { return _outputHTML; } set { _outputHTML = value; } }

        public bool outputTXT { get { return _outputTXT; } set { _outputTXT = value; } }

        public bool outputCSV { get { return _outputCSV; } set { _outputCSV = value; } }

        public bool outputWDO { get { return _outputWDO; } set { _outputWDO = value; } }

        public bool metricSystem { get { return _metricSystem; } set { _metricSystem = value; } }

        public bool pdfBatchMode { get { return _pdfBatchMode; } set { _pdfBatchMode = value; } }

        public bool pdfAppendMode { get { return _pdfAppendMode; } set { _pdfAppendMode = value; } }

        public bool outputTenScansToExcel { get { return _outputTenScansToExcel; } set { _outputTenScansToExcel = value; } }

        public bool pdfSummaryAppendMode { get { return _pdfSummaryAppendMode; } set { _pdfSummaryAppendMode = value; } }

        public bool restrictSettings { get { return _restrictSettings; } set { _restrictSettings = value; } }

        public bool restrictCalibration { get { return _restrictCalibration; } set { _restrictCalibration = value; } }

        public bool restrictToolbar { get { return _restrictToolbar; } set { _restrictToolbar = value; } }

        public bool restrictUserJobInfo { get { return _restrictUserJobInfo; } set { _restrictUserJobInfo = value; } }

        public bool drawSquareImage { get { return _drawSquareImage; } set { _drawSquareImage = value; } }

        public bool useAdvancedCorrection { get { return _useAdvancedCorrection; } set { _useAdvancedCorrection = value; } }

        /// <summary>
        /// SetFromFile parses doubles with the invariant culture, so files must use a dot as the
        /// decimal separator. "0.5" works on any machine, but "0,5" does not parse.
        /// </summary>
        public double beginPos { get { return _beginPos; } set { _beginPos = value; } }

        public double scanLength { get { return _scanLength; } set { _scanLength = value; } }

        public double laserOffset { get { return _laserOffset; } set { _laserOffset = value; } }

        public double cutoutWidth { get { return _cutoutWidth; } set { _cutoutWidth = value; } }

        public double cutoutHeight { get { return _cutoutHeight; } set { _cutoutHeight = value; } }

        public double cutoutOffset { get { return _cutoutOffset; } set { _cutoutOffset = value; } }

        public double digitalGain { get { return _digitalGain; } set { _digitalGain = value; } }




        /// <summary>
        /// The parameterless constructor stores the placeholder "Not Set". Validate only turns null
        /// paths into an empty string, so the placeholder stays until something else replaces it.
        /// </summary>
        public string reportPath { get { return _reportPath; } set { _reportPath = value; } }

        public string reportSummaryPath { get { return _reportSummaryPath; } set { _reportSummaryPath = value; } }

        public string reportFileToAppend { get { return _reportFileToAppend; } set { _reportFileToAppend = value; } }

        public string reportSummaryFileToAppend { get { return _reportSummaryFileToAppend; } set { _reportSummaryFileToAppend = value; } }


        /// <summary>
        /// SetFromFile has no branch for List&lt;string&gt;, so an XML entry naming this property
        /// is found but leaves the list unchanged.
        /// </summary>
        public List<string> fileNameComponents { get { return _fileNameComponents; } set { _fileNameComponents = value; } }

        public string advPass { get { return _advPass; } set { _advPass = value; } }

        public string userPass { get { return _userPass; } set { _userPass = value; } }

        public string currUserName { get { return _currUserName; } set { _currUserName = value; } }


        public string excelFile { get { return _excelFile; } set { _excelFile = value; } }

        public string lastCalDate { get { return _lastCalDate; } set { _lastCalDate = value; } }

        public string boardSerial { get { return _boardSerial; } set { _boardSerial = value; } }

        /// <summary>
        /// The setter saves the current lastMilSpec into the slot being left, switches, and then
        /// loads lastMilSpec from the new slot. For example, with 1D active and lastMilSpec = A,
        /// setting Context2D stores A in slot 0 and makes lastMilSpec whatever slot 1 last held.
        /// </summary>
        public ContextType activeContext
        {
            get { return _activeContext; }
            set
            {
                // This step writes to the slot of the context being left, so it must run before
                // _activeContext changes. Reversing the order would overwrite the new slot's saved
                // value with the old context's value.
                _csArray[(int)_activeContext].lastMilSpec = lastMilSpec;
                _activeContext = value;
                // Only lastMilSpec is swapped here. All other per-context values need no swap
                // because their properties already read the slot directly.
                lastMilSpec = _csArray[(int)_activeContext].lastMilSpec;
            }
        }

        /// <summary>
        /// SetFromFile sets this through Enum.Parse, so the XML may give either the name or the
        /// number.
        /// </summary>
        public ImageRotations ImageRotation
        {
            get { return _imageRotation; }
            set { _imageRotation = value; }
        }

        public bool disableFlippingForResults
        {
            get { return _disableFlippingForResults; }
            set { _disableFlippingForResults = value; }
        }

        public LaserSimulations LaserSimulation
        {
            get { return _laserSimulation; }
            set { _laserSimulation = value; }
        }

        /// <summary>
        /// SetFromFile has no branch for int[], so potSettings cannot be set from an XML file.
        /// </summary>
        public int[] potSettings { get { return _potSettings; } set { _potSettings = value; } }

        public SelectedLighting lastSelectedLights { get { return _lastSelectedLights; } set { _lastSelectedLights = value; } }

        /// <summary>
        /// Assigning this changes only the working copy. The value reaches the active context's
        /// slot only when activeContext is next assigned.
        /// </summary>
        public MilStandardSpec lastMilSpec { get { return _lastMilSpec; } set { _lastMilSpec = value; } }


        public bool use_mod_centers { get { return _use_mod_centers; } set { _use_mod_centers = value; } }


        public bool use_flatness_correction { get { return _use_flatness_correction; } set { _use_flatness_correction = value; } }

        public bool spin { get { return _spin; } set { _spin = value; } }

        public bool left { get { return _left; } set { _left = value; } }

        public bool allow_emulated_aperture { get { return _allow_emulated_aperture; } set { _allow_emulated_aperture = value; } }

        public bool allowLaserEmulation { get { return _allowLaserEmulation; } set { _allowLaserEmulation = value; } }

        public int qrReducedQZMode { get { return _qrReducedQZMode; } set { _qrReducedQZMode = value; } }

        public int dataMatrixStabilityMode { get { return _dataMatrixStabilityMode; } set { _dataMatrixStabilityMode = value; } }

        public bool enableECCfailGrid { get { return _enableECCfailGrid; } set { _enableECCfailGrid = value; } }

        public bool useWindowsUserName { get { return _useWindowsUserName; } set { _useWindowsUserName = value; } }

        /// <summary>
        /// SetFromFile parses this short with Convert.ToInt16, so values outside -32768..32767
        /// raise an OverflowException.
        /// </summary>
        public short currentMode { get { return _currentMode; } set { _currentMode = value; } }

        public int symbolOrientation { get { return _symbolOrientation; } set { _symbolOrientation = value; } }

        public int symbolRows { get { return _symbolRows; } set { _symbolRows = value; } }

        public int symbolCols { get { return _symbolCols; } set { _symbolCols = value; } }

        /// <summary>
        /// Validate replaces a negative X dimension with 0.0. symbolRows and symbolCols likewise go
        /// from negative to 0.
        /// </summary>
        public double symbolXdim { get { return _symbolXdim; } set { _symbolXdim = value; } }

        public bool enable2DQuickDec { get { return _enable2DQuickDec; } set { _enable2DQuickDec = value; } }

        /// <summary>
        /// SetFromFile has no float branch, so an XML entry for focusSpotShutter is found and
        /// silently left unapplied.
        /// </summary>
        public float focusSpotShutter { get { return _focusSpotShutter; } set { _focusSpotShutter = value; } }










        //The following definitions expose parameters that are kept separately for each context:

        public bool verifyDmx
        {
            // Like every property in this section, this indexes _csArray with the current
            // activeContext. The same call can return different values before and after a context
            // switch, and writing it while the wrong context is active changes the other slot's
            // setting.
            get { return _csArray[(int)_activeContext].verifyDmx; }
            set { _csArray[(int)_activeContext].verifyDmx = value; }
        }

        public bool verifyQr
        {
            get { return _csArray[(int)_activeContext].verifyQr; }
            set { _csArray[(int)_activeContext].verifyQr = value; }
        }

        public bool verifyAztec
        {
            get { return _csArray[(int)_activeContext].verifyAztec; }
            set { _csArray[(int)_activeContext].verifyAztec = value; }
        }

        public bool verifyMaxi     //synonymous with MaxiCode
        {
            get { return _csArray[(int)_activeContext].verifyMaxi; }
            set { _csArray[(int)_activeContext].verifyMaxi = value; }
        }

        public bool verifyPn
        {
            get { return _csArray[(int)_activeContext].verifyPn; }
            set { _csArray[(int)_activeContext].verifyPn = value; }
        }

        public bool verifyPharma
        {
            get { return _csArray[(int)_activeContext].verifyPharma; }
            set { _csArray[(int)_activeContext].verifyPharma = value; }
        }

        public bool verifyMSI
        {
            get { return _csArray[(int)_activeContext].verifyMSI; }
            set { _csArray[(int)_activeContext].verifyMSI = value; }
        }

        public bool verifyPdf
        {
            get { return _csArray[(int)_activeContext].verifyPdf; }
            set { _csArray[(int)_activeContext].verifyPdf = value; }
        }

        public bool verifyRss
        {
            get { return _csArray[(int)_activeContext].verifyRss; }
            set { _csArray[(int)_activeContext].verifyRss = value; }
        }

        public bool verifyUpdf
        {
            get { return _csArray[(int)_activeContext].verifyUpdf; }
            set { _csArray[(int)_activeContext].verifyUpdf = value; }
        }

        public bool verifyUpcSup
        {
            get { return _csArray[(int)_activeContext].verifyUpcSup; }
            set { _csArray[(int)_activeContext].verifyUpcSup = value; }
        }

        public sbyte selectUpcSup
        {
            // Together with selectI25ITF14, msiMode and rssNameSelect, this is a signed byte per
            // context. SetFromFile parses these with Convert.ToSByte.
            get { return _csArray[(int)_activeContext].selectUpcSup; }
            set { _csArray[(int)_activeContext].selectUpcSup = value; }
        }


        public short[] symbologyAperture
        {
            // The getter returns the active context's own array, so callers and CopyFrom modify
            // entries in place. With no setter, SetFromFile writes it element by element using the
            // short[] branch and an index attribute.
            get { return _csArray[(int)_activeContext].apertureArray; }
        }

        public bool checkHIBC
        {
            get { return _csArray[(int)_activeContext].checkHIBC; }
            set { _csArray[(int)_activeContext].checkHIBC = value; }
        }

        public bool enableISO15434
        {
            get { return _csArray[(int)_activeContext].enableISO15434; }
            set { _csArray[(int)_activeContext].enableISO15434 = value; }
        }

        public bool iso15434Auto
        {
            get { return _csArray[(int)_activeContext].iso15434Auto; }
            set { _csArray[(int)_activeContext].iso15434Auto = value; }
        }

        public bool iso15434Always
        {
            get { return _csArray[(int)_activeContext].iso15434Always; }
            set { _csArray[(int)_activeContext].iso15434Always = value; }
        }

        public sbyte selectI25ITF14
        {
            get { return _csArray[(int)_activeContext].selectI25ITF14; }
            set { _csArray[(int)_activeContext].selectI25ITF14 = value; }
        }

        public sbyte msiMode
        {
            get { return _csArray[(int)_activeContext].msiMode; }
            set { _csArray[(int)_activeContext].msiMode = value; }
        }

        public sbyte rssNameSelect
        {
            get { return _csArray[(int)_activeContext].rssNameSelect; }
            set { _csArray[(int)_activeContext].rssNameSelect = value; }
        }

        public int stickMax
        {
            get { return _csArray[(int)_activeContext].stickMax; }
            set { _csArray[(int)_activeContext].stickMax = value; }
        }

        public int stickMin
        {
            get { return _csArray[(int)_activeContext].stickMin; }
            set { _csArray[(int)_activeContext].stickMin = value; }
        }

        public int xDimMax
        {
            get { return _csArray[(int)_activeContext].xDimMax; }
            set { _csArray[(int)_activeContext].xDimMax = value; }
        }

        public int xDimMin
        {
            get { return _csArray[(int)_activeContext].xDimMin; }
            set { _csArray[(int)_activeContext].xDimMin = value; }
        }

        public bool enableI25
        {
            get { return _csArray[(int)_activeContext].enableI25; }
            set { _csArray[(int)_activeContext].enableI25 = value; }
        }

        public bool enableDotPeen
        {
            get { return _csArray[(int)_activeContext].enableDotPeen; }
            set { _csArray[(int)_activeContext].enableDotPeen = value; }
        }


        /// <summary>
        /// Unlike the properties around them, these three version numbers are plain fields of this
        /// object and are shared by both contexts.
        /// </summary>
        public int dpmVersion { get { return _dpmVersion; } set { _dpmVersion = value; } }

        public int iso15415Version { get { return _iso15415Version; } set { _iso15415Version = value; } }

        public int iso15416Version { get { return _iso15416Version; } set { _iso15416Version = value; } }


        public bool enableDpmGrade
        {
            get { return _csArray[(int)_activeContext].enableDpmGrade; }
            set { _csArray[(int)_activeContext].enableDpmGrade = value; }
        }

        public bool enableAvgAngles
        {
            get { return _csArray[(int)_activeContext].enableAvgAngles; }
            set { _csArray[(int)_activeContext].enableAvgAngles = value; }
        }

        public int startAngle
        {
            get { return _csArray[(int)_activeContext].startAngle; }
            set { _csArray[(int)_activeContext].startAngle = value; }
        }

        /// <summary>
        /// This per-context value is what Validate checks against the four UccMode members it
        /// accepts, and it checks only the context active at that moment.
        /// </summary>
        public int uccMode
        {
            get { return _csArray[(int)_activeContext].uccMode; }
            set { _csArray[(int)_activeContext].uccMode = value; }
        }

        public bool enableMil130FormatCheck
        {
            get { return _csArray[(int)_activeContext].enableMil130FormatCheck; }
            set { _csArray[(int)_activeContext].enableMil130FormatCheck = value; }
        }

        public bool enableInvertImage
        {
            get { return _csArray[(int)_activeContext].enableInvertImage; }
            set { _csArray[(int)_activeContext].enableInvertImage = value; }
        }

        public bool linearAutoDetect
        {
            get { return _csArray[(int)_activeContext].linearAutoDetect; }
            set { _csArray[(int)_activeContext].linearAutoDetect = value; }
        }

        public bool ladderOrientation
        {
            get { return _csArray[(int)_activeContext].ladderOrientation; }
            set { _csArray[(int)_activeContext].ladderOrientation = value; }
        }

        public bool LegacyRSSLguardBarChecking
        {
            get { return _csArray[(int)_activeContext].LegacyRSSLguardBarChecking; }
            set { _csArray[(int)_activeContext].LegacyRSSLguardBarChecking = value; }
        }

        public bool printISOdetails
        {
            // These detail flags exist only inside the context's PDF_report_settings object, so
            // the getter and setter touch that object alone.
            get { return _csArray[(int)_activeContext].PDF_report_settings.printISOdetails; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printISOdetails = value; }
        }

        public bool printDPMdetails
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printDPMdetails; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printDPMdetails = value; }
        }

        public bool printAIMdetails
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printAIMdetails; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printAIMdetails = value; }
        }

        public bool printAS9132details
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printAS9132details; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printAS9132details = value; }
        }

        public bool printAS9132ClockTrackDetails
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printAS9132ClockTrackDetails; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printAS9132ClockTrackDetails = value; }
        }

        public bool printImage
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printImage; }
            set { _csArray[(int)_activeContext].PDF_report_settings.printImage = value; }
        }

        /// <summary>
        /// The setter writes both the context's own printSrp and the PDF_report_settings copy, but
        /// the getter reads only the PDF_report_settings copy. Writing either underlying member
        /// directly, rather than through this property, can leave the two unequal while this getter
        /// keeps reporting the PDF_report_settings value.
        /// </summary>
        public bool printSrp
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printSRP; }
            set
            {
                _csArray[(int)_activeContext].printSrp = value;
                _csArray[(int)_activeContext].PDF_report_settings.printSRP = value;
            }
        }        

        /// <summary>
        /// This follows the same dual-write pattern as printSrp. The getter reads
        /// PDF_report_settings.printGrid and the setter also updates the context's printGrid.
        /// </summary>
        public bool printGrid
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printGrid; }
            set
            {
                _csArray[(int)_activeContext].printGrid = value;
                _csArray[(int)_activeContext].PDF_report_settings.printGrid = value;
            }
        }

        /// <summary>
        /// This flag exists only on the ContextSettings itself, with no PDF_report_settings
        /// counterpart, so one member is read and written.
        /// </summary>
        public bool printAve
        {
            get { return _csArray[(int)_activeContext].printAve; }
            set { _csArray[(int)_activeContext].printAve = value; }
        }

        public bool suppressISO15415onFail
        {
            get { return _csArray[(int)_activeContext].suppressISO15415onFail; }
            set { _csArray[(int)_activeContext].suppressISO15415onFail = value; }
        }

        public bool suppressISO16022onFail
        {
            get { return _csArray[(int)_activeContext].suppressISO16022onFail; }
            set { _csArray[(int)_activeContext].suppressISO16022onFail = value; }
        }

        public bool suppressDPMonFail
        {
            get { return _csArray[(int)_activeContext].suppressDPMonFail; }
            set { _csArray[(int)_activeContext].suppressDPMonFail = value; }
        }

        public bool suppressAS9132onFail
        {
            get { return _csArray[(int)_activeContext].suppressAS9132onFail; }
            set { _csArray[(int)_activeContext].suppressAS9132onFail = value; }
        }

        /// <summary>
        /// The two stores use different names: the context field is printCws, while the report
        /// setting is printCodeWords. The getter reads printCodeWords.
        /// </summary>
        public bool printCws
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printCodeWords; }
            set
            {
                _csArray[(int)_activeContext].printCws = value;
                _csArray[(int)_activeContext].PDF_report_settings.printCodeWords = value;
            }
        }

        /// <summary>
        /// This maps onto printCodewordYield in PDF_report_settings. The getter returns that copy,
        /// and the setter writes it and the context's printCwsYield together.
        /// </summary>
        public bool printCwsYield
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printCodewordYield; }
            set
            {
                _csArray[(int)_activeContext].printCwsYield = value;
                _csArray[(int)_activeContext].PDF_report_settings.printCodewordYield = value;
            }
        }

        /// <summary>
        /// This maps onto printASCIIValues in PDF_report_settings. The getter returns that copy,
        /// and the setter writes it and the context's printAscii together.
        /// </summary>
        public bool printAscii
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printASCIIValues; }
            set
            {
                _csArray[(int)_activeContext].printAscii = value;
                _csArray[(int)_activeContext].PDF_report_settings.printASCIIValues = value;
            }
        }

        /// <summary>
        /// This maps onto printTradParams in PDF_report_settings. The getter returns that copy, and
        /// the setter writes it and the context's printTrad together.
        /// </summary>
        public bool printTrad
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printTradParams; }
            set
            {
                _csArray[(int)_activeContext].printTrad = value;
                _csArray[(int)_activeContext].PDF_report_settings.printTradParams = value;
            }
        }

        /// <summary>
        /// This maps onto printSec_EccDetails in PDF_report_settings. The getter returns that copy,
        /// and the setter writes it and the context's printSec together.
        /// </summary>
        public bool printSec
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printSec_EccDetails; }
            set
            {
                _csArray[(int)_activeContext].printSec = value;
                _csArray[(int)_activeContext].PDF_report_settings.printSec_EccDetails = value;
            }
        }

        /// <summary>
        /// This maps onto printModulationValues in PDF_report_settings. The getter returns that
        /// copy, and the setter writes it and the context's printBars together.
        /// </summary>
        public bool printBars
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printModulationValues; }
            set
            {
                _csArray[(int)_activeContext].printBars = value;
                _csArray[(int)_activeContext].PDF_report_settings.printModulationValues = value;
            }
        }

        public bool printAim
        {
            get { return _csArray[(int)_activeContext].printAim; }
            set { _csArray[(int)_activeContext].printAim = value; }
        }

        public bool printAs9132
        {
            get { return _csArray[(int)_activeContext].printAs9132; }
            set { _csArray[(int)_activeContext].printAs9132 = value; }
        }

        public bool printMil130Grade
        {
            get { return _csArray[(int)_activeContext].printMil130Grade; }
            set { _csArray[(int)_activeContext].printMil130Grade = value; }
        }

        public bool printIsoAs
        {
            get { return _csArray[(int)_activeContext].printIsoAs; }
            set { _csArray[(int)_activeContext].printIsoAs = value; }
        }

        public bool printIsoAim
        {
            get { return _csArray[(int)_activeContext].printIsoAim; }
            set { _csArray[(int)_activeContext].printIsoAim = value; }
        }

        /// <summary>
        /// Same name in both stores. The getter returns the PDF_report_settings copy, and the
        /// setter updates both.
        /// </summary>
        public bool printValueGrid
        {
            get { return _csArray[(int)_activeContext].PDF_report_settings.printValueGrid; }
            set
            {
                _csArray[(int)_activeContext].printValueGrid = value;
                _csArray[(int)_activeContext].PDF_report_settings.printValueGrid = value;
            }
        }

        



        /// <summary>
        /// Validate maps null and the literal "0" to "Don't Check", but only for the context active
        /// when Validate runs.
        /// </summary>
        public string passGrade
        {
            get { return _csArray[(int)_activeContext].passGrade; }
            set { _csArray[(int)_activeContext].passGrade = value; }
        }

        public string txtInclNd
        {
            get { return _csArray[(int)_activeContext].txtInclNd; }
            set { _csArray[(int)_activeContext].txtInclNd = value; }
        }

        public string txtLedMode
        {
            get { return _csArray[(int)_activeContext].txtLedMode; }
            set { _csArray[(int)_activeContext].txtLedMode = value; }
        }

        /// <summary>
        /// The parameterless constructor gives the 1D context "60" and the 2D context "50". The
        /// value is kept as text, so no numeric range is enforced here.
        /// </summary>
        public string txtImgAper
        {
            get { return _csArray[(int)_activeContext].txtImgAper; }
            set { _csArray[(int)_activeContext].txtImgAper = value; }
        }

        public bool unicodeData
        {
            get { return _csArray[(int)_activeContext].unicodeData; }
            set { _csArray[(int)_activeContext].unicodeData = value; }
        }

        public bool printEncodationTable
        {
            get { return _csArray[(int)_activeContext].printEncodationTable; }
            set { _csArray[(int)_activeContext].printEncodationTable = value; }
        }

        /// <summary>
        /// This is the type SetFromFile searches with GetProperty. Only public properties can be
        /// set from a file; private fields and the public static NFI field cannot.
        /// </summary>
        static Type ReflObject = typeof(SystemSettings);
        /// <summary>
        /// This provides invariant-culture parsing for every numeric and boolean conversion in
        /// SetFromFile, so a file reads the same on machines with any regional setting.
        /// </summary>
        public static NumberFormatInfo NFI = NumberFormatInfo.InvariantInfo;

        /// <summary>
        /// This builds both context slots, applies per-context defaults by switching activeContext
        /// to 1D and then to 2D, and finishes with 2D active. Shared defaults follow. Per-context
        /// assignments made after the switch to 2D affect only the 2D slot.
        /// </summary>
        public SystemSettings()
        {
            // The slots must be allocated before the first activeContext assignment, because the
            // setter indexes into the array on its first line.
            _csArray = new ContextSettings[2];
            _csArray[0] = new ContextSettings();
            _csArray[0].contextType = (int)ContextType.Context1D;
            _csArray[1] = new ContextSettings();
            _csArray[1].contextType = (int)ContextType.Context2D;
            fileNameComponents = new List<string>();
            potSettings = new int[4];
            remindToCal = 0;
            // At this point _activeContext still holds its default, Context1D, so the next
            // assignment saves the default lastMilSpec into slot 0 before it reloads from slot 0.
            ImageRotation = ImageRotations.None;

            // linear context defaults
            activeContext = ContextType.Context1D;
            // These three go to the 1D slot. printAve writes only the ContextSettings member,
            // since it has no report-settings twin.
            verifyRss = true;
            txtImgAper = "60";
            printAve = true;

            // 2D context defaults, left active
            activeContext = ContextType.Context2D;
            // From here on, per-context properties such as enableInvertImage and rssNameSelect
            // land in the 2D slot only. The 1D slot keeps whatever ContextSettings itself defaults
            // to for them.
            currentMode = 3;
            verifyDmx = true;
            txtImgAper = "50";
            printAve = true;

            metricSystem = false;
            scanOnHotkey = false;
            enableNegative = false;
            newNegativeEnable = 0;
            restrictSettings = false;
            restrictUserJobInfo = false;
            enableInvertImage = false;
            restrictCalibration = false;
            useWindowsUserName = false;
            restrictToolbar = false;

            // Default credentials. Validate restores the same advanced default when the value is
            // null, but it turns a null user value into an empty string.
            advPass = "789";
            userPass = "user";
            boardSerial = "";
            lastCalDate = "";
            currUserName = "";
            // These use the "Not Set" text placeholder. boardSerial, lastCalDate and currUserName
            // start empty, and Validate later shows an empty lastCalDate as "Never".
            excelFile = "Not Set";
            reportPath = "Not Set";
            reportSummaryPath = "Not Set";
            reportFileToAppend = "Not Set";
            reportSummaryFileToAppend = "Not Set";

            // cutoutOffset is assigned 0.1 and then -1.0 a few lines below, so the object ends
            // with -1.0. wavelength starts at -1 and becomes 660 once Validate runs.
            beginPos = 0.0;
            scanLength = 1.0;
            cutoutOffset = 0.1;
            cutoutWidth = -1.0;
            cutoutHeight = -1.0;
            cutoutOffset = -1.0;
            midZone = 200;
            spotSize = 6;
            laserSpotWidth = 6;
            scanCount = 10;
            wavelength = -1;
            printerType = 0;
            digitalGain = 1.0;
            forwardCenter = 4000;
            reverseCenter = 4000;
            pointerRow = 800;
            pointerCol = 600;
            suppressFocusWarning = false;
            mirrorMode = false;
            useContinuousGrade = true;
            // pixelMil 200 and milFactor 893 are also the values Validate puts back when either
            // one is 0.
            pixelMil = 200;
            milFactor = 893;
            lastSelectedLights = SelectedLighting.Q45;
            LaserSimulation = LaserSimulations.None;
            use_mod_centers = false;
            use_flatness_correction = false;
            left = false;
            spin = false;
            allow_emulated_aperture = false;
            allowLaserEmulation = false;
            // rssNameSelect goes only to the 2D slot because 2D is active. Validate accepts 0 or 1
            // and otherwise stores 1.
            rssNameSelect = 1;
            qrReducedQZMode = 0;
            dataMatrixStabilityMode = 0;
            enableECCfailGrid = false;
            symbolOrientation = 0;
            symbolRows = 0;
            symbolCols = 0;
            symbolXdim = 0.0;
            enable2DQuickDec = false;
            focusSpotShutter = 0;

            // These are the numbers this constructor gives the three version fields. A
            // deserialized stream missing the entries gets 2020, 2011 and 2024.
            dpmVersion = 2020;
            iso15415Version = 2006;
            iso15416Version = 2016;
        }

        /// <summary>
        /// This normalizes one settings object in place. It fills nulls, resets out-of-range
        /// numbers, rebuilds missing context slots and calls ContextSettings.Validate on both
        /// slots. Checks made through per-context properties (passGrade, uccMode, rssNameSelect)
        /// apply to the active context only; the other slot relies on its own Validate. Running it
        /// twice gives the same result as running it once.
        /// </summary>
        public void Validate()
        {
            // Only exactly 0 counts as missing. A negative milFactor is left as it is.
            if (milFactor == 0)
            {
                milFactor = 893;
            }

            if (advPass == null)
            {
                advPass = "789";
            }

            if (userPass == null)
            {
                userPass = "";
            }

            if (passGrade == null)
            {
                passGrade = "Don't Check";
            }

            // A stored grade of the text "0" means the same as no grade, so both null and "0" end
            // up as "Don't Check".
            if (passGrade == "0")
            {
                passGrade = "Don't Check";
            }



            if (boardSerial == null)
            {
                boardSerial = "";
            }

            // A null or empty calibration date is shown as "Never". Because the deserializing
            // constructor falls back to "", a stream without this entry also ends up as "Never"
            // after Validate.
            if (lastCalDate == null)
            {
                lastCalDate = "Never";
            }
            if (lastCalDate == "")
            {
                lastCalDate = "Never";
            }

            if (currUserName == null)
            {
                currUserName = "";
            }

            // This reallocates the four zeroed entries the constructor normally creates. A
            // non-null array of another length is left alone.
            if (potSettings == null)
            {
                potSettings = new int[4];
            }

            if (scanCount == 0)
            {
                scanCount = 10;
            }

            // uccMode is kept only when it equals one of the four named UccMode members; any other
            // stored number becomes 0. This reads and writes the active context.
            if (uccMode != (int)UccMode.UCC_ECC200 && uccMode != (int)UccMode.UCC_DataMatrix && uccMode != (int)UccMode.UCC_Autodetect && uccMode != (int)UccMode.UCC_FormatCheck)
            {
                uccMode = 0;
            }

            if (newNegativeEnable < 0 || newNegativeEnable > 2)
                newNegativeEnable = 0;
     



            // Null report paths become empty strings, not the "Not Set" placeholder the
            // parameterless constructor uses.
            if (reportPath == null) reportPath = "";
            if (reportSummaryPath == null) reportSummaryPath = "";
            if (reportFileToAppend == null) reportFileToAppend = "";
            if (reportSummaryFileToAppend == null) reportSummaryFileToAppend = "";

            if (rssNameSelect != 0 && rssNameSelect != 1)
            {
                rssNameSelect = 1;
            }

            if (midZone < 1)
            {
                midZone = 200;
            }

            if (pixelMil == 0)
            {
                pixelMil = 200;
            }

            // A value passes when it is one of the listed sizes or when its low seven bits match
            // laserSpotWidth. For example, with laserSpotWidth 6, spotSize 134 (128 + 6) gives 134
            // & 127 = 6 and is kept, while spotSize 7 matches neither test and becomes 6.
            if (spotSize != 3 && spotSize != 5 && spotSize != 6 && spotSize != 10 && spotSize != 20 && (spotSize & 127) != laserSpotWidth)
            {
                spotSize = 6;
            }

            // Widths outside 0..20 become 0. This runs after the spotSize check, so that check
            // compared against the unclamped width.
            if (laserSpotWidth < 0 || laserSpotWidth > 20)
            {
                laserSpotWidth = 0;
            }


            

            // Each of these calibration numbers has its negatives raised to 0; zero and positive
            // values pass unchanged.
            if (magFactor < 0)
            {
                magFactor = 0;
            }

            // A negative wavelength becomes 660. This turns the parameterless constructor's -1
            // into a usable value.
            if (wavelength < 0)
            {
                wavelength = 660;
            }

            if (lmagFactor < 0)
            {
                lmagFactor = 0;
            }

            // Only 0 and 1 are allowed. For example, a stored 2 or -1 becomes 0.
            if (forwardSos != 0 && forwardSos != 1)
            {
                forwardSos = 0;
            }


            if (revMilFactor < 0)
            {
                revMilFactor = 0;
            }

            if (revMagFactor < 0)
            {
                revMagFactor = 0;
            }

            if (revLmagFactor < 0)
            {
                revLmagFactor = 0;
            }

            if (forwardSosLen < 0)
            {
                forwardSosLen = 0;
            }

            if (reverseSosLen < 0)
            {
                reverseSosLen = 0;
            }

            if (remindToCal < 0)
            {
                remindToCal = 0;
            }


            if (remoteHeight < 0)
            {
                remoteHeight = 0;
            }

            // Negative centers revert to 4000, unlike the pointer coordinates below, which are
            // only raised to 0.
            if (forwardCenter < 0)
            {
                forwardCenter = 4000;
            }

            if (reverseCenter < 0)
            {
                reverseCenter = 4000;
            }

            if (pointerRow < 0)
            {
                pointerRow = 0;
            }

            if (pointerCol < 0)
            {
                pointerCol = 0;
            }
            if (printerType != 0 && printerType != 1 && printerType != 2 )
            {
                printerType = 0;
            }


            if (excelFile == null)
            {
                excelFile = "";
            }

            // The range is checked on the underlying integer, so a value cast from any number
            // outside 0..9 is replaced by Q45.
            if ((int)lastSelectedLights < 0 || (int)lastSelectedLights > 9)
            {
                lastSelectedLights = SelectedLighting.Q45;
            }



            // Valid values run from None up to, but not including, LastMilSpecNumber. This checks
            // only the working copy of the active context, not the value saved in the other slot.
            if (lastMilSpec < MilStandardSpec.None || lastMilSpec >= MilStandardSpec.LastMilSpecNumber)
            {
                lastMilSpec = MilStandardSpec.None;
            }

            // Only -1 is remapped to 0. Other values pass through, since no upper or lower bound
            // is applied here.
            if (qrReducedQZMode == -1)
            {
                qrReducedQZMode = 0;
            }

            // Values outside 0..2 become 0.
            if (dataMatrixStabilityMode < 0 || dataMatrixStabilityMode > 2)
            {
                dataMatrixStabilityMode = 0;
            }



            // A null array is replaced by a new one. Its first two slots are then created by the
            // two checks that follow.
            if (_csArray == null)
            {
                _csArray = new ContextSettings[3];
                _csArray[0] = null;
                _csArray[1] = null;
            }

            // A missing slot 0 is rebuilt with 1D defaults. It sets ContextSettings members
            // directly, without switching activeContext.
            if (_csArray[0] == null)
            {
                _csArray[0] = new ContextSettings();
                _csArray[0].contextType = (int)ContextType.Context1D;
                _csArray[0].verifyRss = true;
                _csArray[0].printGrid = true;
                _csArray[0].printTrad = true;
            }

            // A missing slot 1 is rebuilt with 2D defaults, with DataMatrix verification on.
            if (_csArray[1] == null)
            {
                _csArray[1] = new ContextSettings();
                _csArray[1].contextType = (int)ContextType.Context2D;
                _csArray[1].verifyDmx = true;
            }

            // Each context validates its own members. Slot 0 is validated before slot 1, and both
            // must be non-null by now, which the two checks above guarantee.
            _csArray[0].Validate();
            _csArray[1].Validate();



            // The reset applies only when the value has none of the four low bits. For example, 32
            // becomes 0 and 5 stays 5.
            if ((symbolOrientation & 1) != 1 && (symbolOrientation & 2) != 2 && (symbolOrientation & 4) != 4 && (symbolOrientation & 8) != 8)
            {
                symbolOrientation = 0;
            }

            if (symbolRows < 0)
            {
                symbolRows = 0;
            }

            if (symbolCols < 0)
            {
                symbolCols = 0;
            }

            if (symbolXdim < 0)
            {
                symbolXdim = 0.0;
            }

            // For example, 0.005 and 300 both become 0. The value 0 is also below 0.01, so it
            // stays 0.
            if (focusSpotShutter < 0.01f || focusSpotShutter > 250)
            {
                focusSpotShutter = 0;
            }
        }

        /// <summary>
        /// This imports values from OldSystemSettings into a single context. 2D is chosen when the
        /// old settings verified DataMatrix or QR, otherwise 1D, and that context is left active
        /// afterwards. Members the old type lacks (Aztec, Maxi, summary reports and more) keep this
        /// object's current values.
        /// </summary>
        internal void CopyFrom(OldSystemSettings fromSettings)
        {
            if (fromSettings.verifyDmx || fromSettings.verifyQr)
            {
                activeContext = ContextType.Context2D;
            }
            else
            {
                activeContext = ContextType.Context1D;
            }
            // These per-context assignments all go to the context chosen above. The other slot is
            // not touched.
            verifyQr = fromSettings.verifyQr;
            verifyDmx = fromSettings.verifyDmx;
            verifyPdf = fromSettings.verifyPdf;
            verifyRss = fromSettings.verifyRss;
            verifyUpdf = fromSettings.verifyUpdf;
            verifyPharma = fromSettings.verifyPharma;
            verifyUpcSup = fromSettings.verifyUpcSup;
            enableI25 = fromSettings.enableI25;
            enableDotPeen = fromSettings.enableDotPeen;
            enableDpmGrade = fromSettings.enableDpmGrade;
            enableAvgAngles = fromSettings.enableAvgAngles;
            enableMil130FormatCheck = fromSettings.enableMil130FormatCheck;
            // The dual-write print setters update both the context member and the
            // PDF_report_settings copy, so getters reflect the imported value.
            printSrp = fromSettings.printSrp;
            printAve = fromSettings.printAve;
            printCws = fromSettings.printCws;
            printSec = fromSettings.printSec;
            printAim = fromSettings.printAim;
            printBars = fromSettings.printBars;
            printGrid = fromSettings.printGrid;
            printTrad = fromSettings.printTrad;
            printIsoAs = fromSettings.printIsoAs;
            printAs9132 = fromSettings.printAs9132;
            printValueGrid = fromSettings.printValueGrid;
            printMil130Grade = fromSettings.printMil130Grade;
            stickMax = fromSettings.stickMax;
            stickMin = fromSettings.stickMin;
            passGrade = fromSettings.passGrade;
            txtInclNd = fromSettings.txtInclNd;
            txtImgAper = fromSettings.txtImgAper;
            txtLedMode = fromSettings.txtLedMode;
            uccMode = fromSettings.uccMode;
            metricSystem = fromSettings.metricSystem;
            enableNegative = fromSettings.enableNegative;
            enableAutoPrint = fromSettings.enableAutoPrint;
            enableInvertImage = fromSettings.enableInvertImage;
            drawSquareImage = fromSettings.drawSquareImage;
            saveReport = fromSettings.saveReport;
            outputPDF = fromSettings.outputPDF;
            outputHTML = fromSettings.outputHTML;
            outputTXT = fromSettings.outputTXT;
            outputCSV = fromSettings.outputCSV;
            outputWDO = fromSettings.outputWDO;
            pdfBatchMode = fromSettings.pdfBatchMode;
            pdfAppendMode = fromSettings.pdfAppendMode;
            restrictSettings = fromSettings.restrictSettings;
            restrictCalibration = fromSettings.restrictCalibration;
            remindToCal = fromSettings.remindToCal;
            // Account and path values are copied as references to the old object's strings.
            // advPass is not among the copied values.
            userPass = fromSettings.userPass;
            currUserName = fromSettings.currUserName;
            boardSerial = fromSettings.boardSerial;
            lastCalDate = fromSettings.lastCalDate;
            excelFile = fromSettings.excelFile;
            reportPath = fromSettings.reportPath;
            reportFileToAppend = fromSettings.reportFileToAppend;
            lastSelectedLights = fromSettings.lastSelectedLights;
        }

        /// <summary>
        /// This copies every listed setting from another SystemSettings. It walks both contexts by
        /// switching the active context on both objects in step, then restores both to the source's
        /// original context and copies the shared fields. The source's active context is changed
        /// during the call and restored by the end.
        /// </summary>
        public void CopyFrom(SystemSettings fromSettings)
        {
            // The source's context is saved rather than this object's, because both objects end on
            // it.
            ContextType eSave = fromSettings.activeContext;
            for (int i = 0; i < 2; i++)
            {
                // Setting both objects to context i makes each per-context property read and write
                // slot i on both sides. For example, on i = 0 the source's 1D verifyQr goes into
                // this object's 1D slot.
                activeContext = (ContextType)i;
                // Switching the source runs its activeContext setter, which swaps its lastMilSpec
                // through its slots. After the full loop and restore, its lastMilSpec is back to
                // its starting value.
                fromSettings.activeContext = activeContext;
                verifyQr = fromSettings.verifyQr;
                verifyDmx = fromSettings.verifyDmx;
                verifyPdf = fromSettings.verifyPdf;
                verifyRss = fromSettings.verifyRss;
                verifyUpdf = fromSettings.verifyUpdf;
                verifyAztec = fromSettings.verifyAztec;
                verifyMaxi = fromSettings.verifyMaxi;
                verifyPn = fromSettings.verifyPn;
                verifyPharma = fromSettings.verifyPharma;
                verifyMSI = fromSettings.verifyMSI;
                verifyUpcSup = fromSettings.verifyUpcSup;
                selectUpcSup = fromSettings.selectUpcSup;
                selectI25ITF14 = fromSettings.selectI25ITF14;
                msiMode = fromSettings.msiMode;
                rssNameSelect = fromSettings.rssNameSelect;
                checkHIBC = fromSettings.checkHIBC;
                enableISO15434 = fromSettings.enableISO15434;
                iso15434Always = fromSettings.iso15434Always;
                iso15434Auto = fromSettings.iso15434Auto;
                enableI25 = fromSettings.enableI25;
                enableDotPeen = fromSettings.enableDotPeen;
                enableDpmGrade = fromSettings.enableDpmGrade;
                enableAvgAngles = fromSettings.enableAvgAngles;
                startAngle = fromSettings.startAngle;
                enableMil130FormatCheck = fromSettings.enableMil130FormatCheck;
                enableInvertImage = fromSettings.enableInvertImage;
                linearAutoDetect = fromSettings.linearAutoDetect;
                ladderOrientation = fromSettings.ladderOrientation;
                LegacyRSSLguardBarChecking = fromSettings.LegacyRSSLguardBarChecking;
                suppressISO15415onFail = fromSettings.suppressISO15415onFail;
                suppressISO16022onFail = fromSettings.suppressISO16022onFail;
                suppressDPMonFail = fromSettings.suppressDPMonFail;
                suppressAS9132onFail = fromSettings.suppressAS9132onFail;
                printISOdetails = fromSettings.printISOdetails;
                printDPMdetails = fromSettings.printDPMdetails;
                printAIMdetails = fromSettings.printAIMdetails;
                printAS9132details = fromSettings.printAS9132details;
                printAS9132ClockTrackDetails = fromSettings.printAS9132ClockTrackDetails;
                printImage = fromSettings.printImage;
                printSrp = fromSettings.printSrp;
                printAve = fromSettings.printAve;
                printCws = fromSettings.printCws;
                printCwsYield = fromSettings.printCwsYield;
                printSec = fromSettings.printSec;
                printAim = fromSettings.printAim;
                printBars = fromSettings.printBars;
                printGrid = fromSettings.printGrid;
                printTrad = fromSettings.printTrad;
                printAscii = fromSettings.printAscii;
                printIsoAs = fromSettings.printIsoAs;
                printIsoAim = fromSettings.printIsoAim;
                printAs9132 = fromSettings.printAs9132;
                printValueGrid = fromSettings.printValueGrid;
                printMil130Grade = fromSettings.printMil130Grade;
                stickMax = fromSettings.stickMax;
                stickMin = fromSettings.stickMin;
                xDimMax = fromSettings.xDimMax;
                xDimMin = fromSettings.xDimMin;
                passGrade = fromSettings.passGrade;
                txtInclNd = fromSettings.txtInclNd;
                txtImgAper = fromSettings.txtImgAper;
                txtLedMode = fromSettings.txtLedMode;
                uccMode = fromSettings.uccMode;
                unicodeData = fromSettings.unicodeData;
                printEncodationTable = fromSettings.printEncodationTable;
                // symbologyAperture has no setter, so entries are copied into this object's
                // existing array. Both arrays must have at least four elements, or an
                // IndexOutOfRangeException is thrown.
                for (int j = 0; j < 4; j++)
                {
                    symbologyAperture[j] = fromSettings.symbologyAperture[j];
                }
            }
            // Restoring runs this object's activeContext setter, which saves its current
            // lastMilSpec into the 2D slot and reloads the saved context's value. The direct
            // assignment further down then overwrites that working value.
            activeContext = eSave;
            fromSettings.activeContext = eSave;
            ImageRotation = fromSettings.ImageRotation;
            printerType = fromSettings.printerType;
            metricSystem = fromSettings.metricSystem;
            scanOnHotkey = fromSettings.scanOnHotkey;
            enableNegative = fromSettings.enableNegative;
            newNegativeEnable = fromSettings.newNegativeEnable;
            enableAutoPrint = fromSettings.enableAutoPrint;
            enableAutoSummaryPrint = fromSettings.enableAutoSummaryPrint;
            enableAutoPrintStrip = fromSettings.enableAutoPrintStrip;
            useAdvancedCorrection = fromSettings.useAdvancedCorrection;
            drawSquareImage = fromSettings.drawSquareImage;
            saveReport = fromSettings.saveReport;
            saveSummaryReport = fromSettings.saveSummaryReport;
            outputPDF = fromSettings.outputPDF;
            outputHTML = fromSettings.outputHTML;
            outputTXT = fromSettings.outputTXT;
            outputCSV = fromSettings.outputCSV;
            outputWDO = fromSettings.outputWDO;
            pdfBatchMode = fromSettings.pdfBatchMode;
            pdfAppendMode = fromSettings.pdfAppendMode;
            pdfSummaryAppendMode = fromSettings.pdfSummaryAppendMode;
            outputTenScansToExcel = fromSettings.outputTenScansToExcel;
            restrictSettings = fromSettings.restrictSettings;
            restrictCalibration = fromSettings.restrictCalibration;
            restrictToolbar = fromSettings.restrictToolbar;
            restrictUserJobInfo = fromSettings.restrictUserJobInfo;
            beginPos = fromSettings.beginPos;
            scanLength = fromSettings.scanLength;
            laserOffset = fromSettings.laserOffset;
            cutoutWidth = fromSettings.cutoutWidth;
            cutoutHeight = fromSettings.cutoutHeight;
            cutoutOffset = fromSettings.cutoutOffset;
            digitalGain = fromSettings.digitalGain;
            v0 = fromSettings.v0;
            v1 = fromSettings.v1;
            subV0 = fromSettings.subV0;
            whiteRef = fromSettings.whiteRef;
            blackRef = fromSettings.blackRef;
            pixelMil = fromSettings.pixelMil;
            scanCount = fromSettings.scanCount;
            milFactor = fromSettings.milFactor;
            magFactor = fromSettings.magFactor;
            lmagFactor = fromSettings.lmagFactor;
            wavelength = fromSettings.wavelength;
            revMilFactor = fromSettings.revMilFactor;
            revMagFactor = fromSettings.revMagFactor;
            revLmagFactor = fromSettings.revLmagFactor;
            forwardSosLen = fromSettings.forwardSosLen;
            reverseSosLen = fromSettings.reverseSosLen;
            forwardSos = fromSettings.forwardSos;
            remindToCal = fromSettings.remindToCal;
            useContinuousGrade = fromSettings.useContinuousGrade;
            use_mod_centers = fromSettings.use_mod_centers;
            use_flatness_correction = fromSettings.use_flatness_correction;
            spin = fromSettings.spin;
            left = fromSettings.left;
            allow_emulated_aperture = fromSettings.allow_emulated_aperture;
            LaserSimulation = fromSettings.LaserSimulation;
            allowLaserEmulation = fromSettings.allowLaserEmulation;
            disableFlippingForResults = fromSettings.disableFlippingForResults;
            mirrorMode = fromSettings.mirrorMode;
            suppressFocusWarning = fromSettings.suppressFocusWarning;
            pointerCol = fromSettings.pointerCol;
            pointerRow = fromSettings.pointerRow;
            midZone = fromSettings.midZone;
            spotSize = fromSettings.spotSize;
            laserSpotWidth = fromSettings.laserSpotWidth;
            isTruMaster = fromSettings.isTruMaster;
            remoteHeight = fromSettings.remoteHeight;
            forwardCenter = fromSettings.forwardCenter;
            reverseCenter = fromSettings.reverseCenter;
            userPass = fromSettings.userPass;
            currUserName = fromSettings.currUserName;
            boardSerial = fromSettings.boardSerial;
            lastCalDate = fromSettings.lastCalDate;
            excelFile = fromSettings.excelFile;
            reportPath = fromSettings.reportPath;
            reportSummaryPath = fromSettings.reportSummaryPath;
            reportFileToAppend = fromSettings.reportFileToAppend;
            reportSummaryFileToAppend = fromSettings.reportSummaryFileToAppend;
            // Only the list reference is copied, so both objects share and modify the same list.
            fileNameComponents = fromSettings.fileNameComponents;
            lastSelectedLights = fromSettings.lastSelectedLights;
            // This sets the working copy for the restored context. It reaches the slot only on the
            // next activeContext change.
            lastMilSpec = fromSettings.lastMilSpec;
            qrReducedQZMode = fromSettings.qrReducedQZMode;
            dataMatrixStabilityMode = fromSettings.dataMatrixStabilityMode;
            enableECCfailGrid = fromSettings.enableECCfailGrid;
            useWindowsUserName = fromSettings.useWindowsUserName;
            currentMode = fromSettings.currentMode;
            symbolOrientation = fromSettings.symbolOrientation;
            symbolRows = fromSettings.symbolRows;
            symbolCols = fromSettings.symbolCols;
            symbolXdim = fromSettings.symbolXdim;
            enable2DQuickDec = fromSettings.enable2DQuickDec;
            focusSpotShutter = fromSettings.focusSpotShutter;
            dpmVersion = fromSettings.dpmVersion;
            iso15415Version = fromSettings.iso15415Version;
            iso15416Version = fromSettings.iso15416Version;
        }

        /// <summary>
        /// This applies settings from an XML file. Each SystemSettingValue element must have
        /// exactly two child nodes, the property name and the value, plus an optional "context"
        /// attribute of "1D" or "2D". Values are converted according to the property's type and set
        /// by reflection. Processing stops at the first bad entry with an exception, and entries
        /// before it remain applied.
        /// </summary>
        public void SetFromFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external resources, such as DTDs or
            // entities, that the file refers to.
            doc.XmlResolver = null;
            try
            {
                // Load throws for a missing file or malformed XML before any setting is changed.
                doc.Load(fileName);
                // GetElementsByTagName matches at any depth, so the surrounding element structure
                // does not matter. Entries are applied in document order, and a later duplicate
                // overwrites an earlier one.
                foreach (XmlNode node in doc.GetElementsByTagName("SystemSettingValue"))
                {
                    // Any other child count, for example a value with no name node, makes the
                    // whole call throw "The file is not formatted properly" after the earlier
                    // entries have been applied.
                    if (node.ChildNodes.Count == 2)
                    {
                        string Name = node.ChildNodes[0].InnerText;
                        // A missing context attribute gives an empty string. That value, and any
                        // text other than "1D" or "2D", leaves the current context in place.
                        string context = node.Attributes["context"] != null ? node.Attributes["context"].Value : ""; ;
                        // The lookup is by exact, case-sensitive property name. "verifyDmx" is
                        // found, but "VerifyDmx" returns null and causes the exception below.
                        PropertyInfo propInfo = ReflObject.GetProperty(Name);
                        if (propInfo != null)
                        {
                            // The context is saved so that the entry's context switch lasts only
                            // for this one entry. For example, context="1D" on a verifyRss entry
                            // writes the 1D slot even while 2D is active.
                            ContextType eSave = activeContext;
                            if (context.Equals("1D"))
                            {
                                activeContext = ContextType.Context1D;
                            }
                            else if (context.Equals("2D"))
                            {
                                activeContext = ContextType.Context2D;
                            }
                            if (propInfo.PropertyType == typeof(int))
                            {
                                // Integers use the invariant culture. "42" converts, while "4.2"
                                // or an empty value throws FormatException.
                                propInfo.SetValue(this, Convert.ToInt32(node.ChildNodes[1].InnerText, NFI), null);
                            }

                            else if (propInfo.PropertyType == typeof(bool))
                            {
                                // Convert.ToBoolean accepts "True" or "False" in any letter case.
                                // Text such as "1" or "yes" throws FormatException.
                                propInfo.SetValue(this, Convert.ToBoolean(node.ChildNodes[1].InnerText, NFI), null);
                            }

                            else if (propInfo.PropertyType == typeof(sbyte))
                            {
                                propInfo.SetValue(this, Convert.ToSByte(node.ChildNodes[1].InnerText, NFI), null);
                            }

                            else if (propInfo.PropertyType == typeof(short))
                            {
                                propInfo.SetValue(this, Convert.ToInt16(node.ChildNodes[1].InnerText, NFI), null);
                            }

                            else if (propInfo.PropertyType == typeof(double))
                            {
                                propInfo.SetValue(this, Convert.ToDouble(node.ChildNodes[1].InnerText, NFI), null);
                            }

                            else if (propInfo.PropertyType == typeof(string))
                            {
                                // Strings are stored exactly as the node's inner text, so
                                // surrounding whitespace in that text is kept.
                                propInfo.SetValue(this, node.ChildNodes[1].InnerText, null);
                            }

                            else if (propInfo.PropertyType.BaseType == typeof(Enum))
                            {
                                // The BaseType test is true for any enum property. Enum.Parse
                                // accepts a member name, case-sensitively, or a number; for
                                // LaserSimulation, "TriplePass" and "13" give the same value.
                                propInfo.SetValue(this, Enum.Parse(propInfo.PropertyType, node.ChildNodes[1].InnerText), null);
                            }

                            else if (propInfo.PropertyType == typeof(short[]))
                            {
                                // The element index comes from an "index" attribute on the name
                                // node, not on the outer element. For example, index="2" with
                                // value 5 sets symbologyAperture[2] = 5 in the chosen context's
                                // array.
                                int index = Convert.ToInt32(node.ChildNodes[0].Attributes["index"].Value, NFI);
                                // The getter returns the live per-context array, so writing an
                                // element here changes the settings without calling a setter.
                                short[] prop = propInfo.GetValue(this, null) as short[];
                                prop[index] = Convert.ToInt16(node.ChildNodes[1].InnerText, NFI);
                            }
                            // The context is put back before the next entry, so an entry without a
                            // context attribute uses the context that was active when SetFromFile
                            // was called.
                            activeContext = eSave;
                        }
                        else
                        {
                            // An unknown property name aborts the whole load at this entry.
                            throw new Exception("System Setting not found");
                        }
                    }
                    else
                    {
                        throw new Exception("The file is not formatted properly");
                    }

                }
            }
            finally
            {
                doc = null;
            }
        }

        #region ISerializable Members

        /// <summary>
        /// This writes the context slot count, each slot under an indexed name, and then every
        /// field under its own field name. The deserializing constructor reads the same names back,
        /// so renaming an entry here without changing it there loses that value on load.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int i = 0;

            // With the usual two slots this writes "_csArrayCount" = 2, then "_csArray0" for 1D
            // and "_csArray1" for 2D.
            info.AddValue("_csArrayCount", _csArray.Length, typeof(int));
            foreach (ContextSettings cs in _csArray)
            {
                // The entries are indexed by the counter i rather than through cs, but both walk
                // the array in the same order.
                info.AddValue("_csArray" + i.ToString(), _csArray[i], typeof(ContextSettings));
                i++;
            }

            // This field is written directly, so a change made through the uccMode property (which
            // goes to a context) is not what lands under this entry.
            info.AddValue("_uccMode", _uccMode, typeof(int));
            info.AddValue("_enableNegative", _enableNegative, typeof(bool));
            info.AddValue("_enableAutoPrint", _enableAutoPrint, typeof(bool));
            info.AddValue("_enableAutoPrintStrip", _enableAutoPrintStrip, typeof(bool));
            info.AddValue("_enableAutoSummaryPrint", _enableAutoSummaryPrint, typeof(bool));
            info.AddValue("_newNegativeEnable", _newNegativeEnable, typeof(sbyte));  
            info.AddValue("_saveReport", _saveReport, typeof(bool));
            info.AddValue("_saveSummaryReport", _saveSummaryReport, typeof(bool));
            info.AddValue("_outputPDF", _outputPDF, typeof(bool));
            info.AddValue("_outputHTML", _outputHTML, typeof(bool));
            info.AddValue("_outputTXT", _outputTXT, typeof(bool));
            info.AddValue("_outputCSV", _outputCSV, typeof(bool));
            info.AddValue("_outputWDO", _outputWDO, typeof(bool));
            info.AddValue("_metricSystem", _metricSystem, typeof(bool));
            info.AddValue("_pdfBatchMode", _pdfBatchMode, typeof(bool));
            info.AddValue("_pdfAppendMode", _pdfAppendMode, typeof(bool));
            info.AddValue("_pdfSummaryAppendMode", _pdfSummaryAppendMode, typeof(bool)); 
            info.AddValue("_outputTenScansToExcel", _outputTenScansToExcel, typeof(bool));
            info.AddValue("_reportPath", _reportPath, typeof(string));
            info.AddValue("_reportSummaryPath", _reportSummaryPath, typeof(string));
            info.AddValue("_reportFileToAppend", _reportFileToAppend, typeof(string));
            info.AddValue("_reportSummaryFileToAppend", _reportSummaryFileToAppend, typeof(string));
            info.AddValue("_fileNameComponents", _fileNameComponents, typeof(List<string>));
            info.AddValue("_restrictUserJobInfo", _restrictUserJobInfo, typeof(bool));
            info.AddValue("_restrictSettings", _restrictSettings, typeof(bool));
            info.AddValue("_restrictCalibration", _restrictCalibration, typeof(bool));
            info.AddValue("_advPass", _advPass, typeof(string));
            info.AddValue("_userPass", _userPass, typeof(string));
            info.AddValue("_currUserName", _currUserName, typeof(string));
            info.AddValue("_v0", _v0, typeof(int));
            info.AddValue("_v1", _v1, typeof(int));
            info.AddValue("_subV0", _subV0, typeof(int));
            info.AddValue("_midZone", _midZone, typeof(int));
            info.AddValue("_whiteRef", _whiteRef, typeof(int));
            info.AddValue("_blackRef", _blackRef, typeof(int));
            info.AddValue("_pixelMil", _pixelMil, typeof(int));
            info.AddValue("_spotSize", _spotSize, typeof(int));
            info.AddValue("_laserSpotWidth", _laserSpotWidth, typeof(int));
            info.AddValue("_scanCount", _scanCount, typeof(int));
            info.AddValue("_milFactor", _milFactor, typeof(int));
            info.AddValue("_magFactor", _magFactor, typeof(int));
            info.AddValue("_wavelength", _wavelength, typeof(int));
            info.AddValue("_lmagFactor", _lmagFactor, typeof(int));
            info.AddValue("_forwardSos", _forwardSos, typeof(int));
            info.AddValue("_revMilFactor", _revMilFactor, typeof(int));
            info.AddValue("_revMagFactor", _revMagFactor, typeof(int));
            info.AddValue("_revLmagFactor", _revLmagFactor, typeof(int));
            info.AddValue("_forwardSosLen", _forwardSosLen, typeof(int));
            info.AddValue("_reverseSosLen", _reverseSosLen, typeof(int));
            info.AddValue("_remindToCal", _remindToCal, typeof(int));
            info.AddValue("_remoteHeight", _remoteHeight, typeof(int));
            info.AddValue("_forwardCenter", _forwardCenter, typeof(int));
            info.AddValue("_reverseCenter", _reverseCenter, typeof(int));
            info.AddValue("_pointerRow", _pointerRow, typeof(int));
            info.AddValue("_pointerCol", _pointerCol, typeof(int));
            info.AddValue("_printerType", _printerType, typeof(int));
            info.AddValue("_spin", _spin, typeof(bool));
            info.AddValue("_left", _left, typeof(bool));
            info.AddValue("_isTruMaster", _isTruMaster, typeof(bool));
            info.AddValue("_scanOnHotkey", _scanOnHotkey, typeof(bool));
            info.AddValue("_drawSquareImage", _drawSquareImage, typeof(bool));
            info.AddValue("_use_mod_centers", _use_mod_centers, typeof(bool));
            info.AddValue("_suppressFocusWarning", _suppressFocusWarning, typeof(bool));
            info.AddValue("_mirrorMode", _mirrorMode, typeof(bool));
            info.AddValue("_useContinuousGrade", _useContinuousGrade, typeof(bool));
            info.AddValue("_useAdvancedCorrection", _useAdvancedCorrection, typeof(bool));
            info.AddValue("_use_flatness_correction", _use_flatness_correction, typeof(bool));
            info.AddValue("_allow_emulated_aperture", _allow_emulated_aperture, typeof(bool));
            info.AddValue("_allowLaserEmulation", _allowLaserEmulation, typeof(bool));
            info.AddValue("_beginPos", _beginPos, typeof(double));
            info.AddValue("_scanLength", _scanLength, typeof(double));
            info.AddValue("_laserOffset", _laserOffset, typeof(double));
            info.AddValue("_cutoutWidth", _cutoutWidth, typeof(double));
            info.AddValue("_cutoutHeight", _cutoutHeight, typeof(double));
            info.AddValue("_cutoutOffset", _cutoutOffset, typeof(double));
            info.AddValue("_digitalGain", _digitalGain, typeof(double));
            info.AddValue("_potSettings", _potSettings, typeof(short[]));
            info.AddValue("_excelFile", _excelFile, typeof(string));
            info.AddValue("_lastCalDate", _lastCalDate, typeof(string));
            info.AddValue("_boardSerial", _boardSerial, typeof(string));
            info.AddValue("_qrReducedQZMode", _qrReducedQZMode, typeof(int));
            info.AddValue("_dataMatrixStabilityMode", _dataMatrixStabilityMode, typeof(int));
            info.AddValue("_enableECCfailGrid", _enableECCfailGrid, typeof(bool));
            info.AddValue("_useWindowsUserName", _useWindowsUserName, typeof(bool));

            info.AddValue("_lastSelectedLights", _lastSelectedLights, typeof(SelectedLighting));
            info.AddValue("_lastMilSpec", _lastMilSpec, typeof(MilStandardSpec));
            // The active context is stored as-is. The per-context lastMilSpec saved in the slots
            // may differ from _lastMilSpec for the active context until the next switch.
            info.AddValue("_activeContext", _activeContext, typeof(ContextType));
            info.AddValue("_imageRotation", _imageRotation, typeof(ImageRotations));
            info.AddValue("_laserSimulation", _laserSimulation, typeof(LaserSimulations));
            info.AddValue("_disableFlippingForResults", _disableFlippingForResults, typeof(bool));
            info.AddValue("_currentMode", _currentMode, typeof(short));
            info.AddValue("_symbolOrientation", _symbolOrientation, typeof(int));
            info.AddValue("_symbolRows", _symbolRows, typeof(int));
            info.AddValue("_symbolCols", _symbolCols, typeof(int));
            info.AddValue("_symbolXdim", _symbolXdim, typeof(double));
            info.AddValue("_enable2DQuickDec", _enable2DQuickDec, typeof(bool));
            info.AddValue("_restrictToolbar", _restrictToolbar, typeof(bool));
            info.AddValue("_focusSpotShutter", _focusSpotShutter, typeof(float));
            info.AddValue("_dpmVersion", _dpmVersion, typeof(int));
            info.AddValue("_iso15415Version", _iso15415Version, typeof(int));
            info.AddValue("_iso15416Version", _iso15416Version, typeof(int));

        }



        /// <summary>
        /// This rebuilds an instance from a stream. Each field is read in its own try, so an entry
        /// missing from the stream, which raises SerializationException, falls back to that field's
        /// default while the rest still load. Fields read before any failure keep their values.
        /// </summary>
        public SystemSettings(SerializationInfo info, StreamingContext context)
        {
            // csFailed stays true when the indexed "_csArray0", "_csArray1" entries read
            // successfully. It is set to false when they cannot be read, which switches to reading
            // a single "_csArray" entry instead.
            int csArrayCount = 0;
            bool csFailed = true;
            // The outer try catches only a SerializationException that escapes the inner handlers,
            // for example from the single "_csArray" read below. When that happens, every later
            // read is skipped and those fields keep their type defaults of 0, false or null.
            try
            {
                try
                {
                    // The count decides how many indexed entries are read. For example,
                    // "_csArrayCount" = 2 reads "_csArray0" and "_csArray1".
                    csArrayCount = (int)info.GetValue("_csArrayCount", typeof(int));
                    _csArray = new ContextSettings[csArrayCount];
                    for (int i = 0; i < csArrayCount; i++)
                    {
                        _csArray[i] = info.GetValue("_csArray" + i.ToString(), typeof(ContextSettings)) as ContextSettings;
                    }
                }
                catch (SerializationException se)
                {
                    csFailed = false;
                }

                if (!csFailed)
                {
                    // In this branch the slots come from one array-valued entry. Missing 1D or 2D
                    // slots are then created with only their context type set.
                    _csArray = (ContextSettings[])info.GetValue("_csArray", typeof(ContextSettings[]));
                    // These null checks assume the array has at least two elements.
                    if (_csArray[0] == null)
                    {
                        _csArray[0] = new ContextSettings();
                        _csArray[0].contextType = (int)ContextType.Context1D;
                    }
                    if (_csArray[1] == null)
                    {
                        _csArray[1] = new ContextSettings();
                        _csArray[1].contextType = (int)ContextType.Context2D;
                    }
                }

                try
                {
                    // Each field from here follows the same pattern: read the named entry, and if
                    // the stream has no such entry, store the value in the catch block.
                    _uccMode = (int)info.GetValue("_uccMode", typeof(int));
                }
                catch (SerializationException se)
                {
                    _uccMode = 0;
                }

                try
                {
                    _enableNegative = (bool)info.GetValue("_enableNegative", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enableNegative = false;
                }

                try
                {
                    _enableAutoPrint = (bool)info.GetValue("_enableAutoPrint", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enableAutoPrint = false;
                }

                try
                {
                    _enableAutoPrintStrip = (bool)info.GetValue("_enableAutoPrintStrip", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enableAutoPrintStrip = false;
                }

                try
                {
                    // The entry is read as sbyte, matching how GetObjectData wrote it.
                    _newNegativeEnable = (sbyte)info.GetValue("_newNegativeEnable", typeof(sbyte));
                }
                catch (SerializationException se)
                {
                    _newNegativeEnable = 0;
                }

                try
                {
                    _saveReport = (bool)info.GetValue("_saveReport", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _saveReport = false;
                }

                try
                {
                    _outputPDF = (bool)info.GetValue("_outputPDF", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputPDF = false;
                }

                try
                {
                    _outputHTML = (bool)info.GetValue("_outputHTML", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputHTML = false;
                }

                try
                {
                    _outputTXT = (bool)info.GetValue("_outputTXT", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputTXT = false;
                }

                try
                {
                    _outputCSV = (bool)info.GetValue("_outputCSV", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputCSV = false;
                }

                try
                {
                    _outputWDO = (bool)info.GetValue("_outputWDO", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputWDO = false;
                }

                try
                {
                    _metricSystem = (bool)info.GetValue("_metricSystem", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _metricSystem = false;
                }

                try
                {
                    _pdfBatchMode = (bool)info.GetValue("_pdfBatchMode", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _pdfBatchMode = false;
                }

                try
                {
                    _pdfAppendMode = (bool)info.GetValue("_pdfAppendMode", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _pdfAppendMode = false;
                }

                try
                {
                    // A missing report path falls back to an empty string. Missing summary path
                    // and summary append file (read later) fall back to "Not Set".
                    _reportPath = (string)info.GetValue("_reportPath", typeof(string));
                }
                catch (SerializationException se)
                {
                    _reportPath = "";
                }

                try
                {
                    _reportFileToAppend = (string)info.GetValue("_reportFileToAppend", typeof(string));
                }
                catch (SerializationException se)
                {
                    _reportFileToAppend = "";
                }

                try
                {
                    _restrictSettings = (bool)info.GetValue("_restrictSettings", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _restrictSettings = false;
                }

                try
                {
                    _restrictCalibration = (bool)info.GetValue("_restrictCalibration", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _restrictCalibration = false;
                }

                try
                {
                    // A missing advanced credential falls back to the same default the
                    // parameterless constructor sets. A missing user credential becomes empty
                    // instead.
                    _advPass = (string)info.GetValue("_advPass", typeof(string));
                }
                catch (SerializationException se)
                {
                    _advPass = "789";
                }

                try
                {
                    _userPass = (string)info.GetValue("_userPass", typeof(string));
                }
                catch (SerializationException se)
                {
                    _userPass = "";
                }

                try
                {
                    _currUserName = (string)info.GetValue("_currUserName", typeof(string));
                }
                catch (SerializationException se)
                {
                    _currUserName = "";
                }

                try
                {
                    _v0 = (int)info.GetValue("_v0", typeof(int));
                }
                catch (SerializationException se)
                {
                    // Fallbacks for these three: 5, 200 and 0. The parameterless constructor does
                    // not set them at all.
                    _v0 = 5;
                }

                try
                {
                    _v1 = (int)info.GetValue("_v1", typeof(int));
                }
                catch (SerializationException se)
                {
                    _v1 = 200;
                }

                try
                {
                    _subV0 = (int)info.GetValue("_subV0", typeof(int));
                }
                catch (SerializationException se)
                {
                    _subV0 = 0;
                }

                try
                {
                    _midZone = (int)info.GetValue("_midZone", typeof(int));
                }
                catch (SerializationException se)
                {
                    _midZone = 200;
                }

                try
                {
                    _whiteRef = (int)info.GetValue("_whiteRef", typeof(int));
                }
                catch (SerializationException se)
                {
                    _whiteRef = 85;
                }

                try
                {
                    _blackRef = (int)info.GetValue("_blackRef", typeof(int));
                }
                catch (SerializationException se)
                {
                    _blackRef = 5;
                }

                try
                {
                    _pixelMil = (int)info.GetValue("_pixelMil", typeof(int));
                }
                catch (SerializationException se)
                {
                    _pixelMil = 200;
                }

                try
                {
                    _spotSize = (int)info.GetValue("_spotSize", typeof(int));
                }
                catch (SerializationException se)
                {
                    _spotSize = 6;
                }

                try
                {
                    _laserSpotWidth = (int)info.GetValue("_laserSpotWidth", typeof(int));
                }
                catch (SerializationException se)
                {
                    _laserSpotWidth = 6;
                }

                try
                {
                    _scanCount = (int)info.GetValue("_scanCount", typeof(int));
                }
                catch (SerializationException se)
                {
                    _scanCount = 10;
                }

                try
                {
                    _milFactor = (int)info.GetValue("_milFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    _milFactor = 893;
                }

                try
                {
                    _magFactor = (int)info.GetValue("_magFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    _magFactor = 0;
                }

                try
                {
                    _wavelength = (int)info.GetValue("_wavelength", typeof(int));
                }
                catch (SerializationException se)
                {
                    _wavelength = 660;
                }

                try
                {
                    _lmagFactor = (int)info.GetValue("_lmagFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    _lmagFactor = 0;
                }

                try
                {
                    _forwardSos = (int)info.GetValue("_forwardSos", typeof(int));
                }
                catch (SerializationException se)
                {
                    // A missing forwardSos falls back to 1, while the parameterless constructor
                    // leaves it 0. Validate allows both values.
                    _forwardSos = 1;
                }

                try
                {
                    _revMilFactor = (int)info.GetValue("_revMilFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    // A missing revMilFactor falls back to 893, while magnification factors fall
                    // back to 0.
                    _revMilFactor = 893;
                }

                try
                {
                    _revMagFactor = (int)info.GetValue("_revMagFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    _revMagFactor = 0;
                }

                try
                {
                    _revLmagFactor = (int)info.GetValue("_revLmagFactor", typeof(int));
                }
                catch (SerializationException se)
                {
                    _revLmagFactor = 0;
                }

                try
                {
                    _forwardSosLen = (int)info.GetValue("_forwardSosLen", typeof(int));
                }
                catch (SerializationException se)
                {
                    _forwardSosLen = 0;
                }

                try
                {
                    _reverseSosLen = (int)info.GetValue("_reverseSosLen", typeof(int));
                }
                catch (SerializationException se)
                {
                    _reverseSosLen = 0;
                }

                try
                {
                    _remindToCal = (int)info.GetValue("_remindToCal", typeof(int));
                }
                catch (SerializationException se)
                {
                    _remindToCal = 0;
                }

                try
                {
                    _remoteHeight = (int)info.GetValue("_remoteHeight", typeof(int));
                }
                catch (SerializationException se)
                {
                    _remoteHeight = 0;
                }

                try
                {
                    _forwardCenter = (int)info.GetValue("_forwardCenter", typeof(int));
                }
                catch (SerializationException se)
                {
                    _forwardCenter = 4000;
                }

                try
                {
                    _reverseCenter = (int)info.GetValue("_reverseCenter", typeof(int));
                }
                catch (SerializationException se)
                {
                    _reverseCenter = 4000;
                }

                try
                {
                    _pointerRow = (int)info.GetValue("_pointerRow", typeof(int));
                }
                catch (SerializationException se)
                {
                    _pointerRow = 800;
                }

                try
                {
                    _pointerCol = (int)info.GetValue("_pointerCol", typeof(int));
                }
                catch (SerializationException se)
                {
                    _pointerCol = 600;
                }

                try
                {
                    _printerType = (int)info.GetValue("_printerType", typeof(int));
                }
                catch (SerializationException se)
                {
                    _printerType = 0;
                }

                try
                {
                    _spin = (bool)info.GetValue("_spin", typeof(bool));
                }
                catch (SerializationException se)
                {
                    // A missing _spin entry gives true. The parameterless constructor uses false.
                    _spin = true;
                }

                try
                {
                    _left = (bool)info.GetValue("_left", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _left = false;
                }

                try
                {
                    _isTruMaster = (bool)info.GetValue("_isTruMaster", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _isTruMaster = false;
                }

                try
                {
                    _scanOnHotkey = (bool)info.GetValue("_scanOnHotkey", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _scanOnHotkey = false;
                }

                try
                {
                    _drawSquareImage = (bool)info.GetValue("_drawSquareImage", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _drawSquareImage = false;
                }

                try
                {
                    _use_mod_centers = (bool)info.GetValue("_use_mod_centers", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _use_mod_centers = false;
                }

                try
                {
                    _suppressFocusWarning = (bool)info.GetValue("_suppressFocusWarning", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _suppressFocusWarning = false;
                }

                try
                {
                    _useAdvancedCorrection = (bool)info.GetValue("_useAdvancedCorrection", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _useAdvancedCorrection = false;
                }

                try
                {
                    _use_flatness_correction = (bool)info.GetValue("_use_flatness_correction", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _use_flatness_correction = false;
                }

                try
                {
                    _allow_emulated_aperture = (bool)info.GetValue("_allow_emulated_aperture", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _allow_emulated_aperture = false;
                }

                try
                {
                    _beginPos = (double)info.GetValue("_beginPos", typeof(double));
                }
                catch (SerializationException se)
                {
                    _beginPos = 0.0;
                }

                try
                {
                    _scanLength = (double)info.GetValue("_scanLength", typeof(double));
                }
                catch (SerializationException se)
                {
                    _scanLength = 1.0;
                }

                try
                {
                    _laserOffset = (double)info.GetValue("_laserOffset", typeof(double));
                }
                catch (SerializationException se)
                {
                    _laserOffset = 0.0;
                }

                try
                {
                    _cutoutWidth = (double)info.GetValue("_cutoutWidth", typeof(double));
                }
                catch (SerializationException se)
                {
                    // Missing cutout entries give 2.5, 2.125 and 0.5. The parameterless
                    // constructor uses -1.0 for all three.
                    _cutoutWidth = 2.5;
                }

                try
                {
                    _cutoutHeight = (double)info.GetValue("_cutoutHeight", typeof(double));
                }
                catch (SerializationException se)
                {
                    _cutoutHeight = 2.125;
                }

                try
                {
                    _cutoutOffset = (double)info.GetValue("_cutoutOffset", typeof(double));
                }
                catch (SerializationException se)
                {
                    _cutoutOffset = 0.5;
                }

                try
                {
                    _digitalGain = (double)info.GetValue("_digitalGain", typeof(double));
                }
                catch (SerializationException se)
                {
                    _digitalGain = 1.0;
                }

                try
                {
                    // The entry is first requested as int[]. If it holds a value that cannot be
                    // converted to int[], an InvalidCastException is thrown and the short[]
                    // handler below takes over.
                    _potSettings = (int[])info.GetValue("_potSettings", typeof(int[]));
                }
                catch (SerializationException se)
                {
                    _potSettings = new int[4];
                }
                catch (InvalidCastException se)
                {
                    // This handles a stream that holds the pots as short[]. Each element is
                    // widened into a new int[] of the same length.
                    short[] tmpPot = (short[])info.GetValue("_potSettings", typeof(short[]));
                    _potSettings = new int[tmpPot.Length];
                    for (int i = 0; i < tmpPot.Length; i++)
                    {
                        _potSettings[i] = tmpPot[i];
                    }

                    // Only the third pot is reinterpreted as an unsigned 16-bit value. A stored -1
                    // becomes 65536 + -1 = 65535, and -32768 becomes 32768, while the other
                    // entries keep their signed values.
                    if (_potSettings[2] < 0) _potSettings[2] = 65536 + tmpPot[2];

                }

                try
                {
                    _excelFile = (string)info.GetValue("_excelFile", typeof(string));
                }
                catch (SerializationException se)
                {
                    _excelFile = "";
                }

                try
                {
                    _lastCalDate = (string)info.GetValue("_lastCalDate", typeof(string));
                }
                catch (SerializationException se)
                {
                    _lastCalDate = "";
                }

                try
                {
                    _boardSerial = (string)info.GetValue("_boardSerial", typeof(string));
                }
                catch (SerializationException se)
                {

                    _boardSerial = "";
                }

                try
                {
                    _lastSelectedLights = (SelectedLighting)info.GetValue("_lastSelectedLights", typeof(SelectedLighting));
                }
                catch (SerializationException se)
                {
                    _lastSelectedLights = SelectedLighting.Q45;
                }

                try
                {
                    _lastMilSpec = (MilStandardSpec)info.GetValue("_lastMilSpec", typeof(MilStandardSpec));
                }
                catch (SerializationException se)
                {
                    _lastMilSpec = MilStandardSpec.None;
                }

                try
                {
                    _activeContext = (ContextType)info.GetValue("_activeContext", typeof(ContextType));
                }
                catch (SerializationException se)
                {
                    // A missing active context starts in 1D. The lastMilSpec read above is then
                    // treated as belonging to that context.
                    _activeContext = ContextType.Context1D;
                }

                try
                {
                    _mirrorMode = (bool)info.GetValue("_mirrorMode", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _mirrorMode = false;
                }

                try
                {
                    _useContinuousGrade = (bool)info.GetValue("_useContinuousGrade", typeof(bool));
                }
                catch (SerializationException se)
                {
                    // A missing entry turns continuous grading on, matching the parameterless
                    // constructor.
                    _useContinuousGrade = true;
                }

                try
                {
                    _qrReducedQZMode = (int)info.GetValue("_qrReducedQZMode", typeof(int));
                }
                catch (SerializationException se)
                {
                    _qrReducedQZMode = 0;
                }

                try
                {
                    _dataMatrixStabilityMode = (int)info.GetValue("_dataMatrixStabilityMode", typeof(int));
                }
                catch (SerializationException se)
                {
                    _dataMatrixStabilityMode = 0;
                }

                try
                {
                    _enableECCfailGrid = (bool)info.GetValue("_enableECCfailGrid", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enableECCfailGrid = false;
                }

                try
                {
                    _saveSummaryReport = (bool)info.GetValue("_saveSummaryReport", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _saveSummaryReport = false;
                }

                try
                {
                    _useWindowsUserName = (bool)info.GetValue("_useWindowsUserName", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _useWindowsUserName = false;
                }

                try
                {
                    _allowLaserEmulation = (bool)info.GetValue("_allowLaserEmulation", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _allowLaserEmulation = false;
                }

                try
                {
                    _reportSummaryPath = (string)info.GetValue("_reportSummaryPath", typeof(string));
                }
                catch (SerializationException se)
                {
                    // Summary path and summary append file fall back to the "Not Set" placeholder,
                    // as in the parameterless constructor.
                    _reportSummaryPath = "Not Set";
                }

                try
                {
                    _pdfSummaryAppendMode = (bool)info.GetValue("_pdfSummaryAppendMode", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _pdfSummaryAppendMode = false;
                }

                try
                {
                    _outputTenScansToExcel = (bool)info.GetValue("_outputTenScansToExcel", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _outputTenScansToExcel = false;
                }

                try
                {
                    _enableAutoSummaryPrint = (bool)info.GetValue("_enableAutoSummaryPrint", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enableAutoSummaryPrint = false;
                }

                try
                {
                    _reportSummaryFileToAppend = (string)info.GetValue("_reportSummaryFileToAppend", typeof(string));
                }
                catch (SerializationException se)
                {
                    _reportSummaryFileToAppend = "Not Set";
                }

                try
                {
                    _laserSimulation = (LaserSimulations)info.GetValue("_laserSimulation", typeof(LaserSimulations));
                }
                catch (SerializationException se)
                {
                    _laserSimulation = LaserSimulations.None;
                }

                try
                {
                    _fileNameComponents = (List<string>)info.GetValue("_fileNameComponents", typeof(List<string>));
                }
                catch (SerializationException se)
                {
                    // Unlike the parameterless constructor, a missing list entry leaves
                    // _fileNameComponents null, so callers must handle a null list.
                    _fileNameComponents = null;
                }

                try
                {
                    _imageRotation = (ImageRotations)info.GetValue("_imageRotation", typeof(ImageRotations));
                }
                catch (SerializationException se)
                {
                    _imageRotation = ImageRotations.None;
                }

                try
                {
                    _disableFlippingForResults = (bool)info.GetValue("_disableFlippingForResults", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _disableFlippingForResults = false;
                }

                try
                {
                    _currentMode = (short)info.GetValue("_currentMode", typeof(short));
                }
                catch (SerializationException se)
                {
                    // A missing mode falls back to 3, the same value the parameterless constructor
                    // uses.
                    _currentMode = 3;
                }

                try
                {
                    _symbolOrientation = (int)info.GetValue("_symbolOrientation", typeof(int));
                }
                catch (SerializationException se)
                {
                    _symbolOrientation = 0;
                }

                try
                {
                    _symbolRows = (int)info.GetValue("_symbolRows", typeof(int));
                }
                catch (SerializationException se)
                {
                    _symbolRows = 0;
                }

                try
                {
                    _symbolCols = (int)info.GetValue("_symbolCols", typeof(int));
                }
                catch (SerializationException se)
                {
                    _symbolCols = 0;
                }

                try
                {
                    _symbolXdim = (double)info.GetValue("_symbolXdim", typeof(double));
                }
                catch (SerializationException se)
                {
                    _symbolXdim = 0;
                }

                try
                {
                    _enable2DQuickDec = (bool)info.GetValue("_enable2DQuickDec", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _enable2DQuickDec = false;
                }

                try
                {
                    _restrictToolbar = (bool)info.GetValue("_restrictToolbar", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _restrictToolbar = false;
                }

                try
                {
                    _restrictUserJobInfo = (bool)info.GetValue("_restrictUserJobInfo", typeof(bool));
                }
                catch (SerializationException se)
                {
                    _restrictUserJobInfo = false;
                }

                try
                {
                    _focusSpotShutter = (float)info.GetValue("_focusSpotShutter", typeof(float));
                }
                catch (SerializationException se)
                {
                    // A missing shutter value gives 0, which Validate also keeps, because any
                    // value below 0.01 becomes 0 there.
                    _focusSpotShutter = 0;
                }

                try
                {
                    _dpmVersion = (int)info.GetValue("_dpmVersion", typeof(int));
                }
                catch (SerializationException se)
                {
                    _dpmVersion = 2020;
                }

                try
                {
                    _iso15415Version = (int)info.GetValue("_iso15415Version", typeof(int));
                }
                catch (SerializationException se)
                {
                    // Missing version entries give 2011 for ISO 15415 and 2024 for ISO 15416,
                    // while _dpmVersion above falls back to 2020.
                    _iso15415Version = 2011;
                }

                try
                {
                    _iso15416Version = (int)info.GetValue("_iso15416Version", typeof(int));
                }
                catch (SerializationException se)
                {
                    _iso15416Version = 2024;
                }

            }
            catch (SerializationException se) { }

        }
        #endregion
    }
}
