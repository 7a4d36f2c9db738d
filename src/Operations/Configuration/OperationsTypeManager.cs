using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// Serves the static lists of the operation types: the lists of the project's
    /// TblStaticListLibrary, merged with the lists built into the program (the embedded resource
    /// ABPDTypes.BPBT.xml, which StaticListDataManager reads from this class's assembly).
    /// </summary>
    public class OperationsTypeManager
    {
        private static OperationsTypeManager operationsTypeManager;

        private OperationsTypeManager()
        {
        }

        public static OperationsTypeManager GetOperationsTypeManagerSingleton()
        {
            if (operationsTypeManager == null)
            {
                operationsTypeManager = new OperationsTypeManager();
            }
            return operationsTypeManager;
        }

        /// <summary>
        /// Display name to internal value of the list listName (or of the lists of an
        /// "InternalID:A,B" name) of the project; null when no such list has any entry.
        /// </summary>
        public Dictionary<string, string> GetListType(ABPDProjectNamesLocations abpdpnl, string listName)
        {
            Dictionary<string, string> list = StaticListDataManager.GetStaticListDataManager(abpdpnl.FullPathProject).GetListType(listName);
            if (list.Count == 0)
            {
                return null;
            }
            return list;
        }
    }
}
