using System;
using System.Collections.Generic;
using System.Text;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.ErrorReporter;
using System.Data.OleDb;
using System.Xml;
using BelneLia.BatchPlus.Types;
using System.IO;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Serves up the internal data values and descriptions
    /// for static lists.  These quantities are retrieved
    /// from the database for each static list and return
    /// as a dictionary based on the alias that is given.
    /// These lists will be constructed only as requested.
    /// The lists are cached, so that subsequent request
    /// don't require a read from the database.
    /// 
    /// This class is constructed as a singleton traffic cop
    /// which serves up all *StaticListProvider* objects.  The
    /// client should request one through the factory.
    /// This requirement is to ensure that multiple
    /// instances of each do not get constructed.
    /// </summary>
    public class StaticListDataManager
    {
        /// <summary>
        /// One row of a static list: Key, DisplayName, and InternalValue.
        /// </summary>
        private class ListItem {
            private string m_key,m_displayValue,m_internalValue;
            public ListItem(string key, string displayValue, string internalValue) {
                m_key = key;
                m_displayValue = displayValue;
                m_internalValue = internalValue;
            }

            public string Key {
                get { return m_key; }
            }

            public string DisplayName {
                get { return m_displayValue; }
            }

            public string InternalValue
            {
                get { return m_internalValue; }
            }
        }

        /// <summary>
        /// Contains list type information to dispatch back to the client.
        /// </summary>
        private Dictionary<String, List<ListItem>> sdListsTypes = new Dictionary<string,List<ListItem>>();

        /// <summary>
        /// Private constructor we do not want to construct instances of 
        /// StaticListProvider other than in the factory method defined here.
        /// </summary>
        /// <param name="databasePath"></param>
        private StaticListDataManager(string databasePath) {
            try {
                using (OleDbConnection conn = SQLCommandAdapter.CreateConnection(databasePath)) {
                    conn.Open();
                    string[] projectFields = { "[ListName]", "[Key]", "[DisplayName]" , "[Value]"};
                    string sqlCommand = SQLHelper.CreateSelectSQL("TblStaticListLibrary", projectFields);
                    using (OleDbCommand cmd = new OleDbCommand(sqlCommand, conn)) {
                        using (OleDbDataReader reader = cmd.ExecuteReader()) {
                            int listNameIndex = reader.GetOrdinal("ListName");
                            int keyIndex = reader.GetOrdinal("Key");
                            int displayNameIndex = reader.GetOrdinal("DisplayName");
                            int valueIndex = reader.GetOrdinal("Value");
                            // Rows keep database read order within each list; duplicates are kept
                            // and later lookups return the first match.
                            while (reader.Read()) {
                                // GetString throws on a DBNull column, which lands in the catch
                                // below as a terminating error.
                                string listName = reader.GetString(listNameIndex);
                                if (!sdListsTypes.ContainsKey(listName))
                                    sdListsTypes.Add(listName, new List<ListItem>());
                                ListItem item = new ListItem(reader.GetString(keyIndex), reader.GetString(displayNameIndex), reader.GetString(valueIndex));
                                sdListsTypes[listName].Add(item);
                            }
                        }
                    }
                }

                //add operation mode
                foreach (KeyValuePair<String, Dictionary<string, string>> type in operationModelListType)
                {
                    if (sdListsTypes.ContainsKey(type.Key))
                        sdListsTypes[type.Key].Clear();
                    else
                        sdListsTypes.Add(type.Key, new List<ListItem>());

                    foreach (KeyValuePair<string, string> listItem in type.Value)
                    {
                        // Display name and key are both the entry Name; InternalValue is the entry
                        // Value.
                        sdListsTypes[type.Key].Add(new ListItem(listItem.Key, listItem.Key, listItem.Value));
                    }
                }


            }
            catch (Exception e) {
                // Any failure while loading is reported as terminating; lists already read stay in
                // the instance.
                ErrorReporter.ErrorReporter.ReportError(null, ErrorLevel.Terminating, e.ToString(), true);
            }
        }
        /// <summary>
        /// Factory method to ensure that only one static list provider gets constructed
        /// for an LPD.
        /// </summary>
        /// <param name="databasePath"></param>
        /// <returns></returns>
        private static Dictionary<String, StaticListDataManager> objectPool = new Dictionary<string, StaticListDataManager>();
        /// <summary>
        /// One instance per database path string; paths that differ only in spelling or case
        /// produce separate instances. The pool has no locking.
        /// </summary>
        public static  StaticListDataManager GetStaticListDataManager(string databasePath) {
            if (!objectPool.ContainsKey(databasePath))
                objectPool.Add(databasePath, new StaticListDataManager(databasePath));
            return objectPool[databasePath];
        }

        private const string InternalIDPrefix = "InternalID:";
        
        
        /// <summary>
        /// Filled once by the static constructor and shared by every instance.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> operationModelListType = new Dictionary<string,Dictionary<string,string>>();

        /// <summary>
        /// Runs before the first use of the class; an exception here escapes, since there is no
        /// catch.
        /// </summary>
        static StaticListDataManager()
        {
            //here we generate the Type information
            Stream stream = null;
            System.Xml.XmlReader reader = null;
            try
            {
                System.Reflection.Assembly asmTypes = typeof(OperationsTypeManager).Assembly;	//using the location of the OperationsTypeManager class

                string[] xmlNames = asmTypes.GetManifestResourceNames();

                // Returns null if the resource is missing, and XmlReader.Create then throws.
                stream = asmTypes.GetManifestResourceStream("ABPDTypes.BPBT.xml");

                reader = XmlReader.Create(stream);

                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                // FirstChild is expected to be the BatchPlusTypes element; an XML declaration or
                // comment placed first makes parsing return without loading any lists.
                ParseModelListTypes(doc.FirstChild);
            }
            finally
            {
                if(stream!=null)
                    stream.Close();
                if(reader!=null)
                    reader.Close();
            }
        }

        private static void ParseModelListTypes(XmlNode xmlnParent)
        {
            //First, we see if it is the "BatchPlusTypes" node
            if (xmlnParent == null || xmlnParent.Name != "BatchPlusTypes")
                return;

            foreach (XmlNode nod in xmlnParent.ChildNodes)
            {
                if (nod.Name == "List")
                {
                    //it is a "List"

                    string listName = "";
                    foreach (XmlAttribute xmla in nod.Attributes)
                    {
                        // The warning shows the name read so far, which is empty if Name comes
                        // after the unknown attribute.
                        if (xmla.Name == "Name")
                            listName = xmla.Value;
                        else
                            ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.Warning, "While processing List Element [" + listName + "] the attribute [" + xmla.Name + "] was not recognized.");
                    }

                    Dictionary<string, string> models = new Dictionary<string, string>();

                    foreach (XmlNode nodChild in nod.ChildNodes)
                    {
                        //it is a list entry
                        string nodChildName = "";
                        string nodChildValue = "";

                        // Attributes is null on non-element children such as comments or text, so
                        // only element children are supported here.
                        foreach (XmlAttribute xmla in nodChild.Attributes)
                        {
                            switch (xmla.Name)
                            {
                                case "Name":
                                    nodChildName = xmla.Value;
                                    break;
                                case "Value":
                                    nodChildValue = xmla.Value;
                                    break;
                                default:
                                    string msg = "While processing list entries of List [" + listName + "] the attribute [" + xmla.Name + "] was not recognized.";
                                    ErrorReporter.ErrorReporter.ReportError("OperationsTypeManager", ErrorLevel.Warning, msg);
                                    break;
                            }
                        }

                        // A duplicate entry Name throws from Dictionary.Add.
                        models.Add(nodChildName, nodChildValue);
                    }
                    // A duplicate List Name throws from Dictionary.Add, as does a second List with
                    // no Name (key "").
                    operationModelListType.Add(listName, models);
                }
            }
        }

        /// <summary>
        /// Retrieve the mapping from display value to internal values for
        /// the given list type name.  The list type names are taken from the
        /// values stored on the data element in the ValueAlias table 
        /// column field.
        /// </summary>
        /// <param name="listNameArg"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetListType(string listNameArg) {
            // When several lists are named, a later list overwrites an earlier entry with the same
            // display name.
            string[] listNames = GetListNameArray(listNameArg);
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string listName in listNames) {
                if (sdListsTypes.ContainsKey(listName)) {
                    foreach (ListItem item in sdListsTypes[listName])
                        result[item.DisplayName] = item.InternalValue;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the key for the display value in the given list.
        /// Can return null if the display value does not exist in the list.
        /// </summary>
        /// <param name="listNameArg"></param>
        /// <param name="displayValue"></param>
        /// <returns></returns>
        public string GetKey(string listNameArg, string displayValue) {
            string[] listNames = GetListNameArray(listNameArg);
            foreach (string listName in listNames) {
                if (sdListsTypes.ContainsKey(listName)) {
                    foreach (ListItem item in sdListsTypes[listName]) {
                        // First match wins, searching the lists in the order given.
                        if (item.DisplayName == displayValue)
                            return item.Key;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the display value for the given key.
        /// Can return null if the key doesn not exist in the list asked for.
        /// </summary>
        /// <param name="listNameArg"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public string GetDisplayValue(string listNameArg, string keyValue) {
            string[] listNames = GetListNameArray(listNameArg);
            foreach (string listName in listNames) {
                if (sdListsTypes.ContainsKey(listName)) {
                    foreach (ListItem item in sdListsTypes[listName]) {
                        if (item.Key == keyValue)
                            return item.DisplayName;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a list of string in the order (alphabetical) that the
        /// values occur in the given list.
        /// </summary>
        /// <param name="listNameArg"></param>
        /// <returns></returns>
        public List<string> GetDisplayList(string listNameArg) {
            List<string> result = new List<string>();
            string[] listNames = GetListNameArray(listNameArg);
            foreach (string listName in listNames) {
                if (sdListsTypes.ContainsKey(listName)) {
                    // Items keep their loaded order; nothing here sorts them.
                    foreach (ListItem item in sdListsTypes[listName]) {
                        result.Add(item.DisplayName);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Return a listnameArray based on the listname passed in.
        /// If the listname starts with InternalID: prefix then its a comma separated
        /// list of listnames. Otherwise just return a array with the list itself.
        /// </summary>
        /// <param name="listNameArg"></param>
        /// <returns></returns>
        private string[] GetListNameArray(string listNameArg) {
            string[] result = null;
            // Check to see if it is a comma separated list of listnames
            if (listNameArg.StartsWith(InternalIDPrefix)) {
                // Remove Internal ID Prefix
                listNameArg = listNameArg.Remove(0, InternalIDPrefix.Length);
                // Split list naems
                result = listNameArg.Split(new char[] { ',' });
            }

            // If we this is not a comama seperate list set result to a string array with just the list name.
            if (result == null || result.Length == 0) 
                result = new string[] { listNameArg };
            
            return result;
        }
    }
}
