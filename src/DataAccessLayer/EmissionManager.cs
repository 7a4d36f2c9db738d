/*
 * Keeps one EmissionManager per project path and uses it to fill a batch operation's emission
 * pages with default values, and to decide which emission inputs the selected model needs.
 * Emission sources are found by scanning the operation's equipment data elements. Only rows whose
 * equipment is known and is neither of the inventory-location class nor of a continuous-process
 * class are kept. From those sources it writes default control-path rows into group 200117 and
 * default model pages into group 200026, taking the defaults from the data manager and
 * DefaultValuesManager. GetStatusLists sorts a fixed set of 34 keys into enabled and disabled maps
 * by model ID, and CopyNonIdealParamtersInDop copies non-ideal inputs across model pages; both
 * first set the operation ID on the shared keys before looking data elements up by them.
 */
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia
{
    namespace BatchPlus
    {
        namespace DataAccessLayer
        {
            /// <summary>
            /// The constructor is private, so instances come only from GetEmissionManager, which
            /// hands back the cached instance for a project path. The fields below therefore hold
            /// state across calls for the same project, and later calls see whatever the earlier
            /// ones left behind.
            /// </summary>
            public class EmissionManager
            {
                /// <summary>
                /// Process-wide cache keyed by ABPDProjectNamesLocations.FullPathProject.
                /// GetEmissionManager adds to it and RemoveEmissionManager takes an entry out. Keys
                /// compare ordinally by path text, so two spellings of one path make two instances.
                /// </summary>
                private static SortedDictionary<string, EmissionManager> sdEmissionManager = new SortedDictionary<string, EmissionManager>();
                /// <summary>
                /// getDefaultEmissionControlPath points this manager at the project database before
                /// each read, so the database it was created with does not matter.
                /// </summary>
                private EmissionDataManager dataManager = EmissionDataManager.GetDefaultValueDataManager();
                private string projectDatabase = string.Empty;
                /// <summary>
                /// Maps equipment ID to its default control-path value. It stays null until
                /// getDefaultEmissionControlPath runs and is replaced on each run.
                /// loadDefaultEmissionControlPathInDop and GetDefaultEmissionControlPathDefaults
                /// read it and need that call to have happened first.
                /// </summary>
                private SortedDictionary<Int64, Int64> sdEmissionControlPathList;
                /// <summary>
                /// Model IDs for which GetStatusLists enables kEmissionNonIdealityFactor. Only
                /// membership matters, so the order of the entries has no effect.
                /// </summary>
                private List<Int64> lATEquations = new List<long> { 16, 22, 17, 20, 23, 18, 19 };
                /// <summary>
                /// Model IDs for which GetStatusLists enables the additional-sweep value and its
                /// unit.
                /// </summary>
                private List<Int64> lGasSweepEquations = new List<long> { 15, 23, 3, 10, 18, 29, 31 };
                /// <summary>
                /// Model IDs for which GetStatusLists enables the additional-volume value and its
                /// unit. Several IDs also appear in the other lists, so one model can enable keys
                /// from more than one list.
                /// </summary>
                private List<Int64> lVesselVolumeEquations = new List<long>
                {
                    4,
                    11,
                    19,
                    32,
                    30,
                    33,
                    2,
                    9,
                    17,
                    35,
                    36,
                    37,
                    38
                };

                /// <summary>
                /// Set for each source row in SetDefaultEmissionModelValues and read by
                /// loadDefaultEmissionModelInDop, which writes one model page per entry. It is null
                /// until the first of those rows is handled.
                /// </summary>
                private List<Int32> lDefaultAirEmissionModels;
                private DefaultValuesManager defaultValuesManager;
                private BelneLia.BatchPlus.ApplicationABPD.EquipmentManager eqmManager;
                /// <summary>
                /// Class ID of the equipment class named "Inventory Location". It stays 0 when no
                /// such class exists, and IsEquipmentOfTypeInventoryLocation then compares
                /// equipment class IDs against 0.
                /// </summary>
                private Int64 lInventoryLocationClassID;
                /// <summary>
                /// The k* fields are the 34 data-element keys of the emission inputs, all in group
                /// 200026. Pairs that share a DataElementTypeID and differ only in Type "uom"
                /// address the value and the unit of the same element. SetKeyOperationTypeID stamps
                /// the current operation onto all of them.
                /// </summary>
                private Key kUseAspenProperties;
                private Key kAspenPropertiesModel;
                private Key kUseHenrysCoefficients;
                private Key kHenrysComponent;
                private Key kUserDefinedActivityCoefficientComponent;
                private Key kUserDefinedActivityCoefficientValue;
                private Key kUserDefinedHenrysConstantComponent;
                private Key kUserDefinedHenrysConstantValue;
                private Key kUserDefinedHenrysConstantUOM;
                private Key kAdditionalVolume;
                private Key kAdditionalVolumeUOM;
                private Key kLeakRate;
                private Key kLeakRateUOM;
                private Key kRefMTC;
                private Key kRefMTCUOM;
                private Key kRefMW;
                private Key kDepressCondCalc;
                private Key kAdditionalSweep;
                private Key kAdditionalSweepUOM;
                private Key kEmissionNonIdealityFactor;
                private Key kDisplacementBasis;
                private Key kInitialVesselPressure;
                private Key kInitialVesselPressureUOM;
                private Key kFinalVesselPressure;
                private Key kFinalVesselPressureUOM;
                private Key kApproachTemperature;
                private Key kApproachTemperatureUOM;
                private Key kEmissionTemperature;
                private Key kEmissionTemperatureUOM;
                private Key kMassBalanceClosureComponent;
                private Key kMassBalanceClosureAmount;
                private Key kMassBalanceClosureAmountUOM;
                private Key kResidualVaporCompositionComponent;
                private Key kResidualVaporCompositionFraction;
                /// <summary>
                /// Every key built in the constructor, in a fixed order. GetStatusLists adds them
                /// all to the disabled map before enabling any.
                /// </summary>
                private List<Key> EmissionKeyList = null;
                private bool bNeedsInitialization = true;
                /// <summary>
                /// This is set only through SetDataOpeartion, and it stays null until
                /// SetDefaultEmissionControlPathAndModelValues or
                /// GetDefaultEmissionControlPathDefaults has run.
                /// </summary>
                private DataOperation DOP;

                /// <summary>
                /// Builds the per-project state. It stores the project path, takes the project's
                /// DefaultValuesManager and EquipmentManager, finds the inventory-location class
                /// ID, and creates the key set. Any Key not built here stays null and would fail in
                /// SetKeyOperationTypeID.
                /// </summary>
                private EmissionManager(ABPDProjectNamesLocations abpdpnl)
                {
                    projectDatabase = abpdpnl.FullPathProject;
                    defaultValuesManager = DefaultValuesManager.GetDefaultValuesManager(abpdpnl);
                    eqmManager = ApplicationABPD.Project.GetProject(abpdpnl).EquipmentManager;
                    // On a new instance the field is always 0, so the class lookup always runs
                    // here.
                    if (lInventoryLocationClassID == 0)
                    {
                        // Takes the first class whose name matches exactly, and stops there.
                        // Matching is case-sensitive, so a class named differently by case is not
                        // found.
                        foreach (KeyValuePair<Int64, TypeEquipment> kvpEquipmentClass in eqmManager.TypeEquipments)
                        {
                            if (kvpEquipmentClass.Value.EquipmentClassName == "Inventory Location")
                            {
                                lInventoryLocationClassID = kvpEquipmentClass.Key;
                                break;
                            }
                        }
                    }
                    // bNeedsInitialization starts true for every instance, so each constructor
                    // builds its own keys and its own EmissionKeyList.
                    if ((EmissionKeyList == null) || (bNeedsInitialization))
                    {
                        bNeedsInitialization = false;
                        // Holds 34 keys; 31 is only the starting capacity, and the list grows past
                        // it.
                        EmissionKeyList = new List<Key>(31);
                        kUseAspenProperties = new Key();
                        kUseAspenProperties.GroupTypeID = 200026;
                        kUseAspenProperties.DataElementTypeID = 100305;
                        kUseAspenProperties.Type = "string";
                        kAspenPropertiesModel = new Key();
                        kAspenPropertiesModel.GroupTypeID = 200026;
                        kAspenPropertiesModel.DataElementTypeID = 100298;
                        kAspenPropertiesModel.Type = "long";
                        kHenrysComponent = new Key();
                        kHenrysComponent.GroupTypeID = 200026;
                        kHenrysComponent.DataElementTypeID = 100310;
                        kHenrysComponent.Type = "long";
                        kUseHenrysCoefficients = new Key();
                        kUseHenrysCoefficients.GroupTypeID = 200026;
                        kUseHenrysCoefficients.DataElementTypeID = 100307;
                        kUseHenrysCoefficients.Type = "string";
                        kUserDefinedActivityCoefficientComponent = new Key();
                        kUserDefinedActivityCoefficientComponent.GroupTypeID = 200026;
                        kUserDefinedActivityCoefficientComponent.DataElementTypeID = 100311;
                        kUserDefinedActivityCoefficientComponent.Type = "long";
                        kUserDefinedActivityCoefficientValue = new Key();
                        kUserDefinedActivityCoefficientValue.GroupTypeID = 200026;
                        kUserDefinedActivityCoefficientValue.DataElementTypeID = 100308;
                        kUserDefinedActivityCoefficientValue.Type = "double";
                        kUserDefinedHenrysConstantComponent = new Key();
                        kUserDefinedHenrysConstantComponent.GroupTypeID = 200026;
                        kUserDefinedHenrysConstantComponent.DataElementTypeID = 100309;
                        kUserDefinedHenrysConstantComponent.Type = "long";
                        // The unit key and the value key below share DataElementTypeID 100306 and
                        // differ only in Type.
                        kUserDefinedHenrysConstantUOM = new Key();
                        kUserDefinedHenrysConstantUOM.GroupTypeID = 200026;
                        kUserDefinedHenrysConstantUOM.DataElementTypeID = 100306;
                        kUserDefinedHenrysConstantUOM.Type = "uom";
                        kUserDefinedHenrysConstantValue = new Key();
                        kUserDefinedHenrysConstantValue.GroupTypeID = 200026;
                        kUserDefinedHenrysConstantValue.DataElementTypeID = 100306;
                        kUserDefinedHenrysConstantValue.Type = "double";
                        // From here on most inputs come as a value key followed by a unit key with
                        // the same DataElementTypeID.
                        kAdditionalVolume = new Key();
                        kAdditionalVolume.GroupTypeID = 200026;
                        kAdditionalVolume.DataElementTypeID = 100341;
                        kAdditionalVolume.Type = "double";
                        kAdditionalVolumeUOM = new Key();
                        kAdditionalVolumeUOM.GroupTypeID = 200026;
                        kAdditionalVolumeUOM.DataElementTypeID = 100341;
                        kAdditionalVolumeUOM.Type = "uom";
                        kLeakRate = new Key();
                        kLeakRate.GroupTypeID = 200026;
                        kLeakRate.DataElementTypeID = 100103;
                        kLeakRate.Type = "double";
                        kLeakRateUOM = new Key();
                        kLeakRateUOM.GroupTypeID = 200026;
                        kLeakRateUOM.DataElementTypeID = 100103;
                        kLeakRateUOM.Type = "uom";
                        kRefMTC = new Key();
                        kRefMTC.GroupTypeID = 200026;
                        kRefMTC.DataElementTypeID = 100419;
                        kRefMTC.Type = "double";
                        kRefMTCUOM = new Key();
                        kRefMTCUOM.GroupTypeID = 200026;
                        kRefMTCUOM.DataElementTypeID = 100419;
                        kRefMTCUOM.Type = "uom";
                        kRefMW = new Key();
                        kRefMW.GroupTypeID = 200026;
                        kRefMW.DataElementTypeID = 100420;
                        kRefMW.Type = "double";
                        kDepressCondCalc = new Key();
                        kDepressCondCalc.GroupTypeID = 200026;
                        kDepressCondCalc.DataElementTypeID = 100422;
                        kDepressCondCalc.Type = "string";
                        kAdditionalSweep = new Key();
                        kAdditionalSweep.GroupTypeID = 200026;
                        kAdditionalSweep.DataElementTypeID = 100359;
                        kAdditionalSweep.Type = "double";
                        kAdditionalSweepUOM = new Key();
                        kAdditionalSweepUOM.GroupTypeID = 200026;
                        kAdditionalSweepUOM.DataElementTypeID = 100359;
                        kAdditionalSweepUOM.Type = "uom";
                        kEmissionNonIdealityFactor = new Key();
                        kEmissionNonIdealityFactor.GroupTypeID = 200026;
                        kEmissionNonIdealityFactor.DataElementTypeID = 100098;
                        kEmissionNonIdealityFactor.Type = "double";
                        kDisplacementBasis = new Key();
                        kDisplacementBasis.GroupTypeID = 200026;
                        kDisplacementBasis.DataElementTypeID = 100282;
                        kDisplacementBasis.Type = "string";
                        kInitialVesselPressure = new Key();
                        kInitialVesselPressure.GroupTypeID = 200026;
                        kInitialVesselPressure.DataElementTypeID = 100342;
                        kInitialVesselPressure.Type = "double";
                        kInitialVesselPressureUOM = new Key();
                        kInitialVesselPressureUOM.GroupTypeID = 200026;
                        kInitialVesselPressureUOM.DataElementTypeID = 100342;
                        kInitialVesselPressureUOM.Type = "uom";
                        kFinalVesselPressure = new Key();
                        kFinalVesselPressure.GroupTypeID = 200026;
                        kFinalVesselPressure.DataElementTypeID = 100136;
                        kFinalVesselPressure.Type = "double";
                        kFinalVesselPressureUOM = new Key();
                        kFinalVesselPressureUOM.GroupTypeID = 200026;
                        kFinalVesselPressureUOM.DataElementTypeID = 100136;
                        kFinalVesselPressureUOM.Type = "uom";
                        kApproachTemperature = new Key();
                        kApproachTemperature.GroupTypeID = 200026;
                        kApproachTemperature.DataElementTypeID = 100152;
                        kApproachTemperature.Type = "double";
                        kApproachTemperatureUOM = new Key();
                        kApproachTemperatureUOM.GroupTypeID = 200026;
                        kApproachTemperatureUOM.DataElementTypeID = 100152;
                        kApproachTemperatureUOM.Type = "uom";
                        kEmissionTemperature = new Key();
                        kEmissionTemperature.GroupTypeID = 200026;
                        kEmissionTemperature.DataElementTypeID = 100358;
                        kEmissionTemperature.Type = "double";
                        kEmissionTemperatureUOM = new Key();
                        kEmissionTemperatureUOM.GroupTypeID = 200026;
                        kEmissionTemperatureUOM.DataElementTypeID = 100358;
                        kEmissionTemperatureUOM.Type = "uom";
                        kMassBalanceClosureComponent = new Key();
                        kMassBalanceClosureComponent.GroupTypeID = 200026;
                        kMassBalanceClosureComponent.DataElementTypeID = 100041;
                        kMassBalanceClosureComponent.Type = "long";
                        kMassBalanceClosureAmount = new Key();
                        kMassBalanceClosureAmount.GroupTypeID = 200026;
                        kMassBalanceClosureAmount.DataElementTypeID = 100004;
                        kMassBalanceClosureAmount.Type = "double";
                        kMassBalanceClosureAmountUOM = new Key();
                        kMassBalanceClosureAmountUOM.GroupTypeID = 200026;
                        kMassBalanceClosureAmountUOM.DataElementTypeID = 100004;
                        kMassBalanceClosureAmountUOM.Type = "uom";
                        kResidualVaporCompositionComponent = new Key();
                        kResidualVaporCompositionComponent.GroupTypeID = 200026;
                        kResidualVaporCompositionComponent.DataElementTypeID = 100343;
                        kResidualVaporCompositionComponent.Type = "long";
                        kResidualVaporCompositionFraction = new Key();
                        kResidualVaporCompositionFraction.GroupTypeID = 200026;
                        kResidualVaporCompositionFraction.DataElementTypeID = 100344;
                        kResidualVaporCompositionFraction.Type = "double";
                        // GetStatusLists fills its disabled list from this list. A key missing
                        // here cannot be enabled there, because EnableKey would not find it.
                        EmissionKeyList.Add(kUseAspenProperties);
                        EmissionKeyList.Add(kAspenPropertiesModel);
                        EmissionKeyList.Add(kUseHenrysCoefficients);
                        EmissionKeyList.Add(kHenrysComponent);
                        EmissionKeyList.Add(kUserDefinedActivityCoefficientComponent);
                        EmissionKeyList.Add(kUserDefinedActivityCoefficientValue);
                        EmissionKeyList.Add(kUserDefinedHenrysConstantComponent);
                        EmissionKeyList.Add(kUserDefinedHenrysConstantValue);
                        EmissionKeyList.Add(kUserDefinedHenrysConstantUOM);
                        EmissionKeyList.Add(kAdditionalVolume);
                        EmissionKeyList.Add(kAdditionalVolumeUOM);
                        EmissionKeyList.Add(kLeakRate);
                        EmissionKeyList.Add(kLeakRateUOM);
                        EmissionKeyList.Add(kRefMTC);
                        EmissionKeyList.Add(kRefMTCUOM);
                        EmissionKeyList.Add(kRefMW);
                        EmissionKeyList.Add(kDepressCondCalc);
                        EmissionKeyList.Add(kAdditionalSweep);
                        EmissionKeyList.Add(kAdditionalSweepUOM);
                        EmissionKeyList.Add(kEmissionNonIdealityFactor);
                        EmissionKeyList.Add(kDisplacementBasis);
                        EmissionKeyList.Add(kInitialVesselPressure);
                        EmissionKeyList.Add(kInitialVesselPressureUOM);
                        EmissionKeyList.Add(kFinalVesselPressure);
                        EmissionKeyList.Add(kFinalVesselPressureUOM);
                        EmissionKeyList.Add(kApproachTemperature);
                        EmissionKeyList.Add(kApproachTemperatureUOM);
                        EmissionKeyList.Add(kEmissionTemperature);
                        EmissionKeyList.Add(kEmissionTemperatureUOM);
                        EmissionKeyList.Add(kMassBalanceClosureComponent);
                        EmissionKeyList.Add(kMassBalanceClosureAmount);
                        EmissionKeyList.Add(kMassBalanceClosureAmountUOM);
                        EmissionKeyList.Add(kResidualVaporCompositionComponent);
                        EmissionKeyList.Add(kResidualVaporCompositionFraction);
                    }
                }

                /// <summary>
                /// Gets the dictionary of Environmental Manager object instances.
                /// </summary>
                /// <param name="abpdpnl"></param>
                public static EmissionManager GetEmissionManager(ABPDProjectNamesLocations abpdpnl)
                {
                    // On a cache hit the EquipmentManager is fetched again, so the instance sees
                    // the project's current equipment. The key set and the inventory-location
                    // class ID are not rebuilt.
                    EmissionManager localEmission = null;
                    // See if the Environmental Manager instance already exists
                    if (sdEmissionManager.ContainsKey(abpdpnl.FullPathProject))
                    {
                        localEmission = sdEmissionManager[abpdpnl.FullPathProject];
                        localEmission.eqmManager = ApplicationABPD.Project.GetProject(abpdpnl).EquipmentManager;
                    }
                    else
                    {
                        // Create a new instance of the object and add it to our dictionary.
                        localEmission = new EmissionManager(abpdpnl);
                        // Add throws if the path is already present, but the ContainsKey branch
                        // above keeps that from happening within a single call.
                        sdEmissionManager.Add(abpdpnl.FullPathProject, localEmission);
                    }

                    return localEmission;
                }

                /// <summary>
                /// Drops this instance's project from the cache and clears its managers. The next
                /// GetEmissionManager call for that path builds a fresh instance, while this object
                /// keeps its keys and cached lists.
                /// </summary>
                public void RemoveEmissionManager()
                {
                    if (sdEmissionManager.ContainsKey(projectDatabase))
                    {
                        EmissionManager localEmission = sdEmissionManager[projectDatabase];

                        // The entry is removed before the references are cleared. Any caller that
                        // still holds the instance then has no managers, and calls that use
                        // eqmManager or defaultValuesManager would throw.
                        sdEmissionManager.Remove(projectDatabase);
                        localEmission.projectDatabase.Remove(0);
                        localEmission.defaultValuesManager = null;
                        localEmission.eqmManager = null;
                    }
                }

                /// <summary>
                /// Picks the candidate equipment-ID data elements of the operation: the element
                /// type must be in lDataElemID, the group must not be in lGroupID, and the
                /// GroupIndex must not be 300086. It returns fresh Key copies rather than the
                /// elements, and the list is empty when nothing matches.
                /// </summary>
                private List<Key> GetEmissionSourceEquipment(DataOperation dop)
                {
                    List<Key> kLocalKeyList = new List<Key>();
                    Dictionary<UInt64, DataElement> dictEmissionSrcLocal = dop.DataElements;
                    List<Int32> lGroupID = new List<int>();

                    // Groups whose equipment elements are excluded from the emission sources.
                    lGroupID.Add(200012);
                    lGroupID.Add(200026);
                    lGroupID.Add(200081);
                    lGroupID.Add(200097);
                    lGroupID.Add(200117);
                    lGroupID.Add(200145);

                    List<Int32> lDataElemID = new List<int>();

                    // Element types that hold equipment IDs and are eligible as sources.
                    lDataElemID.Add(100005);
                    lDataElemID.Add(100016);
                    lDataElemID.Add(100019);
                    lDataElemID.Add(100069);
                    lDataElemID.Add(100083);
                    lDataElemID.Add(100094);
                    lDataElemID.Add(100097);
                    lDataElemID.Add(100134);
                    lDataElemID.Add(100278);
                    lDataElemID.Add(100279);
                    lDataElemID.Add(100326);
                    lDataElemID.Add(100345);
                    lDataElemID.Add(100408);
                    lDataElemID.Add(100954);
                    lDataElemID.Add(100955);
                    lDataElemID.Add(100956);
                    lDataElemID.Add(100957);
                    lDataElemID.Add(100979);
                    lDataElemID.Add(100980);
                    lDataElemID.Add(100885); //User Defined Equipment ID1

                    foreach (DataElement deIter in dictEmissionSrcLocal.Values)
                    {
                        // All three tests must hold. For example, element type 100019 in group
                        // 200117 is rejected because that group is excluded, even though the type
                        // is listed.
                        if (!lGroupID.Contains(deIter.Key.GroupTypeID) && lDataElemID.Contains(deIter.Key.DataElementTypeID) && deIter.Key.GroupIndex != 300086)
                        {
                            // Rebuilt from EncodedKey so the returned keys are separate objects
                            // from the data elements' own keys.
                            kLocalKeyList.Add(new Key(deIter.Key.EncodedKey));
                        }
                    }

                    return kLocalKeyList;
                }

                /// <summary>
                /// Returns each candidate data element that has at least one row naming eligible
                /// equipment. It walks every row on every page for paged elements, or every row up
                /// to Count otherwise. The element object is returned once, not per row, and its
                /// RowIndex is left at the last row visited.
                /// </summary>
                public List<DataElement> GetEmissionSourceDataElements(DataOperation dop)
                {
                    List<Key> kLocalKeyList = null;
                    kLocalKeyList = GetEmissionSourceEquipment(dop);
                    List<DataElement> lLocalDataElemList = new List<DataElement>();
                    if (kLocalKeyList == null)
                    {
                        return lLocalDataElemList;
                    }
                    foreach (Key kKeyIter in kLocalKeyList)
                    {
                        // The key came from this same dop's DataElements, so the lookup finds it.
                        DataElement deIter = dop.DataElements[kKeyIter.EncodedKey];
                        int _OldPageIndex = 0;
                        // Paged elements are walked page by page with PageSize rows each, and the
                        // caller's page is restored afterwards.
                        if (deIter.IsPaged)
                        {
                            _OldPageIndex = deIter.PageManager.PageIndex;
                            // PageSize is read on every pass, so the walk covers PageCount ×
                            // PageSize rows. For example, 3 pages of 10 rows make 30 rows.
                            for (int iPage = 0; iPage < deIter.PageManager.PageCount; iPage++)
                            {
                                deIter.PageManager.PageIndex = iPage;
                                for (int iDataElement = 0; iDataElement < deIter.PageManager.PageSize; iDataElement++)
                                {
                                    deIter.RowIndex = iDataElement;
                                    if (deIter.HasData)
                                    {
                                        // The checks return bool?, and "== false" is true only for
                                        // false. A null value, or an ID that isn't in
                                        // eqmManager.Equipment, returns null, so that row is
                                        // skipped as well.
                                        if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                        {
                                            if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                            {
                                                // Stops the same element from being added again when
                                                // several of its rows qualify.
                                                if (!lLocalDataElemList.Contains(deIter))
                                                {
                                                    lLocalDataElemList.Add(deIter);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Puts back the page that was shown before the walk, so the caller's
                            // paging state stays as it was.
                            deIter.PageManager.PageIndex = _OldPageIndex;
                        }
                        else
                        {
                            // Unpaged elements are walked from row 0 to Count - 1 with the same
                            // filters as the paged branch.
                            for (int iDataElement = 0; iDataElement < deIter.Count; iDataElement++)
                            {
                                deIter.RowIndex = iDataElement;

                                if (deIter.HasData)
                                {
                                    if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                    {
                                        if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                        {
                                            if (!lLocalDataElemList.Contains(deIter))
                                            {
                                                lLocalDataElemList.Add(deIter);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return lLocalDataElemList;
                }

                /// <summary>
                /// Builds equipment ID → data element Name for every qualifying row of every
                /// candidate element, read through DOP rather than through a parameter. DOP must
                /// already be set by SetDataOpeartion, and the walk changes the elements' RowIndex
                /// and, for paged elements, briefly their page index.
                /// </summary>
                public Dictionary<long?, string> GetEmissionSources()
                {
                    List<Key> kLocalKeyList = null;
                    // DOP is null until SetDefaultEmissionControlPathAndModelValues or
                    // GetDefaultEmissionControlPathDefaults has run, and it then refers to the
                    // operation from the last such call.
                    kLocalKeyList = GetEmissionSourceEquipment(DOP);
                    Dictionary<long?, string> dictEmLocal = new Dictionary<long?, string>();
                    if (kLocalKeyList == null)
                    {
                        return dictEmLocal;
                    }
                    foreach (Key kKeyIter in kLocalKeyList)
                    {
                        DataElement deIter = DOP.DataElements[kKeyIter.EncodedKey];
                        int _OldPageIndex = 0;
                        if (deIter.IsPaged)
                        {
                            _OldPageIndex = deIter.PageManager.PageIndex;
                            for (int iPage = 0; iPage < deIter.PageManager.PageCount; iPage++)
                            {
                                deIter.PageManager.PageIndex = iPage;
                                for (int iDataElement = 0; iDataElement < deIter.PageManager.PageSize; iDataElement++)
                                {
                                    deIter.RowIndex = iDataElement;
                                    if (deIter.HasData)
                                    {
                                        if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                        {
                                            if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                            {
                                                // Every key here is non-null, because rows whose
                                                // value is null fail the inventory-location check
                                                // first. That is why callers can use Key.Value. The
                                                // first row that names an ID wins, so an ID found in
                                                // two elements keeps the first element's Name.
                                                if (!dictEmLocal.ContainsKey(deIter.GetValueLong()))
                                                {
                                                    dictEmLocal.Add(deIter.GetValueLong(), deIter.Name);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Restores the page index that was shown before the walk, as
                            // GetEmissionSourceDataElements does.
                            deIter.PageManager.PageIndex = _OldPageIndex;
                        }
                        else
                        {
                            for (int iDataElement = 0; iDataElement < deIter.Count; iDataElement++)
                            {
                                deIter.RowIndex = iDataElement;
                                if (deIter.HasData)
                                {
                                    if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                    {

                                        if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                        {
                                            if (!dictEmLocal.ContainsKey(deIter.GetValueLong()))
                                            {
                                                dictEmLocal.Add(deIter.GetValueLong(), deIter.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return dictEmLocal;
                }

                /// <summary>
                /// Three-way result: null when the row has no long value or the ID isn't a known
                /// equipment, true when the equipment's class ID matches lInventoryLocationClassID,
                /// and false otherwise.
                /// </summary>
                private bool? IsEquipmentOfTypeInventoryLocation(DataElement tempDataElement)
                {
                    if (tempDataElement.GetValueLong() == null)
                    {
                        return null;
                    }

                    // GetValueLong is called again for each test; the row doesn't move in between,
                    // so all calls read the same row.
                    if (!eqmManager.Equipment.ContainsKey(tempDataElement.GetValueLong().Value))
                    {
                        return null;
                    }
                    if (eqmManager.Equipment[tempDataElement.GetValueLong().Value].EquipmentClassID == lInventoryLocationClassID)
                    {
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Same three-way contract as the inventory check, with true when the equipment's
                /// class has ProcessType Continuous.
                /// </summary>
                private bool? IsEquipmentOfProcessTypeContinuous(DataElement tempDataElement)
                {
                    if (tempDataElement.GetValueLong() == null)
                    {
                        return null;
                    }

                    if (!eqmManager.Equipment.ContainsKey(tempDataElement.GetValueLong().Value))
                    {
                        return null;
                    }
                    // This reads EquipmentClass from the equipment record, while the inventory
                    // check compares EquipmentClassID.
                    if (eqmManager.Equipment[tempDataElement.GetValueLong().Value].EquipmentClass.ProcessType == TypeEquipmentProcess.Continuous)
                    {
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Reloads sdEmissionControlPathList from the given project's database. It has to
                /// run before anything reads the control-path map, and each call replaces the
                /// earlier map.
                /// </summary>
                private void getDefaultEmissionControlPath(ABPDProjectNamesLocations abpdpnl)
                {

                    // The data manager is re-pointed on every call, so it always reads from the
                    // project that was passed in.
                    dataManager.SetProjectDatabase(abpdpnl.FullPathProject);
                    sdEmissionControlPathList = dataManager.GetDefaultEmissionControlPaths();

                }

                /// <summary>
                /// Writes the operation ID into every emission key so that data-element lookups by
                /// those keys target this operation.
                /// </summary>
                private void SetKeyOperationTypeID(int OperationTypeID)
                {
                    // The check reads only the first key. This works because every key is set
                    // together below, so they always carry the same value; a new key added to the
                    // class must also be set here.
                    if (kUseAspenProperties.OperationTypeID == OperationTypeID)
                    {
                        return;
                    }
                    #region Set OperationTypeID for EmissionModel
                    kUseAspenProperties.OperationTypeID = OperationTypeID;
                    kAspenPropertiesModel.OperationTypeID = OperationTypeID;
                    kUseHenrysCoefficients.OperationTypeID = OperationTypeID;
                    kHenrysComponent.OperationTypeID = OperationTypeID;
                    kUserDefinedActivityCoefficientComponent.OperationTypeID = OperationTypeID;
                    kUserDefinedActivityCoefficientValue.OperationTypeID = OperationTypeID;
                    kUserDefinedHenrysConstantComponent.OperationTypeID = OperationTypeID;
                    kUserDefinedHenrysConstantValue.OperationTypeID = OperationTypeID;
                    kUserDefinedHenrysConstantUOM.OperationTypeID = OperationTypeID;
                    kAdditionalVolume.OperationTypeID = OperationTypeID;
                    kAdditionalVolumeUOM.OperationTypeID = OperationTypeID;
                    kLeakRate.OperationTypeID = OperationTypeID;
                    kLeakRateUOM.OperationTypeID = OperationTypeID;
                    kRefMTC.OperationTypeID = OperationTypeID;
                    kRefMTCUOM.OperationTypeID = OperationTypeID;
                    kRefMW.OperationTypeID = OperationTypeID;
                    kDepressCondCalc.OperationTypeID = OperationTypeID;
                    kAdditionalSweep.OperationTypeID = OperationTypeID;
                    kAdditionalSweepUOM.OperationTypeID = OperationTypeID;
                    kEmissionNonIdealityFactor.OperationTypeID = OperationTypeID;
                    kDisplacementBasis.OperationTypeID = OperationTypeID;
                    kInitialVesselPressure.OperationTypeID = OperationTypeID;
                    kInitialVesselPressureUOM.OperationTypeID = OperationTypeID;
                    kFinalVesselPressure.OperationTypeID = OperationTypeID;
                    kFinalVesselPressureUOM.OperationTypeID = OperationTypeID;
                    kApproachTemperature.OperationTypeID = OperationTypeID;
                    kApproachTemperatureUOM.OperationTypeID = OperationTypeID;
                    kEmissionTemperature.OperationTypeID = OperationTypeID;
                    kEmissionTemperatureUOM.OperationTypeID = OperationTypeID;
                    kMassBalanceClosureComponent.OperationTypeID = OperationTypeID;
                    kMassBalanceClosureAmount.OperationTypeID = OperationTypeID;
                    kMassBalanceClosureAmountUOM.OperationTypeID = OperationTypeID;
                    kResidualVaporCompositionComponent.OperationTypeID = OperationTypeID;
                    kResidualVaporCompositionFraction.OperationTypeID = OperationTypeID;
                    #endregion  Set OperationTypeID for EmissionModel
                }

                /// <summary>
                /// Sets DOP, then adds default control-path rows and then default model pages. It
                /// returns false as soon as either step returns false.
                /// </summary>
                public bool SetDefaultEmissionControlPathAndModelValues(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
                {
                    // This has to come first: SetDefaultEmissionControlPathValues reads the
                    // sources through GetEmissionSources, and that method uses DOP.
                    SetDataOpeartion(dop);
                    // Getting the Default Control Path and Displaying them

                    if (SetDefaultEmissionControlPathValues(dop, abpdpnl) == false)
                    {
                        // The model step is skipped when the control-path step fails.
                        return false;
                    }

                    // Reached only after the control paths are in place.
                    if (SetDefaultEmissionModelValues(dop, abpdpnl) == false)
                    {
                        return false;
                    }

                    return true;
                }

                private void SetDataOpeartion(DataOperation dop)
                {
                    DOP = dop;
                }

                /// <summary>
                /// Adds default model pages for each eligible source row, unless the calculation
                /// element is set to "No Calculation" or model pages already exist. It always
                /// returns true.
                /// </summary>
                public bool SetDefaultEmissionModelValues(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
                {
                    // The group set in this constructor is replaced by 200026 before the key is
                    // used, so only the later group matters for the lookup.
                    Key kForSearch = new Key(3, dop.OperationID, 0, 200117, 100301);
                    int _oldPageIndex = 0;

                    List<DataElement> dataElemList = null;

                    dataElemList = GetEmissionSourceDataElements(dop);
                    kForSearch.GroupTypeID = 200026;
                    // Proceeds when the element has no data, or when its Value is anything other
                    // than the exact text "No Calculation".
                    if (!dop.DataElements[kForSearch.EncodedKey].HasData || (dop.DataElements[kForSearch.EncodedKey].Value != "No Calculation"))
                    {
                        Key kNewKey = new Key(2, dop.OperationID, 0, 200026, 100094);
                        // Defaults are written only when the model element has no pages yet. A
                        // second call after pages exist therefore adds nothing, instead of
                        // appending duplicate models.
                        if (dop.DataElements[kNewKey.EncodedKey].PageManager.PageCount < 1)
                        {
                            foreach (DataElement deIter in dataElemList)
                            {
                                if (deIter.IsPaged)
                                {
                                    _oldPageIndex = deIter.PageManager.PageIndex;
                                    for (int iPage = 0; iPage < deIter.PageManager.PageCount; iPage++)
                                    {
                                        deIter.PageManager.PageIndex = iPage;
                                        for (int iDataElement = 0; iDataElement < deIter.PageManager.PageSize; iDataElement++)
                                        {
                                            deIter.RowIndex = iDataElement;
                                            if (deIter.HasData)
                                            {
                                                if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                                {
                                                    if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                                    {

                                                        // Each row fetches its own default model list into
                                                        // the shared field, and the next call reads from
                                                        // that field. These two lines must stay together so
                                                        // that loadDefaultEmissionModelInDop sees this row's
                                                        // models.
                                                        lDefaultAirEmissionModels = defaultValuesManager.GetDefaultEmissionModelsForEquipment(abpdpnl, dop, deIter.Key);
                                                        Int64? lEqmid = deIter.GetValueLong();
                                                        if (lEqmid != null)
                                                        {

                                                            // Adds one model page per default model for this
                                                            // equipment ID. The same ID appearing in two rows
                                                            // gets pages twice.
                                                            loadDefaultEmissionModelInDop(abpdpnl, dop, lEqmid.Value);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Restores the source element's page; the model element's page
                                    // index is left where loadDefaultEmissionModelInDop set it.
                                    deIter.PageManager.PageIndex = _oldPageIndex;
                                }
                                else
                                {
                                    for (int iDataElement = 0; iDataElement < deIter.Count; iDataElement++)
                                    {
                                        deIter.RowIndex = iDataElement;

                                        if (deIter.HasData)
                                        {
                                            if (IsEquipmentOfTypeInventoryLocation(deIter) == false)
                                            {
                                                if (IsEquipmentOfProcessTypeContinuous(deIter) == false)
                                                {
                                                    lDefaultAirEmissionModels = defaultValuesManager.GetDefaultEmissionModelsForEquipment(abpdpnl, dop, deIter.Key);
                                                    Int64? lEqmid = deIter.GetValueLong();
                                                    if (lEqmid != null)
                                                    {
                                                        loadDefaultEmissionModelInDop(abpdpnl, dop, lEqmid.Value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }

                /// <summary>
                /// Adds a default control-path row for every emission source that isn't already
                /// listed in group 200117. It always returns true, even when sources have no
                /// default.
                /// </summary>
                public bool SetDefaultEmissionControlPathValues(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
                {
                    // The sources come from DOP, not from dop, so DOP must already refer to this
                    // same operation.
                    Dictionary<long?, string> dictEmLocal = GetEmissionSources();

                    // Loads the control-path map before loadDefaultEmissionControlPathInDop reads
                    // it.
                    getDefaultEmissionControlPath(abpdpnl);

                    // See what exisiting data rows we have on the ControlPaths page.  Exclude any that were edited.
                    List<Int64?> eqmIDlist = new List<Nullable<Int64>>();
                    // Collects the equipment IDs already present on the control-path page, so that
                    // sources already listed there are left alone.
                    foreach (DataElement de in dop.GetDataElementsByGroup(200117, 0, true, true))
                    {
                        if (de.TypeDataElement.DataElementID == 100019)
                        {
                            eqmIDlist.Add(de.GetValueLong());
                        }
                    }

                    // Loop for every emission source being exported.  Add the necessary default data
                    // it if it doesn't already exist
                    foreach (KeyValuePair<Int64?, string> kvpEmissionSources in dictEmLocal)
                    {
                        // A source with no entry in the default map is skipped inside
                        // loadDefaultEmissionControlPathInDop, which returns false for it.
                        if (!eqmIDlist.Contains(kvpEmissionSources.Key))
                        {
                            loadDefaultEmissionControlPathInDop(dop, kvpEmissionSources.Key.Value);
                        }
                    }

                    return true;
                }

                /// <summary>
                /// Returns one array per emission source: the first slot holds the equipment ID,
                /// and a second slot holds its default control-path value when that value is
                /// non-zero. For example, sources 5 and 7 with the map {5→12} give [[5,12],[7]].
                /// </summary>
                public Int64[][] GetDefaultEmissionControlPathDefaults(DataOperation dop, ABPDProjectNamesLocations abpdpnl)
                {
                    // Stores dop as DOP so that GetEmissionSources below reads this operation.
                    SetDataOpeartion(dop);
                    Dictionary<long?, string> dictEmLocal = GetEmissionSources();
                    Int64[][] l64hardLocal = null;

                    Dictionary<Int64, Int64> sdsdHardIDsLocal = new Dictionary<Int64, Int64>();

                    #region Loading DynamicList Manager

                    // Loads the emissions-equipment dynamic list for this operation's step;
                    // loadDefaultEmissionControlPathInDop later reads display names from the same
                    // list name.
                    DynamicListManager dlmLocal = DynamicListManager.GetDynamicListManagerSingleton(dop.ABPDProjectNamesLocations, dop.StepID);

                    dlmLocal.GetEmissionsEquipmentList("EquipmentID:EmissionsEquipmentSources", dop);
                    #endregion


                    // Loads the map before it is consulted below.
                    getDefaultEmissionControlPath(abpdpnl);

                    // Keys of dictEmLocal are unique and non-null, so each source gets exactly one
                    // entry.
                    foreach (KeyValuePair<Int64?, string> kvpEmissionSources in dictEmLocal)
                    {
                        if (!sdsdHardIDsLocal.ContainsKey(kvpEmissionSources.Key.Value))
                        {
                            if (sdEmissionControlPathList.ContainsKey(kvpEmissionSources.Key.Value))
                            {
                                sdsdHardIDsLocal.Add(kvpEmissionSources.Key.Value, sdEmissionControlPathList[kvpEmissionSources.Key.Value]);
                            }
                            else
                            {
                                // A source with no default is stored with 0, which is what the
                                // loop below treats as "no path".
                                sdsdHardIDsLocal.Add(kvpEmissionSources.Key.Value, 0);
                            }
                        }
                    }

                    // The outer array has one slot per source; the inner arrays have length 1 or
                    // 2.
                    l64hardLocal = new Int64[sdsdHardIDsLocal.Count][];

                    for (int i = 0; i < sdsdHardIDsLocal.Count; i++)
                    {
                        // A stored path value of 0 is treated the same as a missing one and gives
                        // a one-slot row.
                        if (sdsdHardIDsLocal.ElementAt(i).Value != 0)
                        {
                            l64hardLocal[i] = new Int64[2];
                            l64hardLocal[i][0] = sdsdHardIDsLocal.ElementAt(i).Key;
                            l64hardLocal[i][1] = sdsdHardIDsLocal.ElementAt(i).Value;
                        }
                        else
                        {
                            l64hardLocal[i] = new Int64[1];
                            l64hardLocal[i][0] = sdsdHardIDsLocal.ElementAt(i).Key;
                        }
                    }

                    // The rows follow the order of sdsdHardIDsLocal and are not sorted by
                    // equipment ID.
                    return l64hardLocal;
                }

                /// <summary>
                /// Appends one row to the control-path page giving this equipment ID and its
                /// default control path. It returns false when there is no default, and true when
                /// the row was added or already existed. sdEmissionControlPathList must be loaded
                /// first.
                /// </summary>
                public bool loadDefaultEmissionControlPathInDop(DataOperation dop, Int64 equipID)
                {
                    // Reading the map needs getDefaultEmissionControlPath to have run; otherwise
                    // it is null.
                    if (!sdEmissionControlPathList.ContainsKey(equipID))
                    {
                        return false;
                    }

                    Key kEquipListKey = new Key(2, dop.OperationID, 0, 200117, 100019);
                    Key kContProfKey = new Key(2, dop.OperationID, 0, 200117, 100299);
                    DataElement deEquipList = dop.DataElements[kEquipListKey.EncodedKey];
                    DataElement deContProf = dop.DataElements[kContProfKey.EncodedKey];

                    // The count is taken before any row is added, so it also becomes the index of
                    // the new row. For example, 3 rows give the new row index 3.
                    int IndexExist = deEquipList.Count;
                    for (int index = 0; index < IndexExist; index++)
                    {
                        deEquipList.RowIndex = index;
                        // Compares text, so equipment 42 matches only a row whose Value is exactly
                        // "42".
                        if (deEquipList.Value == equipID.ToString())
                        {
                            return true;
                        }
                    }

                    // For a paged element no row is added. The value is then written at index
                    // Count, with no Add call.
                    if (!deEquipList.IsPaged)    // We can't use Add() if it's paged
                    {
                        deEquipList.Add();
                    }

                    // Both columns are moved to the same index, so the equipment and its control
                    // path line up in one row.
                    deEquipList.RowIndex = IndexExist;
                    deContProf.RowIndex = IndexExist;

                    deEquipList.SetValue(equipID);
                    // The display name is looked up in the same list that
                    // GetDefaultEmissionControlPathDefaults loads.
                    string sEquipName = DynamicListManager.GetDynamicListManagerSingleton(dop.ABPDProjectNamesLocations, dop.StepID).GetDisplayNameColumn("EquipmentID:EmissionsEquipmentSources", equipID.ToString());
                    deEquipList.SelectedListItem = sEquipName;
                    deEquipList.IsDefaultValue = true;

                    // The path is taken from the default map, and the flag marks the row as a
                    // default, not a user entry.
                    deContProf.SetValue(sdEmissionControlPathList[equipID]);
                    deContProf.IsDefaultValue = true;

                    return true;
                }

                /// <summary>
                /// Appends one page and one row per model in lDefaultAirEmissionModels, writes the
                /// equipment ID and the model ID there, and lets the operations data manager
                /// initialise the managed elements of the new page. It returns true, and adds
                /// nothing when the model list is empty.
                /// </summary>
                public bool loadDefaultEmissionModelInDop(ABPDProjectNamesLocations abpdpnl, DataOperation dop, Int64 equipID)
                {
                    Key kEquipList = new Key(2, dop.OperationID, 0, 200026, 100094);
                    Key kModelID = new Key(2, dop.OperationID, 0, 200026, 100107);
                    DataElement deEquipList = dop.DataElements[kEquipList.EncodedKey];
                    DataElement deModelID = dop.DataElements[kModelID.EncodedKey];

                    // Reads the list that SetDefaultEmissionModelValues stored for the current
                    // source row, so it needs that method, or some other caller, to have set it.
                    foreach (Int32 iter in lDefaultAirEmissionModels)
                    {
                        int IndexExist = deEquipList.Count;
                        deEquipList.PageAppend();
                        // The row is added after PageAppend; the model column gets it from the same
                        // Add, and RowIndex is set to the old count, so both write into the new row.
                        deEquipList.Add();
                        deEquipList.RowIndex = IndexExist;
                        deEquipList.SetValue(equipID);
                        deModelID.RowIndex = IndexExist;
                        deModelID.SetValue(iter);
                        deEquipList.IsDefaultValue = true;
                        deModelID.IsDefaultValue = true;
                        // Moves to the new page, numbered the same as the new row, before
                        // initialisation, so that the managed elements are set up for that page.
                        deEquipList.PageManager.PageIndex = IndexExist;
                        // Runs once per model, so each appended page is initialised separately.
                        OperationsDataManager.GetOperationsDataManagerSingleton().InitiallizeManagedDataElements(deEquipList, dop, defaultValuesManager, abpdpnl);
                    }

                    return true;
                }

                /// <summary>
                /// Copies the non-ideal inputs that are user-entered or loaded from the current
                /// page of the operation into pageData. Values that are only defaults are left out.
                /// The keys must already carry this operation's ID.
                /// </summary>
                private void FillNonIdealParameters(DataOperation dop, NonIdealParameters pageData)
                {
                    DataElement deLocal = dop.DataElements[this.kUseAspenProperties.EncodedKey];
                    // The same gate is applied to every value: only IsUserValue or IsLoadedValue
                    // rows are copied, so unset fields of pageData keep their initial values.
                    if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                    {
                        pageData.UseAspenPropertiesModel = deLocal.Value;
                    }

                    deLocal = dop.DataElements[this.kAspenPropertiesModel.EncodedKey];
                    if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                    {
                        pageData.ModelID = deLocal.GetValueLong();
                    }

                    deLocal = dop.DataElements[this.kUseHenrysCoefficients.EncodedKey];
                    if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                    {
                        pageData.UseHenrysConstants = deLocal.Value;
                    }

                    deLocal = dop.DataElements[this.kHenrysComponent.EncodedKey];
                    List<Int64?> lMaterials = new List<Int64?>();
                    // Visits rows 0 to PageSize - 1 of the current page and keeps only qualifying
                    // rows, so the material list can be shorter than the page.
                    for (int i = 0; i < deLocal.PageManager.PageSize; i++)
                    {
                        deLocal.RowIndex = i;
                        if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                        {
                            lMaterials.Add(deLocal.GetValueLong());
                        }
                    }
                    pageData.HenrysConstantMaterials = lMaterials;

                    deLocal = dop.DataElements[this.kUserDefinedActivityCoefficientComponent.EncodedKey];
                    DataElement deDataElement = dop.DataElements[this.kUserDefinedActivityCoefficientValue.EncodedKey];
                    Dictionary<Int64?, double?> tempDictionary = new Dictionary<Int64?, double?>();
                    // Each row's component and its coefficient are read at the same index. Only
                    // the component's flags decide whether the row is taken.
                    for (int i = 0; i < deLocal.PageManager.PageSize; i++)
                    {
                        deLocal.RowIndex = i;
                        deDataElement.RowIndex = i;
                        if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                        {
                            // Dictionary.Add throws when the same material appears on two
                            // qualifying rows, and also when the material value is null.
                            tempDictionary.Add(deLocal.GetValueLong(), deDataElement.GetValueDouble());
                        }
                    }
                    pageData.UserDefinedActivityCoefficients = tempDictionary;

                    deLocal = dop.DataElements[this.kUserDefinedHenrysConstantComponent.EncodedKey];
                    deDataElement = dop.DataElements[this.kUserDefinedHenrysConstantValue.EncodedKey];
                    DataElement deUOM = dop.DataElements[this.kUserDefinedHenrysConstantUOM.EncodedKey];
                    // The component, value and unit columns share one row index, so each constant
                    // keeps its own unit.
                    for (int i = 0; i < deLocal.PageManager.PageSize; i++)
                    {
                        deLocal.RowIndex = i;
                        deDataElement.RowIndex = i;
                        deUOM.RowIndex = i;
                        // The value and unit are copied even if only the component was entered, as
                        // long as the component row qualifies.
                        if (deLocal.IsUserValue || deLocal.IsLoadedValue)
                        {
                            UserDefinedHenrysConstant temp = new UserDefinedHenrysConstant();
                            temp.MaterialID = deLocal.GetValueLong();
                            temp.Value = deDataElement.GetValueDouble();
                            temp.UOM = deUOM.Value;
                            pageData.UserDefinedHenrysConstants.Add(temp);
                        }
                    }
                }

                /// <summary>
                /// Writes pageData onto every page of the model element except the one that is
                /// currently shown, but only for pages whose model ID is not below 29. It then
                /// restores the shown page.
                /// </summary>
                private void SetNonIdealValues(DataOperation dop, NonIdealParameters pageData)
                {
                    int tempDefaultPageIndex = 0;
                    int tempPageCount = 0;
                    Key kModelID = new Key(2, dop.OperationID, 0, 200026, 100107);
                    DataElement deModelID = dop.DataElements[kModelID.EncodedKey];
                    DynamicListManager dlmLocal = DynamicListManager.GetDynamicListManagerSingleton(dop.ABPDProjectNamesLocations, dop.StepID);

                    // The page that was shown at the start is the source page, and it is skipped
                    // so the data is not written back onto itself.
                    tempDefaultPageIndex = deModelID.PageManager.PageIndex;
                    tempPageCount = deModelID.PageManager.PageCount;
                    for (int i = 0; i < tempPageCount; i++)
                    {
                        // For example, with 4 pages and page 1 shown, pages 0, 2 and 3 are
                        // checked.
                        if (i != tempDefaultPageIndex)
                        {
                            deModelID.PageManager.PageIndex = i;
                            // Lifted comparison: a null model ID makes "< 29" false, so null pages
                            // are written too, while model 16 is skipped and model 30 is written.
                            // This matches the ">= 29" test that enables the non-ideal group in
                            // GetStatusLists.
                            if (!(deModelID.GetValueLong() < 29))
                            {
                                DataElement deLocal = dop.DataElements[this.kUseAspenProperties.EncodedKey];
                                // An empty text value is not written, so the page keeps its own
                                // entry.
                                if (pageData.UseAspenPropertiesModel != "")
                                {
                                    deLocal.Value = pageData.UseAspenPropertiesModel;
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;
                                }

                                deLocal = dop.DataElements[this.kAspenPropertiesModel.EncodedKey];
                                // A model ID of 0 is treated as "not set" and is not written.
                                if (pageData.ModelID != 0)
                                {
                                    deLocal.SetValue(pageData.ModelID.Value);
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;
                                }

                                deLocal = dop.DataElements[this.kUseHenrysCoefficients.EncodedKey];
                                if (pageData.UseHenrysConstants != "")
                                {
                                    deLocal.Value = pageData.UseHenrysConstants;
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;
                                }

                                deLocal = dop.DataElements[this.kHenrysComponent.EncodedKey];
                                // Writes materials from row 0 upward; rows past the copied count
                                // keep whatever the target page already had.
                                for (int j = 0; j < pageData.HenrysConstantMaterials.Count; j++)
                                {
                                    deLocal.RowIndex = j;
                                    deLocal.SetValue(pageData.HenrysConstantMaterials[j].Value);
                                    // The list item is set from the material's display name so the
                                    // selection matches the written ID.
                                    deLocal.SelectedListItem = dlmLocal.GetDisplayNameColumn("MaterialID:PureComponent", deLocal.Value.ToString());
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;
                                }

                                deLocal = dop.DataElements[this.kUserDefinedActivityCoefficientComponent.EncodedKey];
                                DataElement deDataElement = dop.DataElements[this.kUserDefinedActivityCoefficientValue.EncodedKey];
                                // The dictionary is written in its own enumeration order, one pair
                                // per row.
                                for (int j = 0; j < pageData.UserDefinedActivityCoefficients.Count; j++)
                                {
                                    deLocal.RowIndex = j;
                                    deDataElement.RowIndex = j;

                                    deLocal.SetValue(pageData.UserDefinedActivityCoefficients.ElementAt(j).Key.Value);
                                    deLocal.SelectedListItem = dlmLocal.GetDisplayNameColumn("MaterialID:PureComponent", deLocal.Value.ToString());
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;

                                    deDataElement.SetValue(pageData.UserDefinedActivityCoefficients.ElementAt(j).Value.Value);
                                    deDataElement.IsUserValue = true;
                                    deDataElement.IsLoadedValue = false;
                                    deDataElement.IsDefaultValue = false;
                                }

                                deLocal = dop.DataElements[this.kUserDefinedHenrysConstantComponent.EncodedKey];
                                deDataElement = dop.DataElements[this.kUserDefinedHenrysConstantValue.EncodedKey];
                                DataElement deUOM = dop.DataElements[this.kUserDefinedHenrysConstantUOM.EncodedKey];
                                for (int j = 0; j < pageData.UserDefinedHenrysConstants.Count; j++)
                                {
                                    deLocal.RowIndex = j;
                                    deDataElement.RowIndex = j;
                                    deUOM.RowIndex = j;

                                    deLocal.SetValue(pageData.UserDefinedHenrysConstants[j].MaterialID.Value);
                                    deLocal.SelectedListItem = dlmLocal.GetDisplayNameColumn("MaterialID:PureComponent", deLocal.Value.ToString());
                                    deLocal.IsUserValue = true;
                                    deLocal.IsLoadedValue = false;
                                    deLocal.IsDefaultValue = false;

                                    deDataElement.SetValue(pageData.UserDefinedHenrysConstants[j].Value.Value);
                                    deUOM.Value = pageData.UserDefinedHenrysConstants[j].UOM;
                                    deDataElement.IsUserValue = true;
                                    deDataElement.IsLoadedValue = false;
                                    deDataElement.IsDefaultValue = false;

                                    deUOM.IsUserValue = true;
                                    deUOM.IsLoadedValue = false;
                                    deUOM.IsDefaultValue = false;
                                }
                            }
                        }
                    }

                    // Puts back the page that was shown when the method started.
                    deModelID.PageManager.PageIndex = tempDefaultPageIndex;
                }

                /// <summary>
                /// Copies the non-ideal inputs from the page shown now to the other non-ideal model
                /// pages of the operation. It always returns true.
                /// </summary>
                public bool CopyNonIdealParamtersInDop(DataOperation dop)
                {
                    Key kActivityPageIndex = new Key(2, dop.OperationID, 0, 200026, 100107);
                    int activityPageIndex = dop.DataElements[kActivityPageIndex.EncodedKey].PageManager.PageIndex;
                    // Must come before reading and writing, because both look data elements up by
                    // the emission keys.
                    SetKeyOperationTypeID(dop.OperationID);
                    NonIdealParameters pageData = new NonIdealParameters();
                    // Reads from the current page before SetNonIdealValues moves across pages.
                    FillNonIdealParameters(dop, pageData);
                    SetNonIdealValues(dop, pageData);
                    return true;
                }

                /// <summary>
                /// Moves one key from the disabled map to the enabled map. SortedDictionary throws
                /// when the key is not in the disabled map or is already in the enabled map, so
                /// each key may be enabled only once per call of GetStatusLists.
                /// </summary>
                private void EnableKey(Key kEmissionKey, SortedDictionary<Key, DataElement> sdEnabledList, SortedDictionary<Key, DataElement> sdDisabledList)
                {
                    sdEnabledList.Add(kEmissionKey, sdDisabledList[kEmissionKey]);
                    sdDisabledList.Remove(kEmissionKey);
                }

                /// <summary>
                /// Enables the nine non-ideal keys together: Aspen properties, Henry's and the
                /// user-defined coefficients and constants.
                /// </summary>
                private void EnableNonIdealGroup(SortedDictionary<Key, DataElement> sdEnabledList, SortedDictionary<Key, DataElement> sdDisabledList)
                {
                    EnableKey(this.kUseAspenProperties, sdEnabledList, sdDisabledList);
                    EnableKey(this.kAspenPropertiesModel, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUseHenrysCoefficients, sdEnabledList, sdDisabledList);
                    EnableKey(this.kHenrysComponent, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUserDefinedActivityCoefficientComponent, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUserDefinedActivityCoefficientValue, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUserDefinedHenrysConstantComponent, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUserDefinedHenrysConstantValue, sdEnabledList, sdDisabledList);
                    EnableKey(this.kUserDefinedHenrysConstantUOM, sdEnabledList, sdDisabledList);
                }

                /// <summary>
                /// Puts all 34 emission keys into the disabled map, then moves those that the
                /// current model ID needs into the enabled map. Both maps should be free of these
                /// keys on entry, or Add throws.
                /// </summary>
                public void GetStatusLists(DataOperation dop, SortedDictionary<Key, DataElement> sdEnabledList, SortedDictionary<Key, DataElement> sdDisabledList)
                {
                    Int64? iModelIndex = 0;

                    SetKeyOperationTypeID(dop.OperationID);
                    // Every key starts disabled, so a key that is missing from EmissionKeyList
                    // cannot be enabled below.
                    foreach (Key kNonIdealityKeysIter in EmissionKeyList)
                    {
                        sdDisabledList.Add(kNonIdealityKeysIter, dop.DataElements[kNonIdealityKeysIter.EncodedKey]);
                    }

                    Key kIndexKey = new Key(2, dop.OperationID, 0, 200026, 100107);
                    iModelIndex = dop.DataElements[kIndexKey.EncodedKey].GetValueLong();
                    // The model ID is read at the element's current row and page. A null ID fails
                    // this test and also ends the block below at once.
                    if (iModelIndex >= 29)
                    {
                        EnableNonIdealGroup(sdEnabledList, sdDisabledList);
                    } // identify non-ideal activity model

                    // Runs at most once because of the break at the end. It only skips the checks
                    // when the model ID is null.
                    while (iModelIndex != null)
                    {
                        // For example, model 32 enables the non-ideal group, additional volume,
                        // approach temperature and emission temperature, because it is not in the
                        // sweep list or the lATEquations list.
                        if (lGasSweepEquations.Contains(iModelIndex.Value))
                        {
                            EnableKey(this.kAdditionalSweep, sdEnabledList, sdDisabledList);
                            EnableKey(this.kAdditionalSweepUOM, sdEnabledList, sdDisabledList);
                        }

                        if (lVesselVolumeEquations.Contains(iModelIndex.Value))
                        {
                            EnableKey(this.kAdditionalVolume, sdEnabledList, sdDisabledList);
                            EnableKey(this.kAdditionalVolumeUOM, sdEnabledList, sdDisabledList);
                        }
                        // Model 32 also gets emission temperature below, and model 30 gets
                        // approach temperature only.
                        if (iModelIndex == 30 || iModelIndex == 32)
                        {
                            EnableKey(this.kApproachTemperature, sdEnabledList, sdDisabledList);
                            EnableKey(this.kApproachTemperatureUOM, sdEnabledList, sdDisabledList);
                        }
                        // For example, model 16 enables displacement basis here and, through
                        // lATEquations, the non-ideality factor as well.
                        if (iModelIndex == 1 || iModelIndex == 8 || iModelIndex == 16)
                            EnableKey(this.kDisplacementBasis, sdEnabledList, sdDisabledList);

                        if (lATEquations.Contains(iModelIndex.Value))
                            EnableKey(this.kEmissionNonIdealityFactor, sdEnabledList, sdDisabledList);

                        if (iModelIndex == 32)
                        {
                            EnableKey(this.kEmissionTemperature, sdEnabledList, sdDisabledList);
                            EnableKey(this.kEmissionTemperatureUOM, sdEnabledList, sdDisabledList);
                        }
                        // For example, model 17 enables these six keys, additional volume, and the
                        // non-ideality factor, since it is in both other lists.
                        if (iModelIndex == 2 || iModelIndex == 9 || iModelIndex == 17)
                        {
                            EnableKey(this.kInitialVesselPressure, sdEnabledList, sdDisabledList);
                            EnableKey(this.kInitialVesselPressureUOM, sdEnabledList, sdDisabledList);
                            EnableKey(this.kFinalVesselPressure, sdEnabledList, sdDisabledList);
                            EnableKey(this.kFinalVesselPressureUOM, sdEnabledList, sdDisabledList);
                            EnableKey(this.kResidualVaporCompositionComponent, sdEnabledList, sdDisabledList);
                            EnableKey(this.kResidualVaporCompositionFraction, sdEnabledList, sdDisabledList);
                        }
                        if (iModelIndex == 6 || iModelIndex == 13 || iModelIndex == 21 || iModelIndex == 38)
                        {
                            EnableKey(this.kLeakRate, sdEnabledList, sdDisabledList);
                            EnableKey(this.kLeakRateUOM, sdEnabledList, sdDisabledList);
                        }
                        if (iModelIndex == 44)
                        {
                            EnableKey(this.kRefMTC, sdEnabledList, sdDisabledList);
                            EnableKey(this.kRefMTCUOM, sdEnabledList, sdDisabledList);
                            EnableKey(this.kRefMW, sdEnabledList, sdDisabledList);
                        }
                        if (iModelIndex == 24)
                        {
                            EnableKey(this.kMassBalanceClosureAmount, sdEnabledList, sdDisabledList);
                            EnableKey(this.kMassBalanceClosureAmountUOM, sdEnabledList, sdDisabledList);
                            EnableKey(this.kMassBalanceClosureComponent, sdEnabledList, sdDisabledList);
                        }
                        if (iModelIndex == 37)
                        {
                            EnableKey(this.kDepressCondCalc, sdEnabledList, sdDisabledList);
                        }
                        // Ends the single pass; the tests above are independent, so one model can
                        // enable keys from several branches.
                        break;

                    }//while
                }
            }//Class
        }
    }
}
