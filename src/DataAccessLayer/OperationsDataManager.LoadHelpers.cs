/*
 * These private helpers of the data manager copy stored operation rows from the step dataset into
 * the data elements the UI edits. A database row is first turned into a location key
 * (ConstructKeyFromDB), may be rewritten or filtered (ManualTransformKeyFromDBToUI, IsSkipLoad,
 * IsManualTransform), and is then loaded either generically (LoadDataElementValue) or through
 * grid, emission-control or multiple-transfer paths. Grid paths grow the target column to the
 * needed row, fill defaults into associated elements, then write the stored value so that it wins
 * over any default. The emission path builds one page per equipment group the first time it runs,
 * guarded by bEmissionPageAdded, and later rows find their page through sdEmissionGroupPageIndex.
 * Several helpers read or overwrite shared fields such as ds, strFilter, transformationManager,
 * iSGIndexLiquidGrid and strPhase.
 */
using System;
using System.Collections.Generic;

using System.Data;

using BelneLia.BatchPlus.Types;
using System.Windows.Forms;
using BelneLia.BatchPlus.Operations.Configuration;
using System.Linq;
using BelneLia.BatchPlus.ABPDTableDescriptors;


namespace BelneLia.BatchPlus.DataAccessLayer
{
    public partial class OperationsDataManager : DatabaseResponder
    {
        #region Private Functions

        #region Key Manual Transform

        /// <summary>
        /// Rewrites the data element type of a key in place when its type segment equals one of two
        /// fixed keys, mapping a stored composition or amount element to its percent counterpart.
        /// Only EncodedKeySegmentType is compared, so the key's indexes play no part in the match,
        /// and a key that matches neither is left unchanged.
        /// </summary>
        private void ManualTransformKeyFromDBToUI(Key k)
        {

            // A fresh comparison key is built on every call; it carries only type, operation,
            // group and element, and group index 0.
            if (k.EncodedKeySegmentType == new BelneLia.BatchPlus.Types.Key(BelneLia.BatchPlus.Types.TypeValues.StringType,
                                           77,
                                           0, (long)ABPDGroupTypeValues.AdvancedBlend,
                                           (long)ABPDDataElementTypeValues.AdvBldComponentComposition).EncodedKeySegmentType)
            {
                k.DataElementTypeID = (int)ABPDDataElementTypeValues.AdvBldComponentCompositionPercent;
            }
            // This is a separate if rather than an else-if, so each key is tested against both
            // fixed keys.
            if (k.EncodedKeySegmentType == new BelneLia.BatchPlus.Types.Key(BelneLia.BatchPlus.Types.TypeValues.UnitLongType,
                                                                       85,
                                                                       0, (long)ABPDGroupTypeValues.MediumDestructionOutput,
                                                                       (long)ABPDDataElementTypeValues.MediumDestructionOutAmount).EncodedKeySegmentType)
            {
                k.DataElementTypeID = (int)ABPDDataElementTypeValues.MediumDestructionOutPercent;
            }
        }
        #endregion

