/*
 * Helpers that check a stored name against a data element's rows, clear the processed and
 * user-entered flags across an operation, and fill default values for elements tied to a grid row.
 * GetLayerNameNotInGrid reads the shared ds.OperationGroupFieldData table. ResetDOP walks every
 * group of a DataOperation, and LoadDefaultValueForGridRow pulls defaults from a
 * DefaultValuesManager. The loops reach each value by moving RowIndex and, for paged elements,
 * PageManager.PageIndex, so these cursors are left at the last position visited.
 */
using System;
using System.Data;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ErrorReporter;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Implements database IO specific to Operations database
    /// </summary>
    public partial class OperationsDataManager : DatabaseResponder
    {
        /// <summary>
        /// A helper function return the Name whose data type is Grid, and datavalue is not null.
        /// Input parameters:
        ///     part 1) DataElement which data operation is GroupName
        ///     part 2) DataOperation.
        /// Return value:
        ///     part 1) Return null, if there are no all GroupNames which don't have Grid GroupName. - Passed.
        ///     part 2) Return GroupName if there is a GroupName which doesn't have grid GroupName.
        /// </summary>
        /// <param name="deLayerName"></param>
        /// <param name="dop"></param>
        /// <returns></returns>
        private string GetLayerNameNotInGrid(DataElement deLayerName, DataOperation dop)
        {
            // Returns null when no row holds a name, or when the stored name is found among
            // deLayerName's rows; otherwise returns the stored name that matched no row.
            string str = null;
            string strAllNamewithoutGrid = null;
            bool flg = false;

            // Selects the rows for this operation instance that have fixed group and field type
            // IDs, and only the first match is used below.
            string filterCmd = "OperationID= " + dop.OperationsInstanceID + "AND GroupTypeID= " + 200155 + "AND FieldTypeID=" + 100099;
            StepDataSet.OperationGroupFieldDataRow[] result_row = (StepDataSet.OperationGroupFieldDataRow[])ds.OperationGroupFieldData.Select(filterCmd);
            if (result_row.Length != 0)
            {
                if (!result_row[0].IsStringValueNull())
                {
                    strAllNamewithoutGrid = result_row[0].StringValue;
                    // Moving RowIndex is how each row's Value gets read, so on return deLayerName
                    // points at the matching row, or at its last row when nothing matched.
                    for (int i = 0; i < deLayerName.Count; i++)
                    {
                        deLayerName.RowIndex = i;
                        if (deLayerName.Value == strAllNamewithoutGrid)
                        {
                            flg = true;
                            break;
                        }
                    }
                }
            }
            if (!flg)
            {
                str = strAllNamewithoutGrid;
            }
            return str;
        }

        /// <summary>
        /// Marks every value of every element in the operation as unprocessed and turns
        /// user-entered values into loaded ones, so a later pass treats them as loaded data.
        /// Elements come in three shapes, and each shape needs its own cursor walk.
        /// </summary>
        private void ResetDOP(DataOperation dop)
        {
            foreach (UInt64 ulGroup in dop.DataGroupsConciseKeysList)
            {
                Key key = new Key(ulGroup);
                foreach (DataElement de in dop.GetDataElementsByGroup(key.GroupTypeID, key.GroupIndex, true, true))
                {
                    // Single-valued elements hold one value, so no row cursor is moved.
                    if (!de.IsColumn && !de.IsPaged && !de.IsPageController)
                    {
                        de.IsProcessed = false;
                        if (de.IsUserValue)
                        {
                            de.IsUserValue = false;
                            de.IsLoadedValue = true;
                        }
                        continue;
                    }
                    // Because && binds tighter than ||, this branch takes non-paged columns and
                    // any page controller, and walks each of them row by row up to Count.
                    if (de.IsColumn && !de.IsPaged || de.IsPageController)
                    {
                        for (int i = 0; i < de.Count; i++)
                        {
                            de.RowIndex = i;
                            de.IsProcessed = false;
                            if (de.IsUserValue)
                            {
                                de.IsUserValue = false;
                                de.IsLoadedValue = true;
                            }
                        }
                        continue;
                    }
                    // Only paged elements that are not page controllers reach this loop. It visits
                    // every slot of every page, so PageCount 2 and PageSize 3 touch six rows.
                    for (int i = 0; i < de.PageManager.PageCount; i++)
                    {
                        for (int j = 0; j < de.PageManager.PageSize; j++)
                        {
                            de.PageManager.PageIndex = i;
                            de.RowIndex = j;
                            de.IsProcessed = false;
                            if (de.IsUserValue)
                            {
                                de.IsUserValue = false;
                                de.IsLoadedValue = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each associated element a default value for the source's current row, so the
        /// source's RowIndex must be set before the call.
        /// </summary>
        private void LoadDefaultValueForGridRow(DataElement deSource, DataOperation dop, DefaultValuesManager dvm, ABPDProjectNamesLocations abpdpnl)
        {
            foreach (DataElement destEle in deSource.AssociatedElements)
            {
                destEle.RowIndex = deSource.RowIndex;
                // Unit-of-measure elements get a default only when they carry associated data, and
                // an empty string returned for them is still loaded because only null is rejected.
                // Other elements skip both null and empty defaults.
                if (destEle.Type == TypeValues.UOM)
                {
                    if (!string.IsNullOrEmpty(destEle.AssociatedData))
                    {
                        string strDefaultUOM = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, destEle, abpdpnl);
                        if (strDefaultUOM != null)
                        {
                            LoadDataElementDefaultValue(destEle, strDefaultUOM);
                        }
                    }
                }
                else
                {
                    string strDefaultValue = dvm.GetDefaultValue(destEle, dop, abpdpnl);
                    if (!string.IsNullOrEmpty(strDefaultValue))
                    {
                        LoadDataElementDefaultValue(destEle, strDefaultValue);
                    }
                }
            }
        }
    }
}
