/*
 * Special cases for loading one stored OperationGroupFieldDataRow into a DataOperation's data
 * elements, each tied to a particular operation or group type. Some methods load the row's value
 * themselves through LoadDataElementValue, transformationManager and the DefaultValuesManager.
 * LoadPackColumn, LoadConcentrate and LoadDistill load nothing: they only rewrite the GroupIndex
 * or DataElementTypeID of the location key they receive, choosing a model-, mode- or
 * column-specific element. LoadCoatValue and LoadOperatingInstructionCheckBox return a flag that
 * is set when one of their branches matched the row. LoadCoatValue also keeps the coating type in
 * its ref parameter, so a value found on one call is reused on later calls.
 */
using System;
using System.Data;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer
{
	public partial class OperationsDataManager : DatabaseResponder
	{
		/// <summary>
		/// Picks one of three branches. The first two are chosen by exact literal matches on the
		/// key's encoded segment type; the third is chosen when the row's operation type ID is 74.
		/// Only the coating branch can return true.
		/// </summary>
		private bool LoadCoatValue(DefaultValuesManager dvm, DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, ref string strCoatingType, ABPDProjectNamesLocations abpdpnl)
		{
			bool bDefaultOrAlarm = false;
			DataElement de = null;
			int iRowIndex = 0;
			if (DOPDELocationKey.EncodedKeySegmentType == 741080002131)
			{
				de = dop.DataElements[DOPDELocationKey.EncodedKeySegmentType];
				LoadDataElementValue(de, dop, dr);
				// The row's DoubleValue is truncated to a row count. For example, 3.7 runs i = 0,
				// 1, 2, which adds three rows holding the values 1, 2 and 3. A count of zero or
				// less adds no rows.
				for (int i = 0; i < (int)dr.DoubleValue; i++)
				{
					de = transformationManager.GetDataElement(dop, DOPDELocationKey);
					iRowIndex = i;
					// The new row gets its index and a 1-based value. The flags then mark it as
					// loaded rather than as a user or default value.
					de.Add();
					de.RowIndex = iRowIndex;
					de.SetValue((double)(i + 1));
					de.IsLoadedValue = true;
					de.IsUserValue = false;
					de.IsDefaultValue = false;
					// Associated elements are moved to the same row. UOM elements take a default
					// from the step-input UOM set only when their AssociatedData is non-empty, and
					// any non-null result is applied, including an empty string. Other elements
					// take a default only when the result is non-empty.
					foreach (DataElement de1 in de.AssociatedElements)
					{
						de1.RowIndex = iRowIndex;
						if (de1.Type == TypeValues.UOM)
						{
							if (!string.IsNullOrEmpty(de1.AssociatedData))
							{
								string strVal = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, de1, abpdpnl);
								if (strVal != null)
								{
									LoadDataElementDefaultValue(de1, strVal);
								}
							}
						}
						else
						{
							string strVal = dvm.GetDefaultValue(de1, dop, abpdpnl);
							if (!string.IsNullOrEmpty(strVal))
							{
								LoadDataElementDefaultValue(de1, strVal);
							}
						}
					}
				}
			}
			else if (DOPDELocationKey.EncodedKeySegmentType == 741280000511)
			{
				// The type is changed on the received key itself, before the element is looked up.
				DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.CMDRecordNumber;
				de = transformationManager.GetDataElement(dop, DOPDELocationKey);
				LoadDataElementValue(de, dop, dr);
			}
			else if (dr.OperationTypeID == 74)
			{
				// The coating type is read only when the ref value is still empty. It comes from
				// the first dataset row in the solution-coating group whose field is the coating
				// type. If no row matches, it stays empty and neither low-limits comparison below
				// can match.
				if (string.IsNullOrEmpty(strCoatingType))
				{
					strFilter = "GroupTypeID=" + (int)GroupTypes.MembersOfSolutionCoating + "AND FieldTypeID=" + (int)FieldTypes.CoatingType;
					StepDataSet.OperationGroupFieldDataRow[] drs = (StepDataSet.OperationGroupFieldDataRow[])ds.OperationGroupFieldData.Select(strFilter);
					if (drs.Length != 0)
						strCoatingType = drs[0].StringValue;
				}
				// The flag is raised when the row's group is the low-limits group of the selected
				// coating type. This happens even when the row has no GroupIndex and so is not
				// loaded below.
				if (strCoatingType == "Pan Coating" && dr.GroupTypeID == (int)GroupTypes.PanCoatingLowLimits)
				{
					bDefaultOrAlarm = true;
				}
				else if (strCoatingType == "Fluid Bed Coating" && dr.GroupTypeID == (int)GroupTypes.FluidBedCoatingLowLimits)
				{
					bDefaultOrAlarm = true;
				}
				if (!dr.IsGroupIndexNull())
				{
					if (dr.GroupTypeID == (int)GroupTypes.PanCoatingLowLimits || dr.GroupTypeID == (int)GroupTypes.FluidBedCoatingLowLimits)
					{
						// Any GroupIndex other than Index24 becomes a row offset from Index0, and
						// the key's group index is reset to 0, so all these rows resolve to one
						// element. Index24 loads into row 0 and keeps its group index.
						if (dr.GroupIndex != (int)GroupIndexes.Index24 && !dr.IsGroupIndexNull())
						{
							iRowIndex = dr.GroupIndex - (int)GroupIndexes.Index0;
							DOPDELocationKey.GroupIndex = 0;
						}
						else
						{
							iRowIndex = 0;
						}
						de = transformationManager.GetDataElement(dop, DOPDELocationKey);
						// When no element is found, nothing is loaded, but the row still counts as
						// handled.
						if (de != null)
						{
							de.RowIndex = iRowIndex;
							LoadDataElementValue(de, dop, dr);
						}
						bDefaultOrAlarm = true;
					}
				}
			}
			return bDefaultOrAlarm;


		}
		/// <summary>
		/// Only Set operations in the ApolloStateSettings group are handled. The page index is the
		/// sequence number minus 600, so sequence 603 targets page 3. The element is looked up with
		/// the row's sequence number written into the key.
		/// </summary>
		private void LoadSetState(ABPDProjectNamesLocations abpdpnl, DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, DefaultValuesManager dvm)
		{
			if (dr.OperationTypeID == (int)OperationTypes.Set && dr.GroupTypeID == (int)GroupTypes.ApolloStateSettings)
			{
				int desiredIndex = dr.SequenceNumber - 600;
				DOPDELocationKey.SequenceNumber = dr.SequenceNumber;
				DataElement de = transformationManager.GetDataElement(dop, DOPDELocationKey);
				// The target page does not exist yet. One page is appended, on the element itself
				// when it controls paging, or otherwise on its page manager's element. The new
				// page is then selected and its managed elements are initialised before the value
				// is loaded.
				if (de.PageManager.PageCount <= desiredIndex)
				{
					if (de.IsPageController)
					{
						de.PageAppend();
						// A page controller also gets a row at the desired index, matching its new
						// page.
						de.Add();
						de.RowIndex = desiredIndex;
					}
					else
					{
						de.PageManager.ManagerElement.PageAppend();
					}
					de.PageManager.PageIndex = desiredIndex;
					InitiallizeManagedDataElements(de.PageManager.ManagerElement, dop, dvm, abpdpnl);
					// A paged element that does not control paging writes into row 0 of the newly
					// selected page.
					if (de.IsPaged && !de.IsPageController)
					{
						de.RowIndex = 0;
					}
					LoadDataElementValue(de, dop, dr);
				}
				else
				{
					// The page already exists, so the value is loaded without changing PageIndex.
					LoadDataElementValue(de, dop, dr);
				}
			}
		}
		/// <summary>
		/// Returns true only for operating-instruction rows whose string equals the marker
		/// "_BP_NOTHING_". Such a row is loaded into the OpInstOMSTEP element, found through a new
		/// key built from the same encoded segment.
		/// </summary>
		private bool LoadOperatingInstructionCheckBox(DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey)
		{
			bool bRetValue = false;
			if (dr.GroupTypeID == (int)GroupTypes.OperatingInstructions && !dr.IsStringValueNull() && dr.StringValue == "_BP_NOTHING_")
			{
				bRetValue = true;
				// A new key is built so that the caller's key keeps its original element type.
				Key DOPDELocationKeyChange = new Key(DOPDELocationKey.EncodedKeySegmentType);
				DOPDELocationKeyChange.DataElementTypeID = (int)DataElementAttributes.OpInstOMSTEP;
				DataElement de = dop.DataElements[DOPDELocationKeyChange.EncodedKeySegmentType];
				LoadDataElementValue(de, dop, dr);

			}
			return bRetValue;
		}
		/// <summary>
		/// Only rewrites the key, and only for LoadTransfer rows in the transfer input or output
		/// groups at Index11 or Index12. Each such row has its group index reset to 0. Lot fields
		/// are also redirected: Index11 goes to the source UOM set array and Index12 to the
		/// destination one. All other rows leave the key untouched.
		/// </summary>
		private void LoadPackColumn(StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey)
		{
			if (dr.OperationTypeID == (int)OperationTypes.LoadTransfer && (dr.GroupTypeID == (int)GroupTypes.XferInputs || dr.GroupTypeID == (int)GroupTypes.XferOutputs))
			{
				if (dr.GroupIndex == (int)GroupIndexes.Index11 || dr.GroupIndex == (int)GroupIndexes.Index12)
				{
					if (dr.FieldTypeID == (int)FieldTypes.Lot && dr.GroupIndex == (int)GroupIndexes.Index11)
					{
						DOPDELocationKey.GroupIndex = 0;
						DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.SourceUOMSetArray;
					}
					else if (dr.FieldTypeID == (int)FieldTypes.Lot && dr.GroupIndex == (int)GroupIndexes.Index12)
					{
						DOPDELocationKey.GroupIndex = 0;
						DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DestUOMSetArray;
					}
					else
						DOPDELocationKey.GroupIndex = 0;
				}
			}	
		}

        /// <summary>
        /// For Concentrate rows, redirects the key to a model-specific element type; other
        /// operation types pass through unchanged. The blocks are checked in order, and a row that
        /// matches more than one block gets the type set by the last one. When the model or mode
        /// matches no branch, the key keeps its type.
        /// </summary>
        private void LoadConcentrate(DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, TransformationManager tm)
        {
            if (dr.OperationTypeID == (int)OperationTypes.Concentrate)
            {
                if (dr.FieldTypeID == (int)FieldTypes.OutputAmount)
                {
                    // The output mode is read from the DataView configuration of the same
                    // operation and group. Only "Total" and "Key Component" lead to a redirect.
                    string mode = GetSelectionFieldValueString(new Key((int)ConfigurationTypes.DataView,
                        dr.OperationTypeID, 0, dr.GroupTypeID, (int)FieldTypes.OutputAmountMode));
                    if (dr.ModelTypeID == (int)ModelTypes.Flash && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountTotFlash;
                    else if (dr.ModelTypeID == (int)ModelTypes.Stahl && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountTotStahl;
                    else if (dr.ModelTypeID == (int)ModelTypes.ThinFilm && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountTotThinFilm;
                    else if (dr.ModelTypeID == (int)ModelTypes.Flash && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountKeyFlash;
                    else if (dr.ModelTypeID == (int)ModelTypes.Stahl && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountKeyStahl;
                    else if (dr.ModelTypeID == (int)ModelTypes.ThinFilm && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.OutputAmountKeyThinFilm;
                }
                if (dr.ModelTypeID == (int)ModelTypes.Flash || dr.ModelTypeID == (int)ModelTypes.Stahl || dr.ModelTypeID == (int)ModelTypes.ThinFilm)
                {
                    // For Flash, Stahl and ThinFilm rows of this field, the output-amount-mode
                    // element is set straight to "Temperature" and marked as loaded. This does not
                    // go through the key.
                    if (dr.FieldTypeID == (int)FieldTypes.ApproachToSaturationType)
                    {
                        // This works on a copy of the key, so the row's own key is not changed.
                        Key Key = new Key(DOPDELocationKey.EncodedKeySegmentType);
                        Key.DataElementTypeID = (int)DataElementAttributes.OutputAmountMode;
                        Key.Type = "string";
                        DataElement de = tm.GetDataElement(dop, Key);
                        de.Value = "Temperature";
                        de.IsLoadedValue = true;
                    }
                }
                // Heat duty is redirected in both temperature/pressure groups.
                if (dr.FieldTypeID == (int)FieldTypes.HeatDuty && ((GroupTypes)dr.GroupTypeID == GroupTypes.TempPressTypeAndValues || (GroupTypes)dr.GroupTypeID == GroupTypes.TempPressDpTypeAndValues))
                {
                    if (dr.ModelTypeID == (int)ModelTypes.Flash) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlash;
                    if (dr.ModelTypeID == (int)ModelTypes.Stahl) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyStahl;
                    if (dr.ModelTypeID == (int)ModelTypes.ThinFilm) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyThinFilm;
                    // Film uses the Flash variants. These depend on which limitation field exists
                    // in the DataEntry configuration, with pressure checked before Dp. If neither
                    // field exists, the key is left unchanged.
                    if (dr.ModelTypeID == (int)ModelTypes.Film)
                    {
                        bool bAddPress = false;
                        bool bAddDp = false;
                        bAddPress = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddPressureLimitation));
                        bAddDp = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddDpLimitation));
                        if (bAddPress)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlashWithPress;
                        else if (bAddDp)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlashWithDp;
                    }
                }
                // Step temperature follows the same model mapping as heat duty, including the
                // pressure-first choice for Film. Here it is not limited to any group.
                if (dr.FieldTypeID == (int)FieldTypes.StepTemp)
                {
                    if (dr.ModelTypeID == (int)ModelTypes.Flash)
                    {
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.StepTempFlash;
                    }
                    else if (dr.ModelTypeID == (int)ModelTypes.Stahl)
                    {
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.StepTempStahl;
                    }
                    else if (dr.ModelTypeID == (int)ModelTypes.ThinFilm)
                    {
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.StepTempThinFilm;
                    }
                    else if (dr.ModelTypeID == (int)ModelTypes.Film)
                    {
                        bool bAddPress = false;
                        bool bAddDp = false;
                        bAddPress = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddPressureLimitation));
                        bAddDp = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddDpLimitation));
                        if (bAddPress)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.StepTempFlashWithPress;
                        else if (bAddDp)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.StepTempFlashWithDp;
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors LoadConcentrate for Distill rows, using the Distill output-amount fields and
        /// element types. Heat duty differs: Flash, Stahl and ThinFilm are redirected only in
        /// TempPressTypeAndValues, and Film only in TempPressDpTypeAndValues. Step temperature is
        /// not redirected here.
        /// </summary>
        private void LoadDistill(DataOperation dop, StepDataSet.OperationGroupFieldDataRow dr, Key DOPDELocationKey, TransformationManager tm)
        {
            if (dr.OperationTypeID == (int)OperationTypes.Distill)
            {
                if (dr.FieldTypeID == (int)FieldTypes.DistillOutputAmount)
                {
                    string mode = GetSelectionFieldValueString(new Key((int)ConfigurationTypes.DataView,
                        dr.OperationTypeID, 0, dr.GroupTypeID, (int)FieldTypes.DistillOutputAmountMode));
                    if (dr.ModelTypeID == (int)ModelTypes.Flash && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountTotFlash;
                    else if (dr.ModelTypeID == (int)ModelTypes.Stahl && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountTotStahl;
                    else if (dr.ModelTypeID == (int)ModelTypes.ThinFilm && mode == "Total")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountTotThinFilm;
                    else if (dr.ModelTypeID == (int)ModelTypes.Flash && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountKeyFlash;
                    else if (dr.ModelTypeID == (int)ModelTypes.Stahl && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountKeyStahl;
                    else if (dr.ModelTypeID == (int)ModelTypes.ThinFilm && mode == "Key Component")
                        DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountKeyThinFilm;
                }
                if (dr.ModelTypeID == (int)ModelTypes.Flash || dr.ModelTypeID == (int)ModelTypes.Stahl || dr.ModelTypeID == (int)ModelTypes.ThinFilm)
                {
                    // The Distill output-mode element is forced to "Temperature" through a copied
                    // key, as in the concentrate case.
                    if (dr.FieldTypeID == (int)FieldTypes.ApproachToSaturationType)
                    {
                        Key Key = new Key(DOPDELocationKey.EncodedKeySegmentType);
                        Key.DataElementTypeID = (int)DataElementAttributes.DistillOutputAmountMode;
                        Key.Type = "string";
                        DataElement de = tm.GetDataElement(dop, Key);
                        de.Value = "Temperature";
                        de.IsLoadedValue = true;
                    }
                }
                if (dr.FieldTypeID == (int)FieldTypes.HeatDuty && (GroupTypes)dr.GroupTypeID == GroupTypes.TempPressTypeAndValues)
                {
                    if (dr.ModelTypeID == (int)ModelTypes.Flash) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlash;
                    if (dr.ModelTypeID == (int)ModelTypes.Stahl) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyStahl;
                    if (dr.ModelTypeID == (int)ModelTypes.ThinFilm) DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyThinFilm;
                }
                else if (dr.FieldTypeID == (int)FieldTypes.HeatDuty && (GroupTypes)dr.GroupTypeID == GroupTypes.TempPressDpTypeAndValues)
                {
                    // In the Dp group only Film rows are redirected. Other models keep their key,
                    // and pressure limitation wins when both fields exist.
                    if (dr.ModelTypeID == (int)ModelTypes.Film)
                    {
                        bool bAddPress = false;
                        bool bAddDp = false;
                        bAddPress = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddPressureLimitation));
                        bAddDp = DoesFieldExist(new Key((int)ConfigurationTypes.DataEntry, dr.OperationTypeID, 0,
                            (int)GroupTypes.TempPressDpTypeAndValues, (int)FieldTypes.AddDpLimitation));
                        if (bAddPress)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlashWithPress;
                        else if (bAddDp)
                            DOPDELocationKey.DataElementTypeID = (int)DataElementAttributes.HeatDutyFlashWithDp;
                    }

                }
            }
        }
    }
}
