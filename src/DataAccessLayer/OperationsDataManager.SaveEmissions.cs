#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters;
using BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters;
using TblFieldDataRow = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet.TblFieldDataRow;
using TblGroupDataRow = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet.TblGroupDataRow;
using BelneLia.BatchPlus.ABPDTableDescriptors;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using BelneLia.BatchPlus.Operations.Configuration;
#endregion using

namespace BelneLia.BatchPlus.DataAccessLayer
  {
  #region Class OperationsDataManager : DatabaseResponder
  /// <summary>
  /// The OperationsDataManager is a Singleton which saves and loads the data of operations.
  /// </summary>
  public partial class OperationsDataManager : DatabaseResponder
    {
    #region Private Member Functions

    #region SaveAdvanceEmissionModelData
    /// <summary>
    /// Save the data inside the Advanced Emission Modeling table
    /// This table requires the user to select "Yes" in the Advance Emission Modeling dropdown
    /// </summary>
    /// <param name="rGroupData">Parent row in TblGroupData table</param>
    /// <param name="pageIndex">Page Index of the AEM Page</param>
    /// <param name="dop">The DataOperation where the data is saved.</param>
    /// <param name="groupKey">The Key to the group in the DataOperation containing the data.</param>
    /// <param name="tm">The TransformationManager containing the transformations for data in
    /// a DataElement's AssociatedElements collection's data elements.</param>
    private void SaveAdvanceEmissionModelData(TblGroupDataRow rGroupData,
                                              int pageIndex,
                                              DataOperation dop,
                                              Key groupKey,
                                              TransformationManager tm) {
      Key key;
      DataElement de;

      key = CreateKey(dop, groupKey, 100041, "long");
      de = dop.DataElements[key.EncodedKey];
      SavePageElement(de, pageIndex, rGroupData, dop, tm);
      }
    #endregion
    #region SaveActivityCoefficient
    /// <summary>
    /// Save the data inside the ActivityCoefficient table.
    /// This table is paged and dependent upon the ElectrolyteApproachInputUsing Element
    /// </summary>
    /// <param name="rGroupData">Parent row in TblGroupData table</param>
    /// <param name="pageIndex">Page Index of the Equipment Row</param>
    /// <param name="dop">The DataOperation where the data is saved.</param>
    /// <param name="groupKey">The Key to the group in the DataOperation containing the data.</param>
    /// <param name="tm">The TransformationManager containing the transformations for data in
    /// a DataElement's AssociatedElements collection's data elements.</param>
    private void SaveActivityCoeffient(TblGroupDataRow rGroupData,
                                       int pageIndex,
                                       DataOperation dop,
                                       Key groupKey,
                                       TransformationManager tm) {
      Key key;
      DataElement activityCoefficientPageElement;
      int nrows;
      key = CreateKey(dop, groupKey, 100311, "long");
      activityCoefficientPageElement = dop.DataElements[key.EncodedKey];

      SavePageElement(activityCoefficientPageElement, pageIndex, rGroupData, dop, tm);
      // Element 100305 is saved only when the coefficient page holds at least one row with data.
      // Element 100298 is saved in every case.
      nrows = GetRowCountInPage(pageIndex, activityCoefficientPageElement);
      if (nrows > 0) {
        key = CreateKey(dop, groupKey, 100305, "string");
        SaveFirstRowInPage(key, pageIndex, rGroupData, dop, tm);
        }
      key = CreateKey(dop, groupKey, 100298, "long");
      SaveFirstRowInPage(key, pageIndex, rGroupData, dop, tm);
      }
    #endregion
    #region SaveResidualVaporComposition

    /// <summary>
    /// Save the data inside the Residual Vapor Composition Data Element
    /// </summary>
    /// <param name="rGroupData">Parent row in TblGroupData table</param>
    /// <param name="pageIndex">Page Index of the Equipment Row</param>
    /// <param name="dop">The DataOperation where the data is saved.</param>
    /// <param name="groupKey">The Key to the group in the DataOperation containing the data.</param>
    /// <param name="tm">The TransformationManager containing the transformations for data in
    /// a DataElement's AssociatedElements collection's data elements.</param>
    private void SaveResidualVaporComposition(TblGroupDataRow rGroupData,
                                              int pageIndex,
                                              DataOperation dop,
                                              Key groupKey,
                                              TransformationManager tm) {
      Key key;
      DataElement de;

      key = CreateKey(dop, groupKey, 100343, "long");
      de = dop.DataElements[key.EncodedKey];
      SavePageElement(de, pageIndex, rGroupData, dop, tm);
      }
    #endregion


    #region SaveVaporEmissionFields
    /// <summary>
    /// Save the data for the individual vapor data elements residing in an equipment
    /// row page.
    /// </summary>
    /// <param name="rGroupData">Parent row in TblGroupData table</param>
    /// <param name="rowIndex">The row index of the Equipment Group data.</param>
    /// <param name="dop">The DataOperation where the data is saved.</param>
    /// <param name="groupKey">The Key to the group in the DataOperation containing the data.</param>
    /// <param name="tm">The TransformationManager containing the transformations for data in
    /// a DataElement's AssociatedElements collection's data elements.</param>
    private void SaveVaporEmissionFields(TblGroupDataRow rGroupData,
                                         int rowIndex,
                                         DataOperation dop,
                                         Key groupKey,
                                         TransformationManager tm) {
      Key key;
      key = CreateKey(dop, groupKey, 100098, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100103, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100419, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100420, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100422, "string");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100341, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100359, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100282, "string");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100152, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100358, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100342, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      key = CreateKey(dop, groupKey, 100136, "double");
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);
      }


    #endregion SaveVaporEmissionFields
    #region GetOperationRecords
    /// <summary>
    /// Fills a new StepDataSet with the Operation table of the given Jet file and maps OperationID
    /// to its label. A repeated OperationID throws on Add. This replaces the dataset that the
    /// selection-field lookups read.
    /// </summary>
    public Dictionary<int, string> GetAllOperations(string sFilename) {
      ds = new StepDataSet();
      // Mode=1 opens the Jet database read-only.
      string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0; "
      + "Mode=1; Data Source=" + sFilename;

      operationTableAdapter.Connection.ConnectionString = connectionString;
      operationTableAdapter.Fill(ds.Operation);

      Dictionary<int, string> dict = new Dictionary<int, string>();
      foreach (StepDataSet.OperationRow oRow in ds.Operation) {
        dict.Add(oRow.OperationID, oRow.BatchPlusLabel);
        }
      return dict;
      }

    #endregion GetOperationsRecords

    #region private Save[Container] Functions

    /// <summary>
    /// Save the data inside a CommentWrapper container.
    /// </summary>
    private void SaveCommentData(List<DataElement> lstDESource,
                                 TblGroupDataRow rGroupSource,
                                 StepDataSet ds,
                                 TblFieldDataRow rFieldSource,
                                 DataOperation dop,
                                 TransformationManager tm,
                                 int nSequence) {
      string sCompressedRtf = null;

      // Items are Page elements.
      for (int nIdx = 0; nIdx < lstDESource[0].Count; nIdx++) {

        // Each page index gets its own group record. The group is created lazily, so a page with
        // no user or loaded values produces no TblGroupData row.
        rGroupSource = null;
        foreach (DataElement deMain in lstDESource) {
          // Set the DE to the correct page of a page elements concurrent group.
          deMain.RowIndex = nIdx;

          if (deMain.IsProcessed)
            continue;

          // Check if the element holds meaningful data.
          if (deMain.IsUserValue || deMain.IsLoadedValue) {
            // Create the group if one isn't present.
            if (rGroupSource == null) {
              rGroupSource = ds.TblGroupData.NewTblGroupDataRow();
              rGroupSource.OperationID = dop.OperationsInstanceID;
              rGroupSource.GroupTypeID = deMain.DataGroup.GroupID;
              if (deMain.DataGroup.GroupIndex != 0)
                rGroupSource.GroupIndex = deMain.DataGroup.GroupIndex;

              // The sequence number is taken from associated element 100314 on the same row. If it
              // is absent or holds no value, the row keeps its default SequenceNumber.
              long? sequenceNumber = new long?(-1);
              foreach (DataElement de in deMain.AssociatedElements) {
                if (de.DataElementID == 100314) {
                  de.RowIndex = nIdx;
                  sequenceNumber = de.GetValueLong();
                  break;
                  }
                }
              if (sequenceNumber != null && sequenceNumber != -1)
                rGroupSource.SequenceNumber = (int)sequenceNumber.Value;
              }
            // Compress Comments data
            if (deMain.DataElementID == 100313 ||
              deMain.DataElementID == 100011) {
              // With Unicode on, element 100011 is turned into RTF before compression. If the
              // conversion fails, the plain text is compressed as is.
              if (General.iUnicode == 1 && deMain.DataElementID == 100011) {
                // If UNICODE is supported, all the comment texts will be converted and stored in RTF
                // format so it can be render using the RichTextBox control
                string strMsdComments = deMain.Value;
                string strMsdRTFComments = "";
                if (General.TextToRtf(ref strMsdComments, ref strMsdRTFComments)) {
                  deMain.Value = strMsdRTFComments;
                  }
                }
              // sCompressedRtf is declared outside the loops and is passed only for elements
              // 100313 and 100011. Each of those elements sets it just before it is used.
              sCompressedRtf = Compression.Compress(deMain.Value);
              }

            // Insert the data into the Field Data record.
            rFieldSource = ds.TblFieldData.NewTblFieldDataRow();
            // GroupID is read from a row not yet added to the table. The group row is added only
            // after all its fields are processed.
            rFieldSource.GroupID = rGroupSource.GroupID;

            // Check for compressed Comment values.
            if (deMain.DataElementID == 100313 ||
              deMain.DataElementID == 100011)
              ProcessDataElementValue(deMain, rFieldSource, dop, ds, tm, sCompressedRtf);
            else
              ProcessDataElementValue(deMain, rFieldSource, dop, ds, tm, null);
            }
          }
        if (rGroupSource != null) {
          // Adding the row after its fields keeps a group in the table only when at least one
          // field was written for this page.
          ds.TblGroupData.AddTblGroupDataRow(rGroupSource);
          rGroupSource = null;
          }
        }
      }

    private bool SaveEmissionDevice(Key groupKey, List<DataElement> deList, DataOperation dop, TransformationManager tm) {
      // Check whether this is Emission Device data. If not return false
      if (groupKey.GroupTypeID != 200117) {
        return false;
        }

      Key calculationMethodKey = CreateKey(dop, groupKey, 100301, "string");
      DataElement deCalculationMethod = dop.DataElements[calculationMethodKey.EncodedKey];
      // The method element must exist in the DataOperation. The indexer is used without a
      // ContainsKey check.
      deCalculationMethod.RowIndex = 0;

      bool no_cal_method = false;
      if (!String.IsNullOrEmpty(deCalculationMethod.Value)) {
        // The comparison is case-insensitive: any casing of "no calculation" counts.
        no_cal_method = deCalculationMethod.Value.ToLower().Equals("no calculation");

        }

      // With no calculation method, only the method element is saved, under sequence number 200.
      // Otherwise the emission list grid is saved with sequence numbers starting at 200.
      if (no_cal_method) {
        // Save the Calculation Method element
        TblGroupDataRow rGroupData = CreateGroupData(dop, groupKey, 200);
        TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
        rFieldData.GroupID = rGroupData.GroupID;
        ProcessDataElementValue(deCalculationMethod, rFieldData, dop, ds, tm, null);
        }
      else {
        // Calculation method requires saving each vapor emission
        Key key = CreateKey(dop, groupKey, 100019, "long");
        DataElement deEmissionList = dop.DataElements[key.EncodedKey];
        SaveNormalGrid(deEmissionList, dop, tm, 200, groupKey);
        }

      return true;
      }



    private bool SaveEmissionValue(Key groupKey, List<DataElement> deList, DataOperation dop, TransformationManager tm) {
      bool bIsEmissionValueGroup = false;
      //Check whether this is an Emission Value.
      if (groupKey.GroupTypeID != (int)ABPDGroupTypeValues.EmissionControl)
        return bIsEmissionValueGroup;

      bIsEmissionValueGroup = true;

      //Save the "No Calculation method"
      Key key = CreateKey(dop, groupKey, 100301, "string");
      DataElement de = dop.DataElements[key.EncodedKey];
      // The method value is read from page 0, row 0.
      if (de.PageManager != null)
        de.PageManager.PageIndex = 0;
      de.RowIndex = 0;
      bool no_cal_method = false;
      if (!String.IsNullOrEmpty(de.Value)) {
        no_cal_method = de.Value.ToLower().Equals("no calculation");
        // The method element is saved under sequence number 1 only when it holds user or loaded
        // data not yet processed. Equipment rows are skipped only for "no calculation".
        if (!de.IsProcessed && (de.IsLoadedValue || de.IsUserValue)) {
          TblGroupDataRow rGroupData = CreateGroupData(dop, groupKey, 1);
          TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
          rFieldData.GroupID = rGroupData.GroupID;
          ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
          }

        }

      //Save the rest of the stuff
      if (no_cal_method)
        return bIsEmissionValueGroup;

      //Save the Equipment data in the emission tab in alresource.mdb
      SaveEquipmentInformation(groupKey, deList, dop, tm);

      return bIsEmissionValueGroup;
      }
    private void SaveEquipmentInformation(Key groupKey, List<DataElement> deList, DataOperation dop, TransformationManager tm)
      {
      DataElement deEquipmentList = null;  //DataElementID 100094
      DataElement deUnitList = null; //DataElementID 100107

      //Find the DataElement for the equipment and unit List
      foreach (DataElement de in deList)
        {
        switch (de.DataElementID)
          {
          case (int)ABPDDataElementTypeValues.EmissionObjID:
            deEquipmentList = de;
            break;
          case (int)ABPDDataElementTypeValues.EmissionModelID:
            deUnitList = de;
            break;
          }
        // Stops scanning once both lists are found. If an ID appears twice, the first one found is
        // kept.
        if (deEquipmentList != null && deUnitList != null)
          break;
        }

      // The equipment and unit lists are saved only when both are found, are non-empty and have
      // the same row count. Otherwise nothing is written for the equipment.
      if (deEquipmentList == null
        || deEquipmentList.Count == 0
        || deUnitList == null
        || deUnitList.Count == 0
        || deUnitList.Count != deEquipmentList.Count)
        return;

      //Equipment and Unit lists are Page2 pages and contain multiple rows for a single vapor emission
      for (int nIdx = 0; nIdx < deEquipmentList.Count; nIdx++)
        {
        // pageindex corresponds to the row index of the equipment and unit list
        deEquipmentList.RowIndex = nIdx;  // Major Equipment List


        // Generate Sequence Number to support grouping of data
        int sequenceNumber = GenerateSequenceNumber(deEquipmentList);
        // Create our TblGroupData record.
        TblGroupDataRow rGroupData = CreateGroupData(dop, groupKey, sequenceNumber);
        TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
        rFieldData.GroupID = rGroupData.GroupID;

        //Save the the Major equipment data element
        ProcessDataElementValue(deEquipmentList, rFieldData, dop, ds, tm, null);

        rFieldData = ds.TblFieldData.NewTblFieldDataRow();
        rFieldData.GroupID = rGroupData.GroupID;


        //Save the Unit List Data element.
        deUnitList.RowIndex = nIdx;
        ProcessDataElementValue(deUnitList, rFieldData, dop, ds, tm, null);

        //save the Henry Law's Coefficient page element
        SaveHenryLaw(rGroupData, nIdx, dop, groupKey, tm);
        //Save the activity coefficients page element
        SaveActivityCoeffient(rGroupData, nIdx, dop, groupKey, tm);
        //Save the AdvanceEmissionModelling table
        SaveAdvanceEmissionModelData(rGroupData, nIdx, dop, groupKey, tm);

        SaveResidualVaporComposition(rGroupData, nIdx, dop, groupKey, tm);
        //Save the vapor emission fields.
        SaveVaporEmissionFields(rGroupData, nIdx, dop, groupKey, tm);

        }
      }


    /// <summary>
    /// Save the data inside of the Henry's Law Coefficient.
    /// The order of data elements within a page element group is important.
    /// </summary>
    private void SaveHenryLaw(TblGroupDataRow rGroupData,
                              int rowIndex,
                              DataOperation dop,
                              Key groupKey,
                              TransformationManager tm)
      {
      Key key;
      DataElement deUse;
      DataElement deHenryLawPage;
      DataElement deConstituent;

      //The "Use default Base Henry" must be saved for all value types

      //Henrys Law Settings Page

      key = CreateKey(dop, groupKey, 100307, "string");
      deUse = null;
      // Positions the use-default element on the equipment row before saving. SaveFirstRowInPage
      // sets the same positioning again and does nothing when the key is absent.
      if (dop.DataElements.ContainsKey(key.EncodedKey))
        {
        deUse = dop.DataElements[key.EncodedKey];
        if (deUse.PageManager != null)
          {
          deUse.PageManager.PageIndex = rowIndex;
          deUse.RowIndex = 0;
          }
        else
          deUse.RowIndex = rowIndex;
        }

      //There is only a single field that must be saved for a particular value type.
      SaveFirstRowInPage(key, rowIndex, rGroupData, dop, tm);

      //Save the Henrys Law page element if it is being used.  It may have page elements that are not applicable based upon other selections.
      key = CreateKey(dop, groupKey, 100310, "long");
      deHenryLawPage = dop.DataElements[key.EncodedKey];
      SavePageElement(deHenryLawPage, rowIndex, rGroupData, dop, tm);

      //save the QSP_EMISSION_HENRYS_LAW_CONSTITUENT_ID which is in page 2 of the Henrys Law
      key = CreateKey(dop, groupKey, 100309, "long");
      deConstituent = dop.DataElements[key.EncodedKey];
      SavePageElement(deConstituent, rowIndex, rGroupData, dop, tm);

      }


    private void SaveFirstRowInPage(Key dataElementKey,
                                    int pageIndex,
                                    TblGroupDataRow rGroupData,
                                    DataOperation dop,
                                    TransformationManager tm) {
      DataElement de = null;
      // A key missing from the DataOperation leaves de null, and nothing is saved.
      if (dop.DataElements.ContainsKey(dataElementKey.EncodedKey)) {
        de = dop.DataElements[dataElementKey.EncodedKey];
        // For a paged element the page index picks the page and only row 0 of that page is saved.
        // Otherwise pageIndex is used directly as the row index.
        if (de.IsPaged && de.PageManager != null) {
          //The RowIndex will not be used as the first indexer, use th page index and only process the first row in the page.
          de.RowIndex = 0;
          de.PageManager.PageIndex = pageIndex;
          }
        else
          de.RowIndex = pageIndex;
        }

      if (de != null && de.Type != TypeValues.IMAGE && !de.IsProcessed && (de.IsLoadedValue || de.IsUserValue)) {
        // Empty values are not written, even when the element is marked as user or loaded.
        if (!String.IsNullOrEmpty(de.Value)) {
          TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
          rFieldData.GroupID = rGroupData.GroupID;
          rFieldData.OpFieldID = 0;  // group gata 
          ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
          }
        }
      }

    /// <summary>
    /// Save a normal grid element.  This is a column type with all AssociatedElements
    /// being of the same type
    /// </summary>
    /// <param name="dataElement"></param>
    /// <param name="dop"></param>
    /// <param name="tm"></param>
    /// <param name="startSequenceNumber"></param>
    private void SaveNormalGrid(DataElement dataElement, DataOperation dop, TransformationManager tm, int startSequenceNumber, Key groupKey) {
      // Only column elements carry rows to save. Anything else is skipped without writing a group
      // record.
      if (!dataElement.IsColumn)
        return;

      for (int idx = 0; idx < dataElement.Count; idx++) {
        TblGroupDataRow rGroupData = this.CreateGroupData(dop, groupKey, startSequenceNumber + idx); //comparable to sequencenumber
        foreach (DataElement de in dataElement.AssociatedElements) {
          de.RowIndex = idx;
          if (de.Type != TypeValues.IMAGE && !de.IsProcessed && (de.IsLoadedValue || de.IsUserValue)) {
            if (!String.IsNullOrEmpty(de.Value)) {
              TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
              rFieldData.GroupID = rGroupData.GroupID; //group columb or group index
              rFieldData.SubGroupIndex = idx+1;  //group columb or group index
              rFieldData.OpFieldID = 0;  // group gata 
              ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
              }
            }
          }
        }

      }

    #region Save - processDataElement
    /// <summary>
    /// Save the data in the page elements onto a new TblGroupData record.
    /// </summary>
    /// <param name="pageElement">The page element that contains the data specific to a TblGroupData record.</param>
    /// <param name="pageIndex">The page index of the Equipment Row page.</param>
    /// <param name="rGroupData">The group data row for that the is to be saved.</param>
    /// <param name="dop">The DataOperation where the data is saved.</param>
    /// <param name="tm">The TransformationManager containing the transformations for data in a DataElement's AssociatedElements collection's data elements.</param>
    private void SavePageElement(DataElement pageElement,
                                 int pageIndex,
                                 TblGroupDataRow rGroupData,
                                 DataOperation dop,
                                 TransformationManager tm) {
      if (!pageElement.IsColumn)
        return;

      foreach (DataElement de in pageElement.AssociatedElements) {
        // PageIndex is set on each associated element's PageManager, so every associated element
        // of a page element must have one. A null PageManager throws here.
        de.RowIndex = 0; //Attention...this is the right 0.  All elements in a page element will not be associated.
        de.PageManager.PageIndex = pageIndex;
        if (de.Type != TypeValues.IMAGE) {
          // Every row slot of the selected page is visited, not only the filled ones. Each saved
          // value records its one-based row within the page in SubGroupIndex.
          for (int nRow = 0; nRow < de.PageManager.PageSize; nRow++) {
            Key key = null;
            de.RowIndex = nRow;
            if (!de.IsProcessed && (de.IsLoadedValue || de.IsUserValue)) {
              if (!String.IsNullOrEmpty(de.Value)) {
                // When the associated unit of this element holds a "/", the value is saved under a
                // key with element type 100018 instead of the element's own key. The unit's
                // RowIndex must follow the value's row first, so the unit text checked belongs to
                // the same row.
                if (de.DataElementID == 100004 && de.AssociatedUOM != null) {
                  de.AssociatedUOM.RowIndex = de.RowIndex;
                  //If we are a Rate, let's make the Key have a "/" which in this case is the Happy Delimiter.
                  if (de.AssociatedUOM.Value.Contains("/")) {
                    key = new Key(de.Key.EncodedKeySegmentType);
                    key.DataElementTypeID = 100018;
                    }
                  }
                TblFieldDataRow rFieldData = ds.TblFieldData.NewTblFieldDataRow();
                rFieldData.GroupID = rGroupData.GroupID;
                rFieldData.SubGroupIndex = nRow + 1;  //pagenum

                if (key != null) {
                  this.ProcessDataElementValue(de, rFieldData, dop, ds, key);
                  }
                else {
                  ProcessDataElementValue(de, rFieldData, dop, ds, tm, null);
                  }
                }
              }
            }
          }
        }
      }
    #endregion

    #endregion Private Save[Container] Functions

    #region Utility Functions

    #region Save support functions
    /// <summary>
    /// For a paged element, counts the rows of the given page that have data, up to PageSize.
    /// Without a page manager, returns the element's full Count. This changes the element's
    /// RowIndex and PageIndex as a side effect.
    /// </summary>
    private int GetRowCountInPage(int pageIndex, DataElement dataElement) {
      int nRows = 0;
      dataElement.RowIndex = 0;
      if (dataElement.PageManager != null) {
        dataElement.PageManager.PageIndex = pageIndex;
        for (int nIdx = 0; nIdx < dataElement.PageManager.PageSize; nIdx++) {
          dataElement.RowIndex = nIdx;
          if (dataElement.HasData)
            nRows++;
          }
        }
      else
        nRows = dataElement.Count;

      return nRows;
      }

    /// <summary>
    /// Create a Key based upon the deSource's process type, group type and a new element type.
    /// </summary>
    /// <param name="operationTypeID">The Operation Type ID of the data elements containing data to be saved.</param>
    /// <param name="groupTypeID">The group type id of the de that is to be stored.</param>
    /// <param name="groupIndex">The group index of the de that is to be stored.</param>
    /// <param name="dataElementID">The data element type id.</param>
    /// <param name="dataType">The data type of the data element.</param>
    /// <returns>The new key.</returns>
    private Key CreateKey(int operationTypeID, int groupTypeID, int groupIndex, int dataElementID, string dataType) {
      return new Key() { OperationTypeID = operationTypeID,
        GroupTypeID = groupTypeID,
        GroupIndex = groupIndex,
        DataElementTypeID = dataElementID,
        Type = dataType };
      }

    /// <summary>
    /// Create a Key whose operation and group information is transferred from the group key.
    /// </summary>
    /// <param name="dop">The DataOperation containing the data element references.</param>
    /// <param name="groupKey">The groupKey containing group information.</param>
    /// <param name="dataElementID">The new data element value.</param>
    /// <param name="dataType">The DataType of the transferred DataElement.</param>
    /// <returns>The new key built from shared information between the passed in DataElement and the new parameters.</returns>
    private Key CreateKey(DataOperation dop, Key groupKey, int dataElementID, string dataType) {
      return CreateKey(dop.OperationID, groupKey.GroupTypeID, groupKey.GroupIndex, dataElementID, dataType);
      }

    /// <summary>
    /// Create a new group data row.
    /// </summary>
    /// <param name="dop">The input Data Operation where the data is generated.</param>
    /// <param name="groupKey">The Key to the group of the data.</param>
    /// <param name="sequenceNumber">An int that represents where the group is relative to the other groups
    /// of similar type.</param>
    /// <returns>The created and saved TblGroupData row.</returns>
    private TblGroupDataRow CreateGroupData(DataOperation dop, Key groupKey, int sequenceNumber) {
      // The row is added to the table at once, so it stays in the table even if no field rows are
      // later attached to it.
      TblGroupDataRow rGroupData = ds.TblGroupData.NewTblGroupDataRow();
      rGroupData.OperationID = dop.OperationsInstanceID;
      rGroupData.GroupTypeID = groupKey.GroupTypeID;
      rGroupData.SequenceNumber = sequenceNumber;
      // A GroupIndex of 0 is treated as "none" and left unset on the row.
      if (groupKey.GroupIndex != 0)
        rGroupData.GroupIndex = groupKey.GroupIndex;
      ds.TblGroupData.AddTblGroupDataRow(rGroupData);

      return rGroupData;
      }
    #endregion Save support functions

    #endregion Utility Functions
  #endregion Private Member Functions

    #region Save ProcessData

    #region SaveEmissionEquipmentID
    /// <summary>
    /// Generate the Sequence Number that is to be saved in the TblGroupData row,
    /// so that rows of the same equipment are grouped together.
    /// </summary>
    /// <param name="equipmentElement">Data Element of type QSP_MAJOR_EQUIPMENT_LIST</param>
    /// <returns>The sequence number for the selected equipment</returns>
    private int GenerateSequenceNumber(DataElement equipmentElement) {
      int sequenceNumber = 0;
      // Only the Major Equipment List element of the Emission Value group (200026, 100094) is
      // numbered. Any other element gets sequence number 0.
      if (equipmentElement.Key.GroupTypeID == (int)ABPDGroupTypeValues.EmissionControl &&
        equipmentElement.Key.DataElementTypeID == (int)ABPDDataElementTypeValues.EmissionObjID) {
        sequenceNumber = 1;
        // GetValueLong is nullable, and .Value throws when the element holds no value. The
        // equipment element must hold a selection before numbering.
        long key = equipmentElement.GetValueLong().Value;
        // Counts rows per selected equipment value: the first row for a given value gets 1, the
        // next row with the same value gets 2, and so on. Example: rows with values 7, 9, 7 get 1,
        // 1, 2. The dictionary lives on the singleton and is never cleared here, so numbering
        // carries on across saves.
        if (sequnceNumberDictionary.ContainsKey(key)) {
          sequnceNumberDictionary[key]++;
          sequenceNumber = sequnceNumberDictionary[key];
          }
        else {
          sequnceNumberDictionary.Add(key, sequenceNumber);
          }
        }

      return sequenceNumber;
      }
    #endregion SaveEmissionEquipmentID
    #endregion Save ProcessData

    /// <summary>
    /// Get the singelton OperationDataManager
    /// </summary>
    /// <returns>The active OperationDataManager singleton</returns>
    public static OperationsDataManager GetOperationsDataManagerSingleton() {
      //If it has not been instantiated, then create the object.
      if (odmSingleton == null)
        odmSingleton = new OperationsDataManager();

      return odmSingleton;
      }

    /// <summary>
    /// Private so that instances come only from GetOperationsDataManagerSingleton.
    /// </summary>
    private OperationsDataManager() {
      odmSingleton = null;
      transformationManager = new TransformationManager();
      sequnceNumberDictionary = new Dictionary<long, int>();
      nPreviouslySaved = 0;
      }
    #region Load Functions

    private void LoadDefalutValue(DataElement de, ABPDProjectNamesLocations abpdnl) {
      if (de == null || de.Type == TypeValues.IMAGE || abpdnl == null)
        return;

      DefaultValue defVal = DefaultValueMapManager.GetDefaultValueMapManager(abpdnl).GetDefault(de.Key);
      if (defVal != null) {
        // Applies a default only when a mapped value exists. The element is then flagged as
        // default, not user or loaded, so the save methods skip it.
        if (defVal.Value.HasValue) {
          de.SetValue(defVal.Value.Value);
          de.IsDefaultValue = true;
          de.IsUserValue = false;
          de.IsLoadedValue = false;
          }
        }
      }
    #region GetSelectionFieldValueInteger
    /// <summary>
    /// Get the Integer value for a Selection Field based upon the group type, group index, and field type
    /// </summary>
    /// <param name="k">The Key of the field</param>
    /// <returns>The integer value of the field</returns>
    public int? GetSelectionFieldValueInteger(Key k) {
      return GetSelectionFieldValueInteger(1, k);
      }

    public int? GetSelectionFieldValueInteger(int iOperationID, Key k) {
      if (k.GroupTypeID == 200509) {
        // For group type 200509 the model type of the first loaded row is returned without
        // filtering. The dataset must hold at least one OperationGroupFieldData row.
        return ds.OperationGroupFieldData[0].ModelTypeID;
        }

      // The filter is built from the key fields. GroupIndex, SequenceNumber and SubgroupIndex are
      // added only when non-zero, so a zero value matches any row.
      strFilter = "OperationTypeID=" + k.OperationTypeID +
        "AND GroupTypeID=" + k.GroupTypeID +
        "AND FieldTypeID=" + k.DataElementTypeID;
      if (k.GroupIndex != 0)
        strFilter = strFilter + "AND GroupIndex=" + k.GroupIndex;
      if (k.SequenceNumber != 0)
        strFilter = strFilter + "AND SequenceNumber=" + k.SequenceNumber;
      if (k.SubgroupIndex != 0)
        strFilter = strFilter + "AND SubgroupIndex=" + k.SubgroupIndex;

      drSelect = ds.OperationGroupFieldData.Select(strFilter);
      // Null when no row matches (the transformation reads that as "missing"); throws when
      // LongValue is DBNull. Only the first match is used.
      if (drSelect.Length > 0)
        return (Int32)drSelect[0]["LongValue"];
      return null;
      }
    #endregion GetSelectionFieldValueInteger
    #region GetSelectionFieldValueString
    /// <summary>
    /// Get the String value for a Selection Field based upon the group type, group index, and field type
    /// </summary>
    /// <param name="k">The Key of the field</param>
    /// <returns>The string value of the field, or null if it is not found</returns>
    public string GetSelectionFieldValueString(Key k) {
      return GetSelectionFieldValueString(1, k);
      }

    public string GetSelectionFieldValueString(int iOperationID, Key k) {
      strFilter = "OperationTypeID=" + k.OperationTypeID +
        "AND GroupTypeID=" + k.GroupTypeID +
        "AND FieldTypeID=" + k.DataElementTypeID;
      if (k.GroupIndex != 0)
        strFilter = strFilter + "AND GroupIndex=" + k.GroupIndex;
      if (k.SequenceNumber != 0)
        strFilter = strFilter + "AND SequenceNumber=" + k.SequenceNumber;
      if (k.SubgroupIndex != 0)
        strFilter = strFilter + "AND SubgroupIndex=" + k.SubgroupIndex;

      drSelect = ds.OperationGroupFieldData.Select(strFilter);
      if (drSelect.Length > 0)
        return (String)drSelect[0]["StringValue"];
      return null;
      }
    #endregion GetSelectionFieldValueString
    #region DoesFieldExist
    /// <summary>
    /// Check to see whether the conditional field data related to passed in key exists in the DataSet
    /// </summary>
    /// <param name="k">The Key of the field</param>
    /// <returns>True if the relevent data is in the DataSet; otherwise false</returns>
    public bool DoesFieldExist(Key k) {
      return DoesFieldExist(1, k);
      }

    public bool DoesFieldExist(int iOperationID, Key k) {
      strFilter = "OperationTypeID=" + k.OperationTypeID +
        "AND GroupTypeID=" + k.GroupTypeID +
        "AND FieldTypeID=" + k.DataElementTypeID;
      if (k.GroupIndex != 0)
        strFilter = strFilter + "AND GroupIndex=" + k.GroupIndex;
      if (k.SequenceNumber != 0)
        strFilter = strFilter + "AND SequenceNumber=" + k.SequenceNumber;
      if (k.SubgroupIndex != 0)
        strFilter = strFilter + "AND SubgroupIndex=" + k.SubgroupIndex;

      drSelect = ds.OperationGroupFieldData.Select(strFilter);
      if (drSelect.Length > 0)
        return true;
      return false;
      }
    #endregion DoesFieldExist


    #region InitializeManagedDataElements
    /// <summary>
    /// Initialize the Data Elements being managed in the associated element list.
    /// </summary>
    /// <param name="deSource">The page element whose managed elements are initialized.</param>
    /// <param name="dopSource">The DataOperation containing the data elements.</param>
    /// <param name="dvm">The manager providing the default values.</param>
    /// <param name="abpdnl">The project names and locations.</param>
    public void InitiallizeManagedDataElements(DataElement deSource,
                                               DataOperation dopSource,
                                               DefaultValuesManager dvm,
                                               ABPDProjectNamesLocations abpdnl) {

      // Non-image elements take defaults from the default values manager. Image elements take a
      // unit default for the step's input unit set.
      foreach (DataElement de in deSource.PageManager.ManagedElements) {
        if (de.Type != TypeValues.IMAGE) {
          string val = dvm.GetDefaultValue(de, dopSource, dopSource.ABPDProjectNamesLocations);
          if (val != null) {
            if (de.IsColumn) {
              //First Column of the Major Equipment Grid
              if (de.DataElementID != 100308 &&
                de.DataElementID != 100311) {
                for (int idx = 0; idx < deSource.PageManager.PageSize; idx++) {
                  de.RowIndex = idx;
                  LoadDataElementDefaultValue(de,val);
                  }
                //End - First Column of the Major Equipment Grid
                }
              else {
                for (int idx = 0; idx < dvm.GetActivityCoefficientNumber(dopSource.ABPDProjectNamesLocations); idx++) {
                  de.RowIndex = idx;
                  val = dvm.GetDefaultValue(de, dopSource, dopSource.ABPDProjectNamesLocations);
                  LoadDataElementDefaultValue(de, val);
                  }
                }
              }
            else {
              de.RowIndex = 0;
              LoadDataElementDefaultValue(de, val);
              }
            }
          }
        else {
          string val = dvm.GetDefaultValueForUOMElement(nStepInputUOMSet, de, abpdnl);
          if (val != null) {
            if (de.IsColumn) {
              for (int idx = 0; idx < deSource.PageManager.PageSize; idx++) {
                de.RowIndex = idx;
                LoadDataElementDefaultValue(de, val);
                }
              }
            else {
              de.RowIndex = 0;
              LoadDataElementDefaultValue(de, val);
              }
            }
          }
        }
      }

    #endregion InitializeManagedDataElement

    #endregion Load Functions
    }

  #endregion Class OperationsDataManager : DatabaseResponder
  }