        #region Grid Index Calculate for UI
        /// <summary>
        /// Maps each material group's GroupID to a dictionary from SubGroupIndex to a zero-based
        /// grid row, or returns null for other operation types and when no group rows match.
        /// Example for the feed branch: field subgroup indexes 5, 2, 9, 2 reduce to the sorted list
        /// 2, 5, 9 and yield rows {2:0, 5:1, 9:2}.
        /// </summary>
        private SortedDictionary<int, SortedDictionary<int, int>> CreateRowIndexFromSubGroupIndex(DataOperation dop)
        {
            System.Collections.Generic.List<int> SortedISGIndex = null;
            System.Collections.Generic.List<int> SortedSolidISGIndex = null;
            System.Collections.Generic.List<int> SortedLiquidISGIndex = null;
            SortedDictionary<int, SortedDictionary<int, int>> SortedDictionaryGridRowIndexObject = null;
            if (dop.OperationID == (long)ABPDOperationTypeValues.EquipmentFeed || dop.OperationID == (long)ABPDOperationTypeValues.EquipmentStorage ||
                dop.OperationID == (long)ABPDOperationTypeValues.ReactorFeed)
            {
                // strFilter is a shared field and is overwritten here; the OperationID column is
                // matched against the operation's instance ID, not its type ID.
                strFilter = "OperationID=" + dop.OperationsInstanceID + " AND GroupTypeID=" + (long)ABPDGroupTypeValues.MatID;

                // Rows come back sorted by GroupIndex, but the result is keyed by GroupID, so its
                // order follows GroupID.
                StepDataSet.TblGroupDataRow[] drs = (StepDataSet.TblGroupDataRow[])ds.TblGroupData.Select(strFilter, "GroupIndex");
                if (drs.Length > 0)
                {
                    if (SortedDictionaryGridRowIndexObject == null)
                        SortedDictionaryGridRowIndexObject = new SortedDictionary<int, SortedDictionary<int, int>>();
                    
                    foreach (StepDataSet.TblGroupDataRow dr in drs)
                    {
                        if (SortedDictionaryGridRowIndexObject == null)
                            SortedDictionaryGridRowIndexObject = new SortedDictionary<int, SortedDictionary<int, int>>();

                        foreach (StepDataSet.TblFieldDataRow drField in dr.GetTblFieldDataRows())
                        {
                            if (SortedISGIndex == null)
                                SortedISGIndex = new System.Collections.Generic.List<int>();

                            // A subgroup index that appears in several field rows gets only one
                            // grid row.
                            if (!SortedISGIndex.Contains(drField.SubGroupIndex))
                                SortedISGIndex.Add(drField.SubGroupIndex);
                        }
                        if (SortedISGIndex != null)
                        {
                            SortedISGIndex.Sort();

                            SortedDictionary<int, int> SortedDictionaryRowIndex = new SortedDictionary<int, int>();
                            int cnt = 0;
                            foreach (int SGIndex in SortedISGIndex)
                            {

                                SortedDictionaryRowIndex.Add(SGIndex, cnt);
                                cnt++;
                            }

                            // SortedDictionary.Add throws if two selected group rows carry the
                            // same GroupID.
                            SortedDictionaryGridRowIndexObject.Add(dr.GroupID, SortedDictionaryRowIndex);
                            // Clearing the list lets the next group start empty; a group with no
                            // field rows leaves it null and gets no entry.
                            SortedISGIndex = null;
                        }
                    }
                }
                return SortedDictionaryGridRowIndexObject;
            }
            else if (dop.OperationID == (long)ABPDOperationTypeValues.Blend || dop.OperationID == (long)ABPDOperationTypeValues.CIPWash || dop.OperationID == (long)ABPDOperationTypeValues.DryEquipment || dop.OperationID == (long)ABPDOperationTypeValues.EquipmentDryerPreparation)
            {
                // Blend-style operations use the same material-group filter but split subgroups by
                // the phase text stored in each field row.
                strFilter = "OperationID=" + dop.OperationsInstanceID + " AND GroupTypeID=" + (long)ABPDGroupTypeValues.MatID;

                StepDataSet.TblGroupDataRow[] drs = (StepDataSet.TblGroupDataRow[])ds.TblGroupData.Select(strFilter, "GroupIndex");
                if (drs.Length > 0)
                {

                    if (SortedDictionaryGridRowIndexObject == null)
                        SortedDictionaryGridRowIndexObject = new SortedDictionary<int, SortedDictionary<int, int>>();

                    foreach (StepDataSet.TblGroupDataRow drd in drs)
                    {
                        if (SortedDictionaryGridRowIndexObject == null)
                            SortedDictionaryGridRowIndexObject = new SortedDictionary<int, SortedDictionary<int, int>>();

                        foreach (StepDataSet.TblFieldDataRow drField in drd.GetTblFieldDataRows())
                        {
                            if (SortedLiquidISGIndex == null)
                                SortedLiquidISGIndex = new System.Collections.Generic.List<int>();

                            if (SortedSolidISGIndex == null)
                                SortedSolidISGIndex = new System.Collections.Generic.List<int>();

                            // Rows with a null StringValue, or with text other than the three
                            // cases below, add no subgroup to either phase.
                            if (!drField.IsStringValueNull())
                            {
                                switch (drField.StringValue)
                                {
                                    case "Solid":

                                        if (!SortedSolidISGIndex.Contains(drField.SubGroupIndex))
                                            SortedSolidISGIndex.Add(drField.SubGroupIndex);

                                        break;
                                    // "Liquid" and "Liquid1" both count as liquid.
                                    case "Liquid":
                                    case "Liquid1":
                                        if (!SortedLiquidISGIndex.Contains(drField.SubGroupIndex))
                                            SortedLiquidISGIndex.Add(drField.SubGroupIndex);

                                        break;
                                }
                            }
                        }
                        // Both lists are created at the first field row. A group with no field
                        // rows leaves them null and gets no entry, as in the feed branch above.
                        if (SortedSolidISGIndex == null) continue;
                        // Solids are numbered first from 0, then liquids are numbered from 0
                        // again, so a solid and a liquid subgroup can share a row number.
                        SortedSolidISGIndex.Sort();
                        SortedLiquidISGIndex.Sort();

                        SortedDictionary<int, int> SortedDictionaryRowIndex = new SortedDictionary<int, int>();

                        int cnt = 0;
                        foreach (int SGIndex in SortedSolidISGIndex)
                        {
                            SortedDictionaryRowIndex.Add(SGIndex, cnt);
                            cnt++;
                        }
                        // Example: solids {1, 3} give 1→0 and 3→1; liquids {2, 3, 4} give 2→0,
                        // skip 3 because the solid entry stays, and give 4→2, making {1:0, 2:0,
                        // 3:1, 4:2}.
                        int cnt1 = 0;
                        foreach (int SGIndex in SortedLiquidISGIndex)
                        {
                            if (!SortedDictionaryRowIndex.ContainsKey(SGIndex))
                                SortedDictionaryRowIndex.Add(SGIndex, cnt1);
                            // The counter still advances for a skipped subgroup, so each liquid
                            // keeps its position within the sorted liquid list.
                            cnt1++;
                        }
                        SortedDictionaryGridRowIndexObject.Add(drd.GroupID, SortedDictionaryRowIndex);
                        // Both lists are cleared so that each group's phases are collected
                        // separately.
                        SortedSolidISGIndex = null;
                        SortedLiquidISGIndex = null;
                    }
                }
                return SortedDictionaryGridRowIndexObject;
            }
            else
                return null;
        }
        #endregion

        #region Key Construct from DB

