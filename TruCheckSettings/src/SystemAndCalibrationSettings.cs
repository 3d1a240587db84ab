using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Reflection;

namespace TruCheckUSB
{
    /// <summary>
    /// Container class that stores all user and verification settings in a serializable object.
    /// </summary>
    [Serializable()]
    internal class OldSystemSettings
    {
        public bool verifyDmx;
        public bool verifyQr;
        public bool verifyPharma;
        public bool verifyPdf;
        public bool verifyRss;
        public bool verifyUpdf;
        public bool verifyUpcSup;
        public int uccMode;

        public bool enableI25;
        public bool enableDotPeen;
		public bool enableNegative;
        public bool enableDpmGrade;
        public bool enableAvgAngles;
        public bool enableAutoPrint;
        public bool enableInvertImage;
        public bool enableMil130FormatCheck;

        public bool printSrp;
        public bool printGrid;
        public bool printAve;
        public bool printCws;
        public bool printTrad;
        public bool printSec;
        public bool printBars;
        public bool printAim;
        public bool printAs9132;
        public bool printMil130Grade;
        public bool printIsoAs;
        public bool metricSystem;
        public bool printValueGrid;

        public bool drawSquareImage;

        public bool saveReport;
        public bool outputPDF;
        public bool outputHTML;
        public bool outputTXT;
        public bool outputCSV;
        public bool outputWDO;
        public bool pdfAppendMode;
        public bool pdfBatchMode;

        public bool restrictSettings;
        public bool restrictCalibration;

        public int stickMax;
        public int stickMin;
        public int remindToCal;
        public string passGrade;
        public string txtInclNd;
        public string txtLedMode;
        public string txtImgAper;

        public string userPass;
        public string currUserName;
        public string boardSerial;
        public string lastCalDate;
        public string excelFile;
        public string reportPath;
        public string reportFileToAppend;
        public SelectedLighting lastSelectedLights;
        

        /// <summary>
        /// Default constructor that sets some default settings.
        /// </summary>
        private OldSystemSettings()
        {
            metricSystem = false;
            printValueGrid = false;
            enableInvertImage = false;
            restrictSettings = false;
            restrictCalibration = false;
            remindToCal = 0;
            userPass = "user";

            passGrade = "Don't Check";
            txtInclNd = "0";
            txtLedMode = "0";
            txtImgAper = "0";
            boardSerial = "";
            lastCalDate = "";
            excelFile = "Not Set";
            reportPath = "Not Set";
            reportFileToAppend = "Not Set";
            lastSelectedLights = SelectedLighting.Q45;
        }
    }

    /// <summary>
    /// Maps type names found in saved settings streams to types in the running assembly, so that
    /// data saved by older releases can still load.
    /// </summary>
    class CrossVersionDeserializationBinder : SerializationBinder
    {
        public int majorRev = 0;
        public int minorRev = 0;
        public int build = 0;
        /// <summary>
        /// Set on every BindToType call. It ends up showing whether the last type bound came from
        /// an assembly with a different version string.
        /// </summary>
        public bool needsUpdating = false;

        public int MajorRev
        {
            get
            {
                return majorRev;
            }
        }

        public int MinorRev
        {
            get
            {
                return minorRev;
            }
        }

        public int Build
        {
            get
            {
                return build;
            }
        }

        public bool ObjectVersionUpdated
        {
            get
            {
                return needsUpdating;
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = null;
            //This is cheesy, but until we get something that works better, we'll continue usint it.
            //We're dealing with the fields of this class not changing AT ALL. Any and all versions
            //with earlier assembly identifiers should be treated as the old class, versions of the same
            //rev or newer get the current assembly. Check the names of the classes first (it's faster),
            //then check the names of the assemblies for the class.

            NumberFormatInfo nfo = NumberFormatInfo.InvariantInfo;
            string currentAssemblyName = Assembly.GetExecutingAssembly().FullName;

            int index = currentAssemblyName.IndexOf(",");
            int index2 = currentAssemblyName.IndexOf(",", index + 1);
            string currAssembly = currentAssemblyName.Substring(index + 10, index2 - (index + 10));
            
            index = assemblyName.IndexOf(",");
            index2 = assemblyName.IndexOf(",", index + 1);
            // The incoming name must have the same "Name, Version=..., ..." shape. Without a
            // second comma, Substring throws.
            assemblyName = assemblyName.Substring(index + 10, index2 - (index + 10));

            if (assemblyName.Equals(currAssembly))
            {
                this.needsUpdating = false;
            }
            else
            {
                this.needsUpdating = true;
            }

            // Reads the first three dot-separated parts as major, minor and build. A fourth part
            // is required, or the last IndexOf returns -1 and Substring throws. Each part must
            // also fit in Int16.
            index2 = assemblyName.IndexOf(".");
            majorRev = Convert.ToInt16(assemblyName.Substring(0, index2), nfo);
            index = index2 + 1;
            index2 = assemblyName.IndexOf(".", index);
            minorRev = Convert.ToInt16(assemblyName.Substring(index, index2 - index), nfo);
            index = index2 + 1;
            index2 = assemblyName.IndexOf(".", index);
            build = Convert.ToInt16(assemblyName.Substring(index, index2 - index), nfo);

            // The parts are compared as one ordered version, so any release up to and including
            // 2.2.3 (such as 1.5.0 or 2.0.5) is mapped to the old layout.
            if (typeName.Equals("TruCheckUSB.SystemSettings") &&
                (majorRev < 2 || (majorRev == 2 && (minorRev < 2 || (minorRev == 2 && build <= 3)))))
            {
                typeName = "TruCheckUSB.OldSystemSettings";
            }
            else if (typeName.Equals("TruCheckUSB.DpmCalibrationSettings"))
            {
                typeName = "TruCheckUSB.CalibrationSettings";
            }
            else if (typeName.IndexOf("TruCheckRemote") != -1)
            {
                typeName = typeName.Replace("TruCheckRemote", "TruCheckUSB");
            }

            // Every type is resolved against the running assembly, whatever assembly the stream
            // names. A name not found there is taken only from the core library's System,
            // System.Collections and System.Collections.Generic namespaces (the settings hold a
            // List<string>), never as a delegate; any other type is refused and the read throws.
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, currentAssemblyName));
            if (typeToDeserialize == null)
            {
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, typeof(object).Assembly.FullName), false);
                if (typeToDeserialize == null || typeof(Delegate).IsAssignableFrom(typeToDeserialize)
                    || typeToDeserialize.FullName == "System.DelegateSerializationHolder"
                    || (typeToDeserialize.Namespace != "System" && typeToDeserialize.Namespace != "System.Collections" && typeToDeserialize.Namespace != "System.Collections.Generic"))
                {
                    throw new SerializationException("Unexpected type in settings file: " + typeName);
                }
            }

            return typeToDeserialize;
        }
    }
}
