using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Xunit;

namespace Tests.ZendaNor
{
    public class RalmevioDateTimeTests
    {
        // WriteXml then ReadXml gives back the same time, afternoon and sub-second parts included,
        // under a culture that has no AM/PM designators. The class is internal to ZendaNor.
        [Fact]
        public void TimeWrittenAsXmlReadsBackWhole()
        {
            Type type = typeof(TruCheckUSB.Report).Assembly.GetType("TruCheckUSB.RalmevioDateTime", true);
            CultureInfo restore = Thread.CurrentThread.CurrentCulture;
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.DateTimeFormat.AMDesignator = "";
            culture.DateTimeFormat.PMDesignator = "";
            try
            {
                Thread.CurrentThread.CurrentCulture = culture;
                var time = (IXmlSerializable)Activator.CreateInstance(type, "2026-12-17T15:04:05.1234567");
                var text = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    writer.WriteStartElement("time");
                    time.WriteXml(writer);
                    writer.WriteEndElement();
                }
                var back = (IXmlSerializable)Activator.CreateInstance(type);
                using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
                {
                    reader.MoveToContent();
                    back.ReadXml(reader);
                }
                Assert.Equal(type.GetProperty("TimeStamp").GetValue(time), type.GetProperty("TimeStamp").GetValue(back));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = restore;
            }
        }
    }
}
