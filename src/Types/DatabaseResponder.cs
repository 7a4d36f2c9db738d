//+===========================================================================
// FILE DESCRIPTION:  DatabaseResponder
//                    questions about the stored fields of an operation.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Answers questions about the fields stored for an operation instance; the transformation
    /// manager uses it to choose between model fields.
    /// </summary>
    public interface DatabaseResponder
    {
        /// <summary>
        /// The stored text of the field the key names, or null when there is none.
        /// </summary>
        string GetSelectionFieldValueString(int iOperationID, Key k);

        /// <summary>
        /// The stored whole number of the field the key names.
        /// </summary>
        int? GetSelectionFieldValueInteger(int iOperationID, Key k);

        /// <summary>
        /// True when a field the key names is stored.
        /// </summary>
        bool DoesFieldExist(int iOperationID, Key k);
    }
}
