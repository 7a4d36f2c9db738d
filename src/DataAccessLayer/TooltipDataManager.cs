using System;
using System.Data.OleDb;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Operations.Configuration;
using System.Collections.Generic;
using BelneLia.BatchPlus.ErrorReporter;


namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Perform operations performed to generate the tables and retrieve their records.
    /// It specifically handles the query and connections to the required tables.
    /// </summary>
    public class TooltipDataManager
    {
        #region Tables

        //Operation group field information
        private const string T_OPER_GRP_FID_LIB = "TblOperationGroupFieldLibrary";
        //Operation group infromation
        private const string T_OPER_GRP_LIB = "TblOperationGroupLibrary";
        //Field label information
        private const string T_FILD_LAB = "TblFieldLabelLibrary";
        #endregion
        #region Fields
        //Field label which specied a Field label is associated with.
        private const string F_FIELD_LABEL = "[FieldLabel]";
        //This specifies the Field type is associated with a label 
        private const string F_FIELD_TYPE_ID = "[FieldTypeID]";
        //This specifies the GroupIndex with a group of header/data elements.
        private const string F_GROUP_INDEX = "[GroupIndex]";
        //This specifies the GroupType is associated with a label.
        private const string F_GROUP_TYPE_ID = "[GroupTypeID]";
        //This specifies the operation this group applies to
        private const string F_OPERATION_TYPE_ID = "[OperationTypeID]";
        //This specifies what the name of the label is 
        private const string F_FIELD_LABEL_ID = "[FieldLabelID]";
        //This is a key to which group this actually linked to
        private const string F_OPERATION_GRP_ID = "[OperationGroupID]";
        #endregion
        #region Queries
        //Query String to get all the field records.
        private const String QUERY_FIELD_RECORDS = "SELECT "
                                                            + "TblFieldLabelLibrary.FieldLabelID, "
                                                            + "TblFieldLabelLibrary.FieldLabel, "
                                                            + "TblOperationGroupFieldLibrary.FieldTypeID, "
                                                            + "TblOperationGroupLibrary.GroupIndex, "
                                                            + "TblOperationGroupLibrary.GroupTypeID, "
                                                            + "TblOperationGroupLibrary.OperationTypeID "
                                                        
                                                    + "FROM (TblOperationGroupFieldLibrary "
                                                            + "INNER JOIN TblOperationGroupLibrary "
                                                            + "ON TblOperationGroupFieldLibrary.OperationGroupID "
                                                            + "= TblOperationGroupLibrary.OperationGroupID) "
                                                            + "INNER JOIN TblFieldLabelLibrary "
                                                            + "ON TblOperationGroupFieldLibrary.FieldLabelID "
                                                            + "= TblFieldLabelLibrary.FieldLabelID;";
        //Query String to get all the group records.
        private const String QUERY_GROUP_RECORDS = "SELECT "
                                                            + "TblGroupLabelLibrary.GroupLabelID, "
                                                            + "TblGroupLabelLibrary.GroupLabel, "
                                                            + "TblOperationGroupLibrary.OperationTypeID, "
                                                            + "TblOperationGroupLibrary.GroupTypeID, "
                                                            + "TblOperationGroupLibrary.GroupIndex "
                                                        + "FROM TblGroupLabelLibrary "
                                                        + "INNER JOIN TblOperationGroupLibrary "
                                                        + "ON TblGroupLabelLibrary.GroupLabelID "
                                                        + "= TblOperationGroupLibrary.GroupLabelID;";
        #endregion
        #region private fields.

        /// <summary>
        /// Keyed by language database path, so each language database is loaded once.
        /// </summary>
        static Dictionary<string, TooltipDataManager> dyTooltipManagers = new Dictionary<string, TooltipDataManager>();
        static TooltipDataManager scurrentTooltipManager;

        ABPDProjectNamesLocations _location;
        OleDbConnection connection;
        OleDbCommand cmd;
        OleDbDataAdapter adapter;

        Dictionary<TooltipKey, string> _fieldLabelName;
        Dictionary<TooltipKey, string> _groupLabelName;

        System.Data.DataTable _fieldTable;
        System.Data.DataTable _groupTable;

        #endregion

        #region Construction & Initializaiton

        /// <summary>
        /// This is defining a new tootipdatamanager
        /// </summary>
        /// <param name="location"></param>
        public static void ConstructTooltipDataManager(ABPDProjectNamesLocations location)
        {
            // Only makes the manager for this location current; GetTooltipDataManager returns null
            // until this has been called once.
            TooltipDataManager tDataMan = null;

            //to save memory
            if (!dyTooltipManagers.ContainsKey(location.FullPathLanguageDatabase))
            {
                tDataMan = new TooltipDataManager(location);
            }
            else
            {
                tDataMan = dyTooltipManagers[location.FullPathLanguageDatabase];
            }

            scurrentTooltipManager = tDataMan;
        }

        public static TooltipDataManager GetTooltipDataManager()
        {
            return scurrentTooltipManager;
        }

        private TooltipDataManager(ABPDProjectNamesLocations location)
        {
            _location = location;

            _fieldLabelName = new Dictionary<TooltipKey, string>();
            _groupLabelName = new Dictionary<TooltipKey, string>();

            _fieldTable = new System.Data.DataTable();
            _groupTable = new System.Data.DataTable();
            cmd = new OleDbCommand();
            adapter = new OleDbDataAdapter(cmd);

            ResetConnection();

            // Each load opens and closes the shared connection itself; a failed load leaves its
            // table empty and the tooltips fall back to whatever labels were found.
            LoadGroupLabels();
            LoadFieldLabels();

            FillGroupLabelData();
            FillFieldLabelData();

            // Registered only after both tables load without throwing.
            dyTooltipManagers.Add(location.FullPathLanguageDatabase, this);
        }

        #endregion

        /// <summary>
        /// This function will establish a readonly connection to target access database.
        /// </summary>
        private void ResetConnection()
        {
            //connect to database
            connection = SQLCommandAdapter.CreateReadOnlyConnection(_location.FullPathLanguageDatabase);
        }
        /// <summary>
        /// This will construct all the table data from  Group , grouplabel ,grouplabellibrary
        /// </summary>
        /// <returns>false if error; true otherwise</returns>
        private bool LoadGroupLabels()
        {
            bool success = false;
            try
            {
                //open connection and get table records.
                connection.Open();

               //get the fields out from the database.
                cmd.Connection = connection;
                cmd.CommandText = QUERY_GROUP_RECORDS;
                cmd.CommandType = System.Data.CommandType.Text;

                //Dataset(construction , and filling)
                adapter.Fill(_groupTable);

                success = true;
            }
            catch (OleDbException e)
            {
                // error occurred
                ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Severe, e.ToString());
            }
            finally
            {
                // close connection
                connection.Close();
            }
            return success;
        }
        /// <summary>
        /// This will put all the table data from fields , group, and group library
        /// </summary>
        /// <returns>false in case of error</returns>
        private bool LoadFieldLabels()
        {
            //initialize variables
            bool success = false;

            // attempt to query all header information
            try
            {
                // open connection and get header information
                connection.Open();

                // get header fields
                cmd.Connection = connection;
                cmd.CommandText = QUERY_FIELD_RECORDS;
                cmd.CommandType = System.Data.CommandType.Text;

                // fill table
                adapter.Fill(_fieldTable);

                success = true;
            }
            catch (OleDbException e)
            {
                // error occurred
                ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Severe, e.ToString());
            }
            finally
            {
                // close connection
                connection.Close();
            }

            // return result
            return success;
        }
        /// <summary>
        /// This function will take fields table from loadfieldlabels and populate the collection/map
        /// </summary>
        private void FillFieldLabelData()
        {
            foreach (System.Data.DataRow fieldRow in _fieldTable.Rows)
            {
                // Columns are read by position, so they must match the SELECT order in
                // QUERY_FIELD_RECORDS; column 0, the label id, is unused.
                string LabelName = fieldRow[1].ToString();
                string FieldTypeID = fieldRow[2].ToString();
                string GroupIndex = fieldRow[3].ToString();
                string GroupTypeID = fieldRow[4].ToString();
                string OperationTypeID = fieldRow[5].ToString();

                TooltipKey tk = new TooltipKey();
                tk.OperationTypeID = Convert.ToInt32(OperationTypeID);
                tk.GroupTypeID = Convert.ToInt32(GroupTypeID);
                tk.GroupIndex = Convert.ToInt32(GroupIndex);
                tk.FieldTypeID = Convert.ToInt32(FieldTypeID);

                // Later rows with the same key overwrite earlier ones.
                _fieldLabelName[tk] = LabelName;
            }
        }
        /// <summary>
        /// This fill the group records fromt he table generated from LoadGroupLabels
        /// </summary>
        private void FillGroupLabelData()
        {
            foreach (System.Data.DataRow groupRow in _groupTable.Rows)
            {
                // Positions follow QUERY_GROUP_RECORDS, whose order differs from the field query:
                // operation type, group type, then index.
                string LabelName = groupRow[1].ToString();
                string OperationTypeID = groupRow[2].ToString();
                string GroupTypeID = groupRow[3].ToString();
                string GroupIndex= groupRow[4].ToString();

                TooltipKey tk = new TooltipKey();
                tk.OperationTypeID = Convert.ToInt32(OperationTypeID);
                tk.GroupTypeID = Convert.ToInt32(GroupTypeID);
                tk.GroupIndex = Convert.ToInt32(GroupIndex);
                // Group keys use field type 0, matching the lookup in GetTooltipString.
                tk.FieldTypeID = 0;

                _groupLabelName[tk] = LabelName;
            }
        }

        /// <summary>
        /// This will retrieve the tooltip message and return it back to ABPD Main Form and Modules.
        /// </summary>
        /// <param name="kUI"> This is the kUI infomation which is arised from the GPDM and passed to the GUI Module UI events handler</param>
        /// <param name="kDB"> This is the materialized DB version of the group/field could contain the data we are looking for it!</param>
        /// <returns></returns>
        public string GetTooltipString(Key kUI, Key kDB, string divideCharacter)
        {
            // Without a materialized key, the UI key is used for the lookup.
            if (kDB == null) kDB = kUI;

            string lblGroupName = string.Empty;
            string lblFieldName = string.Empty;
            string lblTooltip = string.Empty;

            // This is the info we seek now.
            TooltipKey tk_Field = new TooltipKey();
            tk_Field.OperationTypeID = kDB.OperationTypeID;
            tk_Field.GroupTypeID = kDB.GroupTypeID;
            tk_Field.GroupIndex = kDB.GroupIndex;
            tk_Field.FieldTypeID = kDB.DataElementTypeID;

            TooltipKey tk_Group = new TooltipKey();
            tk_Group.OperationTypeID = kDB.OperationTypeID;
            tk_Group.GroupTypeID = kDB.GroupTypeID;
            tk_Group.GroupIndex = kDB.GroupIndex;
            tk_Group.FieldTypeID = 0;


            // Did we retrieve the data we seek?
            if ( _groupLabelName.ContainsKey(tk_Group)  )
            {
                lblGroupName = _groupLabelName[tk_Group];
            }

            if ( _fieldLabelName.ContainsKey(tk_Field) )
            {
                lblFieldName = _fieldLabelName[tk_Field];
            }
            
            
            // Construct the tooltip information by combining " - " ,label and group label name.
            if (!String.IsNullOrEmpty(lblGroupName) && !String.IsNullOrEmpty(lblFieldName))
            {
                lblTooltip = lblGroupName + divideCharacter + lblFieldName;
            }
            else if( !String.IsNullOrEmpty(lblFieldName) )
            {
                lblTooltip = lblFieldName;
            }
            else
            {
                lblTooltip = lblGroupName;
            }

            return lblTooltip;
        }

    }

    /// <summary>
    /// A dedicated data struct representing the combination of the 4 of attributes.
    /// </summary>
    struct TooltipKey
    {
        int _operationTypeID;

        public int OperationTypeID
        {
            get
            {
                return _operationTypeID;
            }
            set
            {
                _operationTypeID = value;
            }
        }

        int _groupTypeID;

        public int GroupTypeID
        {
            get
            {
                return _groupTypeID;
            }
            set
            {
                _groupTypeID = value;
            }
        }

        int _groupIndex;

        public int GroupIndex
        {
            get
            {
                return _groupIndex;
            }
            set
            {
                // deal with weird grouptindex problem:
                if (value < 0)
                {
                    _groupIndex = 0;
                }
                else
                {
                    _groupIndex = value;
                }
                
            }
        }

        int _fieldTypeID;

        public int FieldTypeID
        {
            get
            {
                return _fieldTypeID;
            }
            set
            {
                _fieldTypeID = value;
            }
        }
    }
}
