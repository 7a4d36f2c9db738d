/*
 * Rewrites one operation's stored values in the step database by copying its in-memory data
 * elements into the typed StepDataSet tables and writing them through the table adapters.
 * SaveDataValues first marks the operation's existing group, field, range and conditional-logic
 * rows as deleted and writes those deletions. It then walks each data group key of the operation
 * and picks a saving path by operation type, group type and group index: dedicated helpers, grid
 * routines that number rows, or generic column and flat handling. Data elements carry a RowIndex
 * cursor and an IsProcessed flag that the branches check and set, so a later path skips an element
 * an earlier path already handled. New group rows are built lazily and added to their table only
 * after their field rows exist, and a failed final write triggers one recursive retry.
 */
namespace BelneLia.BatchPlus.DataAccessLayer
{
   using System;
   using System.Data;
   using System.Data.OleDb;
   using System.Collections.Generic;
   using System.ComponentModel;

   using ErrorReporter = BelneLia.BatchPlus.ErrorReporter.ErrorReporter;
   using ErrorLevel = BelneLia.BatchPlus.ErrorReporter.ErrorLevel;
   using ABPDTypes = BelneLia.BatchPlus.Types;
   using DatabaseResponder = BelneLia.BatchPlus.Types.DatabaseResponder;
   using Configuration = BelneLia.BatchPlus.Operations.Configuration;
   using StepDataSet = BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSet;