        /// <summary>
        /// Copies a row's location into the caller's key. Index fields that are null in the row are
        /// left as they already are in the key, so a key reused across rows keeps earlier indexes;
        /// a fresh Key avoids that. The value type is taken from the first non-null of Double, Long
        /// and String, and a row with all three null leaves Type unchanged.
        /// </summary>
        private void ConstructKeyFromDB(StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey)
        {

            DOPDELocationKey.OperationTypeID = dr.OperationTypeID;
            DOPDELocationKey.GroupTypeID = dr.GroupTypeID;
            if (!dr.IsGroupIndexNull())
            {
                DOPDELocationKey.GroupIndex = dr.GroupIndex;
            }
            if (!dr.IsSubGroupIndexNull())
            {
                DOPDELocationKey.SubgroupIndex = dr.SubGroupIndex;
            }
            if (!dr.IsSequenceNumberNull())
            {
                DOPDELocationKey.SequenceNumber = dr.SequenceNumber;
            }
            DOPDELocationKey.DataElementTypeID = dr.FieldTypeID;
            // The order sets precedence: a row holding both a double and a long value is typed
            // "Double".
            if (!dr.IsDoubleValueNull())
            {
                DOPDELocationKey.Type = "Double";
            }
            else if (!dr.IsLongValueNull())
            {
                DOPDELocationKey.Type = "Long";
            }
            else if (!dr.IsStringValueNull())
            {
                DOPDELocationKey.Type = "String";
            }

            //deal with DEtypeid corr to twosides
            if (dr.OperationTypeID == (long)ABPDOperationTypeValues.DrumDiscard || dr.OperationTypeID == (long)ABPDOperationTypeValues.LoadContainersAdv ||
                dr.OperationTypeID == (long)ABPDOperationTypeValues.ReturnContainersAdv || dr.OperationTypeID == (long)ABPDOperationTypeValues.WeighMEAdv || dr.OperationTypeID == (long)ABPDOperationTypeValues.WeighIngredientAdv ||
                dr.OperationTypeID == (long)ABPDOperationTypeValues.WeighIngredient || dr.OperationTypeID == (long)ABPDOperationTypeValues.WeighIngredientMultiTare)
            {
                // For the listed weighing, loading and discard operations, the stored total
                // elements are mapped to the per-side elements the UI uses.
                if (DOPDELocationKey.DataElementTypeID == (long)ABPDDataElementTypeValues.DiscardUnitsTotal)
                    DOPDELocationKey.DataElementTypeID = (int)ABPDDataElementTypeValues.DiscardUnitsLoaded;

                if (DOPDELocationKey.DataElementTypeID == (long)ABPDDataElementTypeValues.DiscardGrossTotal)
                {
                    // Once mapped to DiscardGross, the key is complete and no later step applies.
                    DOPDELocationKey.DataElementTypeID = (int)ABPDDataElementTypeValues.DiscardGross;
                    return;
                }
            }
            else if (dr.GroupTypeID == (long)ABPDGroupTypeValues.EmissionControl && dr.FieldTypeID == (long)ABPDDataElementTypeValues.MixerVentDestUnits &&
                       !dr.IsDoubleValueNull() && (belongToEmissionModel(dr) == 24))
            {
                // Applies only to emission-control rows of MixerVentDestUnits that hold a double
                // value and for which belongToEmissionModel returns 24; the unit element is loaded
                // as the destination element.
                DOPDELocationKey.DataElementTypeID = (int)ABPDDataElementTypeValues.MixerVentDestination;
            }
        }
        #endregion

        #region Recipe Text Path Loading

        /// <summary>
        /// Loads the recipe text element, located by the operation's type with group index 0, from
        /// the RecipeText column of the first OperationGroupFieldData row. The table must hold at
        /// least one row, since index 0 is read without a check; a null RecipeText leaves the
        /// element untouched.
        /// </summary>
        private void LoadRecipeText(DataOperation dopSource)
        {
            BelneLia.BatchPlus.Types.Key RTKey = new BelneLia.BatchPlus.Types.Key(BelneLia.BatchPlus.Types.TypeValues.UnitLongType,
                                               dopSource.OperationID, 0,
                                               (long)ABPDGroupTypeValues.BatchData,
                                               (long)ABPDDataElementTypeValues.RecipeText);
            BelneLia.BatchPlus.Types.DataElement DERecipeText = dopSource.DataElements[RTKey.EncodedKeySegmentType];
            StepDataSet.OperationGroupFieldDataRow drRT = ds.OperationGroupFieldData[0];
            if (!drRT.IsRecipeTextNull())
            {
                // The flags mark the value as loaded from the database rather than entered by the
                // user or taken from defaults.
                DERecipeText.Value = drRT.RecipeText;
                DERecipeText.IsLoadedValue = true;
                DERecipeText.IsUserValue = false;
                DERecipeText.IsDefaultValue = false;
            }
        }
        #endregion

        #region DataElement Value Loading

