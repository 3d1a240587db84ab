// Stand-in for the native verification engine's managed wrapper (TruCheckCoreManaged): the
// result records the program reads. This stand-in decodes but does not grade, so every grade
// holds the no-grade form the readers show as "-" (letterGrade '-', values -1).
namespace TruCheckCoreManaged
{
    public enum GradeStandardManaged
    {
        GRADE_STANDARD_ISO_USS_DM = 0,
        GRADE_STANDARD_AIMD_DPM = 1
    }

    // SRPPGT_* index the grades of a scan (the order LetterGrid reads); SRPPT_* name element
    // parameters.
    public enum SRPParameterTypeManaged
    {
        SRPPGT_OVERALL_SYMBOL_GRADE = 0,
        SRPPGT_EDGE_CONTRAST_GRADE = 1,
        SRPPGT_MINIMUM_REFLECTANCE_GRADE = 2,
        SRPPGT_SYMBOL_CONTRAST_GRADE = 3,
        SRPPGT_MINIMUM_EDGE_CONTRAST_GRADE = 4,
        SRPPGT_ELEMENT_MODULATION_GRADE = 5,
        SRPPGT_ELEMENT_DEFECTS_GRADE = 6,
        SRPPGT_ELEMENT_DECODE_GRADE = 7,
        SRPPGT_ELEMENT_DECODABILITY_GRADE = 8,
        SRPPGT_QUIET_ZONE_GRADE = 9,
        SRPPT_ELEMENT_CONTRAST = 10,
        SRPPT_ELEMENT_MIN_REFLECTANCE,
        SRPPT_ELEMENT_MODULATION,
        SRPPT_ELEMENT_DEFECTS,
        SRPPT_ELEMENT_DECODE,
        SRPPT_ELEMENT_DECODABILITY,
        SRPPT_ELEMENT_CHROMA_GROWTH
    }

    public class GradeManaged
    {
        public const int NoGrade = '-';
        public int paramType;
        public int letterGrade = NoGrade;
        public int paramValue = -1;
        public float paramValueF = -1;

        internal static GradeManaged[] NoGrades(int count)
        {
            var grades = new GradeManaged[count];
            for (int i = 0; i < count; i++)
                grades[i] = new GradeManaged { paramType = i };
            return grades;
        }
    }

    public class ModuleManaged
    {
        public bool isValid;
        public bool isBlack;
        public int mod;
        public int modGrade = -1;
    }

    public class SRPAreaPropertiesManaged
    {
        public const int ModuleGridSize = 54;
        public int left;
        public int top;
        public float cameraLeftOffset;
        public float scanLineSlope;
        public int preferedScan;
        public int moduleGridOffset;
        public GradeStandardManaged gradeStandard;
        public GradeManaged[] grades = GradeManaged.NoGrades(10);
        public ModuleManaged[] module;

        public SRPAreaPropertiesManaged()
        {
            module = new ModuleManaged[ModuleGridSize * ModuleGridSize];
            for (int i = 0; i < module.Length; i++)
                module[i] = new ModuleManaged();
        }
    }

    public class SRPPropertiesManaged
    {
        public GradeManaged[] grades = GradeManaged.NoGrades(10);
        public short[] samples = new short[0];
        public int numberOfSamples;
        public int samplesPerPixel = 1;
        public int threshold;
        public int imageRow;
        public bool ladderOrientation;
        public float leftQuietZoneRequirement, rightQuietZoneRequirement, centerQuietZoneRequirement;
        public float leftQuietZoneModuleRequirement, rightQuietZoneModuleRequirement, centerQuietZoneModuleRequirement;
        public float leftQZSize, rightQZSize, centerQZSize;
        public bool leftQuietZonePassed, rightQuietZonePassed, centerQuietZonePassed;
    }

    public class SRPElementPropertiesManaged
    {
        public bool black;
        public float elementLeft, elementRight;
        public int elementMin, elementMax;
        public bool hasTheoreticalWidth;
        public float theoreticalElementWidth, theoreticalModuleCount;
        public bool isLeftQZ, isRightQZ, isCenterQZ, isLeftOfLeftQZ, isRightOfRightQZ;
    }

    public class DMXVerificationInfoManaged
    {
        public uint areaID;
        public bool histogramDataIsValid;
        public bool symbolDecoded;
        public uint[] symbolAreaHistogram = new uint[256];
        public uint[] centersHistogram = new uint[256];
        public uint globalThreshold;
        public uint darkMean;
        public uint lightMean;
        public byte rMin;
        public byte rMax;
        public int newGrade;
    }
}
