/*
 * Converts material composition between a per-layer form and a per-component form, and writes
 * paged grid data elements into the group, field and range rows of a StepDataSet. Grid elements
 * act as cursors: the code sets PageManager.PageIndex and RowIndex on an element before each read
 * of Value or the value flags, so the order of those assignments matters. The save methods share
 * one pattern: a group row is created on demand, field rows take its GroupID and are filled by
 * ProcessDataElementValue, and the group row is added to its table only after its fields.
 * SetStepDataBase replaces the shared ds dataset. SavePackagingMaterialGridInFill and
 * SaveEncapsulateProperties write into that field rather than into a dataset passed in.
 */
using System;
using System.Collections.Generic;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using System.Collections;
using System.Security;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public partial class OperationsDataManager : DatabaseResponder
    {
        /// <summary>
        /// Parses the default text into a typed value chosen by the element's Type. Double and Long
        /// go through Convert, so non-numeric text throws a FormatException. If Type matches none
        /// of the branches, the value is left as it was, but the flags below are still set.
        /// </summary>
        private void LoadDataElementDefaultValue(DataElement deSource, string strDefaultValue)
        {
            if (deSource.Type == TypeValues.Double)
            {
                deSource.SetValue(Convert.ToDouble(strDefaultValue));
            }
            else if (deSource.Type == TypeValues.Long)
            {
                deSource.SetValue(Convert.ToInt64(strDefaultValue));
            }
            else if (deSource.Type == TypeValues.String)
            {
                deSource.Value = strDefaultValue;
            }
            else if (deSource.Type == TypeValues.DateTime || deSource.Type == TypeValues.UOM)
            {
                deSource.Value = strDefaultValue;
            }
            // A default counts as neither loaded nor user-entered. Every save path in this file
            // writes only elements with IsUserValue or IsLoadedValue set, so those paths skip an
            // element that holds only its default.
            deSource.IsDefaultValue = true;
            deSource.IsLoadedValue = false;
            deSource.IsUserValue = false;
        }

        /// <summary>
        /// Convert layer composition (DE = 100785) to component wise compostition( DE =100925 for component ID and 
        /// DE = 100989 for component amount ).
        /// </summary>
        public SortedList<long, SortedList<string, double>> TransformLayerCompositionToComponentWiseComposition(List<LayerData> ldLayers)
        {
            // Result maps material ID to (layer name to amount). For example, layer A with
            // materials [5,7] and amounts [0.4,0.6], plus layer B with [5] and [1.0], gives
            // {5:{A:0.4,B:1.0}, 7:{A:0.6}}.
            SortedList<string, double> slstLayers;
            SortedList<long, SortedList<string, double>> slstComponentWiseComposition = new SortedList<long, SortedList<string, double>>();

            foreach (LayerData l in ldLayers)
            {
                // nIndex pairs each material ID with the amount at the same position.
                // MaterialAmounts must therefore have at least as many entries as MaterialIDs, or
                // the indexer throws.
                int nIndex = 0;

                // Create component-wise layers composition:
                // Each component:  its list of layers(name[string],amount[double])
                foreach (Int64 nMaterialId in l.MaterialIDs)
                {
                    if (slstComponentWiseComposition.ContainsKey(nMaterialId))
                    {
                        slstLayers = slstComponentWiseComposition[nMaterialId];
                    }
                    else
                    {
                        slstLayers = new SortedList<string, double>();
                        slstComponentWiseComposition.Add(nMaterialId, slstLayers);
                    }

                    // SortedList.Add throws ArgumentException when the same material appears twice
                    // under one layer name. That can happen from a repeated ID in one layer, or
                    // from two layers with the same name.
                    slstLayers.Add(l.LayerName, l.MaterialAmounts[nIndex]);
                    nIndex++;
                }
            }

            // An empty list, or layers with no materials, yields null rather than an empty list,
            // so callers have to test for null.
            if (slstComponentWiseComposition.Count > 0)
            {
                return slstComponentWiseComposition;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convert component wise compostition (DE =100925 for component ID and DE = 100989 for component amount ) to 
        /// layer composition (DE = 100785).
        /// </summary>
        public List<LayerData> TransformComponentWiseCompositionToLayerComposition(SortedList<long, SortedList<string, double>> slstComponentWiseComposition)
        {
            // Inverts the component-wise map back into one LayerData per layer name. The outer
            // loop walks material IDs in ascending order, so each layer's MaterialIDs come out
            // ascending. The layers themselves come out sorted by name. With the example map
            // {5:{A:0.4,B:1.0}, 7:{A:0.6}}, the result is A:[5,7]/[0.4,0.6] and B:[5]/[1.0].
            SortedList<string, LayerData> slstLayerData = new SortedList<string, LayerData>();

            LayerData layerData = null;

            // Create layer-wise components composition.
            foreach (KeyValuePair<long, SortedList<string, double>> keyValComponentLayers in slstComponentWiseComposition)
            {
                foreach (KeyValuePair<string, double> keyValLayers in keyValComponentLayers.Value)
                {
                    // A layer seen under an earlier material is extended in place, so IDs and
                    // amounts stay position-aligned in each LayerData.
                    if (slstLayerData.ContainsKey(keyValLayers.Key))
                    {
                        layerData = slstLayerData[keyValLayers.Key];
                        layerData.MaterialIDs.Add(keyValComponentLayers.Key);
                        layerData.MaterialAmounts.Add(keyValLayers.Value);
                    }
                    else
                    {
                        layerData = new LayerData();
                        layerData.LayerName = keyValLayers.Key;
                        layerData.MaterialIDs.Add(keyValComponentLayers.Key);
                        layerData.MaterialAmounts.Add(keyValLayers.Value);
                        slstLayerData.Add(layerData.LayerName, layerData);
                    }
                }
            }

            // An empty input map yields null, not an empty list.
            if (slstLayerData.Count > 0)
            {
                List<LayerData> lstLayersData = new List<LayerData>();
                foreach (KeyValuePair<string, LayerData> keyValLayer in slstLayerData)
                {
                    lstLayersData.Add(keyValLayer.Value);
                }
                return lstLayersData;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convert component wise compostition (DE =100925 for component ID and DE = 100989 for component amount ) to 
        /// layer composition (DE = 100785).
        /// </summary>
        public List<LayerData> TransformComponentWiseCompositionToLayerComposition(List<DataElement> lstDE)
        {
            // Builds the same layer list directly from the paged grid elements, without an
            // intermediate map.
            SortedList<string, LayerData> slstLayerData = new SortedList<string, LayerData>();

            LayerData layerData = null;

            // Create layer-wise components composition.
            DataElement deComponentPageController = null;
            DataElement deLayer = null;
            DataElement deCompAmount = null;
            int nPageCount = 0;
            int nPageSize = 0;
            // Picks the controller (100925), layer name (100785) and amount (100989) elements
            // among predicate-selected paged elements. A later match replaces an earlier one. Page
            // geometry comes only from the controller. Without it, nPageCount stays 0, the loop
            // never runs, and null is returned.
            foreach (DataElement d in lstDE)
            {
                if (d.Predicate != null && d.IsPredicateSelected)
                {
                    if (d.IsPageController || d.IsPaged)
                    {
                        if (d.DataElementID == 100925)
                        {
                            deComponentPageController = d;
                            nPageCount = d.PageManager.PageCount;
                            nPageSize = d.PageManager.PageSize;
                        }
                        else if (d.DataElementID == 100785)
                        {
                            deLayer = d;
                        }
                        else if (d.DataElementID == 100989)
                        {
                            deCompAmount = d;
                        }
                    }
                }
            }
            // Each page is one component: the controller's row equals the page index, while the
            // layer and amount elements are stepped through the rows of that page. For example,
            // with 2 pages of size 3, component row 1 pairs with layer rows 0 to 2 of page 1. Once
            // a controller is found, the layer and amount elements must also have been found,
            // since they are dereferenced here.
            for (int nPageIndex = 0; nPageIndex < nPageCount; nPageIndex++)
            {
                deComponentPageController.RowIndex = nPageIndex;
                for (int i = 0; i < nPageSize; i++)
                {
                    deLayer.PageManager.PageIndex = nPageIndex;
                    deLayer.RowIndex = i;
                    deCompAmount.PageManager.PageIndex = nPageIndex;
                    deCompAmount.RowIndex = i;
                    // Rows with a blank layer name are skipped, as are rows whose layer value is
                    // only a default.
                    if (!string.IsNullOrEmpty(deLayer.Value))
                    {
                        if (deLayer.IsUserValue || deLayer.IsLoadedValue)
                        {
                            // The same layer name on several pages collects one material per page
                            // into a single LayerData.
                            if (slstLayerData.ContainsKey(deLayer.Value))
                            {
                                layerData = slstLayerData[deLayer.Value];
                                layerData.MaterialIDs.Add((Int64) deComponentPageController.GetValueLong());
                                layerData.MaterialAmounts.Add((Double) deCompAmount.GetValueDouble());
                            }
                            else
                            {
                                layerData = new LayerData();
                                layerData.LayerName = deLayer.Value;
                                layerData.MaterialIDs.Add((Int64) deComponentPageController.GetValueLong());
                                layerData.MaterialAmounts.Add((Double) deCompAmount.GetValueDouble());
                                slstLayerData.Add(layerData.LayerName, layerData);
                            }
                        }
                    }
                }
            }

            if (slstLayerData.Count > 0)
            {
                List<LayerData> lstLayersData = new List<LayerData>();
                foreach (KeyValuePair<string, LayerData> keyValLayer in slstLayerData)
                {
                    lstLayersData.Add(keyValLayer.Value);
                }
                return lstLayersData;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes one group row per page of a paged grid. rGroupSource and rFieldSource are passed
        /// by value, so the caller never sees the rows created here.
        /// </summary>
        private void SavePageCtrlDataToMultiGroups(List<DataElement> lstDESource,
                                                   StepDataSet.TblGroupDataRow rGroupSource, StepDataSet ds,
                                                   StepDataSet.TblFieldDataRow rFieldSource, DataOperation dop,
                                                   TransformationManager tm, int nSequence)
        {
            DataElement deSourcePageController = null;
            int nPageCount = 0;
            int nPageSize = 0;
            Key kComponentID = null;

            // The first paged element supplies the controller, the page count and size, and
            // kComponentID. That key's GroupTypeID later filters which elements are saved into the
            // page's group. With no paged element, nPageCount is 0 and nothing is written.
            foreach (DataElement d in lstDESource)
            {
                if (d.IsPageController || d.IsPaged)
                {
                    deSourcePageController = d.PageManager.ManagerElement;
                    nPageCount = d.PageManager.PageCount;
                    nPageSize = d.PageManager.PageSize;
                    kComponentID = d.Key;
                    break;
                }
            }


            for (int nPageIndex = 0; nPageIndex < nPageCount; nPageIndex++)
            {
                // Resetting per page gives each page its own group row instead of appending to the
                // previous page's.
                rGroupSource = null;
                // Save the components page controller DE 
                if (lstDESource.Contains(deSourcePageController))
                {
                    deSourcePageController.RowIndex = nPageIndex;
                    if (deSourcePageController.IsProcessed == false)
                    {
                        if (deSourcePageController.IsUserValue || deSourcePageController.IsLoadedValue)
                        {
                            if (rGroupSource == null)
                            {
                                rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                rGroupSource.OperationID = dop.OperationsInstanceID;
                                rGroupSource.GroupTypeID = deSourcePageController.DataGroup.GroupID;
                                if (deSourcePageController.DataGroup.GroupIndex != 0)
                                {
                                    rGroupSource.GroupIndex = deSourcePageController.DataGroup.GroupIndex;
                                }
                                // SequenceNumber is offset by page, so nSequence 4 with three
                                // pages gives 4, 5 and 6.
                                rGroupSource.SequenceNumber = nSequence + nPageIndex;
                            }

                            // The field is tied to the group through GroupID, which is read from a
                            // group row not yet added to its table.
                            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                            rFieldSource.GroupID = rGroupSource.GroupID;
                            ProcessDataElementValue(deSourcePageController, rFieldSource, dop, ds, tm, null);
                        }
                    }
                }

                // Every managed element is visited for each row of the current page.
                foreach (DataElement d in deSourcePageController.PageManager.ManagedElements)
                {
                    for (int nRowIndex = 0; nRowIndex < nPageSize; nRowIndex++)
                    {
                        d.PageManager.PageIndex = nPageIndex;
                        d.RowIndex = nRowIndex;
                        // The unit element's row follows the value element's row, so the unit read
                        // later belongs to the same cell.
                        if (d.AssociatedUOM != null)
                        {
                            d.AssociatedUOM.RowIndex = nRowIndex;
                        }
                        if (d.IsProcessed == false)
                        {
                            if (d.IsUserValue || d.IsLoadedValue)
                            {
                                // Only elements in the controller's group type are saved into this
                                // group.
                                if (d.Key.GroupTypeID == kComponentID.GroupTypeID)
                                {
                                    if (d.IsColumn)
                                    {
                                        if (rGroupSource == null)
                                        {
                                            rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                            rGroupSource.OperationID = dop.OperationsInstanceID;
                                            rGroupSource.GroupTypeID = kComponentID.GroupTypeID;
                                            if (kComponentID.GroupIndex != 0)
                                            {
                                                rGroupSource.GroupIndex = kComponentID.GroupIndex;
                                            }
                                            rGroupSource.SequenceNumber = nSequence + nPageIndex;
                                        }

                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        // Column elements store their row as a 1-based
                                        // SubGroupIndex, so row 0 is saved as subgroup 1.
                                        rFieldSource.SubGroupIndex = nRowIndex + 1;
                                        ProcessDataElementValue(d, rFieldSource, dop, ds, tm, null);
                                    }
                                    else
                                    {
                                        if (rGroupSource == null)
                                        {
                                            rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                            rGroupSource.OperationID = dop.OperationsInstanceID;
                                            rGroupSource.GroupTypeID = kComponentID.GroupTypeID;
                                            if (kComponentID.GroupIndex != 0)
                                            {
                                                rGroupSource.GroupIndex = kComponentID.GroupIndex;
                                            }
                                            rGroupSource.SequenceNumber = nSequence + nPageIndex;
                                        }

                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        // The unit is copied onto the value's field row and its
                                        // element is marked processed, so it is not saved again as
                                        // a field of its own.
                                        if (d.AssociatedUOM != null)
                                        {
                                            rFieldSource.UOM = d.AssociatedUOM.Value;
                                            d.AssociatedUOM.IsProcessed = true;
                                        }
                                        ProcessDataElementValue(d, rFieldSource, dop, ds, tm, null);
                                    }
                                }
                            }
                        }
                    }
                }

                // Source-list elements of the same group type are read at the row equal to the
                // page index, one value per page.
                foreach (DataElement d in lstDESource)
                {
                    if (d.Key.GroupTypeID == kComponentID.GroupTypeID)
                    {
                        d.RowIndex = nPageIndex;
                        if (d.IsProcessed == false)
                        {
                            if (d.IsUserValue || d.IsLoadedValue)
                            {
                                if (rGroupSource == null)
                                {
                                    rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupSource.OperationID = dop.OperationsInstanceID;
                                    rGroupSource.GroupTypeID = kComponentID.GroupTypeID;
                                    if (kComponentID.GroupIndex != 0)
                                    {
                                        rGroupSource.GroupIndex = kComponentID.GroupIndex;
                                    }
                                    rGroupSource.SequenceNumber = nSequence + nPageIndex;
                                }
                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldSource.GroupID = rGroupSource.GroupID;
                                if (d.AssociatedUOM != null)
                                {
                                    rFieldSource.UOM = d.AssociatedUOM.Value;
                                    d.AssociatedUOM.IsProcessed = true;
                                }
                                ProcessDataElementValue(d, rFieldSource, dop, ds, tm, null);
                            }
                        }
                    }
                }
                if (rGroupSource != null)
                {
                    // A group row with no related field rows is dropped, so a page with nothing
                    // saved leaves no group behind.
                    if (rGroupSource.GetTblFieldDataRows().Length > 0)
                    {
                        ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                        rGroupSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// rGroupSource is by ref: the caller may pass a row in, and the method always ends with it
        /// null after any pending row is added. Operation 90 with no pages takes a message-prompt
        /// path; every other case writes one group row per page.
        /// </summary>
        private void SavePageCtrlData(List<DataElement> lstDESource, ref StepDataSet.TblGroupDataRow rGroupSource,
                                      StepDataSet ds, StepDataSet.TblFieldDataRow rFieldSource,
                                      DataOperation dop, TransformationManager tm, int nSequence)
        {
            DataElement deSourcePageController = null;
            int nPageCount = 0;
            int nPageSize = 0;

            // Only non-null, predicate-selected elements are considered; the first paged one
            // supplies the controller and the page geometry.
            foreach (DataElement d in lstDESource)
            {
                if (d != null && d.IsPredicateSelected)
                {
                    if (d.IsPageController || d.IsPaged)
                    {
                        deSourcePageController = d.PageManager.ManagerElement;
                        nPageCount = d.PageManager.PageCount;
                        nPageSize = d.PageManager.PageSize;
                        break;
                    }
                }
            }


            string strMsgPromptConditionText = "";

            // With no pages and operation 90, the message prompt is matched against the condition
            // text before any group is written.
            if (nPageCount < 1 && dop.OperationID == 90)
            {
                // Here we must process message prompt DE before processing contition DE
                Key kSourceMsgPrompt = new Key(3, dop.OperationID, 0, 200096, 100788);
                DataElement deSourceMsgPrompt = dop.DataElements[kSourceMsgPrompt.EncodedKeySegmentType];

                int nMatchedRowIndex = 0;
                Key kConditionText = new Key(3, dop.OperationID, 0, 200155, 100937);
                DataElement deConditionSource = dop.DataElements[kConditionText.EncodedKeySegmentType];
                // Scans the prompt rows for the first selected user- or loaded-value row equal to
                // the condition element's current value.
                for (int i = 0; i < deSourceMsgPrompt.Count; i++)
                {
                    deSourceMsgPrompt.RowIndex = i;
                    if (deSourceMsgPrompt.Predicate != null && deSourceMsgPrompt.IsPredicateSelected)
                    {
                        if (deSourceMsgPrompt.IsProcessed == false)
                        {
                            if (deSourceMsgPrompt.IsUserValue || deSourceMsgPrompt.IsLoadedValue)
                            {
                                // The first row whose value equals the condition text wins. Its
                                // row index is kept in nMatchedRowIndex so it can be reselected below.
                                if (deSourceMsgPrompt.Value == deConditionSource.Value)
                                {
                                    strMsgPromptConditionText = deConditionSource.Value;
                                    nMatchedRowIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }

                // A group is created only when a matching row had non-empty text. Otherwise no
                // prompt row is written, but all of them are still marked processed below.
                if (string.IsNullOrEmpty(strMsgPromptConditionText) == false)
                {
                    // Process condition Text reference code, a URL or any other value that UI must retrieve 
                    //when instantiating the operation.
                    rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                    rGroupSource.OperationID = dop.OperationsInstanceID;
                    rGroupSource.GroupTypeID = deSourceMsgPrompt.DataGroup.GroupID;
                    if (deSourceMsgPrompt.DataGroup.GroupIndex != 0)
                    {
                        rGroupSource.GroupIndex = deSourceMsgPrompt.DataGroup.GroupIndex;
                    }
                    // This single group takes nSequence with no page offset.
                    rGroupSource.SequenceNumber = nSequence;

                    deSourceMsgPrompt.RowIndex = nMatchedRowIndex;
                    if (deSourceMsgPrompt.IsProcessed == false)
                    {
                        if (deSourceMsgPrompt.IsUserValue || deSourceMsgPrompt.IsLoadedValue)
                        {
                            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                            rFieldSource.GroupID = rGroupSource.GroupID;

                            Key kStatusDesc = new Key(3, dop.OperationID, 0, 200096, 100043);
                            // The prompt value is stored under the kStatusDesc key instead of the
                            // element's own key.
                            ProcessDataElementValue(deSourceMsgPrompt, rFieldSource, dop, ds, kStatusDesc);
                        }
                    }
                }

                // Marks every prompt row processed, matched or not, so later passes over this
                // operation's elements skip them.
                for (int j = 0; j < deSourceMsgPrompt.Count; j++)
                {
                    deSourceMsgPrompt.RowIndex = j;
                    deSourceMsgPrompt.IsProcessed = true;
                }
            }
            else
            {
                for (int i = 0; i < nPageCount; i++)
                {
                    rGroupSource = null;

                    deSourcePageController.RowIndex = i;

                    // Unlike the multi-group variant, a group row is created for every page
                    // whether or not any field ends up in it, and it is added at the end of the
                    // page.
                    rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
                    rGroupSource.OperationID = dop.OperationsInstanceID;
                    rGroupSource.GroupTypeID = deSourcePageController.DataGroup.GroupID;
                    if (deSourcePageController.DataGroup.GroupIndex != 0)
                    {
                        rGroupSource.GroupIndex = deSourcePageController.DataGroup.GroupIndex;
                    }
                    rGroupSource.SequenceNumber = nSequence + i;

                    if (deSourcePageController.IsProcessed == false)
                    {
                        if (deSourcePageController.IsUserValue || deSourcePageController.IsLoadedValue)
                        {
                            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                            rFieldSource.GroupID = rGroupSource.GroupID;

                            // For operation 90, the controller value is stored under kStatusDesc.
                            // On the first page, all message-prompt rows are marked processed.
                            // That happens only when the controller's page-0 row holds a user or
                            // loaded value.
                            if (dop.OperationID == 90)
                            {
                                Key kStatusDesc = new Key(3, dop.OperationID, 0, 200096, 100043);
                                ProcessDataElementValue(deSourcePageController, rFieldSource, dop, ds, kStatusDesc);

                                DataElement deMsgPrompt =
                                    dop.DataElements[
                                        new Key(3, dop.OperationID, 0, 200096, 100788).EncodedKeySegmentType];
                                if (i == 0)
                                {
                                    for (int j = 0; j < deMsgPrompt.Count; j++)
                                    {
                                        deMsgPrompt.RowIndex = j;
                                        deMsgPrompt.IsProcessed = true;
                                    }
                                }
                            }
                            else
                            {
                                ProcessDataElementValue(deSourcePageController, rFieldSource, dop, ds, tm, null);
                            }
                        }
                    }

                    // Operation 91 reads only row 0 of each page. Each value element produces a
                    // pair of field rows sharing one SubGroupIndex.
                    if (dop.OperationID == 91)
                    {
                        int nSubGroupIndex = 0;

                        Dictionary<ulong, int> dicValueAndID = CreateVariableValueAndIDDictionary();

                        Key kValueDo = null;
                        Key kValueField = new Key(2, 91, 0, 200157, 100415);

                        foreach (DataElement d in deSourcePageController.PageManager.ManagedElements)
                        {
                            // Only elements with an ID above 100700 can have a database key; any
                            // other element gets none, so it is never saved as a value pair.
                            if (d.DataElementID > 100700)
                            {
                                kValueDo = tm.GetDatabaseID(d.Key);
                            }
                            else
                            {
                                kValueDo = null;
                            }

                            d.PageManager.PageIndex = i;
                            // The element is positioned before its flags are checked, because the
                            // flags are read at the current page and row.
                            d.RowIndex = 0;
                            if (d.IsProcessed == false)
                            {
                                if (d.IsUserValue || d.IsLoadedValue)
                                {
                                    // A value element writes two rows: its value under kValueDo,
                                    // and a companion row whose FieldTypeID comes from kValueField
                                    // and whose LongValue comes from the lookup table. For
                                    // example, the first value element on a page gives both rows
                                    // subgroup 1, and the next gives both subgroup 2.
                                    if (kValueDo != null && kValueDo.DataElementTypeID == 100416)
                                    // Value
                                    {
                                        d.PageManager.PageIndex = i;
                                        d.RowIndex = 0;
                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        rFieldSource.SubGroupIndex = nSubGroupIndex + 1;
                                        ProcessDataElementValue(d, rFieldSource, dop, ds, kValueDo);

                                        // The dictionary indexer throws KeyNotFoundException if
                                        // the element's encoded key is not in the table.
                                        int nDeTypeId = dicValueAndID[d.Key.EncodedKey];

                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        rFieldSource.SubGroupIndex = nSubGroupIndex + 1;
                                        rFieldSource.FieldTypeID = kValueField.DataElementTypeID;
                                        rFieldSource.LongValue = nDeTypeId;
                                        // The companion row is added straight to the field table
                                        // rather than through ProcessDataElementValue.
                                        ds.TblFieldData.AddTblFieldDataRow(rFieldSource);

                                        nSubGroupIndex++;
                                    }
                                    else
                                    {
                                        rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldSource.GroupID = rGroupSource.GroupID;
                                        ProcessDataElementValue(d, rFieldSource, dop, ds, tm, null);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (DataElement d in deSourcePageController.PageManager.ManagedElements)
                        {
                            Key kDatabase = null;

                            // Three element IDs map to fixed database keys. Others go through
                            // GetDatabaseID when the type ID is above 100700, or else keep their
                            // own key.
                            if (d.DataElementID == 100926) // Arguments
                            {
                                kDatabase = new Key(2, dop.OperationID, 0, 200096, 100041);
                            }
                            else if (d.DataElementID == 100789) // Prompt
                            {
                                kDatabase = new Key(2, dop.OperationID, 0, 200096, 100043);
                            }
                            else if (d.DataElementID == 100990) // RequiredAccessRights
                            {
                                kDatabase = new Key(2, dop.OperationID, 0, 200096, 100235);
                            }
                            else
                            {
                                if (d.Key.DataElementTypeID > 100700)
                                {
                                    kDatabase = tm.GetDatabaseID(d.Key);
                                }
                                else
                                {
                                    kDatabase = d.Key;
                                }
                            }


                            // An element whose database key resolves to null is not saved at all.
                            if (kDatabase != null)
                            {
                                for (int nDataRowIndex = 0; nDataRowIndex < nPageSize; nDataRowIndex++)
                                {
                                    d.PageManager.PageIndex = i;
                                    d.RowIndex = nDataRowIndex;
                                    if (d.IsProcessed == false)
                                    {
                                        if (d.IsUserValue || d.IsLoadedValue)
                                        {
                                            // Column elements get a 1-based SubGroupIndex per row.
                                            // Non-column elements get one field row per page row
                                            // with no subgroup index.
                                            if (d.IsColumn)
                                            {
                                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                                rFieldSource.GroupID = rGroupSource.GroupID;
                                                rFieldSource.SubGroupIndex = nDataRowIndex + 1;
                                                ProcessDataElementValue(d, rFieldSource, dop, ds, kDatabase);
                                            }
                                            else
                                            {
                                                rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                                rFieldSource.GroupID = rGroupSource.GroupID;
                                                ProcessDataElementValue(d, rFieldSource, dop, ds, kDatabase);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Non-paged source elements are read at the row equal to the page index and
                    // saved into the same page group.
                    foreach (DataElement d in lstDESource)
                    {
                        d.RowIndex = i;
                        if ((d.IsPageController || d.IsPaged) == false)
                        {
                            if (d.IsProcessed == false)
                            {
                                if (d.IsUserValue || d.IsLoadedValue)
                                {
                                    rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldSource.GroupID = rGroupSource.GroupID;
                                    ProcessDataElementValue(d, rFieldSource, dop, ds, tm, null);
                                }
                            }
                        }
                    }

                    if (rGroupSource != null)
                    {
                        ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                        rGroupSource = null;
                    }
                }
            }
            // Adds any row still pending. On the operation 90 path, that is the prompt group. With
            // no pages and no operation-90 path, it is whatever group row the caller passed in.
            if (rGroupSource != null)
            {
                ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
                rGroupSource = null;
            }
        }

        /// <summary>
        /// Builds a fresh lookup from five encoded keys to fixed integer IDs each time it is
        /// called. SavePageCtrlData calls it once per page for operation 91.
        /// </summary>
        private Dictionary<ulong, int> CreateVariableValueAndIDDictionary()
        {
            return new Dictionary<ulong, int>
                           {
                               {
                                   new Key(3, 91, 0, 200157, 100799).EncodedKeySegmentType,
                                   292919
                                   },
                               {
                                   new Key(1, 91, 0, 200157, 100798).EncodedKeySegmentType, 527869
                                   },
                               {
                                   new Key(2, 91, 0, 200157, 100797).EncodedKeySegmentType,
                                   658523
                                   },
                               {
                                   new Key(3, 91, 0, 200157, 100796).EncodedKeySegmentType,
                                   658524
                                   },
                               {
                                   new Key(1, 91, 0, 200157, 100795).EncodedKeySegmentType,
                                   527870
                                   }
                           };
        }

        private void LoadCommentsData(BatchPlus.Types.DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr,
                                      Key DOPDELocationKey, Dictionary<int, int> dyComment,
                                      TransformationManager tm, ref int index, ref int nRowIndex)
        {
            // Create a key that represents the comment DE
            DataElement deSourceComment = tm.GetDataElement(dop, DOPDELocationKey);
            // The companion key copies the comment's location but changes its type ID to 100314
            // and its Type to long. That locates the element holding the comment numbers.
            Key k = new Key(DOPDELocationKey.EncodedKeySegmentType);
            k.DataElementTypeID = 100314;
            k.Type = "long";
            // Another key that represents the Comment number DE
            DataElement deSourceCommNum = tm.GetDataElement(dop, k);

            // Both elements are needed: the number element decides the row, and the comment
            // element receives the value.
            if (deSourceComment == null || deSourceCommNum == null)
            {
                return;
            }


            // The comment's row is found from the comment-number element and the stored row's
            // SequenceNumber, so each stored comment lands in its own grid row.
            deSourceComment.RowIndex = TransformationManager.GetCommentRowIndex(deSourceCommNum, dr.SequenceNumber);


            // Comment text is stored compressed. When General.iUnicode is 0, uncompressing is
            // enough; otherwise the uncompressed text is also passed through General.getTextU.
            if (deSourceComment.DataElementID == 100313 || deSourceComment.DataElementID == 100011) // CommentText(String)
            {
                string sUnCompressedString = "";
                if (General.iUnicode == 0)
                {
                    sUnCompressedString = Compression.Uncompress(dr.StringValue);
                }
                else
                {
                    string strRtf = Compression.Uncompress(dr.StringValue);
                    sUnCompressedString = General.getTextU(ref strRtf);
                }

                deSourceComment.Value = sUnCompressedString;
                // Flagging the value as loaded lets the save paths write it back later.
                DataElementIsLoadedValue(deSourceComment);
            }
            else
            {
                LoadDataElementValue(deSourceComment, dop, dr);
            }
        }

        /// <summary>
        /// Writes one range row per entry in deSource.Ranges; the drRangeData argument is
        /// overwritten for each entry. Each row copies GroupID, and SubGroupIndex when set, from
        /// the field row, so ranges attach to the same field.
        /// </summary>
        private void SaveRangeData(DataElement deSource, Key dbKey,
                                   StepDataSet.TblFieldDataRow rFieldSource, StepDataSet.TblRangeDataRow drRangeData,
                                   StepDataSet ds)
        {
            foreach (KeyValuePair<int, BPRange> keyValRange in deSource.Ranges)
            {
                drRangeData = ds.TblRangeData.NewTblRangeDataRow();
                drRangeData.GroupID = rFieldSource.GroupID;
                if (rFieldSource.IsSubGroupIndexNull() == false)
                {
                    drRangeData.SubGroupIndex = rFieldSource.SubGroupIndex;
                }
                // FieldTypeID comes from the database key when one is given, otherwise from the
                // element's own ID.
                if (dbKey != null)
                {
                    drRangeData.FieldTypeID = dbKey.DataElementTypeID;
                }
                else
                {
                    drRangeData.FieldTypeID = deSource.DataElementID;
                }
                drRangeData.RangeTypeID = keyValRange.Value.RangeNameID;
                drRangeData.RangeCategory = (int)keyValRange.Value.RangeFormat;

                //Note: This is needed for TaskProcedure.ConnectControlVariableUserRequest.  This operation has 
                // a control variable.  ABPD draws a checkbox with a label that comes from range:  
                // "Link to controller?".  This label comes from a level-control range (RangeCategory is 6).  In 
                // this case, ABPD should show the label, not the checkbox.
                if (keyValRange.Value.RangeFormat != (long)RangeFormats.ToggleLevelControl
                    && keyValRange.Value.RangeFormat != (long)RangeFormats.IncreaseLevelControl
                    && keyValRange.Value.RangeFormat != (long)RangeFormats.DecreaseLevelControl)
                {
                    drRangeData.Low = keyValRange.Value.LowValue;
                    if (string.IsNullOrEmpty(keyValRange.Value.LowUOM) == false)
                    {
                        drRangeData.LowUOM = keyValRange.Value.LowUOM;
                    }
                    // Width is the character count of the value's string form. For example, a
                    // value that prints as 12.5 gives width 4.
                    short nWidth = (short)keyValRange.Value.LowValue.ToString().Length;
                    drRangeData.LowWidth = nWidth;

                    // Only the closed and buffered block formats also store a high bound, its unit
                    // and its width.
                    if (keyValRange.Value.RangeFormat == (long)RangeFormats.ClosedRange ||
                        keyValRange.Value.RangeFormat == (long)RangeFormats.BufferedBlockRange ||
                        keyValRange.Value.RangeFormat == (long)RangeFormats.BufferedBlockRange1Line)
                    {
                        drRangeData.High = keyValRange.Value.HighValue;
                        if (string.IsNullOrEmpty(keyValRange.Value.HighUOM) == false)
                        {
                            drRangeData.HighUOM = keyValRange.Value.HighUOM;
                        }
                        nWidth = (short)keyValRange.Value.HighValue.ToString().Length;
                        drRangeData.HighWidth = nWidth;
                    }
                }
                else if (keyValRange.Value.RangeFormat == (long)RangeFormats.IncreaseLevelControl)
                {
                    // Level-control ranges store only their category and low unit, not a low or
                    // high value. Increase is saved as category 6 and decrease as category 7. A
                    // toggle range keeps the category from its RangeFormat and stores no values.
                    drRangeData.RangeCategory = 6;
                    if (string.IsNullOrEmpty(keyValRange.Value.LowUOM) == false)
                    {
                        drRangeData.LowUOM = keyValRange.Value.LowUOM;
                    }
                }
                else if (keyValRange.Value.RangeFormat == (long)RangeFormats.DecreaseLevelControl)
                {
                    drRangeData.RangeCategory = 7;
                    if (string.IsNullOrEmpty(keyValRange.Value.LowUOM) == false)
                    {
                        drRangeData.LowUOM = keyValRange.Value.LowUOM;
                    }
                }

                ds.TblRangeData.AddTblRangeDataRow(drRangeData);
            }
        }

        /// <summary>
        /// Replaces the shared ds with a new dataset and points all seven table adapters at the
        /// given Jet database file through one connection string.
        /// </summary>
        private void SetStepDataBase(string fullPathStepDatabase, int operationInstanceID)
        {
            ds = new StepDataSet();

            string strConn = "Provider=Microsoft.Jet.OLEDB.4.0; Mode=1; Data Source=" + fullPathStepDatabase;
            fieldTableAdapter.Connection.ConnectionString = strConn;
            groupTableAdapter.Connection.ConnectionString = strConn;
            operationTableAdapter.Connection.ConnectionString = strConn;
            stepTableAdapter.Connection.ConnectionString = strConn;
            daByOperationID.Connection.ConnectionString = strConn;
            rangeTableAdapter.Connection.ConnectionString = strConn;
            conditionalLogicTblAdapter.Connection.ConnectionString = strConn;

            // Loads each table in full, except the last fill, which loads OperationGroupFieldData
            // only for operationInstanceID.
            operationTableAdapter.Fill(ds.Operation);
            groupTableAdapter.Fill(ds.TblGroupData);
            fieldTableAdapter.Fill(ds.TblFieldData);
            rangeTableAdapter.Fill(ds.TblRangeData);
            conditionalLogicTblAdapter.Fill(ds.OperationConditionalLogicParameter);
            stepTableAdapter.Fill(ds.Step);
            daByOperationID.FillByOperationID(ds.OperationGroupFieldData, operationInstanceID);
        }

        /// <summary>
        /// Returns true when the key is operation 77's advanced-blend group, even if no row is
        /// written. That tells the caller this grid was handled; false leaves it for other
        /// handling. Rows go into the shared ds field.
        /// </summary>
        private bool SavePackagingMaterialGridInFill(Key kg, List<DataElement> lstde, DataOperation dop,
                                                     TransformationManager tm, ref StepDataSet.TblGroupDataRow rGroupData,
                                                     ref StepDataSet.TblFieldDataRow rFieldData)
        {
            if (kg.OperationTypeID == 77 && kg.GroupTypeID == (int)ABPDGroupTypeValues.AdvancedBlend)
            {
                foreach (DataElement d in lstde)
                {
                    // Each source element's Count sets the number of rows, and all its associated
                    // elements are read at each row.
                    for (int i = 0; i < d.Count; i++)
                    {
                        foreach (DataElement ae in d.AssociatedElements)
                        {
                            ae.RowIndex = i;

                            if (ae.IsProcessed == false)
                            {
                                if (ae.IsUserValue || ae.IsLoadedValue)
                                {
                                    // One group row, created on first use and passed back by ref,
                                    // holds every row of the grid. No SequenceNumber is set on it
                                    // here.
                                    if (rGroupData == null)
                                    {
                                        rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                        rGroupData.OperationID = dop.OperationsInstanceID;
                                        rGroupData.GroupTypeID = ae.DataGroup.GroupID;
                                        if (ae.DataGroup.GroupIndex != 0)
                                        {
                                            rGroupData.GroupIndex = ae.DataGroup.GroupIndex;
                                        }
                                    }
                                    rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldData.GroupID = rGroupData.GroupID;
                                    // The grid row is stored as a 1-based SubGroupIndex.
                                    rFieldData.SubGroupIndex = i + 1;

                                    // The composition-percent element is saved under the
                                    // component-composition key of this group rather than under
                                    // its own key.
                                    if (ae.DataElementID == (int)ABPDDataElementTypeValues.AdvBldComponentCompositionPercent)
                                    {
                                        Key kMaterial = new Key(1, dop.OperationID, 0,
                                                                kg.GroupTypeID, (int)ABPDDataElementTypeValues.AdvBldComponentComposition);
                                        ProcessDataElementValue(ae, rFieldData, dop, ds, kMaterial);
                                    }
                                    else
                                    {
                                        ProcessDataElementValue(ae, rFieldData, dop, ds, tm, null);
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function process "Encapsulated Properties" grid.
        /// </summary>
        private bool SaveEncapsulateProperties(Key kg, List<DataElement> lstde, DataOperation dop,
                                               TransformationManager tm, ref StepDataSet.TblGroupDataRow rGroupData,
                                               StepDataSet.TblFieldDataRow rFieldData)
        {
            if (kg.OperationTypeID == 85 &&
                kg.GroupTypeID == (int)ABPDGroupTypeValues.MediumDestructionOutput)
            {
                foreach (DataElement d in lstde)
                {
                    if (d.DataElementID == (int)ABPDDataElementTypeValues.MediumDestructionOutPercent)
                    {
                        if (d.IsProcessed == false)
                        {
                            if (d.IsUserValue || d.IsLoadedValue)
                            {
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = d.DataGroup.GroupID;
                                    if (d.DataGroup.GroupIndex != 0)
                                    {
                                        rGroupData.GroupIndex = d.DataGroup.GroupIndex;
                                    }
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;

                                Key kMaterial = new Key(3, dop.OperationID, 0, (int)ABPDGroupTypeValues.MediumDestructionOutput, (int)ABPDDataElementTypeValues.MediumDestructionOutAmount);
                                ProcessDataElementValue(d, rFieldData, dop, ds, kMaterial);
                            }
                        }
                    }
                    else
                    {
                        SaveFlatData(d, dop, ds, tm, ref rGroupData, ref rFieldData);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
