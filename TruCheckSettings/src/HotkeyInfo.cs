/*
 * Holds two double values, begin and length, which default to 0.25 and 0.75. They are written to
 * and read from serialization under the keys "begin" and "length".
 */
using System;
using System.Runtime.Serialization;

namespace TruCheckUSB
{
	[Serializable]
	class HotkeyInfo : ISerializable
	{
		public double begin;
		public double length;

		public HotkeyInfo()
		{
			begin = 0.25;
			length = 0.75;
		}

		public HotkeyInfo(double start, double len)
		{
			begin = start;
			length = len;
		}

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("begin", this.begin, typeof(double));
            info.AddValue("length", this.length, typeof(double));
        }

		public HotkeyInfo(SerializationInfo info, StreamingContext context)
		{
			try 
			{
				begin = info.GetDouble("begin"); 
				length = info.GetDouble("length");
			}
			catch  
			{
				// If either value cannot be read, both fields go back to their defaults, but the
				// rethrow still makes deserialization fail.
				begin = 0.25;
				length = 0.75;
				throw;
			}
		}

        #endregion
    }
}