        /// <summary>
        /// Attaches range definitions from TblRangeData when bRangeDataExists is set, then writes
        /// the row's value into the element's current row according to the element's type and marks
        /// it loaded. Range bounds are read only for non-preference categories, and a range with no
        /// low value changes its format instead.
        /// </summary>
        private void LoadDataElementValue(DataElement deTgt, DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr)
        {
            //Set Ranges
            if (bRangeDataExists)
            {
                // This local filter hides the shared strFilter field. Without a subgroup index,
                // ranges for every subgroup of the field match.
                string strFilter = "GroupID=" + dr.GroupID;
                strFilter += " And FieldTypeID=" + dr.FieldTypeID;
                if (!dr.IsSubGroupIndexNull())
                {
                    strFilter += " And SubGroupIndex=" + dr.SubGroupIndex;
                }

                DataRow[] expRows = ds.TblRangeData.Select(strFilter);
                if (expRows.Length > 0)
                {
                    BatchPlus.Types.BPRange bpRange;
                    foreach (StepDataSet.TblRangeDataRow drRange in expRows)
                    {
                        // A row with no group index builds its range with group index 0.
                        if (dr.IsGroupIndexNull())
                        {
                            bpRange = new BelneLia.BatchPlus.Types.BPRange(drRange.GroupID, 0, drRange.FieldTypeID);
                        }
                        else
                        {
                            bpRange = new BelneLia.BatchPlus.Types.BPRange(drRange.GroupID, dr.GroupIndex, drRange.FieldTypeID);
                        }
                        bpRange.RangeNameID = drRange.RangeTypeID;
                        bpRange.RangeFormat = drRange.RangeCategory;
                        if (!dr.IsSubGroupIndexNull()) bpRange.SubgroupIndex = dr.SubGroupIndex;

                        // Preference ranges keep only their name, format and subgroup, with no
                        // bounds.
                        if (drRange.RangeCategory != (long)ABPDRangeCategoryValues.Preference)
                        {
                            if (!drRange.IsLowNull())
                            {
                                bpRange.LowValue = drRange.Low;
                                bpRange.LowWidth = drRange.LowWidth;
                                if (!drRange.IsLowUOMNull()) bpRange.LowUOM = drRange.LowUOM;
                                // The high bound is read only when a low bound exists; a row with
                                // a high value but no low value loads neither bound.
                                if (!drRange.IsHighNull())
                                {
                                    bpRange.HighValue = drRange.High;
                                    if (!drRange.IsHighUOMNull()) bpRange.HighUOM = drRange.HighUOM;
                                    bpRange.HighWidth = drRange.HighWidth;
                                }
                            }
                            else
                            {
                                // With no low bound, Absolute becomes Operators and Distinct
                                // becomes DistinctValues, keeping only the low unit; any other
                                // category keeps its format and gets no bounds.
                                if (drRange.RangeCategory == (long)ABPDRangeCategoryValues.Absolute)
                                {
                                    bpRange.RangeFormat = (long)ABPDRangeCategoryValues.Operators;
                                    if (!drRange.IsLowUOMNull()) bpRange.LowUOM = drRange.LowUOM;
                                }
                                else if (drRange.RangeCategory == (long)ABPDRangeCategoryValues.Distinct)
                                {
                                    bpRange.RangeFormat = (long)ABPDRangeCategoryValues.DistinctValues;
                                    if (!drRange.IsLowUOMNull()) bpRange.LowUOM = drRange.LowUOM;
                                }
                            }
                        }

                        // Ranges are keyed by RangeNameID and the first one seen wins, so a later
                        // row with the same name is ignored.
                        if (!deTgt.Ranges.ContainsKey(bpRange.RangeNameID))
                            deTgt.Ranges.Add(bpRange.RangeNameID, bpRange);
                    }
                }
            }

            if (deTgt != null)
            {
                // Reading a typed column whose value is null throws StrongTypingException, so the
                // column that matches the element's type must be non-null. Other types, such as
                // UnitLongType, get no value here but are still marked loaded.
                if (deTgt.Type == BatchPlus.Types.TypeValues.LongType)
                {
                    deTgt.SetValue(dr.LongValue);
                }
                else if (deTgt.Type == BatchPlus.Types.TypeValues.StringType)
                {
                    deTgt.Value = dr.StringValue;
                }
                else if (deTgt.Type == BatchPlus.Types.TypeValues.DoubleType)
                {
                    deTgt.SetValue(dr.DoubleValue);
                    // Only double elements carry a unit, which LoadUOMData loads when the row's
                    // UOM column is set.
                    if (!dr.IsUOMNull())
                    {
                        LoadUOMData(deTgt, dop, dr);
                    }
                }
                DataElementIsLoadedValue(deTgt);
            }
        }
        #endregion

        #region Check if any Load req
        /// <summary>
        /// Returns true for rows whose stored value must not be written into the UI elements. For
        /// the blend keys it also records phase details in shared fields that later steps use.
        /// </summary>
        private bool IsSkipLoad(BelneLia.BatchPlus.Types.Key DOPDELocationKey, StepDataSet.OperationGroupFieldDataRow drTemp)
        {
            bool skipLoad = false;
            //11548527
            if (DOPDELocationKey.EncodedKeySegmentType == 200010000503ul ||   // Blendcommon LiqAmount/TotalVolume and its UOM
                DOPDELocationKey.EncodedKeySegmentType == 100010000503ul ||
                DOPDELocationKey.EncodedKeySegmentType == 210010000503ul ||
                DOPDELocationKey.EncodedKeySegmentType == 810010000503ul)
            {

                //for Blend storing isgindex of liquid
                if (drTemp.StringValue == "Solid" && drTemp.SubGroupIndex > iSGIndexLiquidGrid)
                {
                    // The field only grows: it keeps the largest solid subgroup index seen across
                    // calls.
                    iSGIndexLiquidGrid = drTemp.SubGroupIndex;
                }
                else if (drTemp.StringValue == "Liquid")
                {
                    // strPhase is set only to "Liquid" and is never cleared here.
                    strPhase = drTemp.StringValue;
                }
                //for blend eq we dont want to load it from DB
                skipLoad = true;
            }
            else if (DOPDELocationKey.EncodedKeySegmentType == 911570004152ul)
            {//BlendAdvanced SystemBlendComposition
                // These keys are skipped without recording anything.
                skipLoad = true;
            }
            else if (DOPDELocationKey.GroupTypeID == (long)ABPDGroupTypeValues.BlendAdv && DOPDELocationKey.DataElementTypeID == (long)ABPDDataElementTypeValues.PurityRatiobefore)
            {
                skipLoad = true;
            }
            else if (DOPDELocationKey.OperationTypeID == (long)ABPDOperationTypeValues.EquipmentStorage && DOPDELocationKey.GroupTypeID == (long)ABPDGroupTypeValues.FeedStudy)
            {
                // Every FeedStudy row of equipment storage and equipment feed operations is
                // skipped, whatever its data element.
                skipLoad = true;
            }
            else if (DOPDELocationKey.OperationTypeID == (long)ABPDOperationTypeValues.EquipmentFeed && DOPDELocationKey.GroupTypeID == (long)ABPDGroupTypeValues.FeedStudy)
            {//EquipmentFeed storing isgindex of  liquid
                skipLoad = true;
            }
            return skipLoad;
        }
        #endregion

