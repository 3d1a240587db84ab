using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace TruCheckUSB
{
    /// <summary>
    /// Serializable class for DateTime
    /// </summary>
    class RalmevioDateTime : IXmlSerializable, IComparable<RalmevioDateTime>
    {
        /// <summary>
        /// Compared by this value alone, so two instances with the same time compare as equal.
        /// </summary>
        private DateTime timestamp;
        /// <summary>
        /// No param constructor
        /// </summary>
        public RalmevioDateTime()
        {
            // With no input the value is the earliest possible time, so it sorts before any parsed
            // value.
            timestamp = DateTime.MinValue;
        }

        /// <summary>
        /// Constructor with string as input
        /// </summary>
        /// <param name="timeString">Time in string</param>
        public RalmevioDateTime(string timeString)
        {
            //datetime from string
            DateTime tStamp = Convert.ToDateTime(timeString);
            //assing
            timestamp = tStamp;
        }

        /// <summary>
        /// Comparer
        /// </summary>
        /// <param name="obj1">Object to be checked</param>
        /// <returns></returns>
        public int CompareTo(RalmevioDateTime obj1)
        {
            //get timestamp
            DateTime objTime = obj1.TimeStamp;
            //compare
            return DateTime.Compare(timestamp, objTime);
        }

        /// <summary>
        /// Serializer overridden methods - GetSchema - return null
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            // No schema is supplied; the XML form is just the formatted text of the time.
            return null;
        }

        /// <summary>
        /// Serializer overridden method ReadXml
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(XmlReader reader)
        {
            //read XML and convert to datetime
            DateTime tStamp = Convert.ToDateTime(reader.ReadElementContentAsString());
            //store time
            timestamp = tStamp;
        }

        /// <summary>
        /// Serializer overridden method ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            //return string representation of datetime
            return timestamp.ToString("ddd dd-MMM-yyyy hh:mm:ss tt");
        }

        /// <summary>
        /// Serializer overridden method to write as XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            //write the datetime in the round-trip format, which ReadXml reads back whole in any culture
            writer.WriteString(timestamp.ToString("o"));
        }

        /// <summary>
        /// Gets the timestamp
        /// </summary>
        public DateTime TimeStamp
        {
            // Read-only: the value is set only by the constructors or by ReadXml.
            get { return timestamp; }
        }
    }
}
