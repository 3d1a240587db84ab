/*
 * Holds one row of a lights report (symbology, lights configuration label, overall grade and data,
 * plus a selection flag), all exposed as read/write properties.
 */
using System;

namespace TruCheckUSB
{
    class LightsReport
    {
        private string symbology;
        private string lightsConfig;
        private string overallGrade;
        private string overallData;
        private bool isChecked;

        public LightsReport(string str, int lights, string grade, string data)
        {
            symbology = str;
            // Maps the lights number to a label: 0 and 1 give 45Q, 2 and 9 give 30Q, 3, 4, 10 and
            // 11 give 30T, 5 to 8 and 12 to 15 give 30S, and 16 gives 90. Any other value, such as
            // 17 or -1, matches no branch and leaves lightsConfig null.
            if (lights == 0 || lights == 1)
                lightsConfig = "45Q";
            else if (lights == 2 || lights == 9)
                lightsConfig = "30Q";
            else if (lights == 3 || lights == 4 || lights == 10 || lights == 11)
                lightsConfig = "30T";
            else if (lights == 5 || lights == 6 || lights == 7 || lights == 8 || lights == 12 || lights == 13 || lights == 14 || lights == 15)
                lightsConfig = "30S";
            else if (lights == 16)
                lightsConfig = "90";

            overallGrade = grade;
            overallData = data;
            isChecked = false;
        }

        public String Data
        {
            get { return overallData; }
            set { overallData = value; }
        }

        public String Overall_Grade
        {
            get { return overallGrade; }
            set { overallGrade = value; }
        }

        public String Light_Configuration
        {
            get { return lightsConfig; }
            set { lightsConfig = value; }
        }

        public String Symbology
        {
            get { return symbology; }
            set { symbology = value; }
        }

        public bool Select
        {
            get { return isChecked; }
            set { isChecked = value; }
        }
    }
}
