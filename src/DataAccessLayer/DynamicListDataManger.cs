/*
 * A lazily created shared facade that answers list requests with name-to-value dictionaries or
 * string lists. Each method builds a new list object from the project location and its other
 * arguments and returns one property of it. Nothing is cached between calls by this class.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data.OleDb;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;

#endregion Using directives

namespace BelneLia.BatchPlus.DataAccessLayer
{
   #region public classes

   public class DynamicListDataManger
    {
        /// <summary>
        /// Created on the first GetDynamicListDataManagerSingleton call and reused afterwards; the
        /// class holds no other state.
        /// </summary>
        private static DynamicListDataManger dldmSingleton;

        private void DynamicListDataManager()
        {
            dldmSingleton = null;
        }

        public static DynamicListDataManger GetDynamicListDataManagerSingleton()
        {
            if (dldmSingleton == null)
            {
                dldmSingleton = new DynamicListDataManger();
            }
            return dldmSingleton;
        }

        #region public functions

        /// <summary>
        /// This function is used to return a list of different equipment
        /// names to the main dialog class to be used by the data fields 
        /// namely the Sequence step text fields.
        /// </summary>
        /// <param name="lStepID">the long that contains the int step id
        /// currently selected in the text field</param>
        /// <returns>the sorted equipment names</returns>
        public SortedDictionary<string, string> GetEquipmentList(
            long lStepID, ABPDProjectNamesLocations abpdpnl, string filter)
        {
            // The filter and step ID go unchanged to EquipmentDynamicList; this layer applies no
            // filtering of its own.
            EquipmentDynamicList dl = new EquipmentDynamicList(lStepID, abpdpnl, filter);
           
            return dl.EquipmentUnits;
            
        }

        /// <summary>
        /// Takes a filter string, as the material list does, and passes it straight to the list
        /// object.
        /// </summary>
        public SortedDictionary<string, string> GetPackagingMaterialList(ABPDProjectNamesLocations abpdpnl, string filter)
        {
            PackagingMaterialList pml = new PackagingMaterialList(abpdpnl, filter);
            return pml.PackagingMaterials;
        }

        public SortedDictionary<string, string> GetMaterialList(
         ABPDProjectNamesLocations abpdpnl, string filter)
        {
            MaterialDynamicList dl = new MaterialDynamicList(abpdpnl, filter);
            return dl.Materials;
        }

        /// <summary>
        /// Takes only the project location, so the result depends on the project alone.
        /// </summary>
        public SortedDictionary<string,string >  GetUtitilityTemperature(ABPDProjectNamesLocations abpdpnl)
        {
            UtilityTemperatureInProject ut = new UtilityTemperatureInProject(abpdpnl);
            return ut.UtilityTemperature;
        }

        public SortedDictionary<string, string> GetStreamCategoriesList(ABPDProjectNamesLocations abpdpnl)
        {           
            StreamCategoryDynamicList dl = new  StreamCategoryDynamicList(abpdpnl);
            return dl.StreamCategories;
        }

        public SortedDictionary<string, string> GetReactionsList(ABPDProjectNamesLocations abpdpnl)
        {
            ReactionDynamicList dl = new ReactionDynamicList(abpdpnl);
            return dl.RxnDataSets;
        }

        public SortedDictionary<string, string> GetCommentList(ABPDProjectNamesLocations abpdpnl)
        {
            CommentDynamicList dl = new CommentDynamicList(abpdpnl);
            return dl.Comments;
        }

        /// <summary>
        /// Range and labor lists each read a whole project-database table on every call, through
        /// the RangeDynamicList and LaborDynamicList constructors.
        /// </summary>
        public SortedDictionary<string, string> GetRangeList(ABPDProjectNamesLocations abpdpnl)
        {
            RangeDynamicList dl = new RangeDynamicList(abpdpnl);
            return dl.Ranges;
        }

        public SortedDictionary<string, string> GetLaborList(ABPDProjectNamesLocations abpdpnl)
        {
            LaborDynamicList dl = new LaborDynamicList(abpdpnl);
            return dl.Labors;
        }

		/// <summary>
		/// Emission control paths take a step ID, while the model list below takes an operation ID
		/// instead.
		/// </summary>
		public SortedDictionary<string, string> GetEmissionControlPathDynamicList(long lStepID, ABPDProjectNamesLocations abpdpnl)
        {
            EmissionControlPathDynamicList dl = new EmissionControlPathDynamicList(lStepID, abpdpnl);
            return dl.EmissionControlPathList;
        }

		public SortedDictionary<string, string> GetEmissionControlModelDynamicList(ABPDProjectNamesLocations abpdpnl, int operationID)
        {
            EmissionControlModelDynamicList dl = new EmissionControlModelDynamicList(abpdpnl, operationID);
            return dl.EmissionControlModelList;
        }

        /// <summary>
        /// This method and the next return lists of strings instead of dictionaries. Their step ID,
        /// plus the operation ID for statements, go straight to the list object.
        /// </summary>
        public List<string> GetStreamNameList(ABPDProjectNamesLocations abpdpnl, Int64 stepID)
        {
            StreamNamesDynamicList dl = new StreamNamesDynamicList(abpdpnl,stepID);
			return dl.StreamNames;
        }

        public List<string> GetStandardStatementList(Int64 lOperationID, ABPDProjectNamesLocations abpdpnl, Int64 lStepID)
        {
            StandardStatementsDynamicList dl = new StandardStatementsDynamicList(lOperationID, abpdpnl, lStepID);
			return dl.StandardStatements;
        }
        /// <summary>
        /// Needs only the project location, like the stream category and comment lists.
        /// </summary>
        public SortedDictionary<string, string> GetPhaseWithCellDynamicList(ABPDProjectNamesLocations abpdpnl)
        {
            PhaseWithCellDynamicList dl = new PhaseWithCellDynamicList(abpdpnl);
            return dl.PhaseWithCellList;
        }

 
    #endregion public functions
    }
    #endregion public classes 
}
