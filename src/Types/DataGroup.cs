//+===========================================================================
// FILE DESCRIPTION:  DataGroup
//                    one group (one instance of a group type) of an operation.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The elements of one group type and group index of an operation, in the order they were
    /// added. Made by DataOperation when its first element is added.
    /// </summary>
    public class DataGroup
    {
        private readonly int groupID;
        private readonly int groupIndex;
        private readonly ulong conciseKey;
        private readonly List<DataElement> dataElements = new List<DataElement>();

        internal DataGroup(int operationTypeID, int groupID, int groupIndex)
        {
            this.groupID = groupID;
            this.groupIndex = groupIndex;
            conciseKey = new Key(0, operationTypeID, groupIndex, groupID, 0).EncodedGroupKey;
        }

        /// <summary>
        /// The group type ID (2001xx...).
        /// </summary>
        public int GroupID
        {
            get { return groupID; }
        }

        /// <summary>
        /// The group index: 0, or 3000xx for a numbered instance of the group type.
        /// </summary>
        public int GroupIndex
        {
            get { return groupIndex; }
        }

        public ReadOnlyCollection<DataElement> DataElements
        {
            get { return dataElements.AsReadOnly(); }
        }

        /// <summary>
        /// Operation, group type and group index encoded as a Key (type and element 0).
        /// </summary>
        internal ulong ConciseKey
        {
            get { return conciseKey; }
        }

        internal void Add(DataElement de)
        {
            dataElements.Add(de);
        }
    }
}
