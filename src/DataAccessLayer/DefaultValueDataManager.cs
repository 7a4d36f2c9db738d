using System;
using System.Collections.Generic;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// Manager class for the default value from PREFER database for DataDialog.
    /// Methods in this class will access PREFER database to set DataDialog with default value.
    /// </summary>
    public class DefaultValueDataManager
    {
        #region Private Member

        /// <summary>
        /// Key type of a double value.
        /// </summary>
        private const int DoubleTypeID = 1;

        /// <summary>
        /// Key type of a long value.
        /// </summary>
        private const int LongTypeID = 2;

        /// <summary>
        /// Key type of a string value.
        /// </summary>
        private const int StringTypeID = 3;

        /// <summary>
        /// Operation ID of the drying control operation.
        /// </summary>
        private const int OM_DRYING_CONTROL = 18;

        /// <summary>
        /// Operation ID of the drying analyzer operation.
        /// </summary>
        private const int OM_DRYING_ANALYZER = 72;

        /// <summary>
        /// Group ID of the condition header view.
        /// </summary>
        private const int ConditionHeaderViewID = 200158;

        /// <summary>
        /// Group ID of the comment view.
        /// </summary>
        private const int CommentViewID = 200124;

        /// <summary>
        /// Group ID of the model type view.
        /// </summary>
        private const int ModelTypeViewID = 200509;

        /// <summary>
        /// Group ID of the emission group.
        /// </summary>
        private const int EmissionGroupTypeID = 200026;

        /// <summary>
        /// Element ID of the humidity basis saturation temperature.
        /// </summary>
        private const int HumidityBasisSatTempID = 100228;

        /// <summary>
        /// Element ID of the surface flow rate.
        /// </summary>
        private const int SurfaceFlowRateID = 100229;

        /// <summary>
        /// Element ID of the dry basis number value.
        /// </summary>
        private const int DryBasisNumberValueID = 100048;

        /// <summary>
        /// Element ID of the dry/wet basis lookup value.
        /// </summary>
        private const int BasisLookUpValueID = 100231;

        /// <summary>
        /// Element ID of the model type.
        /// </summary>
        private const int ModelTypeElementID = 100107;

        /// <summary>
        /// Element ID of the comment type.
        /// </summary>
        private const int CommentTypeElementID = 100314;

        /// <summary>
        /// Element ID of the comment.
        /// </summary>
        private const int CommentElementID = 100011;

        /// <summary>
        /// Element ID of the comment time stamp.
        /// </summary>
        private const int TimeStampElementID = 100313;

        /// <summary>
        /// Element ID of the activity coefficient.
        /// </summary>
        private const int ActivityCoefficientElementID = 100308;

        /// <summary>
        /// Element ID of the material.
        /// </summary>
        private const int MaterialElementID = 100311;

        /// <summary>
        /// Element ID of the species activity coefficient model flag.
        /// </summary>
        private const int SpeciesActivityCoefficientModelElementID = 100305;

        /// <summary>
        /// Element ID of the activity coefficient model.
        /// </summary>
        private const int ActivityCoefficientModelElementID = 100298;

        /// <summary>
        /// Data set of project DB.
        /// </summary>
        private ProjectDataSet dsPrj = new ProjectDataSet();

        /// <summary>
        /// TableAdapter for TblUOMSetDetail.
        /// </summary>
        private TblUOMSetDetailTableAdapter uomAdapter = new TblUOMSetDetailTableAdapter();

        /// <summary>
        /// TableAdapter for PREFER.UnitsOfMeasureSet.
        /// </summary>
        private PREFER_UnitsOfMeasureSetTableAdapter defaultPrjUOMSetAdapter = new PREFER_UnitsOfMeasureSetTableAdapter();

        /// <summary>
        /// TableAdapter for PREFER.Models.
        /// </summary>
        private PREFER_ModelsTableAdapter defaultModelAdapter = new PREFER_ModelsTableAdapter();

        /// <summary>
        /// TableAdapter for PREFER.OperationDefaults.
        /// </summary>
        private PREFER_OperationDefaultsTableAdapter operationDefaultAdaper = new PREFER_OperationDefaultsTableAdapter();

        /// <summary>
        /// TableAdapter for PREFER.VaporEmissionModels.
        /// </summary>
        private PREFER_VaporEmissionModelsTableAdapter emissionModelsAdapter = new PREFER_VaporEmissionModelsTableAdapter();

        /// <summary>
        /// TableAdapter for TblCommentLibrary.
        /// </summary>
        private TblCommentLibraryTableAdapter commentLibAdapter = new TblCommentLibraryTableAdapter();

        /// <summary>
        /// TableAdapter for Prefer.PhysicalPropertyModels.
        /// </summary>
        private PREFER_PhysicalPropertyModelsTableAdapter defaultPropertyTblAdapter = new PREFER_PhysicalPropertyModelsTableAdapter();

        /// <summary>
        /// Data set of step DB.
        /// </summary>
        private StepDataSet dsStp = new StepDataSet();

        /// <summary>
        /// TableAdapter for Step.
        /// </summary>
        private StepTableAdapter stepInfoAdapter = new StepTableAdapter();

        /// <summary>
        /// TableAdapter for UnitProcedure.
        /// </summary>
        private UnitProcedureTableAdapter unitProcedureTblAdapter = new UnitProcedureTableAdapter();

        /// <summary>
        /// TableAdapter for Operation_To_UnitProcedure.
        /// </summary>
        private Operation_To_UnitProcedureTableAdapter opToUpTblAdapter = new Operation_To_UnitProcedureTableAdapter();

        /// <summary>
        /// TableAdapter for StepActivityCofficient.
        /// </summary>
        private StepActivityCoefficientsTableAdapter activityCoefficientAdapter = new StepActivityCoefficientsTableAdapter();

        /// <summary>
        /// TableAdapter for Operation.
        /// </summary>
        private OperationTableAdapter operationTblAdapter = new OperationTableAdapter();

        /// <summary>
        /// DataRow for StepInformation table.
        /// </summary>
        private ABPDTableDescriptors.StepDataSet.StepRow drStepTblRow;

        /// <summary>
        /// UOM table for Data Dialogs.
        /// </summary>
        private ProjectDataSet.TblUOMSetDetailDataTable uomTableForDataDialogs = new ProjectDataSet.TblUOMSetDetailDataTable();

        /// <summary>
        /// The singleton of DefaultValueDataManager.
        /// </summary>
        private static DefaultValueDataManager singleton;

        /// <summary>
        /// Connection string to project DB.
        /// </summary>
        private string strProjectConnectionString = string.Empty;

        /// <summary>
        /// Connection string to step DB.
        /// </summary>
        private string strStepConnectionString = string.Empty;

        /// <summary>
        /// Project DB.
        /// </summary>
        private string projectDatabase = string.Empty;

        /// <summary>
        /// Step DB.
        /// </summary>
        private string stepDatabase = string.Empty;

        /// <summary>
        /// Whether the project DB need update.
        /// </summary>
        private bool needUpdateProjectDBSet = true;

        /// <summary>
        /// Whether the step DB need update.
        /// </summary>
        private bool needUpdateStepDBSet = true;

        #endregion Private Member

        #region Constructor

        private DefaultValueDataManager()
        {
            this.needUpdateProjectDBSet = true;
            this.needUpdateStepDBSet = true;
            this.strProjectConnectionString = string.Empty;
            this.strStepConnectionString = string.Empty;
            this.projectDatabase = string.Empty;
            this.stepDatabase = string.Empty;
        }

        #endregion Constructor

        #region Public Method

        /// <summary>
        /// Get the singleton of DefaultValueDataManager.
        /// </summary>
        /// <returns>The singleton of DefaultValueDataManager.</returns>
        public static DefaultValueDataManager GetDefaultValueDataManager()
        {
            if (singleton == null)
            {
                singleton = new DefaultValueDataManager();
            }
            return singleton;
        }

        /// <summary>
        /// Sets the project DB and step DB.
        /// </summary>
        /// <param name="projectDB">The project DB.</param>
        /// <param name="stepDB">The step DB.</param>
        public void SetProjectAddStepDatabase(string projectDB, string stepDB)
        {
            // Project tables must load before step tables, because OnStepDatabaseChanged fills
            // dsPrj.TblUOMSetDetail through uomAdapter, whose connection string is set by the
            // project load.
            SetProjectDatabase(projectDB);
            SetStepDatabase(stepDB);
        }

        /// <summary>
        /// Load default values from PREFER database.
        /// </summary>
        /// <param name="dop">Operation to load defaults for.</param>
        /// <param name="abpdpnl">ABPD project and step DB.</param>
        public void LoadDefaultValues(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
        {
            // Set the project DB and step DB.
            this.SetProjectAddStepDatabase(abpdpnl.FullPathProject, abpdpnl.FullPathStepDatabase);

            // The model type is read from the step DB only when the operation instance exists
            // there; otherwise the model type element keeps whatever value it already has.
            if (this.dsStp.Operation.FindByOperationID(dop.OperationsInstanceID) != null)
            {
                // If the model type ID is defined in the step DB, use it.
                LoadModelTypeID(dop);
            }

            // Use the first row of step information.
            this.drStepTblRow = this.dsStp.Step[0];
            // UOM defaults below come from the step's input UOM set, which matches the rows loaded
            // into TblUOMSetDetail by OnStepDatabaseChanged.
            int inputUOMSetID = this.drStepTblRow.InputUOMSetID;

            // Set the default unit for each unit of measure element.
            foreach (DataGroup dg in dop.DataGroups)
            {
                foreach (DataElement de in dg.DataElements)
                {
                    // Only scalar, unpaged UOM elements that name a UOM type get a unit here;
                    // column, paged and page-controller elements are handled elsewhere.
                    if (!de.IsColumn && de.Type == TypeValues.UNITOFMEASURE && !de.IsPaged && !de.IsPageController && !string.IsNullOrEmpty(de.AssociatedData))
                    {
                        string uomType = this.ParseUOMType(de.AssociatedData);
                        ProjectDataSet.TblUOMSetDetailRow detailRow = this.dsPrj.TblUOMSetDetail.FindByUOMSetIDUOMType(inputUOMSetID, uomType);
                        // A missing unit is reported as a warning and the element keeps its
                        // current value instead of stopping the load.
                        if (detailRow == null)
                        {
                            string msg = ResourceKey.GetFormattedString("UOMNotFound", uomType);
                            ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Warning, msg, false, true, true);
                        }
                        else
                        {
                            de.Value = detailRow.Unit;
                            de.IsDefaultValue = true;
                        }
                    }
                }
            }

            // Map defaults are applied after the UOM defaults, so a UOM given in the default map
            // overrides the unit set from the UOM set.
            this.FillDefalutValue(dop, abpdpnl);

            // For Drying and Humidification operation, only when the HumidityBasis/DryingMethod is "Dry", load HumidityBasisSatTemp and SurfaceFlowRate form UI
            if (dop.OperationID == OM_DRYING_CONTROL || dop.OperationID == OM_DRYING_ANALYZER)
            {
                // HumidityBasisSatTemp
                Key humidityBasisSatTempEdit = new Key(DoubleTypeID, dop.OperationID, 0, ConditionHeaderViewID, HumidityBasisSatTempID);
                // Drying elements are looked up by segment key; the dictionary indexer assumes
                // both drying operations define these elements.
                DataElement humidityBasisSatTEle = dop.DataElements[humidityBasisSatTempEdit.EncodedKeySegmentType];
                // Values already loaded from the step DB are not overwritten by defaults.
                if (!humidityBasisSatTEle.IsLoadedValue)
                {
                    // GetDefaultValue returns "-1" when no basis default applies, so the negative
                    // check below skips it; a null string converts to 0 and is applied.
                    double? humidityBasisSatTemp = Convert.ToDouble(GetDefaultValue(humidityBasisSatTEle, dop, abpdpnl));
                    if (humidityBasisSatTemp >= 0)
                    {
                        humidityBasisSatTEle.SetValue((double)humidityBasisSatTemp);
                    }
                }
        
                // SurfaceFlowRate
                Key surfaceFlowRateEdit = new Key(DoubleTypeID, dop.OperationID, 0, ConditionHeaderViewID, SurfaceFlowRateID);
                DataElement surfaceFlowREle = dop.DataElements[surfaceFlowRateEdit.EncodedKeySegmentType];
                if (!surfaceFlowREle.IsLoadedValue)
                {
                    double? surfaceFlowRate = Convert.ToDouble(GetDefaultValue(surfaceFlowREle, dop, abpdpnl));
                    if (surfaceFlowRate >= 0)
                    {
                        surfaceFlowREle.SetValue((double)surfaceFlowRate);
                    }
                }
            }

            // Add a row for each comment type of the comment library, with empty comment and time stamp.
            DataElement CommitCommentTypeID = dop.DataElements[new Key(LongTypeID, dop.OperationID, 0, CommentViewID, CommentTypeElementID).EncodedKey];
            DataElement CommitComment = dop.DataElements[new Key(StringTypeID, dop.OperationID, 0, CommentViewID, CommentElementID).EncodedKey];
            DataElement CommitTimeStamp = dop.DataElements[new Key(StringTypeID, dop.OperationID, 0, CommentViewID, TimeStampElementID).EncodedKey];
            // Comment rows are numbered from 0 in the order of TblCommentLibrary; each library
            // entry yields one row with an empty comment and time stamp.
            int rowIndex = 0;
            foreach (ProjectDataSet.TblCommentLibraryRow tblCommentRow in dsPrj.TblCommentLibrary)
            {
                // Only the comment type element gets a new row here; the comment and time stamp
                // elements are positioned on the same index and assigned directly.
                CommitCommentTypeID.Add();
                CommitCommentTypeID.RowIndex = rowIndex;
                CommitCommentTypeID.SetValue(tblCommentRow.CommentTypeID);
                CommitComment.RowIndex = rowIndex;
                CommitComment.Value = String.Empty;
                CommitTimeStamp.RowIndex = rowIndex;
                CommitTimeStamp.Value = String.Empty;
                rowIndex++;
            }
        }

        /// <summary>
        /// Returns the default UOM.
        /// </summary>
        /// <param name="tuom">The type of UOM.</param>
        /// <returns>The UOM.</returns>
        public string GetDefaultUOM(TypeUnitOfMeasure tuom)
        {
            // Default is the first row.
            int inputUOMSetID = this.dsPrj._PREFER_UnitsOfMeasureSet[0].InputUOMSetID;
            string defaultUOM = string.Empty;
            string uomType = this.ParseUOMType(tuom);
            // Looks in the dialog UOM table loaded from the first PREFER set row, not in the
            // step's UOM set.
            ProjectDataSet.TblUOMSetDetailRow detailRow = this.uomTableForDataDialogs.FindByUOMSetIDUOMType(inputUOMSetID, uomType);
            // Missing units are reported as a warning and an empty string is returned instead of
            // null.
            if (detailRow == null)
            {
                string msg = ResourceKey.GetFormattedString("UOMNotFound", tuom);
                ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Warning, msg, false, true, true);
                defaultUOM = string.Empty;
            }
            else
            {
                defaultUOM = detailRow.Unit;
            }

            return defaultUOM;
        }

        /// <summary>
        /// Returns the UOM of a given DataElement.
        /// </summary>
        /// <param name="inputUOMSetID">The UOM set ID.</param>
        /// <param name="UOMElement">The query DataElement.</param>
        /// <param name="abpdpnl">The ABPD project and step DB.</param>
        /// <returns>The UOM for the given DataElement.</returns>
        public string GetDefaultValueForUOMElement(int inputUOMSetID, DataElement UOMElement, ABPDProjectNamesLocations abpdpnl)
        {
            // Returns null for anything that is not a UOM element so callers can tell "not
            // applicable" from an empty unit.
            if (UOMElement == null || UOMElement.Type != TypeValues.UNITOFMEASURE)
            {
                return null;
            }

            DefaultValueMapManager manager = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl);

            string uom = null;
            // Map defaults are stored under the double value key, so the UOM element's key is
            // converted to the key of its value before lookup.
            ulong valueKey = this.GetValueKey(UOMElement.Key);
            DefaultValue valueFromMap = manager.GetDefault(valueKey);
            // A UOM from the default map wins; the UOM set is used only when the map has none.
            if (valueFromMap != null && !string.IsNullOrEmpty(valueFromMap.UOM))
            {
                uom = valueFromMap.UOM;
            }
            else if (!string.IsNullOrEmpty(UOMElement.AssociatedData))
            {
                string uomtype = this.ParseUOMType(UOMElement.AssociatedData);
                ProjectDataSet.TblUOMSetDetailRow existingUOM = this.dsPrj.TblUOMSetDetail.FindByUOMSetIDUOMType(inputUOMSetID, uomtype);
                if (existingUOM != null)
                {
                    uom = existingUOM.Unit;
                }
            }

            return uom;
        }

        /// <summary>
        /// Returns the default value from PREFER database of a given DataElement.
        /// </summary>
        /// <param name="de">Query DataElement.</param>
        /// <param name="dop">The DataOperation which the given DataElement belongs to.</param>
        /// <param name="abpdpnl">The ABPD project and step DB.</param>
        /// <returns>Default value in string format.</returns>
        public string GetDefaultValue(DataElement de, DataOperation dop, ABPDProjectNamesLocations abpdpnl)
        {
            string defaultValue = null;
            // Drying basis and emission elements take their value from special rules; all others
            // fall back to the general map and UOM lookup.
            if (!this.GetDefaultValueForSpecialGroup(de, dop, abpdpnl, out defaultValue))
            {
                defaultValue = GetDefaultValueForGeneralGroup(de, abpdpnl);
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns the activity coefficient number of an operation.
        /// </summary>
        /// <returns>Activity coefficient number.</returns>
        public int GetActivityCoefficientNumber()
        {
            // One row per activity coefficient of the loaded step, so this is 0 when the step has
            // none.
            return this.dsStp.StepActivityCoefficients.Rows.Count;
        }

        /// <summary>
        /// Get the default phase behavior substance.
        /// </summary>
        /// <returns>Default phase behavior substance.</returns>
        public string GetDefaultCompAvailablePhase()
        {
            // Assumes a 'Component Available Phase' row exists; with none, indexing the empty
            // array throws.
            ProjectDataSet._PREFER_PhysicalPropertyModelsRow[] rows = (ProjectDataSet._PREFER_PhysicalPropertyModelsRow[])this.dsPrj._PREFER_PhysicalPropertyModels.Select("PhysicalProperty = 'Component Available Phase'");
            return rows[0].ModelName;
        }
        #endregion Public Method

        #region Vapor Emission

        /// <summary>
        /// Returns the vapor emission models available for an equipment.
        /// </summary>
        /// <param name="dop">The DataOperation which the equipment belongs to.</param>
        /// <param name="equipmentUIKey">The UIKey for the equipment.</param>
        /// <returns>The IDs of the available vapor emission models.</returns>
        public List<int> LoadDefaultVaporEmissionModelsForEquipment(DataOperation dop, Key equipmentUIKey)
        {
            int operationTypeID = equipmentUIKey.OperationTypeID;
            List<int> availableEmissionModels = new List<int>();

            // Falls back to the UI key when no database key maps to it.
            Key equipmentIDKey = equipmentUIKey;

            TransformationManager mngr = new TransformationManager();
            OperationsDataManager dataBaseManager = OperationsDataManager.GetOperationsDataManagerSingleton();
            mngr.DOP = dop;
            mngr.DBR = dataBaseManager;
            // GetDatabaseID is called twice; the second call is assumed to return the same key as
            // the first.
            if (mngr.GetDatabaseID(equipmentUIKey) != null)
            {
                equipmentIDKey = mngr.GetDatabaseID(equipmentUIKey);
            }

            int equipmentFieldTypeID = equipmentIDKey.DataElementTypeID;
            // Example: operation type 5 and field type 7 give "OperationTypeID=5AND
            // EquipmentFieldTypeID=7".
            string strFilter = "OperationTypeID=" + operationTypeID + "AND EquipmentFieldTypeID=" + equipmentFieldTypeID;

            // Returns an empty list when no emission model matches the operation and equipment
            // field.
            ProjectDataSet._PREFER_VaporEmissionModelsRow[] rows = (ProjectDataSet._PREFER_VaporEmissionModelsRow[])this.dsPrj._PREFER_VaporEmissionModels.Select(strFilter);
            foreach (ProjectDataSet._PREFER_VaporEmissionModelsRow row in rows)
            {
                availableEmissionModels.Add(row.AirEmissionModelID);
            }

            return availableEmissionModels;
        }
        #endregion
       
        #region Special Helper

        /// <summary>
        /// Parse the UOM type which read from UI Configurator to Project DB used Type.
        /// </summary>
        /// <param name="uomTypeFromUI">UOM type read from UI Configurator.</param>
        /// <returns>UOM type of Project DB.</returns>
        private string ParseUOMType(string uomTypeFromUI)
        {
            // Delete the last four chars "List", so we can get the actual name of UOM.
            if (!string.IsNullOrEmpty(uomTypeFromUI) && uomTypeFromUI.EndsWith("List"))
            {
                int index = uomTypeFromUI.Length - 4;
                uomTypeFromUI = uomTypeFromUI.Remove(index);
            }

            string defaultType = string.Empty;
            // Composite UI UOM types map to the single DB type of their first quantity; any other
            // name is used as is and must match a DB UOM type exactly.
            switch (uomTypeFromUI)
            {
                case "AmountAndBedVolume":
                case "AmountAndBedVolumeSingleValue":
                case "AmountAndFlowRate":
                    defaultType = "Amount";
                    break;
                case "FlowRateAndColumnFlowRate":
                case "FlowrateAndBedVolumeFlowrate":
                    defaultType = "Flow Rate";
                    break;
                case "DensityHeatCapacityViscosity":
                    defaultType = "Density";
                    break;
                default:
                    defaultType = uomTypeFromUI;
                    break;
            }

            return defaultType;
        }

        /// <summary>
        /// Parse the UOM type which is a enum value to DB used string.
        /// </summary>
        /// <param name="typeUOM">UOM type defined in enum.</param>
        /// <returns>UOM type in DB used string.</returns>
        private string ParseUOMType(TypeUnitOfMeasure typeUOM)
        {
            string uomType = string.Empty;

            // "Flow Rate" Type is different between enum in code and Database.
            // In enum Type,"_" delete and change "rate" to "Rate".
            if (typeUOM == TypeUnitOfMeasure.FLOW_RATE)
            {
                uomType = "Flow Rate";
            }
            else
            {
                uomType = typeUOM.ToString();
            }

            return uomType;
        }

        /// <summary>
        /// Returns the default value (drying basis or emission) of special group.
        /// </summary>
        /// <param name="de">The DataElement about which the method returns the default value.</param>
        /// <param name="dop">The DataOperation in which the given DataElement exists.</param>
        /// <param name="abpdnl">ABPD project and step DB.</param>
        /// <param name="defalutValue">The default value to be returned.</param>
        /// <returns>True if the DataElement is in the special group; otherwise False.</returns>
        private bool GetDefaultValueForSpecialGroup(DataElement de, DataOperation dop, ABPDProjectNamesLocations abpdnl, out string defalutValue)
        {
            bool result = false;
            defalutValue = null;
            // The emission check runs afterwards, so for an element matching both, the emission
            // value replaces the drying value.
            if (this.GetDefaultValueForDryAndAirDry(de, dop, abpdnl, out defalutValue))
            {     
                result = true;
            }

            if (this.IsInEmissionGroup(de))
            {
                defalutValue = GetDefaultValueForEmission(de);
                result = true;
            }

            return result;
        }

        private bool IsInEmissionGroup(DataElement de)
        {
            Key deKey = de.Key;
            if (deKey.GroupTypeID == EmissionGroupTypeID)
            {
                // Only these four emission elements get step-DB defaults; other elements of the
                // emission group use the general lookup.
                if (deKey.DataElementTypeID == ActivityCoefficientElementID 
              || deKey.DataElementTypeID == MaterialElementID 
              || deKey.DataElementTypeID == SpeciesActivityCoefficientModelElementID 
              || deKey.DataElementTypeID == ActivityCoefficientModelElementID) 
                {
                    return true;
                }

                return false;
            }
            return false;
        }

        private string GetDefaultValueForEmission(DataElement de)
        {
            int dataElementTypeID = de.Key.DataElementTypeID;
            string defaultValue = null;

            switch (dataElementTypeID)
            {
                case MaterialElementID:
                    defaultValue = GetColumnValue(de, this.dsStp.StepActivityCoefficients.Rows, "MaterialID");
                    break;
                case ActivityCoefficientElementID:
                    defaultValue = GetColumnValue(de, this.dsStp.StepActivityCoefficients.Rows, "ActivityCoefficient");
                    break;
                case ActivityCoefficientModelElementID:
                    // A null or 0 activity coefficient model leaves both model elements without a
                    // default.
                    if (!dsStp.Step[0].IsActivityCoefficientModelNull())
                    {
                        if (dsStp.Step[0].ActivityCoefficientModel.ToString() != "0")
                        {
                            defaultValue = dsStp.Step[0].ActivityCoefficientModel.ToString();
                        }
                    }
                    break;
                case SpeciesActivityCoefficientModelElementID:
                    if (!dsStp.Step[0].IsActivityCoefficientModelNull())
                    {
                        if (dsStp.Step[0].ActivityCoefficientModel.ToString() != "0")
                        {
                            // The species flag is "Yes" whenever a nonzero model is set, and
                            // otherwise stays null rather than "No".
                            defaultValue = "Yes";
                        }
                    }
                    break;
            }
            return defaultValue;
        }

        private string GetColumnValue(DataElement de, System.Data.DataRowCollection rowCollection, string columnName)
        {
            string defaultValue = null;

            int rowIndex = -1;
            rowIndex = de.RowIndex;
            // Element rows outside the stored coefficient rows get null, so extra dialog rows stay
            // without a default.
            if (rowIndex >= 0 && rowIndex < rowCollection.Count)
            {
                defaultValue = rowCollection[rowIndex][columnName].ToString();
            }            

            return defaultValue;
        }

        /// <summary>
        /// Load the "DryBasis" and "WetBasis" value from PREFER DB.
        /// </summary>
        /// <param name="de">Loaded DataElement.</param>
        /// <param name="dop">Loaded DataOperation.</param>
        /// <param name="abpdnl">ABPD Project DB and Step DB</param>
        /// <param name="defalutValue">DryBasis/WetBasis value after loading.</param>
        /// <returns>True if the DataElement is one of the drying basis elements; otherwise False.</returns>
        private bool GetDefaultValueForDryAndAirDry(DataElement de, DataOperation dop, ABPDProjectNamesLocations abpdnl, out string defalutValue)
        {
            bool result = false;
            defalutValue = null;
            // Only the two drying operations have basis-dependent defaults; all others return
            // false with a null value.
            if (dop.OperationID != OM_DRYING_ANALYZER && dop.OperationID != OM_DRYING_CONTROL)
            {
                return false;
            }

            Key wetbasisLookUpValueEditKey = null;
            Key modelTypeKey = null;
            // Keys for both drying operations are built so one element can be matched against
            // either operation's variant.
            Key satTempAnalyzerKey = new Key(DoubleTypeID, OM_DRYING_ANALYZER, 0, ConditionHeaderViewID, HumidityBasisSatTempID);
            Key surfaceFlowRateAnalyzerKey = new Key(DoubleTypeID, OM_DRYING_ANALYZER, 0, ConditionHeaderViewID, SurfaceFlowRateID);
            Key dryBasisNumberValueAnalyzerKey = new Key(DoubleTypeID, OM_DRYING_ANALYZER, 0, ConditionHeaderViewID, DryBasisNumberValueID);
            Key satTempControlKey = new Key(DoubleTypeID, OM_DRYING_CONTROL, 0, ConditionHeaderViewID, HumidityBasisSatTempID);
            Key surfaceFlowRateControlKey = new Key(DoubleTypeID, OM_DRYING_CONTROL, 0, ConditionHeaderViewID, SurfaceFlowRateID);
            Key dryBasisNumberValueControlKey = new Key(DoubleTypeID, OM_DRYING_CONTROL, 0, ConditionHeaderViewID, DryBasisNumberValueID);
            DataElement wetBasisLookUpValueElement = null;
            DataElement modelTypeElement = null;
            ProjectDataSet._PREFER_OperationDefaultsRow opDefaultRow;
            long opDefaultID = 0;
            DefaultValueMapManager manager = DefaultValueMapManager.GetDefaultValueMapManager(abpdnl);
            if (de.Key.EncodedKeySegmentType == dryBasisNumberValueAnalyzerKey.EncodedKeySegmentType || de.Key.EncodedKeySegmentType == dryBasisNumberValueControlKey.EncodedKeySegmentType)
            {
                result = true;

                // Set default value for "Dry Basis Number Value" according to the model type.
                modelTypeKey = new Key(LongTypeID, dop.OperationID, 0, ModelTypeViewID, ModelTypeElementID);
                modelTypeElement = dop.DataElements[modelTypeKey.EncodedKeySegmentType];
                DefaultValue valueFromMap = manager.GetDefault(de.Key);
                // Without a model type value or a map entry, the result is "-1", which callers
                // treat as "no default".
                if (!string.IsNullOrEmpty(modelTypeElement.Value) && valueFromMap != null)
                {
                    // Model type 73 selects the secondary default ID; 14 and 84 select the primary
                    // one.
                    if (modelTypeElement.Value.ToString() == "73")
                    {
                        opDefaultID = (long)valueFromMap.SecondaryDatabaseName;
                    }
                    else if (modelTypeElement.Value.ToString() == "14" || modelTypeElement.Value.ToString() == "84")
                    {              
                        opDefaultID = valueFromMap.DatabaseName;
                    }

                    // With any other model type opDefaultID stays 0, so the lookup depends on a
                    // row with ID 0; a missing row throws on the next line.
                    opDefaultRow = this.dsPrj._PREFER_OperationDefaults.FindByOPDefaultID(opDefaultID);
                    if (!opDefaultRow.IsCurrentDefaultValueNull())
                    {
                        defalutValue = opDefaultRow.CurrentDefaultValue.ToString();
                    }
                    else
                    {
                        // "-1" marks a missing current default, so LoadDefaultValues skips it
                        // through its negative check.
                        defalutValue = (-1).ToString();
                    }                 
                }
                else
                {
                    defalutValue = (-1).ToString();
                }
            }
            else if (de.Key.EncodedKeySegmentType == satTempAnalyzerKey.EncodedKeySegmentType || de.Key.EncodedKeySegmentType == surfaceFlowRateAnalyzerKey.EncodedKeySegmentType 
                  || de.Key.EncodedKeySegmentType == satTempControlKey.EncodedKeySegmentType || de.Key.EncodedKeySegmentType == surfaceFlowRateControlKey.EncodedKeySegmentType)
            {
                result = true;

                wetbasisLookUpValueEditKey = new Key(StringTypeID, dop.OperationID, 0, ConditionHeaderViewID, BasisLookUpValueID);
                wetBasisLookUpValueElement = dop.DataElements[wetbasisLookUpValueEditKey.EncodedKeySegmentType];
              
                // Use the secondary default if the basis is "dry", the primary default if it is "wet".
                DefaultValue valueFromMap = manager.GetDefault(de.Key);
                // With no basis value or no map entry, "-1" is returned so the element keeps its
                // value.
                if (!string.IsNullOrEmpty(wetBasisLookUpValueElement.Value) && valueFromMap != null)
                {
                    // The basis text is compared case-insensitively: "dry" selects the secondary
                    // ID, "wet" the primary.
                    if (wetBasisLookUpValueElement.Value.ToLower() == "dry")
                    {
                        opDefaultID = (long)valueFromMap.SecondaryDatabaseName;
                    }
                    else if (wetBasisLookUpValueElement.Value.ToLower() == "wet")
                    {
                        opDefaultID = valueFromMap.DatabaseName;
                    }

                    // Any other basis text leaves opDefaultID at 0, so the row with ID 0 is used;
                    // a missing row throws on the next line.
                    opDefaultRow = this.dsPrj._PREFER_OperationDefaults.FindByOPDefaultID(opDefaultID);
                    if (!opDefaultRow.IsCurrentDefaultValueNull())
                    {
                        defalutValue = opDefaultRow.CurrentDefaultValue.ToString();
                    }
                    else
                    {
                        defalutValue = (-1).ToString();
                    }                    
                }
                else
                {
                    defalutValue = (-1).ToString();
                }
            }

            return result;
        }
        #endregion

        #region Events

        /// <summary>
        /// Set the value of needUpdateProjectDB.
        /// </summary>
        public bool NeedUpdateProjectDBSet
        {
            get
            {
                return this.needUpdateProjectDBSet;
            }
            set
            {
                this.needUpdateProjectDBSet = value;
            }
        }

        /// <summary>
        /// Set the value of needUpdateStepDB.
        /// </summary>
        public bool NeedUpdateStepDBSet
        {
            get
            {
                return this.needUpdateStepDBSet;
            }
            set
            {
                this.needUpdateStepDBSet = value;
            }
        }

        /// <summary>
        /// Called when ProjectDatabase changed.
        /// </summary>
        private void OnProjectDatabaseChanged()
        {
            if (this.needUpdateProjectDBSet)
            {
                // Update all table adapter for project DB.
                this.uomAdapter.Connection.ConnectionString = this.strProjectConnectionString;
                this.defaultModelAdapter.Connection.ConnectionString = this.strProjectConnectionString;
                this.defaultPrjUOMSetAdapter.Connection.ConnectionString = this.strProjectConnectionString;
                this.operationDefaultAdaper.Connection.ConnectionString = this.strProjectConnectionString;
                this.emissionModelsAdapter.Connection.ConnectionString = this.strProjectConnectionString;
                this.commentLibAdapter.Connection.ConnectionString = this.strProjectConnectionString;
                this.defaultPropertyTblAdapter.Connection.ConnectionString = this.strProjectConnectionString;

                this.defaultModelAdapter.Fill(this.dsPrj._PREFER_Models);
                this.defaultPrjUOMSetAdapter.Fill(this.dsPrj._PREFER_UnitsOfMeasureSet);
                this.operationDefaultAdaper.Fill(this.dsPrj._PREFER_OperationDefaults);
                this.emissionModelsAdapter.Fill(this.dsPrj._PREFER_VaporEmissionModels);
                this.commentLibAdapter.Fill(this.dsPrj.TblCommentLibrary);
                this.defaultPropertyTblAdapter.Fill(this.dsPrj._PREFER_PhysicalPropertyModels);

                // The dialog UOM table is filled from the first PREFER units-of-measure-set row,
                // so that table must hold at least one row; GetDefaultUOM reads this table, not
                // TblUOMSetDetail.
                this.uomAdapter.FillByUOMSetID(this.uomTableForDataDialogs, this.dsPrj._PREFER_UnitsOfMeasureSet[0].InputUOMSetID);  
            }

            // Cleared after the reload, so a later SetProjectDatabase call reloads only if the path
            // differs or the property is set back to true.
            this.needUpdateProjectDBSet = false;
        }

        /// <summary>
        /// Called when StepDatabase changed.
        /// </summary>
        private void OnStepDatabaseChanged()
        {
            if (this.needUpdateStepDBSet)
            {
                // Update all table adapter for step DB.
                this.stepInfoAdapter.Connection.ConnectionString = this.strStepConnectionString;
                this.unitProcedureTblAdapter.Connection.ConnectionString = this.strStepConnectionString;
                this.opToUpTblAdapter.Connection.ConnectionString = this.strStepConnectionString;
                this.activityCoefficientAdapter.Connection.ConnectionString = this.strStepConnectionString;
                this.operationTblAdapter.Connection.ConnectionString = this.strStepConnectionString;

                this.stepInfoAdapter.Fill(this.dsStp.Step);
                this.unitProcedureTblAdapter.Fill(this.dsStp.UnitProcedure);
                this.opToUpTblAdapter.Fill(this.dsStp._Operation_To_UnitProcedure);
                this.activityCoefficientAdapter.Fill(this.dsStp.StepActivityCoefficients);
                this.operationTblAdapter.Fill(this.dsStp.Operation);

                // Use the first row of step information.
                this.drStepTblRow = this.dsStp.Step[0];
                int inputUOMSetID = this.drStepTblRow.InputUOMSetID;

                // Fill the UOM table according to the UOM Set ID.
                this.uomAdapter.FillByUOMSetID(this.dsPrj.TblUOMSetDetail, inputUOMSetID);
            }

            // Cleared for the same reason as the project flag; setting NeedUpdateStepDBSet to true
            // forces the next SetStepDatabase to refill even for the same path.
            this.needUpdateStepDBSet = false;
        }

        /// <summary>
        /// Sets the project database name.
        /// </summary>
        /// <param name="projectDB">The project DB.</param>
        public void SetProjectDatabase(string projectDB)
        {
            // Reload happens when forced by the flag or when the path changes; the path comparison
            // is ordinal and case-sensitive, so a path differing only in case triggers a full
            // refill.
            if (this.needUpdateProjectDBSet || !this.projectDatabase.Equals(projectDB))
            {
                this.needUpdateProjectDBSet = true;
                this.projectDatabase = projectDB;
                this.strProjectConnectionString = SQLCommandAdapter.GenerateConnectionString(projectDB);

                this.OnProjectDatabaseChanged();
            }
        }

        /// <summary>
        /// Sets the step database name.
        /// </summary>
        /// <param name="stepDB">The step DB.</param>
        public void SetStepDatabase(string stepDB)
        {
            // Same rule as SetProjectDatabase: a forced flag or a changed path refills every step
            // table.
            if (this.needUpdateStepDBSet || !this.stepDatabase.Equals(stepDB))
            {
                this.needUpdateStepDBSet = true;
                this.stepDatabase = stepDB;
                this.strStepConnectionString = SQLCommandAdapter.GenerateConnectionString(stepDB);

                this.OnStepDatabaseChanged();
            }
        }

        #endregion Events

        #region Private       

        /// <summary>
        /// Load model type ID from Step DB for an operation.
        /// </summary>
        /// <param name="dopSource">The operation that to be loaded to.</param>
        private void LoadModelTypeID(DataOperation dopSource)
        {
            Key modelTypeKey = new Key(LongTypeID, dopSource.OperationID, 0, ModelTypeViewID, ModelTypeElementID);
            DataElement modelTypeElement = dopSource.DataElements[modelTypeKey.EncodedKeySegmentType];            
            ABPDTableDescriptors.StepDataSet.OperationRow row = this.dsStp.Operation.FindByOperationID(dopSource.OperationsInstanceID);
            // A null model type in the step DB leaves the element untouched and not marked as
            // loaded.
            if (!row.IsModelTypeIDNull())
            {                
                modelTypeElement.SetValue(row.ModelTypeID);
                // Marked as loaded so later default passes keep the step DB value.
                modelTypeElement.IsLoadedValue = true;
                modelTypeElement.IsUserValue = false;
                modelTypeElement.IsDefaultValue = false;
            }           
        }

        /// <summary>
        /// Fill DataOperation with the default value get from OperationDefaultValueMap
        /// </summary>
        /// <param name="dop">DataOperation which default value from OperationDefaultValueMap</param>
        /// <param name="abpdpnl">ABPD project and step DB.</param>
        private void FillDefalutValue(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
        {
            // Null inputs leave the operation unchanged.
            if (dop == null || abpdpnl == null)
            {
                return;
            }

            DataElement de = null;
            int operationID = 0;
            double? defaultValue = null;
            string defaultUOM = null;
            DefaultValueMapManager manager = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl);
            List<DefaultValue> defaults = manager.GetAllDefaultValueList();

            foreach (DefaultValue defBinding in defaults)
            {
                Key key = new Key(defBinding.Key);
                operationID = key.OperationTypeID;
                // Map entries for other operations or for elements this operation lacks are
                // skipped.
                if (dop.OperationID != operationID || !dop.DataElements.ContainsKey(key.EncodedKeySegmentType))
                {
                    continue;
                }

                de = dop.DataElements[key.EncodedKeySegmentType];
                // Column, paged and page-controller elements are not filled from the map.
                if (de == null || de.IsColumn || de.IsPaged || de.IsPageController)
                {
                    continue;
                }

                defaultValue = defBinding.Value;
                if (defaultValue.HasValue)
                {
                    // The default is always applied as a double, including to long elements.
                    de.SetValue((double)defaultValue);
                    de.IsDefaultValue = true;
                }

                defaultUOM = defBinding.UOM;
                if (!string.IsNullOrEmpty(defaultUOM))
                {
                    // For string elements the map's UOM field holds the value itself; for others
                    // it is the unit of the associated UOM element.
                    if (de.Type == TypeValues.STRING)
                    {
                        de.Value = defaultUOM;
                        de.IsDefaultValue = true;
                    }
                    else
                    {
                        DataElement uomvalueelement = dop.GetAssociatedUOMElement(de);
                        if (uomvalueelement != null)
                        {
                            uomvalueelement.Value = defaultUOM;
                            uomvalueelement.IsDefaultValue = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the default value of the general group which special part is not included.
        /// </summary>
        /// <param name="de">DataElement about which the method returns the default value.</param>
        /// <param name="abpdpnl">ABPD project and step DB.</param>
        /// <returns>The default value associated to the given DataElement.</returns>
        private string GetDefaultValueForGeneralGroup(DataElement de, ABPDProjectNamesLocations abpdpnl)
        {
            string defaultValue = null;
            // Reads the first step row each call, so an empty Step table throws here.
            this.drStepTblRow = this.dsStp.Step[0];
            int inputUOMSetID = this.drStepTblRow.InputUOMSetID;
            DefaultValue defaultValueBinding = DefaultValueMapManager.GetDefaultValueMapManager(abpdpnl).GetDefault(de.Key);
            switch (de.Type)
            {
                case TypeValues.UNITOFMEASURE:
                    defaultValue = this.GetDefaultValueForUOMElement(inputUOMSetID, de, abpdpnl);
                    break;
                case TypeValues.STRING:
                    if (defaultValueBinding != null && !string.IsNullOrEmpty(defaultValueBinding.UOM))
                    {
                        defaultValue = defaultValueBinding.UOM;
                    }

                    break;
                case TypeValues.DOUBLE:
                case TypeValues.LONG:
                    if (defaultValueBinding != null && defaultValueBinding.Value != null)
                    {
                        // Both doubles and longs are returned in double text form, so a long
                        // default of 5 becomes "5".
                        defaultValue = defaultValueBinding.Value.Value.ToString();
                    }

                    break;
            }

            return defaultValue;
        }

        /// <summary>
        /// Get value key by given uom key
        /// </summary>
        /// <param name="uomKey">key of uom DataElement</param>
        /// <returns>value key</returns>
        private ulong GetValueKey(Key uomKey)
        {
            Key valueKey = new Key(uomKey.EncodedKeySegmentType);
            // Only the type segment changes; the operation, group and element IDs of the UOM key
            // are kept.
            valueKey.Type = "double";
            return valueKey.EncodedKeySegmentType;
        }

        #endregion Private
    }
}