        #region is Manual Transform
        /// <summary>
        /// To check if the key is transformed manually
        /// </summary>
        /// <param name="UIkey">New Key</param>
        /// <returns>True for manually transformable</returns>
        private  bool IsManualTransform(Key UIkey)
        {
            // Three tiers are checked: fixed keys or group and element pairs for any operation,
            // then element ID lists for particular operation types, then MatOrReprocessing for any
            // operation. The first test compares the whole EncodedKey, while the others compare
            // EncodedKeySegmentType or the separate ID properties.
            bool bManualTransform = false;
            if (UIkey.EncodedKey == new Key(TypeValues.StringType, 74, 0, (int)GroupTypes.PanCoatingLowLimits, (int)DataElementAttributes.CMDRecordNumber).EncodedKey //Operation Template In DB OperationType->84 for 84.021289832100999-> 74.021289832100999
                || (UIkey.GroupTypeID == (long)ABPDGroupTypeValues.BlendAdv && UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.SysBldCmpIsPerMassTransform)//12763256
                || UIkey.EncodedKeySegmentType == 880040008852ul //StorageTankEquipment ID
                || UIkey.EncodedKeySegmentType == 880040008862ul //StorageTankEquipment ID
                || UIkey.EncodedKeySegmentType == 771140007991ul //BlendLiqSolidCount
                || UIkey.EncodedKeySegmentType == new Key(TypeValues.UnitLongType, 85, 0, (int)ABPDGroupTypeValues.MediumDestructionOutput, (int)ABPDDataElementTypeValues.MediumDestructionOutPercent).EncodedKeySegmentType //Blend Swap Interval ID & Blend Swap Interval Vol
                || (UIkey.GroupTypeID == (long)ABPDGroupTypeValues.ProcessLimitAdv && UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.BatchSizeIsUnit)//13812640
                )
            {
                bManualTransform = true;
            }
            else
            {
                // For slurry processing and setpoint groups, only the listed element IDs count;
                // other IDs fall through to the later checks.
                if (UIkey.OperationTypeID == (long)ABPDOperationTypeValues.SlurryProcessing || UIkey.OperationTypeID == (long)ABPDOperationTypeValues.SetpointGroup)
                {
                    if (UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.TransferRate || UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.TransferRateUnits
                    || UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.TransferRateExcessUnits || UIkey.DataElementTypeID == 100950
                    || UIkey.DataElementTypeID == 100951 || UIkey.DataElementTypeID == 100780
                    || UIkey.DataElementTypeID == 100908 || UIkey.DataElementTypeID == 100909
                    || UIkey.DataElementTypeID == 100910 || UIkey.DataElementTypeID == 100911
                    || UIkey.DataElementTypeID == 100912 || UIkey.DataElementTypeID == 100899
                    || UIkey.DataElementTypeID == 100900 || UIkey.DataElementTypeID == 100947
                    || UIkey.DataElementTypeID == 100948 || UIkey.DataElementTypeID == 100949
                    || UIkey.DataElementTypeID == 100901 || UIkey.DataElementTypeID == 100902
                    || UIkey.DataElementTypeID == 100903 || UIkey.DataElementTypeID == 100904
                    || UIkey.DataElementTypeID == 100905 || UIkey.DataElementTypeID == 100781)
                    {
                        bManualTransform = true;
                        return bManualTransform;
                    }
                }
                // Equipment cleanout has its own list, which shares the two transfer-rate elements
                // with the list above.
                if (UIkey.OperationTypeID == (long)ABPDOperationTypeValues.EquipmentCleanout)
                {
                    if (UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.TransferRate || UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.TransferRateUnits
                    || UIkey.DataElementTypeID == 100788 || UIkey.DataElementTypeID == 100789
                    || UIkey.DataElementTypeID == 100785 || UIkey.DataElementTypeID == 100989
                    || UIkey.DataElementTypeID == 100990 || UIkey.DataElementTypeID == 100936
                    || UIkey.DataElementTypeID == 100937)
                    {
                        bManualTransform = true;
                        return bManualTransform;
                    }
                }
                // This check applies to every operation type that reached this point.
                if (UIkey.DataElementTypeID == (long)ABPDDataElementTypeValues.MatOrReprocessing) //12729656
                {
                    bManualTransform = true;
                }
            }

            return bManualTransform;
        }
        #endregion

        #region Add Rows to Grid
        /// <summary>
        /// Calls Add addCount times; a zero or negative count does nothing, so callers may pass the
        /// raw difference between the wanted and current row counts.
        /// </summary>
        private void AddRow(DataElement deTarget, int addCount)
        {
            if (deTarget == null) return;
            for (int i = 0; i < addCount; i++)
            {
                deTarget.Add();
            }
        }
        #endregion

        #region DefaultValue Loading

