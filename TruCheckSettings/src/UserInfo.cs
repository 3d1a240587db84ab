/*
 * Holds user, company, logo, batch, job and product text plus two batch-handling options, all kept
 * in auto-properties and persisted through ISerializable. Serialized keys take the form
 * "<Name>k__BackingField", and the writer and the reader must agree on them exactly. Strings start
 * empty, and Validate turns any null string back into an empty one. Deserialization reads each
 * entry on its own, so a missing value falls back to its default without failing the whole object.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace TruCheckUSB
{
    [Serializable]
    public class UserInfo : ISerializable
    {
        /// <summary>
        /// Strings start empty rather than null and NoBatchSelection starts at SkipBatch. These are
        /// the same values the serialization constructor falls back to.
        /// </summary>
        public UserInfo()
        {
            UserName = "";
            CompanyName = "";
            LogoImageURL = "";
            BatchNumber = "";
            BatchAutoCapture = false;
            NoBatchSelection = NoBatchSelections.SkipBatch;
            JobNumber = "";
            ProductName = "";
        }
        /// <summary>
        /// Copies every property from source, which must not be null; strings are immutable, so
        /// sharing the references does not tie the two copies together.
        /// </summary>
        public UserInfo(UserInfo source)
        {
            this.UserName = source.UserName;
            this.CompanyName = source.CompanyName;
            this.LogoImageURL = source.LogoImageURL;
            this.BatchNumber = source.BatchNumber;
            this.BatchAutoCapture = source.BatchAutoCapture;
            this.NoBatchSelection = source.NoBatchSelection;
            this.JobNumber = source.JobNumber;
            this.ProductName = source.ProductName;
        }

        /// <summary>
        /// Replaces any null string property with an empty string; BatchAutoCapture and
        /// NoBatchSelection are value types and cannot be null.
        /// </summary>
        public void Validate()
        {
            if (this.UserName == null)      { UserName = ""; }
            if (this.CompanyName == null)   { CompanyName = ""; }
            if (this.LogoImageURL == null)  { LogoImageURL = ""; }
            if (this.BatchNumber == null)   { BatchNumber = ""; }
            if (this.JobNumber == null)     { JobNumber = ""; }
            if (this.ProductName == null)   { ProductName = ""; }
        }

        // access methods
        public string BatchNumber { get; set; }

        public string CompanyName { get; set; }

        public string JobNumber { get; set; }

        public string LogoImageURL { get; set; }

        public string ProductName { get; set; }

        public string UserName { get; set; }

        public bool BatchAutoCapture { get; set; }

        /// <summary>
        /// SkipBatch is the default in the parameterless constructor and also the fallback when
        /// deserialization cannot read this value.
        /// </summary>
        public enum NoBatchSelections
        {
            UserEntry,
            UseNoBatch,
            SkipBatch
        };

        public NoBatchSelections NoBatchSelection { get; set; }

        #region ISerializable Members

        /// <summary>
        /// Key names must match those read by the serialization constructor; the order of the
        /// AddValue calls does not matter because lookups are by name.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("<UserName>k__BackingField", this.UserName, typeof(string));
            info.AddValue("<JobNumber>k__BackingField", this.JobNumber, typeof(string));
            info.AddValue("<CompanyName>k__BackingField", this.CompanyName, typeof(string));
            info.AddValue("<BatchNumber>k__BackingField", this.BatchNumber, typeof(string));
            info.AddValue("<LogoImageURL>k__BackingField", this.LogoImageURL, typeof(string));
            info.AddValue("<ProductName>k__BackingField", this.ProductName, typeof(string));
            info.AddValue("<BatchAutoCapture>k__BackingField", this.BatchAutoCapture, typeof(bool));
            info.AddValue("<NoBatchSelection>k__BackingField", this.NoBatchSelection, typeof(NoBatchSelections));
		}

		/// <summary>
		/// Each entry is read inside its own try block, so one missing or unreadable value falls
		/// back to its default while the rest still load. For example, data without a JobNumber
		/// entry gives JobNumber "" and keeps every other stored value. A string stored as null is
		/// read back as null without an exception, and it stays null until Validate runs.
		/// </summary>
		public UserInfo(SerializationInfo info, StreamingContext context)
		{
			try { UserName = (string)info.GetValue("<UserName>k__BackingField", typeof(string)); }
			catch {UserName = ""; }

			try { JobNumber = (string)info.GetValue("<JobNumber>k__BackingField", typeof(string)); }
			catch {JobNumber = ""; }

			try { CompanyName = (string)info.GetValue("<CompanyName>k__BackingField", typeof(string)); }
			catch {CompanyName = ""; }

			try { BatchNumber = (string)info.GetValue("<BatchNumber>k__BackingField", typeof(string)); }
			catch {BatchNumber = "";}

			try { LogoImageURL = (string)info.GetValue("<LogoImageURL>k__BackingField", typeof(string)); }
			catch {LogoImageURL = ""; }

			try { ProductName = (string)info.GetValue("<ProductName>k__BackingField", typeof(string)); }
			catch {ProductName = ""; }

			try { BatchAutoCapture = (bool)info.GetValue("<BatchAutoCapture>k__BackingField", typeof(bool)); }
			catch { BatchAutoCapture = false; }

			try { NoBatchSelection = (NoBatchSelections)info.GetValue("<NoBatchSelection>k__BackingField", typeof(NoBatchSelections)); }
			catch { 
				NoBatchSelection = NoBatchSelections.SkipBatch;
            }
        }

        #endregion
    }
}