   public partial class OperationsDataManager : DatabaseResponder
   {
      /// <summary>
      /// Replaces all stored data for one operation in the step database: deletes its groups,
      /// fields, ranges and conditional timing rows, rebuilds them from the data elements, and
      /// writes them back. Returns false if the first write fails, if the operation row cannot be
      /// written, or if the final write fails again after one retry.
      /// </summary>
      public Boolean SaveDataValues( ABPDTypes.DataOperation dop, Configuration.ABPDProjectNamesLocations abpdpnl )
      {
         //Variable declarations for use within method
         StepDataSet.TblGroupDataRow groupRow;
         StepDataSet.TblFieldDataRow fieldRow;
         TransformationManager tManager;
         // Reused as a scratch key: it first finds the delay's uom sibling in the conditional
         // block, then holds the decoded group key on each pass of the main loop.
         ABPDTypes.Key k;
         // lastk holds the key handed to ProcessDataElementValue in the coating branch;
         // lastPredicateKeyRef holds an element's segment key while the substance-stream filter
         // looks up its database ID.
         ABPDTypes.Key lastk, lastPredicateKeyRef;
         ABPDTypes.Key key;
         List<ABPDTypes.DataElement> tDatEs;
         StepDataSet.OperationRow tOperationRow;
         StepDataSet.OperationConditionalLogicParameterRow tparameterRow;
         // Starts true and is set false by any caught write failure; the retry path overwrites it
         // with the result of the recursive call.
         bool tmpreturnvalue;

         // Emptied at the start of every call, the recursive retry included, so this save starts
         // with no entries left over from an earlier save.
         sequnceNumberDictionary.Clear();

         tmpreturnvalue = true;
         // Pointed at the step database before any table in ds is read, so the deletions and
         // adapter writes below work against that file.
         SetStepDataBase( abpdpnl.FullPathStepDatabase );

         // The seed is already 1, so the counters stay where Fill left them: new field, group and
         // range rows take IDs above the highest stored ID. The group IDs given to new rows are
         // copied into field rows before anything is written, and are written as they are, so
         // those children are tied to their group through these IDs.
         ds.TblFieldData.FieldIDColumn.AutoIncrementSeed = 1;
         ds.TblGroupData.GroupIDColumn.AutoIncrementSeed = 1;
         ds.TblRangeData.RangeIDColumn.AutoIncrementSeed = 1;

         // Only rows whose OperationID matches the operation being saved are touched; rows of
         // other operations stay as they are. Delete marks rows rather than removing stored ones,
         // so the adapters can later send the matching DELETE statements.
         foreach ( StepDataSet.TblGroupDataRow row in ds.TblGroupData )
         {
            if ( row.OperationID == dop.OperationsInstanceID )
            {
               // Field rows do not carry an operation ID, so they are found through the GroupID of
               // each group row of this operation.
               foreach ( StepDataSet.TblFieldDataRow DataRow in ds.TblFieldData.Rows )
               {
                  // Deleted rows stay in the table until the adapter writes them, and reading a
                  // current column value of a Deleted row throws in ADO.NET, so the state is
                  // checked before GroupID is read.
                  if ( DataRow.RowState != DataRowState.Deleted && DataRow.GroupID == row.GroupID )
                  {
                     DataRow.Delete();
                  }
               }

               // Range rows are tied to groups the same way as field rows and get the same
               // deleted-state guard.
               foreach ( StepDataSet.TblRangeDataRow DataRow in ds.TblRangeData )
               {
                  if ( DataRow.RowState != DataRowState.Deleted && DataRow.GroupID == row.GroupID )
                  {
                     DataRow.Delete();
                  }
               }

               // The group row is marked deleted only after all of its field and range rows, so
               // every child is found through a group that is still readable.
               row.Delete();
            }
         }

         // Conditional logic rows hang off the operation directly rather than a group, so they are
         // matched by CurrentOperationID; they are rebuilt from group 200500 further on.
         foreach ( StepDataSet.OperationConditionalLogicParameterRow row in ds.OperationConditionalLogicParameter )
         {
            if ( row.CurrentOperationID == dop.OperationsInstanceID )
            {
               if ( row.RowState != DataRowState.Deleted )
               {
                  row.Delete();
               }
            }
         }

         // Deletions are written children first: fields and ranges, then groups, then conditional
         // rows. The final write near the end uses the opposite order, groups before their fields
         // and ranges.
         try
         {
            fieldTableAdapter.Update( ds.TblFieldData );
            rangeTableAdapter.Update( ds.TblRangeData );
            groupTableAdapter.Update( ds.TblGroupData );
            this.conditionalLogicTblAdapter.Update( ds.OperationConditionalLogicParameter );
         }

         catch ( System.Exception updateExc )
         {
            // If any deletion write fails, the method returns false at once and builds no new
            // rows, so nothing new is written for this operation in this call.
            ErrorReporter.ReportError( "Operation Data Manager", ErrorLevel.Error, updateExc.Message, true, true, true );
            tmpreturnvalue = false;
            return tmpreturnvalue;
         }

         // Lets the OLE DB provider release its pooled objects once the last underlying connection
         // closes, after the deletion writes are done.
         OleDbConnection.ReleaseObjectPool();

         // One TransformationManager serves every helper in this save, both for database ID
         // lookups and for the grid and flat save routines.
         tManager = new TransformationManager();

         // Determine Conditional Recipe Level Flag for Conditional Reaction Times
         tDatEs = dop.GetDataElementsByGroup( 200500, 0, true, true );

         // With no elements in group 200500, no conditional logic row is created, and the rows
         // deleted above stay gone.
         if ( tDatEs.Count > 0 )
         {
            tparameterRow = null;
            // Only column elements are handled: each grid row of a column yields at most one
            // parameter row, built from the associated elements read at that row.
            foreach ( ABPDTypes.DataElement de in tDatEs )
            {
               if ( de.IsColumn == true )
               {
                  // Example: a column with Count 2 whose row 0 holds IsRecipeLevel 5 and Delay 10
                  // with a uom, while row 1 holds nothing entered or loaded, yields one parameter
                  // row (OperationParameterID 5, Delay 10, DelayUOM from the sibling) and nothing
                  // for row 1.
                  for ( int i = 0; i < de.Count; i++ )
                  {
                     foreach ( ABPDTypes.DataElement row in de.AssociatedElements )
                     {
                        // Each associated element is moved to grid row i before its flags and
                        // value are read, so the checks and values below refer to that row.
                        row.RowIndex = i;

                        if ( row.IsProcessed == false )
                        {
                           if (
                              row.IsUserValue == true
                                  ||
                              row.IsLoadedValue == true
                                   )
                           {
                              // The parameter row is created only when the first entered or loaded
                              // value of this grid row shows up, and it always starts as
                              // Starts-After for this operation.
                              if ( tparameterRow == null )
                              {
                                 tparameterRow = ds.OperationConditionalLogicParameter.NewOperationConditionalLogicParameterRow();

                                 tparameterRow.CurrentOperationID = dop.OperationsInstanceID;
                                 tparameterRow.ConditionalLogic = "Starts-After";
                              }

                              // GetValueLong returns a nullable long and the explicit cast to int
                              // needs it to hold a value.
                              if ( row.DataElementID == 100823 ) // IsRecipeLevel
                              {
                                 tparameterRow.OperationParameterID = ( int ) row.GetValueLong();
                                 row.IsProcessed = true;
                              }
                              else if (
                                           // Delay has two inputs that are saved separately:
                                           // the time value and its units (uom)
                                           row.DataElementID == 100145
                                           && 
                                           row.Key.Type.ToLower() == "double"
                                      )
                              {
                                 // Only the double-typed key of element 100145 is the delay time;
                                 // the uom-typed key of the same element ID is the units, handled
                                 // in the branch after next.
                                 tparameterRow.Delay = Convert.ToDouble( row.GetValueDouble().Value );
                                 row.IsProcessed = true;

                                 #region 2nd Optional UOM Call
                                 // A zero delay skips the sibling lookup. The uom element then
                                 // stays unprocessed and, if it is met later in this grid row, the
                                 // uom branch below stores it in DelayUOM.
                                 if ( tparameterRow.Delay != 0 )
                                 {
                                    // The sibling key is a copy of the delay's segment key with
                                    // only its Type switched to uom, so it points at the units
                                    // element of the same delay.
                                    k = new ABPDTypes.Key( row.Key.EncodedKeySegmentType );
                                    k.Type = "uom";

                                    ABPDTypes.DataElement tDataElement = dop.DataElements[k.EncodedKeySegmentType];
                                    // The sibling is moved to the same grid row so its Value is
                                    // the unit chosen for this delay.
                                    tDataElement.RowIndex = i;

                                    tparameterRow.DelayUOM = tDataElement.Value;
                                    // Marking the sibling processed keeps the uom branch below
                                    // from handling it again when the loop reaches it in this grid
                                    // row.
                                    tDataElement.IsProcessed = true;
                                 }
                                 #endregion
                              }
                              else if (
                                           // Units (uom) of the delay time
                                           row.DataElementID == 100145
                                           && 
                                           row.Key.Type.ToLower() == "uom"
                                       )
                              {
                                 // Reached when the units element is met before the delay time, or
                                 // when a zero delay skipped the sibling lookup.
                                 tparameterRow.DelayUOM = row.Value;

                                 row.IsProcessed = true;
                              }
                           }
                        }
                     }

                     // The row is added after all associated elements of grid row i have been
                     // seen, so one grid row maps to one parameter row.
                     if ( tparameterRow != null )
                     {
                        ds.OperationConditionalLogicParameter.AddOperationConditionalLogicParameterRow( tparameterRow );
                     }

                     // Reset per grid row so the next row starts a fresh parameter row instead of
                     // extending this one.
                     tparameterRow = null;
                  }
               }
            }
         }

         // End of Conditional Recipe level flag

         foreach ( ulong value in dop.DataGroupsConciseKeysList )
         {
            // Each concise key decodes into operation type, group type and group index, which
            // select the saving path below.
            k = new ABPDTypes.Key( value );

            // Both true flags are passed to GetDataElementsByGroup for every group here and for
            // the 200500 lookup above; the list is then passed to RemoveDataElementsByGroupType
            // together with the group type before filtering.
            tDatEs = dop.GetDataElementsByGroup( k.GroupTypeID, k.GroupIndex, true, true );
            RemoveDataElementsByGroupType( tDatEs, k.GroupTypeID );

            List<ABPDTypes.DataElement> preFilteredDataElementsInGroup = new List<ABPDTypes.DataElement>();
            // These locals are reset for every group so no group row or key from the previous
            // group can leak into this one.
            lastk = null;
            lastPredicateKeyRef = null;
            key = null;

            groupRow = null;
            fieldRow = null;

            // Looked up on every pass; the 200509 and 200511 branches write ModelTypeID and
            // RecipeText into this row, which the operation adapter stores after the loop.
            tOperationRow = ds.Operation.FindByOperationID( dop.OperationsInstanceID );

            if ( tDatEs.Count > 0 )
            {
               // This code filters the DataElements that the logic below needs to work with. Earlier logic created all the substance stream dataElements, regardless of whether they were selected or not. This is not clean because the same group can have more than one stream but because of this they all are showing up in the code that needs to work only with selected streams

               // the substance stream dataelements have a special property called AllPredicatesSection that tells if they have all predicated selected. If they do not have all the predicates selected, then they do not need to be processed in the next few lines of code
               foreach ( ABPDTypes.DataElement tDE in tDatEs )
               {
                  // non materials don't have the AllPredicate dataElement. So, they can be added
                  if ( tDE.AllPredicatesSelected == true )
                  {
                     if ( tDE.DataElementID >= 100700 ) // Since substances have a HAveSubstance dataElement
                     {
                        // The segment key of the element is turned into a database ID; a null
                        // result means no stored ID exists for the stream.
                        lastPredicateKeyRef = new ABPDTypes.Key( tDE.Key.EncodedKeySegmentType );
                        key = tManager.GetDatabaseID( lastPredicateKeyRef );

                        if ( key != null ) // For Substance Streams the ID are properly retrieved so this element can be added because a substance is selected
                        {
                           preFilteredDataElementsInGroup.Add( tDE );
                        }
                        else // nothing is in the database for this selectable stream, so see if it is a manual substance
                        {
                           if ( IsManualTransform( lastPredicateKeyRef ) )
                           {
                              preFilteredDataElementsInGroup.Add( tDE );
                           }
                           else if ( tDE.IsColumn ) // nothing is selected in the stream, so the elements are only marked as processed
                           {
                              // Every grid row of the column is marked processed, so none of it is
                              // written by any later path for this group.
                              for ( int i = 0; i < tDE.Count; i++ )
                              {
                                 tDE.RowIndex = i;
                                 tDE.IsProcessed = true;
                              }
                           }
                           else // Material group streams that are not columns
                           {
                              tDE.IsProcessed = true;
                           }
                        }
                     }
                     else // the rest of the dataelements are added since they don't have substance and don't have a predicate dataElement
                     {
                        preFilteredDataElementsInGroup.Add( tDE );
                     }
                  }
               }
            }

            // The filtered list only decides whether the group is saved at all. With no element
            // passing, the whole group is skipped; otherwise the branches below work on the full
            // tDatEs list.
            if ( preFilteredDataElementsInGroup != null )
            {
               if ( preFilteredDataElementsInGroup.Count > 0 )
               {
                  // The || short-circuits: SaveEmissionDevice is called only when
                  // SaveEmissionValue returns false, and a true from either skips every other path
                  // for this group.
                  if ( SaveEmissionValue(  k, tDatEs, dop, tManager ) || SaveEmissionDevice(  k, tDatEs, dop, tManager ) )
                  {
                     continue;
                  }

                  // This call does not end the group: after SaveMultipleTransferData the group
                  // still goes through the coating check and the operating-instruction chain.
                  // groupRow and fieldRow are null here and passed by value.
                  if (
                         k.OperationTypeID == 45
                         && ( k.GroupTypeID == 200009 || k.GroupTypeID == 200158 )
                     )
                  {
                     SaveMultipleTransferData( tDatEs, dop, groupRow, fieldRow, k, tManager );
                  }

                  // Coating groups 200128 and 200129 go to SavePanAndFluidBedCoatingGroup; group
                  // 200108 is handled inline, and any other group skips both.
                  if ( ( k.OperationTypeID == 74 ) && ( k.GroupTypeID == 200128 || k.GroupTypeID == 200129 ) )
                  {
                     //handle special case for pan and fluid bed coating process
                     SavePanAndFluidBedCoatingGroup( tDatEs, dop, groupRow, fieldRow, k, tManager );
                  }
                  else if ( k.OperationTypeID == 74 && k.GroupTypeID == 200108 ) // Coating Process Step for both
                  {
                     // Checked and Reviewed elements are only marked processed, so they produce no
                     // field rows in this branch.
                     foreach ( ABPDTypes.DataElement row in tDatEs )
                     {
                        if ( row.Key.DataElementTypeID == 100928 ) // Checked
                        {
                           row.IsProcessed = true;
                        }
                        else if ( row.Key.DataElementTypeID == 100929 ) // Reviewed
                        {
                           row.IsProcessed = true;
                        }
                        else
                        {
                           // For material elements above 100800 the key passed on is the database
                           // ID from the TransformationManager; for the rest it is the element's
                           // own key.
                           if ( row.Key.DataElementTypeID > 100800 ) //Materials
                           {
                              lastk = tManager.GetDatabaseID( row.Key );
                           }
                           else
                           {
                              lastk = row.Key;
                           }

                           if ( row.IsProcessed == false )
                           {
                              if (
                                 row.IsUserValue == true
                                     ||
                                 row.IsLoadedValue == true
                                   )
                              {
                                 // One group row is created on the first entered or loaded value
                                 // and reused for every later field of the group.
                                 if ( groupRow == null )
                                 {
                                    groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                    groupRow.OperationID = dop.OperationsInstanceID;
                                    groupRow.GroupTypeID = row.DataGroup.GroupID;

                                    // An index of 0 is not written, so the column keeps its
                                    // default value in that case.
                                    if ( row.DataGroup.GroupIndex != 0 )
                                    {
                                       groupRow.GroupIndex = row.DataGroup.GroupIndex;
                                    }
                                 }

                                 fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                 // AutoIncrement IDs are given by NewTblGroupDataRow, so the group
                                 // row already has the GroupID its fields copy even though it is
                                 // not yet in the table.
                                 fieldRow.GroupID = groupRow.GroupID;

                                 ProcessDataElementValue( row, fieldRow, dop, ds, lastk );

                              }
                           }
                        }
                     }

                     // The group row goes into the table only after all of its field rows were
                     // made, and is then cleared for the next path.
                     if ( groupRow != null )
                     {
                        ds.TblGroupData.AddTblGroupDataRow( groupRow );
                        groupRow = null;
                     }
                  }

                  // A true from SaveOperatingInstructionCheckBox skips the whole chain. Otherwise
                  // the first helper that returns true wins; groupRow comes back by ref and is
                  // added if the helper left one. SaveEncapsulateProperties receives fieldRow by
                  // value.
                  if ( !SaveOperatingInstructionCheckBox( k, tDatEs, dop ) )
                  {
                     //Packaging and Material Gridview InFill Group
                     if ( SavePackagingMaterialGridInFill( k, tDatEs, dop, tManager, ref groupRow, ref fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else if ( SaveEncapsulateProperties( k, tDatEs, dop, tManager, ref groupRow, fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else if ( SaveCompositionGroupWTwoGrids( k, tDatEs, dop, tManager, ref groupRow, ref fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else if ( SaveEquipmentService( k, tDatEs, dop, tManager, ref groupRow, ref fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else if ( SaveRelVolatilityStopCondInDistill( k, tDatEs, dop, tManager, ref groupRow, ref fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else if ( SaveRelVolatilityStopCondInConcentrate( k, tDatEs, dop, tManager, ref groupRow, ref fieldRow ) )
                     {
                        if ( groupRow != null )
                        {
                           ds.TblGroupData.AddTblGroupDataRow( groupRow );
                           groupRow = null;
                        }
                     }
                     else
                     {
                        // For 200509 the model type is stored, then the else below ends the pass.
                        // Every group at or above 200500 other than 200511 ends the pass there,
                        // and 200511 falls through to the general branching.
                        if ( k.GroupTypeID >= 200500 )
                        {
                           if ( k.GroupTypeID == 200509 )
                           {
                              // Builds the key of element 100107 in group 200509 for this
                              // operation type and looks it up by EncodedKeySegmentType; its value
                              // becomes the operation row's ModelTypeID.
                              ABPDTypes.Key kde = new ABPDTypes.Key( 2, k.OperationTypeID, 0, 200509, 100107 );

                              ABPDTypes.DataElement de = dop.DataElements[kde.EncodedKeySegmentType];

                              if ( de.IsProcessed == false )
                              {
                                 // Set only when the element is still unprocessed, and marked
                                 // processed afterwards.
                                 tOperationRow.ModelTypeID = ( int ) de.GetValueLong();
                                 de.IsProcessed = true;
                              }
                           }

                           // After storing RecipeText, group 200511 matches none of the specific
                           // branches below and ends in the generic flat save.
                           if ( k.GroupTypeID == 200511 ) // ANSI Configuration Recipe Text
                           {
                              ABPDTypes.Key kde = new ABPDTypes.Key( 3, k.OperationTypeID, 0, 200511, 100109 );

                              ABPDTypes.DataElement de = dop.DataElements[kde.EncodedKeySegmentType];

                              if ( de.IsProcessed == false )
                              {
                                 tOperationRow.RecipeText = de.Value;
                                 de.IsProcessed = true;
                              }
                           }
                           else
                           {
                              // Skips the rest of this pass for every group type from 200500
                              // upward except 200511.
                              continue;
                           }
                        }

                        // tDatEs is never empty here, since the filtered list has entries and is
                        // drawn from it, so taking the first element does not overrun.
                        if ( k.GroupTypeID == 200004 || ( k.GroupTypeID == 200011 && k.GroupIndex == 0 ) || ( k.GroupTypeID == 200009 && k.OperationTypeID == 63 ) )
                        {
                           ABPDTypes.DataElement tDataElement = tDatEs[0];

                           List<ABPDTypes.DataElement> tBasket = new List<ABPDTypes.DataElement>();
                           List<ABPDTypes.DataElement> tFlowS = new List<ABPDTypes.DataElement>();
                           List<ABPDTypes.DataElement> tGrid3 = new List<ABPDTypes.DataElement>();

                           // Only the first element is inspected: when it is a column, its
                           // associated elements are split by their own group type into basket,
                           // flow and third-grid lists.
                           if ( tDataElement.IsColumn == true )
                           {
                              foreach ( ABPDTypes.DataElement q in tDataElement.AssociatedElements )
                              {
                                 if ( q.Key.GroupTypeID == 200004 )
                                 {
                                    tBasket.Add( q );
                                 }
                                 else if ( q.Key.GroupTypeID == 200011 )
                                 {
                                    tFlowS.Add( q );
                                 }
                                 else if ( q.Key.GroupTypeID == 200009 )
                                 {
                                    tGrid3.Add( q );
                                 }
                              }

                              // The grid routine receives groupRow by value, so it always starts
                              // from null.
                              groupRow = null;

                              if ( tBasket.Count > 0 )
                              {
                                 // The basket list gets 400 when dop.OperationID is 12 and 100
                                 // otherwise; the flow list always gets 100 and the third grid
                                 // 300.
                                 if ( dop.OperationID == 12 )// Transfer | Partial Defined Transfer
                                 {
                                    ProcessGridWSequenceNumber( tBasket, groupRow, ds, fieldRow, dop, tManager, 400 );
                                 }
                                 else
                                 {
                                    ProcessGridWSequenceNumber( tBasket, groupRow, ds, fieldRow, dop, tManager, 100 );
                                 }
                              }

                              if ( tFlowS.Count > 0 )
                              {
                                 ProcessGridWSequenceNumber( tFlowS, groupRow, ds, fieldRow, dop, tManager, 100 );
                              }

                              if ( tGrid3.Count > 0 )
                              {
                                 ProcessGridWSequenceNumber( tGrid3, groupRow, ds, fieldRow, dop, tManager, 300 );
                              }
                           }
                           else
                           {
                              //Adding a grouping of data for Healing And Drying Rates to group to CabinetLoad(Index 0) Group
                              if ( k.OperationTypeID == 88 && k.GroupIndex == 0 )
                              {
                                 Int32 groupIndex = 0;

                                 ABPDTypes.Key tkdeEquipmentResource = new ABPDTypes.Key( 2, 88, 0, 200004, 100041 ); //Equipment Resource

                                 ABPDTypes.DataElement tdeEquipmentResource = dop.DataElements[tkdeEquipmentResource.EncodedKeySegmentType];

                                 // Example: an Equipment Resource element with a user or loaded
                                 // value puts every field of this group under GroupIndex 300075;
                                 // with neither flag set they go under 300076.
                                 if ( tdeEquipmentResource.IsUserValue == true || tdeEquipmentResource.IsLoadedValue == true )
                                 {
                                    groupIndex = 300075; //Healing Rates Grouping
                                 }
                                 else
                                 {
                                    groupIndex = 300076;//Drying Rates Grouping
                                 }

                                 // Unlike the generic path, the group index here comes from the
                                 // resource check above, not from the element's data group.
                                 foreach ( ABPDTypes.DataElement q in tDatEs )
                                 {
                                    if ( q.IsProcessed == false )
                                    {
                                       if ( q.IsUserValue == true || q.IsLoadedValue == true )
                                       {
                                          if ( groupRow == null )
                                          {
                                             groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                             groupRow.OperationID = dop.OperationsInstanceID;
                                             groupRow.GroupTypeID = q.DataGroup.GroupID;
                                             groupRow.GroupIndex = groupIndex;

                                          }

                                          fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                          fieldRow.GroupID = groupRow.GroupID;

                                          // Elements 100885 and 100886 are stored as FieldTypeID
                                          // 100019 with a long value, added to the table and
                                          // marked processed here; every other element goes
                                          // through ProcessDataElementValue.
                                          if ( q.DataElementID == 100885 || q.DataElementID == 100886 )
                                          {
                                             fieldRow.FieldTypeID = 100019; //DataGroup constraint
                                             fieldRow.LongValue = ( int ) q.GetValueLong();
                                             ds.TblFieldData.AddTblFieldDataRow( fieldRow );
                                             q.IsProcessed = true;
                                          }
                                          else
                                          {
                                             ProcessDataElementValue( q, fieldRow, dop, ds, tManager );
                                          }
                                       }
                                    }
                                 }
                              }
                              else
                              {
                                 //Nothing special, Add data to current group, it has only 1 row
                                 foreach ( ABPDTypes.DataElement q in tDatEs )
                                 {
                                    // One group row collects every entered or loaded element of
                                    // this group, taking its type and non-zero index from the
                                    // first such element.
                                    if ( q.IsProcessed == false )
                                    {
                                       if ( q.IsUserValue == true || q.IsLoadedValue == true )
                                       {
                                          if ( groupRow == null )
                                          {
                                             groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                             groupRow.OperationID = dop.OperationsInstanceID;
                                             groupRow.GroupTypeID = q.DataGroup.GroupID;


                                             if ( q.DataGroup.GroupIndex != 0 )
                                             {
                                                groupRow.GroupIndex = q.DataGroup.GroupIndex;
                                             }
                                          }

                                          fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                          fieldRow.GroupID = groupRow.GroupID;

                                          ProcessDataElementValue( q, fieldRow, dop, ds, tManager );
                                       }
                                    }
                                 }
                              }

                              // Shared by both non-column paths: the group row is added once,
                              // after all of its fields.
                              if ( groupRow != null )
                              {
                                 ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                 groupRow = null;
                              }
                           }
                        }
                        else if ( k.GroupTypeID == 200124 ) // Comment Data
                        {
                           // Only the first element's associated elements are saved as comments,
                           // and only when there are any.
                           List<ABPDTypes.DataElement> tComments = tDatEs[0].AssociatedElements;

                           if ( tComments.Count > 0 )
                           {
                              SaveCommentData( tComments, groupRow, ds, fieldRow, dop, tManager, 0 );
                           }
                        }
                        else if ( k.GroupTypeID == 200014 ) // New Cleaning with PFD support
                        {
                           // Column elements are walked grid row by grid row; non-column elements
                           // are saved once each, with a subgroup index chosen by the model type.
                           foreach ( ABPDTypes.DataElement q in tDatEs )
                           {
                              if ( q.IsColumn == true )
                              {
                                 // Field rows of a column get SubGroupIndex i + 1, so grid rows
                                 // are numbered from 1: a column with Count 3 gives subgroups 1, 2
                                 // and 3.
                                 for ( int i = 0; i < q.Count; i++ )
                                 {
                                    foreach ( ABPDTypes.DataElement row in q.AssociatedElements )
                                    {
                                       row.RowIndex = i;

                                       if ( row.IsProcessed == false )
                                       {
                                          if (
                                             row.IsUserValue == true
                                                 ||
                                             row.IsLoadedValue == true
                                               )
                                          {
                                             if ( groupRow == null )
                                             {
                                                groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                                groupRow.OperationID = dop.OperationsInstanceID;
                                                groupRow.GroupTypeID = row.DataGroup.GroupID;

                                                if ( row.DataGroup.GroupIndex != 0 )
                                                {
                                                   groupRow.GroupIndex = row.DataGroup.GroupIndex;
                                                }
                                             }

                                             fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                             fieldRow.GroupID = groupRow.GroupID;
                                             fieldRow.SubGroupIndex = i + 1;

                                             ProcessDataElementValue( row, fieldRow, dop, ds, tManager );
                                          }
                                       }
                                    }
                                 }
                              }
                              else
                              {
                                 if ( q.IsProcessed == false )
                                 {
                                    if ( q.IsUserValue == true || q.IsLoadedValue == true )
                                    {
                                       if ( groupRow == null )
                                       {
                                          groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                          groupRow.OperationID = dop.OperationsInstanceID;
                                          groupRow.GroupTypeID = q.DataGroup.GroupID;

                                          if ( q.DataGroup.GroupIndex != 0 )
                                          {
                                             groupRow.GroupIndex = q.DataGroup.GroupIndex;
                                          }
                                       }

                                       fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                       fieldRow.GroupID = groupRow.GroupID;

                                       // These are the codes for when to assign 1 or 2
                                       // to subgroup index, when the user has selected
                                       // the radio buttons. There are 2 radio buttons 
                                       // per operation, so 4 dataelements will be effected:
                                       // Product|Minimum Cleaning Temperature (in this case
                                       // it is Construction Material | minimum Temperature)
                                       // Product|Minimum Cleaning Time
                                       // Construction Material|Minimum Cleaning Time
                                       // Construction Material|Minimum Cleaning Temperature

                                       ABPDTypes.Key kde = new ABPDTypes.Key( 2, 32, 0, 200509, 100107 ); //Model Type
                                       // The model type key is built with operation type 32
                                       // whatever the current operation type is, and it is read
                                       // again for every element. A null value never equals 89, so
                                       // no subgroup index is set then.
                                       long? modelTypeID = dop.DataElements[kde.EncodedKeySegmentType].GetValueLong();

                                       // Example: with model type 89, elements 100893 and 100890
                                       // get subgroup 1 and 100894 and 100887 get subgroup 2;
                                       // every other element, or any model type other than 89,
                                       // leaves the subgroup unset.
                                       if ( modelTypeID == 89 )
                                       {
                                          if ( q.DataElementID == 100893 ) // Construction Material Cleaning Time
                                          {
                                             fieldRow.SubGroupIndex = 1;
                                          }

                                          if ( q.DataElementID == 100890 ) // Construction Material Cleaning Temperature
                                          {
                                             fieldRow.SubGroupIndex = 1;
                                          }

                                          if ( q.DataElementID == 100894 ) // Product Cleaning Time
                                          {
                                             fieldRow.SubGroupIndex = 2;
                                          }

                                          if ( q.DataElementID == 100887 ) // Product Cleaning Temperature
                                          {
                                             fieldRow.SubGroupIndex = 2;
                                          }
                                       }

                                       ProcessDataElementValue( q, fieldRow, dop, ds, tManager );
                                    }
                                 }
                              }
                           }

                           if ( groupRow != null )
                           {
                              groupRow.GetTblFieldDataRows();

                              ds.TblGroupData.AddTblGroupDataRow( groupRow );
                              groupRow = null;
                           }
                        }
                        else
                        {
                           // *******************************************************
                           // This section of code is performing Time Step separation
                           // *******************************************************
                           if (
                                  k.OperationTypeID == 90
                                  && (
                                      ( k.GroupTypeID == 200155 )  // distillation new grid group
                                      || ( k.GroupTypeID == 200009 )     // distillation condenser group
                                      || ( k.GroupTypeID == 200096 )     // concentrate group
                                     )
                              )
                           {
                              // Defaults to true; only a non-empty Separation Type other than
                              // "Percent Separation" turns it off, so an empty or null value still
                              // counts as percent separation. The flag is used only for group
                              // 200096.
                              bool percentSeparationSelected = true;

                              //Get the Separation Type
                              ABPDTypes.DataElement SeparationType = dop.DataElements[905150009983];

                              if ( !string.IsNullOrEmpty( SeparationType.Value ) && SeparationType.Value != "Percent Separation" )
                              {
                                 percentSeparationSelected = false;
                              }

                              // Split elements are written here with the predicate key passed to
                              // ProcessDataElementValue; every other element of the group goes
                              // through SaveFlatData, which shares the same groupRow by ref.
                              if ( k.GroupTypeID == 200155 ) // Distillation New Grid
                              {
                                 groupRow = null;

                                 if ( tDatEs.Count > 0 )
                                 {
                                    foreach ( ABPDTypes.DataElement row in tDatEs )
                                    {
                                       if
                                       (
                                           row.DataElementID == 100936 //  Cumulative Split
                                           || row.DataElementID == 100937 //  Individual Split
                                       )

                                       {
                                          // The predicate key is rebuilt for each element but
                                          // depends only on the operation type and group type.
                                          ABPDTypes.Key predKey = new ABPDTypes.Key( 3, k.OperationTypeID, 0, k.GroupTypeID, 100099 ); //Materials Represent Component or Layer Predicate

                                          // Besides the usual unprocessed and user-or-loaded
                                          // tests, a null Value keeps the split element out.
                                          if ( row.IsProcessed == false && ( row.IsUserValue == true || row.IsLoadedValue == true ) && row.Value != null )
                                          {
                                             if ( groupRow == null )
                                             {
                                                groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                                groupRow.OperationID = dop.OperationsInstanceID;
                                                groupRow.GroupTypeID = row.DataGroup.GroupID;

                                                if ( row.DataGroup.GroupIndex != 0 )
                                                {
                                                   groupRow.GroupIndex = row.DataGroup.GroupIndex;
                                                }
                                             }

                                             fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                             fieldRow.GroupID = groupRow.GroupID;

                                             ProcessDataElementValue( row, fieldRow, dop, ds, predKey );
                                          }
                                       }
                                       else //  Manner of Operation, 
                                            //  Base Separation On,
                                            //  Product of Interest,
                                            //  Condensors Disposition
                                       {
                                          SaveFlatData( row, dop, ds, tManager, ref groupRow, ref fieldRow );
                                       }
                                    }
                                 }

                                 if ( groupRow != null )
                                 {
                                    ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                    groupRow = null;
                                 }
                              }
                              // Under percent separation the compositions are passed to the grid
                              // routine sorted into layer order; otherwise the same grid routine
                              // runs without them.
                              if ( k.GroupTypeID == 200096 ) //concentrate grid group
                              {
                                 if ( percentSeparationSelected )
                                 {
                                    groupRow = null;

                                    if ( tDatEs.Count > 0 )
                                    {
                                       // Layer compositions are put in the order of the layer
                                       // names in the 200096/100788 column. A layer name with no
                                       // computed composition gets an empty LayerData entry, so
                                       // the positions still line up with the column rows. With no
                                       // composition at all the transform gives null: every layer
                                       // name then gets an empty entry.
                                       List<ABPDTypes.LayerData> layerCompositions = TransformComponentWiseCompositionToLayerComposition( tDatEs ) ?? new List<ABPDTypes.LayerData>();
                                       // The layer names come from element 100788 of group 200096,
                                       // looked up with dop.OperationID as the operation part of
                                       // the key.
                                       ABPDTypes.DataElement de = dop.DataElements[new ABPDTypes.Key( 3, dop.OperationID, 0, 200096, 100788 ).EncodedKeySegmentType];
                                       List<string> deValues = new List<string>();

                                       // The column is read row by row through RowIndex, so
                                       // deValues holds the layer names in row order.
                                       for ( int i = 0; i < de.Count; i++ )
                                       {
                                          de.RowIndex = i;
                                          deValues.Add( de.Value );
                                       }

                                       List<ABPDTypes.LayerData> sort = new List<ABPDTypes.LayerData>();

                                       // Example: layer names A, B, C with compositions computed
                                       // for C and A give the order A, an empty B entry, C. A name
                                       // that appears twice gets the first matching composition
                                       // both times, and compositions whose name is not in the
                                       // column are left out.
                                       foreach ( string layerName in deValues )
                                       {
                                          bool found = false;

                                          foreach ( ABPDTypes.LayerData layer in layerCompositions )
                                          {
                                             if ( layer.LayerName == layerName )
                                             {
                                                sort.Add( layer );
                                                found = true;
                                                break;
                                             }
                                          }

                                          if ( found == false )
                                          {
                                             ABPDTypes.LayerData lData = new ABPDTypes.LayerData();
                                             lData.LayerName = layerName;
                                             sort.Add( lData );
                                          }
                                       }

                                       // Sequence base 500, the same value the non-percent and
                                       // condenser paths pass.
                                       ProcessGridWSequenceNumber( tDatEs, groupRow, ds, fieldRow, dop, tManager, 500, sort );
                                    }

                                    if ( groupRow != null )
                                    {
                                       ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                       groupRow = null;
                                    }
                                 }
                                 else
                                 {
                                    // Without percent separation no layer list is built and the
                                    // grid routine gets only the elements.
                                    groupRow = null;

                                    if ( tDatEs.Count > 0 )
                                    {
                                       ProcessGridWSequenceNumber( tDatEs, groupRow, ds, fieldRow, dop, tManager, 500 );
                                    }

                                    if ( groupRow != null )
                                    {
                                       ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                       groupRow = null;
                                    }
                                 }
                              }
                              else if ( k.GroupTypeID == 200009 ) // Distillation | Condenser Group
                              {
                                 {
                                    // Condenser grids always use sequence base 500, whatever
                                    // separation type is chosen.
                                    groupRow = null;

                                    if ( tDatEs.Count > 0 )
                                    {
                                       ProcessGridWSequenceNumber( tDatEs, groupRow, ds, fieldRow, dop, tManager, 500 );
                                    }

                                    if ( groupRow != null )
                                    {
                                       ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                       groupRow = null;
                                    }
                                 }
                              }
                           }
                           else if (
                                        k.OperationTypeID == 12
                                        && (
                                            ( k.GroupTypeID == 200009 && k.GroupIndex == 0 ) ||
                                              ( k.GroupTypeID == 200001 ) || ( k.GroupTypeID == 200076 )
                                            )
                                    )
                           {
                              // Because this branch comes before the long group list below,
                              // operation 12's groups 200001 and 200076 are saved as numbered
                              // grids with base 300, not by the column path.
                              groupRow = null;

                              if ( tDatEs.Count > 0 )
                              {
                                 ProcessGridWSequenceNumber( tDatEs, groupRow, ds, fieldRow, dop, tManager, 300 );
                              }

                              if ( groupRow != null )
                              {
                                 ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                 groupRow = null;
                              }
                           }
                           else if ( k.GroupTypeID == 200157 ) // Specify Distribution Group
                           {
                              // Specify Distribution grids use sequence base 600; no group row is
                              // added afterwards in this branch.
                              groupRow = null;


                              if ( tDatEs.Count > 0 )
                              {
                                 ProcessGridWSequenceNumber( tDatEs, groupRow, ds, fieldRow, dop, tManager, 600 );
                              }
                           }
                           else if ( k.GroupTypeID == 200085 ) // Side Discharge Grid
                           {
                              {
                                 // The Tap Number element is looked up by EncodedKey, so it is
                                 // handled even when it is not among the filtered group elements.
                                 ABPDTypes.DataElement TapNumber = dop.DataElements[new ABPDTypes.Key( 1, k.OperationTypeID, k.GroupIndex, k.GroupTypeID, 100190 ).EncodedKey]; // Tap Number

                                 // When the element is not in the list it is saved here on its
                                 // own; otherwise the loop below handles it.
                                 if ( tDatEs.Contains( TapNumber ) == false )
                                 {
                                    // With its predicate selected, the tap number is forced to 1,
                                    // and if it had neither flag it is marked as a user value, so
                                    // it passes the user-or-loaded test that this method applies
                                    // to values.
                                    if ( TapNumber.Predicate != null && TapNumber.IsPredicateSelected )
                                    {
                                       TapNumber.SetValue( 1d );

                                       if ( TapNumber.IsUserValue == false && TapNumber.IsLoadedValue == false )
                                       {
                                          TapNumber.IsUserValue = true;
                                       }
                                    }

                                    SaveFlatData( TapNumber, dop, ds, tManager, ref groupRow, ref fieldRow );
                                 }

                                 // Each unprocessed element goes to SaveFlatData, which shares one
                                 // groupRow by ref; a Tap Number among them first gets the same
                                 // forcing to 1.
                                 foreach ( ABPDTypes.DataElement row in tDatEs )
                                 {
                                    if ( row.IsProcessed == false )
                                    {
                                       if ( row.DataElementID == 100190 ) //Tap Number
                                       {
                                          if ( row.Predicate != null && row.IsPredicateSelected )
                                          {
                                             row.SetValue( 1d );

                                             if ( row.IsUserValue == false && row.IsLoadedValue == false )
                                             {
                                                row.IsUserValue = true;
                                             }
                                          }
                                       }

                                       SaveFlatData( row, dop, ds, tManager, ref groupRow, ref fieldRow );
                                    }
                                 }

                                 if ( groupRow != null )
                                 {
                                    ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                    groupRow = null;
                                 }
                              }
                           }
                           else if (
                                        k.GroupTypeID == 200003
                                        || k.GroupTypeID == 200001
                                        || k.GroupTypeID == 200070
                                        || k.GroupTypeID == 200082
                                        || k.GroupTypeID == 200089
                                        || k.GroupTypeID == 200121
                                        || k.GroupTypeID == 200120
                                        || k.GroupTypeID == 200122
                                        || k.GroupTypeID == 200081
                                        || k.GroupTypeID == 200016
                                        || k.GroupTypeID == 200023
                                        || k.GroupTypeID == 200054
                                        || k.GroupTypeID == 200015
                                        || ( k.GroupTypeID == 200088 && ( dop.OperationID == 16 || dop.OperationID == 19 ) ) // Start Operation
                                        || ( k.GroupTypeID == 200076 || k.GroupTypeID == 200095 || k.GroupTypeID == 200087 || k.GroupTypeID == 200092 || k.GroupTypeID == 200096 )  //Resources and Cleaning for Distillation New Grid, 
                                                                                                                                                                                   //Concentrate(Unit Op takes Consistant and I/O feeds and returns different amounts) and  Bilayer removed. 
                                   )
                           {
                              // Column elements give one field row per grid row and associated
                              // element, numbered with SubGroupIndex i + 1; every other element
                              // goes to SaveFlatData, sharing the same group row.
                              foreach ( ABPDTypes.DataElement row in tDatEs )
                              {
                                 if ( row.IsColumn == true )
                                 {
                                    for ( int i = 0; i < row.Count; i++ )
                                    {
                                       foreach ( ABPDTypes.DataElement row1 in row.AssociatedElements )
                                       {
                                          row1.RowIndex = i;

                                          if ( row1.IsProcessed == false )
                                          {
                                             if (
                                                row1.IsUserValue == true
                                                    ||
                                                row1.IsLoadedValue == true
                                                  )
                                             {
                                                // Beyond the user-or-loaded test, a null value keeps
                                                // the cell out.
                                                if ( row1.Value != null )
                                                {
                                                   if ( groupRow == null )
                                                   {
                                                      groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                                      groupRow.OperationID = dop.OperationsInstanceID;
                                                      groupRow.GroupTypeID = row1.DataGroup.GroupID;

                                                      if ( row1.DataGroup.GroupIndex != 0 )
                                                      {
                                                         groupRow.GroupIndex = row1.DataGroup.GroupIndex;
                                                      }
                                                   }

                                                   fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                                   fieldRow.GroupID = groupRow.GroupID;
                                                   fieldRow.SubGroupIndex = i + 1;

                                                   ProcessDataElementValue( row1, fieldRow, dop, ds, tManager );
                                                }

                                             }
                                          }
                                       }
                                    }
                                 }
                                 else
                                 {
                                    // The ref arguments let SaveFlatData create or reuse the group
                                    // row that the column cells of this group also use.
                                    SaveFlatData( row, dop, ds, tManager, ref groupRow, ref fieldRow );
                                 }
                              }

                              if ( groupRow != null )
                              {
                                 ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                 groupRow = null;
                              }
                           }
                           else if ( k.GroupTypeID == 200100 ) // New Preheat
                           {
                              // tUOM stays empty when no 100824 element exists, and that empty
                              // unit is then passed with every non-number value.
                              string tUOM = "";
                              int rowCount = 0;

                              foreach ( ABPDTypes.DataElement row in tDatEs ) //Field Temperature
                              {
                                 // Only the first 100824 element is used, because of the break.
                                 // Its selected unit is taken even when the element itself is not
                                 // saved, so the grid values below still get it.
                                 if ( row.DataElementID == 100824 )
                                 {
                                    // When the temperature element holds a user or loaded value,
                                    // the unit is saved as its own units field, FieldTypeID
                                    // 100237, and added directly.
                                    tUOM = row.AssociatedUOM.SelectedListItem;

                                    if ( row.IsProcessed == false && ( row.IsUserValue == true || row.IsLoadedValue == true ) )
                                    {
                                       if ( groupRow == null )
                                       {
                                          groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                          groupRow.OperationID = dop.OperationsInstanceID;
                                          groupRow.GroupTypeID = row.DataGroup.GroupID;

                                          if ( row.DataGroup.GroupIndex != 0 )
                                          {
                                             groupRow.GroupIndex = row.DataGroup.GroupIndex;
                                          }
                                       }

                                       fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                       fieldRow.GroupID = groupRow.GroupID;
                                       fieldRow.FieldTypeID = 100237; //Units

                                       fieldRow.StringValue = tUOM;
                                       row.IsProcessed = true;

                                       ds.TblFieldData.AddTblFieldDataRow( fieldRow );
                                    }
                                    break;
                                 }
                              }

                              // The row count of the first column element sets how many grid rows
                              // are walked for every column of the group; with no column element
                              // it stays 0 and no grid fields are made.
                              foreach ( ABPDTypes.DataElement row in tDatEs )
                              {
                                 if ( row.IsColumn == true )
                                 {
                                    rowCount = row.Count;
                                    break;
                                 }
                              }

                              // Rows are walked row by row across all columns: with two columns
                              // and rowCount 2 the fields come out as subgroups 1, 1, 2, 2.
                              for ( int i = 0; i < rowCount; i++ )
                              {
                                 foreach ( ABPDTypes.DataElement row in tDatEs )
                                 {
                                    if ( row.IsColumn == true )
                                    {
                                       row.RowIndex = i;

                                       if ( row.IsProcessed == false )
                                       {
                                          if (
                                             row.IsUserValue == true
                                                 ||
                                             row.IsLoadedValue == true
                                               )
                                          {
                                             if ( groupRow == null )
                                             {
                                                groupRow = ds.TblGroupData.NewTblGroupDataRow();

                                                groupRow.OperationID = dop.OperationsInstanceID;
                                                groupRow.GroupTypeID = row.DataGroup.GroupID;

                                                if ( row.DataGroup.GroupIndex != 0 )
                                                {
                                                   groupRow.GroupIndex = row.DataGroup.GroupIndex;
                                                }
                                             }

                                             fieldRow = ds.TblFieldData.NewTblFieldDataRow();
                                             fieldRow.GroupID = groupRow.GroupID;
                                             fieldRow.SubGroupIndex = i + 1;

                                             // The Number column is saved without a unit; every
                                             // other column gets the unit found above.
                                             if ( row.DataElementID == 100240 ) // Number
                                             {
                                                ProcessDataElementValue( row, fieldRow, dop, ds, tManager );
                                             }
                                             else
                                             {
                                                ProcessDataElementValue( row, fieldRow, dop, ds, tManager, tUOM );
                                             }
                                          }
                                       }
                                    }
                                 }
                              }

                              if ( groupRow != null )
                              {
                                 ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                 groupRow = null;
                              }
                           }
                           else
                           {
                              // Default path: every element goes through SaveFlatData, and the
                              // shared group row is added once at the end.
                              foreach ( ABPDTypes.DataElement row in tDatEs )
                              {
                                 SaveFlatData( row, dop, ds, tManager, ref groupRow, ref fieldRow );
                              }

                              if ( groupRow != null )
                              {
                                 ds.TblGroupData.AddTblGroupDataRow( groupRow );
                                 groupRow = null;
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         // ResetDOP runs after every group has been turned into rows and before any write, so a
         // retry call below starts from the data element state this leaves.
         ResetDOP( dop );

         try
         {
            // This write stores the ModelTypeID and RecipeText set on the operation row during the
            // group loop.
            operationTableAdapter.Update( ds.Operation );
         }
         catch ( System.Exception operationExc )
         {
            // Fallback when the operation adapter fails: the error is reported and the method
            // returns false, and only ModelTypeID is written, through a direct OLE DB command, so
            // RecipeText changes made above are not saved on this path.
            ErrorReporter.ReportError( "Operation Data Manager", ErrorLevel.Error, operationExc.Message, false, true, true );
            tmpreturnvalue = false;
            // OLE DB binds parameters by position, so the two AddWithValue calls must stay in the
            // order of the question marks. An exception here is not caught by this method.
            OleDbConnection connStepDB = new OleDbConnection();
            connStepDB.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Mode=16;  Data Source=" + abpdpnl.FullPathStepDatabase;

            // The parameter order must match the two question marks: first ModelTypeID, then
            // OperationID.
            OleDbCommand command = new OleDbCommand( "UPDATE Operation SET ModelTypeID = ? WHERE OperationID = ?", connStepDB );
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue( "@ModelTypeID", ds.Operation.FindByOperationID( dop.OperationsInstanceID ).ModelTypeID );
            command.Parameters.AddWithValue( "@OperationID", dop.OperationsInstanceID );

            connStepDB.Open();
            command.ExecuteNonQuery();
            connStepDB.Close();
         }


         try
         {
            // Parents are written first: groups, then their fields and ranges, then conditional
            // rows, so each child's GroupID matches a group row already sent.
            groupTableAdapter.Update( ds.TblGroupData );
            fieldTableAdapter.Update( ds.TblFieldData );
            rangeTableAdapter.Update( ds.TblRangeData );
            this.conditionalLogicTblAdapter.Update( ds.OperationConditionalLogicParameter );
         }

         catch ( System.Exception insertExc )
         {
            nPreviouslySaved++;
            ErrorReporter.ReportError( "Operation Data Manager", ErrorLevel.Error, insertExc.Message, false, true, true );

            // One retry at most. The first failed write bumps the counter to 1 and calls this
            // method again, which clears the operation's rows and rebuilds them from the same
            // data. A second failure brings it to 2, and the method then returns false without
            // trying again. This call returns the result of the retry.
            if ( nPreviouslySaved < 2 )
            {
               // The retry result replaces tmpreturnvalue, so a false from the operation fallback
               // above is dropped when the retry succeeds.
               tmpreturnvalue = SaveDataValues( dop, abpdpnl );
            }
            else
            {
               tmpreturnvalue = false;
            }
         }

         // True only when no write failed in this call, or when a retry that ran returned true.
         return ( tmpreturnvalue );

      } //SaveDataValues
   }//class
} //namespace
