/*
 * Turns an operation's edited data elements into group and field rows of a StepDataSet. The grid
 * paths create one group row per grid row or page. They pass each unprocessed element that holds a
 * value to ProcessDataElementValue, then add the group row to TblGroupData once its field rows
 * exist. ProcessDataElementValue picks the field type ID, walks the predicate chain, writes the
 * typed value and UOM, adds the field row and sets IsProcessed so later passes skip the element.
 * Elements expose one row at a time through RowIndex (and PageIndex when paged), so callers must
 * set these before reading Value or the flags. Operations 90 and 91 take a separate layered-data
 * path.
 */
#region Using directives

using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

#endregion

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Class to manage and edit the DataSet and Step Files between the User Interface and the Database.
    /// </summary>
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region Methods (1)

        /// <summary>
        /// this function checks to see if the operating instruction checkbox is checked or unchecked.
        /// if the user had unchecked the checkbox. This function adds an empty value for that element so
        /// that the update procedures will remove the data row.
        /// </summary>
        /// <param name="kg">key of the group containing the field</param>
        /// <param name="lstde">List of data elements to search</param>
        /// <param name="dop">the DataOperation to save the value</param>
        /// <returns>whether or not the value was unchecked by the user</returns>
        private bool SaveOperatingInstructionCheckBox(Key kg,
            List<DataElement> lstde, DataOperation dop)
        {
            // Stays false unless an unchecked instruction checkbox is found and saved below.
            bool blnValue = false;

            // Only the first element that passes all checks is saved, because the loop breaks
            // right after handling it.
            foreach (DataElement deCheckBox in lstde)
            {
                // Elements with neither a loaded nor a user value are skipped, so an untouched
                // checkbox writes nothing.
                if (deCheckBox.IsLoadedValue || deCheckBox.IsUserValue)
                {
                    // Column (grid) elements and elements already written by an earlier pass are
                    // left alone. This keeps a second save of the same element from adding
                    // duplicate field rows.
                    if (!deCheckBox.IsProcessed && !deCheckBox.IsColumn)
                    {
                        // The "_BP_NOTHING_" marker is the unchecked state. Any other value falls
                        // through and the loop moves to the next element.
                        if (deCheckBox.Value == "_BP_NOTHING_")
                        {
                            //data element was unchecked save as empty value
                            blnValue = true;
                            // The key is rebuilt from the element's instance segment, and its type
                            // is then forced to 100225. The field row is written under that type
                            // ID instead of the element's own ID.
                            Key kData = new Key(deCheckBox.Key.EncodedKeySegmentInstance);
                            kData.DataElementTypeID = 100225;

                            // The group row is built detached, filled from the element's
                            // DataGroup, and added to TblGroupData after its field row has been
                            // processed.
                            StepDataSet.TblGroupDataRow groupRow = ds.TblGroupData.NewTblGroupDataRow();
                            groupRow.OperationID = dop.OperationsInstanceID;
                            groupRow.GroupTypeID = deCheckBox.DataGroup.GroupID;
                            // A GroupIndex of 0 means no index is set on the DataGroup, so the
                            // column keeps its default in that case.
                            if (deCheckBox.DataGroup.GroupIndex != 0)
                            {
                                groupRow.GroupIndex = deCheckBox.DataGroup.GroupIndex;
                            }

                            // SubGroupIndex is fixed at 1 because a single checkbox value is
                            // stored as the one sub-row of its group.
                            StepDataSet.TblFieldDataRow fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                            fieldRow.GroupID = groupRow.GroupID;
                            fieldRow.SubGroupIndex = 1;
                            // The Key overload sets FieldTypeID from kData, writes the value, adds
                            // the field row to ds and marks the element processed. If a predicate
                            // is not selected, it deletes the row instead.
                            ProcessDataElementValue(deCheckBox, fieldRow, dop, ds, kData);
                            if (groupRow != null)
                            {
                                // The group row is added after the field row has been filled, so
                                // the field row's GroupID was already taken from it.
                                ds.TblGroupData.AddTblGroupDataRow(groupRow);
                            }

                            // Stops after the first unchecked element, so at most one empty value
                            // is saved per call.
                            break;
                        }
                    }
                }
            }
            // True tells the caller that an unchecked value was written for this group.
            return blnValue;
        }

        /// <summary>
        /// add a phase name to a field for "Add Constraint" and "Clear Constraint" operations
        /// </summary>
        /// <param name="deAssociated">parent element</param>
        /// <param name="ds">dataset to save to</param>
        /// <param name="rFieldData">parent row (may not be in dataset</param>
        /// <param name="rGroupData">grandparent row (may not be in dataset</param>
        private void AddPhaseString(DataElement deAssociated, StepDataSet ds, StepDataSet.TblFieldDataRow rFieldData,
            StepDataSet.TblGroupDataRow rGroupData, int nRow, string strPhase)
        {
            // Only elements 100989 and 100990 get a phase row. For any other element the call does
            // nothing, and the incoming rFieldData is left untouched.
            if (deAssociated.DataElementID == 100989 ||
                deAssociated.DataElementID == 100990)
            {
                // A new field row replaces the passed-in one, so the caller's row is not changed
                // by this method.
                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                rFieldData.GroupID = rGroupData.GroupID;
                // nRow is zero-based and SubGroupIndex is one-based. For example, nRow 0 gives
                // SubGroupIndex 1 and nRow 2 gives 3.
                rFieldData.SubGroupIndex = nRow + 1;
                // The phase string is always stored as field type 100050, whatever the type of the
                // associated element.
                rFieldData.FieldTypeID = 100050;
                rFieldData.StringValue = strPhase;
                ds.TblFieldData.AddTblFieldDataRow(rFieldData);
            }
        }

        /// <summary>
        /// Dispatches group-specific pruning of a group's element list before it is saved. Only
        /// group type 200011 has a rule here, and other group types leave the list as is.
        /// </summary>
        private void RemoveDataElementsByGroupType(List<DataElement> listInGroup, int groupTypeID)
        {
            // Null or empty lists return at once, so the helpers below never see them.
            if (listInGroup == null || listInGroup.Count == 0)
            {
                return;
            }
            if (groupTypeID == 200011)
            {
                RemoveUtilitOptionElement(listInGroup);
            }
        }

        /// <summary>
        /// RemoveUtilitOption data if OptionButton is not selected
        /// </summary>
        /// <param name="listInGroup"></param>
        private void RemoveUtilitOptionElement(List<DataElement> listInGroup)
        {
            // The group type is read from the first element only. The list is assumed to hold
            // elements of a single group, so a list whose first element is from another group is
            // left unchanged.
            if (listInGroup == null || listInGroup.Count == 0 ||
                listInGroup[0].Key.GroupTypeID != 200011)
            {
                return;
            }
            // Element type 100090 is the selection element whose value decides whether the option
            // element stays.
            DataElement deSelected = FindDataElementInGroup(listInGroup, 100090);
            // The option is dropped either when no selection element exists or when it has neither
            // a loaded nor a user value. Either way, the option is not saved.
            if (deSelected == null || !deSelected.IsLoadedValue && !deSelected.IsUserValue)
            {
                // Only the first element of type 100181 is removed, because FindDataElementInGroup
                // returns the first match.
                DataElement deOption = FindDataElementInGroup(listInGroup, 100181);
                if (deOption != null)
                {
                    // The element is removed from the caller's list itself, so any later code that
                    // walks the same list no longer sees it.
                    listInGroup.Remove(deOption);
                }
            }
        }

        /// <summary>
        /// Find Data Element By Data Element Type ID in a group
        /// </summary>
        /// <param name="listInGroup"></param>
        /// <param name="dataElementTypeID"></param>
        /// <returns></returns>
        private DataElement FindDataElementInGroup(List<DataElement> listInGroup, int dataElementTypeID)
        {
            // Null and empty lists both give null, the same result as no match.
            if (listInGroup == null || listInGroup.Count == 0)
            {
                return null;
            }
            DataElement deFound = null;
            // The match is by Key.DataElementTypeID, not by DataElementID. The first element in
            // list order wins when several share a type.
            foreach (DataElement de in listInGroup)
            {
                if (de.Key.DataElementTypeID == dataElementTypeID)
                {
                    deFound = de;
                    break;
                }
            }
            return deFound;
        }

        /// <summary>
        /// Builds a group row for one element and hands it back through rGroupSource. The row is
        /// not added to TblGroupData here, so the caller must add it after filling its field rows.
        /// </summary>
        private void AddCoatGroupRow(DataElement deSource, out StepDataSet.TblGroupDataRow rGroupSource, StepDataSet ds, DataOperation dop)
        {
            rGroupSource = null;
            rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
            rGroupSource.OperationID = dop.OperationsInstanceID;
            rGroupSource.GroupTypeID = deSource.DataGroup.GroupID;
            // Grid column elements get an index computed from their current RowIndex and the
            // operation, so each grid row maps to its own group index.
            if (deSource.IsColumn)
            {
                rGroupSource.GroupIndex = creatGroupIndexFromGrid(deSource.RowIndex, dop.OperationID);
            }
            else
            {
                // Non-column elements copy the DataGroup's index. A GroupIndex of 0 leaves the
                // column at its default.
                if (deSource.DataGroup.GroupIndex != 0)
                {
                    rGroupSource.GroupIndex = deSource.DataGroup.GroupIndex;
                }
            }
        }

        /// <summary>
        /// Saves a grid whose rows become separate group rows, numbered from nSequence. The
        /// incoming rGroupSource and rFieldSource values are ignored, because both are rebuilt for
        /// each row and element.
        /// </summary>
        private void ProcessGridWSequenceNumber(List<DataElement> lstDESource, StepDataSet.TblGroupDataRow rGroupSource,
            StepDataSet ds, StepDataSet.TblFieldDataRow rFieldSource, DataOperation dop, TransformationManager tm,
            int nSequence)
        {
            // The row count is taken from the first element, so lstDESource must not be empty.
            // Every element is read at each row index up to that count.
            for (int i = 0; i < lstDESource[0].Count; i++)
            {
                rGroupSource = null;
                foreach (DataElement deSource in lstDESource)
                {
                    // RowIndex is moved on every element before the checks, so IsProcessed and the
                    // value flags are read for row i. A paged element is read on page i, because a
                    // page controller has one row per page (loaded back as page SequenceNumber -
                    // nSequence).
                    deSource.RowIndex = i;
                    // A paged element holds one row per page, so paging to i and reading row 0
                    // gives the value for grid row i.
                    if (deSource.IsPaged)
                    {
                        deSource.PageManager.PageIndex = i;
                        deSource.RowIndex = 0;
                    }
                    // An element already processed at this row is skipped, which stops a value
                    // from being written twice.
                    if (!deSource.IsProcessed)
                    {
                        if (deSource.IsUserValue || deSource.IsLoadedValue)
                        {
                            // The group row is created lazily by the first element that has a
                            // value in row i. A grid row where no element has a value produces no
                            // group row.
                            if (rGroupSource == null)
                            {
                                rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                rGroupSource.OperationID = dop.OperationsInstanceID;
                                rGroupSource.GroupTypeID = deSource.DataGroup.GroupID;
                                // A GroupIndex of 0 is left unset on the row.
                                if (deSource.DataGroup.GroupIndex != 0)
                                {
                                    rGroupSource.GroupIndex = deSource.DataGroup.GroupIndex;
                                }
                                // For group 200124, the sequence number is taken from the
                                // associated 100314 element, if one is present, instead of
                                // nSequence + i.
                                if (deSource.DataGroup.GroupID == 200124)
                                {
                                    // When readin a Step REc file, 
                                    // the is a sequence number extracted for the brick data element
                                    // we want to use that instead of calculating the brick index. 
                                    // (they did not match when the user remove of bricks from the step.)
                                    long? nSequenceNum = -1;
                                    // When several associated elements have ID 100314, the last
                                    // one in the loop supplies the value.
                                    foreach (DataElement deGrandchild in deSource.AssociatedElements)
                                    {
                                        if (deGrandchild.DataElementID == 100314)
                                        {
                                            nSequenceNum = deGrandchild.GetValueLong();
                                        }
                                    }
                                    // Both null and the -1 starting value mean no number was
                                    // found. In that case SequenceNumber is not set for this group
                                    // row.
                                    if (nSequenceNum != null && nSequenceNum != -1)
                                    {
                                        rGroupSource.SequenceNumber = (int)nSequenceNum.Value;
                                    }
                                }
                                else
                                {
                                    // Rows are numbered consecutively from nSequence. For example,
                                    // with nSequence 5 the rows get 5, 6, 7 for i = 0, 1, 2.
                                    rGroupSource.SequenceNumber = nSequence + i;
                                }
                            }
                            // The 100314 sequence element itself is saved through the same call
                            // below, but it skips the compression step.
                            if (deSource.DataElementID != 100314)
                            {
                                // verify that we can compress
                                Compression.CompressGZip(General.ConvertStringToBytes(deSource.Value));
                            }

                            // Each element gets its own field row, all pointing at the current
                            // group row of row i.
                            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                            rFieldSource.GroupID = rGroupSource.GroupID;
                            // The tm overload maps the element ID to a database ID where needed,
                            // writes the value and UOM, adds the field row and marks the element
                            // processed.
                            ProcessDataElementValue(deSource, rFieldSource, dop, ds, tm, null);
                        }
                    }
                }
                // add the row to the dataset
                if (rGroupSource != null)
                {
                    // The group row is added only after all elements of row i have been processed.
                    // It is then cleared so the next row starts fresh.
                    ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                    rGroupSource = null;
                }
            }
        }

        /// <summary>
        /// Saves paged grid data. Operation 90 builds layer-amount or layer-recipe rows, operation
        /// 91 saves page-controller data only, and every other operation goes to
        /// SavePageCtrlDataToMultiGroups.
        /// </summary>
        private void ProcessGridWSequenceNumber(List<DataElement> lstDESource, StepDataSet.TblGroupDataRow rGroupSource,
            StepDataSet ds, StepDataSet.TblFieldDataRow rFieldSource, DataOperation dop, TransformationManager tm,
            int nSequence, List<LayerData> lstLayerData)
        {
            // These three values describe the first predicate-selected element that is paged or a
            // page controller. They stay null and 0 when no such element is found.
            DataElement deSequenceManager = null;
            int nRows = 0;
            int nPageSize = 0;
            foreach (DataElement deSource in lstDESource)
            {
                // Elements whose predicate is not selected are skipped, so the page layout is
                // taken from an active element only.
                if (deSource.IsPredicateSelected == true)
                {
                    if (deSource.IsPageController || deSource.IsPaged)
                    {
                        // The loop stops at the first match, so its manager element, page count
                        // and page size are used for the whole save.
                        deSequenceManager = deSource.PageManager.ManagerElement;
                        nRows = deSource.PageManager.PageCount;
                        nPageSize = deSource.PageManager.PageSize;
                        break;
                    }
                }
            }

            // Only the layered-data operations 90 and 91 take the branch below.
            if (dop.OperationID == 90 ||
                 dop.OperationID == 91)
            {
                // Start TestCase - Layered Data
                if (dop.OperationID == 90)
                {
                    // The selection element's value picks the mode. "Layer Amount" saves page data
                    // and then fills in missing layers, and any other value takes the recipe path.
                    if (dop.DataElements[905150009983ul].Value == "Layer Amount")
                    {
                        // user selected Layer Amounts
                        SavePageCtrlData(lstDESource, ref rGroupSource, ds, rFieldSource, dop, tm, nSequence);

                        //1. Check mis-match of Layer Names between Layer Amount section and Layer Recipe section
                        //   I believe only Material Group has the mis-match condition because of the way the rule mounts variables. 
                        DataElement deLayerAmt = dop.DataElements[new Key(3,
                            dop.OperationID, 0, 200096,
                            100788).EncodedKeySegmentType];
                        // The extra pass runs only when the amount grid has more rows than the
                        // sequence manager, meaning some layer names may have no manager row.
                        if (deLayerAmt.Count > deSequenceManager.Count)
                        {
                            // Each layer name maps to -1 when a manager row has it, and otherwise
                            // to the first deLayerAmt row that holds it.
                            SortedList<string, int> bNames = new SortedList<string, int>();
                            // For every amount row j, each manager row k is compared by value
                            // until one matches.
                            for (int j = 0; j < deLayerAmt.Count; j++)
                            {
                                deLayerAmt.RowIndex = j;
                                for (int k = 0; k < deSequenceManager.Count; k++)
                                {
                                    deSequenceManager.RowIndex = k;
                                    if (deLayerAmt.Value == deSequenceManager.Value)
                                    {
                                        // The indexer overwrites any earlier index for the name,
                                        // so a name matched in any row always ends at -1.
                                        bNames[deLayerAmt.Value] = -1;
                                        break;
                                    }
                                }
                                // Unmatched names keep the first row index they were seen at. For
                                // example, amounts "A", "B", "C" against manager "A", "B" give A =
                                // -1, B = -1, C = 2.
                                if (!bNames.ContainsKey(deLayerAmt.Value))
                                {
                                    bNames.Add(deLayerAmt.Value, j);
                                }
                            }
                            // SortedList walks the names in key order, not row order.
                            foreach (KeyValuePair<string, int> entry in bNames)
                            {
                                // Only names with no manager row (a non-negative index) get a new
                                // group row.
                                if (entry.Value >= 0)
                                {
                                    // we have Layer found in Material Group that were not associated with the Layer Group
                                    // We have to perform a trick to create a new sequence number in the Group Data table
                                    // so that we could add new rows to the Field Data table.
                                    rGroupSource = null;
                                    // The new group row uses the manager's group type and a
                                    // sequence number just past the manager's rows.
                                    rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupSource.OperationID = dop.OperationsInstanceID;
                                    rGroupSource.GroupTypeID = deSequenceManager.DataGroup.GroupID;
                                    // For example, with nSequence 10 and a manager of 2 rows, the
                                    // number is 12.
                                    rGroupSource.SequenceNumber = nSequence + deSequenceManager.Count;
                                    rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldSource.GroupID = rGroupSource.GroupID;
                                    // The layer name is saved under field type 100043 through the
                                    // Key overload, not under the amount element's own ID.
                                    Key k = new Key(3, dop.OperationID, 0,
                                        200096, 100043);
                                    // RowIndex must point at the unmatched row before the value is
                                    // read, because the element returns the value of its current
                                    // row.
                                    deLayerAmt.RowIndex = entry.Value;    // reset the RowIndex back to the index corresponding to the layer name in question
                                    ProcessDataElementValue(deLayerAmt, rFieldSource, dop, ds, k);
                                    // create a new row with the rest of the other Data Elements
                                    rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldSource.GroupID = rGroupSource.GroupID;
                                    // The amount/volume basis element of group 200096 is read at
                                    // the same row, so its value lands in the same group row as
                                    // the layer name.
                                    DataElement deAmtVolBasis = dop.DataElements[new Key(3,
                                        dop.OperationID, 0, 200096,
                                        100409).EncodedKeySegmentType];
                                    deAmtVolBasis.RowIndex = entry.Value;     // reset the RowIndex back to the index corresponding to the layer name in question
                                    // The basis is written only if it is still unprocessed at that
                                    // row and has a loaded or user value.
                                    if (!deAmtVolBasis.IsProcessed)
                                    {
                                        if (deAmtVolBasis.IsUserValue || deAmtVolBasis.IsLoadedValue)
                                        {
                                            ProcessDataElementValue(deAmtVolBasis, rFieldSource, dop, ds, tm, null);
                                        }
                                    }
                                    // Each unmatched layer's group row is added at once and then
                                    // cleared, so the code below finds nothing left to add.
                                    ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                                    rGroupSource = null;
                                }
                            }
                        }
                        // add the row to the dataset
                        if (rGroupSource != null)
                        {
                            // Adds any group row still held in rGroupSource at this point.
                            ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                            rGroupSource = null;
                        }
                    }
                    else
                    {
                        // user selected Recipe
                        List<double> materialAmtList = new List<double>();
                        // These elements of group 200096 describe the recipe: the recipe group,
                        // the page and page-size elements, and the charge (layer name) element.
                        // Their IDs are excluded below so they are not saved as ordinary fields.
                        DataElement deGroup = dop.DataElements[new Key(2, dop.OperationID, 0,
                            200096, 100925).EncodedKeySegmentType];

                        DataElement dePage = dop.DataElements[new Key(1, dop.OperationID, 0,
                            200096, 100989).EncodedKeySegmentType];
                        DataElement dePageSize = dop.DataElements[new Key(3, dop.OperationID, 0,
                            200096, 100785).EncodedKeySegmentType];

                        DataElement deChargeID = dop.DataElements[new Key(3, dop.OperationID, 0,
                                200096, 100788).EncodedKeySegmentType];
                        // Only the DataElementTypeID of these keys is used, as field type IDs for
                        // the rows written by hand below.
                        Key kLayerRecipeCounter = new Key(1, dop.OperationID, 0,
                                        200096, 100235);
                        Key kLayerAmtVol = new Key(3, dop.OperationID, 0,
                                        200096, 100043);
                        Key kMaterialIndex = new Key(2, dop.OperationID, 0,
                                        200096, 100041);

                        // recipeIndex numbers the layers. It supplies both the sequence offset and
                        // the row read from each element.
                        int recipeIndex = 0;

                        // When no layer list is passed, a single group row is built from the
                        // current element values.
                        if (lstLayerData == null)
                        {
                            // 1. First time in so take care of Layer Name & Layer Recipe from DataElements
                            rGroupSource = null;
                            rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                            rGroupSource.OperationID = dop.OperationsInstanceID;
                            rGroupSource.GroupTypeID = deGroup.DataGroup.GroupID;
                            if (deGroup.DataGroup.GroupIndex != 0)
                            {
                                rGroupSource.GroupIndex = deGroup.DataGroup.GroupIndex;
                            }
                            // recipeIndex is still 0 here, so the group row gets nSequence itself.
                            rGroupSource.SequenceNumber = nSequence + recipeIndex;

                            // The hidden layer name is read from a fixed operation 90 key in group
                            // 200155, whatever the current operation is.
                            DataElement deHiddenLayerName = dop.DataElements[new Key(3, 90,
                                0, 200155,
                                100936).EncodedKeySegmentType];
                            // The scan leaves deChargeID on the row whose value equals the hidden
                            // layer name. When nothing matches, it stays on the last row.
                            for (int i = 0; i < deChargeID.Count; i++)
                            {
                                deChargeID.RowIndex = i;
                                if (deChargeID.Value == deHiddenLayerName.Value)
                                {
                                    break;
                                }
                            }
                                
                            // An empty name writes no layer-name row, but the group row is still
                            // added below.
                            if (deChargeID.Value != "")
                            {
                                // The name is written directly as a string under the layer
                                // amount/volume type ID, without going through
                                // ProcessDataElementValue.
                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldSource.GroupID = rGroupSource.GroupID;
                                rFieldSource.FieldTypeID = kLayerAmtVol.DataElementTypeID;
                                rFieldSource.StringValue = deChargeID.Value;
                                ds.TblFieldData.AddTblFieldDataRow(rFieldSource);
                            }

                            // Every charge row is marked processed so none is saved again as an
                            // ordinary field.
                            for (int i = 0; i < deChargeID.Count; i++)
                            {
                                deChargeID.RowIndex = i;
                                deChargeID.IsProcessed = true;
                            }

                            // Brick Data Element
                            foreach (DataElement deSource in lstDESource)
                            {
                                // Charge, page size, page and group elements are excluded by ID.
                                // All remaining elements are saved from row 0 into this one group
                                // row.
                                if (deSource.DataElementID != deChargeID.DataElementID && 
                                    deSource.DataElementID != dePageSize.DataElementID &&
                                    deSource.DataElementID != dePage.DataElementID &&
                                    deSource.DataElementID != deGroup.DataElementID)
                                {
                                    deSource.RowIndex = recipeIndex;
                                    if (!deSource.IsProcessed)
                                    {
                                        if (deSource.IsUserValue || deSource.IsLoadedValue)
                                        {
                                            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                            rFieldSource.GroupID = rGroupSource.GroupID;
                                            ProcessDataElementValue(deSource, rFieldSource, dop, ds, tm, null);
                                        }
                                    }
                                }
                            }
                            // The group row is added after its field rows, and then the reference
                            // is cleared.
                            if (rGroupSource != null)
                            {
                                ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                                rGroupSource = null;
                            }
                        }
                        else
                        {
                            // One group row is built for each LayerData, with numbers nSequence,
                            // nSequence + 1 and so on in list order.
                            foreach (LayerData ld in lstLayerData)
                            {
                                rGroupSource = null;
                                rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                rGroupSource.OperationID = dop.OperationsInstanceID;
                                rGroupSource.GroupTypeID = deGroup.DataGroup.GroupID;
                                if (deGroup.DataGroup.GroupIndex != 0)
                                {
                                    rGroupSource.GroupIndex = deGroup.DataGroup.GroupIndex;
                                }
                                rGroupSource.SequenceNumber = nSequence + recipeIndex;

                                // hidden layer name data element
                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldSource.GroupID = rGroupSource.GroupID;
                                rFieldSource.FieldTypeID = kLayerAmtVol.DataElementTypeID;
                                rFieldSource.StringValue = ld.LayerName;
                                ds.TblFieldData.AddTblFieldDataRow(rFieldSource);

                                // Materials are written only when both lists have entries. The
                                // code assumes MaterialAmounts has at least as many entries as
                                // MaterialIDs, because each ID reads the amount at the same
                                // position.
                                if (ld.MaterialAmounts.Count > 0 && ld.MaterialIDs.Count > 0)
                                {
                                    List<Int64> materialIDs = ld.MaterialIDs;
                                    materialAmtList = ld.MaterialAmounts;

                                    int idx = 0;
                                    // Each material writes two field rows that share SubGroupIndex
                                    // idx + 1: its ID as a long under the material index type, and
                                    // its amount as a double under the recipe counter type. For
                                    // example, the second material gets SubGroupIndex 2 on both
                                    // rows.
                                    foreach (Int64 materialID in materialIDs)
                                    {
                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        rFieldSource.SubGroupIndex = idx + 1;
                                        rFieldSource.FieldTypeID = kMaterialIndex.DataElementTypeID;
                                        // The material ID is narrowed to int before it is stored.
                                        rFieldSource.LongValue = (int)materialID;
                                        ds.TblFieldData.AddTblFieldDataRow(rFieldSource);

                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        rFieldSource.SubGroupIndex = idx + 1;
                                        rFieldSource.FieldTypeID = kLayerRecipeCounter.DataElementTypeID;
                                        rFieldSource.DoubleValue = materialAmtList[idx];
                                        ds.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                        idx++;
                                    }

                                    // need to remove the Recipe Selection Data Element out of the collection before we send it to SaveAndLoadEngine
                                    // it was causing deadlock because it saved to the DataElements with the same DataElementID as the Layer Name/Amt DataElements
                                    for (int j = 0; j < nRows; j++)
                                    {
                                        // nRows and nPageSize come from the first paged element
                                        // found at the top of this method. Each recipe row and
                                        // each page row is marked processed so SaveAndLoadEngine
                                        // does not save them again.
                                        deGroup.RowIndex = j;
                                        deGroup.IsProcessed = true;
                                        for (int l = 0; l < nPageSize; l++)
                                        {
                                            dePage.PageManager.PageIndex = j;
                                            dePage.RowIndex = l;
                                            dePageSize.PageManager.PageIndex = j;
                                            dePageSize.RowIndex = l;
                                            dePage.IsProcessed = true;
                                            dePageSize.IsProcessed = true;
                                        }
                                    }
                                }
                                // Charge ID
                                deChargeID.RowIndex = recipeIndex;
                                deChargeID.IsProcessed = true;

                                // Brick Data Element
                                foreach (DataElement deSource in lstDESource)
                                {
                                    //Check to make sure all the Predicates are selected before we call ProcessDataElementValue
                                    //Otherwise we are going to save in empty data to the field data.
                                    bool allPredicatesSelected = true;
                                    // The predicate chain is walked upward, and each link is
                                    // aligned to this element's row before its selection is read.
                                    DataElement deSearch = deSource;
                                    while (deSearch != null)
                                    {
                                        // push parent row index to child and child predicate row index
                                        if (deSearch.Count > deSource.RowIndex)
                                        {
                                            deSearch.RowIndex = deSource.RowIndex;
                                        }
                                        if (deSearch.Predicate != null && deSearch.Predicate.Count > deSource.RowIndex)
                                        {
                                            deSearch.Predicate.RowIndex = deSource.RowIndex;
                                        }
                                        // The walk stops at the first unselected predicate. The
                                        // element is then skipped for this layer and nothing is
                                        // written.
                                        if (deSearch.IsPredicateSelected == false)
                                        {
                                            allPredicatesSelected = false;
                                            break;
                                        }
                                        else
                                        {
                                            deSearch = deSearch.Predicate;
                                        }
                                    }

                                    // Page size, page and group elements are excluded because they
                                    // were already handled above.
                                    if (allPredicatesSelected && deSource.DataElementID != dePageSize.DataElementID &&
                                        deSource.DataElementID != dePage.DataElementID &&
                                        deSource.DataElementID != deGroup.DataElementID)
                                    {
                                        // Each remaining element is read at the row of the current
                                        // layer.
                                        deSource.RowIndex = recipeIndex;
                                        if (!deSource.IsProcessed)
                                        {
                                            if (deSource.IsUserValue || deSource.IsLoadedValue)
                                            {
                                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                                rFieldSource.GroupID = rGroupSource.GroupID;
                                                ProcessDataElementValue(deSource, rFieldSource, dop, ds, tm, null);
                                            }
                                        }
                                    }
                                }
                                // add the row to the dataset
                                if (rGroupSource != null)
                                {
                                    ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                                    rGroupSource = null;
                                }

                                // The next layer reads the next element row and gets the next
                                // sequence number.
                                recipeIndex++;      // bump the iteration count
                            }
                        }
                    }
                }


                // End TestCase - Layered Data
                else if (dop.OperationID == 91)
                {
                    // user selected Layer Amounts
                    SavePageCtrlData(lstDESource, ref rGroupSource, ds, rFieldSource, dop, tm, nSequence);
                    // Operation 91 saves page-controller data only, with none of the layer checks
                    // that operation 90 makes.
                    return;
                }

                }
            else
            {
                // Operations other than 90 and 91 spread paged data over several groups through
                // this call.
                SavePageCtrlDataToMultiGroups(lstDESource, rGroupSource, ds, rFieldSource, dop, tm, nSequence);

            }
        }

        /// <summary>
        /// Fills one field row from an element's current row, adds it to dsSource and marks the
        /// element processed. Depending on the element, it can instead delete the row, or hand off
        /// to the Key overload.
        /// </summary>
        private void ProcessDataElementValue(DataElement deSource, StepDataSet.TblFieldDataRow rFieldSource, DataOperation dop,
            StepDataSet dsSource, TransformationManager tm, string strValue = null)
        {
            // This stays null and is passed to SaveRangeData, which receives the element's ranges
            // to store.
            StepDataSet.TblRangeDataRow rRangeData = null;
            Key kDataBase = null;
            // Only map Data Element ids from the configurator to the database 
            // When the value is greater than or equal to 100700.
            if (deSource.DataElementID >= 100700)
            {
                // Elements from 100700 up are mapped to a database key through the transformation
                // manager. A mapped key sets the field type, and an unmapped one has its row
                // deleted.
                kDataBase = tm.GetDatabaseID(deSource.Key);
                if (kDataBase != null)
                {
                    rFieldSource.FieldTypeID = kDataBase.DataElementTypeID;
                }
                else
                {
                    rFieldSource.Delete();
                }
            }

            // Provides a special case to save the file type incorrectly.  The database is written
            //	to interprete the value based upon the UOM.  This will do that by adding a Data Element
            //	to the original Data Element and changing the ID accordingly.
            //	Operations: Bed Recovery (12), Bed Flush (43), Backwash (11), Manual Backwash Rinse (88),
            //	Slurry Settling (13), Manual Backwash Flush (89), Bed Pack (44)
            //	Backwash Volume (Element ID: 100004), Wash Volume (Element ID: 100018)
            if (dop.OperationID == 12 || dop.OperationID == 43 ||
                dop.OperationID == 11 || 
                dop.OperationID == 88 ||
                dop.OperationID == 13 ||
                dop.OperationID == 89 ||
                dop.OperationID == 44)
            {
                // Backwash volume (100004) measured in bed volumes is rewritten as type 100271
                // through the Key overload, which returns from here. Other units keep the
                // element's own ID.
                if (deSource.DataElementID == 100004 && deSource.AssociatedUOM != null)
                {
                    if (deSource.AssociatedUOM.Value == "Bed Volume")
                    {
                        kDataBase = new Key(deSource.Key.EncodedKeySegmentType);
                        kDataBase.DataElementTypeID = 100271;
                        ProcessDataElementValue(deSource, rFieldSource, dop, dsSource, kDataBase);
                        return;
                    }
                    else
                    {
                        rFieldSource.FieldTypeID = deSource.DataElementID;
                    }
                }
                // Wash volume (100018) in bed volumes per hour or per second becomes type 100183
                // in the same way. Other units keep the element's own ID.
                if (deSource.DataElementID == 100018 && deSource.AssociatedUOM != null)
                {
                    if (deSource.AssociatedUOM.Value == "Bed Volume/h" || (deSource.AssociatedUOM.Value == "Bed Volume/s"))
                    {
                        kDataBase = new Key(deSource.Key.EncodedKeySegmentType);
                        kDataBase.DataElementTypeID = 100183;
                        ProcessDataElementValue(deSource, rFieldSource, dop, dsSource, kDataBase);
                        return;
                    }
                    else
                    {
                        rFieldSource.FieldTypeID = deSource.DataElementID;
                    }
                }
                // DI Rinse Volume update. Only applicable to Bed Recovery
                if (dop.OperationID == 12 &&
                    deSource.DataGroup.GroupID == 200009)
                {
                    // For Bed Recovery group 200009, the value is written by type and the row is
                    // added without any predicate check. The method returns before the general
                    // path below.
                    rFieldSource.FieldTypeID = deSource.DataElementID;
                    switch (deSource.Type)
                    {
                        case TypeValues._double:
                            rFieldSource.DoubleValue = (double)deSource.GetValueDouble();
                            break;
                        case TypeValues._long:
                            // Long values are narrowed to int by the cast before they are stored.
                            rFieldSource.LongValue = (int)deSource.GetValueLong();
                            break;
                        default:
                            rFieldSource.StringValue = deSource.Value;
                            break;
                    }
                    deSource.IsProcessed = true;
                    dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                    return;
                }
                else
                {
                    // Only unmapped IDs fall back to the element's own ID, so a mapped database
                    // type set above is kept.
                    if (kDataBase == null)
                    {
                        rFieldSource.FieldTypeID = deSource.DataElementID;
                    }
                }
            }
            else
            {
                if (kDataBase == null)
                {
                    rFieldSource.FieldTypeID = deSource.DataElementID;
                }
            }

            if (rFieldSource != null)
            {
                // An element with a predicate is saved only when every link in its predicate chain
                // is selected at the element's row.
                if (deSource.Predicate != null)
                {
                    bool allPredicatesSelected = true;
                    DataElement deSearch = deSource;
                    while (deSearch != null)
                    {
                        // push parent row index to child and child predicate row index
                        if (deSearch.Count > deSource.RowIndex)
                        {
                            deSearch.RowIndex = deSource.RowIndex;
                        }
                        if (deSearch.Predicate != null && deSearch.Predicate.Count > deSource.RowIndex)
                        {
                            deSearch.Predicate.RowIndex = deSource.RowIndex;
                        }

                        if (deSearch.IsPredicateSelected == false)
                        {
                            allPredicatesSelected = false;
                            break;
                        }
                        else
                        {
                            deSearch = deSearch.Predicate;
                        }
                    }
                    if (allPredicatesSelected)
                    {
                        // Types other than double, long and string add no row and leave the
                        // element unprocessed.
                        switch (deSource.Type)
                        {
                            case TypeValues._double:
                                rFieldSource.DoubleValue = (double)deSource.GetValueDouble();
                                // The UOM is looked up as the sibling element that shares this key
                                // but has type "uom". It is read at the same row and marked
                                // processed when a value is present.
                                Key kUOM = new Key(deSource.Key.EncodedKeySegmentType);
                                kUOM.Type = "uom";
                                if (dop.DataElements.ContainsKey(kUOM.EncodedKeySegmentType))
                                {
                                    DataElement deUOM = dop.DataElements[kUOM.EncodedKeySegmentType];
                                    deUOM.RowIndex = deSource.RowIndex;
                                    if (deUOM.Value != null)
                                    {
                                        rFieldSource.UOM = deUOM.Value;
                                        deUOM.IsProcessed = true;
                                    }
                                }
                                else
                                {
                                    // in v3.8 we are not adding the UOM data element to every minor group from the grid.
                                    // how ever we still need to save a UOM value. This code is only called from the grid.
                                    // so we will be processing the DataGroup.Key always and we can use the DataElement passed into here. 
                                    if (deSource.Key.GroupTypeID == 200100)
                                    {
                                        if (deSource.DataElementID == 100239
                                            || deSource.DataElementID == 100238)
                                        {
                                            if (strValue != null)
                                            {
                                                rFieldSource.UOM = strValue;
                                            }
                                        }
                                    }
                                }
                                // Range rows are written only for elements that carry ranges, and
                                // they are tied to this field row.
                                if (deSource.Ranges.Count > 0)
                                {
                                    SaveRangeData(deSource, kDataBase, rFieldSource, rRangeData, dsSource);
                                }
                                // The row is added only after the value, UOM and ranges are set.
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                            case TypeValues._long:
                                rFieldSource.LongValue = (int)deSource.GetValueLong();
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                            case TypeValues._string:
                                rFieldSource.StringValue = deSource.Value;
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                        }
                    }
                    else
                    {
                        // Marking the element processed even though its row is deleted stops later
                        // passes from trying it again.
                        deSource.IsProcessed = true;
                        rFieldSource.Delete();
                    }
                }
                else
                {
                    // An element without a predicate whose value is the "{CheckBoxFalse}" marker
                    // saves nothing. It is marked processed and its row deleted.
                    if (deSource.Value == "{CheckBoxFalse}")
                    {
                        deSource.IsProcessed = true;
                        rFieldSource.Delete();
                    }
                    else
                    {
                        switch (deSource.Type)
                        {
                            case TypeValues._double:
                                rFieldSource.DoubleValue = (double)deSource.GetValueDouble();
                                Key kUOM = new Key(deSource.Key.EncodedKeySegmentType);
                                kUOM.Type = "uom";
                                if (dop.DataElements.ContainsKey(kUOM.EncodedKeySegmentType))
                                {
                                    DataElement deUOM = dop.DataElements[kUOM.EncodedKeySegmentType];
                                    deUOM.RowIndex = deSource.RowIndex;
                                    if (deUOM.Value != null)
                                    {
                                        rFieldSource.UOM = deUOM.Value;
                                        deUOM.IsProcessed = true;
                                    }
                                }
                                else
                                {
                                    // in v3.8 we are not adding the UOM data element to every minor group from the grid.
                                    // how ever we still need to save a UOM value. This code is only called from the grid.
                                    // so we will be processing the DataGroup.Key always and we can use the DataElement passed into here. 
                                    if (deSource.Key.GroupTypeID == 200100)
                                    {
                                        if (deSource.DataElementID == 100239
                                            || deSource.DataElementID == 100238)
                                        {
                                            if (strValue != null)
                                            {
                                                rFieldSource.UOM = strValue;
                                            }
                                        }
                                    }
                                }
                                if (deSource.Ranges.Count > 0)
                                {
                                    SaveRangeData(deSource, kDataBase, rFieldSource, rRangeData, dsSource);
                                }
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                            case TypeValues._long:
                                rFieldSource.LongValue = (int)deSource.GetValueLong();
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                            case TypeValues._string:
                                // Without strValue, the element's own value is stored as the
                                // string.
                                if (strValue == null)
                                {
                                    rFieldSource.StringValue = deSource.Value;
                                }
                                else
                                {
                                    // With strValue, group 200124 stores it as the string value
                                    // and group 200100 stores it as the UOM. Any other group sets
                                    // neither column, but the row is still added.
                                    if (deSource.Key.GroupTypeID == 200124)
                                    {
                                        // the objID needs to be written to DB.
                                        rFieldSource.StringValue = strValue;
                                    }
                                    else if (deSource.Key.GroupTypeID == 200100)
                                    {
                                        // this is a uom save for the lineInfo,the objid needs to be processed
                                        rFieldSource.UOM = strValue;
                                    }
                                }
                                dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                                deSource.IsProcessed = true;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes an element under a field type forced by kDataBase. Callers use this overload to
        /// store a value under an ID other than the element's own, such as the rewritten volume
        /// types and the layer name.
        /// </summary>
        private void ProcessDataElementValue(DataElement deSource,
                                                    StepDataSet.TblFieldDataRow rFieldSource,
                                                    DataOperation dop,
                                                    StepDataSet dsSource,
                                                    Key kDataBase)
        {
            StepDataSet.TblRangeDataRow rRangeData = null;
            // The field type always comes from the passed key, so no mapping or fallback to the
            // element's ID happens here.
            rFieldSource.FieldTypeID = kDataBase.DataElementTypeID;
            if (rFieldSource != null)
            {
                // The element's AllPredicatesSelected flag decides whether anything is saved. If
                // it is false, the row is deleted and the element marked processed.
                if (deSource.AllPredicatesSelected)
                {
                    // The unchecked marker deletes the row even when the predicates are selected.
                    if (deSource.Value == "{CheckBoxFalse}")
                    {
                        deSource.IsProcessed = true;
                        rFieldSource.Delete();
                        return;
                    }
                    switch (deSource.Type)
                    {
                        case TypeValues._double:
                            rFieldSource.DoubleValue = (double)deSource.GetValueDouble();
                            // Here the UOM comes from the element's associated UOM, aligned to the
                            // same row. It is saved only when it is non-empty and holds a loaded
                            // or user value.
                            if (deSource.AssociatedUOM != null)
                            {
                                deSource.AssociatedUOM.RowIndex = deSource.RowIndex;
                                if (!string.IsNullOrEmpty(deSource.AssociatedUOM.Value))
                                {
                                    if (deSource.AssociatedUOM.IsLoadedValue || deSource.AssociatedUOM.IsUserValue)
                                    {
                                        rFieldSource.UOM = deSource.AssociatedUOM.Value;
                                        deSource.AssociatedUOM.IsProcessed = true;
                                    }
                                }
                            }
                            // Ranges are saved against kDataBase, so the range rows follow the
                            // forced field type.
                            if (deSource.Ranges.Count > 0)
                            {
                                SaveRangeData(deSource, kDataBase, rFieldSource, rRangeData, dsSource);
                            }
                            dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                            deSource.IsProcessed = true;
                            break;
                        case TypeValues._long:
                            // Long values are narrowed to int before they are stored.
                            rFieldSource.LongValue = (int)deSource.GetValueLong();
                            dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                            deSource.IsProcessed = true;
                            break;
                        case TypeValues._string:
                            // No strValue exists in this overload, so strings always store the
                            // element's own value.
                            rFieldSource.StringValue = deSource.Value;
                            dsSource.TblFieldData.AddTblFieldDataRow(rFieldSource);
                            deSource.IsProcessed = true;
                            break;
                    }
                }
                else
                {
                    // Rows for elements with an unselected predicate are deleted, and the element
                    // is still marked processed so it is not retried.
                    deSource.IsProcessed = true;
                    rFieldSource.Delete();
                }
            }
        }

        #endregion Methods
    }
}
