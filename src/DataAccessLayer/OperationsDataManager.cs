using System.Collections.Generic;
using System.Data;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;
using Field = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters.TblFieldDataTableAdapter;
using Group = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters.TblGroupDataTableAdapter;
using Oper = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters.OperationTableAdapter;
using Range = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters.TblRangeDataTableAdapter;
using Step = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters.StepTableAdapter;
using TblFieldDataDataTable = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet.TblFieldDataDataTable;
using TblGroupDataDataTable = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet.TblGroupDataDataTable;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region Private Members
        /// <summary>
        /// The singleton instance of the OperationDataManager object.
        /// Static, so one instance is shared by every caller in the application domain; it is
        /// stored in a field, not created per use.
        /// </summary>
        private static OperationsDataManager odmSingleton;
        /// <summary>
        /// local dataset object for procedure data
        /// </summary>
        private ProjectDataSet pds;
        ///<summary>
        ///Request the data set (container class for tables)
        ///To implement tracking classes, need another method to request
        ///the change tracking dataset
        ///The data set which stores the TableAdapted views.
        ///Step dataset that SaveOperatingInstructionCheckBox writes into.
        ///</summary>
        private StepDataSet ds;
        private TblDefaultValuesTableAdapter defaultValuesAdapter = new TblDefaultValuesTableAdapter();
        private TblUOMSetDetailTableAdapter uomAdapter = new TblUOMSetDetailTableAdapter();

        private Field fieldTableAdapter = new Field();
        private TblFieldDataDataTable fieldDataTable = new TblFieldDataDataTable();

        private Group groupTableAdapter = new Group();
        private TblGroupDataDataTable groupDataTable = new TblGroupDataDataTable();

        private Oper operationTableAdapter = new Oper();

        private Step stepTableAdapter = new Step();

        private Range rangeTableAdapter = new Range();
        private OperationConditionalLogicParameterTableAdapter conditionalLogicTblAdapter =
          new OperationConditionalLogicParameterTableAdapter();

        private OperationGroupFieldDataTableAdapter daByOperationID = new OperationGroupFieldDataTableAdapter();

        /// <summary>
        /// Per-step load state. The flags and lists below are filled while one step's rows are
        /// read. Nothing here resets them, so a second load through the same instance sees the
        /// first load's values.
        /// </summary>
        private bool bRangeDataExists = false;
        private bool bEmissionPageAdded = false;
        private bool bEmissionOperationGlobalExists = false;
        private int nPreviouslySaved = 0;
        /// <summary>
        /// A SortedDictionary keeps its entries in ascending key order, so enumerating emission
        /// group pages always yields them by ascending long key.
        /// Maps an emission control group ID to the page it was given. LoadEmissionValue reads it
        /// by dr.GroupID, so every emission group row needs an entry before its values load.
        /// </summary>
        private SortedDictionary<long, EmissionObject> sdEmissionGroupPageIndex;
        private List<long> lstMACTModels;
        private List<long> lstGammaHenryRelated;
        // For fbRTM-Steps created before 2.0, there is no input uom set.
        private int nStepInputUOMSet;
        /// <summary>
        /// Largest SubGroupIndex seen on a "Solid" blend row, raised by IsSkipLoad. It starts at 0
        /// and only ever grows.
        /// </summary>
        private int iSGIndexLiquidGrid;
        /// <summary>
        /// Shared filter text. CreateRowIndexFromSubGroupIndex overwrites it on each call.
        /// LoadDataElementValue declares a local of the same name, which hides this field.
        /// </summary>
        private string strFilter;
        private DataRow[] drSelect;
        private TransformationManager transformationManager;

        //the default phase
        private string strPhase = "Solid";

        // Required for assigning correct SequenceNumber to allow multiple emissions to be grouped correctly
        /// <summary>
        /// Each long key maps to at most one sequence number; adding an existing key throws, while
        /// assigning by indexer overwrites it.
        /// </summary>
        private Dictionary<long, int> sequnceNumberDictionary;
        #endregion Private Members
    }
}
