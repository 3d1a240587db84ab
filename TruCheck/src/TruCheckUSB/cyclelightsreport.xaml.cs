/*
 * Window that keeps an entry count, a per-light configuration array and the controller passed in
 * by its creator. The print button asks that controller to print an overall report to
 * overallReport.txt. Close ends the dialog with a true result.
 */
namespace TruCheckUSB
{
    using System;
    using System.Windows;

    public partial class CycleLightsReport : Window
    {

        private ZendaNor zendaNor;

        private int entriesNum;

        private short[] lightsConfig;

        public CycleLightsReport()
        {
            this.InitializeComponent();
        }

        public CycleLightsReport(int index, short[] lightsDPM, ZendaNor truchkControl): this()
        {
            int num = 0;
            this.entriesNum = index;
            this.lightsConfig = lightsDPM;
            this.zendaNor = truchkControl;
            for (int i = 0; i < lightsDPM.Length; i++)
            {
                if (lightsDPM[i] == 1)
                {
                    num++;
                }
            }
        }

        private void DataGridView_BackColorChanged(object sender, EventArgs e)
        {
        }

        private void buttonPrintOverall_Click(object sender, EventArgs e)
        {
            this.zendaNor.PrintReport(false, "overallReport.txt");
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to true reports a normal close to the ShowDialog caller.
            base.DialogResult = true;
            base.Close();
        }

    }
}
