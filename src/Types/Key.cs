//+===========================================================================
// FILE DESCRIPTION:  Key
//                    address of one value of an operation: value type,
//                    operation type, group type, group index and element type,
//                    plus the sequence number and subgroup index of a stored
//                    occurrence.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System;

    /// <summary>
    /// Addresses one data element of an operation. The parts pack into decimal numbers, read from
    /// the right:
    /// <code>
    ///   digit  1        value type code (TypeValues: 1 double, 2 long, 3 string, 4 uom, ...)
    ///   digits 2-4      element type ID  - 100000 (100885 -> 885)
    ///   digits 5-7      group index      - 300000 (0 stays 0, 300075 -> 75)
    ///   digits 8-10     group type ID    - 200000 (200004 -> 4)
    ///   digits 11-12    operation type ID
    ///   digits 13-15    subgroup index   (EncodedKey and EncodedKeySegmentInstance only)
    ///   digits 16-18    sequence number  (EncodedKey and EncodedKeySegmentInstance only)
    /// </code>
    /// Example: op 88, group 200004, index 0, element 100885, long = 880040008852.
    /// EncodedKeySegmentType holds the first five parts and names the element of an operation;
    /// DataOperation.DataElements is keyed by it. EncodedKey adds the occurrence parts, so the two
    /// are equal for every key whose sequence number and subgroup index are 0.
    /// Each part is kept to its digits (modulo), so an out-of-range ID never throws but does not
    /// decode back to itself.
    /// </summary>
    public class Key : IComparable<Key>
    {
        private const ulong ElementFactor = 10UL;
        private const ulong GroupIndexFactor = 10000UL;
        private const ulong GroupTypeFactor = 10000000UL;
        private const ulong OperationFactor = 10000000000UL;
        private const ulong SubgroupFactor = 1000000000000UL;
        private const ulong SequenceFactor = 1000000000000000UL;

        private const int ElementBase = 100000;
        private const int GroupTypeBase = 200000;
        private const int GroupIndexBase = 300000;

        private int typeCode;
        private int operationTypeID;
        private int groupTypeID;
        private int groupIndex;
        private int dataElementTypeID;
        private int sequenceNumber;
        private int subgroupIndex;

        /// <summary>
        /// An empty key (all parts 0, no type); the parts are set through the properties.
        /// </summary>
        public Key()
        {
        }

        /// <summary>
        /// Decodes any of the encoded forms: EncodedKey, EncodedKeySegmentType,
        /// EncodedKeySegmentInstance or a group's concise key.
        /// </summary>
        public Key(ulong encodedKey)
        {
            typeCode = (int)(encodedKey % 10UL);
            dataElementTypeID = Expand((int)(encodedKey / ElementFactor % 1000UL), ElementBase);
            groupIndex = Expand((int)(encodedKey / GroupIndexFactor % 1000UL), GroupIndexBase);
            groupTypeID = Expand((int)(encodedKey / GroupTypeFactor % 1000UL), GroupTypeBase);
            operationTypeID = (int)(encodedKey / OperationFactor % 100UL);
            subgroupIndex = (int)(encodedKey / SubgroupFactor % 1000UL);
            sequenceNumber = (int)(encodedKey / SequenceFactor);
        }

        /// <summary>
        /// Builds a key from a value type code (1 double, 2 long, 3 string, 4 uom, see TypeValues).
        /// </summary>
        public Key(int typeCode, long operationTypeID, long groupIndex, long groupTypeID, long dataElementTypeID)
        {
            this.typeCode = typeCode;
            this.operationTypeID = (int)operationTypeID;
            this.groupIndex = (int)groupIndex;
            this.groupTypeID = (int)groupTypeID;
            this.dataElementTypeID = (int)dataElementTypeID;
        }

        /// <summary>
        /// Builds a key from a value type name ("double", "long", "string", "uom", ...; any case).
        /// </summary>
        public Key(string type, long operationTypeID, long groupIndex, long groupTypeID, long dataElementTypeID)
            : this(TypeValues.GetTypeCode(type), operationTypeID, groupIndex, groupTypeID, dataElementTypeID)
        {
        }

        /// <summary>
        /// Copy of another key.
        /// </summary>
        internal Key(Key source)
        {
            typeCode = source.typeCode;
            operationTypeID = source.operationTypeID;
            groupTypeID = source.groupTypeID;
            groupIndex = source.groupIndex;
            dataElementTypeID = source.dataElementTypeID;
            sequenceNumber = source.sequenceNumber;
            subgroupIndex = source.subgroupIndex;
        }

        /// <summary>
        /// The value type name, lower case ("double", "long", "string", "uom", ...; "" for none).
        /// Setting it takes any case and changes the type segment of the encodings.
        /// </summary>
        public string Type
        {
            get { return TypeValues.GetTypeName(typeCode); }
            set { typeCode = TypeValues.GetTypeCode(value); }
        }

        public int OperationTypeID
        {
            get { return operationTypeID; }
            set { operationTypeID = value; }
        }

        public int GroupTypeID
        {
            get { return groupTypeID; }
            set { groupTypeID = value; }
        }

        public int GroupIndex
        {
            get { return groupIndex; }
            set { groupIndex = value; }
        }

        public int DataElementTypeID
        {
            get { return dataElementTypeID; }
            set { dataElementTypeID = value; }
        }

        /// <summary>
        /// Sequence number of a stored group occurrence (0 when not set).
        /// </summary>
        public int SequenceNumber
        {
            get { return sequenceNumber; }
            set { sequenceNumber = value; }
        }

        /// <summary>
        /// Subgroup (grid row) index of a stored field occurrence (0 when not set).
        /// </summary>
        public int SubgroupIndex
        {
            get { return subgroupIndex; }
            set { subgroupIndex = value; }
        }

        /// <summary>
        /// Type, operation, group type, group index and element: names one element of an
        /// operation, whatever its occurrence.
        /// </summary>
        public ulong EncodedKeySegmentType
        {
            get
            {
                return (ulong)typeCode % 10UL
                    + Shrink(dataElementTypeID, ElementBase) * ElementFactor
                    + Shrink(groupIndex, GroupIndexBase) * GroupIndexFactor
                    + Shrink(groupTypeID, GroupTypeBase) * GroupTypeFactor
                    + (ulong)Math.Abs((long)operationTypeID) % 100UL * OperationFactor;
            }
        }

        /// <summary>
        /// One occurrence without its value type: operation, group type, group index, element,
        /// subgroup index and sequence number. Decodes to a key whose Type is "".
        /// </summary>
        public ulong EncodedKeySegmentInstance
        {
            get { return EncodedKey - (ulong)typeCode % 10UL; }
        }

        /// <summary>
        /// Every part of the key. Equal to EncodedKeySegmentType when SequenceNumber and
        /// SubgroupIndex are 0.
        /// </summary>
        public ulong EncodedKey
        {
            get
            {
                return EncodedKeySegmentType
                    + (ulong)Math.Abs((long)subgroupIndex) % 1000UL * SubgroupFactor
                    + (ulong)Math.Abs((long)sequenceNumber) % 1000UL * SequenceFactor;
            }
        }

        /// <summary>
        /// Orders keys by EncodedKey.
        /// </summary>
        public int CompareTo(Key other)
        {
            if (other == null)
            {
                return 1;
            }
            return EncodedKey.CompareTo(other.EncodedKey);
        }

        /// <summary>
        /// The key of the group this key belongs to: operation, group type and group index only.
        /// </summary>
        internal ulong EncodedGroupKey
        {
            get
            {
                return Shrink(groupIndex, GroupIndexBase) * GroupIndexFactor
                    + Shrink(groupTypeID, GroupTypeBase) * GroupTypeFactor
                    + (ulong)Math.Abs((long)operationTypeID) % 100UL * OperationFactor;
            }
        }

        /// <summary>
        /// An ID at or above its base is stored as its offset from the base; a smaller ID (0) as is.
        /// </summary>
        private static ulong Shrink(int id, int idBase)
        {
            long part = id >= idBase ? (long)id - idBase : Math.Abs((long)id);
            return (ulong)(part % 1000L);
        }

        private static int Expand(int part, int idBase)
        {
            return part == 0 ? 0 : part + idBase;
        }
    }
}
