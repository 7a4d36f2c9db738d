/*
 * Turns the rows of a filled DataTable into the recipe structs. ConvertToRecipeData maps each row
 * to a RecipeData, using column names chosen by the caller. GetOperationGroupTextData takes only
 * the first row. GetRangeRecipeData builds a dictionary keyed by range specification type. A null
 * cell leaves the matching field at its default, and non-null cells are cast directly, so column
 * types must match the casts.
 */
using System.Data;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.DataAccessLayer.Language
{
    public class RecipeDataConvertor
    {

        /// <summary>
        /// Fills only the field id, head, tail and sort order; nFieldID is 0 when the field column
        /// is null. A table with no rows gives an empty list, never null.
        /// </summary>
        public static List<RecipeData> ConvertToRecipeData(string headName, string fieldName, string tailName, string sortOrderName, DataTable table)
        {

            List<RecipeData> RData = new List<RecipeData>();
            foreach (DataRow drRow in table.Rows)
            {
                RecipeData rd = new RecipeData();
                rd.nFieldID = 0;
                if (!drRow.IsNull(fieldName)) rd.nFieldID = (int)drRow[fieldName];

                if (!drRow.IsNull(headName)) rd.strHead = (string)drRow[headName];

                if (!drRow.IsNull(tailName)) rd.strTail = (string)drRow[tailName];

                if (!drRow.IsNull(sortOrderName)) rd.nSortOrder = (short?)drRow[sortOrderName];

                RData.Add(rd);
            }
            return RData;
        }

        /// <summary>
        /// Returns null for an empty table; otherwise returns the values of the first row, and the
        /// break skips every later row.
        /// </summary>
        public static OperationGroupText? GetOperationGroupTextData(DataTable table)
        {
            OperationGroupText? ogt = null;

            foreach (DataRow drRow in table.Rows)
            {
                OperationGroupText tempGT = new OperationGroupText();
                if (!drRow.IsNull(ConstLangDb.OperationGroupTextTable.HEAD_FIELD)) tempGT.strHead = (string)drRow[ConstLangDb.OperationGroupTextTable.HEAD_FIELD];
                if (!drRow.IsNull(ConstLangDb.OperationGroupTextTable.TAIL_FIELD)) tempGT.strTail = (string)drRow[ConstLangDb.OperationGroupTextTable.TAIL_FIELD];
                if (!drRow.IsNull(ConstLangDb.OperationGroupTextTable.SEPARATOR_FIELD)) tempGT.strSeparator = (string)drRow[ConstLangDb.OperationGroupTextTable.SEPARATOR_FIELD];
                if (!drRow.IsNull(ConstLangDb.OperationGroupTextTable.LASTSEPARATOR_FIELD)) tempGT.strLastSeparator = (string)drRow[ConstLangDb.OperationGroupTextTable.LASTSEPARATOR_FIELD];
                ogt = tempGT;
                break;
            }
            return ogt;
        }

        public static void GetRangeRecipeData(DataTable table, out SortedDictionary<long, RangeRecipeData> dictionary)
        {

            dictionary = new SortedDictionary<long, RangeRecipeData>();

            string strHead = ConstLangDb.RangeRecipeTable.RANGEHEAD_FIELD;
            string strMid = ConstLangDb.RangeRecipeTable.RANGEMID_FIELD;
            string strTail = ConstLangDb.RangeRecipeTable.RANGETAIL_FIELD;

            foreach (DataRow drRow in table.Rows)
            {

                //RangeSpecificationType is the primary key and cannot be null, key cannot be zero
                int key = (int)drRow[ConstLangDb.RangeRecipeTable.RANGESPTYPE_FIELD];

                RangeRecipeData rrData = new RangeRecipeData();
                if (!drRow.IsNull(strHead)) rrData.rangeHead = (string)drRow[strHead];

                if (!drRow.IsNull(strMid)) rrData.rangeMid = (string)drRow[strMid];

                if (!drRow.IsNull(strTail)) rrData.rangeTail = (string)drRow[strTail];

                // Add throws on a repeated key; the int key is widened to long for the dictionary.
                dictionary.Add(key, rrData);
            }

        }

    }
}
