/*
 * Holds calibration values and saves them through the ISerializable pattern: GetObjectData writes
 * six named entries and the matching constructor reads them back under the same names. The
 * parameterless constructor's defaults (v0 16, v1 220, shutter 1.2, correctionV0 5) leave
 * brightness and white_mean at 0.
 */
using System;
using System.Runtime.Serialization;

namespace TruCheckUSB
{
    [Serializable]
    public class CalibrationSettings : ISerializable
    {
        public int brightness;

        public int white_mean;
        public double shutter;

        public int v0;
        public int v1;

        public int correctionV0;

        public CalibrationSettings()
        {
            v0 = 16;
            v1 = 220;
            shutter = 1.2;
            correctionV0 = 5;

        }

        /// <summary>
        /// The key names written here must match those read in the deserialization constructor;
        /// renaming one on either side makes the read fail.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            info.AddValue("v0", v0, typeof(Int32));
            info.AddValue("v1", v1, typeof(Int32));
            info.AddValue("white_mean", white_mean, typeof(Int32));
            info.AddValue("brightness", brightness, typeof(Int32));
            info.AddValue("correctionV0", correctionV0, typeof(Int32));
            info.AddValue("shutter", shutter, typeof(double));

        }

        /// <summary>
        /// Used by the serializer when it rebuilds the object. A missing key or a failed cast lands
        /// in the catch, which puts back four defaults, though not brightness or white_mean, and
        /// rethrows, so deserialization still fails.
        /// </summary>
        public CalibrationSettings(SerializationInfo info, StreamingContext context)
        {

            try
            {
                v0 = (Int32)info.GetValue("v0", typeof(Int32));
                v1 = (Int32)info.GetValue("v1", typeof(Int32));
                white_mean = (Int32)info.GetValue("white_mean", typeof(Int32));
                brightness = (Int32)info.GetValue("brightness", typeof(Int32));
                correctionV0 = (Int32)info.GetValue("correctionV0", typeof(Int32));
                shutter = (Double)info.GetValue("shutter", typeof(double));
            }
             
            catch
            {
                v0 = 16;
                v1 = 220;
                shutter = 1.2;
                correctionV0 = 5;
                throw;
            }
        }
    }
}
