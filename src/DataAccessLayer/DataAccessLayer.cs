/*
 * Loads lookup tables from the project, material, step and equipment databases through OLE DB,
 * mostly keyed by display text with a numeric ID, turned into a string, as the value. Each class
 * does all of its reading in its constructor and exposes the result as a
 * SortedDictionary<string,string> ordered and matched by SortHelper.StringComparer. Every
 * constructor follows the same path: build a connection string from a path on
 * ABPDProjectNamesLocations, open a connection, run a table-direct read, a stored query or a SQL
 * text command, copy rows into the dictionary, then close the reader and the connection.
 * MaterialDynamicList and EquipmentDynamicList choose which rows to keep from a FilterSource
 * string, and EquipmentDynamicList first reads the Step table to find the plant that owns the
 * step. The classes share no state; each instance fills its dictionaries once, and the properties
 * hand back those same dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Maps each comment description in TblCommentLibrary to its CommentTypeID, read once from the
    /// project database when the object is built.
    /// </summary>
    public class CommentDynamicList        
    {
        /// <summary>
        /// Key is the Description text and value is the CommentTypeID as a decimal string; key
        /// order and key equality both come from SortHelper.StringComparer.
        /// </summary>
        SortedDictionary<string, string> sdComments = new SortedDictionary<string,string>(SortHelper.StringComparer);

        /// <summary>
        /// Reads every row of TblCommentLibrary synchronously, so any database or schema error
        /// surfaces as an exception from this constructor and no partly built object is returned.
        /// </summary>
        public CommentDynamicList(ABPDProjectNamesLocations abpdpnl)
        {

            // The project database path, not the material or step one, is the source for comment
            // types.
            string sCnmProject = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathProject);
            OleDbConnection cnProject = new OleDbConnection();
            cnProject.ConnectionString = sCnmProject;
            OleDbCommand cmdProject = new OleDbCommand("TblCommentLibrary", cnProject);
            // With TableDirect the command text is taken as a table name and every row is
            // returned, so no filtering or ordering happens in the database; ordering comes only
            // from the dictionary's comparer.
            cmdProject.CommandType = System.Data.CommandType.TableDirect;
            cnProject.Open();

            OleDbDataReader readerProject = cmdProject.ExecuteReader();
            // Ordinals are resolved once before the loop; GetOrdinal throws if the table lacks a
            // column with that name.
            int iordDescriptionAdpter = readerProject.GetOrdinal("Description");
            int iordIDAdpter = readerProject.GetOrdinal("CommentTypeID");

            while (readerProject.Read())
            {
              // GetString and GetInt32 do not convert, so a null Description or CommentTypeID, or
              // a column of another type, throws here.
              string sDescription = readerProject.GetString(iordDescriptionAdpter);
              int iCommtID = readerProject.GetInt32(iordIDAdpter);
              string sCommtID = iCommtID.ToString();

              // Example: a row with Description "Hold" and CommentTypeID 7 becomes the entry
              // "Hold" to "7". A second row whose Description the comparer treats as equal makes
              // Add throw ArgumentException.
              this.sdComments.Add(sDescription, sCommtID);
            }
        
            readerProject.Close();
            cnProject.Close();

        }

        /// <summary>
        /// Returns the field itself rather than a copy, so a caller that edits the dictionary
        /// changes what later callers of this property see.
        /// </summary>
        public SortedDictionary<string,string> Comments
        {
            get
            {
                return (this.sdComments);
            }
        }
    }

    /// <summary>
    /// Maps each StreamCategory name in StreamCategoryTable of the project database to its
    /// StreamCategoryID, using the same read pattern as CommentDynamicList.
    /// </summary>
    public class StreamCategoryDynamicList                    
    {
        SortedDictionary<string, string> sdStreamCategories = new SortedDictionary<string, string>(SortHelper.StringComparer);

        public StreamCategoryDynamicList(ABPDProjectNamesLocations abpdpnl)
        {

            string sCnmProject = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathProject);
            OleDbConnection cnProject = new OleDbConnection();
            cnProject.ConnectionString = sCnmProject;
            // Reads the whole table directly; rows are not filtered, so every category in the
            // project database ends up in the list.
            OleDbCommand cmdProject = new OleDbCommand("StreamCategoryTable", cnProject);
            cmdProject.CommandType = System.Data.CommandType.TableDirect;
            cnProject.Open();

            OleDbDataReader readerProject = cmdProject.ExecuteReader();
            // The category text becomes the key and StreamCategoryID the value, so lookups go from
            // the shown name to the ID.
            int iordDescriptionAdpter = readerProject.GetOrdinal("StreamCategory");
            int iordIDAdpter = readerProject.GetOrdinal("StreamCategoryID");


            while (readerProject.Read())
            {
                string sDescription = readerProject.GetString(iordDescriptionAdpter);
                int iCatgID = readerProject.GetInt32(iordIDAdpter);
                string sCatgID = iCatgID.ToString();


                // A null category name or ID throws in the typed getters above, and a repeated
                // name makes Add throw ArgumentException.
                this.sdStreamCategories.Add(sDescription, sCatgID);
            }

            readerProject.Close();
            cnProject.Close();


        }

        /// <summary>
        /// Same dictionary instance that the constructor filled, sorted by
        /// SortHelper.StringComparer.
        /// </summary>
        public SortedDictionary<string, string> StreamCategories
        {
            get
            {
                return (this.sdStreamCategories);
            }
        }
    }


    /// <summary>
    /// Maps reaction data set names to IDs from ReactionDataSetTable in the material database.
    /// Unlike the comment and stream category lists, it skips rows with a null name or ID and keeps
    /// the first row when a name repeats, so bad or duplicate rows do not stop construction.
    /// </summary>
    public class ReactionDynamicList
    {
        List<string> lstFilter = new List<string>();
        SortedDictionary<string, string> sdRxnDataSets = new SortedDictionary<string, string>(SortHelper.StringComparer);
        public ReactionDynamicList(ABPDProjectNamesLocations abpdpnl)
        {
            string sCnmMat = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathMaterial);

            OleDbConnection cnMat = new OleDbConnection();
            cnMat.ConnectionString = sCnmMat;

            OleDbCommand cmdMat = new OleDbCommand("ReactionDataSetTable", cnMat);
            cmdMat.CommandType = System.Data.CommandType.TableDirect;
            cnMat.Open();

            OleDbDataReader readerMat = cmdMat.ExecuteReader();

            int iordRxnDataSetName = readerMat.GetOrdinal("ReactionDataSetName");
            int iordRxnDataSetID = readerMat.GetOrdinal("ReactionDataSetID");

            while (readerMat.Read())
            {
                // GetValue returns DBNull.Value for a null column instead of throwing, which is
                // what lets the null check below work without typed getters.
                object objRxnDataSetName = readerMat.GetValue(iordRxnDataSetName);
                object objRxnDataSetID = readerMat.GetValue(iordRxnDataSetID);
                // The as-cast yields null whenever the value is not DBNull, so both variables
                // being null means both columns hold real values.
                DBNull dbNullInString = objRxnDataSetName as DBNull;
                DBNull dbNullInInt = objRxnDataSetID as DBNull;
                if ((dbNullInString == null) && (dbNullInInt == null))
                {
                    // Example: rows ("Set A", 3) then ("Set A", 9) leave only "Set A" to "3"; the
                    // second row is skipped, not merged.
                    if (!this.sdRxnDataSets.ContainsKey(objRxnDataSetName.ToString()))
                    {
                        // ToString is used on both values, so the ID column need not be an Int32
                        // as it must be in the other lists.
                        this.sdRxnDataSets.Add(objRxnDataSetName.ToString(), objRxnDataSetID.ToString());
                    }
                }


            }

            readerMat.Close();
            cnMat.Close();
        }


        /// <summary>
        /// Holds only rows where both name and ID were present, one entry per distinct name as
        /// judged by the comparer.
        /// </summary>
        public SortedDictionary<string, string> RxnDataSets
        {
            get
            {
                return (this.sdRxnDataSets);
            }
        }

    }

    /// <summary>
    /// Builds a material name to MaterialID list from the material database, filtered by the
    /// comma-separated or single keyword passed as FilterSource. The keyword picks among a cell
    /// filter, material-type filters, phase-aware filters and a utility list; a keyword matching
    /// none of them leaves Materials empty.
    /// </summary>
    public class MaterialDynamicList
    {
        List<string> lstFilter = new List<string>();
        SortedDictionary<string, string> sdMaterials = new SortedDictionary<string, string>(SortHelper.StringComparer);
        /// <summary>
        /// Receives a copy of the materials left after the cell filter, taken before the type 1 and
        /// type 2 materials of the combined keyword are added.
        /// </summary>
        SortedDictionary<string, string> sdCells = new SortedDictionary<string, string>(SortHelper.StringComparer);
        /// <summary>
        /// Scratch map from CellPhase to CellID, read from the CellType table in the step database
        /// and used only to decide which type-3 materials count as cells.
        /// </summary>
        SortedDictionary<string, string> sdTemp = new SortedDictionary<string, string>(SortHelper.StringComparer);
        
        /// <summary>
        /// FilterSource must not be null, since it is split and lowered before any check.
        /// Comparisons are made on the lowered whole string, so "PureComponent" behaves like
        /// "purecomponent", but "mixture,purecomponent" matches none of the fixed combinations
        /// below.
        /// </summary>
        public MaterialDynamicList(ABPDProjectNamesLocations abpdpnl, string FilterSource)
        {

            string sCnmStep = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathStepDatabase);
            string sCnmMat = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathMaterial);

            OleDbConnection cnMat = new OleDbConnection();
            cnMat.ConnectionString = sCnmMat;

            OleDbConnection cnStep = new OleDbConnection();
            cnStep.ConnectionString = sCnmStep;

            // Example: "purecomponent,mixture,cell" splits into three items, the third equals
            // "cell", so bCell becomes true and the cell branch runs before the material-type
            // branch.
            string[] sCategory = FilterSource.Split(',');
            bool bCell = false;
            foreach (string str in sCategory)
            {
                if (str.ToLower() == "cell")
                {
                    bCell = true;
                    break;
                }
            }

            // Runs for plain "cell" or any list holding a "cell" item; it does not return, so the
            // later branches still get a chance to add more materials.
            if (FilterSource.ToLower() == "cell" || bCell)
            {
                OleDbCommand cmdStep = new OleDbCommand("CellType", cnStep);
                cmdStep.CommandType = System.Data.CommandType.TableDirect;
                cnStep.Open();

                OleDbDataReader readerStep = cmdStep.ExecuteReader();
                int iordCellID = readerStep.GetOrdinal("CellID");
                int iordCellPhase = readerStep.GetOrdinal("CellPhase");

                // Emptied before filling so the lookup below holds only rows from this read.
                this.sdTemp.Clear();

                while (readerStep.Read())
                {
                    object objCellID = readerStep.GetValue(iordCellID);
                    // Rows without a CellID are skipped; for rows that have one, CellPhase is read
                    // with GetString and must not be null.
                    if (!(objCellID is DBNull))
                    {
                        string sCellPhase = readerStep.GetString(iordCellPhase);
                        // Keyed by CellPhase, so two cell types with the same phase text make Add
                        // throw ArgumentException.
                        this.sdTemp.Add(sCellPhase, objCellID.ToString());
                    }
                }
 
                readerStep.Close();
                cnStep.Close();


                // The connection is opened only after the step connection is closed; the two
                // readers never overlap.
                OleDbCommand cmdMat = new OleDbCommand("ActualMaterialCommon", cnMat);
                cmdMat.CommandType = System.Data.CommandType.TableDirect;
                cnMat.Open();

                OleDbDataReader readerMat = cmdMat.ExecuteReader();

                int iordMaterialID = readerMat.GetOrdinal("MaterialID");
                int iordMaterialName = readerMat.GetOrdinal("MaterialName");
                int iordMaterialType = readerMat.GetOrdinal("MaterialTypeID");

                while (readerMat.Read())
                {
                    string sMaterialName = readerMat.GetString(iordMaterialName);
                    int iMaterialID = readerMat.GetInt32(iordMaterialID);

                    // Only MaterialTypeID 3 rows are collected here, and each name is added
                    // without a prior check, so a repeated material name throws ArgumentException.
                    if (readerMat.GetInt32(iordMaterialType) == 3)
                    {
                        this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                    }
                }

                readerMat.Close();
                cnMat.Close();

                // Removals are gathered in a separate dictionary first because removing from
                // sdMaterials while enumerating it would throw InvalidOperationException.
                SortedDictionary<string, string> sdRemove = new SortedDictionary<string, string>(SortHelper.StringComparer);

                foreach (KeyValuePair<string, string> pair in this.sdMaterials)
                {
                    // ContainsValue scans every value of sdTemp, so this check matches material
                    // IDs against CellIDs as strings. Example: materials "X" to "12" and "Y" to
                    // "15" with CellIDs "12" and "20" mark only "Y" for removal.
                    if (!this.sdTemp.ContainsValue(pair.Value))
                    {
                        sdRemove.Add(pair.Key, pair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> pair in sdRemove)
                {
                    this.sdMaterials.Remove(pair.Key);
                }

                // After the removals sdMaterials holds only type-3 materials whose ID appears as a
                // CellID, and this loop copies that set into sdCells.
                foreach (KeyValuePair<string, string> pair in this.sdMaterials)
                {
                    this.sdCells.Add(pair.Key, pair.Value);
                }
 
            }


            // Only these four exact lowered strings enter this branch. "cell" alone does not, so
            // after the cell branch it falls through every later check and ends with the cell list
            // alone.
            if (FilterSource.ToLower() == "purecomponent" || FilterSource.ToLower() == "mixture"
                || FilterSource.ToLower() == "purecomponent,mixture" || FilterSource.ToLower() == "purecomponent,mixture,cell")
            {

                OleDbCommand cmdMat = new OleDbCommand("ActualMaterialCommon", cnMat);
                cmdMat.CommandType = System.Data.CommandType.TableDirect;
                cnMat.Open();

                OleDbDataReader readerMat = cmdMat.ExecuteReader();

                int iordMaterialID = readerMat.GetOrdinal("MaterialID");
                int iordMaterialName = readerMat.GetOrdinal("MaterialName");
                int iordMaterialType = readerMat.GetOrdinal("MaterialTypeID");

                while (readerMat.Read())
                {
                    string sMaterialName = readerMat.GetString(iordMaterialName);
                    int iMaterialID = readerMat.GetInt32(iordMaterialID);
                    int iMaterialType = readerMat.GetInt32(iordMaterialType);

                    // FilterSource is tested again per row to pick which MaterialTypeID values to
                    // keep; the outer condition guarantees one of the four arms matches.
                    if (FilterSource.ToLower() == "purecomponent")
                    {
                        if (iMaterialType == 1)
                        {
                            if (!this.sdMaterials.ContainsKey(sMaterialName))
                            {
                                this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                            }
                        }
                    }
                    else if(FilterSource.ToLower() == "mixture")
                    {
                        if (iMaterialType == 2)
                        {
                            if (!this.sdMaterials.ContainsKey(sMaterialName))
                            {
                                this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "purecomponent,mixture")
                    {
                        if (iMaterialType == 1 || iMaterialType == 2)
                        {
                            if (!this.sdMaterials.ContainsKey(sMaterialName))
                            {
                                this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                            }
                        }
                      }
                    else if (FilterSource.ToLower() == "purecomponent,mixture,cell")
                    {
                        // Here the cell branch has already filled sdMaterials with type-3 entries,
                        // so the ContainsKey check below skips any pure component or mixture whose
                        // name equals a cell material.
                        if (iMaterialType == 1 || iMaterialType == 2)
                        {
                            //Filter by Material Type

                            if (!this.sdMaterials.ContainsKey(sMaterialName))
                            {
                                this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                            }
                        }
                    }

                }

                readerMat.Close();
                cnMat.Close();

                // Returning here keeps the phase and utility branches from running, though none of
                // their keywords could match anyway.
                return;
            }

            // These keywords need each material's phase, so they read the stored query
            // MaterialWPhaseAndType instead of the plain ActualMaterialCommon table.
            if (FilterSource.ToLower() == "purecomponentwogas" || FilterSource.ToLower() == "gaspurecomponent"
                || FilterSource.ToLower() == "liquidpurecomponent" || FilterSource.ToLower() == "liquidmixture"
                || FilterSource.ToLower() == "materialgasonly" || FilterSource.ToLower() == "materialwogassolid"
                || FilterSource.ToLower() == "materialwogas")
            {
                OleDbCommand cmd = new OleDbCommand("MaterialWPhaseAndType", cnMat);
                // StoredProcedure runs the saved query by name; it is given no parameters, so all
                // filtering happens in the loop below.
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cnMat.Open();
                OleDbDataReader reader = cmd.ExecuteReader();

                int iordMaterialID = reader.GetOrdinal("MaterialID");
                int iordMaterialName = reader.GetOrdinal("MaterialName");
                int iordMaterialType = reader.GetOrdinal("MaterialTypeID");
                int iordPhase = reader.GetOrdinal("Phase");

                while (reader.Read())
                {
                    // A null Phase is left as an empty string rather than throwing, which decides
                    // how phase-less materials are treated by the filters below.
                    string sPhase = "";
                    string sMaterialName = reader.GetString(iordMaterialName);
                    int iMaterialID = reader.GetInt32(iordMaterialID);
                    int iMaterialType = reader.GetInt32(iordMaterialType);
                    if (!reader.IsDBNull(iordPhase))
                    {
                        sPhase = (string)reader.GetValue(iordPhase);
                    }

                    // Keeps type 1 materials whose phase is not gas, and a material with no phase
                    // counts as not gas. Example: ("Water", type 1, null phase) is kept, ("Air",
                    // type 1, "Gas") is not.
                    if (FilterSource.ToLower() == "purecomponentwogas")
                    {
                        if (iMaterialType == 1)
                        {
                            if (sPhase.ToLower() != "gas")
                            {


                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "gaspurecomponent")
                    {
                        if (iMaterialType == 1)
                        {
                            // Requires the phase text to equal "gas" ignoring case, so materials
                            // with a null phase never appear in this list.
                            if (sPhase.ToLower() == "gas")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "liquidpurecomponent")
                    {
                        if (iMaterialType == 1)
                        {
                            // Requires the exact text "liquid1" after lowering; any other liquid
                            // phase text, or a null phase, is left out.
                            if (sPhase.ToLower() == "liquid1")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "liquidmixture")
                    {
                        // Same exact phase match as the liquid pure component filter, applied to
                        // MaterialTypeID 2 instead of 1.
                        if (iMaterialType == 2)
                        {
                            if (sPhase.ToLower() == "liquid1")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }

                    else if (FilterSource.ToLower() == "materialgasonly")
                    {
                        // Accepts both material types 1 and 2 but only with the gas phase, so
                        // phase-less materials are excluded here while the "without gas" filters
                        // include them.
                        if (iMaterialType == 1 || iMaterialType == 2)
                        {
                            if (sPhase.ToLower() == "gas")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "materialwogas")
                    {
                        if (iMaterialType == 1 || iMaterialType == 2)
                        {
                            // Inverse of the gas-only filter over the same two types; every type 1
                            // or 2 material falls in exactly one of the two lists.
                            if (sPhase.ToLower() != "gas")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }
                    else if (FilterSource.ToLower() == "materialwogassolid")
                    {
                        if (iMaterialType == 1 || iMaterialType == 2)
                        {
                            //Solid is a material that normally has no composition but is still used in
                            //the step, so here both gas and solid are excluded, while the other filters exclude gas only.
                            if (sPhase.ToLower() != "gas" && sPhase.ToLower() != "solid")
                            {
                                if (!this.sdMaterials.ContainsKey(sMaterialName))
                                {
                                    this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                                }
                            }
                        }
                    }

                }


                reader.Close();
                cnMat.Close();

                // Returns so the utility branch is not reached.
                return;
            }

            // Reads utilities from the Utilities stored query instead of materials, still storing
            // them in sdMaterials and exposing them through Materials.
            if (FilterSource.ToLower() == "utility")
            {
                OleDbCommand cmd = new OleDbCommand("Utilities", cnMat);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cnMat.Open();

                OleDbDataReader reader = cmd.ExecuteReader();

                // UtilityID and UtilityName fill the same roles as material ID and name, so
                // callers get the same name to ID shape.
                int iordMaterialID = reader.GetOrdinal("UtilityID");
                int iordMaterialName = reader.GetOrdinal("UtilityName");

                while (reader.Read())
                {
                    string sMaterialName = reader.GetString(iordMaterialName);
                    int iMaterialID = reader.GetInt32(iordMaterialID);


                    // A utility name that repeats keeps the first row's ID.
                    if (!this.sdMaterials.ContainsKey(sMaterialName))
                    {
                        this.sdMaterials.Add(sMaterialName, iMaterialID.ToString());
                    }

                }


                reader.Close();
                cnMat.Close();

            }

        }


        /// <summary>
        /// Contents depend on the FilterSource given to the constructor; an unmatched keyword
        /// leaves this dictionary empty.
        /// </summary>
        public SortedDictionary<string, string> Materials
        {
            get
            {
                return (this.sdMaterials);
            }
        }

    }

    /// <summary>
    /// Maps each utility ID to its available temperature and unit, read from the Utilities stored
    /// query in the material database; unlike the other lists the key is the ID, not a name.
    /// </summary>
    public class UtilityTemperatureInProject
    {
        SortedDictionary<string, string> sdUtilityTemperature = new SortedDictionary<string, string>(SortHelper.StringComparer);
        /// <summary>
        /// AvailTemp must be a non-null double and TempUOM a non-null string for every utility row,
        /// since the typed getters throw on anything else.
        /// </summary>
        public UtilityTemperatureInProject(ABPDProjectNamesLocations abpdpnl)
        {
            string sCnmMat = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathMaterial);

            OleDbConnection cnMat = new OleDbConnection();
            cnMat.ConnectionString = sCnmMat;
            OleDbCommand cmd = new OleDbCommand("Utilities", cnMat);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cnMat.Open();

            OleDbDataReader reader = cmd.ExecuteReader();

            int iordID = reader.GetOrdinal("UtilityID");
            int iordTemp = reader.GetOrdinal("AvailTemp");
            int iordUOM = reader.GetOrdinal("TempUOM");
            

            while (reader.Read())
            {
                int iUtilityID = reader.GetInt32(iordID);
                double dAvailTemp = reader.GetDouble(iordTemp);
                string sTempUOM = reader.GetString(iordUOM);
                // Example: UtilityID 4 with AvailTemp 120.5 and TempUOM "C" gives "4" to
                // "120.5;C"; callers split on the semicolon. The number is written with the
                // current culture, so the decimal mark can differ. A repeated UtilityID throws
                // ArgumentException.
                this.sdUtilityTemperature.Add(iUtilityID.ToString(), dAvailTemp.ToString()+";"+sTempUOM);
            }

            reader.Close();
            cnMat.Close();
        }

        /// <summary>
        /// Keys are ID strings, so their order follows the string comparer, not numeric order.
        /// </summary>
        public SortedDictionary<string, string> UtilityTemperature
        {
            get
            {
                return (this.sdUtilityTemperature);
            }
        }


    }



    /// <summary>
    /// Lists equipment belonging to the plant that owns a given step, keyed by a text of tag,
    /// capacity, capacity unit, line material and material of construction, with the
    /// ActualEquipmentID as the value. FilterSource chooses a fixed measurement query, a fixed
    /// miscellaneous query, or a per-category stored query.
    /// </summary>
    public class EquipmentDynamicList
    {
        List<string> lstFilter = new List<string>();
        SortedDictionary<string, string> sdEquipmentUnits = new SortedDictionary<string, string>(SortHelper.StringComparer);

        /// <summary>
        /// Reads the step database first to find the plant, then the equipment database for that
        /// plant's equipment; FilterSource must not be null.
        /// </summary>
        public EquipmentDynamicList(long lStepID, ABPDProjectNamesLocations abpdpnl, string FilterSource)
        {
            // Stays 0 when no Step row has the requested StepID, in which case the queries below
            // search for PlantID 0.
            long lPlant = 0;

            string sCnmStep = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathStepDatabase);
            string sCnmEquip = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathEquipment);

            OleDbConnection cnStep = new OleDbConnection();
            cnStep.ConnectionString = sCnmStep;

            // The whole Step table is read and scanned in code instead of filtered by the
            // database.
            OleDbCommand cmdStep = new OleDbCommand("Step", cnStep);
            cmdStep.CommandType = System.Data.CommandType.TableDirect;
            cnStep.Open();

            OleDbDataReader readerStep = cmdStep.ExecuteReader();
            int iordID = readerStep.GetOrdinal("StepID");
            int iordOwner = readerStep.GetOrdinal("PlantID");


            while (readerStep.Read())
            {
                // The Int32 StepID is widened to long for the comparison, and the scan stops at
                // the first match, so only the first row with that StepID supplies the plant.
                if (readerStep.GetInt32(iordID) == lStepID)
                {
                    lPlant = readerStep.GetInt32(iordOwner);
                    break;
                }
            }

            readerStep.Close();
            cnStep.Close();

            OleDbConnection cnEquip = new OleDbConnection();
            cnEquip.ConnectionString = sCnmEquip;

            // Shared by the two fixed-query branches; only one of them runs per constructor call.
            OleDbDataReader reader;

            int iordEquipID;
            int iordBPTag;
            int iordCapacity;
            int iordCapacityUOM;
            int iordLineMaterial;
            int iordMaterialOfConstruction;
            string sCapacity;
            string sCapacityUOM;
            string sMaterialOfConstruction;
            string sLineMaterial;
            string sBPTag;
            int iActualEquipID;
            string sValue;
            double dCapacity;

            //For measurement only ("Temperature;Pressure")
            if (FilterSource.ToLower() == "measureequipment")
            {
                // Union of standard and custom equipment classes for one plant, leaving out
                // equipment whose type is Continuous and drop-down categories
                // InventoryLocationList and VaporInventoryList. Each First subquery pulls one
                // property per equipment: property 1 gives Capacity and CapacityUOM, 65 gives
                // MaterialOfConstruction, 88 gives LineMaterial. GROUP BY tag and ID yields one
                // row per equipment per half.
                OleDbCommand cmd = new OleDbCommand(
                     "SELECT DISTINCTROW ActualEquipmentCommon.ActualEquipmentID AS ActualEquipID, ActualEquipmentCommon.BPTag, "
                     + "First((SELECT ActualEquipmentProperty.DoubleValue FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID)))"
                     + " AS Capacity, First((SELECT ActualEquipmentProperty.ValueUOM FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS CapacityUOM,First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=65) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS MaterialOfConstruction, First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=88) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS LineMaterial FROM (ActualEquipmentCommon INNER JOIN EquipmentClass ON ActualEquipmentCommon.EquipmentClassID = EquipmentClass.EquipmentClassID) "
                     + "INNER JOIN EquipmentDropDown ON EquipmentClass.EquipmentClassID = EquipmentDropDown.EquipClassID "
                     + "WHERE (((ActualEquipmentCommon.PlantID)=?) AND ((EquipmentClass.EquipmentType)<> 'Continuous' ) AND "
                     + "((EquipmentDropDown.DropDownCategory)<> 'InventoryLocationList' And (EquipmentDropDown.DropDownCategory)<> 'VaporInventoryList')) "
                     + "GROUP BY ActualEquipmentCommon.BPTag, ActualEquipmentCommon.ActualEquipmentID "
                     + "UNION "
                     + "SELECT DISTINCTROW ActualEquipmentCommon.ActualEquipmentID AS ActualEquipID, ActualEquipmentCommon.BPTag, "
                     + "First((SELECT ActualEquipmentProperty.DoubleValue FROM ActualEquipmentProperty WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) "
                     + "AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) AS Capacity, First((SELECT ActualEquipmentProperty.ValueUOM FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS CapacityUOM,First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=65) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS MaterialOfConstruction, First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                     + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=88) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                     + "AS LineMaterial FROM (ActualEquipmentCommon INNER JOIN CustomEquipmentClass ON ActualEquipmentCommon.EquipmentClassID = CustomEquipmentClass.EquipmentClassID) "
                     + "INNER JOIN CustomEquipmentDropDown ON CustomEquipmentClass.EquipmentClassID = CustomEquipmentDropDown.EquipClassID "
                     + "WHERE (((ActualEquipmentCommon.PlantID)=?) AND ((CustomEquipmentClass.EquipmentType)<>'Continuous') AND ((CustomEquipmentDropDown.DropDownCategory)<>'InventoryLocationList' "
                     + "And (CustomEquipmentDropDown.DropDownCategory)<>'VaporInventoryList')) GROUP BY ActualEquipmentCommon.BPTag, "
                     + "ActualEquipmentCommon.ActualEquipmentID;", cnEquip);

                // OLE DB binds ? placeholders by position, not by name, so both values must be
                // added in this order, one for each half of the union; the names given here are
                // ignored.
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@plantID", lPlant);
                cmd.Parameters.AddWithValue("@plantID2", lPlant);
                cnEquip.Open();
                reader = cmd.ExecuteReader();

                iordEquipID = reader.GetOrdinal("ActualEquipID");
                iordBPTag = reader.GetOrdinal("BPTag");
                iordCapacity = reader.GetOrdinal("Capacity");
                iordCapacityUOM = reader.GetOrdinal("CapacityUOM");
                iordMaterialOfConstruction = reader.GetOrdinal("MaterialOfConstruction");
                iordLineMaterial = reader.GetOrdinal("LineMaterial");

                while (reader.Read())
                {
                    // BPTag and the ID must be non-null; the four property columns may be null and
                    // are then written as empty strings.
                    sBPTag = reader.GetString(iordBPTag);
                    iActualEquipID = reader.GetInt32(iordEquipID);
                    if (reader.IsDBNull(iordCapacity))
                    {
                        sCapacity = "";
                    }
                    else
                    {
                        // Capacity is formatted with the current culture's default double format.
                        dCapacity = reader.GetDouble(iordCapacity);
                        sCapacity = dCapacity.ToString();
                    }

                    if (reader.IsDBNull(iordCapacityUOM))
                    {
                        sCapacityUOM = "";
                    }
                    else
                    {
                        sCapacityUOM = reader.GetString(iordCapacityUOM);
                    }


                    if (reader.IsDBNull(iordMaterialOfConstruction))
                    {
                        sMaterialOfConstruction = "";
                    }
                    else
                    {
                        sMaterialOfConstruction = reader.GetString(iordMaterialOfConstruction);
                    }

                    if (reader.IsDBNull(iordLineMaterial))
                    {
                        sLineMaterial = "";
                    }
                    else
                    {
                        sLineMaterial = reader.GetString(iordLineMaterial);
                    }


                    // Example: tag "T-1", capacity 500, unit "L", no line material, construction
                    // "Steel" gives "T-1;500;L;;Steel". Line material comes before material of
                    // construction in this key, the reverse of the column order in the query.
                    sValue = sBPTag + ";" + sCapacity + ";" + sCapacityUOM + ";" + sLineMaterial + ";" + sMaterialOfConstruction;

                    // Two equipment rows with identical key text keep only the first ID.
                    if (!this.sdEquipmentUnits.ContainsKey(sValue))
                    {
                        this.sdEquipmentUnits.Add(sValue, iActualEquipID.ToString());
                    }

                }

                reader.Close();
                cnEquip.Close();

                // Returning here keeps the miscellaneous and category branches from running.
                return;

            }

            //For miscellaneous ("Insituanalysis;startup;shutdown;checkout")
            if (FilterSource.ToLower() == "miscequipment")
            {
                // Same union as the measurement query except that it does not exclude equipment
                // whose type is Continuous, so it returns a superset for the same plant.
                OleDbCommand cmd = new OleDbCommand(
                    "SELECT DISTINCTROW ActualEquipmentCommon.ActualEquipmentID AS ActualEquipID, ActualEquipmentCommon.BPTag, "
                    + "First((SELECT ActualEquipmentProperty.DoubleValue FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS Capacity, First((SELECT ActualEquipmentProperty.ValueUOM FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS CapacityUOM,First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=65) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS MaterialOfConstruction, First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=88) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS LineMaterial FROM (ActualEquipmentCommon INNER JOIN EquipmentClass ON ActualEquipmentCommon.EquipmentClassID = EquipmentClass.EquipmentClassID) "
                    + "INNER JOIN EquipmentDropDown ON EquipmentClass.EquipmentClassID = EquipmentDropDown.EquipClassID "
                    + "WHERE (((ActualEquipmentCommon.PlantID)=?) AND "
                    + "((EquipmentDropDown.DropDownCategory)<> 'InventoryLocationList' And (EquipmentDropDown.DropDownCategory)<> 'VaporInventoryList')) "
                    + "GROUP BY ActualEquipmentCommon.BPTag, ActualEquipmentCommon.ActualEquipmentID "
                    + "UNION "
                    + "SELECT DISTINCTROW ActualEquipmentCommon.ActualEquipmentID AS ActualEquipID, ActualEquipmentCommon.BPTag, "
                    + "First((SELECT ActualEquipmentProperty.DoubleValue FROM ActualEquipmentProperty WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) "
                    + "AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS Capacity, First((SELECT ActualEquipmentProperty.ValueUOM FROM ActualEquipmentProperty WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=1) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS CapacityUOM,First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=65) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS MaterialOfConstruction, First((SELECT ActualEquipmentProperty.TextValue FROM ActualEquipmentProperty "
                    + "WHERE (((ActualEquipmentProperty.EquipmentPropertyID)=88) AND (ActualEquipmentProperty.ActualEquipmentID)=ActualEquipmentCommon.ActualEquipmentID))) "
                    + "AS LineMaterial FROM (ActualEquipmentCommon INNER JOIN CustomEquipmentClass ON ActualEquipmentCommon.EquipmentClassID = CustomEquipmentClass.EquipmentClassID) "
                    + "INNER JOIN CustomEquipmentDropDown ON CustomEquipmentClass.EquipmentClassID "
                    + "= CustomEquipmentDropDown.EquipClassID WHERE (((ActualEquipmentCommon.PlantID)=?) AND ((CustomEquipmentDropDown.DropDownCategory)<>'InventoryLocationList' "
                    + "And (CustomEquipmentDropDown.DropDownCategory)<>'VaporInventoryList')) GROUP BY ActualEquipmentCommon.BPTag, "
                    + "ActualEquipmentCommon.ActualEquipmentID;"
                    , cnEquip);
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.Clear();
                // Again two positional values, one per half of the union.
                cmd.Parameters.AddWithValue("@plantID", lPlant);
                cmd.Parameters.AddWithValue("@plantID2", lPlant);
                cnEquip.Open();
                reader = cmd.ExecuteReader();

                iordEquipID = reader.GetOrdinal("ActualEquipID");
                iordBPTag = reader.GetOrdinal("BPTag");
                iordCapacity = reader.GetOrdinal("Capacity");
                iordCapacityUOM = reader.GetOrdinal("CapacityUOM");
                iordMaterialOfConstruction = reader.GetOrdinal("MaterialOfConstruction");
                iordLineMaterial = reader.GetOrdinal("LineMaterial");


                while (reader.Read())
                {

                    sBPTag = reader.GetString(iordBPTag);
                    iActualEquipID = reader.GetInt32(iordEquipID);
                    if (reader.IsDBNull(iordCapacity))
                    {
                        sCapacity = "";
                    }
                    else
                    {
                        dCapacity = reader.GetDouble(iordCapacity);
                        sCapacity = dCapacity.ToString();
                    }


                    if (reader.IsDBNull(iordCapacityUOM))
                    {
                        sCapacityUOM = "";
                    }
                    else
                    {
                        sCapacityUOM = reader.GetString(iordCapacityUOM);
                    }


                    if (reader.IsDBNull(iordMaterialOfConstruction))
                    {
                        sMaterialOfConstruction = "";
                    }
                    else
                    {
                        sMaterialOfConstruction = reader.GetString(iordMaterialOfConstruction);

                    }

                    if (reader.IsDBNull(iordLineMaterial))
                    {
                        sLineMaterial = "";
                    }
                    else
                    {
                        sLineMaterial = reader.GetString(iordLineMaterial);
                    }


                    // Same key layout as the measurement branch, so callers parse both lists the
                    // same way.
                    sValue = sBPTag + ";" + sCapacity + ";" + sCapacityUOM + ";" + sLineMaterial + ";" + sMaterialOfConstruction;

                    if (!this.sdEquipmentUnits.ContainsKey(sValue))
                    {
                        this.sdEquipmentUnits.Add(sValue, iActualEquipID.ToString());
                    }

                }

                reader.Close();
                cnEquip.Close();

                // Returns before the per-category branch.
                return;
            }



            //The user needs to see the capacity value and UOM in the task editor, so a dynamic list is used.

            OleDbCommand command;
            // Any other FilterSource is taken as a list of categories and looked up through this
            // stored query, which must return the same six columns the fixed queries return.
            command = new OleDbCommand("QryEquipmentForPlantAndCategoryWithCapacity", cnEquip);
            command.CommandType = System.Data.CommandType.StoredProcedure;

            string[] sCategory = FilterSource.Split(',');

            // One connection is opened for all categories and closed after the loop.
            cnEquip.Open();

            foreach (string categoryItem in sCategory)
            {

                // Example: "Reactor,Filter" runs the query twice, with "ReactorList" and
                // "FilterList". Items are not trimmed, so "Reactor, Filter" would send "
                // FilterList".
                string sCategoryKey = categoryItem + "List";

                // Parameters are cleared before each run because the same command object is
                // reused; by position the query receives the category first and the plant second.
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@Category", sCategoryKey);
                command.Parameters.AddWithValue("@plantID", lPlant);
                OleDbDataReader reader1 = command.ExecuteReader();



                int iordBPTag1 = reader1.GetOrdinal("BPTag");
                int iordEquipID1 = reader1.GetOrdinal("ActualEquipID");
                int iordCapacity1 = reader1.GetOrdinal("Capacity");
                int iordCapacityUOM1 = reader1.GetOrdinal("CapacityUOM");
                int iordMaterialOfConstruction1 = reader1.GetOrdinal("MaterialOfConstruction");
                int iordLineMaterial1 = reader1.GetOrdinal("LineMaterial");

                string sCapacity1;
                string sCapacityUOM1;
                string sMaterialOfConstruction1;
                string sLineMaterial1;


                while (reader1.Read())
                {

                    string sBPTag1 = reader1.GetString(iordBPTag1);
                    int iActualEquipID1 = reader1.GetInt32(iordEquipID1);
                    if (reader1.IsDBNull(iordCapacity1))
                    {
                        sCapacity1 = "";
                    }
                    else
                    {
                        // Reuses the dCapacity local declared for the fixed-query branches.
                        dCapacity = reader1.GetDouble(iordCapacity1);
                        sCapacity1 = dCapacity.ToString();
                    }

                    if (reader1.IsDBNull(iordCapacityUOM1))
                    {
                        sCapacityUOM1 = "";
                    }
                    else
                    {
                        sCapacityUOM1 = reader1.GetString(iordCapacityUOM1);
                    }


                    if (reader1.IsDBNull(iordMaterialOfConstruction1))
                    {
                        sMaterialOfConstruction1 = "";
                    }
                    else
                    {
                        sMaterialOfConstruction1 = reader1.GetString(iordMaterialOfConstruction1);

                    }

                    if (reader1.IsDBNull(iordLineMaterial1))
                    {
                        sLineMaterial1 = "";
                    }
                    else
                    {
                        sLineMaterial1 = reader1.GetString(iordLineMaterial1);
                    }


                    // All categories feed one dictionary with the same key format, so the result
                    // is a single merged list.
                    string sValue1 = sBPTag1 + ";" + sCapacity1 + ";" + sCapacityUOM1 + ";" + sLineMaterial1 + ";" + sMaterialOfConstruction1;

                    // Equipment that shows up under more than one category, or that yields the
                    // same key text, keeps the ID from the first category that returned it.
                    if (!this.sdEquipmentUnits.ContainsKey(sValue1))
                    {
                        this.sdEquipmentUnits.Add(sValue1, iActualEquipID1.ToString());
                    }
                }

                // The reader is closed inside the loop because the connection cannot serve the
                // next ExecuteReader while a reader is still open on it.
                reader1.Close();
            }

            // The connection opened before the loop is closed once after all categories have been
            // read.
            cnEquip.Close();
        }


        /// <summary>
        /// Entries come from whichever branch FilterSource selected, sorted by
        /// SortHelper.StringComparer on the key text.
        /// </summary>
        public SortedDictionary<string, string> EquipmentUnits
        {
            get
            {
                return (this.sdEquipmentUnits);
            }
        }
    }
}
