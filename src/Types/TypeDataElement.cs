//+===========================================================================
// FILE DESCRIPTION:  TypeDataElement
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// The type of a data element: the element type ID its key names.
    /// </summary>
    public class TypeDataElement
    {
        private readonly int dataElementID;

        public TypeDataElement(int dataElementID)
        {
            this.dataElementID = dataElementID;
        }

        /// <summary>
        /// The element type ID (1001xx...).
        /// </summary>
        public int DataElementID
        {
            get { return dataElementID; }
        }
    }
}
