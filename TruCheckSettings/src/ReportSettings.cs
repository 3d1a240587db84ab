/*
 * Holds fifteen on/off switches that choose which sections a report prints, each exposed through a
 * print-prefixed property and persisted through ISerializable. By default the first nine flags are
 * off, and the ISO, DPM, AIM and AS9132 detail flags and the image flag are on. The clock-track
 * flag (AS9132detailsAdv) is off by default. The copy constructor reads each flag through the
 * public properties. The serialization constructor accepts data that lacks some entries and leaves
 * those flags false.
 */
using System;
using System.Runtime.Serialization;

namespace TruCheckUSB
{
    [Serializable]
    class ReportSettings : ISerializable
    {
        /// <summary>
        /// First group of flags; the parameterless constructor sets all nine to false.
        /// </summary>
        private bool CodeWords;
        private bool CodewordYield;
        private bool AsciiValues;
        private bool TradParams;
        private bool Grid;
        private bool ValueGrid;
        private bool ModulationValues;
        private bool EccDetails;
        private bool SRP;

        /// <summary>
        /// Second group; the parameterless constructor sets all of these to true except
        /// AS9132detailsAdv.
        /// </summary>
        private bool ISOdetails;
        private bool DPMdetails;
        private bool AIMdetails;
        private bool AS9132details;
        private bool AS9132detailsAdv;
        private bool Image;

        public ReportSettings()
        {
            CodeWords = false;
            CodewordYield = false;
            AsciiValues = false;
            TradParams = false;
            Grid = false;
            ValueGrid = false;
            ModulationValues = false;
            EccDetails = false;
            SRP = false;

            ISOdetails = true;
            DPMdetails = true;
            AIMdetails = true;
            AS9132details = true;
            AS9132detailsAdv = false;
            Image = true;
        }

        /// <summary>
        /// Copies every flag from another instance; repSettings must not be null, since every line
        /// dereferences it.
        /// </summary>
        public ReportSettings(ReportSettings repSettings)
        {
            this.CodeWords = repSettings.printCodeWords;
            this.CodewordYield = repSettings.printCodewordYield;
            this.AsciiValues = repSettings.printASCIIValues;
            this.TradParams = repSettings.printTradParams;
            this.Grid = repSettings.printGrid;
            this.ValueGrid = repSettings.printValueGrid;
            this.ModulationValues = repSettings.printModulationValues;
            this.EccDetails = repSettings.printSec_EccDetails;
            this.SRP = repSettings.printSRP;

            this.ISOdetails = repSettings.printISOdetails;
            this.DPMdetails = repSettings.printDPMdetails;
            this.AIMdetails = repSettings.printAIMdetails;
            this.AS9132details = repSettings.printAS9132details;
            // The clock-track property is backed by the AS9132detailsAdv field, so the property
            // name differs from both the field name and the serialized key.
            this.AS9132detailsAdv = repSettings.printAS9132ClockTrackDetails;
            this.Image = repSettings.printImage;
        }

        public bool printCodeWords
        {
            get { return CodeWords; }
            set { CodeWords = value; }
        }

        public bool printCodewordYield
        {
            get { return CodewordYield; }
            set { CodewordYield = value; }
        }

        public bool printASCIIValues
        {
            get { return AsciiValues; }
            set { AsciiValues = value; }
        }

        public bool printTradParams
        {
            get { return TradParams; }
            set { TradParams = value; }
        }

        public bool printGrid
        {
            get { return Grid; }
            set { Grid = value; }
        }

        public bool printValueGrid
        {
            get { return ValueGrid; }
            set { ValueGrid = value; }
        }

        public bool printModulationValues
        {
            get { return ModulationValues; }
            set { ModulationValues = value; }
        }

        /// <summary>
        /// Backed by the EccDetails field; the serialized key is "EccDetails", not the property
        /// name.
        /// </summary>
        public bool printSec_EccDetails
        {
            get { return EccDetails; }
            set { EccDetails = value; }
        }

        public bool printSRP
        {
            get { return SRP; }
            set { SRP = value; }
        }

        public bool printISOdetails
        {
            get { return ISOdetails; }
            set { ISOdetails = value; }
        }

        public bool printAIMdetails
        {
            get { return AIMdetails; }
            set { AIMdetails = value; }
        }

        public bool printDPMdetails
        {
            get { return DPMdetails; }
            set { DPMdetails = value; }
        }

        public bool printAS9132details
        {
            get { return AS9132details; }
            set { AS9132details = value; }
        }

        public bool printAS9132ClockTrackDetails
        {
            get { return AS9132detailsAdv; }
            set { AS9132detailsAdv = value; }
        }

        public bool printImage
        {
            get { return Image; }
            set { Image = value; }
        }

        /// <summary>
        /// Writes all fifteen flags under their field names. These keys are exactly what the
        /// serialization constructor looks up, so changing one here without changing the reader
        /// stops saved settings from loading that flag.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CodeWords", this.CodeWords);
            info.AddValue("CodewordYield", this.CodewordYield);
            info.AddValue("AsciiValues", this.AsciiValues);
            info.AddValue("TradParams", this.TradParams);
            info.AddValue("Grid", this.Grid);
            info.AddValue("ValueGrid", this.ValueGrid);
            info.AddValue("ModulationValues", this.ModulationValues);
            info.AddValue("EccDetails", this.EccDetails);
            info.AddValue("SRP", this.SRP);

            info.AddValue("ISOdetails", this.ISOdetails);
            info.AddValue("DPMdetails", this.DPMdetails);
            info.AddValue("AIMdetails", this.AIMdetails);
            info.AddValue("AS9132details", this.AS9132details);
            info.AddValue("AS9132detailsAdv", this.AS9132detailsAdv);
            info.AddValue("Image", this.Image);
        }

        public ReportSettings(SerializationInfo info, StreamingContext context)
        {
            // Any SerializationException from the first fourteen reads is caught and swallowed.
            // Every flag not yet read then stays at the runtime default of false, not the
            // constructor defaults, because the parameterless constructor does not run here. For
            // example, if the Grid entry is missing, CodeWords, AsciiValues and TradParams keep
            // their stored values. Grid through Image, and CodewordYield, all end up false, so
            // even ISOdetails and Image come out off.
            try
            {
                CodeWords = info.GetBoolean("CodeWords");
                AsciiValues = info.GetBoolean("AsciiValues");
                TradParams = info.GetBoolean("TradParams");
                Grid = info.GetBoolean("Grid");
                ValueGrid = info.GetBoolean("ValueGrid");
                ModulationValues = info.GetBoolean("ModulationValues");
                EccDetails = info.GetBoolean("EccDetails");
                SRP = info.GetBoolean("SRP");

                ISOdetails = info.GetBoolean("ISOdetails");
                DPMdetails = info.GetBoolean("DPMdetails");
                AIMdetails = info.GetBoolean("AIMdetails");
                AS9132details = info.GetBoolean("AS9132details");
                AS9132detailsAdv = info.GetBoolean("AS9132detailsAdv");
                Image = info.GetBoolean("Image");

                // CodewordYield is read last, in its own try block. A missing CodewordYield entry
                // then sets only that flag to false and leaves the fourteen flags already read
                // intact.
                try
                {
                    CodewordYield = info.GetBoolean("CodewordYield");
                }
                catch (SerializationException)
                {
                    this.CodewordYield = false;
                }
            }
            catch (SerializationException) { }
        }
    }
}
