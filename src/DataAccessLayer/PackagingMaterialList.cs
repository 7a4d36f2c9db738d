/*
 * Builds the entries behind the application's dynamic lists by reading Access databases through
 * OleDb: packaging materials, output stream names, standard statements, emission control paths,
 * air emission models and a material-to-phase cell map. Each class does all its database work in
 * its constructor and afterwards only hands out the collection it filled through a property, so a
 * new instance is needed to see changed data. Most lists are sorted dictionaries keyed by display
 * name, with the ID stored as a string value. DynamicListHelper supplies the plant ID lookup used
 * by the emission control path list and a file check that reports missing databases.
 */
using BelneLia.BatchPlus.Operations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Reads every row of the ActualPackagingMaterialCommon table in the equipment database and
    /// keeps a name-to-ID map, filtered by the requested source.
    /// </summary>
    public class PackagingMaterialList
    {
        /// <summary>
        /// Keyed by material name with the ID stored as a string, ordered by
        /// SortHelper.StringComparer.
        /// </summary>
        private SortedDictionary<string, string> sdPackagingMaterials = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);

        public PackagingMaterialList(ABPDProjectNamesLocations abpdpnl, string FilterSource)
        {
            OleDbConnection conEquipmentData = new OleDbConnection();
            conEquipmentData.ConnectionString = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathEquipment);
            // TableDirect opens the whole table by name, so all filtering happens in the loop
            // below rather than in SQL.
            OleDbCommand cmdSelect = new OleDbCommand("ActualPackagingMaterialCommon",conEquipmentData);
            cmdSelect.CommandType = CommandType.TableDirect;
            conEquipmentData.Open();
            OleDbDataReader drSelect = cmdSelect.ExecuteReader();

            int ActualPackagingMaterialIDPos = drSelect.GetOrdinal("ActualPackagingMaterialID");
            int PackagingMaterialNamePos = drSelect.GetOrdinal("PackagingMaterialName");
            int PackagingMaterialClassIDPos = drSelect.GetOrdinal("PackagingMaterialClassID");

            while (drSelect.Read())
            {
                string strPackagingMaterialName = drSelect.GetString(PackagingMaterialNamePos);
                int packagingMaterialID = drSelect.GetInt32(ActualPackagingMaterialIDPos);
                int packagingMaterialClassID = drSelect.GetInt32(PackagingMaterialClassIDPos);
                // The filter is matched without regard to case. "container" keeps only rows with
                // class ID 1, "packagingmaterial" keeps every row, and any other value leaves the
                // dictionary empty. A name that occurs twice among the kept rows makes Add throw.
                switch (FilterSource.ToLower())
                {
                    case "container":
                        if (packagingMaterialClassID == 1)
                        {
                            sdPackagingMaterials.Add(strPackagingMaterialName,packagingMaterialID.ToString());
                        }
                        break;
                    case "packagingmaterial":
                            sdPackagingMaterials.Add(strPackagingMaterialName,packagingMaterialID.ToString());
                        break;
                    default: break;
                }
            }
            drSelect.Close();
            conEquipmentData.Close();
        }

        public SortedDictionary<string, string> PackagingMaterials
        {
            get {return sdPackagingMaterials;}
        }
    }

    /// <summary>
    /// This class generates a dynamic list of stream names which are output from the current step and which
    /// are not going to a sink stream destination within in the same equipment unit.
    /// </summary>
    public class StreamNamesDynamicList
    {
        private List<string> lstStreamNames = new List<string>();
		/// <summary>
		/// The list belongs to the StreamManager for this step, so changes made through either
		/// object are seen by the other.
		/// </summary>
		public StreamNamesDynamicList(ABPDProjectNamesLocations abpdpnl, long stepID)
		{
            BelneLia.BatchPlus.ApplicationABPD.StreamManager sm = BelneLia.BatchPlus.ApplicationABPD.StreamManager.GetStreamManager(abpdpnl, stepID);
            this.lstStreamNames = sm.StreamNames; //not a copy!
		}

        //**************
        // Properties
        //**************
        public List<string> StreamNames
        {
            get { return lstStreamNames; }
        }
    }
    
    ///<summary>This class generates a dynamic list of standard statements based on the current step</summary>
	public class StandardStatementsDynamicList
	{
        private List<string> lstStandardStatements = new List<string>();
		/// <summary>
		/// Finds the operating instructions template assigned to the step, then lists the standard
		/// statement IDs for that template, with the preferred ones first. Each entry is the ID
		/// followed by ";associated;", so ID 42 becomes "42;associated;". The list stays empty when
		/// the step's template path or name is DBNull or when no template matches.
		/// </summary>
		public StandardStatementsDynamicList(long lOperationID ,ABPDProjectNamesLocations abpdpnl, long lStepID)
		{
			string strOperatingInstructionsDatabase,strStepDatabase;
            // These empty-string start values are kept if the step is never found, so the ToString
            // calls further down still have an object to work on.
            object objOperatingInstructions_Template_Path = "";
		    object objOperatingInstructions_Template_Name = "";
            // Set again once the step row is read: the template lookup below runs only when
            // neither the path nor the name is DBNull.
            DBNull operatingInstructionsTemplatePath = objOperatingInstructions_Template_Path as DBNull;
            DBNull operatingInstructionsTemplateName = objOperatingInstructions_Template_Name as DBNull;
            int iOITID = 0;
		
			//get the OperatingInstructionsTablepath and StepTableDatabase from method temp directory
			if(abpdpnl.FullPathOperationInstructions!=null)
			{
				strOperatingInstructionsDatabase = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathOperationInstructions);
			}
			else
			{
                // With no configured path, OperatingInstructions.mdb is taken relative to the
                // current working directory.
                strOperatingInstructionsDatabase = SQLCommandAdapter.GenerateConnectionString(".\\OperatingInstructions.mdb");
			}
			strStepDatabase = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathStepDatabase);
			//Get the definition file
			OleDbConnection conStepData= new OleDbConnection();
			conStepData.ConnectionString = strStepDatabase;
			OleDbCommand cmdSelect = new OleDbCommand("Step", conStepData);
			cmdSelect.CommandType = CommandType.TableDirect;
			conStepData.Open();
			OleDbDataReader drSelect = cmdSelect.ExecuteReader();
			int iStepIDPos = drSelect.GetOrdinal("StepID");
			int OperatingInstructionsTemplatePathPos = drSelect.GetOrdinal("OperatingInstructionsTemplatePath");
			int OperatingInstructionsTemplateNamePos = drSelect.GetOrdinal("OperatingInstructionsTemplateName");
			// Scans the whole Step table. If several rows share the step ID, the last one read
			// wins. If none match, both objects keep their empty-string values, which are not
			// DBNull, so the template lookup still runs and can match only a template whose path
			// and name are empty strings.
			while(drSelect.Read()) 
			{ 
				if(drSelect.GetInt32(iStepIDPos)== lStepID)
				{
					objOperatingInstructions_Template_Path = drSelect.GetValue(OperatingInstructionsTemplatePathPos);
					objOperatingInstructions_Template_Name = drSelect.GetValue(OperatingInstructionsTemplateNamePos);
				}
			}
			drSelect.Close();
			conStepData.Close();
			operatingInstructionsTemplatePath = objOperatingInstructions_Template_Path as DBNull;
			operatingInstructionsTemplateName = objOperatingInstructions_Template_Name as DBNull;
			if(operatingInstructionsTemplatePath==null && operatingInstructionsTemplateName==null)
			{
				OleDbConnection conOperatingInstructionsDatabase= new OleDbConnection();
				conOperatingInstructionsDatabase.ConnectionString = strOperatingInstructionsDatabase;
				OleDbCommand cmdSelectFromOIDB = new OleDbCommand("OperatingInstructionsTemplates",conOperatingInstructionsDatabase);
				cmdSelectFromOIDB.CommandType = CommandType.TableDirect;
				conOperatingInstructionsDatabase.Open();
				OleDbDataReader drSelectFromOIDB = cmdSelectFromOIDB.ExecuteReader();
				int OperatingInstructionsTemplatePathColumnPos= drSelectFromOIDB.GetOrdinal("OperatingInstructionsTemplatePath");
				int OperatingInstructionsTemplateNameColumnPos = drSelectFromOIDB.GetOrdinal("OperatingInstructionsTemplateName");
                int OperatingInstructionsTemplateIDColumnPos = drSelectFromOIDB.GetOrdinal("OperatingInstructionsTemplateID");
				// Compares both path and name with each template row as text; when more than one
				// row matches, the ID of the last one read is used.
				while(drSelectFromOIDB.Read()) 
				{ 
					string strOperatingInstructions_Template_Path = 
					drSelectFromOIDB.GetString(OperatingInstructionsTemplatePathColumnPos);
					string strOperatingInstructions_Template_Name = 
					drSelectFromOIDB.GetString(OperatingInstructionsTemplateNameColumnPos);
                    int oitID = drSelectFromOIDB.GetInt32(OperatingInstructionsTemplateIDColumnPos);
					if(strOperatingInstructions_Template_Path == objOperatingInstructions_Template_Path.ToString() && 
						strOperatingInstructions_Template_Name == objOperatingInstructions_Template_Name.ToString())
					{
                        iOITID = oitID;
					}
                }

                // iOITID stays 0 when no template matched, and in that case neither statement
                // query runs.
                if (iOITID > 0)
                {
                    // OleDb binds parameters by position rather than by name, so these three
                    // values must be added in the order the query expects; false is passed for the
                    // dss parameter.
                    OleDbCommand cmdPreferSelect = new OleDbCommand("QryPreferFrequentlyUsedStandardStatements", conOperatingInstructionsDatabase);
                    cmdPreferSelect.CommandType = CommandType.StoredProcedure;
                    cmdPreferSelect.Parameters.AddWithValue("oitid", iOITID);
                    cmdPreferSelect.Parameters.AddWithValue("oid", lOperationID);
                    cmdPreferSelect.Parameters.AddWithValue("dss", false);

                    OleDbCommand cmdAllSelect = new OleDbCommand("QryOperatingInstructionsStandardStatements", conOperatingInstructionsDatabase);
                    cmdAllSelect.CommandType = CommandType.StoredProcedure;
                    cmdAllSelect.Parameters.Clear();
                    cmdAllSelect.Parameters.AddWithValue("oitid", iOITID);

                    // The preferred statements are read to the end and their reader closed before
                    // the full list is read over the same open connection.
                    OleDbDataReader preferredDR = cmdPreferSelect.ExecuteReader();
                    int ssidPreferPos = preferredDR.GetOrdinal("StandardStatementID");
                    int ssorderPos = preferredDR.GetOrdinal("StandardStatementOrder");
                    int defaultPos = preferredDR.GetOrdinal("DefaultStandardStatement");
                    while (preferredDR.Read())
                    {
                        string preferredValue = preferredDR.GetString(ssidPreferPos);
                        
                        string str = preferredValue + ";associated;";

                        lstStandardStatements.Add(str);
                    }
                    preferredDR.Close();

                    OleDbDataReader allDR = cmdAllSelect.ExecuteReader();
                    int ssidAllPos = allDR.GetOrdinal("StandardStatementID");
                    while (allDR.Read())
                    {
                        string allValue = allDR.GetString(ssidAllPos);
                        string str = allValue + ";associated;";
                        // No check against the preferred entries is made, so a statement returned
                        // by both queries appears twice, once in each section of the list.
                        lstStandardStatements.Add(str);
                    }
                    allDR.Close();
                }
                conOperatingInstructionsDatabase.Close();
			}
		}	
        public List<string> StandardStatements
        {
            get { return lstStandardStatements; }
        }
	}

    public class EmissionControlPathDynamicList
    {
        private SortedDictionary<string,string> IDNameDictionary;

        /// <summary>
        /// Resolves the step's plant first, then lists the emission control paths defined for that
        /// plant, keyed by path name. When the plant lookup fails, the query runs with -1 as the
        /// plant ID.
        /// </summary>
        public EmissionControlPathDynamicList(long lStepID, ABPDProjectNamesLocations anpdpnl)
        {
            IDNameDictionary = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);

            int iPlantID = DynamicListHelper.GetPlantID(lStepID, anpdpnl.FullPathStepDatabase);
  
            OleDbConnection conPRJData = SQLCommandAdapter.CreateReadOnlyConnection(anpdpnl.FullPathProject);
            OleDbDataReader drSelect = null;
            try
            {
                conPRJData.Open();
                OleDbCommand cmdQry = new OleDbCommand("SELECT [EmissionControlPathID], [EmissionControlPathName] FROM [TblEmissionControlPath] WHERE [PlantID] = ?", conPRJData);
                cmdQry.Parameters.AddWithValue("PlantID", iPlantID);
                drSelect = cmdQry.ExecuteReader();
                int iEmissionControlPathIDPos = drSelect.GetOrdinal("EmissionControlPathID");
                int EmissionControlPathNamePos = drSelect.GetOrdinal("EmissionControlPathName");
   
                while(drSelect.Read()) 
                {
                    // GetValue followed by ToString accepts any column type, so both the ID and
                    // the name are stored as text.
                    IDNameDictionary.Add(drSelect.GetValue(EmissionControlPathNamePos).ToString(), drSelect.GetValue(iEmissionControlPathIDPos).ToString());
                }
            }
            catch
            {
                // Any failure, including a repeated path name making Add throw, leaves an empty
                // list rather than a partly filled one.
                IDNameDictionary.Clear();
            }
            finally
            {
                // The reader is still null if the failure came before ExecuteReader; both objects
                // are handed to SQLHelper.Close in every case.
                SQLHelper.Close(conPRJData, drSelect);
            }
        }

        public SortedDictionary<string, string> EmissionControlPathList
        {
            get { return IDNameDictionary; }
        }
    }


    public class EmissionControlModelDynamicList
    {
        private SortedDictionary<string, string> NameIDDictionary;

        /// <summary>
        /// The OperationID argument is compared with the OperationTypeID column of the
        /// correspondence library.
        /// </summary>
        public EmissionControlModelDynamicList(ABPDProjectNamesLocations anpdpnl, int OperationID)
        {
            NameIDDictionary = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);

            OleDbConnection conPRJData = SQLCommandAdapter.CreateReadOnlyConnection(anpdpnl.FullPathProject);
            OleDbDataReader drSelect = null;
            try
            {
                conPRJData.Open();

                // DISTINCT drops repeated ID-and-name pairs, but one name paired with two IDs
                // still yields two rows. The second Add then throws, and the catch below empties
                // the list.
                OleDbCommand cmdQry = new OleDbCommand("SELECT DISTINCT [AirEmissionModelID], [AirEmissionModelName] FROM [AirEmissionCorrespondenceLibrary] WHERE [OperationTypeID] = ?", conPRJData);
                cmdQry.Parameters.AddWithValue("OperationTypeID", OperationID);
                drSelect = cmdQry.ExecuteReader();
                int AirEmissionModelNamePos = drSelect.GetOrdinal("AirEmissionModelName");
                int AirEmissionModelIDPos = drSelect.GetOrdinal("AirEmissionModelID");

                while (drSelect.Read())
                {
                    NameIDDictionary.Add(drSelect.GetValue(AirEmissionModelNamePos).ToString(), drSelect.GetValue(AirEmissionModelIDPos).ToString());
                }
            }
            catch
            {
                NameIDDictionary.Clear();
            }
            finally
            {
                SQLHelper.Close(conPRJData, drSelect);
            }
        }

        public SortedDictionary<string, string> EmissionControlModelList
        {
            get { return NameIDDictionary; }
        }
    }

    /// <summary>
    /// Maps material names to the phase cell they belong to, linking a material and a cell through
    /// an equal ID, and always ends with fixed entries for three standard phases.
    /// </summary>
    public class PhaseWithCellDynamicList
    {
        private SortedDictionary<string, string> sdMaterials = new SortedDictionary<string,string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);
        private SortedDictionary<string, string> sdCells = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);
        private SortedDictionary<string, string> sdTemp = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);
        /// <summary>
        /// Unlike the other dictionaries here, this one uses the default string comparer instead of
        /// SortHelper.StringComparer.
        /// </summary>
        private SortedDictionary<string, string> sdPhaseWCell = new SortedDictionary<string,string>();
        public PhaseWithCellDynamicList(ABPDProjectNamesLocations abpdpnl)
        {
            string strStepDatabase,strMaterialDatabase;

            strStepDatabase = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathStepDatabase);
            strMaterialDatabase = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathMaterial);

            OleDbConnection conMaterialData= new OleDbConnection();
            conMaterialData.ConnectionString = strMaterialDatabase;
            OleDbConnection conStepData= new OleDbConnection();
            conStepData.ConnectionString = strStepDatabase;

            //verify phase to make sure phase is populated in material db and cells are maintained
            OleDbCommand cmdSelectCell = new OleDbCommand("CellType", conStepData);
            cmdSelectCell.CommandType = CommandType.TableDirect;
            conStepData.Open();
            OleDbDataReader drSelect = cmdSelectCell.ExecuteReader();
            int iCellIDPos = drSelect.GetOrdinal("CellID");
            int iCellPhsPos = drSelect.GetOrdinal("CellPhase");
            // sdTemp maps each cell's phase name to its cell ID as text. Rows with a null CellID
            // are skipped, and a phase name seen twice makes Add throw.
            sdTemp.Clear();
            while(drSelect.Read()) 
            { 
                object objCellId = drSelect.GetValue(iCellIDPos);
                if (!(objCellId is DBNull))
                {
                    // GetString needs CellPhase to be a non-null text value on every row that has
                    // a CellID.
                    string str = drSelect.GetString(iCellPhsPos);
                    sdTemp.Add(str, objCellId.ToString());
                }
            }
            drSelect.Close();
            conStepData.Close();

            // With no cells at all, the material database is never opened and only the fixed phase
            // entries below are returned.
            if (sdTemp.Count > 0)
            {
                OleDbCommand cmdSelect = new OleDbCommand("ActualMaterialCommon", conMaterialData);
                cmdSelect.CommandType = CommandType.TableDirect;
                conMaterialData.Open();
                drSelect = cmdSelect.ExecuteReader();

                int iMaterialIDPos = drSelect.GetOrdinal("MaterialID");
                int MaterialNamePos = drSelect.GetOrdinal("MaterialName");
                int iMaterialTypeIDPos = drSelect.GetOrdinal("MaterialTypeID");

                while (drSelect.Read())
                {

                    string strMaterialName = drSelect.GetString(MaterialNamePos);
                    int materialID = drSelect.GetInt32(iMaterialIDPos);
                    int materialTypeID = drSelect.GetInt32(iMaterialTypeIDPos);
                    // Only materials of type 3 are taken into the phase mapping.
                    if (materialTypeID == 3)
                    {
                        sdMaterials.Add(strMaterialName, materialID.ToString());
                    }
                }
                    
                drSelect.Close();
                conMaterialData.Close();

                //Remove materials which are not allocated to any cell
                SortedDictionary<string, string> sdRemove = new SortedDictionary<string, string>(BelneLia.BatchPlus.Utility.SortHelper.StringComparer);

                // Removals are first gathered in a separate dictionary, because removing entries
                // from sdMaterials while enumerating it would throw InvalidOperationException.
                foreach (KeyValuePair<string, string> kvp in sdMaterials)
                {
                    if (!sdTemp.ContainsValue(kvp.Value))
                        sdRemove.Add(kvp.Key, kvp.Value);
                }
                    

                foreach (KeyValuePair<string, string> kvpRemove in sdRemove)
                        sdMaterials.Remove(kvpRemove.Key);
                    
                //map materials to the cells 
                foreach (KeyValuePair<string, string> kvpMaterial in sdMaterials)
                {
                    // A material whose ID equals a cell's ID is mapped to that cell's phase name,
                    // and the ContainsKey check keeps the first such cell in sorted phase order.
                    // For example, a material Water with ID 7 and a cell with phase Liquid2 and ID
                    // 7 give Water mapped to Liquid2.
                    foreach (KeyValuePair<string, string> kvpCellType in sdTemp)
                    {
                        if (kvpMaterial.Value == kvpCellType.Value && !sdPhaseWCell.ContainsKey(kvpMaterial.Key))
                        {
                            sdPhaseWCell.Add(kvpMaterial.Key, kvpCellType.Key);
                        }
                    }
                }
            }
            //hard code Gas cell, Liquid1 cell and Solid cell mapping to 3 phases. Can not change even if the user changes the phase name.
            sdPhaseWCell["Gas"] = "Gas";
            // The indexer overwrites any entry the loop made under the keys Gas, Liquid and Solid,
            // so these three fixed mappings always take precedence.
            sdPhaseWCell["Liquid"] = "Liquid1";
            sdPhaseWCell["Solid"] = "Solid";
        }

        public SortedDictionary<string, string> PhaseWithCellList
        {
            get { return sdPhaseWCell; }
        }
    }

    public class DynamicListHelper
    {
        /// <summary>
        /// Returns the PlantID of the given step, or -1 on any failure. A missing step makes
        /// ExecuteScalar return null and the int cast throw, and a DBNull or non-Int32 value throws
        /// as well; all of these are caught here.
        /// </summary>
        public static int GetPlantID(long lStepID, string stepDBPath)
        {
            int plantID = -1;
            OleDbConnection conStepData = SQLCommandAdapter.CreateReadOnlyConnection(stepDBPath);
            try
            {
                conStepData.Open();
                OleDbCommand cmdSelect = new OleDbCommand("SELECT [PlantID] FROM [Step] WHERE [StepID] = ?", conStepData);
                cmdSelect.Parameters.AddWithValue("StepID", lStepID);
                plantID = (int)cmdSelect.ExecuteScalar();
            }
            catch
            {
                plantID = -1;
            }
            finally
            {
                conStepData.Close();
            }
            return plantID;
        }

        /// <summary>
        /// Returns false and reports an error naming the path when the file cannot be found.
        /// File.Exists also returns false for a null or empty path, or one the caller may not
        /// check, so those cases are reported the same way.
        /// </summary>
        public static bool IsExisted(string path)
        {
            bool IsExist = true;
            if (!File.Exists(path))
            {
                IsExist = false;
                string errorSource = ResourceKey.GetString("Database");
                string errorMessage = ResourceKey.GetFormattedString("FileNotFound", path);
                BelneLia.BatchPlus.ErrorReporter.ErrorReporter.ReportError(errorSource, BelneLia.BatchPlus.ErrorReporter.ErrorLevel.Error, errorMessage, true, false, true);
            }
            return IsExist;
        }

    }
}
