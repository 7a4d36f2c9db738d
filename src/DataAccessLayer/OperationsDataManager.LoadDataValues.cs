/*
 * Fills the data elements of a DataOperation with the values stored for one operation instance in
 * the step database, adding grid rows and pages and seeding default values as it goes. It first
 * points the shared transformation manager at the operation and opens the step and project
 * databases. Nothing further happens unless the step data holds group field rows; then polymer
 * layer records and conditional-logic retention rows are gathered into their grids before the main
 * pass. That pass turns each OperationGroupFieldData row into a Key, lets specialised loaders
 * claim it, and otherwise writes the value at a page and row derived from SequenceNumber and
 * SubGroupIndex. A closing step fills two driver elements of two operation types from defaults
 * when no stored value reached them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// OperationsDataManager is the master class for the DataAccessLayer. It is responsible for loading
    /// all the operations data into the data operation class.
    /// </summary>
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region Public Methods
        /// <summary>
        /// Entry point for OperationsDataManager. Constructs the actual dop datavalues for the datanemts.
        /// </summary>
        /// <param name="dop">Data Operation Class</param>
        public void LoadDataValues(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
        {
            // The shared transformationManager field is given this operation and this responder
            // before any helper runs, so helpers that use it resolve keys against the
            // DataOperation being filled.
            transformationManager.DOP = dop;
            transformationManager.DBR = this;
            // Starts true and becomes false only when an operation 90 layer group holds a field of
            // type 100004; it is final before the main pass begins and chooses between two sets of
            // target keys for layer data there.
            Boolean isCompositionalBasis = true;

            // These instance fields are cleared at the start of every call so values left by an
            // earlier load on the same manager are not seen by this one.
            bRangeDataExists = false;
            bEmissionPageAdded = false;
            bEmissionOperationGlobalExists = false;
            lstGammaHenryRelated = null;
            lstMACTModels = null;

            // Keyed by layer page index; in the non-compositional layer path it records which
            // layer pages have already been appended, so later rows of the same layer go to the
            // existing page instead of appending another.
            SortedList<int, bool> sdlayerdatachecklist = new SortedList<int, bool>();
            // Maps GroupID to SubGroupIndex to grid row; it is built before the main pass and
            // consulted only for material ID columns of the equipment, blend, wash, dryer and
            // reactor feed operations.
            SortedDictionary<int, SortedDictionary<int, int>> dRowIndex = null;

            // Passed by ref to LoadCoatValue, so a coating type read on one row is still available
            // when later rows are handled.
            String sCoatingType = "";
            // Holds one LayerData per named layer group; it is filled only for operation 90 and is
            // later indexed by SequenceNumber minus 500, so sequence 502 selects the third layer.
            var lstLayerData = new List<LayerData>();
            // Set once the compositional layer grid has been built from lstLayerData, so the first
            // paged layer row builds the whole grid and every later paged layer row is skipped.
            bool layerdataloaddone = false;

            // dvm supplies default values by data element and UOM set; dvmm, fetched below,
            // supplies defaults looked up by element key.
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(abpdpnl);
            // The step database must be opened before anything reads ds; the next steps read
            // ds.Step[0], so the step table needs at least one row.
            SetStepDataBase(abpdpnl.FullPathStepDatabase, dop.OperationsInstanceID);
            SetProjectDataBase(abpdpnl.FullPathProject);

            // The step's input UOM set is kept in a field because every UOM default in this method
            // is looked up through it, and the project's UOM set detail table is filled with that
            // set's rows.
            nStepInputUOMSet = ds.Step[0].InputUOMSetID;
            uomAdapter.FillByUOMSetID(pds.TblUOMSetDetail, nStepInputUOMSet);

            StepDataSet.OperationRow or = null;
            DefaultValueMapManager dvmm = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl);

            // With no group field rows the method ends here, and apart from the transformation
            // manager and the reset fields nothing in the DataOperation is changed.
            if (ds.OperationGroupFieldData.Count != 0)
            {
                // Replaced by a fresh Key for each database row, so key changes made while
                // handling one row do not carry into the next.
                Key singlekey = new Key();
                DataElement dataelement = null;
                // dyComment and nCommentIndex are handed to LoadCommentsData, the index by ref, so
                // comment numbering continues across all comment rows of the operation.
                Dictionary<int, int> dyComment = new Dictionary<int, int>();
                int nCommentIndex = 0;
                // A separate TransformationManager used to resolve database keys to data elements;
                // its DOP and DBR are set again on every row of the main pass.
                TransformationManager tm = new TransformationManager();
                DatabaseResponder dbr = this;
                DefaultValue dfValue = null;

                // Recreated on each load, so emission page entries from a previous call are
                // discarded.
                sdEmissionGroupPageIndex = new SortedDictionary<long, EmissionObject>();

                #region Collect Layer Info
                or = ds.Operation.FindByOperationID(dop.OperationsInstanceID);
                if (or != null)
                {
                    foreach (StepDataSet.TblGroupDataRow tgdrgroup in or.GetTblGroupDataRows())
                    {
                        if (tgdrgroup.GroupTypeID == 200026)
                        {
                            break;
                        }
                    }
                }
                #endregion

                // Checks the whole range data table of the step data set, not only rows of this
                // operation instance.
                if (ds.TblRangeData.Rows.Count > 0)
                {
                    bRangeDataExists = true;
                }

                // Built before the main pass because material ID rows look up their grid row in it
                // while being placed.
                dRowIndex = CreateRowIndexFromSubGroupIndex(dop);

                if (dop.OperationID == 90)//OP_UTIL_POLYMER_LAYER_MODEL = 90;
                {
                    #region Real Layer Data

                    // Every group row of this operation instance is scanned; only fields inside
                    // groups of type 200096 fill the LayerData, and a group becomes a layer only
                    // if it holds a layer name field.
                    or = ds.Operation.FindByOperationID(dop.OperationsInstanceID);
                    foreach (StepDataSet.TblGroupDataRow tgdr in or.GetTblGroupDataRows())
                    {
                        var loLayer = new LayerData();
                        foreach (StepDataSet.TblFieldDataRow tfd in tgdr.GetTblFieldDataRows())
                        {
                            if (tgdr.GroupTypeID == 200096)
                            {
                                if (tfd.FieldTypeID == 100004)
                                {
                                    // Any layer carrying an amount switches the whole load to the
                                    // non-compositional key set, even when other layers have no
                                    // amount.
                                    loLayer.LayerAmount = tfd.DoubleValue;
                                    loLayer.LayerAmountUOM = tfd.UOM;
                                    isCompositionalBasis = false;
                                }
                                else if (tfd.FieldTypeID == 100236)
                                {
                                    // The composition basis text is stored as given; it is not
                                    // used to set isCompositionalBasis.
                                    loLayer.CompositionBasis = tfd.StringValue;
                                }
                                else if (tfd.FieldTypeID == 100409)
                                {
                                    // The mere presence of this field marks the layer as retained;
                                    // the stored value of the field is not read.
                                    loLayer.RetainLayer = true;
                                }
                                else if (tfd.FieldTypeID == 100043)
                                {
                                    loLayer.LayerName = tfd.StringValue;
                                }
                                else if (tfd.FieldTypeID == 100041)
                                {
                                    // MaterialIDs and MaterialAmounts are both appended in the
                                    // order the field rows are returned, so entry i of one list
                                    // pairs with entry i of the other; two ID rows and two amount
                                    // rows give two pairs.
                                    loLayer.MaterialIDs.Add(tfd.LongValue);
                                }
                                else if (tfd.FieldTypeID == 100235)
                                {
                                    loLayer.MaterialAmounts.Add(tfd.DoubleValue);
                                }
                            }
                        }

                        // Groups without a name field, which includes every group whose type is
                        // not 200096, are dropped here.
                        if (loLayer.LayerName != null)
                        {
                            lstLayerData.Add(loLayer);
                        }
                    }

                    #endregion
                }

                #region Operation Conditional Logic for RPMF Polymer Layering
                // A DataTable.Select filter on this operation instance; for instance ID 17 it
                // reads CurrentOperationID=17.
                strFilter = "CurrentOperationID=" + dop.OperationsInstanceID;
                DataRow[] operationConditionalParameterRows = ds.OperationConditionalLogicParameter.Select(strFilter);
                if (operationConditionalParameterRows.Length != 0)
                {
                    // Keyed by OperationParameterID, each entry holding a single pair of delay and
                    // delay UOM; a repeated OperationParameterID makes Dictionary.Add throw
                    // ArgumentException, so parameter IDs must be distinct per operation.
                    Dictionary<long, Dictionary<double, String>> dOpRetentionTimeUOM = new Dictionary<long, Dictionary<double, string>>();
                    foreach (DataRow dr in operationConditionalParameterRows)
                    {
                        // Retention Times and UOMs
                        String sRetentionTimeUOM = "";
                        double tempRetentionTime = 0;

                        Dictionary<double, String> dRetTimeUOM = new Dictionary<double, string>();
                        int opParamID = (int)dr["OperationParameterID"];
                        // A null column comes back as DBNull, a reference type, so a missing Delay
                        // leaves the delay at 0 and the UOM empty; a present Delay must be stored
                        // as a double or the cast throws.
                        if (dr["Delay"].GetType().IsValueType)
                        {
                            tempRetentionTime = (double)dr["Delay"];
                            // The UOM is read only for a non-zero delay, so a zero delay is kept
                            // with an empty UOM.
                            if (tempRetentionTime != 0)
                            {
                                sRetentionTimeUOM = (String)dr["DelayUOM"];
                            }
                        }
                        dRetTimeUOM.Add(tempRetentionTime, sRetentionTimeUOM);
                        dOpRetentionTimeUOM.Add(opParamID, dRetTimeUOM);
                    }

                    // The UOM key is built by copying the retention time key and switching its
                    // type to uom, which addresses the unit companion of the retention time
                    // column.
                    Key currentLayerKey = new Key(2, dop.OperationID, 0, 200500, 100823);
                    Key tempRetTimeKey = new Key(1, dop.OperationID, 0, 200500, 100145);    // Retention Time
                    Key tempRetTimeUOMKey = new Key(tempRetTimeKey.EncodedKeySegmentType);
                    tempRetTimeUOMKey.Type = "uom";
                    // All three elements are fetched through the dictionary indexer, so their keys
                    // must already exist in the DataOperation.
                    DataElement currentLayer = dop.DataElements[currentLayerKey.EncodedKeySegmentType];
                    DataElement retTime = dop.DataElements[tempRetTimeKey.EncodedKeySegmentType];
                    DataElement retTimeUOM = dop.DataElements[tempRetTimeUOMKey.EncodedKeySegmentType];
                    // Rows are numbered 0, 1, 2 in the order the dictionary yields its entries,
                    // and the same row number is used for the layer, time and unit columns.
                    int currentLayerRowIndex = 0;
                    foreach (var item in dOpRetentionTimeUOM)
                    {
                        // Each conditional-logic parameter gets a new row on the current-layer
                        // column whose value is the OperationParameterID.
                        currentLayer.Add();
                        currentLayer.RowIndex = currentLayerRowIndex;
                        currentLayer.SetValue(item.Key);
                        DataElementIsLoadedValue(currentLayer);

                        Dictionary<double, String> tempVal = item.Value;
                        // Retention time and unit are written only for a non-zero delay; with
                        // parameters 5 (delay 0) and 8 (delay 2.5 min) row 0 holds 5 alone and row
                        // 1 holds 8 with 2.5 and min.
                        if (tempVal.ElementAt(0).Key != 0)
                        {
                            retTime.RowIndex = currentLayerRowIndex;
                            retTime.SetValue(tempVal.ElementAt(0).Key);
                            retTimeUOM.RowIndex = currentLayerRowIndex;
                            retTimeUOM.Value = tempVal.ElementAt(0).Value;
                            DataElementIsLoadedValue(retTime);
                            DataElementIsLoadedValue(retTimeUOM);
                        }
                        currentLayerRowIndex++;
                    }

                }

                #endregion

                // Each stored field row ends in exactly one of three ways: skipped, claimed by a
                // specialised loader, or written into a data element at a computed page and row.
                foreach (StepDataSet.OperationGroupFieldDataRow ogfd in ds.OperationGroupFieldData)
                {
                    singlekey = new Key();
                    // The key is filled from the row's own type, group, field and index columns
                    // before any filter or transformation looks at it.
                    ConstructKeyFromDB(ogfd, singlekey);

                    if (IsSkipLoad(singlekey, ogfd))
                    {
                        continue;
                    }

                    // First  transform  key from database to composite key to handle differences between database
                    // and dop instance containing tables. Then do the second transformation from composite  key to UI location keys.
                    ManualTransformKeyFromDBToUI(singlekey);
                    // Set on every row so the key resolution below always uses this operation and
                    // responder.
                    tm.DOP = dop;
                    tm.DBR = dbr;

                    // Both indexes start at 0 for each row; rows whose SubGroupIndex is null keep
                    // row 0 in the later placement steps.
                    int arrayIndex = 0;
                    int pageIndex = 0;
                    // The emission, emission control path and coat loaders end the row when they
                    // return true; the multiple transfer and set state loaders are always followed
                    // by normal placement, because no result of theirs is checked.
                    if (LoadEmissionValue(dop, ogfd, singlekey, pageIndex, dvm, abpdpnl)) continue;
                    if (LoadEmissionControlPath(dop, ogfd, singlekey, abpdpnl, dvm)) continue;

                    LoadMultipleTransferValue(dvm, dop, ogfd, singlekey, abpdpnl);
                    if (LoadCoatValue(dvm, dop, ogfd, singlekey, ref sCoatingType, abpdpnl)) continue;


                    LoadSetState(abpdpnl, dop, ogfd, singlekey, dvm);

                    // Operation type 12 rows with sequence 300 to 399 are paged values whose page
                    // is the sequence minus 300, so sequence 302 goes to page 2.
                    if (ogfd.OperationTypeID == 12 && !ogfd.IsSequenceNumberNull() && ogfd.SequenceNumber >= 300 && ogfd.SequenceNumber < 400)
                    {
                        pageIndex = ogfd.SequenceNumber - 300;
                        dataelement = tm.GetDataElement(dop, singlekey);
                        List<int> pages = new List<int>();
                        // When the page does not exist yet, pages are appended until the requested
                        // one exists; with one page and page index 2, pages 1 and 2 are appended
                        // and recorded.
                        if (dataelement.PageManager.PageCount <= pageIndex)
                        {
                            do
                            {
                                pages.Add(dataelement.PageManager.PageCount);
                                // A page controller appends its own page and a row pointing at it;
                                // any other element appends the page through the element that
                                // manages its pages.
                                if (dataelement.IsPageController)
                                {
                                    dataelement.PageAppend();
                                    dataelement.Add();
                                    dataelement.RowIndex = pageIndex;
                                }
                                else
                                {
                                    dataelement.PageManager.ManagerElement.PageAppend();
                                }
                            } while (dataelement.PageManager.PageCount <= pageIndex);

                            // Each new page is selected in turn and its managed elements are
                            // initialised with defaults, after which the requested page is
                            // selected again for the value.
                            foreach (int p in pages)
                            {
                                dataelement.PageManager.PageIndex = p;
                                InitiallizeManagedDataElements(dataelement.PageManager.ManagerElement, dop, dvm, abpdpnl);
                            }
                            dataelement.PageManager.PageIndex = pageIndex;
                            if (!dataelement.IsPageController)
                            {
                                // Reading a null SubGroupIndex through the typed row throws
                                // StrongTypingException, which is caught so the value goes to row
                                // 0; SubGroupIndex 3 gives row 2.
                                try { arrayIndex = ogfd.SubGroupIndex - 1; }
                                catch (StrongTypingException) { arrayIndex = 0; }
                                dataelement.RowIndex = arrayIndex;
                            }
                            LoadDataElementValue(dataelement, dop, ogfd);
                        }
                        else
                        {
                            // The page already exists; a page controller adds a row pointing at
                            // the page when its Count is at least its current RowIndex.
                            if (dataelement.IsPageController)
                            {
                                if (dataelement.Count >= dataelement.RowIndex)
                                {
                                    dataelement.PageManager.PageIndex = ogfd.SequenceNumber - 300;
                                    dataelement.Add();
                                    dataelement.RowIndex = pageIndex;
                                }
                            }
                            else if (dataelement.IsColumn)
                            {
                                // Column elements take their row from SubGroupIndex minus 1 within
                                // the selected page.
                                dataelement.PageManager.PageIndex = ogfd.SequenceNumber - 300;
                                dataelement.RowIndex = ogfd.SubGroupIndex - 1;
                            }
                            else
                            {
                                // Single-value elements on a page always use row 0.
                                dataelement.PageManager.PageIndex = ogfd.SequenceNumber - 300;
                                dataelement.RowIndex = 0;
                            }
                            LoadDataElementValue(dataelement, dop, ogfd);
                        }
                    }
                    else if (ogfd.OperationTypeID == 90 && ogfd.GroupTypeID == 200155 && ogfd.FieldTypeID == 100099)
                    {
                        // For operation 90 this group and field go to one of two elements chosen
                        // by the basis found while collecting layers.
                        if (isCompositionalBasis == true)
                        {
                            dataelement = dop.DataElements[new Key(3, dop.OperationID, 0, 200155, 100936).EncodedKeySegmentType];
                        }
                        else
                        {
                            dataelement = dop.DataElements[new Key(3, dop.OperationID, 0, 200155, 100937).EncodedKeySegmentType];
                        }

                        LoadDataElementValue(dataelement, dop, ogfd);

                    }
                    else
                    {
                        if (ogfd.OperationTypeID == 90)
                        {

                            #region Operation ID 90 ogfd
                            // Layer groups of operation 90 are handled entirely inside this block;
                            // every path through it ends the row, so these rows never reach the
                            // general placement below.
                            if (ogfd.GroupTypeID == 200096 || ogfd.GroupTypeID == 200009)
                            {
                                // Basis Selection Setting ID
                                DataElement BasisDe = dop.DataElements[new Key(3, dop.OperationID, 0, 200096, 100788).EncodedKeySegmentType];
                                // Layer name, material and amount rows are redirected to fixed
                                // keys; the non-compositional set here uses 100789, 100926 and
                                // 100990, the compositional set below 100785, 100925 and 100989.
                                if (isCompositionalBasis == false)
                                {
                                    if (singlekey.DataElementTypeID == 100043 ||
                                        singlekey.DataElementTypeID == 100041 ||
                                        singlekey.DataElementTypeID == 100235)
                                    {
                                        switch (singlekey.DataElementTypeID)
                                        {
                                            case 100043:
                                                dataelement = dop.DataElements[new Key(3, dop.OperationID, 0, 200096, 100789).EncodedKeySegmentType];

                                                // Only the name row with sequence 500, the first
                                                // layer, refills the basis grid, so the grid is
                                                // written once per load from the full layer list.
                                                if (ogfd.SequenceNumber == 500)
                                                {

                                                    int nVirtualGridRowIndex = 0;
                                                    // An empty basis grid gets a new row per layer with
                                                    // row defaults loaded; with three layers, rows 0 to
                                                    // 2 hold the layer names, flagged as loaded rather
                                                    // than default or user values.
                                                    if (BasisDe.Count == 0)
                                                    {
                                                        foreach (LayerData loLayerData in lstLayerData)
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = nVirtualGridRowIndex;
                                                            BasisDe.Value = loLayerData.LayerName;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                            nVirtualGridRowIndex++;
                                                        }

                                                        // GetLayerNameNotInGrid may return one further name,
                                                        // which is appended after the layer rows, at row 3
                                                        // when there are three layers.
                                                        String stemp = GetLayerNameNotInGrid(BasisDe, dop);

                                                        if (!string.IsNullOrEmpty(stemp))
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = lstLayerData.Count;
                                                            BasisDe.Value = stemp;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // When the grid already has rows, the layer names
                                                        // overwrite them from row 0 onward without adding
                                                        // rows or loading row defaults.
                                                        foreach (LayerData loLayerData in lstLayerData)
                                                        {
                                                            BasisDe.RowIndex = nVirtualGridRowIndex;
                                                            BasisDe.Value = loLayerData.LayerName;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            nVirtualGridRowIndex++;
                                                        }
                                                        String stemp = GetLayerNameNotInGrid(BasisDe, dop);

                                                        if (!string.IsNullOrEmpty(stemp))
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = lstLayerData.Count;
                                                            BasisDe.Value = stemp;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                        }
                                                    }
                                                }
                                                // After the switch, dataelement points at the
                                                // remapped target and the row continues to the
                                                // paging logic below.
                                                break;
                                            case 100041:
                                                dataelement = dop.DataElements[new Key(2, dop.OperationID, 0, 200096, 100926).EncodedKeySegmentType];
                                                break;
                                            case 100235:
                                                dataelement = dop.DataElements[new Key(1, dop.OperationID, 0, 200096, 100990).EncodedKeySegmentType];
                                                break;


                                        }
                                    }
                                    else
                                    {
                                        // Other fields of these groups keep their transformed key
                                        // and are resolved through the transformation manager.
                                        dataelement = tm.GetDataElement(dop, singlekey); // ok
                                    }

                                }
                                else
                                {
                                    // Same flow as the non-compositional branch above, but the
                                    // name, material and amount rows go to the compositional key
                                    // set.
                                    if (singlekey.DataElementTypeID == 100043 ||
                                        singlekey.DataElementTypeID == 100041 ||
                                        singlekey.DataElementTypeID == 100235)
                                    {
                                        switch (singlekey.DataElementTypeID)
                                        {
                                            case 100043:
                                                dataelement = dop.DataElements[new Key(3, dop.OperationID, 0, 200096, 100785).EncodedKeySegmentType];

                                                if (ogfd.SequenceNumber == 500)
                                                {

                                                    int nVirtualGridRowIndex = 0;
                                                    if (BasisDe.Count == 0)
                                                    {
                                                        foreach (LayerData loLayerData in lstLayerData)
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = nVirtualGridRowIndex;
                                                            BasisDe.Value = loLayerData.LayerName;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                            nVirtualGridRowIndex++;
                                                        }

                                                        String stemp = GetLayerNameNotInGrid(BasisDe, dop);

                                                        if (!string.IsNullOrEmpty(stemp))
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = lstLayerData.Count;
                                                            BasisDe.Value = stemp;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        foreach (LayerData loLayerData in lstLayerData)
                                                        {
                                                            BasisDe.RowIndex = nVirtualGridRowIndex;
                                                            BasisDe.Value = loLayerData.LayerName;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            nVirtualGridRowIndex++;
                                                        }
                                                        String stemp = GetLayerNameNotInGrid(BasisDe, dop);

                                                        if (!string.IsNullOrEmpty(stemp))
                                                        {
                                                            BasisDe.Add();
                                                            BasisDe.RowIndex = lstLayerData.Count;
                                                            BasisDe.Value = stemp;
                                                            BasisDe.IsLoadedValue = true;
                                                            BasisDe.IsDefaultValue = false;
                                                            BasisDe.IsUserValue = false;
                                                            LoadDefaultValueForGridRow(BasisDe, dop, dvm, abpdpnl);
                                                        }
                                                    }
                                                }
                                                break;
                                            case 100041:
                                                dataelement = dop.DataElements[new Key(2, dop.OperationID, 0, 200096, 100925).EncodedKeySegmentType];
                                                break;
                                            case 100235:
                                                dataelement = dop.DataElements[new Key(1, dop.OperationID, 0, 200096, 100989).EncodedKeySegmentType];
                                                break;


                                        }
                                    }
                                    else
                                    {
                                        dataelement = tm.GetDataElement(dop, singlekey); // ok
                                    }
                                }

                                // A key that resolves to no element drops the row without an error
                                // report.
                                if (dataelement == null) continue;  // continue to the next row

                                //if the dataelement is paged or page controller
                                if (dataelement.IsPageController || dataelement.IsPaged)
                                {
                                    // In the compositional basis the whole layer grid is built
                                    // from lstLayerData on the first paged row, and that row's own
                                    // stored value is not loaded.
                                    if (isCompositionalBasis == true)
                                    {
                                        if (layerdataloaddone == true) continue;

                                        /// separated composition values by comma should populate the grid rows
                                        SortedList<long, SortedList<string, double>> lpMultiComposition = new SortedList<long, SortedList<string, double>>();
                                        // The result maps each layer key to component names and
                                        // amounts; when it is null the row is skipped and
                                        // layerdataloaddone stays false, so the next paged row
                                        // tries again.
                                        lpMultiComposition = TransformLayerCompositionToComponentWiseComposition(lstLayerData);
                                        if (lpMultiComposition == null) continue;


                                        #region New Method for Setting Composition basis + copy from component data
                                        // The layer column, the component name column and the
                                        // per-layer amount column are filled together, one page
                                        // per layer.
                                        pageIndex = 0;
                                        DataElement componentDataElement = dop.DataElements[new Key(3, dop.OperationID, 0, 200096, 100785).EncodedKeySegmentType];
                                        DataElement layerDataElement = dop.DataElements[new Key(2, dop.OperationID, 0, 200096, 100925).EncodedKeySegmentType];
                                        DataElement perLayerCompositionDataElement = dop.DataElements[new Key(1, dop.OperationID, 0, 200096, 100989).EncodedKeySegmentType];



                                        // Layers are taken in ascending key order and components
                                        // in name order, because both lists are SortedList;
                                        // {1:{A:0.4,B:0.6},2:{C:1.0}} gives page 0 with rows A/0.4
                                        // and B/0.6 and page 1 with row C/1.0.
                                        foreach (KeyValuePair<long, SortedList<string, double>> layer in lpMultiComposition)
                                        {
                                            // The page is appended and selected, and its managed
                                            // elements initialised, before any value is written,
                                            // so the component rows written next land on this
                                            // layer's page.
                                            layerDataElement.PageAppend();
                                            layerDataElement.Add();
                                            layerDataElement.RowIndex = pageIndex;
                                            layerDataElement.PageManager.PageIndex = pageIndex;
                                            InitiallizeManagedDataElements(layerDataElement, dop, dvm, abpdpnl);
                                            layerDataElement.SetValue(layer.Key);
                                            layerDataElement.IsLoadedValue = true;
                                            layerDataElement.IsDefaultValue = false;
                                            layerDataElement.IsUserValue = false;

                                            // Component rows restart at 0 on every layer page.
                                            arrayIndex = 0;
                                            foreach (KeyValuePair<string, double> perLayer in layer.Value)
                                            {
                                                componentDataElement.RowIndex = arrayIndex;
                                                componentDataElement.Value = perLayer.Key;
                                                componentDataElement.IsLoadedValue = true;
                                                componentDataElement.IsDefaultValue = false;
                                                componentDataElement.IsUserValue = false;

                                                perLayerCompositionDataElement.RowIndex = arrayIndex;
                                                perLayerCompositionDataElement.SetValue(perLayer.Value);
                                                perLayerCompositionDataElement.IsLoadedValue = true;
                                                perLayerCompositionDataElement.IsDefaultValue = false;
                                                perLayerCompositionDataElement.IsUserValue = false;
                                                arrayIndex++;

                                            }
                                            pageIndex++;
                                        }

                                        layerdataloaddone = true;
                                        #endregion



                                        // Ends the row so the stored value that triggered the
                                        // build is not written over the generated grid.
                                        continue; // to the next row of the database
                                    }
                                    else
                                    {
                                        // Non-compositional rows take their layer from
                                        // SequenceNumber minus 500, which must lie inside
                                        // lstLayerData or the list indexer throws.
                                        pageIndex = ogfd.SequenceNumber - 500;
                                        // Only layers with both materials and amounts are loaded;
                                        // the rows of any other layer are skipped.
                                        if (lstLayerData[pageIndex].MaterialAmounts.Count > 0 && lstLayerData[pageIndex].MaterialIDs.Count > 0)
                                        {
                                            // Layers
                                            if (dataelement.PageManager.PageCount <= pageIndex && sdlayerdatachecklist.ContainsKey(pageIndex) == false)
                                            {
                                                // The first row seen for a layer creates its page;
                                                // the checklist entry sends later rows of that layer
                                                // to the existing-page branch.
                                                sdlayerdatachecklist.Add(pageIndex, true);
                                                if (dataelement.IsPageController)
                                                {
                                                    dataelement.PageAppend();
                                                    dataelement.Add();
                                                    dataelement.RowIndex = dataelement.PageManager.PageCount - 1;
                                                }
                                                else
                                                {
                                                    dataelement.PageManager.ManagerElement.PageAppend();
                                                }
                                                // The newly appended page is the last one, so it is
                                                // selected by PageCount minus 1 and its managed
                                                // elements are initialised before the value is
                                                // written.
                                                dataelement.PageManager.PageIndex = dataelement.PageManager.PageCount - 1;
                                                InitiallizeManagedDataElements(dataelement, dop, dvm, abpdpnl);
                                                if (!dataelement.IsPageController)
                                                {
                                                    // Non-controller elements take their row from
                                                    // SubGroupIndex minus 1, or row 0 when it is null.
                                                    if (!ogfd.IsSubGroupIndexNull())
                                                    {
                                                        arrayIndex = ogfd.SubGroupIndex - 1;
                                                        dataelement.RowIndex = arrayIndex;
                                                    }
                                                    else { dataelement.RowIndex = 0; }
                                                }
                                                LoadDataElementValue(dataelement, dop, ogfd);
                                                continue; //to the next row of the database

                                            } // end of layers
                                            else
                                            {
                                                // The page already exists and PageIndex is left as
                                                // it is, so the value goes to the page selected most
                                                // recently.
                                                if (dataelement.IsPageController)
                                                {
                                                    dataelement.Add();
                                                    dataelement.RowIndex = pageIndex;
                                                }
                                                else if (dataelement.IsColumn)
                                                {
                                                    dataelement.RowIndex = ogfd.SubGroupIndex - 1;
                                                }
                                                else
                                                {
                                                    dataelement.RowIndex = 0;
                                                }
                                                LoadDataElementValue(dataelement, dop, ogfd);
                                                continue;//to the next row of the database
                                            }
                                        }
                                        else
                                        {
                                            // Every row of such a layer is skipped; the indexer
                                            // lets a later row of the same layer record it again.
                                            sdlayerdatachecklist[pageIndex] = false;
                                            continue;
                                        }
                                    }

                                }
                                else
                                {
                                    // Non-paged layer elements use SequenceNumber minus 500 as
                                    // their row; sequence 501 means row 1.
                                    arrayIndex = ogfd.SequenceNumber - 500;
                                    // When the row does not exist yet, one row is added per layer
                                    // and every associated element of each new row gets a default;
                                    // with three layers rows 0 to 2 are added before row 1 is
                                    // loaded.
                                    if (arrayIndex >= dataelement.Count)
                                    {
                                        int layerIndex = 0;
                                        foreach (LayerData loLayerData in lstLayerData)
                                        {
                                            dataelement.Add();
                                            dataelement.RowIndex = layerIndex;
                                            foreach (DataElement de in dataelement.AssociatedElements)
                                            {
                                                de.RowIndex = layerIndex;
                                                // Associated UOM elements take their default from
                                                // the step's input UOM set, and only when they carry
                                                // AssociatedData; other associated elements take the
                                                // data element default, and only a non-empty one.
                                                if (de.Type == TypeValues.UOM)
                                                {
                                                    if (!string.IsNullOrEmpty(de.AssociatedData))
                                                    {
                                                        String val = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, de, abpdpnl);
                                                        if (val != null)
                                                        {
                                                            LoadDataElementDefaultValue(de, val);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    String val = dvm.GetDefaultValue(de, dop, abpdpnl);
                                                    if (!string.IsNullOrEmpty(val))
                                                    {
                                                        LoadDataElementDefaultValue(de, val);
                                                    }
                                                }
                                            }
                                            layerIndex++;
                                        }
                                    }
                                    dataelement.RowIndex = arrayIndex;
                                    LoadDataElementValue(dataelement, dop, ogfd);
                                    continue;
                                }
                            }
                            #endregion

                        }
                        // Rows of other operations, and operation 90 rows outside the layer
                        // groups, reach this point; these loaders have no result checked, so the
                        // row continues after each.
                        LoadPackColumn(ogfd, singlekey);



                        LoadConcentrate(dop, ogfd, singlekey, tm);

                        LoadDistill(dop, ogfd, singlekey, tm);


                        // Operating instruction check box rows end here when that loader claims
                        // them.
                        if (LoadOperatingInstructionCheckBox(dop, ogfd, singlekey)) continue;


                        // This group and field are stored under another element type with a string
                        // value, so the key is rewritten and the value loaded into that element
                        // directly.
                        if (ogfd.GroupTypeID == 200142 && ogfd.FieldTypeID == 100181)
                        {
                            singlekey.DataElementTypeID = 100897;
                            singlekey.Type = "string";
                            dataelement = dop.DataElements[singlekey.EncodedKeySegmentType];
                            LoadDataElementValue(dataelement, dop, ogfd);
                        }
                        else if ((!ogfd.IsSequenceNumberNull() || !ogfd.IsSubGroupIndexNull()) || 
                            (ogfd.OperationTypeID == 12 && ogfd.GroupTypeID == 200004))
                        {
                            // Array-style rows, those with a sequence number or subgroup index,
                            // plus operation 12 rows of group 200004, go through row placement
                            // here; operation 91 rows of group 200157 are dropped.
                            if (ogfd.OperationTypeID == 91 &&
                                ogfd.GroupTypeID == 200157)
                            {
                                continue;
                            }

                            // Comment rows are placed by LoadCommentsData, which gets the comment
                            // index and the row index by ref.
                            if (ogfd.GroupTypeID == 200124)  // Comment type
                            {
                                LoadCommentsData(dop, ogfd, singlekey, dyComment, tm, ref nCommentIndex, ref arrayIndex);
                                continue;
                            }


                            if (ogfd.GroupTypeID == 200004 || 
                                ogfd.GroupTypeID == 200011 ||
                                ogfd.GroupTypeID == 200009 ||
                                ogfd.GroupTypeID == 200096 ||
                                ogfd.GroupTypeID == 200117)
                            {
                                // The row comes from the band the sequence falls in: 100 to 219
                                // for groups 200004 and 200011 minus 100, 300 to 319 or 350 to 370
                                // for group 200009 minus 300 or 350, 500 to 599 minus 500, 200 and
                                // up for group 200117 minus 200, else minus 400.
                                if (!ogfd.IsSequenceNumberNull())
                                {
                                    if ((ogfd.SequenceNumber >= 100 && ogfd.SequenceNumber < 220 && (ogfd.GroupTypeID == 200004 || ogfd.GroupTypeID == 200011)))
                                    {
                                        arrayIndex = ogfd.SequenceNumber - 100;
                                    }
                                    else if (ogfd.SequenceNumber >= 300 && ogfd.SequenceNumber < 320 && ogfd.GroupTypeID == 200009)
                                    {
                                        arrayIndex = ogfd.SequenceNumber - 300;
                                        //skip page groups for charge addition
                                    }
                                    else if (ogfd.SequenceNumber >= 350 && ogfd.SequenceNumber <= 370 && ogfd.GroupTypeID == 200009)
                                    {
                                        arrayIndex = ogfd.SequenceNumber - 350;
                                        //skip page groups for charge addition - secondary charge #
                                    }
                                    else if (ogfd.SequenceNumber >= 500 && ogfd.SequenceNumber < 600)
                                    {
                                        // Bands are tested in order, so a group 200117 row with
                                        // sequence 550 matches this band and gets row 50, not 350.
                                        arrayIndex = ogfd.SequenceNumber - 500;
                                    }
                                    else if(ogfd.SequenceNumber >= 200 && ogfd.GroupTypeID == 200117)
                                    {
                                        arrayIndex = ogfd.SequenceNumber - 200;
                                    }
                                    else
                                    {
                                        // Sequences outside every earlier band fall here; sequence
                                        // 405 in group 200011 gives row 5.
                                        arrayIndex = ogfd.SequenceNumber - 400;
                                    }

                                    // Sequence and subgroup are copied into the key before
                                    // resolving, so the transformation manager can choose the
                                    // element from them.
                                    singlekey.SequenceNumber = ogfd.SequenceNumber;
                                    if (!ogfd.IsSubGroupIndexNull())
                                    {
                                        singlekey.SubgroupIndex = ogfd.SubGroupIndex;

                                    }

                                    dataelement = tm.GetDataElement(dop, singlekey);

                                    // When the computed row is past the column's end, a single row
                                    // is added and every associated element of that row is given a
                                    // default before the stored value is written.
                                    if (dataelement != null && dataelement.IsColumn)
                                    {
                                        dataelement.RowIndex = arrayIndex;
                                        if (dataelement.RowIndex >= dataelement.Count)
                                        {

                                            dataelement.Add();
                                            foreach (DataElement retainer in dataelement.AssociatedElements)
                                            {
                                                retainer.RowIndex = arrayIndex;
                                                if (retainer.Type == TypeValues.UOM)
                                                {
                                                    // UOM companions take the default from the step's
                                                    // input UOM set; a null result leaves them
                                                    // unchanged.
                                                    String val = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, retainer, abpdpnl);
                                                    if (val != null)
                                                    {
                                                        LoadDataElementDefaultValue(retainer, val);
                                                    }
                                                }
                                                else
                                                {
                                                    // Other companions use the key-based default: a
                                                    // double with a unit also sets the associated UOM
                                                    // element, a long sets the number, and any other
                                                    // default supplies its UOM string as the value.
                                                    dfValue = dvmm.GetDefault(retainer.Key);
                                                    if (dfValue != null)
                                                    {
                                                        if (retainer.Type == TypeValues.Double && dfValue.Value.HasValue)
                                                        {
                                                            retainer.SetValue(dfValue.Value.Value);
                                                            if (!string.IsNullOrEmpty(dfValue.UOM))
                                                            {
                                                                DataElement DEUOM = dop.GetAssociatedUOMElement(retainer);
                                                                DEUOM.RowIndex = retainer.RowIndex;
                                                                DEUOM.Value = dfValue.UOM;
                                                                DEUOM.IsLoadedValue = false;
                                                                DEUOM.IsUserValue = false;
                                                                DEUOM.IsDefaultValue = true;
                                                            }
                                                        }
                                                        else if (retainer.Type == TypeValues.Long && dfValue.Value.HasValue)
                                                        {
                                                            retainer.SetValue(dfValue.Value.Value);
                                                        }
                                                        else
                                                        {
                                                            retainer.Value = dfValue.UOM;
                                                        }
                                                        retainer.IsDefaultValue = true;
                                                        retainer.IsLoadedValue = false;
                                                        retainer.IsUserValue = false;
                                                    }
                                                    else
                                                    {
                                                        // Without a default the companion is set to an empty
                                                        // string rather than left with a value from another
                                                        // row.
                                                        retainer.Value = "";
                                                    }
                                                }
                                            }
                                        }
                                        LoadDataElementValue(dataelement, dop, ogfd);
                                        continue;
                                    }
                                    else if (dataelement != null)
                                    {
                                        // Non-column elements are loaded at whatever row they
                                        // currently point to.
                                        LoadDataElementValue(dataelement, dop, ogfd);
                                        continue;
                                    }
                                    else
                                    {
                                        // A key that resolves to nothing is reported as a severe
                                        // error and the row is skipped.
                                        ErrorReporter.ErrorReporter.ReportError("Operation Data Manager",
                                            BelneLia.BatchPlus.ErrorReporter.ErrorLevel.Severe,
                                            "Null data element after transformation, db key" + singlekey.EncodedKeySegmentType, false, true, true);
                                        continue;
                                    }
                                }
                            }

                            // With SubGroupIndex 1 this field is also copied into element type
                            // 100824 under the same key, and the row still goes on to normal
                            // placement below.
                            if (ogfd.GroupTypeID == 200100 && ogfd.FieldTypeID == 100238)
                            {
                                if (ogfd.SubGroupIndex == 1)
                                {
                                    Key tempKey = new Key(singlekey.EncodedKeySegmentType);
                                    tempKey.DataElementTypeID = 100824;
                                    dataelement = dop.DataElements[tempKey.EncodedKeySegmentType];
                                    LoadDataElementValue(dataelement, dop, ogfd);
                                }
                            }

                            // Rows here are placed by SubGroupIndex minus 1; with a null
                            // SubGroupIndex the row index stays at 0.
                            if (!ogfd.IsSubGroupIndexNull())
                            {
                                arrayIndex = ogfd.SubGroupIndex - 1;
                                singlekey.SubgroupIndex = ogfd.SubGroupIndex;
                            }

                            if (!ogfd.IsSequenceNumberNull())
                            {
                                singlekey.SequenceNumber = ogfd.SequenceNumber;
                            }

                            dataelement = tm.GetDataElement(dop, singlekey);

                            if (dataelement != null && dataelement.IsColumn)
                            {
                                // Material ID rows of the listed operations take their row from
                                // dRowIndex by GroupID then SubGroupIndex, so every such pair must
                                // be in the map or the lookup throws KeyNotFoundException; when
                                // dRowIndex is null the element's RowIndex is left unchanged.
                                if (ogfd.GroupTypeID == (int)ABPDGroupTypeValues.MatID)
                                {
                                    if ((dop.OperationID == (int)ABPDOperationTypeValues.EquipmentFeed ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.EquipmentStorage ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.Blend ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.CIPWash ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.DryEquipment ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.EquipmentDryerPreparation ||
                                    dop.OperationID == (int)ABPDOperationTypeValues.ReactorFeed))
                                    {
                                        if (dRowIndex != null)
                                        {
                                            dataelement.RowIndex = dRowIndex[ogfd.GroupID][ogfd.SubGroupIndex];
                                        }
                                    }
                                    else
                                    {
                                        dataelement.RowIndex = arrayIndex;
                                    }
                                }
                                else
                                {
                                    dataelement.RowIndex = arrayIndex;
                                }
                                // Rows are appended up to the requested row, so the cells of one
                                // stored row land together on the row its index gives.
                                if (dataelement.RowIndex >= dataelement.Count)
                                {

                                    while (dataelement.RowIndex >= dataelement.Count)
                                    {
                                        dataelement.Add();
                                    }

                                    // Each companion of the new row is moved to it; UOM companions
                                    // with AssociatedData get the step input UOM default, others
                                    // are blanked, unlike the key-based defaults used for the band
                                    // rows above.
                                    foreach (DataElement retainer in dataelement.AssociatedElements)
                                    {
                                        retainer.RowIndex = dataelement.RowIndex;
                                        if (retainer.Type == TypeValues.UOM)
                                        {
                                            if (!string.IsNullOrEmpty(retainer.AssociatedData))
                                            {
                                                String val = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, retainer, abpdpnl);
                                                if (val != null)
                                                {
                                                    LoadDataElementDefaultValue(retainer, val);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            retainer.Value = "";
                                        }

                                    }
                                }
                            }
                            // The value is written at the row chosen above; non-column elements
                            // keep their current row.
                            LoadDataElementValue(dataelement, dop, ogfd);
                        }
                        else
                        {
                            // Rows with neither sequence number nor subgroup index are single
                            // values, and a key with no element is reported instead of being
                            // loaded.
                            dataelement = tm.GetDataElement(dop, singlekey);

                            if (dataelement != null)
                            {
                                LoadDataElementValue(dataelement, dop, ogfd);
                            }
                            else
                            {
                                ErrorReporter.ErrorReporter.ReportError("Operation Data Manager",
                                                BelneLia.BatchPlus.ErrorReporter.ErrorLevel.Severe,
                                                "Location key not exist in dop " + singlekey.EncodedKeySegmentType, false, true, true);
                            }
                        }
                    }
                }

                #region Initialize Heat to Setpoint and Heat to Tempurature driver type to parameter if not specified
                // For operations 18 and 72 the two driver elements get a default when no stored
                // value was loaded into them during the pass above.
                if (dop.OperationID == 18 ||
                    dop.OperationID == 72)
                {
                    Key driverCBKey = new Key(1, dop.OperationID, 0, 200158, 100228);
                    Key driverBaseKey = new Key(1, dop.OperationID, 0, 200158, 100229);
                    DataElement de_driverCB = dop.DataElements[driverCBKey.EncodedKeySegmentType];
                    if (!de_driverCB.IsLoadedValue)
                    {
                        // The default is converted to a double and applied only when it is zero or
                        // above; a default of -1 leaves the element untouched, and a null default
                        // converts to 0 and is applied.
                        String val = dvm.GetDefaultValue(de_driverCB, dop, abpdpnl);
                        double temp = Convert.ToDouble(val);
                        if (temp >= 0)
                        {
                            de_driverCB.SetValue(temp);
                        }
                    }
                    DataElement de_driverBase = dop.DataElements[driverBaseKey.EncodedKeySegmentType];
                    if (!de_driverBase.IsLoadedValue)
                    {
                        String val = dvm.GetDefaultValue(de_driverBase, dop, abpdpnl);
                        double temp = Convert.ToDouble(val);
                        if (temp >= 0)
                        {
                            de_driverBase.SetValue(temp);
                        }
                    }
                }
                #endregion
            }
        }
        #endregion
    }
}
