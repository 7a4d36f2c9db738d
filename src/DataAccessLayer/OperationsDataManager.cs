using System.Collections.Generic;
using System.Data;
using BelneLia.BatchPlus;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.CurveTypes;
using BelneLia.BatchPlus.Document;
using BelneLia.BatchPlus.Mapping;
using BelneLia.BatchPlus.Message;
using BelneLia.BatchPlus.MessageBuilder;
using BelneLia.BatchPlus.Project;
using BelneLia.BatchPlus.Properties;
using BelneLia.BatchPlus.ProjectObject;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Types.StepParameters;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region Private Members
        /// <summary>
        /// Static, so one instance is shared by every caller in the application domain; it is
        /// stored in a field, not created per use.
        /// </summary>
        private static OperationsDataManager odmSingleton;
        private ProjectDataSet pds;
        private StepDataSet ds;
        private bool bRangeDataExists = false;
        private bool bEmissionPageAdded = false;
        private bool bEmissionOperationGlobalExists = false;
        private int nPreviouslySaved = 0;
        /// <summary>
        /// A SortedDictionary keeps its entries in ascending key order, so enumerating emission
        /// group pages always yields them by ascending long key.
        /// </summary>
        private SortedDictionary<long, EmissionObject> sdEmissionGroupPageIndex;
        private List<long> lstMACTModels;
        private List<long> lstGammaHenryRelated;
        private int nStepInputUOMSet;
        private int iSGIndexLiquidGrid;
        private string strFilter;
        private DataRow[] drSelect;
        private TransformationManager transformationManager;
        /// <summary>
        /// Each long key maps to at most one sequence number; adding an existing key throws, while
        /// assigning by indexer overwrites it.
        /// </summary>
        private Dictionary<long, int> sequnceNumberDictionary;
        #endregion Private Members
    }
}
