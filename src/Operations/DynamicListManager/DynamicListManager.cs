/*
 * Builds, caches and sizes the drop-down lists that data dialogs show. Each list is a table in one
 * DataSet with display, root-name and value string columns. GetDynamicListManagerSingleton hands
 * out one shared instance, and the static project locations and step ID it stores feed every
 * builder. GetList routes a list name by prefix to a builder that fills the table once, measures
 * its widest display text and caches both. Lookups map display names to values and back, with a
 * display-to-value dictionary cached per list. When a dialog reports a change, the affected
 * tables, widths and lookups are dropped and rebuilt, and registered observers are told which list
 * changed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Utility;
using UTY = BelneLia.BatchPlus.Utility;
using BPUNM = ABPDUnmanagedInterface;


namespace BelneLia.BatchPlus.Operations.DynamicListManager
{
    /// <summary>
    /// The class also implements IDynamicListManagerUpdate, so its own UpdateDynamicLists can be
    /// called like an observer's. That method forwards each list name to every registered observer.
    /// </summary>
    public class DynamicListManager : IDynamicListManagerUpdate
    {
        /// <summary>
        /// Holds one table per list, named by the list name. ConstructDynamicList gives each table
        /// the string columns DisplayNameColumn, RootNameColumn and ValueColumn, in that order.
        /// GetRootNameColumn and GetDisplayNameColumn read ItemArray by position and depend on that
        /// order.
        /// </summary>
        private DataSet dsDynamicLists = new DataSet();                              //Dataset containing the lists
        /// <summary>
        /// Stores the widest measured display width in pixels for each list name; GetListWidth
        /// reads it. Builders that write here with Add throw ArgumentException if the name already
        /// has a width. A table dropped for rebuild therefore needs its width removed too, unless
        /// its builder writes through the indexer.
        /// </summary>
        private Dictionary<string, int> dyListWidths = new Dictionary<string, int>();   //Dictionary containing the width of the lists       
        //Dictionary for caching results of getting lists of materials and equipment etc -- there can be hundreds of these per window
        private Dictionary<string, Dictionary<string, string>> dyDisplayNameColumnCache = new Dictionary<string, Dictionary<string, string>>(); 
        /// <summary>
        /// Observers shared by every instance. Each one receives UpdateDynamicLists calls carrying
        /// a list name, or null from the static notification. RegisterForUpdates keeps one entry
        /// per observer, and ResetObservers empties the list.
        /// </summary>
        private static List<IDynamicListManagerUpdate> lstObjectsToUpdate = new List<IDynamicListManagerUpdate>();
        /// <summary>
        /// Stays null until the first GetDynamicListManagerSingleton call; the static ListUpdated
        /// acts on this instance only after it exists.
        /// </summary>
        private static DynamicListManager dlmSingleton = null;
        /// <summary>
        /// Name of the comment-type list. GetList matches it as a prefix, and CommentsTypeUpdated
        /// drops the table under exactly this name.
        /// </summary>
        private const string CommentListName = "InternalID:CommentTypeID";
        /// <summary>
        /// A value equal to this string is shown as a single space by GetDisplayNameColumn, with no
        /// lookup in the list.
        /// </summary>
        public const string MISSING_INT_AS_STRING = "-999999999";
        /// <summary>
        /// These dialog names are compared with the sDialogName argument of
        /// SourceDataListUpdateNotification, and the switch needs an exact match to choose which
        /// cached lists to rebuild.
        /// </summary>
        private const string PureComponentDialogName = "BelneLia.BatchPlus.ResourceDialogs.PureComponentDlg";
        private const string MixtureDialogName = "BelneLia.BatchPlus.ResourceDialogs.PredefinedMixtureDlg";
        private const string CellDialogName = "BelneLia.BatchPlus.ResourceDialogs.PredefinedCellDlg";
        private const string SelectMaterialDialogName = "BelneLia.BatchPlus.ResourceDialogs.SelectMaterialDlg";
        private const string UtilityDialogName = "BelneLia.BatchPlus.ResourceDialogs.UtilityDlg";
        private const string EquipmentDialogName = "BelneLia.BatchPlus.ResourceDialogs.EquipmentDialogs";
        private const string SelectEquipmentDialogName = "BelneLia.BatchPlus.ResourceDialogs.SelectEquipmentDlg";
        private const string ReactionDialogName = "BelneLia.BatchPlus.ResourceDialogs.ReactionDlg";
        /// <summary>
        /// The streams and emission model editors report under these short names, which contain no
        /// namespace path.
        /// </summary>
        private const string StreamsDialogName = "StreamsEditor";
        private const string EmissionModelDialogName = "EmissionModelEditor";
        /// <summary>
        /// Step ID passed to the data managers and to the unmanaged callback. Every
        /// GetDynamicListManagerSingleton call overwrites it and the property below. Tables already
        /// cached are not rebuilt for the new values until ResetCache, ListUpdated or a dialog
        /// notification drops them.
        /// </summary>
        private static long lStepID = 0;
        /// <summary>
        /// Project locations handed to every list source and to the emission manager; each
        /// GetDynamicListManagerSingleton call replaces them.
        /// </summary>
        public static ABPDProjectNamesLocations ABPDProjectNamesLocations { get; private set; }

        private List<string> slInternal = new List<string>();
        //------------------------------
        // Helper Variables for Measurements
        private Graphics g = null;               // Graphics object used for creating a particular string.
        /// <summary>
        /// Backs the Graphics object created in the constructor; the code uses that object only to
        /// measure text.
        /// </summary>
        private Bitmap bmpSizing = new Bitmap(400, 100);    // Bitmap backing the measuring device context
        /// <summary>
        /// Receives the regions returned by MeasureCharacterRanges. acr holds a single range, so
        /// each builder reads only the first region.
        /// </summary>
        private Region[] ar = null;              //Character Region Array for device context
        /// <summary>
        /// One range reused for every measurement. Before each call a builder sets First to 0 and
        /// Length to the text length, then gives the range to sfFormatter, so the measured region
        /// spans the whole string.
        /// </summary>
        private CharacterRange[] acr = new CharacterRange[1];   //Character Range Array for format
        private StringFormat sfFormatter = new StringFormat();  //String format for Device Independent Object
        /// <summary>
        /// Every width is measured in this bold 8.25-point font, so GetListWidth reports sizes for
        /// text drawn in this font.
        /// </summary>
        private Font fnt = new Font("Microsoft Sans Serif", //Font for Device Independent Object
               8.25F, FontStyle.Bold);
        private RectangleF rtLayout = new RectangleF(0, 0, 400, 100);  //Area around Device Independent Object

        #region Enums
        /// <summary>
        /// Defines the type of dialog
        /// </summary>
        enum TypeOfDialogs
        {
            PureComponents,
            Equipments,
            PredefinedMixtures,
            Utilities,
            PredefinedCells,
            Reactions,
            PackagingMaterials,
            EquipmentPool,
            EmissionControlDevices,
            EmissionControlPaths
        };
        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        private DynamicListManager(ABPDProjectNamesLocations abpdpnl, long lStepIDArg)
        {
            // Names the DataSet, then creates a Graphics over bmpSizing that gives every later
            // MeasureCharacterRanges call its device context. The two arguments are stored by
            // GetDynamicListManagerSingleton, not here.
            this.dsDynamicLists.DataSetName = "DynamicLists";
            //call to give the gSizing some memory to operate with (device contect)
            this.g = Graphics.FromImage(this.bmpSizing);
            
        }
        /// <summary>
        /// Returns an empty map of dialog impacts
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> dyDataDialogsImpact()
        {
            return new Dictionary<string, string>();
        }
        #endregion

        #region GetDynamicListManagerSingleton
        /// <summary>
        /// This calls a method allowing a DynamicListManager to be returned
        /// </summary>
        /// <param name="abpdpnl"></param>
        /// <param name="lStepIDArg"></param>
        /// <returns> If there is no DynamicListManager then return the newly created
        ///     DynamicListManager else return the old </returns>
        public static DynamicListManager GetDynamicListManagerSingleton(ABPDProjectNamesLocations abpdpnl, long lStepIDArg)
        {
            // Only the first call constructs the instance, and later calls return that same
            // object. Every call still replaces the static project locations and step ID, and
            // every later list build reads those.
            if (dlmSingleton == null)
                dlmSingleton = new DynamicListManager(abpdpnl, lStepIDArg);
            ABPDProjectNamesLocations = abpdpnl;
            lStepID = lStepIDArg;
            return (dlmSingleton);
        }
        #endregion  
     
        #region GetAllLists
        /// <summary>
        /// Returns the live DataSet, so callers see tables as builders add, refill or remove them.
        /// ResetCache swaps in a new DataSet, and references taken earlier keep the old tables.
        /// </summary>
        public DataSet GetAllLists()
        {
            return dsDynamicLists;
        }
        #endregion

        #region GetList
        /// <summary>
        /// This method retrieves data for the dynamic data in the DataDialogs
        /// </summary>
        /// <param name="sListName"></param>
        /// <returns></returns>
        public DataSet GetList(string sListName, DataOperation dop)
        {
            //EquipmentID:
            if (sListName.StartsWith("EquipmentID"))
            {
                // The prefix tests run in order and the first match wins. This exact emission
                // sources name must come before the general equipment test.
                // InternalID:PackagingMaterialIDAll already matches the
                // InternalID:PackagingMaterialID test; that builder checks the All suffix itself.
                // The EmissionModel, StartAfterConstraints and StandardStatements branches read
                // dop, so dop must be non-null for those names. Any name matching no prefix falls
                // through to GetInternalList.
                if (sListName == "EquipmentID:EmissionsEquipmentSources")
                {
                    // Emission sources come from the operation's data elements, so this list is
                    // rebuilt from dop on every call instead of being served from the cache.
                    return GetEmissionsEquipmentList(sListName, dop);
                }
                // The other EquipmentID names pick an equipment category from the text after the
                // prefix; GetEquipmentList builds them once and caches them.
                return GetEquipmentList(sListName);
            }//MaterialID:
            else if (sListName.StartsWith("MaterialID"))
                return GetMaterialsList(sListName);
            else if (sListName.StartsWith("StreamCategoryID"))
                return GetStreamCategoriesList(sListName);
            else if (sListName.StartsWith("InternalID:ReactionID"))
                return GetReactionsList(sListName);
            else if (sListName.StartsWith("InternalID:LaborID"))
                return GetLaborList(sListName);
            else if (sListName.StartsWith("InternalID:KeyStreamName"))
                return GetStreamList(sListName);
            else if (sListName.StartsWith("InternalID:EmissionControlPathID"))
                return GetEmissionControlPaths(sListName);
            else if (sListName.StartsWith("InternalID:EmissionModel"))
                return GetEmissionModels(sListName, dop.OperationID);
            else if (sListName.StartsWith(CommentListName))
                return GetCommentList(sListName);
            else if (sListName.StartsWith("InternalID:PackagingMaterialID"))
                return GetPackagingMaterialList(sListName);
            else if (sListName.StartsWith("InternalID:PackagingMaterialIDAll"))
                return GetPackagingMaterialList(sListName);
            else if (sListName.StartsWith("InternalID:PhaseWCellListData"))
                return GetPhaseWithCell();
            else if (sListName.StartsWith("InternalID:StartAfterConstraintsOperationID"))
                return GetStartAfterConstraintsData(dop.OperationsInstanceID);
            else if (sListName.StartsWith("InternalID:StandardStatements"))
                return GetStandardStatements(dop.OperationID);
            //InternalID:
            else
                return GetInternalList(sListName);
        }
        #endregion

        #region GetDynamicListFromSubsectionSelector
        /// <summary>
        /// This method creates a drop down list from the SubSelectionNames and Values that are furnished by the data dialog
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="lstNames"></param>
        /// <param name="lstValues"></param>
        /// <returns></returns>
        public DataSet GetDynamicListFromSubsectionSelector(string sName, List<string> lstNames, List<string> lstValues)
        {
            // Unlike the cached builders, this method refills the table on every call from the
            // names and values the dialog supplies.
            DataTable dt = null;
            if (!dsDynamicLists.Tables.Contains(sName))
            {
                dt = ConstructDynamicList(sName);
            }
            else
            {
                dt = dsDynamicLists.Tables[sName];
            }
            // Clear keeps the columns, so a reused table refills in place; its display-name lookup
            // is dropped so GetValueColumn rebuilds it from the new rows.
            dt.Clear();
            dyDisplayNameColumnCache.Remove(sName);
            // Names and values are paired by position: the nth name gets lstValues[n]. lstValues
            // needs at least as many entries as lstNames, or the indexer throws
            // ArgumentOutOfRangeException.
            int nWidth = 0;
            string[] slvalues = new string[3];
            int nCount = 0;
            foreach (string sNames in lstNames)
            {
                // The display and root name are both the supplied name; only the stored value
                // comes from lstValues.
                slvalues[0] = sNames;
                slvalues[1] = sNames;
                slvalues[2] = lstValues[nCount++];
                int nWidth2 = 0;
                // Measures the whole name with the single character range. The width of the
                // region's bounds is cut to an int and kept if it is the widest so far. For
                // example, widths of 40 and 95 leave nWidth at 95.
                acr[0].First = 0; acr[0].Length = sNames.Length;
                sfFormatter.SetMeasurableCharacterRanges(acr);
                ar = g.MeasureCharacterRanges(sNames, fnt, rtLayout, sfFormatter);
                nWidth2 = (int)ar[0].GetBounds(g).Width;
                if (nWidth < nWidth2)
                {
                    nWidth = nWidth2;
                }
                DataRowCollection drcol = dt.Rows;
                // Add copies the array's values into a new row, so slvalues can be overwritten for
                // the next entry without changing rows already added.
                object[] oValues = slvalues;
                drcol.Add(oValues);
            }
            // The indexer overwrites any width from an earlier call, so repeated refills never
            // throw. An empty lstNames stores 0, which GetListWidth turns into 30.
            dyListWidths[dt.TableName] = nWidth;
            return dsDynamicLists;
        }
        #endregion

        #region GetDynamicListOfSimulatedOperationsList
        public DataSet GetDynamicListOfSimulatedOperationsList()
        {
            DataTable dt = null;
            if (!dsDynamicLists.Tables.Contains("InternalList:SimulatedOperationsList"))
            {
                dt = ConstructDynamicList("InternalList:SimulatedOperationsList");
            }
            else
            {
                dt = dsDynamicLists.Tables["InternalList:SimulatedOperationsList"];
            }
            // Clear keeps the columns, so a table that already exists is emptied in place before
            // the refill below.
            dt.Clear();
            int nWidth = 0;
            string[] slvalues = new string[3];
            if (BPUNM.ABPDUnmanagedAccessManager.IsUnmanagedRuntimeEnvironment)
            {
                List<string> sbKeyElements = new List<string>();
                foreach (string s in sbKeyElements)
                {
                    slvalues[0] = s;
                    slvalues[1] = s;
                    slvalues[2] = s;
                    int nWidth2 = 0;
                    acr[0].First = 0; acr[0].Length = s.Length;
                    sfFormatter.SetMeasurableCharacterRanges(acr);
                    ar = g.MeasureCharacterRanges(s, fnt, rtLayout, sfFormatter);
                    nWidth2 = (int)ar[0].GetBounds(g).Width;
                    if (nWidth < nWidth2)
                    {
                        nWidth = nWidth2;
                    }
                    DataRowCollection drcol = dt.Rows;
                    object[] oValues = slvalues;
                    drcol.Add(oValues);
                }
            }
            // Written through the indexer, so calling this method again overwrites the stored
            // width instead of throwing.
            dyListWidths[dt.TableName] = nWidth;
            return dsDynamicLists;
        }
        #endregion

        #region GetDynamicListFromDataElement
        /// <summary>
        /// This method retrieves a list contained in a data element
        /// that other data elements have to be dependent upon
        /// </summary>
        /// <param name="DOP"></param>
        /// <param name="sKeyOfField"></param>
        /// <returns></returns>
        public DataSet GetDynamicListFromDataElement(DataOperation DOP, string sKeyOfField, bool bMustReload)
        {
            // The numeric key starts at character 21 of the field key. A key with a 21-character
            // prefix followed by 42 looks up data element 42. A shorter key throws
            // ArgumentOutOfRangeException, and an empty or non-numeric tail throws
            // FormatException.
            ulong nKey = Convert.ToUInt64(sKeyOfField.Substring(21));
            // An element key not found in the operation returns null and creates no table.
            if (DOP.DataElements.ContainsKey(nKey))
            {
                DataElement de = DOP.DataElements[nKey];
                DataTable dt = null;
                if (!dsDynamicLists.Tables.Contains(sKeyOfField))
                {
                    dt = ConstructDynamicList(sKeyOfField);
                }
                else
                {
                    dt = dsDynamicLists.Tables[sKeyOfField];
                    // An existing table is returned as is unless bMustReload is set. A reload also
                    // drops the display-name lookup, so GetValueColumn rebuilds it from the
                    // refilled rows.
                    if (bMustReload == true)
                        dyDisplayNameColumnCache.Remove(sKeyOfField);
                    else
                        return dsDynamicLists;
                }
                dt.Clear();
                int nWidth = 0;
                string[] slvalues = new string[3];
                // Every rebuilt list starts with a blank row that holds a single space in all
                // three columns.
                slvalues[0] = " ";
                slvalues[1] = " ";
                slvalues[2] = " ";
                DataRowCollection drcol = dt.Rows;
                object[] oValues = slvalues;
                drcol.Add(oValues);
                // Elements in these two groups get a fixed batch or continuous choice. Elements in
                // any other group have their own rows copied into the list.
                if (de.DataGroup.GroupID != (int)(DataGroupType.DGT_CharacteristicListHeatTransferOption) &&
                    de.DataGroup.GroupID != (int)(DataGroupType.DGT_ListEquipmentWithInternalID)
                    )
                {
                    // Walks rows 0 through Count-1, setting RowIndex before reading Value and
                    // SelectedListItem for that row.
                    for (int i = 0; i < de.Count; i++)
                    {
                        de.RowIndex = i;
                        if (de.InternalListName != null)
                        {
                            // When the element has a named list, the row's selected item is shown
                            // and its Value is stored. When it has none, Value serves as display,
                            // root name and value alike.
                            slvalues[0] = de.SelectedListItem;  //Display
                            slvalues[1] = de.SelectedListItem;  //For when Selection Changed Predicate
                            slvalues[2] = de.Value;             //Value
                        }
                        else                           //Internal Lists
                        {
                            slvalues[0] = de.Value;     //Display
                            slvalues[1] = de.Value;     //For when Selection Changed Predicate
                            slvalues[2] = de.Value;     //Value
                        }
                        // Rows whose display is null or empty are skipped, so they neither appear
                        // in the list nor count toward its width.
                        if ((slvalues[0] != null) && (slvalues[0].Length > 0))
                        {
                            int nWidth2 = 0;
                            acr[0].First = 0; acr[0].Length = slvalues[0].Length;
                            sfFormatter.SetMeasurableCharacterRanges(acr);
                            ar = g.MeasureCharacterRanges(slvalues[0], fnt, rtLayout, sfFormatter);
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                            if (nWidth < nWidth2)
                            {
                                nWidth = nWidth2;
                            }
                            DataRowCollection drcol2 = dt.Rows;
                            oValues = slvalues;
                            drcol2.Add(oValues);
                        }
                    }
                }
                else //Must be called upon continuous/batch
                {
                    SortedDictionary<string, string> sdEquipment = null;
                    // Fetches the ContinuousEquipment list for the current static step; only its
                    // values are compared with the element's value below.
                    sdEquipment = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetEquipmentList(lStepID, ABPDProjectNamesLocations, "ContinuousEquipment");
                    // The two choices are added only when the element has no value, or its value
                    // is not among the continuous equipment values. Otherwise the list holds just
                    // the blank row.
                    if (de.Value == null || sdEquipment.ContainsValue(de.Value.ToString()) == false)
                    {
                        // The display and root name are lower-case phrases, while the stored
                        // values are Batch and Continuous, which is what GetValueColumn returns.
                        slvalues[0] = "batch charge";
                        slvalues[1] = "batch charge";
                        slvalues[2] = "Batch";
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = slvalues[0].Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(slvalues[0], fnt, rtLayout, sfFormatter);
                        nWidth2 = (int)ar[0].GetBounds(g).Width;
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol2 = dt.Rows;
                        oValues = slvalues;
                        drcol2.Add(oValues);

                        slvalues[0] = "continuous flow";
                        slvalues[1] = "continuous flow";
                        slvalues[2] = "Continuous";
                        nWidth2 = 0;
                        acr[0].First = 0; 
                        acr[0].Length = slvalues[0].Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(slvalues[0], fnt, rtLayout, sfFormatter);
                        nWidth2 = (int)ar[0].GetBounds(g).Width;
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol3 = dt.Rows;
                        oValues = slvalues;
                        drcol3.Add(oValues);
                    }
                }

                // Removing and then adding replaces the width left by an earlier build of this
                // list, so a reload does not throw.
                if (dyListWidths.ContainsKey(dt.TableName))
                {
                    dyListWidths.Remove(dt.TableName);
                }
                dyListWidths.Add(dt.TableName, nWidth);
                return dsDynamicLists;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region GetInternalList
        public DataSet GetInternalList(string sNameArg)
        {
            string currSNameArg = sNameArg;
            if (!dsDynamicLists.Tables.Contains(currSNameArg))
            {
                SortedDictionary<string, string> dict = null;
                // The entries come from the operations type manager, looked up by the full list
                // name. A null result makes the method return null and create no table.
                Dictionary<string, string> dict2 = OperationsTypeManager.GetOperationsTypeManagerSingleton().GetListType(ABPDProjectNamesLocations, currSNameArg);
                if (dict2 != null)
                {
                    // Copies the entries into a dictionary sorted by SortHelper.StringComparer, so
                    // rows appear in that comparer's order, not the order of the source.
                    dict = new SortedDictionary<string, string>(SortHelper.StringComparer);
                    foreach (KeyValuePair<string, string> KVP in dict2)
                    {
                        // Keys that the comparer treats as equal collapse into one entry holding
                        // the last value copied.
                        dict[KVP.Key] = KVP.Value;
                    }
                }
                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(currSNameArg);
                    int nWidth = 0;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        // Each key is both the display and the root name, and the dictionary value
                        // becomes the stored value.
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        nWidth2 = (int)ar[0].GetBounds(g).Width;
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    // Add throws ArgumentException if a width for this name outlived the table's
                    // removal. ListUpdated and ResetCache clear both, so a rebuild after either of
                    // them succeeds.
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else return null;
            }
            else
            {
                // An existing table is returned unchanged. The entries are fetched again only
                // after the table has been dropped.
                return dsDynamicLists;
            }
        }
        #endregion
       
        #region GetListWidth
        /// <summary>
        /// This method gets the width of the drop down list
        /// </summary>
        /// <param name="sListName"></param>
        /// <returns></returns>
        public int GetListWidth(string sListName)
        {
            // Adds 30 pixels of padding to the widest measured text, and a list with no recorded
            // width gets 30. For example, a widest display of 120 returns 150. A material list
            // whose texts all measure under its starting 60 returns 90.
            if (dyListWidths.ContainsKey(sListName))
            {
                return dyListWidths[sListName] + 30;
            }
            return 30;
        }
        #endregion
        
        #region CalculateListWidths
        public void CalculateListWidths()
        {
        }
        #endregion
        
        #region GetValueColumn
        /// <summary>
        /// This method returns the ValueColumn of the list referenced by its DisplayNameColumn
        /// </summary>
        /// <param name="sListName"></param>
        /// <param name="sRowWithThisDisplayColumn"></param>
        /// <returns></returns>
        public string GetValueColumn(string sListName, string sRowWithThisDisplayColumn)
        {
            // A missing list, or a null or empty display name, returns a single space. The same
            // happens when the display name is not in the list.
            if (dsDynamicLists.Tables.Contains(sListName) && !string.IsNullOrEmpty(sRowWithThisDisplayColumn))
            {
                Dictionary<string, string> dyValues = null;
                // The lookup dictionary is built once per list and reused until a rebuild removes
                // it. Code that refills a table has to drop this entry, or the old values keep
                // being returned.
                if (dyDisplayNameColumnCache.ContainsKey(sListName))
                {
                    dyValues = dyDisplayNameColumnCache[sListName];
                }
                else
                {
                    Dictionary<string, string> dyLookup = new Dictionary<string, string>();
                    DataTable dt = dsDynamicLists.Tables[sListName];
                    foreach (DataRow dr in dt.Rows)
                    {
                        // When several rows share a display name, the value of the first such row
                        // is kept.
                        if (!dyLookup.ContainsKey((string)dr["DisplayNameColumn"]))
                        {
                            dyLookup.Add((string)dr["DisplayNameColumn"], (string)dr["ValueColumn"]);
                        }
                    }
                    dyDisplayNameColumnCache.Add(sListName, dyLookup);
                    dyValues = dyLookup;
                }
                if (dyValues != null)
                {
                    if (dyValues.ContainsKey(sRowWithThisDisplayColumn))
                    {
                        return dyValues[sRowWithThisDisplayColumn];
                    }
                    else
                    {
                        return " ";
                    }
                }
            }
            return " ";
        }
        #endregion

        #region PredicateStringMatch
        /// <summary>
        /// This method is useful to as a check or delay for comparison methods
        /// (see Lambda Expressions) to determine whether the strings are equal.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public bool PredicateStringMatch(string a, string b)
        {
            // Uses string.Equals, an ordinal, case-sensitive comparison. A null a throws
            // NullReferenceException.
            return a.Equals(b);
        }
        #endregion

        #region GetRootNameColumn
        /// <summary>
        /// This method gets the root name of the row whose value column matches the given value.
        /// </summary>
        /// <param name="sListName">List Name</param>
        /// <param name="sRowWithThisValueColumn">Row that holds the same value column</param>
        /// <returns></returns>
        public string GetRootNameColumn(string sListName, string sRowWithThisValueColumn, bool bUseValue)
        {
            // Returns null when the list is missing, the value is null, or no row holds that
            // value.
            if (dsDynamicLists.Tables.Contains(sListName) && sRowWithThisValueColumn != null)
            {
                // An apostrophe in the value would end the quoted literal in the Select filter
                // expression. Such values are matched by scanning the rows with plain string
                // equality instead.
                if (sRowWithThisValueColumn.IndexOf("'") == -1)
                {
                    // Select compares using the table's CaseSensitive setting, which is false
                    // unless changed. The filter can therefore match a value that differs only in
                    // letter case, while the apostrophe path matches exactly.
                    DataRow[] dr = dsDynamicLists.Tables[sListName].Select("ValueColumn ='" + sRowWithThisValueColumn + "'"); ;
                    if (dr.Length > 0)
                    {
                        // Item 1 is RootNameColumn, given the column order set in
                        // ConstructDynamicList; only the first returned match is used.
                        return (string)dr[0].ItemArray[1];
                    }
                }
                else
                    foreach (DataRow dr in dsDynamicLists.Tables[sListName].Rows)
                    {
                        if (dr["ValueColumn"].ToString() == sRowWithThisValueColumn)
                            return (string)dr["RootNameColumn"];
                    }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// This method gets the type name that is based on the value of the ValueColumn
        /// </summary>
        /// <param name="sListName"></param>
        /// <param name="sRowWithThisValueColumn"></param>
        /// <returns></returns>
        public string GetDisplayNameColumn(string sListName, string sRowWithThisValueColumn)
        {
            // Checked before any lookup, so this marker value becomes a single space even in a
            // list that has it as a value.
            if (sRowWithThisValueColumn == MISSING_INT_AS_STRING)
                return " ";

            // Returns null when the list is missing, the value is null, or nothing matches.
            // GetEmissionsEquipmentList relies on that null to leave out sources that are not in
            // the measure-equipment list.
            if (dsDynamicLists.Tables.Contains(sListName) && sRowWithThisValueColumn != null)
            {
                if (sRowWithThisValueColumn.IndexOf("'") == -1)
                {
                    // Uses the same quote-free filter as GetRootNameColumn, so letter case is
                    // treated the same way here as there.
                    DataRow[] dr = dsDynamicLists.Tables[sListName].Select("ValueColumn = '" + sRowWithThisValueColumn + "'");
                    if (dr.Length > 0)
                    {
                        // Item 0 is DisplayNameColumn, given the column order set in
                        // ConstructDynamicList.
                        return (string)dr[0].ItemArray[0];
                    }
                }
                else
                    foreach (DataRow dr in dsDynamicLists.Tables[sListName].Rows)
                    {
                        if (dr["ValueColumn"].ToString() == sRowWithThisValueColumn)
                            return (string)dr["DisplayNameColumn"];
                    }
            }
            return null;
        }

        #region GetEmissionsEquipmentList
        public DataSet GetEmissionsEquipmentList(string sNameArg, DataOperation dop)
        {
            // This list is rebuilt from scratch on every call, so the old table and its display
            // lookup are dropped before anything is read.
            if (dsDynamicLists.Tables.Contains("EquipmentID:EmissionsEquipmentSources"))
                dsDynamicLists.Tables.Remove("EquipmentID:EmissionsEquipmentSources");
            dyDisplayNameColumnCache.Remove("EquipmentID:EmissionsEquipmentSources");
            // The display and root names below are looked up in EquipmentID:MeasureEquipment.
            // GetEquipmentList builds that table only when it is not cached already.
            GetEquipmentList("EquipmentID:MeasureEquipment");//Call so that it can be updated
            List<DataElement> lstSources = EmissionManager.GetEmissionManager(ABPDProjectNamesLocations).GetEmissionSourceDataElements(dop);
            // When the source list is null, no table is built under this name, yet the DataSet is
            // still returned.
            if (lstSources != null)
            {
                DataTable dt = ConstructDynamicList(sNameArg);
                int nWidth = 0;
                string[] slvalues = new string[3];
                // The blank first row lets the user pick no source.
                slvalues[0] = " ";
                slvalues[1] = " ";
                slvalues[2] = " ";
                DataRowCollection drcol4 = dt.Rows;
                object[] oValues = slvalues;
                drcol4.Add(oValues);
                foreach( DataElement de in lstSources)
                {
                    // Paged elements are read page by page. PushIndexes saves the element's page
                    // and row position first, so the PopIndexes after the loop can restore it.
                    if (de.IsPaged == true)
                    {
                        //We are getting data elements back from each other because there was more data so the values returned are based on each 
                        //individual page
                        de.PageManager.PushIndexes();
                        int cntPageSize = de.PageManager.PageSize;
                        for(int pageCnt = 0; pageCnt < de.PageManager.PageCount; ++pageCnt)
                        {
                            de.PageManager.PageIndex = pageCnt;
                            // Column elements add every row of each page, up to PageSize rows.
                            // Other elements add only row 0 of each page.
                            if (de.IsColumn == true)
                            {
                                for (int i = 0; i < cntPageSize; i++)
                                {
                                    de.RowIndex = i;
                                    // Rows without data are skipped, so they never reach the
                                    // measure-equipment lookup.
                                    if (de.HasData == true)
                                    {
                                        // A source value missing from the measure-equipment list
                                        // gives null and is left out. A value that is found is
                                        // shown with that list's display and root names, while the
                                        // source's own value is stored.
                                        slvalues[0] = GetDisplayNameColumn("EquipmentID:MeasureEquipment", de.Value);  //Display
                                        if (slvalues[0] != null)
                                        {
                                            slvalues[1] = GetRootNameColumn("EquipmentID:MeasureEquipment", de.Value, true);
                                            slvalues[2] = de.Value;             //Value
                                            // The width is measured from the element's
                                            // SelectedListItem, not from the display name placed
                                            // in the row. A null or empty item is not measured.
                                            int nWidthEmot = 0;
                                            if (de.SelectedListItem != null)
                                            {
                                                acr[0].First = 0; acr[0].Length = de.SelectedListItem.Length;
                                                if (acr[0].Length > 0)
                                                {
                                                    sfFormatter.SetMeasurableCharacterRanges(acr);
                                                    ar = g.MeasureCharacterRanges(de.SelectedListItem, fnt, rtLayout, sfFormatter);
                                                    nWidthEmot = (int)ar[0].GetBounds(g).Width;
                                                    if (nWidth < nWidthEmot)
                                                    {
                                                        nWidth = nWidthEmot;
                                                    }
                                                }
                                            }//Dyn list
                                            DataRowCollection drcol2 = dt.Rows;
                                            oValues = slvalues;
                                            drcol2.Add(oValues);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-column element has a single entry per page, read at row 0.
                                de.RowIndex = 0;
                                if (de.HasData == true)
                                {
                                    slvalues[0] = GetDisplayNameColumn("EquipmentID:MeasureEquipment", de.Value);  //Display
                                    if (slvalues[0] != null)
                                    {
                                        slvalues[1] = GetRootNameColumn("EquipmentID:MeasureEquipment", de.Value, true);
                                        slvalues[2] = de.Value;             //Value
                                        int nWidthEmot = 0;
                                        if (de.SelectedListItem != null)
                                        {
                                            acr[0].First = 0; acr[0].Length = de.SelectedListItem.Length;
                                            if (acr[0].Length > 0)
                                            {
                                                sfFormatter.SetMeasurableCharacterRanges(acr);
                                                ar = g.MeasureCharacterRanges(de.SelectedListItem, fnt, rtLayout, sfFormatter);
                                                nWidthEmot = (int)ar[0].GetBounds(g).Width;
                                                if (nWidth < nWidthEmot)
                                                {
                                                    nWidth = nWidthEmot;
                                                }
                                            }
                                        }//Dyn list
                                        DataRowCollection drcol2 = dt.Rows;
                                        oValues = slvalues;
                                        drcol2.Add(oValues);
                                    }

                                }
                            }
                        }

                        // Restores the indexes saved above on the element's own page manager.
                        de.PageManager.PopIndexes();
                    }
                    else
                    {
                        // Unpaged elements are read row by row from 0 to Count-1, with the same
                        // lookup and width rules as the paged branches.
                        for(int i = 0;i< de.Count;++i)
                        {
                            de.RowIndex = i;
                            if (de.HasData == true)
                            {
                                slvalues[0] = GetDisplayNameColumn("EquipmentID:MeasureEquipment", de.Value);  //Display
                                if (slvalues[0] != null)
                                {
                                    slvalues[1] = GetRootNameColumn("EquipmentID:MeasureEquipment", de.Value, true);
                                    slvalues[2] = de.Value;             //Value
                                    int nWidthEmot = 0;
                                    if (de.SelectedListItem != null)
                                    {
                                        acr[0].First = 0; acr[0].Length = de.SelectedListItem.Length;
                                        if(acr[0].Length > 0)
                                        {
                                            sfFormatter.SetMeasurableCharacterRanges(acr);
                                            ar = g.MeasureCharacterRanges(de.SelectedListItem, fnt, rtLayout, sfFormatter);
                                            nWidthEmot = (int)ar[0].GetBounds(g).Width;
                                            if (nWidth < nWidthEmot)
                                            {
                                                nWidth = nWidthEmot;
                                            }
                                        }
                                    }//Dyn list
                                    DataRowCollection drcol2 = dt.Rows;
                                    oValues = slvalues;
                                    drcol2.Add(oValues);
                                }
                            }

                        }
                    }
                }
                // The list is rebuilt on every call, so its width is measured anew each time.
                dyListWidths[dt.TableName] = nWidth;

            }
            return dsDynamicLists;
        }
        #endregion

        #region GetEquipmentList
        /// <summary>
        /// This method gets the equipment for the various equipment lists
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetEquipmentList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Removes the 12-character EquipmentID: prefix to select the category;
                // EquipmentID:MeasureEquipment asks for MeasureEquipment.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetEquipmentList(lStepID, ABPDProjectNamesLocations, sNameArg.Remove(0, 12));
                // Adds a key made of two semicolons with a single-space value. It splits into
                // three empty parts and becomes the blank row. Add throws ArgumentException if the
                // source already has that key.
                dict.Add(";;", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 0;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        string sKey = KVP.Key;
                        char[] cSeperator = { ';' };
                        // Keys are split on semicolons. Each key needs at least one semicolon, and
                        // two when the second part is not empty, or the indexing below throws
                        // IndexOutOfRangeException.
                        string[] sWords = sKey.Split(cSeperator);
                        string sDisplay = "";
                        // An empty second part shows only the first part. Otherwise the display is
                        // the first part followed by the second and third in parentheses: A;B;C
                        // shows A (B C), stores A as the root name and keeps the dictionary value.
                        if (sWords[1].Length == 0)
                        {
                            sDisplay = sWords[0];
                        }
                        else
                        {
                            sDisplay = sWords[0] + " (" + sWords[1] + " " + sWords[2] + ")";
                        }
                        slvalues[0] = sDisplay;
                        slvalues[1] = sWords[0];
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = sDisplay.Length;
                        // Zero-length displays, such as the blank row, are not measured.
                        if (acr[0].Length > 0)
                        {
                            sfFormatter.SetMeasurableCharacterRanges(acr);
                            ar = g.MeasureCharacterRanges(sDisplay, fnt, rtLayout, sfFormatter);
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                            if (nWidth < nWidth2)
                            {
                                nWidth = nWidth2;
                            }
                        }
                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    // The ContainsKey guard keeps any width already recorded, so a rebuild still
                    // succeeds when an old width for this name was left behind.
                    if (!dyListWidths.ContainsKey(dt.TableName))
                        dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                    return null;
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetMaterialsList
        /// <summary>
        /// This method gets the list for the materials
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetMaterialsList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Removes the 11-character MaterialID: prefix to select the category;
                // MaterialID:Utility asks for Utility.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetMaterialList(ABPDProjectNamesLocations, sNameArg.Remove(0, 11));
                // The blank row is keyed by an empty string with a single-space value. Add throws
                // ArgumentException if the source already holds an empty key.
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    // Material widths start at 60, so texts narrower than that don't shrink the
                    // list. Measured widths of 45 and 80 leave 80, and GetListWidth then returns
                    // 110.
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        if (acr[0].Length > 0)
                        {
                            sfFormatter.SetMeasurableCharacterRanges(acr);
                            ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                            if (nWidth < nWidth2)
                            {
                                nWidth = nWidth2;
                            }
                        }
                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    if (!dyListWidths.ContainsKey(dt.TableName))
                        dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetStreamCategoriesList
        public DataSet GetStreamCategoriesList(string sNameArg)
        {
            // The source call ignores the list name, so every StreamCategoryID name gets the same
            // categories, each cached in its own table.
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetStreamCategoriesList(ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        // The region is read only when one came back; a list with no regions keeps
                        // the width it had so far.
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    // Add expects no width under this name; the update paths remove the width
                    // together with the table.
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetEmissionControlPaths
        public DataSet GetEmissionControlPaths(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Paths are fetched for the current static step. A cached table keeps the paths of
                // the step it was built for until it is dropped.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetEmissionControlPathDynamicList(lStepID, ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetEmissionControlModels
        public DataSet GetEmissionModels(string sNameArg, int nDOPID)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // The table is cached under the list name only, so nDOPID matters only when the
                // table is first built. The EmissionModelEditor notification or ListUpdated drops
                // it, and the next request builds it for its own operation.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetEmissionControlModelDynamicList(ABPDProjectNamesLocations, nDOPID);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetCommentList
        /// <summary>
        /// Fills in a comment type dynamic list with names of comment types.
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetCommentList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // No blank entry is added, so the list holds exactly the comment types returned.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetCommentList(ABPDProjectNamesLocations);

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    // The indexer overwrites any old width, so a rebuild after ListUpdated still
                    // succeeds.
                    dyListWidths[dt.TableName] = nWidth;
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetPackagingMaterialList
        public DataSet GetPackagingMaterialList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                SortedDictionary<string, string> dict = null;
                // Names ending in All ask for the packagingmaterial category; every other name
                // asks for container.
                if (sNameArg.EndsWith("All"))
                {
                    dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetPackagingMaterialList(ABPDProjectNamesLocations, "packagingmaterial");
                }
                else
                {
                    dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetPackagingMaterialList(ABPDProjectNamesLocations, "container");
                }
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetPhaseWithCell
        /// <summary>
        /// This function creates a list of phases with cell names such as StartPhaseWCell
        /// </summary>
        /// <returns></returns>
        public DataSet GetPhaseWithCell()
        {
            // Always uses the fixed name InternalID:PhaseWCellListData, whatever name GetList was
            // given. The cell dialog notification rebuilds it under that same name.
            if (!dsDynamicLists.Tables.Contains("InternalID:PhaseWCellListData"))
            {
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetPhaseWithCellDynamicList(ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList("InternalID:PhaseWCellListData");
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    // Written through the indexer because the cell notification removes this table
                    // without removing its width, and a rebuild must be able to overwrite it.
                    dyListWidths[dt.TableName] = nWidth;
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetStartAfterConstraintsData
        /// <summary>
        /// This function creates a list of constraints for the operation this data element belongs to
        /// </summary>
        /// <returns></returns>
        public DataSet GetStartAfterConstraintsData(int nOperationID)
        {
            // Outside the unmanaged runtime, no list is built and null is returned.
            if (BPUNM.ABPDUnmanagedAccessManager.IsUnmanagedRuntimeEnvironment)
            {
                if (!dsDynamicLists.Tables.Contains("InternalID:StartAfterConstraintsOperationID"))
                {
                    BPUNM.OpListStartAfterConstraints opListStartAfterConstraints;
                    // The static step ID is narrowed to int for the callback. The table is cached
                    // under a fixed name, so nOperationID matters only when it is first built.
                    opListStartAfterConstraints = BPUNM.ABPDUnmanagedAccessManager.ABPDUnmanagedCallBack.GetStartAfterConstraintsList(((int)lStepID), nOperationID);
                    // A plain Dictionary is used with no sorting. The blank entry under the empty
                    // key is added first.
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    dict.Add("", " ");
                    for (int i = 0; i < opListStartAfterConstraints.comboItem.Length; i++)
                    {
                        // Each combo item holds a key and a value separated by a semicolon:
                        // First;12 shows First and stores 12. An item without a semicolon throws
                        // IndexOutOfRangeException. A repeated key, or an empty key that collides
                        // with the blank entry, throws ArgumentException.
                        string[] sPair = opListStartAfterConstraints.comboItem[i].Split(new char[]{';'});
                        dict.Add(sPair[0],sPair[1]);
                    }

                    if (dict != null)
                    {
                        DataTable dt = ConstructDynamicList("InternalID:StartAfterConstraintsOperationID");
                        int nWidth = 60;
                        string[] slvalues = new string[3];
                        foreach (KeyValuePair<string, string> KVP in dict)
                        {
                            slvalues[0] = KVP.Key;
                            slvalues[1] = KVP.Key;
                            slvalues[2] = KVP.Value;
                            int nWidth2 = 0;
                            acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                            sfFormatter.SetMeasurableCharacterRanges(acr);
                            ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                            if (ar.Length > 0)
                            {
                                nWidth2 = (int)ar[0].GetBounds(g).Width;
                            }
                            if (nWidth < nWidth2)
                            {
                                nWidth = nWidth2;
                            }

                            DataRowCollection drcol = dt.Rows;
                            object[] oValues = slvalues;
                            drcol.Add(oValues);
                        }
                        dyListWidths.Add(dt.TableName, nWidth);
                        return dsDynamicLists;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return dsDynamicLists;
                }
            }
            else return null;
        }
        #endregion

        #region GetUtilityTemperature
        public DataSet GetUtilityTemperature(string sNameArg)
        {
            // GetList never routes to this builder; the utility dialog notification rebuilds it
            // under InternalList:UtilityTemperature.
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetUtitilityTemperature(ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetLaborList
        /// <summary>
        /// This method gets the list for the labor
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetLaborList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Labor entries are read from the project locations only; the key is shown and the
                // value stored.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetLaborList(ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion
        
        #region GetStreamList
        /// <summary>
        /// This method gets the list for the streams
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetStreamList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Stream names for the current static step. Each name serves as display, root name
                // and value, after a leading blank row.
                List<string> lst = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetStreamNameList(ABPDProjectNamesLocations, lStepID);

                if (lst != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    slvalues[0] = " ";
                    slvalues[1] = " ";
                    slvalues[2] = " ";
                    DataRowCollection drcol = dt.Rows;
                    object[] oValues = slvalues;
                    drcol.Add(oValues);

                    foreach (string sValue in lst)
                    {
                        slvalues[0] = sValue;
                        slvalues[1] = sValue;
                        slvalues[2] = sValue;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = sValue.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(sValue, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol2 = dt.Rows;
                        oValues = slvalues;
                        drcol2.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetDynamicListOfUsedStreamNames
        /// <summary>
        /// This method gets a list of stream names that are already in use.
        /// </summary>
        /// <returns></returns>
        public DataSet GetDynamicListOfUsedStreamNames()
        {
            DataTable dt = null;
            if (!dsDynamicLists.Tables.Contains("InternalList:UsedStreamNames"))
            {
                // Reads the same source as GetStreamList but adds no blank row. The streams
                // notification does not drop this table; ListUpdated and ResetCache do.
                List<string> lst = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetStreamNameList(ABPDProjectNamesLocations, lStepID);

                if (lst != null)
                {
                    dt = ConstructDynamicList("InternalList:UsedStreamNames");
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (string sValue in lst)
                    {
                        slvalues[0] = sValue;
                        slvalues[1] = sValue;
                        slvalues[2] = sValue;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = sValue.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(sValue, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                dt = dsDynamicLists.Tables["InternalList:UsedStreamNames"];
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetReactionsList
        /// <summary>
        /// This method gets the reaction list for the reactions
        /// </summary>
        /// <param name="sNameArg"></param>
        /// <returns></returns>
        public DataSet GetReactionsList(string sNameArg)
        {
            if (!dsDynamicLists.Tables.Contains(sNameArg))
            {
                // Reactions come from the project locations; the reaction dialog notification
                // drops and rebuilds this list.
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetReactionsList(ABPDProjectNamesLocations);
                dict.Add("", " ");

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList(sNameArg);
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        if (ar.Length > 0)
                        {
                            nWidth2 = (int)ar[0].GetBounds(g).Width;
                        }
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetStandardStatements
        /// <summary>
        /// This method gets a list of StandardStatements for the Downstream Connecting Statement.
        /// </summary>
        /// <param name="nOperationID"></param>
        /// <returns></returns>
        public DataSet GetStandardStatements(int nOperationID)
        {
            if (!dsDynamicLists.Tables.Contains("InternalID:StandardStatements"))
            {
                // Statements depend on the operation ID and the static step. The table is cached
                // under a fixed name, so later operations get the first build until it is dropped.
                List<string> lst = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetStandardStatementList(nOperationID, ABPDProjectNamesLocations, lStepID);
                if (lst != null)
                {
                    DataTable dt = ConstructDynamicList("InternalID:StandardStatements");
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    slvalues[0] = " ";
                    slvalues[1] = " ";
                    slvalues[2] = " ";
                    DataRowCollection drcol = dt.Rows;
                    object[] oValues = slvalues;
                    drcol.Add(oValues);
                    foreach (string sValue in lst)
                    {
                        // Only the text before the first semicolon is kept, as display, root name
                        // and value: A;B stores A.
                        string[] sValues = sValue.Split(new char[] { ';' });
                        slvalues[0] = sValues[0];
                        slvalues[1] = sValues[0];
                        slvalues[2] = sValues[0];
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = sValues[0].Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        // The range covers only the first part's length but is measured within the
                        // full entry. The width therefore covers just the leading part.
                        ar = g.MeasureCharacterRanges(sValue, fnt, rtLayout, sfFormatter);
                        nWidth2 = (int)ar[0].GetBounds(g).Width;
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }
                        DataRowCollection drcol2 = dt.Rows;
                        oValues = slvalues;
                        drcol2.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region GetRangeDefinitionsList
        /// <summary>
        /// This method gets a list of Ranges for use with Action Range.
        /// </summary>
        /// <returns></returns>
        public DataSet GetRangeDefinitionsList()
        {
            // Not routed from GetList. There is no blank entry, and every key is shown with its
            // value stored.
            if (!dsDynamicLists.Tables.Contains("RangeDefinitionsList"))
            {
                SortedDictionary<string, string> dict = DynamicListDataManger.GetDynamicListDataManagerSingleton().GetRangeList(ABPDProjectNamesLocations);

                if (dict != null)
                {
                    DataTable dt = ConstructDynamicList("RangeDefinitionsList");
                    int nWidth = 60;
                    string[] slvalues = new string[3];
                    foreach (KeyValuePair<string, string> KVP in dict)
                    {
                        slvalues[0] = KVP.Key;
                        slvalues[1] = KVP.Key;
                        slvalues[2] = KVP.Value;
                        int nWidth2 = 0;
                        acr[0].First = 0; acr[0].Length = KVP.Key.Length;
                        sfFormatter.SetMeasurableCharacterRanges(acr);
                        ar = g.MeasureCharacterRanges(KVP.Key, fnt, rtLayout, sfFormatter);
                        nWidth2 = (int)ar[0].GetBounds(g).Width;
                        if (nWidth < nWidth2)
                        {
                            nWidth = nWidth2;
                        }

                        DataRowCollection drcol = dt.Rows;
                        object[] oValues = slvalues;
                        drcol.Add(oValues);
                    }
                    dyListWidths.Add(dt.TableName, nWidth);
                    return dsDynamicLists;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return dsDynamicLists;
            }
        }
        #endregion

        #region SourceDataListUpdateNotification
        /// <summary>
        /// INTERNAL NOTIFICATION
        /// This method is called upon when data is altered
        /// </summary>
        public static void SourceDataListUpdateNotification()
        {
            foreach (IDynamicListManagerUpdate idlmu in lstObjectsToUpdate)
            {
                // Every observer receives null as the list name.
                idlmu.UpdateDynamicLists(null);
            }
        }

        /// <summary>
        /// EXTERNAL NOTIFICATION
        /// This event is called upon by one dialog to update another.
        /// </summary>
        public void SourceDataListUpdateNotification(string sDialogName, DataOperation dop)
        {
            // The early return skips the whole switch, so no dialog's notification rebuilds
            // anything while GlobalValue.NotUpdateStream is set.
            if (GlobalValue.NotUpdateStream)
            {
                //no need to update the streams dialogs.
                return;
            }
            List<string> lstChangedDynLists = new List<string>();
            //Vital: This allows us to show changes by decision of what dialog notified this event
            switch (sDialogName)
            {
                #region PureComponent
                case PureComponentDialogName:
                case MixtureDialogName:
                case CellDialogName:
                case SelectMaterialDialogName:
                    #region Removing the Updated Tables
                    bool bTableExists = false;
                    // Table names are gathered first so that no table is removed while
                    // dsDynamicLists.Tables is being enumerated.
                    foreach (DataTable dt in dsDynamicLists.Tables)
                    {
                        if (lstChangedDynLists.Contains(dt.TableName) == false)
                        {
                            // Collects every MaterialID table except MaterialID:Utility, which has
                            // its own case for the utility dialog.
                            if (dt.TableName.StartsWith("MaterialID")
                                && string.Compare(dt.TableName, "MaterialID:Utility") != 0)
                            {
                                lstChangedDynLists.Add(dt.TableName);
                            }
                            // Only the cell dialog also refreshes the phase-with-cell list, and
                            // only when that table is cached.
                            if (string.Compare(sDialogName, CellDialogName) == 0)
                            {
                                if (dt.TableName.Contains("PhaseWCellListData"))
                                    bTableExists = true;
                            }
                        }
                        else continue;
                    }
                    foreach (string s in lstChangedDynLists)
                    {
                        // Order matters: the old table and width are removed so GetMaterialsList
                        // builds and measures a new one, and the display cache is dropped after
                        // the rebuild.
                        dsDynamicLists.Tables.Remove(s);
                        dyListWidths.Remove(s);
                        GetMaterialsList(s);
                        dyDisplayNameColumnCache.Remove(s);
                    }
                    if (bTableExists)
                    {
                        dsDynamicLists.Tables.Remove("InternalID:PhaseWCellListData");
                        GetPhaseWithCell();
                        dyDisplayNameColumnCache.Remove("InternalID:PhaseWCellListData");
                        lstChangedDynLists.Add("InternalID:PhaseWCellListData");
                    }
                    #endregion

                    //and Starting Over and Updating Work
                    foreach (string s in lstChangedDynLists)
                    {
                        // Observers are told about each rebuilt list, including the phase list
                        // when it was rebuilt.
                        UpdateDynamicLists(s); //Update the host form
                    }
                    break;
                #endregion

                #region Utilities
                case UtilityDialogName:
                    // The utility list is dropped together with its lookup and width, then
                    // rebuilt. Observers are told about MaterialID:Utility whether or not it was
                    // cached.
                    if (dsDynamicLists.Tables.Contains("MaterialID:Utility"))
                    {
                        dsDynamicLists.Tables.Remove("MaterialID:Utility");
                        dyDisplayNameColumnCache.Remove("MaterialID:Utility");
                        dyListWidths.Remove("MaterialID:Utility");
                        GetMaterialsList("MaterialID:Utility");
                    }
                    UpdateDynamicLists("MaterialID:Utility");//Update the host form
                    if (dsDynamicLists.Tables.Contains("InternalList:UtilityTemperature"))
                    {
                        dsDynamicLists.Tables.Remove("InternalList:UtilityTemperature");
                        dyDisplayNameColumnCache.Remove("InternalList:UtilityTemperature");
                        dyListWidths.Remove("InternalList:UtilityTemperature");
                        GetUtilityTemperature("InternalList:UtilityTemperature");
                    }
                    break;
                #endregion

                #region Reactions
                case ReactionDialogName:                                   //All classes must update
                    // The reaction list is rebuilt only if it was cached, but observers are
                    // notified in either case.
                    if (dsDynamicLists.Tables.Contains("InternalID:ReactionID"))
                    {
                        dsDynamicLists.Tables.Remove("InternalID:ReactionID");
                        dyDisplayNameColumnCache.Remove("InternalID:ReactionID");
                        dyListWidths.Remove("InternalID:ReactionID");
                        GetReactionsList("InternalID:ReactionID");
                    }
                    UpdateDynamicLists("InternalID:ReactionID");
                    break;
                #endregion

                #region Equipments
                case EquipmentDialogName:
                case SelectEquipmentDialogName:                                   //All classes must update
                    // Names of every cached EquipmentID table are gathered before any table is
                    // removed.
                    foreach (DataTable dt in dsDynamicLists.Tables)
                    {
                        if (dt.TableName.StartsWith("EquipmentID"))
                        {
                            lstChangedDynLists.Add(dt.TableName);
                        }
                    }
                    foreach (string s in lstChangedDynLists)
                    {
                        dsDynamicLists.Tables.Remove(s);
                        dyDisplayNameColumnCache.Remove(s);
                        dyListWidths.Remove(s);
                        // The emission sources list needs the operation, so it is rebuilt from
                        // dop. It reads EquipmentID:MeasureEquipment, which GetEquipmentList
                        // builds only when it is absent.
                        if (s == "EquipmentID:EmissionsEquipmentSources")
                        {
                            GetEmissionsEquipmentList(s, dop);
                        }
                        else
                        {
                            GetEquipmentList(s);
                        }
                    }
                    // Every observer is told about every rebuilt equipment list, with observers in
                    // the outer loop and lists in the inner one.
                    foreach (IDynamicListManagerUpdate idu in lstObjectsToUpdate)
                    {
                        foreach (string s in lstChangedDynLists)
                        {
                            idu.UpdateDynamicLists(s);
                        }
                    }
                    break;
                #endregion

                #region Streams
                case StreamsDialogName:                                   //All classes must update
                    // Observers are notified only when the stream list was cached; if it was never
                    // built, nothing happens.
                    if (dsDynamicLists.Tables.Contains("InternalID:KeyStreamName"))
                    {
                        dsDynamicLists.Tables.Remove("InternalID:KeyStreamName");
                        dyDisplayNameColumnCache.Remove("InternalID:KeyStreamName");
                        dyListWidths.Remove("InternalID:KeyStreamName");
                        GetStreamList("InternalID:KeyStreamName");
                        foreach (IDynamicListManagerUpdate idu in lstObjectsToUpdate)
                        {
                            idu.UpdateDynamicLists("InternalID:KeyStreamName");
                        }
                    }
                    break;
                #endregion

                #region EmissionModel
                case EmissionModelDialogName:
                    // Emission models are dropped, not rebuilt, so the next GetList call builds
                    // them for that call's operation. No observer is notified here.
                    if (dsDynamicLists.Tables.Contains("InternalID:EmissionModel"))
                    {
                        dsDynamicLists.Tables.Remove("InternalID:EmissionModel");
                        dyDisplayNameColumnCache.Remove("InternalID:EmissionModel");
                        dyListWidths.Remove("InternalID:EmissionModel");
                    }
                    break;
                    #endregion
            }
        }
        #endregion

        #region RegisterForUpdates
        /// <summary>
        /// This method allows a DynamicListChangeNotify object 
        /// to associate itself to this DynamicListManager to allow
        /// the host dialog to be notified when a change has been made to a dynamic list.
        /// </summary>
        /// <param name="idlmu"></param>
        public static void RegisterForUpdates(IDynamicListManagerUpdate idlmu)
        {
            // Registering the same observer again has no effect, so it receives each notification
            // once.
            if (!lstObjectsToUpdate.Contains(idlmu))
            {
                lstObjectsToUpdate.Add(idlmu);
            }
        }
        #endregion

        #region UnregisterForUpdates
        /// <summary>
        /// This method removes the DynamicListChangeNotify Object from this DynamicListManager
        /// </summary>
        /// <param name="idlmu"></param>
        public static void UnregisterForUpdates(IDynamicListManagerUpdate idlmu)
        {
            // Removing an observer that isn't registered leaves the list unchanged.
            lstObjectsToUpdate.Remove(idlmu);
        }
        #endregion

        #region UpdateDynamicLists
        /// <summary>
        /// This method allows an update to call back the method UpdateDynamicLists
        /// for dialogs.
        /// </summary>
        /// <param name="sListName"></param>
        public void UpdateDynamicLists(string sListName)
        {
            // An observer that registers or unregisters while this loop runs changes the list, and
            // List enumeration then throws InvalidOperationException.
            foreach(IDynamicListManagerUpdate idlmu in lstObjectsToUpdate)
            {
                idlmu.UpdateDynamicLists(sListName);
            }
        }
        #endregion     

        public static void CommentsTypeUpdated()
        {
            // Drops the comment-type list so the next GetCommentList call fetches the types again.
            ListUpdated(CommentListName);
        }

        #region ListUpdated
        /// <summary>
        /// This method drops the cached list so that it is rebuilt on next use.
        /// </summary>
        /// <param name="listName"></param>
        public static void ListUpdated(string listName)
        {
            // Does nothing before the singleton exists.
            if (dlmSingleton != null)
            {
                // All three caches for the name are cleared. The next builder call measures anew
                // and GetValueColumn rebuilds its lookup.
                dlmSingleton.dyListWidths.Remove(listName);
                dlmSingleton.dyDisplayNameColumnCache.Remove(listName);
                if (dlmSingleton.dsDynamicLists.Tables.Contains(listName))
                    dlmSingleton.dsDynamicLists.Tables.Remove(listName);
            }
        }
        #endregion    

        #region ResetObservers
        /// <summary>
        /// This method resets the members that update the other members.
        /// </summary>
        public static void ResetObservers()
        {
            // The observer list is static, so this clears observers for every instance.
            lstObjectsToUpdate.Clear();
        }
        #endregion

        #region ResetCache
        /// <summary>
        /// This function clears the cached lists, display name lookups and list widths.
        /// </summary>
        public void ResetCache()
        {
            // Replaces the DataSet instead of clearing it. Callers holding the previous one from
            // GetAllLists or a builder still see the old tables.
            dsDynamicLists = new DataSet();
            dyDisplayNameColumnCache.Clear();
            dyListWidths.Clear();
        }
        #endregion

        #region ConstructDynamicList
        /// <summary>
        /// This method creates a Dynamic List Object.
        /// </summary>
        /// <param name="sName"></param>
        /// <returns></returns>
        private DataTable ConstructDynamicList(string sName)
        {
            DataTable dt = null;
            // An existing table comes back with its rows. Callers that refill it must clear it
            // first, as the refilling methods do.
            if (dsDynamicLists.Tables.Contains(sName))
            {
                dt = dsDynamicLists.Tables[sName];
            }
            else
            {
                dt = dsDynamicLists.Tables.Add(sName);
                if (dt != null)
                {
                    // Every builder adds three-value rows in this column order, and the ItemArray
                    // reads in GetRootNameColumn and GetDisplayNameColumn depend on it.
                    dt.Columns.Add("DisplayNameColumn", Type.GetType("System.String"));
                    dt.Columns.Add("RootNameColumn", Type.GetType("System.String"));
                    dt.Columns.Add("ValueColumn", Type.GetType("System.String"));
                }
            }
            return dt;
        }
        #endregion
    }
}
