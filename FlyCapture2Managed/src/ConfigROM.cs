/*
 * Groups a set of identification values as unsigned fields plus one string. There is no
 * constructor, so every uint starts at zero and keyword starts null until set. Each property
 * copies its value into and out of a private field, with no checks and no derived values.
 */
namespace FlyCapture2Managed
{
    public class ConfigROM
    {
        private uint _nodeVendorId;
        public uint nodeVendorId
        {
            get { return this._nodeVendorId; }
            set { this._nodeVendorId = value; }
        }
        /// <summary>
        /// The chip ID is stored as separate high and low 32-bit halves; nothing here combines
        /// them.
        /// </summary>
        private uint _chipIdHi;
        public uint chipIdHi
        {
            get { return this._chipIdHi; }
            set { this._chipIdHi = value; }
        }
        private uint _chipIdLo;
        public uint chipIdLo
        {
            get { return this._chipIdLo; }
            set { this._chipIdLo = value; }
        }
        private uint _unitSpecId;
        public uint unitSpecId
        {
            get { return this._unitSpecId; }
            set { this._unitSpecId = value; }
        }
        private uint _unitSWVer;
        public uint unitSWVer
        {
            get { return this._unitSWVer; }
            set { _unitSWVer = value; }
        }
        private uint _unitSubSWVer;
        public uint unitSubSWVer
        {
            get { return this._unitSubSWVer; }
            set { this._unitSubSWVer = value; }
        }
        /// <summary>
        /// The four vendorUniqueInfo values are independent slots numbered 0 to 3, not an array, so
        /// each one is read and written on its own.
        /// </summary>
        private uint _vendorUniqueInfo0;
        public uint vendorUniqueInfo0
        {
            get { return this._vendorUniqueInfo0; }
            set { this._vendorUniqueInfo0 = value; }
        }
        private uint _vendorUniqueInfo1;
        public uint vendorUniqueInfo1
        {
            get { return this._vendorUniqueInfo1; }
            set { this._vendorUniqueInfo1 = value; }
        }
        private uint _vendorUniqueInfo2;
        public uint vendorUniqueInfo2
        {
            get { return this._vendorUniqueInfo2; }
            set { this._vendorUniqueInfo2 = value; }
        }
        private uint _vendorUniqueInfo3;
        public uint vendorUniqueInfo3
        {
            get { return this._vendorUniqueInfo3; }
            set { this._vendorUniqueInfo3 = value; }
        }
        /// <summary>
        /// keyword is a single string and stays null until assigned.
        /// </summary>
        private string _keyword;
        public string keyword
        {
            get { return this._keyword; }
            set { this._keyword = value; }
        }
    }
}
