using System;
namespace TruCheckUSB
{
    /// <summary>
    /// This a generic type for creating a User Setting that will be available to the installed OS driver.
    /// Holds information for what type of value it is as well as min/max values if applicable.
    /// All setting ID's values are defined by the OS drivers, and will not change once set. This ID value is in a "hidden" field, 
    /// and can only be set through a constructor.
    /// NOTE: When using this class you MUST make sure that the setting being set exists already.
    /// </summary>
    public class TCSetting : IComparable
    {
        private Type _valueType;
        private ushort _uniqueID;
        private string _description;
        private Object _value;
        private Object _minValue;
        private Object _maxValue;
        private Object _defaultValue;

        public Type ValueType { get { return _valueType; } }
        public UInt16 ID { get { return (UInt16)_uniqueID; } }
        public String Description { get { return _description; } }
        public Object MinValue { get { return _minValue; } }
        public Object MaxValue { get { return _maxValue; } }
        public Object DefaultValue { get { return _defaultValue; } }

        /// <summary>
        /// Rejects any value whose exact runtime type differs from the default value's type, so an
        /// Int32 setting will not accept a Double or a boxed Int16. A null value or a setting with
        /// no type throws instead.
        /// </summary>
        public Object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // NEVER allow author to change value type
                if (_valueType != value.GetType())
                    throw new InvalidCastException("Cannot convert " + value.GetType().ToString() + " to " +
                        _valueType.ToString() + ". A value of type " + _valueType.ToString() + " is required");

                // If author has specified min/max value, then enforce them.
                if (_minValue != null && _maxValue != null)
                {
                    bool outOfRange = false;
                    if (_valueType == typeof(Int32))
                    {
                        if ((Int32)value < (Int32)_minValue || (Int32)value > (Int32)_maxValue)
                            outOfRange = true;
                    }
                    else if (_valueType == typeof(Double))
                    {
                        if ((Double)value < (Double)_minValue || (Double)value > (Double)_maxValue)
                            outOfRange = true;
                    }

                    if (outOfRange)
                        throw new ArgumentOutOfRangeException("Value", String.Format("{0} is not in the valid range ({1} to {2}) for {3}", value, _minValue, _maxValue, _uniqueID));
                }

                // All checks passed, set the value
                _value = value;
            }
        }

        /// <summary>
        /// DO NOT USE THIS UNLESS YOU QUALIFY IT FULLY I.E. USE (OneD x), (TwoD y), OR (Global z)
        /// </summary>
        /// <param name="id"></param>
        public TCSetting(UInt16 id)
        {
            // This overload leaves the type, bounds and default null, so the first Value
            // assignment throws. It is useful mainly as a lookup key for Equals.
            _uniqueID = id;
        }

        /// <summary>
        /// Used to define a new OneD type setting.
        /// This value is NOT checked against the valid OneD settings, so authors need to be careful that the values they are using are correct and match the supported version.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="description"></param>
        public TCSetting(OneD id, Object defaultValue, Object minValue, Object maxValue, String description) :
            this(defaultValue, minValue, maxValue, description)
        {
            // The shared constructor runs first, then the ID is cast from the enum. The enum's
            // values must fit in UInt16.
            _uniqueID = (UInt16)id;
        }

        /// <summary>
        /// Used to define a new TwoD type setting.
        /// This value is NOT checked against the valid TwoD settings, so authors need to be careful that the values they are using are correct and match the supported version.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="description"></param>
        public TCSetting(TwoD id, Object defaultValue, Object minValue, Object maxValue, String description) :
            this(defaultValue, minValue, maxValue, description)
        {
            _uniqueID = (UInt16)id;
        }

        /// <summary>
        /// Used to define a new Global type setting.
        /// This value is NOT checked against the valid Global settings, so authors need to be careful that the values they are using are correct and match the supported version.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="description"></param>
        public TCSetting(Global id, Object defaultValue, Object minValue, Object maxValue, String description) :
            this(defaultValue, minValue, maxValue, description)
        {
            _uniqueID = (UInt16)id;
        }

        /// <summary>
        /// The same definitions without a description, or without bounds and description.
        /// </summary>
        public TCSetting(OneD id, Object defaultValue, Object minValue, Object maxValue) :
            this(id, defaultValue, minValue, maxValue, null) { }

        public TCSetting(OneD id, Object defaultValue) : this(id, defaultValue, null, null, null) { }

        public TCSetting(TwoD id, Object defaultValue, Object minValue, Object maxValue) :
            this(id, defaultValue, minValue, maxValue, null) { }

        public TCSetting(Global id, Object defaultValue, Object minValue, Object maxValue) :
            this(id, defaultValue, minValue, maxValue, null) { }

        public TCSetting(Global id, Object defaultValue) : this(id, defaultValue, null, null, null) { }

        /// <summary>
        /// Basic equals override. Will compare either TCSetting's ID or a Number.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            bool equals = false;

            if (obj is TCSetting)
            {
                TCSetting setting = obj as TCSetting;
                equals = _uniqueID.Equals(setting._uniqueID);
            }
            else if (obj is UInt16)
            {
                UInt16 id = (UInt16)obj;
                equals = _uniqueID.Equals(id);
            }

            return equals;
        }

        /// <summary>
        /// Hashes only the ID, in line with Equals, so settings can serve as keys by ID.
        /// </summary>
        public override int GetHashCode()
        {
            return _uniqueID.GetHashCode();
        }

        private TCSetting() { }

        /// <summary>
        /// Basic constructor used to define a new setting.
        /// </summary>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="description"></param>
        private TCSetting(Object defaultValue, Object minValue, Object maxValue, String description)
        {
            // Assign all fields
            _valueType = defaultValue != null ? defaultValue.GetType() : null;
            _description = description;
            _minValue = minValue;
            _maxValue = maxValue;
            _defaultValue = defaultValue;
        }

        /// <summary>
        /// Sorts by ID only. Comparing with null or a non-TCSetting throws.
        /// </summary>
        int IComparable.CompareTo(Object obj)
        {
            if (obj is TCSetting)
            {
                TCSetting thisObj = obj as TCSetting;
                return _uniqueID.CompareTo(thisObj._uniqueID);
            }
            
            throw new ArgumentException("Object is not a TCSetting");
        }
    }
}
