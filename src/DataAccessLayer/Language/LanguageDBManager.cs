/*
 * Reads recipe text fragments from the language database over OLE DB and keeps them in in-memory
 * caches. Each public getter looks in its own cache first. On a miss, a private fetch clears the
 * shared dataTable and runs a stored query or SELECT into it; an update step then converts those
 * rows with RecipeDataConvertor and stores the result under a key from CalculateCacheKey. A single
 * instance from GetLanguageDBManagerSingleton owns the connection, command, adapter and that one
 * table, so DatabasePath must be set before any lookup and calls must not overlap. Changing
 * DatabasePath empties every cache.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelneLia.BatchPlus.DataAccessLayer.Language
{

    public class LanguageDBManager
    {

        /// <summary>
        /// Created lazily by GetLanguageDBManagerSingleton; null until that method is first called.
        /// </summary>
        private static LanguageDBManager manager = null;

        private string databasePath = string.Empty;
        /// <summary>
        /// Scratch table shared by every fetch. Each fill clears it first, and its rows are read
        /// back right after the fill, before another fetch can overwrite them.
        /// </summary>
        private DataTable dataTable;
        /// <summary>
        /// Keyed by CalculateCacheKey(group type, version). When a query returns no rows a null
        /// array is stored, so that empty result is also served from the cache without asking the
        /// database again.
        /// </summary>
        private SortedDictionary<long, RecipeData[]> cacheGroup;
        /// <summary>
        /// Keyed by the four-part key built from operation type, group type, group index and
        /// version. A null value means the query found no rows, as in cacheGroup.
        /// </summary>
        private SortedDictionary<long, RecipeData[]> cacheOperationGroup;
        /// <summary>
        /// Keyed by the three-part key with version 0. A null entry records that no text row
        /// exists.
        /// </summary>
        private SortedDictionary<long, OperationGroupText?> cacheOpText;
        /// <summary>
        /// Filled all at once on the first GetSpecialRecipeString call made while it is empty.
        /// </summary>
        private SortedDictionary<int, string> cacheSpecialString;
        /// <summary>
        /// Not created in the constructor: null means the range table has not been loaded yet, and
        /// GetRangeData checks for this before it loads.
        /// </summary>
        private SortedDictionary<long, RangeRecipeData> cacheRangeData;

        /// <summary>
        /// Opened and closed around each fetch, so it is open only while a fill runs.
        /// </summary>
        private OleDbConnection connection = new OleDbConnection();
        private OleDbCommand cmd;
        private OleDbDataAdapter adapter;


        /// <summary>
        /// Private, so the only instance comes from GetLanguageDBManagerSingleton. The adapter is
        /// bound to cmd here, so the text and parameters later set on cmd decide what each Fill
        /// runs.
        /// </summary>
        private LanguageDBManager()
        {
            dataTable = new DataTable("TempTable");

            cacheGroup = new SortedDictionary<long, RecipeData[]>();
            cacheOperationGroup = new SortedDictionary<long, RecipeData[]>();
            cacheOpText = new SortedDictionary<long, OperationGroupText?>();
            cacheSpecialString = new SortedDictionary<int, string>();

            cmd = new OleDbCommand();
            adapter = new OleDbDataAdapter(cmd);

        }

        public string DatabasePath
        {
            get
            {
                return databasePath;
            }
            set
            {
                // Only a different path resets state; assigning the path already in use keeps
                // every cache.
                if (!databasePath.Equals(value))
                {
                    dataTable.Clear();
                    cacheOperationGroup.Clear();
                    cacheOpText.Clear();
                    cacheGroup.Clear();
                    cacheSpecialString.Clear();
                    if (cacheRangeData != null)
                    {
                        // Returning to null makes the next GetRangeData reload the range table
                        // from the new database.
                        cacheRangeData = null;
                    }
                    databasePath = value;
                    // No other member sets the connection string, so it always follows the most
                    // recently assigned path.
                    connection.ConnectionString = BelneLia.BatchPlus.Operations.Configuration.SQLCommandAdapter.GenerateReadOnlyConnectionString(databasePath);
                }
            }
        }


        public static LanguageDBManager GetLanguageDBManagerSingleton()
        {
            if (manager == null)
            {
                manager = new LanguageDBManager();
            }
            return manager;
        }

        /// <summary>
        /// Cache first. On a miss, UpdateCacheOperationGroupRecipe queries the database, stores the
        /// result and sets rdArray, which is null when the query found no rows.
        /// </summary>
        public void GetOperationGroupRecipe(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, int nVersion, out RecipeData[] rdArray)
        {
            if (!GetRecipeDataList(nOperationTypeID, nGroupTypeID, nGroupIndex, nVersion, out rdArray))
            {
                UpdateCacheOperationGroupRecipe(nOperationTypeID, nGroupTypeID, nGroupIndex, nVersion, out rdArray);
            }
        }

        /// <summary>
        /// Same cache-first pattern as the operation lookup, but the key holds only the group type
        /// and the version.
        /// </summary>
        public void GetGenericGroupRecipe(int nGroupTypeID, int nVersion, out RecipeData[] rdArray)
        {
            rdArray = null;
            if (!GetRecipeDataList(nGroupTypeID, nVersion, out rdArray))
            {
                UpdateCacheGenericGroupRecipe(nGroupTypeID, nVersion, out rdArray);
            }
        }

        /// <summary>
        /// opText comes back null when the query has no rows. That null is cached too, so the
        /// database is asked only once for each key.
        /// </summary>
        public void GetOperationGroupText(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, out OperationGroupText? opText)
        {
            opText = null;
            if (!GetOperationGroupTextData(nOperationTypeID, nGroupTypeID, nGroupIndex, out opText))
            {
                UpdateCacheOperationGroupText(nOperationTypeID, nGroupTypeID, nGroupIndex, out opText);
            }
        }

        public string GetSpecialRecipeString(int nStringTypeID)
        {
            string strSpecialString = string.Empty;
            // An empty cache triggers a reload. If the table itself has no rows, the cache stays
            // empty and every call queries the database again.
            if (cacheSpecialString.Count == 0)
            {
                FillSpecialStringTable();
                foreach (DataRow drRow in dataTable.Rows)
                {
                    // The direct casts require StringTypeID to be a 32-bit integer and
                    // RecipeString to be non-null. A repeated StringTypeID makes Add throw.
                    int tempID = (int)drRow["StringTypeID"];
                    string tempString = (string)drRow["RecipeString"];
                    cacheSpecialString.Add(tempID, tempString);
                }
            }
            // An unknown ID returns string.Empty, not null.
            if (cacheSpecialString.ContainsKey(nStringTypeID))
            {
                strSpecialString = cacheSpecialString[nStringTypeID];
            }
            return strSpecialString;
        }

        public RangeRecipeData? GetRangeData(long nRangeSpecificationType)
        {
            RangeRecipeData? rrData = null;
            // Loaded only once: the converter always assigns a new dictionary, even for an empty
            // table, so cacheRangeData stays non-null until DatabasePath changes.
            if (cacheRangeData == null)
            {
                FillRangeTable();
                RecipeDataConvertor.GetRangeRecipeData(dataTable, out cacheRangeData);
            }
            // The long argument is compared with keys that were widened from int, so a value
            // outside the int range never matches and the method returns null.
            if (cacheRangeData.ContainsKey(nRangeSpecificationType))
            {
                rrData = cacheRangeData[nRangeSpecificationType];
            }
            return rrData;
        }

        /// <summary>
        /// Packs the lookup values into one decimal number: the version in the units, the group
        /// index offset times 100, the group type offset times 10000 and the operation type times
        /// 10000000. A group index counts only above 299999 and a group type only above 199999;
        /// lower values add 0. Example: operation 3, group type 200002, index 300001 and version 5
        /// give 5 + 100*2 + 10000*3 + 10000000*3 = 30030205. The bands stay apart while the version
        /// is below 100, the index offset below 100 and the type offset below 1000.
        /// </summary>
        private long CalculateCacheKey(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, int nVersion)
        {

            int groupIndexPart = 0;
            if (nGroupIndex > 299999)
            {
                groupIndexPart = nGroupIndex - 299999;
            }

            int groupTypePart = 0;
            if (nGroupTypeID > 199999)
            {
                groupTypePart = nGroupTypeID - 199999;
            }

            return nVersion + 100 * groupIndexPart + 10000 * groupTypePart + 10000000 * nOperationTypeID;
        }

        /// <summary>
        /// Generic group key: operation type and group index are fixed at 0, so only the version
        /// and the group type offset count. These keys are stored in cacheGroup, apart from the
        /// four-part keys.
        /// </summary>
        private long CalculateCacheKey(int nGroupTypeID, int nVersion)
        {
            return CalculateCacheKey(0, nGroupTypeID, 0, nVersion);
        }

        /// <summary>
        /// Key for operation group text, with the version fixed at 0; used only with cacheOpText.
        /// </summary>
        private long CalculateCacheKey(int nOperationTypeID, int nGroupTypeID, int nGroupIndex)
        {
            return CalculateCacheKey(nOperationTypeID, nGroupTypeID, nGroupIndex, 0);

        }

        /// <summary>
        /// Returns true whenever the key is cached, even if the cached array is null.
        /// </summary>
        private bool GetRecipeDataList(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, int nVersion, out RecipeData[] rdArray)
        {
            bool dataReturned = false;
            rdArray = null;

            long cacheKey = CalculateCacheKey(nOperationTypeID, nGroupTypeID, nGroupIndex, nVersion);
            if (cacheOperationGroup.ContainsKey(cacheKey))
            {
                rdArray = cacheOperationGroup[cacheKey];
                dataReturned = true;
            }
            return dataReturned;
        }

        private bool GetRecipeDataList(int nGroupTypeID, int nVersion, out RecipeData[] rdArray)
        {
            bool dataReturned = false;
            rdArray = null;

            long cacheKey = CalculateCacheKey(nGroupTypeID, nVersion);
            if (cacheGroup.ContainsKey(cacheKey))
            {
                rdArray = cacheGroup[cacheKey];
                dataReturned = true;
            }
            return dataReturned;
        }

        private bool GetOperationGroupTextData(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, out OperationGroupText? opText)
        {
            bool dataReturned = false;
            opText = null;

            long cacheKey = CalculateCacheKey(nOperationTypeID, nGroupTypeID, nGroupIndex);

            if (cacheOpText.ContainsKey(cacheKey))
            {
                opText = cacheOpText[cacheKey];
                dataReturned = true;
            }

            return dataReturned;
        }

        /// <summary>
        /// Runs the stored query QryGroupFieldRecipe with the group type, a fixed field type of -1
        /// and the version. The rows land in dataTable for UpdateCacheGenericGroupRecipe to read.
        /// </summary>
        private void GetGenericGroupRecipeFromDB(int nGroupTypeID, int nVersion)
        {
            try
            {
                dataTable.Clear();
                connection.Open();

                cmd.Connection = connection;
                cmd.CommandText = "QryGroupFieldRecipe";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("pGroupTypeID", nGroupTypeID);
                cmd.Parameters.AddWithValue("pFieldTypeID", -1);
                cmd.Parameters.AddWithValue("pVersion", nVersion);
                adapter.Fill(dataTable);

            }
            catch (OleDbException oleDbError)
            {
                // Database errors are reported, not thrown. The caller carries on with whatever
                // rows dataTable holds after the failure and caches that result.
                string strErrorMsg = oleDbError.Message + "\n" + oleDbError.StackTrace;
                ErrorReporter.ErrorReporter.ReportError(ErrorReporter.ErrorReporter.eResourceIDString.Database, ErrorReporter.ErrorLevel.Severe, strErrorMsg, false, false, true);
            }
            finally
            {
                // Close runs on both success and failure, so the next fetch can open the
                // connection again.
                connection.Close();
            }
        }

        /// <summary>
        /// The fetch must run before the conversion because both use dataTable. The column names
        /// come from GroupRecipeTable.
        /// </summary>
        private void UpdateCacheGenericGroupRecipe(int nGroupTypeID, int nVersion, out RecipeData[] rdArray)
        {
            string strHeadName = ConstLangDb.GroupRecipeTable.HEAD_FIELD;
            string strTailName = ConstLangDb.GroupRecipeTable.TAIL_FIELD;
            string strFieldIDName = ConstLangDb.GroupRecipeTable.FIELDTYPEID_FIELD;
            string strSortOederName = ConstLangDb.GroupRecipeTable.SORTORDER_FIELD;

            rdArray = null;
            GetGenericGroupRecipeFromDB(nGroupTypeID, nVersion);

            List<RecipeData> rdList = RecipeDataConvertor.ConvertToRecipeData(strHeadName, strFieldIDName, strTailName, strSortOederName, dataTable);

            // RecipeData is a struct, so each element is copied out, stamped with its source query
            // and lookup values, and written back; without the write-back the changes would be
            // lost. Operation type and group index stay null for generic recipes.
            for (int nIndex = 0; nIndex < rdList.Count; nIndex++)
            {
                RecipeData rd = rdList[nIndex];
                rd.strTableSource = "QryGroupFieldRecipe";
                rd.nOperationTypeID = null;
                rd.nGroupTypeID = nGroupTypeID;
                rd.nGroupIndex = null;
                rd.nVersion = nVersion;
                rdList[nIndex] = rd;
            }

            long cacheKey = CalculateCacheKey(nGroupTypeID, nVersion);

            // An empty result leaves rdArray null, and that null is cached under the key.
            if (rdList.Count > 0) rdArray = rdList.ToArray();
            cacheGroup[cacheKey] = rdArray;
        }

        private void GetOperationGroupRecipeFromDB(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, int nVersion)
        {
            try
            {
                dataTable.Clear();
                connection.Open();

                cmd.Connection = connection;
                cmd.CommandText = "QryOperationGroupFieldRecipe";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Clear();
                // The OLE DB provider binds parameters by position, so the order of the
                // AddWithValue calls must match the stored query's parameter order. Here the
                // version comes before the field type, the reverse of QryGroupFieldRecipe.
                cmd.Parameters.AddWithValue("pOperationTypeID", nOperationTypeID);
                cmd.Parameters.AddWithValue("pGroupTypeID", nGroupTypeID);
                cmd.Parameters.AddWithValue("pGroupIndex", nGroupIndex);
                cmd.Parameters.AddWithValue("pVersion", nVersion);
                cmd.Parameters.AddWithValue("pFieldTypeID", -1);

                adapter.Fill(dataTable);

            }
            catch (OleDbException oleDbError)
            {
                ErrorReporter.ErrorReporter.ReportError(BelneLia.BatchPlus.Operations.Configuration.ResourceKey.GetString(ErrorReporter.ErrorReporter.eResourceIDString.Database), ErrorReporter.ErrorLevel.Severe, oleDbError.ToString(), false, false, true);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Follows the same fetch-then-convert order as the generic update, with column names taken
        /// from OperationGroupRecipeTable.
        /// </summary>
        private void UpdateCacheOperationGroupRecipe(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, int nVersion, out RecipeData[] rdArray)
        {
            string strHeadName = ConstLangDb.OperationGroupRecipeTable.HEAD_FIELD;
            string strTailName = ConstLangDb.OperationGroupRecipeTable.TAIL_FIELD;
            string strFieldIDName = ConstLangDb.OperationGroupRecipeTable.FIELDTYPEID_FIELD;
            string strSortOederName = ConstLangDb.OperationGroupRecipeTable.SORTORDER_FIELD;

            rdArray = null;
            GetOperationGroupRecipeFromDB(nOperationTypeID, nGroupTypeID, nGroupIndex, nVersion);

            List<RecipeData> rdList = RecipeDataConvertor.ConvertToRecipeData(strHeadName, strFieldIDName, strTailName, strSortOederName, dataTable);

            // Uses the same struct copy and write-back as the generic update, but records every
            // lookup value, including the operation type and the group index.
            for (int nIndex = 0; nIndex < rdList.Count; nIndex++)
            {
                RecipeData rd = rdList[nIndex];
                rd.strTableSource = "QryOperationGroupFieldRecipe";
                rd.nOperationTypeID = nOperationTypeID;
                rd.nGroupTypeID = nGroupTypeID;
                rd.nGroupIndex = nGroupIndex;
                rd.nVersion = nVersion;
                rdList[nIndex] = rd;
            }

            long cacheKey = CalculateCacheKey(nOperationTypeID, nGroupTypeID, nGroupIndex, nVersion);

            if (rdList.Count > 0) rdArray = rdList.ToArray();
            cacheOperationGroup[cacheKey] = rdArray;
        }

        /// <summary>
        /// Passes the operation type, group type and group index, in that position order, to
        /// QryOperationGroupRecipe. Setting the parameters before the command text is harmless,
        /// because everything is in place before Fill runs.
        /// </summary>
        private void GetOperationGroupTextFromDB(int nOperationTypeID, int nGroupTypeID, int nGroupIndex)
        {

            try
            {
                dataTable.Clear();
                connection.Open();
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("pOperationTypeID", nOperationTypeID);
                cmd.Parameters.AddWithValue("pGroupTypeID", nGroupTypeID);
                cmd.Parameters.AddWithValue("pGroupIndex", nGroupIndex);
                cmd.Connection = connection;
                cmd.CommandText = "QryOperationGroupRecipe";
                cmd.CommandType = CommandType.StoredProcedure;

                adapter.Fill(dataTable);

            }
            catch (OleDbException oleDbError)
            {
                ErrorReporter.ErrorReporter.ReportError(BelneLia.BatchPlus.Operations.Configuration.ResourceKey.GetString(ErrorReporter.ErrorReporter.eResourceIDString.Database), ErrorReporter.ErrorLevel.Severe, oleDbError.ToString(), false, false, true);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Converts at most the first row into an OperationGroupText. An empty result stays null
        /// and is cached as null.
        /// </summary>
        private void UpdateCacheOperationGroupText(int nOperationTypeID, int nGroupTypeID, int nGroupIndex, out OperationGroupText? opText)
        {
            opText = null;
            GetOperationGroupTextFromDB(nOperationTypeID, nGroupTypeID, nGroupIndex);

            opText = RecipeDataConvertor.GetOperationGroupTextData(dataTable);

            if (opText.HasValue)
            {
                // Value returns a copy of the struct, so the stamped copy must be assigned back to
                // opText.
                OperationGroupText opTextVal = opText.Value;

                opTextVal.strTableSource = "QryOperationGroupRecipe";
                opTextVal.nOperationTypeID = nOperationTypeID;
                opTextVal.nGroupTypeID = nGroupTypeID;
                opTextVal.nGroupIndex = nGroupIndex;
                opText = opTextVal;
            }

            long cacheKey = CalculateCacheKey(nOperationTypeID, nGroupTypeID, nGroupIndex);
            cacheOpText[cacheKey] = opText;
        }

        /// <summary>
        /// Loads every special string row with a plain SELECT and no parameters.
        /// </summary>
        private void FillSpecialStringTable()
        {
            dataTable.Clear();
            try
            {
                connection.Open();

                cmd.Connection = connection;
                cmd.CommandText = "Select [StringTypeID], [RecipeString] from " + ConstLangDb.SpecialStringsTable.TABLE_NAME;
                cmd.CommandType = CommandType.Text;

                adapter.Fill(dataTable);
            }
            catch (OleDbException oleDbError)
            {
                ErrorReporter.ErrorReporter.ReportError(BelneLia.BatchPlus.Operations.Configuration.ResourceKey.GetString(ErrorReporter.ErrorReporter.eResourceIDString.Database), ErrorReporter.ErrorLevel.Severe, oleDbError.ToString(), false, false, true);
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Loads all columns of every range recipe row for GetRangeData to convert.
        /// </summary>
        private void FillRangeTable()
        {
            dataTable.Clear();
            try
            {
                connection.Open();

                cmd.Connection = connection;
                cmd.CommandText = "SELECT DISTINCTROW " + ConstLangDb.RangeRecipeTable.TABLE_NAME + ".* FROM " + ConstLangDb.RangeRecipeTable.TABLE_NAME;
                cmd.CommandType = CommandType.Text;

                adapter.Fill(dataTable);
            }
            catch (OleDbException oleDbError)
            {
                ErrorReporter.ErrorReporter.ReportError(BelneLia.BatchPlus.Operations.Configuration.ResourceKey.GetString(ErrorReporter.ErrorReporter.eResourceIDString.Database), ErrorReporter.ErrorLevel.Severe, oleDbError.ToString(), false, false, true);
            }
            finally
            {
                connection.Close();
            }
        }

    }

}
