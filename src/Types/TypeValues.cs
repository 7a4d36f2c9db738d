//+===========================================================================
// FILE DESCRIPTION:  TypeValues
//                    names of the value types of data elements and keys.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System;

    /// <summary>
    /// The value type names of keys and data elements (DataElement.Type, Key.Type). Several names
    /// stand for one value, as the callers spell them. Each name has a one-digit code, which is
    /// the type segment of an encoded Key.
    /// </summary>
    public static class TypeValues
    {
        // double, code 1
        public const string _double = "double";
        public const string DOUBLE = _double;
        public const string Double = _double;
        public const string DoubleType = _double;
        public const string DoubleValues = _double;

        // long, code 2
        public const string _long = "long";
        public const string LONG = _long;
        public const string Long = _long;
        public const string LongType = _long;

        // string, code 3
        public const string _string = "string";
        public const string STRING = _string;
        public const string String = _string;
        public const string StringType = _string;

        // unit of measure of a value element, code 4
        public const string UOM = "uom";
        public const string UNITOFMEASURE = UOM;
        public const string UOMValues = UOM;
        public const string UnitLongType = UOM;

        // code 5
        public const string DateTime = "datetime";

        // picture element, holds no saved value, code 6
        public const string IMAGE = "image";

        // technical requirement, named after its associated value element, code 7
        public const string TECHNICALREQUIREMENT = "technicalrequirement";

        /// <summary>
        /// Names by code; index 0 is "no type".
        /// </summary>
        private static readonly string[] names =
        {
            "", _double, _long, _string, UOM, DateTime, IMAGE, TECHNICALREQUIREMENT
        };

        /// <summary>
        /// The code of a type name, any case. Null or empty is 0 (no type).
        /// </summary>
        internal static int GetTypeCode(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return 0;
            }
            for (int i = 1; i < names.Length; i++)
            {
                if (string.Equals(names[i], typeName, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            throw new ArgumentException("Unknown value type name: " + typeName, "typeName");
        }

        /// <summary>
        /// The lower-case name of a type code; "" for 0 or an unknown code.
        /// </summary>
        internal static string GetTypeName(int typeCode)
        {
            if (typeCode < 0 || typeCode >= names.Length)
            {
                return "";
            }
            return names[typeCode];
        }
    }
}
