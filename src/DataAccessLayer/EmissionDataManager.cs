/*
 * Keeps one shared instance that holds a project data set and the connection string for the
 * current project database. SetProjectDatabase has to run before any reading, because it builds
 * that connection string. It refills the vapor emission models table through
 * OnProjectDatabaseChanged, but only when the path differs from the stored one.
 * GetDefaultEmissionControlPaths then reuses the same connection string to load the default
 * emission control path table and returns it keyed by equipment ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.Operations;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public class EmissionDataManager
    {
        #region members

        private static EmissionDataManager singleton;
        
        private ProjectDataSet dsPrj = new ProjectDataSet();
        private PREFER_VaporEmissionModelsTableAdapter emissionModelsAdapter = new PREFER_VaporEmissionModelsTableAdapter();
        private PREFER_DefaultECPTableAdapter defaultECPAdapter = new PREFER_DefaultECPTableAdapter();
        private string strProjectConnectionString = string.Empty;
        private string strStepConnectionString = string.Empty;
        private string projectDatabase = string.Empty;
        private bool needUpdateProjectDBSet = true;

        #endregion

        #region methods
        private EmissionDataManager()
        {
            needUpdateProjectDBSet = true;
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards; the
        /// constructor is private, so this is the only way to obtain one.
        /// </summary>
        public static EmissionDataManager GetDefaultValueDataManager()
        {
            if (singleton == null)
            {
                singleton = new EmissionDataManager();
            }

            return singleton;
        }

        public void SetProjectDatabase(string projectDB)
        {
            // The stored path starts as an empty string, so the first call with a real path always
            // loads. Later calls with the same path do nothing, so the models table is reloaded
            // only when the path changes.
            if (!projectDatabase.Equals(projectDB))
            {
                needUpdateProjectDBSet = true;
                projectDatabase = projectDB;
                strProjectConnectionString = SQLCommandAdapter.GenerateConnectionString(projectDB);

                OnProjectDatabaseChanged();
            }
        }

        public SortedDictionary<long , long> GetDefaultEmissionControlPaths()
        {
            SortedDictionary<long, long> result = new SortedDictionary<long, long>();

            // The connection string stays empty until SetProjectDatabase has been called, so that
            // call must come first.
            defaultECPAdapter.Connection.ConnectionString = strProjectConnectionString;
            defaultECPAdapter.Fill(dsPrj._PREFER_DefaultECP);

            foreach (ProjectDataSet._PREFER_DefaultECPRow row in dsPrj._PREFER_DefaultECP)
            {
                // An empty table gives an empty dictionary, and a repeated EquipmentID makes Add
                // throw.
                result.Add(row.EquipmentID, row.EmissionControlPathID);
            }

            return result;
        }

        
        /// <summary>
        /// Returns true only when the key's group type matches and its data element type is one of
        /// the two listed IDs; every other combination gives false.
        /// </summary>
        private bool IsInEmissionGroup(DataElement de)
        {
            Key key = de.Key;
            if (key.GroupTypeID == 200026)
            {
                if (key.DataElementTypeID == 100308 || key.DataElementTypeID == 100311)
                    return true;
                else return false;
            }
            return false;
        }

        private void OnProjectDatabaseChanged()
        {
            if (needUpdateProjectDBSet)
            {
                emissionModelsAdapter.Connection.ConnectionString = strProjectConnectionString;
                emissionModelsAdapter.Fill(dsPrj._PREFER_VaporEmissionModels);

            }
            needUpdateProjectDBSet = false;
        }

        private string GetColumnValue(DataElement de, DataRowCollection rowCollection, string columnName)
        {
            string result = null;
            int rowIndex = -1;

            rowIndex = de.RowIndex;
            // Gives null when the element's row index is negative or past the last row; otherwise
            // it returns the cell as text, and a DBNull cell becomes an empty string.
            if (rowIndex >= 0 && rowIndex < rowCollection.Count)
            {
                result = rowCollection[rowIndex][columnName].ToString();
            }

            return result;
        }

        #endregion
    }
}
