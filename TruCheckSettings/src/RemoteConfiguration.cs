/*
 * Stores identifying data for a remote device as five strings and two integers. The parameterless
 * constructor fills them with placeholder values, and ISerializable round-trips them under
 * underscore-prefixed keys. GetObjectData and the serialization constructor must use the same
 * seven key names. The order of the entries does not matter, because SerializationInfo looks each
 * one up by name.
 */
using System;
using System.Runtime.Serialization;

namespace TruCheckUSB
{
    /// <summary>
    /// Defines configuration data about a Remote device.
    /// </summary>
    [Serializable]
    public class RemoteConfiguration : ISerializable
    {
        public string Serial { get; set; }
        public string UniqueID { get; set; }
        public string FirmwareRev { get; set; }
        public string DateOfFirstUse { get; set; }
        public string DateOfManufacture { get; set; }
        public int Assembly { get; set; }
        public int AssemblyRev { get; set; }

        public RemoteConfiguration()
        {
            // These are placeholder values used until real device data is assigned; the dates are
            // kept as text, so "Unknown" is an ordinary value.
            Serial = "TC-DMO-DEMO-001";
            UniqueID = "FFFFFFFFFFFFFFFF";
            FirmwareRev = "0.0";
            DateOfFirstUse = "Unknown";
            DateOfManufacture = "Unknown";
            Assembly = 0;
            AssemblyRev = 0;
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_serial", this.Serial, typeof(string));
            info.AddValue("_uniqueID", this.UniqueID, typeof(string));
            info.AddValue("_dofu", this.DateOfFirstUse, typeof(string));
            info.AddValue("_dom", this.DateOfManufacture, typeof(string));
            info.AddValue("_firmwareRev", this.FirmwareRev, typeof(string));
            info.AddValue("_assembly", this.Assembly, typeof(int));
            info.AddValue("_assemblyRev", this.AssemblyRev, typeof(int));
        }

        public RemoteConfiguration(SerializationInfo info, StreamingContext context)
        {
            // No read here is guarded, so data missing any of the seven keys throws a
            // SerializationException and the object cannot be deserialized.
            Serial = info.GetString("_serial");
            UniqueID = info.GetString("_uniqueID");
            FirmwareRev = info.GetString("_firmwareRev");
            DateOfFirstUse = info.GetString("_dofu");
            DateOfManufacture = info.GetString("_dom");
            Assembly = info.GetInt32("_assembly");
            AssemblyRev = info.GetInt32("_assemblyRev");
        }

        #endregion
    }
}
