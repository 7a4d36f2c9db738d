/*
 * Hands out one DefaultValuesManager per project path and routes default-value requests to a
 * DefaultValueDataManager, setting its database paths before each call. LoadDefaultValues raises
 * the data manager's two update flags around its load. It then overrides scalar default elements
 * covered by a special rule. One rule covers the path element of a data-file step. The other
 * covers the calculated utility flow rate, read from the project's DefaultValueMapManager, which
 * switches to the secondary value and unit for gas utilities.
 */
using System;
using System.Collections.Generic;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public class DefaultValuesManager
    {
        /// <summary>
        /// Obtained from GetDefaultValueDataManager when each instance is built; every method here
        /// sets its database paths before calling it.
        /// </summary>
        DefaultValueDataManager dataManager = DefaultValueDataManager.GetDefaultValueDataManager();
        /// <summary>
        /// One-shot flag set through NeedUpdateProjectDBSet; the next GetDefaultUOM passes it to
        /// the data manager and clears it.
        /// </summary>
        private bool bDataDialogLaunch =false;

        private string projectDatabase = string.Empty;
        private string operatingInstructionPath = string.Empty;
    
        private DefaultValuesManager(ABPDProjectNamesLocations location)
        {
            projectDatabase = location.FullPathProject;
            operatingInstructionPath = location.FullPathOperationInstructions;
            bDataDialogLaunch = false;
        }

       /// <summary>
       /// Keyed by FullPathProject. The first location seen for a path fixes the project and
       /// instruction paths that instance keeps.
       /// </summary>
       private static SortedDictionary<string, DefaultValuesManager> sdDefaultValuesManager = new SortedDictionary<string, DefaultValuesManager>();

        public static DefaultValuesManager GetDefaultValuesManager(ABPDProjectNamesLocations p)
        {
            DefaultValuesManager dm = null;

            if (sdDefaultValuesManager.ContainsKey(p.FullPathProject))
                dm = sdDefaultValuesManager[p.FullPathProject];
            else
            {
                dm = new DefaultValuesManager(p);
                sdDefaultValuesManager.Add(p.FullPathProject, dm);
            }
            return dm;
        }

        public void LoadDefaultValues(DataOperation dop,ABPDProjectNamesLocations abpdpnl)
        {
            // Both flags are raised only around this load and lowered at the end of the method.
            dataManager.NeedUpdateProjectDBSet = true;
            dataManager.NeedUpdateStepDBSet = true;

            dataManager.LoadDefaultValues(dop, abpdpnl);

            //Special case

            foreach (DataElement de in dop.DataElements.Values)
            {
                // Only scalar elements still marked as defaults are reconsidered. Column, paged
                // and page-controller elements keep what the data manager gave them.
                if (de != null && !de.IsColumn && !de.IsPaged && !de.IsPageController && de.IsDefaultValue)
                {
                    string strDefvalue = null;

                    if (GetSpecialDefaultValue(de, dop, abpdpnl, out strDefvalue))
                    {
                        // A rule that reports success replaces the value even when it produced
                        // null. The data-file path rule always produces null.
                        de.Value = strDefvalue;

                        de.IsDefaultValue = true;
                        de.IsUserValue = false;
                        de.IsLoadedValue = false;
                    }
                }
            }
            dataManager.NeedUpdateProjectDBSet = false;
            dataManager.NeedUpdateStepDBSet = false;
        }

        public string GetDefaultUOM(TypeUnitOfMeasure tuom)
        {
            // The data manager's flag is only raised here and is never lowered by this method.
            if (bDataDialogLaunch)
            {
                dataManager.NeedUpdateProjectDBSet = true;
            }
          
            dataManager.SetProjectDatabase(projectDatabase);

            string defaultUOM = dataManager.GetDefaultUOM(tuom);

            bDataDialogLaunch = false;

            return defaultUOM;
        }

		public string GetDefaultValueForUOMElement(int inputUOMSetID, DataElement de, ABPDProjectNamesLocations abpdnl)
        {

			// The project path is the one stored at construction, while the step database comes
			// from the argument.
			dataManager.SetProjectAddStepDatabase(projectDatabase, abpdnl.FullPathStepDatabase);
			return dataManager.GetDefaultValueForUOMElement(inputUOMSetID,de,abpdnl);
		}

        public string GetDefaultValue(DataElement de, DataOperation dop, ABPDProjectNamesLocations abpdpnl)
        {
            string defValue = null;
            // Special rules win; the data manager is consulted only when none applies.
            if (GetSpecialDefaultValue(de, dop, abpdpnl, out defValue))
                return defValue;
            dataManager.SetProjectAddStepDatabase(abpdpnl.FullPathProject, abpdpnl.FullPathStepDatabase);
            return dataManager.GetDefaultValue(de, dop, abpdpnl);
        }

        public List<int> GetDefaultEmissionModelsForEquipment(ABPDProjectNamesLocations abpdpnl, DataOperation dop, Key kEquipment)
        {
            dataManager.SetProjectDatabase(abpdpnl.FullPathProject);
            return dataManager.LoadDefaultVaporEmissionModelsForEquipment(dop, kEquipment);
        }

        public int GetActivityCoefficientNumber(ABPDProjectNamesLocations abpdpnl)
        {
            dataManager.SetProjectAddStepDatabase(abpdpnl.FullPathProject, abpdpnl.FullPathStepDatabase);
            return dataManager.GetActivityCoefficientNumber();     
        }

        public string GetDefaultCompAvailablePhase(ABPDProjectNamesLocations abpdpnl)
        {
            dataManager.SetProjectDatabase(abpdpnl.FullPathProject);
            return dataManager.GetDefaultCompAvailablePhase();
        }

        #region Public Properties

        public bool NeedUpdateProjectDBSet
        {
            get { return bDataDialogLaunch; }
            set { bDataDialogLaunch = value; }
        }
        #endregion Public Properties

        private const string LONG = "long";
        /// <summary>
        /// Returns true when a special rule covers the element. The data-file branch only checks
        /// that the step's file type element holds "50", and it leaves defaultValue null. Elements
        /// outside that branch go to the utility flow rule.
        /// </summary>
        private bool GetSpecialDefaultValue(DataElement de, DataOperation dop, ABPDProjectNamesLocations abpdpnl, out string defaultValue)
        {
            bool bRetVal = false;

            defaultValue = null;

            // CR #28042 - MSAccess File Extension - set default path extension for MSAccess File so that its mappedExtension db is updated based on property.
            if ((de.Key.OperationTypeID == (int)OperationType.UtilityOperation) &&
                (de.Key.GroupTypeID == (int)TableGroupType.DataFileStep) &&
                (de.Key.GroupIndex == 0) &&
                (de.Key.DataElementTypeID == (int)TableElelmentType.Path) &&
                (de.Type == TypeValues.DoubleValues))
            {
                // Check MSAccess File in this step
                Key key = new Key(LONG, (int)OperationType.UtilityOperation, 0, (int)TableGroupType.DataFileType, (int)TableElelmentType.MSAccessFile);
                DataElement dataElemnet = null;

                if (dop.DataElements.ContainsKey(key.EncodedKey))
                {
                    dataElemnet = dop.DataElements[key.EncodedKey];
                }

                if (dataElemnet != null && String.Compare(dataElemnet.Value, "50") == 0) // Microsoft Access (*.mdb)	50	==>	.acd
                {
                    bRetVal = true;
                }
            }
            else
            {
                bRetVal = GetFlowrateInUtilityGroup(de, dop, abpdpnl, out defaultValue);
            }

            return bRetVal;
        }

        /// <summary>
        /// Handles only the calculated utility flow element of a Utilities group, and then returns
        /// true whatever it finds. A missing default therefore yields null instead of the data
        /// manager's value.
        /// </summary>
        private bool GetFlowrateInUtilityGroup(DataElement de,DataOperation dop, ABPDProjectNamesLocations abpdpnl,out string flowrate)
        {
             bool bRetVal = false;
             flowrate = null;

             if(de.Key.GroupTypeID == (int)TableGroupType.Utilities
                && de.Key.DataElementTypeID == (int)TableElelmentType.CalculatedUtilityFlowInProcessUnits)
             {
                 bRetVal = true;

                 // The utility chosen in the same group instance decides the gas case. A missing
                 // element, an unknown material or a non-utility material counts as not gas.
                 Key keyMaterial = new Key(LONG,de.Key.OperationTypeID,de.Key.GroupIndex,de.Key.GroupTypeID,(int)TableElelmentType.Utility);

                 long? materialID = null;
                 if (dop.DataElements.ContainsKey(keyMaterial.EncodedKey))
                 {
                     materialID = dop.DataElements[keyMaterial.EncodedKey].GetValueLong();
                 }

                 bool bIsGasUtility = false;

                 if (materialID != null)
                 {
                     MaterialManager mm = MaterialManager.GetMaterialManager(abpdpnl);
                     Types.Utility u = null;
                     if (mm.Materials.ContainsKey(materialID.Value))
                     {
                         u = mm.Materials[materialID.Value] as Types.Utility;
                     }

                     if (u != null)
                     {
                         MaterialBase mb = u.Pseudocomponent;

                         string phase = null;

                         if (mb.Properties.ContainsKey((long)PropertyType.Phase))
                         {
                             phase = mb.Properties[(long)PropertyType.Phase].Value;
                         }
                         // String.Compare here is case-sensitive, so only the exact spelling "Gas"
                         // selects the secondary values.
                         bIsGasUtility = (String.Compare(phase, "Gas") == 0);
                     }
                 }

                 Key key = de.Key;

                 // A unit element is looked up under the key of the value it belongs to, so number
                 // and unit come from the same map entry. With no associated value the key is null
                 // and no default is found.
                 if (de.Type == TypeValues.UOMValues)
                 {
                     key = null;

                     if (de.AssociatedValue != null)
                     {
                         key = de.AssociatedValue.Key;
                     }
                 }

                 DefaultValue dv = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl).GetDefault(key);
    
                 if(dv != null)
                 {
                     // Gas utilities prefer the secondary value when one exists. For example,
                     // Value 2 and SecondaryValue 1.5 give "1.5" for gas and "2" otherwise.
                     if (de.Type == TypeValues.DoubleValues)
                     {
                         if (dv.Value.HasValue)
                         {
                             flowrate = dv.Value.ToString();
                         }
                         if(bIsGasUtility)
                         {
                             if(dv.SecondaryValue.HasValue)
                             {
                                 flowrate = dv.SecondaryValue.ToString();
                             }
                         }
                     }
                     if (de.Type == TypeValues.UOMValues)
                     {
                         flowrate = dv.UOM;

                         // As with the value, the secondary UOM replaces the primary for gas only
                         // when one exists.
                         if (bIsGasUtility)
                         {
                             if (dv.SecondaryUOM != null)
                             {
                                 flowrate = dv.SecondaryUOM;
                             }
                         }
                     }
                 }
             }
             return bRetVal;
        }
    }
}
