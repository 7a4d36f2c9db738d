//+===========================================================================
// FILE DESCRIPTION:  BPRange
//                    a range (limit) attached to a value of a data element.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One range of a field: its name (range type), format, low and high bounds with their units
    /// and display widths, identified by the group, group index, field type and subgroup of the
    /// field it belongs to.
    /// </summary>
    public class BPRange
    {
        private long groupID;
        private long groupIndex;
        private long fieldTypeID;
        private long subgroupIndex;
        private int rangeNameID;
        private long rangeFormat;
        private double lowValue;
        private double highValue;
        private string lowUOM;
        private string highUOM;
        private int lowWidth;
        private int highWidth;

        public BPRange(long groupID, long groupIndex, long fieldTypeID)
        {
            this.groupID = groupID;
            this.groupIndex = groupIndex;
            this.fieldTypeID = fieldTypeID;
        }

        public long GroupID
        {
            get { return groupID; }
        }

        public long GroupIndex
        {
            get { return groupIndex; }
        }

        public long FieldTypeID
        {
            get { return fieldTypeID; }
        }

        public long SubgroupIndex
        {
            get { return subgroupIndex; }
            set { subgroupIndex = value; }
        }

        /// <summary>
        /// The range type ID (RangeTypeID of TblRangeData).
        /// </summary>
        public int RangeNameID
        {
            get { return rangeNameID; }
            set { rangeNameID = value; }
        }

        /// <summary>
        /// The format, a RangeFormats value (RangeCategory of TblRangeData).
        /// </summary>
        public long RangeFormat
        {
            get { return rangeFormat; }
            set { rangeFormat = value; }
        }

        public double LowValue
        {
            get { return lowValue; }
            set { lowValue = value; }
        }

        public double HighValue
        {
            get { return highValue; }
            set { highValue = value; }
        }

        public string LowUOM
        {
            get { return lowUOM; }
            set { lowUOM = value; }
        }

        public string HighUOM
        {
            get { return highUOM; }
            set { highUOM = value; }
        }

        public int LowWidth
        {
            get { return lowWidth; }
            set { lowWidth = value; }
        }

        public int HighWidth
        {
            get { return highWidth; }
            set { highWidth = value; }
        }
    }
}
