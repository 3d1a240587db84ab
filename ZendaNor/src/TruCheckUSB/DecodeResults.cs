/*
 * Carries one decode's outcome as event data: the symbology, the decoded text and grade strings
 * under several print-quality standards.
 */
using System;

namespace TruCheckUSB
{
    [Serializable]
    public class DecodeResults : EventArgs
    {
        /// <summary>
        /// Starts false, so a new instance reads as not valid until a decoder sets it.
        /// </summary>
        public bool resultValid = false;
        public string symbology;
        public string dataDetail;
        public string decodedData;
        public string as9132Grade;
        public string iso15415Grade;
        public string iso16022Grade;
        public string advancedDetail;
        public string genCharacteristic;
        public string printQualityParam;
        public string mil130FormatGrade;
        public string mil130QualityGrade;
    }
}
