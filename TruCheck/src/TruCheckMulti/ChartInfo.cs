using System.Windows.Media;

namespace TruCheckMulti
{
    /// <summary>
    /// One bar of the grade chart
    /// </summary>
    public class ChartInfo
    {
        /// <summary>
        /// Plain settable data with no checks; barColor may hold any WPF Brush.
        /// </summary>
        public string nameGrades { get; set; }
        public int numGrades { get; set; }
        public Brush barColor { get; set; }

        public ChartInfo()
        {
        }
    }
}
