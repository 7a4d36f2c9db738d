/*
 * Writes an operation's data element values into the in-memory step data set as group rows and
 * field rows, with special handling for a few group types, and loads the step and project
 * databases these rows come from. The bool Save methods each test the group and operation type in
 * the key kg and return false when the case is not theirs. Otherwise they walk the element list,
 * create one group row on first need and a new field row per saved value, and hand the group row
 * back to the caller through ref. Elements they do not single out go to SaveFlatData. The grid
 * savers instead create and add one group row per grid row. The save paths work on the shared ds
 * set, so SetStepDataBase must have set it first, and they only write unprocessed elements flagged
 * as user or loaded values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Utility;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;
using System.Data;
using stepDataSet = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region SaveData Methods

        /// <summary>
        /// Handles group type 200142 only and returns false otherwise, so the caller can pick
        /// another save path. Within the group, element 100897 is written under a key built here,
        /// and every other element goes through SaveFlatData with the same rGroupData and
        /// rFieldData references, so all elements of the group share one group row. The group row
        /// is created but not added to TblGroupData here; it is handed back through ref.
        /// </summary>
        private bool SaveEquipmentService(Key kg, List<DataElement> lstde, DataOperation dop, TransformationManager tm, ref stepDataSet.TblGroupDataRow rGroupData, ref stepDataSet.TblFieldDataRow rFieldData)
        {
            if (kg.GroupTypeID == 200142)
            {
                foreach (DataElement deTgt in lstde)
                {
                    if (deTgt.DataElementID == 100897) // this is Equipment Service / Particulate Solids Mode can't get from current DataElement.Key; it is only in Step database, so added special code for it.
                    {
                        // Only unprocessed elements holding a user or loaded value are written;
                        // anything else leaves both row references untouched.
                        if (!deTgt.IsProcessed)
                        {
                            if (deTgt.IsUserValue || deTgt.IsLoadedValue)
                            {
                                // The group row is made once, for the first value written, so a
                                // list with nothing to save leaves rGroupData null.
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    // GroupIndex is assigned only when nonzero; for index 0 the
                                    // column keeps whatever NewTblGroupDataRow gave it.
                                    if (deTgt.DataGroup.GroupIndex != 0)
                                        rGroupData.GroupIndex = deTgt.DataGroup.GroupIndex;
                                }
                                // Each saved value gets a fresh field row, linked to the group row
                                // by copying its GroupID; the row left in rFieldData afterwards is
                                // the last one made.
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                // The key is built from dop.OperationID and the fixed segments 3,
                                // 0, 200142 and 100181; nothing of deTgt.Key goes into it, and it
                                // goes to the Key overload of ProcessDataElementValue instead of
                                // the TransformationManager one.
                                Key k = new Key(3, dop.OperationID, 0, 200142, 100181);
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, k);
                            }
                        }
                    }
                    else
                    {
                        this.SaveFlatData(deTgt, dop, ds, tm, ref rGroupData, ref rFieldData);
                    }
                }
                // true tells the caller the group was handled here, even when no element had a
                // value to save.
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Writes one element through the TransformationManager overload of
        /// ProcessDataElementValue, creating the shared group row first if it does not exist yet.
        /// Elements that are neither user nor loaded values, or are already processed, are skipped.
        /// With a Predicate the element is written only when IsPredicateSelected is true; with no
        /// Predicate it is always written. Both write branches do the same steps.
        /// </summary>
        private void SaveFlatData(DataElement de, DataOperation dop, StepDataSet ds, TransformationManager tm, ref stepDataSet.TblGroupDataRow rGroupData, ref stepDataSet.TblFieldDataRow rFieldData)
        {
            if (de.IsUserValue || de.IsLoadedValue)
            {
                if (!de.IsProcessed)
                {
                    // An element whose predicate is not selected writes nothing and leaves
                    // rGroupData and rFieldData as they were.
                    if (de.Predicate != null)
                    {
                        if (de.IsPredicateSelected)
                        {
                            if (rGroupData == null)
                            {
                                rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                rGroupData.OperationID = dop.OperationsInstanceID;
                                rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                if (de.DataGroup.GroupIndex != 0)
                                    rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                            }
                            rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                            rFieldData.GroupID = rGroupData.GroupID;
                            ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
                        }
                    }
                    else
                    {
                        if (rGroupData == null)
                        {
                            rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                            rGroupData.OperationID = dop.OperationsInstanceID;
                            rGroupData.GroupTypeID = de.DataGroup.GroupID;
                            if (de.DataGroup.GroupIndex != 0)
                                rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                        }
                        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                        rFieldData.GroupID = rGroupData.GroupID;
                        ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
                    }
                }
            }
        }
        /// <summary>
        /// Distillation operation stop conditions in Distillation with Phase Cut group, Relative volotality: E100780 
        /// </summary>
        private bool SaveRelVolatilityStopCondInDistill(Key kg, List<DataElement> lstde, DataOperation dop, TransformationManager tm, ref stepDataSet.TblGroupDataRow rGroupData, ref stepDataSet.TblFieldDataRow rFieldData)
        {
            // Only distillation operations in group 200088 or 200091 are handled; any other key
            // reaches the final return false. Within the group, three cases are told apart: the
            // six relative-volatility IDs, saved under a key ending in 100142; the stage set
            // 100925, 100926, 100927, 100950 and 100951, saved under a key ending in 100041; and
            // every other element, which goes to SaveFlatData.
            if (kg.OperationTypeID == (int)OperationTypes.Distill)        // OT_Distillation
            {
                if ((kg.GroupTypeID == 200088)          // Phase Cut.
                    || (kg.GroupTypeID == 200091))      // Stop Conditions
                {
                    foreach (DataElement de in lstde)
                    {
                        if ((de.DataElementID == 100780)// Distillation operation stop conditions in Distillation with Phase Cut group, Relative volotality: E100780
                           || (de.DataElementID == 100908)
                           || (de.DataElementID == 100909)
                           || (de.DataElementID == 100910)
                           || (de.DataElementID == 100911)
                           || (de.DataElementID == 100912)
                            )
                        {
                            if (!de.IsProcessed)
                            {
                                if (de.IsUserValue || de.IsLoadedValue)
                                {
                                    if (rGroupData == null)
                                    {
                                        rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                        rGroupData.OperationID = dop.OperationsInstanceID;
                                        rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                        if (de.DataGroup.GroupIndex != 0)
                                            rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                                    }
                                    rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldData.GroupID = rGroupData.GroupID;
                                    // All six IDs are saved under this one key. Only the group
                                    // type segment varies and comes from kg, so a value saved
                                    // under group 200088 and one saved under 200091 land on
                                    // different keys.
                                    Key k = new Key(1, dop.OperationID, 0, kg.GroupTypeID, 100142);
                                    ProcessDataElementValue(de, rFieldData, dop, ds, k);
                                }
                            }
                        }
                        else if ((de.DataElementID == 100925)
                                 || (de.DataElementID == 100926)
                                 || (de.DataElementID == 100927)
                                 || (de.DataElementID == 100950)
                                 || (de.DataElementID == 100951)
                                )										// Distillation with Phase Cut - Stop Conditions Stages column group
                        {
                            if (!de.IsProcessed)
                            {
                                if (de.IsUserValue || de.IsLoadedValue)
                                {
                                    // A column element is a grid. It is written row by row through
                                    // its AssociatedElements, not as a single value.
                                    if (de.IsColumn)
                                    {
                                        // Rows run from 0 to de.Count - 1; with Count 3 the loop
                                        // writes rows 0, 1 and 2 of every associated element.
                                        for (int i = 0; i < de.Count; i++)
                                        {
                                            foreach (DataElement subDe in de.AssociatedElements)
                                            {
                                                // RowIndex is set before the checks and the write,
                                                // so everything after it in this pass sees the
                                                // element positioned at row i.
                                                subDe.RowIndex = i;
                                                if (!subDe.IsProcessed)
                                                {
                                                    if ((subDe.IsUserValue) || (subDe.IsLoadedValue))
                                                    {
                                                        // All rows of the grid share the one group row; they
                                                        // are told apart only by SubGroupIndex on the field
                                                        // rows.
                                                        if (rGroupData == null)
                                                        {
                                                            rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                                            rGroupData.OperationID = dop.OperationsInstanceID;
                                                            rGroupData.GroupTypeID = subDe.DataGroup.GroupID;
                                                            if (subDe.DataGroup.GroupIndex != 0)
                                                                rGroupData.GroupIndex = subDe.DataGroup.GroupIndex;
                                                        }
                                                        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                                        rFieldData.GroupID = rGroupData.GroupID;
                                                        // SubGroupIndex is one-based: grid row 0 is stored
                                                        // as 1 and row 2 as 3.
                                                        rFieldData.SubGroupIndex = i + 1;
                                                        // Associated elements whose own ID is in the stage
                                                        // set take the fixed 100041 key; the other columns
                                                        // of the grid go through the TransformationManager
                                                        // overload.
                                                        if ((subDe.DataElementID == 100925)
                                                            || (subDe.DataElementID == 100926)
                                                            || (subDe.DataElementID == 100927)
                                                            || (subDe.DataElementID == 100950)
                                                            || (subDe.DataElementID == 100951)
                                                           )				// Distillation with Phase Cut - Stop Conditions Stages column group   
                                                        {
                                                            Key k = new Key(2, dop.OperationID, 0, kg.GroupTypeID, 100041);   //(FN_PARAMEXT= 100041)
                                                            ProcessDataElementValue(subDe, rFieldData, dop, ds, k);
                                                        }
                                                        else
                                                            ProcessDataElementValue(subDe, rFieldData, dop, ds, tm, null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if ((de.DataElementID == 100925)
                                          || (de.DataElementID == 100926)
                                          || (de.DataElementID == 100927)
                                          || (de.DataElementID == 100950)
                                          || (de.DataElementID == 100951)
                                         )
                                    {
                                        // A stage element that is not a column is written once,
                                        // with no SubGroupIndex, under the same 100041 key as the
                                        // grid cells.
                                        if (!de.IsProcessed)
                                        {
                                            if (de.IsUserValue || de.IsLoadedValue)
                                            {
                                                if (rGroupData == null)
                                                {
                                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                                    rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                                    if (de.DataGroup.GroupIndex != 0)
                                                        rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                                                }
                                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                                rFieldData.GroupID = rGroupData.GroupID;
                                                Key k = new Key(2, dop.OperationID, 0, kg.GroupTypeID, 100041);   //(FN_PARAMEXT= 100041)
                                                ProcessDataElementValue(de, rFieldData, dop, ds, k);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.SaveFlatData(de, dop, ds, tm, ref rGroupData, ref rFieldData);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Elements outside both sets go through SaveFlatData into the same
                            // group row.
                            this.SaveFlatData(de, dop, ds, tm, ref rGroupData, ref rFieldData);
                        }
                    }
                    // true means this group was handled here, whether or not anything was written.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Concnetrate operation stop conditions in Concentrate with Phase Cut group, Relative volotality: E100781 
        /// </summary>
        private bool SaveRelVolatilityStopCondInConcentrate(Key kg, List<DataElement> lstde, DataOperation dop, TransformationManager tm, ref stepDataSet.TblGroupDataRow rGroupData, ref stepDataSet.TblFieldDataRow rFieldData)
        {
            // Works like the distillation method, but for concentrate operations in groups 200088
            // and 200091, with three special sets. The six IDs checked first are saved under a key
            // ending in 100141. The same stage column set as in distillation is saved under
            // 100041. Five further IDs are saved under 100200. Everything else goes to
            // SaveFlatData. A non-concentrate key or any other group returns false.
            if (kg.OperationTypeID == (int)OperationTypes.Concentrate)        // OT_Concentrate
            {
                if ((kg.GroupTypeID == 200088)          // Phase Cut.
                    || (kg.GroupTypeID == 200091))      // Stop Conditions
                {
                    foreach (DataElement de in lstde)
                    {
                        if ((de.DataElementID == 100901)
                           || (de.DataElementID == 100902)
                           || (de.DataElementID == 100903)
                           || (de.DataElementID == 100904)
                           || (de.DataElementID == 100905)
                           || (de.DataElementID == 100781))                        // Concnetrate operation stop conditions in Concentrate with Phase Cut group, VLE: E100781
                        {
                            if (!de.IsProcessed)
                            {
                                if (de.IsUserValue || de.IsLoadedValue)
                                {
                                    if (rGroupData == null)
                                    {
                                        rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                        rGroupData.OperationID = dop.OperationsInstanceID;
                                        rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                        if (de.DataGroup.GroupIndex != 0)
                                            rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                                    }
                                    rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldData.GroupID = rGroupData.GroupID;
                                    // Same shape as the distillation key, but the last segment is
                                    // 100141, so these values do not share keys with the
                                    // distillation ones.
                                    Key k = new Key(1, dop.OperationID, 0, kg.GroupTypeID, 100141);
                                    ProcessDataElementValue(de, rFieldData, dop, ds, k);
                                }
                            }
                        }
                        else if ((de.DataElementID == 100925)
                                 || (de.DataElementID == 100926)
                                 || (de.DataElementID == 100927)
                                 || (de.DataElementID == 100950)
                                 || (de.DataElementID == 100951)
                                )										// Distillation with Phase Cut - Stop Conditions Stages column group
                        {
                            if (!de.IsProcessed)
                            {
                                if (de.IsUserValue || de.IsLoadedValue)
                                {
                                    if (de.IsColumn)
                                    {
                                        // Each grid row i is written for every associated element
                                        // before row i + 1, so field rows are created row by row,
                                        // not column by column.
                                        for (int i = 0; i < de.Count; i++)
                                        {
                                            foreach (DataElement subDe in de.AssociatedElements)
                                            {
                                                // RowIndex is positioned first so the flag checks
                                                // and the write below act on row i.
                                                subDe.RowIndex = i;
                                                if (!subDe.IsProcessed)
                                                {
                                                    if ((subDe.IsUserValue) || (subDe.IsLoadedValue))
                                                    {
                                                        if (rGroupData == null)
                                                        {
                                                            rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                                            rGroupData.OperationID = dop.OperationsInstanceID;
                                                            rGroupData.GroupTypeID = subDe.DataGroup.GroupID;
                                                            if (subDe.DataGroup.GroupIndex != 0)
                                                                rGroupData.GroupIndex = subDe.DataGroup.GroupIndex;
                                                        }
                                                        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                                        rFieldData.GroupID = rGroupData.GroupID;
                                                        // One-based as in the distillation method: row i
                                                        // becomes SubGroupIndex i + 1.
                                                        rFieldData.SubGroupIndex = i + 1;
                                                        if ((subDe.DataElementID == 100925)
                                                            || (subDe.DataElementID == 100926)
                                                            || (subDe.DataElementID == 100927)
                                                            || (subDe.DataElementID == 100950)
                                                            || (subDe.DataElementID == 100951)
                                                           )				// Distillation with Phase Cut - Stop Conditions Stages column group   
                                                        {
                                                            Key k = new Key(2, dop.OperationID, 0, kg.GroupTypeID, 100041);   //(FN_PARAMEXT= 100041)
                                                            ProcessDataElementValue(subDe, rFieldData, dop, ds, k);
                                                        }
                                                        else
                                                            ProcessDataElementValue(subDe, rFieldData, dop, ds, tm, null);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if ((de.DataElementID == 100925)
                                          || (de.DataElementID == 100926)
                                          || (de.DataElementID == 100927)
                                          || (de.DataElementID == 100950)
                                          || (de.DataElementID == 100951)
                                         )
                                    {
                                        // A non-column stage element gets one field row, with no
                                        // SubGroupIndex, keyed with 100041.
                                        if (!de.IsProcessed)
                                        {
                                            if (de.IsUserValue || de.IsLoadedValue)
                                            {
                                                if (rGroupData == null)
                                                {
                                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                                    rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                                    if (de.DataGroup.GroupIndex != 0)
                                                        rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                                                }
                                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                                rFieldData.GroupID = rGroupData.GroupID;
                                                Key k = new Key(2, dop.OperationID, 0, kg.GroupTypeID, 100041);   //(FN_PARAMEXT= 100041)
                                                ProcessDataElementValue(de, rFieldData, dop, ds, k);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.SaveFlatData(de, dop, ds, tm, ref rGroupData, ref rFieldData);
                                    }
                                }
                            }
                        }
                        else if ((de.DataElementID == 100899)
                              || (de.DataElementID == 100900)
                              || (de.DataElementID == 100947)
                              || (de.DataElementID == 100948)
                              || (de.DataElementID == 100949)
                            )
                        {
                            if (!de.IsProcessed)
                            {
                                if (de.IsUserValue || de.IsLoadedValue)
                                {
                                    if (rGroupData == null)
                                    {
                                        rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                        rGroupData.OperationID = dop.OperationsInstanceID;
                                        rGroupData.GroupTypeID = de.DataGroup.GroupID;
                                        if (de.DataGroup.GroupIndex != 0)
                                            rGroupData.GroupIndex = de.DataGroup.GroupIndex;
                                    }
                                    rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                    rFieldData.GroupID = rGroupData.GroupID;
                                    // This set exists only in the concentrate method. Each of its
                                    // five IDs is written as a single value under this key, with
                                    // the group type taken from kg.
                                    Key k = new Key(1, dop.OperationID, 0, kg.GroupTypeID, 100200);    //(FN_PARAMTYPICAL=100200)
                                    ProcessDataElementValue(de, rFieldData, dop, ds, k);
                                }
                            }
                        }
                        else
                        {
                            // Any element outside the three sets goes through SaveFlatData.
                            this.SaveFlatData(de, dop, ds, tm, ref rGroupData, ref rFieldData);
                        }
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// common code to save Compositon groups with two grids in InitialValues and in FinalValues
        /// </summary>
        private bool SaveCompositionGroupWTwoGrids(Key kg, List<DataElement> lstde, DataOperation dop, TransformationManager tm, ref stepDataSet.TblGroupDataRow rGroupData, ref stepDataSet.TblFieldDataRow rFieldData)
        {
            // Handles composition groups (GroupTypeID MatID) only for operation types 10, 20, 21
            // and 81; any other combination returns false with nothing written. IDs 100925 and
            // 100989 form the solid grid, and every other element is walked as a second grid
            // through its Count and AssociatedElements. Solid rows are written first, then the
            // others, all into one group row, and AddPhaseString is called for each written row
            // with "Solid" or "Liquid".
            if (kg.GroupTypeID == (int)ABPDGroupTypeValues.MatID)       // Compositon
            {
                if (kg.OperationTypeID == 10    // Mixing
                    || kg.OperationTypeID == 20 // Reaciton vessel
                    || kg.OperationTypeID == 21 // Storage Vessel
                    || kg.OperationTypeID == 81 // Purchased Material
                    )
                {
                    // Splitting first lets all solid rows be numbered before any liquid row,
                    // whatever order lstde has.
                    List<DataElement> columnDataElements = new List<DataElement>();
                    List<DataElement> regularDataElements = new List<DataElement>();
                    foreach (DataElement deTgt in lstde)
                    {
                        if ((deTgt.DataElementID == 100925)
                            || (deTgt.DataElementID == 100989)) // Solid mass fraction composition
                            columnDataElements.Add(deTgt);
                        else
                            regularDataElements.Add(deTgt);
                    }
                    foreach (DataElement deTgt in columnDataElements)
                    {
                        // Solid rows are numbered from SubGroupIndex 1; a solid grid of 2 rows
                        // takes 1 and 2.
                        for (int i = 0; i < deTgt.Count; i++)
                        {
                            foreach (DataElement subDe in deTgt.AssociatedElements)
                            {
                                subDe.RowIndex = i;
                                if (!subDe.IsProcessed)
                                {
                                    if ((subDe.IsUserValue) || (subDe.IsLoadedValue))
                                    {
                                        if (rGroupData == null)
                                        {
                                            rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                            rGroupData.OperationID = dop.OperationsInstanceID;
                                            rGroupData.GroupTypeID = subDe.DataGroup.GroupID;
                                            if (subDe.DataGroup.GroupIndex != 0)
                                                rGroupData.GroupIndex = subDe.DataGroup.GroupIndex;
                                        }
                                        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldData.GroupID = rGroupData.GroupID;
                                        rFieldData.SubGroupIndex = i + 1;
                                        ProcessDataElementValue(subDe, rFieldData, dop, ds, tm, null);
                                        // AddPhaseString gets the zero-based row i together with
                                        // the field and group rows and the phase text "Solid".
                                        this.AddPhaseString(subDe, ds, rFieldData, rGroupData, i, "Solid"); // "Solid":Internal, no need to localized.
                                    }
                                }
                            }
                        }
                    }
                    foreach (DataElement de in regularDataElements)
                    {
                        // startIndex is the solid row count, taken from the first solid element
                        // only, so liquid numbering continues after the solid rows.
                        int startIndex = 0;
                        // With no solid element startIndex stays 0 and liquid rows start at
                        // SubGroupIndex 1.
                        if ((columnDataElements != null) && (columnDataElements.Count > 0))
                        {
                            startIndex = columnDataElements[0].Count;
                        }

                        for (int i = 0; i < de.Count; i++)
                        {
                            foreach (DataElement subDe in de.AssociatedElements)
                            {
                                subDe.RowIndex = i;
                                if (!subDe.IsProcessed)
                                {
                                    if ((subDe.IsUserValue) || (subDe.IsLoadedValue))
                                    {
                                        if (rGroupData == null)
                                        {
                                            rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                            rGroupData.OperationID = dop.OperationsInstanceID;
                                            rGroupData.GroupTypeID = subDe.DataGroup.GroupID;
                                            if (subDe.DataGroup.GroupIndex != 0)
                                                rGroupData.GroupIndex = subDe.DataGroup.GroupIndex;
                                        }
                                        // Worked example: 2 solid rows followed by 3 liquid rows
                                        // give liquid SubGroupIndex values 3, 4 and 5, and
                                        // AddPhaseString receives indexes 2, 3 and 4.
                                        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                        rFieldData.GroupID = rGroupData.GroupID;
                                        rFieldData.SubGroupIndex = i + 1 + startIndex; // in other words Solid row 1 is element 0, liquid row 1 is element 1,2,3
                                        ProcessDataElementValue(subDe, rFieldData, dop, ds, tm, null);
                                        this.AddPhaseString(subDe, ds, rFieldData, rGroupData, i + startIndex, "Liquid"); // "Liquid":Internal, no need to localized.
                                    }
                                }
                            }
                        }
                    }
                    // true once the composition case matched, even if no element had a value.
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Setter for the database variables.
        /// </summary>
        private void SetStepDataBase(string fullPathStepDatabase)
        {
            // ds is replaced by a new StepDataSet before filling, so any rows held in the previous
            // instance are no longer reachable through ds.
            ds = new StepDataSet();
            // The step database is opened through the Jet 4.0 OLE DB provider, with the file path
            // appended as given.
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Mode=16;  Data Source=" + fullPathStepDatabase;
            // All six adapters get the same connection string, which must be in place before the
            // Fill calls below.
            fieldTableAdapter.Connection.ConnectionString = connectionString;
            groupTableAdapter.Connection.ConnectionString = connectionString;
            operationTableAdapter.Connection.ConnectionString = connectionString;
            stepTableAdapter.Connection.ConnectionString = connectionString;
            rangeTableAdapter.Connection.ConnectionString = connectionString;
            conditionalLogicTblAdapter.Connection.ConnectionString = connectionString;

            // Fills run in this order: Operation, group data, field data, range data, conditional
            // logic parameters, then Step. Each loads its adapter's select results into the
            // matching ds table.
            operationTableAdapter.Fill(ds.Operation);
            groupTableAdapter.Fill(ds.TblGroupData);
            fieldTableAdapter.Fill(ds.TblFieldData);
            rangeTableAdapter.Fill(ds.TblRangeData);
            conditionalLogicTblAdapter.Fill(ds.OperationConditionalLogicParameter);
            stepTableAdapter.Fill(ds.Step);
            // Tells the OLE DB provider that its pooled connections may be released once the last
            // one is closed, so the pool need not keep the database file after loading.
            System.Data.OleDb.OleDbConnection.ReleaseObjectPool();
        }
        private void SetProjectDataBase(string fullPathProject)
        {
            // Creates the project data set and points the default-value and UOM adapters at the
            // project database. Unlike SetStepDataBase it fills no table.
            pds = new ProjectDataSet();
            string connectionString = SQLCommandAdapter.GenerateConnectionString(fullPathProject);
            defaultValuesAdapter.Connection.ConnectionString = connectionString;
            uomAdapter.Connection.ConnectionString = connectionString;

        }

        /// <summary>
        /// Set flags to indicate the fact that DataElement DE is being loaded from the project database
        /// </summary>
        /// <param name="de">DataElement DE</param>
        private void DataElementIsLoadedValue(DataElement de)
        {
            // The three flags are kept mutually exclusive: loaded clears default and user. The
            // save methods here write user or loaded values, so an unprocessed element marked here
            // is written on the next save.
            de.IsLoadedValue = true;
            de.IsDefaultValue = false;
            de.IsUserValue = false;
        }
        /// <summary>
        /// Set flags to indicate the fact that DataElement DE is being set as Default Value
        /// </summary>
        /// <param name="de">DataElement DE</param>
        private void DataElementIsDefaultValue(DataElement de)
        {
            // Marking an element as default clears the loaded and user flags, so the save methods
            // in this file skip it.
            de.IsLoadedValue = false;
            de.IsDefaultValue = true;
            de.IsUserValue = false;
        }
        /// <summary>
        /// Load UOM Data
        /// </summary>
        private void LoadUOMData(DataElement deTgt, DataOperation dop, stepDataSet.OperationGroupFieldDataRow dr)
        {
            // The unit element's key is a copy of the target's segment key with Type changed to
            // "uom", so each value element finds its unit element by key alone.
            Key kUOM = new Key(deTgt.Key.EncodedKeySegmentType);
            kUOM.Type = "uom";

            DataElement deUOM = null;
            try
            {
                // The return sits inside try, so the finally block still runs after it; the
                // loading work is done there, not here.
                deUOM = dop.DataElements[kUOM.EncodedKeySegmentType];
                return;
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.ReportError("Operation Data Manager - UOM Data Loading",
                    ErrorLevel.Internal, ex.Message + deTgt.Key.EncodedKey, false, true, true);

            }
            finally
            {
                // The unit is set only when a unit element was found and the database row has a
                // non-null UOM.
                if ((deUOM != null) && (!dr.IsUOMNull()))
                {
                    // A page-controller element keeps its own RowIndex; any other takes the
                    // target's row, so the unit lands on the same grid row.
                    if (!deTgt.IsPageController)
                    {
                        deUOM.RowIndex = deTgt.RowIndex;
                    }
                    deUOM.Value = dr.UOM;
                    // The unit element is flagged as loaded, so the save paths will write it back.
                    DataElementIsLoadedValue(deUOM);
                }
            }
        }
        /// <summary>
        /// Return the TYPE id of model which is belong to the group.
        /// </summary>
        private long belongToEmissionModel(stepDataSet.OperationGroupFieldDataRow dr)
        {
            // -1 is returned when no row in the group carries a non-null emission model ID.
            long model = -1;
            // Selects every row of ds.OperationGroupFieldData with the same GroupID as dr, dr
            // included.
            string strFilter = "GroupID=" + dr.GroupID;
            stepDataSet.OperationGroupFieldDataRow[] myDataRow =
                (stepDataSet.OperationGroupFieldDataRow[])ds.OperationGroupFieldData.Select(strFilter);

            foreach (stepDataSet.OperationGroupFieldDataRow dr1 in myDataRow)
            {
                // The first matching row wins; later matches are ignored.
                if ((dr1.FieldTypeID == (int)ABPDDataElementTypeValues.EmissionModelID) && (!dr1.IsLongValueNull()))
                {
                    model = dr1.LongValue;
                    break;
                }
            }
            return model;
        }
        /// <summary>
        /// Get all of the DataRow related to Emission group.
        /// </summary>
        private stepDataSet.OperationGroupFieldDataRow[] getDBEmissionDataRows(stepDataSet.OperationGroupFieldDataDataTable dataTable, long groupID)
        {
            // Filters the table passed in, not ds, by group type 200026 and the given groupID,
            // using DataTable.Select expression text.
            string strFilter = "GroupTypeID= " + "200026" + "AND GroupID = " + groupID;
            return (stepDataSet.OperationGroupFieldDataRow[])dataTable.Select(strFilter);
        }
        /// <summary>
        /// Turn the value of number into right Group ID just for grid. 
        /// </summary>
        private int creatGroupIndexFromGrid(int nRowIndex, int nOperationTypeID)
        {
            // Maps a zero-based grid row to a fixed group index. For operation 74, rows 0 to 4 map
            // to 300064 through 300068. For any other operation, rows 0 to 2 map to 300026 through
            // 300028. Any other row gives 0. Example: row 3 gives 300067 for operation 74 and 0
            // for any other operation.
            int nGroupIndex = 0;
            if (nOperationTypeID == 74) /*Source Vault Operation*/
            {
                switch (nRowIndex)
                {
                    case 0:
                        {
                            nGroupIndex = 300064;
                            break;
                        };
                    case 1:
                        {
                            nGroupIndex = 300065;
                            break;
                        };
                    case 2:
                        {
                            nGroupIndex = 300066;
                            break;
                        };
                    case 3:
                        {
                            nGroupIndex = 300067;
                            break;
                        };
                    case 4:
                        {
                            nGroupIndex = 300068;
                            break;
                        };
                    default:
                        break;
                }
            }
            else
            {
                switch (nRowIndex)
                {
                    case 0:
                        {
                            nGroupIndex = 300026;
                            break;
                        };
                    case 1:
                        {
                            nGroupIndex = 300027;
                            break;
                        };
                    case 2:
                        {
                            nGroupIndex = 300028;
                            break;
                        };
                }
            }
            return nGroupIndex;
        }
        /// <param name="lstde">all of the DataElements</param>
        private void SaveMultipleTransferData(List<DataElement> lstde, DataOperation dop, stepDataSet.TblGroupDataRow rGroupData, stepDataSet.TblFieldDataRow rFieldData, Key kg, TransformationManager tm)
        {
            // The row count comes from the first column element only; with no column element it
            // stays 0 and nothing is saved.
            int nRowCount = 0;
            foreach (DataElement deTgt in lstde)
            {
                if (deTgt.IsColumn)
                {
                    nRowCount = deTgt.Count;
                    break;
                }
            }
            // rGroupData is passed by value here and in the callee, so group rows are added to
            // TblGroupData inside the callee and never come back to this method's caller.
            ConvertGridRowToGroupIndexAndSave(nRowCount, lstde, dop, rGroupData, rFieldData, kg, tm);
        }

        private void ConvertGridRowToGroupIndexAndSave(int nRowCount, List<DataElement> lstde, DataOperation dop, stepDataSet.TblGroupDataRow rGroupData, stepDataSet.TblFieldDataRow rFieldData, Key kg, TransformationManager tm)
        {
            // Each grid row becomes its own group row, told apart by GroupIndex and not by
            // SubGroupIndex on the field rows.
            for (int iRow = 0; iRow < nRowCount; iRow++)
            {
                foreach (DataElement deTgt in lstde)
                {
                    // Only column elements are written; non-column elements in lstde are skipped
                    // here.
                    if (deTgt.IsColumn)
                    {
                        // The row is set before the flag checks, so the checks and the write act
                        // on row iRow.
                        deTgt.RowIndex = iRow;
                        if (deTgt.IsUserValue || deTgt.IsLoadedValue)
                        {
                            if (!deTgt.IsProcessed)
                            {
                                // A new group row takes its GroupIndex from
                                // creatGroupIndexFromGrid. Example: with dop.OperationID 20, rows
                                // 0, 1 and 2 get 300026, 300027 and 300028. If the caller passed a
                                // non-null group row, row 0 uses it unchanged.
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    rGroupData.GroupIndex = creatGroupIndexFromGrid(deTgt.RowIndex, dop.OperationID);
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, tm, null);
                            }
                        }
                    }
                }
                // Adds the group row if one exists at this point, then clears it so the next grid
                // row starts a new one. A grid row with no written value adds nothing, unless a
                // caller-supplied row is still pending at row 0.
                if (rGroupData != null)
                {
                    ds.TblGroupData.AddTblGroupDataRow(rGroupData);
                    rGroupData = null;
                }
            }
        }
        /// <summary>
        /// Pan and Fluid Bed Coating Group: E100636
        /// There are two tables and each need different saving way, so it was put into a independent method.
        /// </summary>
        private void SavePanAndFluidBedCoatingGroup(List<DataElement> lstde, DataOperation dop, stepDataSet.TblGroupDataRow rGroupData, stepDataSet.TblFieldDataRow rFieldData, Key kg, TransformationManager tm)
        {
            // Saves a group that mixes a grid with single values, as several group rows. Column
            // elements are saved per grid row through ConvertGridRowToGroupIndexAndSave.
            // Non-column elements whose key has GroupIndex 0 share one group row. If any
            // non-column element has a nonzero GroupIndex, a last pass writes every element still
            // unprocessed into another group row.
            Key kTarget = null;
            // The incoming group row is dropped, so each section below starts its own.
            rGroupData = null;
            int nRowCount = 0;
            List<DataElement> lstPureSolidGroup = new List<DataElement>();
            List<DataElement> lstoneGroup = new List<DataElement>();
            List<DataElement> lstSolidGroup = new List<DataElement>();

            //The number of shared grid rows.
            foreach (DataElement deTgt in lstde)
            {
                if (deTgt.IsColumn)
                {
                    nRowCount = deTgt.Count;
                    break;
                }
            }

            // Each element goes into one list: column first, then nonzero key GroupIndex, then the
            // rest.
            foreach (DataElement deTgt in lstde)
            {
                if (deTgt.IsColumn)
                {
                    lstSolidGroup.Add(deTgt);
                }
                else if (deTgt.Key.GroupIndex != 0)
                {
                    lstPureSolidGroup.Add(deTgt);
                }
                else
                {
                    lstoneGroup.Add(deTgt);
                }
            }

            if (lstSolidGroup.Count > 0)
            {
                // The whole lstde is passed; the callee writes only column elements, leaving
                // non-column ones for the passes below. rGroupData goes by value, so it is still
                // null here afterwards.
                ConvertGridRowToGroupIndexAndSave(nRowCount, lstde, dop, rGroupData, rFieldData, kg, tm);
            }

            //update for bug:82768, give out a new group arrangement for Pure solid and Solution. 
            //Mix pure solid and solution different groups together if it isn't different we need to arrat table2.
            if (lstoneGroup.Count > 0)
            {
                // Only the GroupIndex 0 elements go into this group; IsProcessed keeps one from
                // being written twice.
                foreach (DataElement deTgt in lstoneGroup)
                {
                    if (!deTgt.IsProcessed)
                    {
                        if (deTgt.IsUserValue || deTgt.IsLoadedValue)
                        {
                            if (deTgt.DataElementID == (int)DataElementAttributes.CMDRecordNumber)
                            {
                                // For element 100999 the database key is a copy of its own key,
                                // with DataElementTypeID changed to 100051.
                                kTarget = new Key(deTgt.Key.EncodedKeySegmentType);
                                kTarget.DataElementTypeID = 100051;
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    if (deTgt.DataGroup.GroupIndex != 0)
                                        rGroupData.GroupIndex = deTgt.DataGroup.GroupIndex;
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                // This element is written through the Key overload with kTarget;
                                // every other element uses the TransformationManager overload.
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, kTarget);
                            }
                            else
                            {
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    if (deTgt.DataGroup.GroupIndex != 0)
                                        rGroupData.GroupIndex = deTgt.DataGroup.GroupIndex;
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, tm, null);
                            }
                        }
                    }
                }
                // The group row of the GroupIndex 0 elements is added and cleared, so the next
                // section cannot reuse it.
                if (rGroupData != null)
                {
                    ds.TblGroupData.AddTblGroupDataRow(rGroupData);
                    rGroupData = null;
                }
            }

            // This pass walks all of lstde, not just lstPureSolidGroup. Only elements still
            // unprocessed and holding a user or loaded value are written, and the group row takes
            // its type and index from the first of them.
            if (lstPureSolidGroup.Count > 0)
            {
                foreach (DataElement deTgt in lstde)
                {
                    if (!deTgt.IsProcessed)
                    {
                        if (deTgt.IsUserValue || deTgt.IsLoadedValue)
                        {
                            if (deTgt.DataElementID == (int)DataElementAttributes.CMDRecordNumber)
                            {
                                kTarget = new Key(deTgt.Key.EncodedKeySegmentType);
                                kTarget.DataElementTypeID = 100051;
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    if (deTgt.DataGroup.GroupIndex != 0)
                                        rGroupData.GroupIndex = deTgt.DataGroup.GroupIndex;
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, kTarget);
                            }
                            else
                            {
                                if (rGroupData == null)
                                {
                                    rGroupData = ds.TblGroupData.NewTblGroupDataRow();
                                    rGroupData.OperationID = dop.OperationsInstanceID;
                                    rGroupData.GroupTypeID = deTgt.DataGroup.GroupID;
                                    if (deTgt.DataGroup.GroupIndex != 0)
                                        rGroupData.GroupIndex = deTgt.DataGroup.GroupIndex;
                                }
                                rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                                rFieldData.GroupID = rGroupData.GroupID;
                                ProcessDataElementValue(deTgt, rFieldData, dop, ds, tm, null);
                            }
                        }
                    }
                }
                // The last group row is added but not cleared, since the method ends here and
                // rGroupData is a by-value copy.
                if (rGroupData != null)
                {
                    ds.TblGroupData.AddTblGroupDataRow(rGroupData);
                }
            }
        }
        #endregion
    }
}
