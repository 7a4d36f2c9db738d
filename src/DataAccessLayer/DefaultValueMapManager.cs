/*
 * Loads two embedded XML tables once per process: a map from encoded default keys to database IDs
 * and table codes, and the built-in default values. The built-in values are joined through that
 * map into a static table keyed by map key. Each project gets one pooled manager from
 * GetDefaultValueMapManager. That manager copies the built-in table and overlays values and units
 * read from the project database's preference table. The static constructor must fill keyMap
 * before GetInternalDefaults runs, and DefaultValueUpdated rebuilds a pooled project's table.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Xml;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;

#endregion Using directives

namespace BelneLia.BatchPlus.DataAccessLayer
{
    #region Public Classes

    /// <summary>
    /// One row of the embedded map. Key is the lookup key, and DatabaseName is the ID matched
    /// against DefaultID in the built-in table or OPDefaultID in the preference table. TableName
    /// picks which of those two sources supplies the primary value. SecondaryDatabaseName, when
    /// set, names the preference row that supplies the secondary value.
    /// </summary>
    public class DefaultValueMap
    {
        #region Constructors

        public DefaultValueMap(UInt64 key, Int64 databaseName, Int64? secondaryDatabaseName, Int64 tableName, string description)
        {
            Key = key;
            DatabaseName = databaseName;
            SecondaryDatabaseName = secondaryDatabaseName;
            TableName = tableName;
            Description = description;
        }

        #endregion Constructors

        #region Public Properties

        public UInt64 Key { get; private set; }

        public Int64 DatabaseName { get; private set; }

        public Int64? SecondaryDatabaseName { get; private set; }

        public Int64 TableName { get; private set; }

        public string Description { get; private set; }

        #endregion Public Properties
    }

    /// <summary>
    /// The resolved default for one map key. Value and UOM hold the primary default, while
    /// SecondaryValue and SecondaryUOM are filled only from preference rows matched through
    /// SecondaryDatabaseName. Any of these can stay null when no source supplied it.
    /// </summary>
    public class DefaultValue
    {
        #region Constructors

        public DefaultValue(UInt64 key, Int64 databaseName, Int64? secondaryDatabaseName)
        {
            Key = key;
            DatabaseName = databaseName;
            SecondaryDatabaseName = secondaryDatabaseName;
        }

        #endregion Constructors

        #region Public Properties

        public UInt64 Key { get; private set; }

        public Int64 DatabaseName { get; private set; }

        public Int64? SecondaryDatabaseName { get; private set; }

        public double? Value { get; set; }

        public string UOM { get; set; }

        public double? SecondaryValue { get; set; }

        public string SecondaryUOM { get; set; }
        #endregion Public Properties
    }

    public class DefaultValueMapManager
    {
        /// <summary>
        /// Process-wide state: one manager per project path, plus the parsed map and the built-in
        /// values by key. The last two are filled only in the static constructor and are only read
        /// afterwards.
        /// </summary>
        private static Dictionary<string, DefaultValueMapManager> objectPool = new Dictionary<string, DefaultValueMapManager>();
        private static SortedDictionary<UInt64, DefaultValueMap> keyMap = new SortedDictionary<ulong, DefaultValueMap>();
        private static SortedDictionary<UInt64, DefaultValue> internalDefaults = new SortedDictionary<UInt64, DefaultValue>();

        private ABPDProjectNamesLocations location;
        private SortedDictionary<UInt64, DefaultValue> defaultValue = new SortedDictionary<UInt64, DefaultValue>();

        private const string XMLRoot = "dataroot";

        private const string DefaultValuesMapNode = "TblDefaultValuesMap";
        private const string KeyNode = "Key";
        private const string DatabaseNameNode = "DatabaseName";
        private const string SecondaryDatabaseNameNode = "SecondaryDatabaseName";
        private const string DescriptionNode = "Description";
        private const string TableNameNode = "TableName";

        private const string InternalDefaultsNode = "TblInternalDefaults";
        private const string DefaultIDNode = "DefaultID";
        private const string DefaultValueNode = "DefaultValue";
        private const string StringDefaultValueNode = "StringDefaultValue";

        /// <summary>
        /// Manifest resource names in the assembly holding DefaultValueMap. If a name does not
        /// match, GetManifestResourceStream yields null and the failure is reported by the static
        /// constructor's catch.
        /// </summary>
        private const string DefaultValuesMapLocation = "DataAccessLayer.DefaultValueMap.TblDefaultValuesMap.xml";
        private const string InternalDefaultsLocation = "DataAccessLayer.DefaultValueMap.TblInternalDefaults.xml";

        /// <summary>
        /// Table codes in the map: entries with 2 take their value from the built-in table, and
        /// entries with 1 take it from the project's preference table.
        /// </summary>
        private const int InternalTableName = 2;
        private const int PreferTableName = 1;

        // Constructors

        static DefaultValueMapManager()
        {
            // Any failure here, such as a missing resource, bad XML or a non-numeric ID, is
            // reported and swallowed. The type still initializes with whatever loaded before the
            // failure.
            try
            {
                using (Stream s = typeof(DefaultValueMap).Assembly.GetManifestResourceStream(DefaultValuesMapLocation))
                using (XmlReader reader = XmlReader.Create(s))
                {
                    //need to read the xml
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);

                    //get root node;
                    XmlNode root = xmlDocument.FirstChild.NextSibling;
                    // The root is taken as the node after the document's first child, so a
                    // declaration or similar node must come before dataroot. Otherwise the name
                    // check fails and no map entries load.
                    if (root != null && root.Name == XMLRoot)
                    {
                        foreach (XmlNode defaultValuesMapNode in root.ChildNodes)
                        {
                            if (String.Compare(defaultValuesMapNode.Name, DefaultValuesMapNode) == 0)
                            {
                                DefaultValueMap dpm = GetDefaultValueMap(defaultValuesMapNode);

                                // A later record with the same Key replaces an earlier one.
                                if (dpm != null)
                                    keyMap[dpm.Key] = dpm;
                            }
                        }
                    }
                }

                // Must follow the map loop, because built-in values reach keys only through map
                // entries with table code 2.
                GetInternalDefaults();
            }
            catch (Exception e)
            {
                ErrorReporter.ErrorReporter.ReportError(
                ResourceKey.GetString("Database"),
                ErrorLevel.Error,
                e.ToString(),
                true,
                false,
                false);
            }
        }

        private static DefaultValueMap GetDefaultValueMap(XmlNode defaultValuesMapNode)
        {
            if (String.Compare(defaultValuesMapNode.Name, DefaultValuesMapNode) != 0)
            {
                return null;
            }

            // Key, database name and table name start at 0, so a record missing one of those
            // elements still yields an entry with 0 there. The HasValue check drops a record only
            // if a conversion left the field without a value. Child elements with other names are
            // ignored.
            UInt64? key = 0;
            Int64? databaseName = 0;
            Int64? secondaryDatabaseName = null;
            string description = null;
            Int64? tableName = 0;

            LanguageManager lm = LanguageManager.GetLanguageManagerSingleton(null);
            foreach (XmlNode defaultValueMapNode in defaultValuesMapNode.ChildNodes)
            {
                switch (defaultValueMapNode.Name)
                {
                    case KeyNode:
                        key = lm.ConvertInternalToULong(defaultValueMapNode.InnerText);
                        break;

                    case DatabaseNameNode:
                        databaseName = lm.ConvertInternalToLong(defaultValueMapNode.InnerText);
                        break;

                    case SecondaryDatabaseNameNode:
                        secondaryDatabaseName = lm.ConvertInternalToLong(defaultValueMapNode.InnerText);
                        break;

                    case DescriptionNode:
                        description = defaultValueMapNode.InnerText;
                        break;

                    case TableNameNode:
                        tableName = lm.ConvertInternalToLong(defaultValueMapNode.InnerText);
                        break;
                }
            }

            DefaultValueMap rm = null;

            if (key.HasValue && databaseName.HasValue && tableName.HasValue)
            {
                rm = new DefaultValueMap(
                    key.Value,
                    databaseName.Value,
                    secondaryDatabaseName,
                    tableName.Value,
                    description);
            }
            return rm;
        }

        /// <summary>
        /// Each TblInternalDefaults record is matched to every table-2 map entry whose DatabaseName
        /// equals its DefaultID, and each match becomes an internalDefaults entry under that map
        /// entry's Key. For example, DefaultID 7 with map entries 100 and 101, both at database 7,
        /// gives two entries sharing one value and unit.
        /// </summary>
        private static void GetInternalDefaults()
        {
            LanguageManager lm = LanguageManager.GetLanguageManagerSingleton(null);

            using (Stream s = typeof(DefaultValueMap).Assembly.GetManifestResourceStream(InternalDefaultsLocation))
            {

                // Computed once before parsing, which is why keyMap must already be filled.
                List<DefaultValueMap> defaultValueMapList = GetDefalutValueMapList(InternalTableName);

                using (XmlReader reader = XmlReader.Create(s))
                {
                    //need to read the xml
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);

                    //get root node;
                    XmlNode root = xmlDocument.FirstChild.NextSibling;

                    List<DefaultValueMap> listDefaultValueMap = new List<DefaultValueMap>();
                    if (root != null && root.Name == XMLRoot)
                    {
                        foreach (XmlNode internalDefaultsNode in root.ChildNodes)
                        {
                            if (String.Compare(internalDefaultsNode.Name, InternalDefaultsNode) == 0)
                            {
                                // The match list is reused across records, so it is cleared for
                                // each record.
                                listDefaultValueMap.Clear();

                                double? dValue = null;
                                string sCurrentUOM = null;

                                foreach (XmlNode defaultValuedNode in internalDefaultsNode.ChildNodes)
                                {
                                    switch (defaultValuedNode.Name)
                                    {
                                        case DefaultIDNode:
                                            // If a record holds several DefaultID elements, the
                                            // matches for all of them accumulate.
                                            long lCurrentDefaultID = Convert.ToInt64(defaultValuedNode.InnerText);
                                            foreach (DefaultValueMap dvm in defaultValueMapList)
                                            {
                                                if (dvm.DatabaseName == lCurrentDefaultID)
                                                {
                                                    listDefaultValueMap.Add(dvm);
                                                }
                                            }
                                            break;
                                        case DefaultValueNode:
                                            // An empty DefaultValue moves on to the next child
                                            // element, leaving the value null instead of parsing
                                            // it.
                                            if (String.IsNullOrEmpty(defaultValuedNode.InnerText))
                                                continue;
                                            dValue = lm.ConvertInternalToDouble(defaultValuedNode.InnerText);
                                            break;
                                        case StringDefaultValueNode:
                                            sCurrentUOM = defaultValuedNode.InnerText;
                                            break;
                                    }
                                }

                                // Entries are built only after all child elements are read, so
                                // element order inside a record does not matter. A key reached by
                                // several records keeps the last one.
                                foreach (DefaultValueMap kp in listDefaultValueMap)
                                {
                                    DefaultValue dv = new DefaultValue(kp.Key, kp.DatabaseName, kp.SecondaryDatabaseName);
                                    dv.Value = dValue;
                                    dv.UOM = sCurrentUOM;
            
                                    internalDefaults[dv.Key] = dv;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the map entries with the given table code in ascending key order, since keyMap
        /// is sorted.
        /// </summary>
        private static List<DefaultValueMap> GetDefalutValueMapList(Int64 tableName)
        {
            List<DefaultValueMap> listDefaultValueMap = new List<DefaultValueMap>();

            foreach (DefaultValueMap kp in keyMap.Values)
            {
                if (kp.TableName == tableName && !listDefaultValueMap.Contains(kp))
                {
                    listDefaultValueMap.Add(kp);
                }
            }
            return listDefaultValueMap;
        }

        private DefaultValueMapManager(ABPDProjectNamesLocations abpdnl)
        {
            location = abpdnl;

            ReLoad();
        }

        // Static Methods

        public static DefaultValueMapManager GetDefaultValueMapManager(ABPDProjectNamesLocations abpdnl)
        {
            // The pool is keyed by FullPathProject, so locations with the same project path share
            // one manager, which keeps the first location it was given.
            if (!objectPool.ContainsKey(abpdnl.FullPathProject))
            {
                objectPool[abpdnl.FullPathProject] = new DefaultValueMapManager(abpdnl);
            }

            return objectPool[abpdnl.FullPathProject];
        }

        public static void DefaultValueUpdated(ABPDProjectNamesLocations abpdnl)
        {
            // A project without a pooled manager is left alone; its first
            // GetDefaultValueMapManager call loads fresh values anyway.
            if (objectPool.ContainsKey(abpdnl.FullPathProject))
            {
                objectPool[abpdnl.FullPathProject].ReLoad();
            }
        }

        #region Public Methods

        public DefaultValue GetDefault(Key key)
        {
            // Lookup uses EncodedKeySegmentType, so keys sharing a segment type resolve to the
            // same default.
            if (key == null)
            {
                return null;
            }

            return GetDefault(key.EncodedKeySegmentType);
        }

        public DefaultValue GetDefault(UInt64 key)
        {
            DefaultValue defVal = null;

            defaultValue.TryGetValue(key, out defVal);

            return defVal;
        }

        /// <summary>
        /// The list is new on each call, but its elements are the manager's own objects. Changing
        /// their properties changes what GetDefault returns until the next ReLoad.
        /// </summary>
        public List<DefaultValue> GetAllDefaultValueList()
        {
            List<DefaultValue> retVal = new List<DefaultValue>();
            retVal.AddRange(defaultValue.Values);
            return retVal;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Rebuilds the table in two layers: copies of the built-in defaults first, then each
        /// preference row applied on top. An OleDbException is reported and leaves the built-in
        /// copies plus any rows already applied. Other exceptions propagate after the connection is
        /// closed.
        /// </summary>
        private void ReLoad()
        {
            defaultValue.Clear();

            foreach (KeyValuePair<UInt64, DefaultValue> kp in internalDefaults)
            {
                // A copy of each built-in entry, so the preference updates below stay with this
                // project and are not kept by the static table across reloads.
                DefaultValue dv = new DefaultValue(kp.Value.Key, kp.Value.DatabaseName, kp.Value.SecondaryDatabaseName);
                dv.Value = kp.Value.Value;
                dv.UOM = kp.Value.UOM;
                defaultValue[kp.Key] = dv;
            }

            //Use the prefer database

            OleDbConnection cn = SQLCommandAdapter.CreateConnection(location.FullPathProject);

            try
            {
                cn.Open();

                string tableName = "[PREFER-OperationDefaults]";

                string[] columnNames = new string[] { "OPDefaultID", "CurrentDefaultValue", "CurrentValueUOM" };
                string selectStatement = SQLHelper.CreateSelectSQL(tableName, columnNames);

                OleDbCommand command = new OleDbCommand(selectStatement, cn);

                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    int defaultIDOrdinal = reader.GetOrdinal(columnNames[0]);
                    int valueOrdinal = reader.GetOrdinal(columnNames[1]);
                    int uomOrdinal = reader.GetOrdinal(columnNames[2]);

                    while (reader.Read())
                    {
                        // value stays null unless SQLHelper.GetValue sets it from the row. A null
                        // unit column likewise stays null. Either way the null is stored.
                        Int64 defaultID = Convert.ToInt64(reader[defaultIDOrdinal]);
                        double? value = null;
                        SQLHelper.GetValue(reader, valueOrdinal, ref value);
                        string uom = null;

                        if (!Convert.IsDBNull(reader[uomOrdinal]))
                        {
                            uom = reader.GetString(uomOrdinal);
                        }
                        UpdatePreferValue(defaultID, value, uom);

                        UpdateSecondaryPreferValue(defaultID, value, uom);
                    }
                }
            }
            catch (OleDbException e)
            {
                ErrorReporter.ErrorReporter.ReportError(
                    ResourceKey.GetString("Database"),
                    ErrorLevel.Error,
                    e.ToString(),
                    true,
                    false,
                    false);
            }
            finally
            {
                cn.Close();
            }
        }

		/// <summary>
		/// Applies one preference row to every table-1 map entry whose DatabaseName matches,
		/// creating the result entry if it is absent. For example, row 12 with value 3.5 and map
		/// entry Key 500 at database 12, table 1, sets defaultValue[500].Value to 3.5.
		/// </summary>
		private void UpdatePreferValue(Int64 defaultID, double? value, string UOM)
		{
            foreach (DefaultValueMap dvm in keyMap.Values)
			{
				if (dvm.DatabaseName == defaultID && dvm.TableName == PreferTableName)
				{
					DefaultValue dv = null;
					if (!defaultValue.ContainsKey(dvm.Key))
					{
						dv = new DefaultValue(dvm.Key, dvm.DatabaseName, dvm.SecondaryDatabaseName);
						defaultValue.Add(dvm.Key, dv);
					}
						
					dv = defaultValue[dvm.Key];

					dv.Value = value;
					dv.UOM = UOM;
				}
			}
		}
		
		/// <summary>
		/// Unlike the primary pass, this ignores TableName: any map entry whose
		/// SecondaryDatabaseName equals the row ID gets the secondary value and unit. An entry
		/// first created here has a null primary Value and UOM.
		/// </summary>
		private void UpdateSecondaryPreferValue(Int64 defaultID, double? value, string UOM)
		{
			foreach (DefaultValueMap dvm in keyMap.Values)
			{
				if (dvm.SecondaryDatabaseName == defaultID)
				{
					DefaultValue dv = null;
					
					if (!defaultValue.ContainsKey(dvm.Key))
					{
						dv = new DefaultValue(dvm.Key, dvm.DatabaseName, dvm.SecondaryDatabaseName);
						defaultValue.Add(dvm.Key, dv);
					}
						
					dv = defaultValue[dvm.Key];

					dv.SecondaryValue = value;
					dv.SecondaryUOM = UOM;

				}
			}
		}
        
        #endregion Private Methods
    }

    #endregion Public Classes
}
