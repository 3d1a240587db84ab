/*
 * Holds one summary row of a verification report as text properties: symbology, overall grade,
 * application standard, symbol data, per-standard grades, parsing grade and acceptance criteria,
 * each null until set.
 */
namespace TruCheckMulti
{
    /// <summary>
    /// Summary line of a verification report
    /// </summary>
    public class SummaryReport
    {
        public string symbologyType { get; set; }
        public string overallGrade { get; set; }
        public string applicationStandard { get; set; }
        public string symbolData { get; set; }
        public string isoGrade { get; set; }
        public string as9132Grade { get; set; }
        public string iso16022Grade { get; set; }
        public string parsingGrade { get; set; }
        public string acceptanceCriteria { get; set; }

        public SummaryReport()
        {
        }
    }
}
