/*
 * Holds one list-box entry as four text values, WidFileName, ScenarioTitle, BarcodeCategory and
 * TalkingPointsFileName, each set through properties after construction.
 */
namespace TruCheckUSB
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;

    public partial class VerificationSimulatorListBoxItem : UserControl
    {
        #region Properties

        public string WidFileName { get; set; }

        public string ScenarioTitle { get; set; }

        public string BarcodeCategory { get; set; }

        public string TalkingPointsFileName { get; set; }

        #endregion

        public VerificationSimulatorListBoxItem()
        {
            this.InitializeComponent();
        }
    }
}