        /// <summary>
        /// Fills a default into one element row unless that row already holds a user or loaded
        /// value. RowIndex is set before that check, so the element is left pointing at nRowIndex
        /// even when no default is written. Unit elements take their default from the step's unit
        /// set (nStepInputUOMSet); other elements use the project's default value map.
        /// </summary>
        private void LoadDataElementDefaultValue(DataOperation dop, DataElement de,
                                                       int nRowIndex, ABPDProjectNamesLocations abpdpnl, DefaultValuesManager dvm)
        {
            if (dop == null || abpdpnl == null || dvm == null || de == null || nRowIndex < 0)
                return;

            de.RowIndex = nRowIndex;

            if (de.IsUserValue || de.IsLoadedValue)
                return;

            DefaultValueMapManager dvmm = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl);
            if (de.Type == TypeValues.UnitLongType)
            {
                // An empty or null default leaves the unit element unchanged.
                string defVal = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, de, abpdpnl);
                if (!string.IsNullOrEmpty(defVal))
                {
                    LoadDataElementDefaultValue(de, defVal);
                }
            }
            else
            {
                DefaultValue defVal = dvmm.GetDefault(de.Key);
                if (defVal != null)
                {
                    // A default entry with no numeric value is ignored entirely, including its
                    // unit text.
                    if (defVal.Value.HasValue)
                    {
                        if (de.Type == TypeValues.DoubleType)
                        {
                            de.SetValue(defVal.Value.Value);
                            if (!string.IsNullOrEmpty(defVal.UOM))
                            {
                                // A double default that carries a unit also sets the associated
                                // unit element, on the same row.
                                DataElement deAss = dop.GetAssociatedUOMElement(de);
                                deAss.RowIndex = de.RowIndex;
                                LoadDataElementDefaultValue(deAss, defVal.UOM);
                            }
                        }
                        else if ((de.Type == TypeValues.LongType))
                        {
                            de.SetValue(defVal.Value.Value);
                        }
                        else
                        {
                            // Elements that are neither double nor long take the default's UOM
                            // text as their value.
                            de.Value = defVal.UOM;
                        }
                        DataElementIsDefaultValue(de);
                    }
                }
            }
        }
        #endregion

        #region Grid Loading
        /// <summary>
        /// Loads one grid cell. The target must be a column element and the row non-negative. The
        /// column grows to hold nRowIndex, defaults go into each associated element at that row,
        /// and then the stored value is written to the target, so a loaded value overrides any
        /// default. Example: row 4 in a column of count 2 gives addCount 3.
        /// </summary>
        private void LoadGridValue(StepDataSet.OperationGroupFieldDataRow dr, DataOperation dop,
                                   DataElement deTarget, int nRowIndex,
                                   ABPDProjectNamesLocations abpdpnl, DefaultValuesManager dvm)
        {
            if (dop == null || dr == null || deTarget == null || !deTarget.IsColumn || nRowIndex < 0) return;

            //Add grid rows
            int addCount = nRowIndex - deTarget.Count + 1;
            AddRow(deTarget, addCount);

            //Load Defaults
            foreach (DataElement deAss in deTarget.AssociatedElements)
            {
                // Defaults go only to the associated elements, not to the target, whose value
                // comes from the row.
                LoadDataElementDefaultValue(dop, deAss, nRowIndex, abpdpnl, dvm);
            }

            //Load Value if not Default
            deTarget.RowIndex = nRowIndex;
            LoadDataElementValue(deTarget, dop, dr);
        }
        #endregion

        #region Load Emission Control Path

        /// <summary>
        /// Handles rows of group type 200117 whose sequence number is at least 200; any other row
        /// returns false so that the caller can try other paths. A subgroup index from the row is
        /// written into the caller's key before the element is looked up.
        /// </summary>
        private bool LoadEmissionControlPath(DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey,
                                             ABPDProjectNamesLocations abpdpnl, DefaultValuesManager dvm)
        {
            if (dop == null || DOPDELocationKey == null || dr == null || dr.IsSequenceNumberNull() || dr.SequenceNumber < 200 || dr.GroupTypeID != 200117) return false;

            if (!dr.IsSubGroupIndexNull())
            {
                DOPDELocationKey.SubgroupIndex = dr.SubGroupIndex;
            }

            DataElement deTgt = transformationManager.GetDataElement(dop, DOPDELocationKey);

            //To qualify grid value check if sequence number is 200

            //Check required for non-grid value
            Key keyEmissionPathTemplate = new Key("string", dop.OperationID, 0, 200117, (long)ABPDDataElementTypeValues.EmissionPathTemplateName);
            // Only a key whose EncodedKey equals this template-name key, built with sequence
            // number 200, is loaded as a single value.
            keyEmissionPathTemplate.SequenceNumber = 200;

            if (DOPDELocationKey.EncodedKey == keyEmissionPathTemplate.EncodedKey)
            {
                LoadDataElementValue(deTgt, dop, dr);
            }
            else
            {
                //grid values for each row
                int gridIndex = dr.SequenceNumber - 200;

                // Every other row is a grid cell whose row is the sequence number minus 200; for
                // example, sequence 203 loads into row 3.
                LoadGridValue(dr, dop, deTgt, gridIndex, abpdpnl, dvm);
            }
            return true;
        }
        #endregion

        #region Load Emission Value

        /// <summary>
        /// Returns true when the row belongs to the emission control group, even if its value is
        /// skipped, and false otherwise. The first qualifying row builds one page per equipment
        /// group and loads shared equipment-level values for MACT model pages. Each row is then
        /// routed to its page and row and loaded unless the element is already loaded.
        /// </summary>
        private bool LoadEmissionValue(DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, int nPageIndex,
                                        DefaultValuesManager dvm, ABPDProjectNamesLocations abpdpnl)
        {


            #region Make sure that the control path is set
            // The transformation manager must know the operation and this manager before any
            // GetDataElement call below.
            transformationManager.DOP = dop;
            transformationManager.DBR = this; ;
            bool bEmissionModelPath = true;
            DataElement deTgt = null;
            if (dr.GroupTypeID != (long)ABPDGroupTypeValues.EmissionControl)
            {
                bEmissionModelPath = false;
                return bEmissionModelPath;
            }
            // Page setup runs once, on the first emission row that is not the template name, and
            // is skipped once bEmissionPageAdded is set.
            if (!bEmissionPageAdded && dr.FieldTypeID != (long)ABPDDataElementTypeValues.EmissionPathTemplateName)
            {
                //Set Equipment ID & Model Type ID Values for each page
                Key KeyEquipmentID = new Key(TypeValues.LongType, dop.OperationID, 0, (long)ABPDGroupTypeValues.EmissionControl, (long)ABPDDataElementTypeValues.EmissionObjID);

                Key KeyEmissionModelType = new Key(TypeValues.LongType, dop.OperationID, 0, (long)ABPDGroupTypeValues.EmissionControl, (long)ABPDDataElementTypeValues.EmissionModelID);


                DataElement deEquipID = transformationManager.GetDataElement(dop, KeyEquipmentID);
                DataElement deEmissionModelID = transformationManager.GetDataElement(dop, KeyEmissionModelType); ;

                // These rows hold equipment-level values shared by all pages; they are loaded
                // further below for MACT models only.
                string strExpressionEquipmentData = "OperationID= " + dop.OperationsInstanceID + " AND OperationTypeID=" + dop.OperationID
                 + "AND GroupTypeID= " + (long)ABPDGroupTypeValues.EmissionControl
                 + "AND GroupIndex= " + (long)ABPDGroupIndexValues.EmissionControlEquipmentIndex;


                string strExpressionEquipmentData1 = "OperationID= " + dop.OperationsInstanceID
                    + "AND GroupTypeID= " + (long)ABPDGroupTypeValues.EmissionControl
                    + "AND FieldTypeID=" + (long)ABPDDataElementTypeValues.EmissionObjID;


                //Get Rows from OperationGroupFieldData Data table which is  for Equipment Choices
                StepDataSet.OperationGroupFieldDataRow[] drColletEquipmentChoices = (StepDataSet.OperationGroupFieldDataRow[])ds.OperationGroupFieldData.Select(strExpressionEquipmentData);

                // Equipment ID rows are sorted by LongValue, so pages follow ascending equipment
                // ID. Example: groups holding IDs 40, 12 and 25 become pages 0, 1 and 2 for IDs
                // 12, 25 and 40.
                StepDataSet.OperationGroupFieldDataRow[] drEquipChoices = (StepDataSet.OperationGroupFieldDataRow[])ds.OperationGroupFieldData.Select(strExpressionEquipmentData1, "LongValue");

                SortedDictionary<int, long> sdEquipmentChoices = new SortedDictionary<int, long>();
                //Sorted groupid based on the order of the choices in the database according to the distinct group ids

                int index = 0;
                foreach (StepDataSet.OperationGroupFieldDataRow drEquip in drEquipChoices)
                {
                    // The running index becomes the page number of the group.
                    sdEquipmentChoices.Add(index, drEquip.GroupID);
                    index++;
                }

                foreach (KeyValuePair<int, long> kvp in sdEquipmentChoices)
                {
                    EmissionObject eo = new EmissionObject();
                    long lgroupid = kvp.Value;

                    foreach (StepDataSet.OperationGroupFieldDataRow drColletEquip in getDBEmissionDataRows(ds.OperationGroupFieldData, lgroupid))
                    {
                        switch (drColletEquip.FieldTypeID)
                        {
                            case (int)ABPDDataElementTypeValues.EmissionObjID:
                                eo.EquipmentID = drColletEquip.LongValue;
                                eo.nPageIndex = kvp.Key;
                                // A new page is appended before its row is added, so each
                                // equipment gets its own page and row.
                                deEquipID.PageAppend();
                                deEquipID.Add();
                                deEquipID.RowIndex = kvp.Key;
                                break;
                            case (int)ABPDDataElementTypeValues.EmissionModelID:
                                eo.ModelTypeID = drColletEquip.LongValue;
                                deEmissionModelID.Add();
                                deEmissionModelID.RowIndex = kvp.Key;
                                break;

                        }
                    }
                    // The group-to-page entry lets later rows find their page from their GroupID.
                    sdEmissionGroupPageIndex.Add(lgroupid, eo);
                    //Initializing each managed Data Elements for each paged
                    deEquipID.PageManager.PageIndex = kvp.Key;
                    InitiallizeManagedDataElements(deEquipID, dop, dvm, abpdpnl);
                }
                bEmissionPageAdded = true;

                //I have done it just once which will be applicable for all the pages
                if (lstMACTModels == null)
                {
                    // The model and gamma or Henry lists are built once and kept in fields for
                    // later calls.
                    lstMACTModels = new List<long>();
                    lstMACTModels.Add((long)ABPDModelTypeValues.FixRoof);
                    lstMACTModels.Add((long)ABPDModelTypeValues.DryCoolingTower);
                    lstMACTModels.Add((long)ABPDModelTypeValues.EquilibriumMEASE);
                    lstMACTModels.Add((long)ABPDModelTypeValues.Fugitives);
                    lstMACTModels.Add((long)ABPDModelTypeValues.WetCoolingTower);
                    lstMACTModels.Add((long)ABPDModelTypeValues.HCl);
                    lstMACTModels.Add((long)ABPDModelTypeValues.MEAUDAConsolidated);
                    lstMACTModels.Add((long)ABPDModelTypeValues.MEASandH2S);
                    lstMACTModels.Add((long)ABPDModelTypeValues.FracVolTray);
                    lstMACTModels.Add((long)ABPDModelTypeValues.VolTray);
                    lstMACTModels.Add((long)ABPDModelTypeValues.LiquidLiquidSeparator);
                    lstMACTModels.Add((long)ABPDModelTypeValues.MultiCompFlowMix);
                }


                // 13434892
                if (lstGammaHenryRelated == null)
                {
                    lstGammaHenryRelated = new List<long>();
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.HenryConstantSource);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.GammaDevice);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.GammaCondenser);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.OVHdGamma1);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.RunTimeOVHXGammaTowerT3);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.GammaScrubber);
                    lstGammaHenryRelated.Add((long)ABPDDataElementTypeValues.GammaTowerDecanter);
                }


                //Get Rows from OperationGroupFieldData Data table
                if (drColletEquipmentChoices.Length > 0)
                {
                    //Set Values for each page index for between value default values
                    foreach (StepDataSet.OperationGroupFieldDataRow dr1 in drColletEquipmentChoices)
                    {
                        // Each shared equipment row is loaded once into every page whose model is
                        // in the MACT list; pages with other models get none of these values.
                        foreach (KeyValuePair<long, EmissionObject> kvp in sdEmissionGroupPageIndex)
                        {
                            EmissionObject eo = kvp.Value;
                            if (lstMACTModels.Contains(eo.ModelTypeID))
                            {
                                // A fresh key per row stops ConstructKeyFromDB from keeping
                                // indexes from an earlier row.
                                Key DOPDECharLocationKey = new Key();
                                ConstructKeyFromDB(dr1, DOPDECharLocationKey);
                                //To get between default values removing sub group index
                                Key DOPDEPageLocationKey = new Key(DOPDECharLocationKey.Type, DOPDECharLocationKey.OperationTypeID, 0,
                                                                         DOPDECharLocationKey.GroupTypeID,
                                                                         DOPDECharLocationKey.DataElementTypeID);
                                //Get Target element in Page & Row manager
                                DataElement deTgt1 = transformationManager.GetDataElement(dop, DOPDEPageLocationKey);
                                // Subgroup indexes are treated as 1-based here: subgroup 3 loads
                                // into row 2, and non-column elements always use row 0.
                                deTgt1.PageManager.PageIndex = eo.nPageIndex;
                                if (!deTgt1.IsColumn) deTgt1.RowIndex = 0;
                                else deTgt1.RowIndex = dr1.SubGroupIndex - 1;
                                LoadDataElementValue(deTgt1, dop, dr1);
                            }
                        }
                    }
                    // Set only when shared rows were found; it causes later gamma and Henry rows
                    // to be skipped so that they don't overwrite the values loaded above.
                    bEmissionOperationGlobalExists = true;
                }
            }
            //If Database Value
            if (!dr.IsGroupIndexNull() && dr.GroupIndex == (long)ABPDGroupIndexValues.EmissionControlLimit) return bEmissionModelPath;

            // Rows at the emission control limit index have already returned true without loading;
            // every other emission row reaches this lookup.
            if (deTgt == null)
            {
                deTgt = transformationManager.GetDataElement(dop, DOPDELocationKey);
            }

            // Paged elements other than the page controller are placed on the row's page, and on
            // row SubGroupIndex minus 1 when they are columns.
            if (deTgt.IsPaged && !deTgt.IsPageController)
            {
                //Remove sub group index & load value for every page using default value
                //For page cotroller do nothing do the above for pagecontroller &  other DataElements except Gamma & Henry Group in 13434892
                if (lstGammaHenryRelated.Contains(deTgt.DataElementID) && bEmissionOperationGlobalExists)
                {
                    // Returning true marks the row as handled while leaving the shared value on
                    // its page.
                    return bEmissionModelPath;
                }

                if ((sdEmissionGroupPageIndex.Count() > 0))
                {
                    // The row's GroupID picks its page from the mapping built during page setup.
                    deTgt.PageManager.PageIndex = sdEmissionGroupPageIndex[dr.GroupID].nPageIndex;
                }
                if (!deTgt.IsColumn) deTgt.RowIndex = 0;
                else if (!dr.IsSubGroupIndexNull()) deTgt.RowIndex = dr.SubGroupIndex - 1;

            }
            else if (sdEmissionGroupPageIndex.Count() > 0)
            {
                // Unpaged elements and the page controller use the page number as the row, so such
                // a column holds one row per equipment page.
                deTgt.RowIndex = sdEmissionGroupPageIndex[dr.GroupID].nPageIndex;
            }


            //Load Value if not Default
            if (!deTgt.IsLoadedValue)
            {
                // Already-loaded elements are not overwritten, so values set during page setup
                // take precedence.
                LoadDataElementValue(deTgt, dop, dr);
            }
            return bEmissionModelPath;
            #endregion
        }

        #endregion

        #region MultipleTransfer Scenario ISSUE WITH LazyLOading
        /// <summary>
        /// Loads a multiple-transfer row from the duration-info or advanced group into a grid row
        /// taken from its group index. Rows of other operations or groups, and rows without a group
        /// index, are left to other paths.
        /// </summary>
        private void LoadMultipleTransferValue(DefaultValuesManager dvm, DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, ABPDProjectNamesLocations abpdnl)
        {
            DataElement deTgt = null;
            int rowIndex = 0;
            if (dr.OperationTypeID == (long)ABPDOperationTypeValues.MultipleTransfer)
            {

                // A row without a group index is a single-valued element (saved with no index); the
                // general path loads it.
                if ((dr.GroupTypeID == ((long)ABPDGroupTypeValues.MultTransferDurInfo) ||
                    dr.GroupTypeID == ((long)ABPDGroupTypeValues.MultipleTransferAdv)) && !dr.IsGroupIndexNull())
                {
                    // The row is the offset from the duration-info base index; for example, a
                    // group index two above that base loads into row 2.
                    rowIndex = dr.GroupIndex - (int)ABPDGroupIndexValues.MultipleTransferDurInfo;
                    // Ipdent says MultipleTransferAdv group is only for groupIndex 300026


                    // now in case of the DE in these groups the groupIndicesUsed are very specific-either 0(for single valued DE's) or 300026 for multipleTransfer
                    // @Page:17 of ipdent; So we have to always overwrite the group index to 0 and pad the rows.
                    // else while loading the groupindex is used which is 300026.
                    DOPDELocationKey.GroupIndex = 0;


                    // The caller's key keeps GroupIndex 0 after this call, since the key object
                    // itself was changed.
                    deTgt = transformationManager.GetDataElement(dop, DOPDELocationKey);
                    //Target Row Index
                    deTgt.RowIndex = rowIndex;
                    // Only one row is added, which is enough when rows arrive in order, each index
                    // equal to the current count.
                    if (deTgt.RowIndex >= deTgt.Count)
                    {
                        deTgt.Add();
                        foreach (DataElement deAss in deTgt.AssociatedElements)
                        {
                            deAss.RowIndex = deTgt.RowIndex;
                            if (deAss.Type != TypeValues.UnitLongType)
                            {
                                if (string.IsNullOrEmpty(deAss.Value))
                                {
                                    LoadDefalutValue(deAss, abpdnl);
                                    // An element still without a value after defaults gets an
                                    // empty string rather than null.
                                    if (string.IsNullOrEmpty(deAss.Value))
                                        deAss.Value = string.Empty;
                                }
                            }
                            else
                            {
                                // Unit elements take a default only when they carry associated
                                // data; a null default is skipped, but an empty one is passed on.
                                if (!string.IsNullOrEmpty(deAss.AssociatedData))
                                {
                                    string defValue=dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, deAss, abpdnl);
                                    if (defValue != null)
                                    {
                                        LoadDataElementDefaultValue(deAss, defValue);
                                    }
                                }
                            }
                        }

                    }
                    // The stored value is written after the defaults, so it replaces any default
                    // in this row of the target.
                    LoadDataElementValue(deTgt, dop, dr);
                }


            }

        }

        #endregion
    }
        #endregion
}
