/*
 * Exercises the drop-down list manager against TestDb databases: each test writes rows with
 * TestDb.Run, gets the manager for step 1 through Manager, and asks for lists by name through
 * GetList or the builders for streams, utilities, ranges, subsection selectors and data elements.
 * A list comes back as a DataSet holding a table named after the list, with DisplayNameColumn,
 * RootNameColumn and ValueColumn, which Rows flattens for comparison; most lists begin with a
 * blank row. The later tests cover lookups between those columns, list widths, and how update
 * notifications, dialogs registered for updates and CommentsTypeUpdated rebuild lists after their
 * rows change.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types;
using Xunit;
using BPUNM = ABPDUnmanagedInterface;
using DLM = BelneLia.BatchPlus.Operations.DynamicListManager.DynamicListManager;

namespace BackEnd.Tests
{
    /// <summary>
    /// The drop-down lists of the data dialogs, asked for as a dialog does: through the manager
    /// (one cache for the process, so every test starts from ResetCache).
    /// </summary>
    public class DynamicListTests
    {
        /// <summary>
        /// The step ID defaults to 1, the StepID the tests insert into the Step table.
        /// </summary>
        private static DLM Manager(TestDb db, long stepID = 1)
        {
            DLM dlm = DLM.GetDynamicListManagerSingleton(db.Paths, stepID);
            dlm.ResetCache();
            return dlm;
        }

        /// <summary>Rows of a list as "display|root|value".</summary>
        private static string[] Rows(DataSet ds, string listName)
        {
            // Columns are joined with '|', and a DBNull concatenates as empty text, so a blank row
            // reads as "|| " when only the value holds a space and " | | " when all three columns
            // do.
            return ds.Tables[listName].Rows.Cast<DataRow>()
                .Select(r => r["DisplayNameColumn"] + "|" + r["RootNameColumn"] + "|" + r["ValueColumn"]).ToArray();
        }

        private static TestDb EquipmentDb()
        {
            var db = new TestDb();
            // Step 1 is in plant 10, the plant of all three equipment rows; only R-1 gets a
            // property row, 2000 L.
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Step (StepID, PlantID) VALUES (1, 10);");
            TestDb.Run(db.Paths.FullPathEquipment,
                "INSERT INTO EquipmentClass VALUES (1, 'Reactor', 'Batch'), (2, 'Column', 'Continuous');" +
                "INSERT INTO EquipmentDropDown VALUES (1, 'ReactorList'), (2, 'ReactorList');" +
                "INSERT INTO ActualEquipmentCommon VALUES (100, 'R-1', 1, 10), (101, 'Reactor with a long tag', 1, 10), (102, 'C-1', 2, 10);" +
                "INSERT INTO ActualEquipmentProperty VALUES (100, 1, 2000, 'L', NULL);");
            return db;
        }

        [Fact]
        public void GetListRoutesTheLibraryFamiliesToTheirTables()
        {
            var db = EquipmentDb();
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO TblCommentLibrary VALUES (2, 'Safety');" +
                "INSERT INTO StreamCategoryTable VALUES (5, 'Waste');" +
                "INSERT INTO TblLaborCategory VALUES (3, 'Operator');");
            TestDb.Run(db.Paths.FullPathMaterial,
                "INSERT INTO ReactionDataSetTable VALUES (9, 'Kinetics');" +
                "INSERT INTO ActualMaterialCommon VALUES (1, 'Water', 1, 'Liquid1');");
            DLM dlm = Manager(db);

            // Only the two class-1 reactors are listed, C-1 is not; R-1's display name adds its
            // 2000 L property while its root name stays plain.
            Assert.Equal(new[] { "|| ", "R-1 (2000 L)|R-1|100", "Reactor with a long tag|Reactor with a long tag|101" },
                Rows(dlm.GetList("EquipmentID:MeasureEquipment", null), "EquipmentID:MeasureEquipment"));
            Assert.Equal(new[] { "|| ", "Water|Water|1" }, Rows(dlm.GetList("MaterialID:PureComponent", null), "MaterialID:PureComponent"));
            Assert.Equal(new[] { "|| ", "Waste|Waste|5" }, Rows(dlm.GetList("StreamCategoryID:Category", null), "StreamCategoryID:Category"));
            Assert.Equal(new[] { "|| ", "Kinetics|Kinetics|9" }, Rows(dlm.GetList("InternalID:ReactionID", null), "InternalID:ReactionID"));
            Assert.Equal(new[] { "|| ", "Operator|Operator|3" }, Rows(dlm.GetList("InternalID:LaborID", null), "InternalID:LaborID"));
            // The comment-type list is the one here without a blank first row.
            Assert.Equal(new[] { "Safety|Safety|2" }, Rows(dlm.GetList("InternalID:CommentTypeID", null), "InternalID:CommentTypeID"));
        }

        [Fact]
        public void EmissionSourcesAreTheOperationsMeasureEquipment()
        {
            var db = EquipmentDb();
            var dop = new DataOperation(22, 7, 1, db.Paths);
            DataElement source = dop.AddDataElement(new Key("long", 22, 0, 200004, 100885));
            source.Value = "100";
            source.SelectedListItem = "R-1";
            // A source on pages: every page is read, and the page shown is kept.
            DataElement layers = dop.AddPageController(new Key("long", 22, 0, 200096, 100925), 2);
            DataElement paged = dop.AddPagedElement(new Key("long", 22, 0, 200096, 100885), layers, true);
            layers.PageAppend();
            layers.PageAppend();
            layers.PageManager.PageIndex = 1;
            paged.RowIndex = 1;
            paged.Value = "101";
            layers.PageManager.PageIndex = 0;

            DataSet ds = Manager(db).GetList("EquipmentID:EmissionsEquipmentSources", dop);

            // 100 comes from the plain element and 101 from row 1 on page 1 of the paged one; this
            // list's blank row has a space in every column.
            Assert.Equal(new[] { " | | ", "R-1 (2000 L)|R-1|100", "Reactor with a long tag|Reactor with a long tag|101" },
                Rows(ds, "EquipmentID:EmissionsEquipmentSources"));
            Assert.Equal(0, layers.PageManager.PageIndex);
        }

        [Fact]
        public void PackagingMaterialsListContainersOrAll()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathEquipment, "INSERT INTO ActualPackagingMaterialCommon VALUES (1, 'Drum', 1), (2, 'Liner', 2);");
            DLM dlm = Manager(db);

            // Without All, only Drum, whose last column is 1, is listed; the All list adds Liner.
            Assert.Equal(new[] { "|| ", "Drum|Drum|1" },
                Rows(dlm.GetList("InternalID:PackagingMaterialID", null), "InternalID:PackagingMaterialID"));
            Assert.Equal(new[] { "|| ", "Drum|Drum|1", "Liner|Liner|2" },
                Rows(dlm.GetList("InternalID:PackagingMaterialIDAll", null), "InternalID:PackagingMaterialIDAll"));
        }

        [Fact]
        public void EmissionPathsOfTheStepsPlantAndModelsOfTheOperationType()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Step (StepID, PlantID) VALUES (1, 10);");
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO TblEmissionControlPath VALUES (1, 'Scrubber', 10), (2, 'Flare', 20);" +
                "INSERT INTO AirEmissionCorrespondenceLibrary VALUES (22, 4, 'Heating'), (22, 4, 'Heating'), (30, 5, 'Purge');");
            DLM dlm = Manager(db);

            // Only Scrubber belongs to plant 10, the step's plant; Flare is in plant 20.
            Assert.Equal(new[] { "|| ", "Scrubber|Scrubber|1" },
                Rows(dlm.GetList("InternalID:EmissionControlPathID", null), "InternalID:EmissionControlPathID"));
            // The two identical Heating rows give one entry, and model 5, listed for 30 rather
            // than 22, is left out.
            Assert.Equal(new[] { "|| ", "Heating|Heating|4" },
                Rows(dlm.GetList("InternalID:EmissionModel", new DataOperation(22, 7, 1, db.Paths)), "InternalID:EmissionModel"));
        }

        [Fact]
        public void StreamListsHoldTheStepsLeavingStreams()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Stream VALUES (1, 1, 'S-2', 100, 101, 0), (2, 1, 'S-1', 100, 100, 1), (3, 1, 'S-3', 100, 100, 0), (4, 2, 'S-9', 1, 2, 0);");
            DLM dlm = Manager(db);

            // S-9 is in step 2 and S-1 has a last column of 1, and neither is listed; this list
            // opens with a blank row whose three columns are spaces.
            Assert.Equal(new[] { " | | ", "S-2|S-2|S-2", "S-3|S-3|S-3" },
                Rows(dlm.GetList("InternalID:KeyStreamName", null), "InternalID:KeyStreamName"));
            // The used-stream-name list holds the same names with no blank row.
            Assert.Equal(new[] { "S-2|S-2|S-2", "S-3|S-3|S-3" },
                Rows(dlm.GetDynamicListOfUsedStreamNames(), "InternalList:UsedStreamNames"));
        }

        [Fact]
        public void PhasesWithCellsMapCellMaterialsToTheirPhase()
        {
            var db = new TestDb();
            // A phase material named Gas keeps the fixed Gas cell.
            TestDb.Run(db.Paths.FullPathMaterial, "INSERT INTO ActualMaterialCommon VALUES (7, 'Organic', 3, NULL), (8, 'Unused', 3, NULL), (9, 'Gas', 3, NULL);");
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO CellType VALUES (7, 'Liquid2'), (9, 'Vapor');");

            DataSet ds = Manager(db).GetList("InternalID:PhaseWCellListData", null);

            // Organic takes its CellType cell Liquid2; Unused, with no CellType row, is not
            // listed; Liquid (value Liquid1) and Solid come from no inserted row.
            Assert.Equal(new[] { "|| ", "Gas|Gas|Gas", "Liquid|Liquid|Liquid1", "Organic|Organic|Liquid2", "Solid|Solid|Solid" },
                Rows(ds, "InternalID:PhaseWCellListData"));
        }

        [Fact]
        public void StandardStatementsComeFromTheStepsTemplate()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, PlantID, OperatingInstructionsTemplatePath, OperatingInstructionsTemplateName) VALUES (1, 10, 'C:\\T', 'Plant');");
            TestDb.Run(db.Paths.FullPathOperationInstructions,
                "INSERT INTO OperatingInstructionsTemplates VALUES (3, 'C:\\T', 'Other'), (4, 'C:\\T', 'Plant');" +
                "INSERT INTO StandardStatements VALUES (4, 'Vent', 2, 0), (4, 'Charge', 1, 0), (4, 'Start', 0, 1), (3, 'Stir', 1, 0);" +
                "INSERT INTO FrequentlyUsedStandardStatements VALUES (4, 22, 'Vent'), (4, 22, 'Start'), (4, 30, 'Charge');");

            // After the preferred Vent and Start of type 22, the template's statements follow as
            // Charge then Vent; Start, whose last column is 1, does not appear a second time, and
            // Charge, preferred only for type 30, appears only in that second part.
            DataSet ds = Manager(db).GetList("InternalID:StandardStatements", new DataOperation(22, 7, 1, db.Paths));

            // The preferred statements of the operation type first, then all of the template's.
            Assert.Equal(new[] { " | | ", "Vent|Vent|Vent", "Start|Start|Start", "Charge|Charge|Charge", "Vent|Vent|Vent" },
                Rows(ds, "InternalID:StandardStatements"));
        }

        /// <summary>
        /// Host callback that returns one item built from the step and operation IDs it is called
        /// with, so the list shows which IDs the manager passed.
        /// </summary>
        private class Host : BPUNM.IABPDUnmanagedCallBack
        {
            public BPUNM.OpListStartAfterConstraints GetStartAfterConstraintsList(int stepID, int operationID)
            {
                return new BPUNM.OpListStartAfterConstraints { comboItem = new[] { "Charge " + stepID + ";" + operationID } };
            }
        }

        [Fact]
        public void StartAfterConstraintsComeFromTheHost()
        {
            var db = new TestDb();
            var dop = new DataOperation(22, 7, 1, db.Paths);
            DLM dlm = Manager(db);
            // The callback is static, so it is cleared in finally for the other tests.
            BPUNM.ABPDUnmanagedAccessManager.ABPDUnmanagedCallBack = new Host();
            try
            {
                // The item "Charge 1;7" is split at ';': display and root name get "Charge 1", the
                // value gets 7, the operation ID passed along with step 1.
                Assert.Equal(new[] { "|| ", "Charge 1|Charge 1|7" },
                    Rows(dlm.GetList("InternalID:StartAfterConstraintsOperationID", dop), "InternalID:StartAfterConstraintsOperationID"));
            }
            finally
            {
                BPUNM.ABPDUnmanagedAccessManager.ABPDUnmanagedCallBack = null;
            }
        }

        [Fact]
        public void StaticListsComeFromTheProjectLibrary()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO TblStaticListLibrary VALUES ('AgitationList', 'k2', 'Slow', 'S'), ('AgitationList', 'k1', 'Fast', 'F');");
            DLM dlm = Manager(db);

            // No blank row here, and Fast comes before Slow although it was inserted second.
            Assert.Equal(new[] { "Fast|Fast|F", "Slow|Slow|S" }, Rows(dlm.GetList("InternalID:AgitationList", null), "InternalID:AgitationList"));
            // A static list with no library rows gives null, not an empty DataSet.
            Assert.Null(dlm.GetList("InternalID:NoSuchList", null));
        }

        [Fact]
        public void UtilityTemperaturesAndRangeDefinitions()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathMaterial, "INSERT INTO Utility VALUES (11, 'Steam', 150.5, 'C', NULL);");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO TblRangeLibrary VALUES (4, 'Normal'), (6, NULL);");
            DLM dlm = Manager(db);

            // Display and root are the utility ID, the value is temperature and unit joined by
            // ';'; the expected string formats 150.5 with the current culture, as the list does.
            Assert.Equal(new[] { "|| ", "11|11|" + 150.5 + ";C" },
                Rows(dlm.GetUtilityTemperature("InternalList:UtilityTemperature"), "InternalList:UtilityTemperature"));
            // Range 6, with a null name, is left out, and this list has no blank row.
            Assert.Equal(new[] { "Normal|Normal|4" }, Rows(dlm.GetRangeDefinitionsList(), "RangeDefinitionsList"));
            // The utility dialog's notification rebuilds the temperature list.
            Assert.Equal(150.5 + ";C", dlm.GetValueColumn("InternalList:UtilityTemperature", "11"));
            TestDb.Run(db.Paths.FullPathMaterial, "UPDATE Utility SET AvailTemp = 180;");
            dlm.SourceDataListUpdateNotification("BelneLia.BatchPlus.ResourceDialogs.UtilityDlg", null);
            Assert.Equal("180;C", dlm.GetValueColumn("InternalList:UtilityTemperature", "11"));
        }

        [Fact]
        public void SubsectionSelectorListIsRefilledInPlace()
        {
            DLM dlm = Manager(new TestDb());
            dlm.GetDynamicListFromSubsectionSelector("Sections", new List<string> { "First" }, new List<string> { "1" });
            Assert.Equal("1", dlm.GetValueColumn("Sections", "First"));

            // Filling the same name again replaces the rows rather than adding to them; both the
            // returned DataSet and later lookups see only Top and Bottom.
            DataSet ds = dlm.GetDynamicListFromSubsectionSelector("Sections", new List<string> { "Top", "Bottom" }, new List<string> { "1", "2" });

            Assert.Equal(new[] { "Top|Top|1", "Bottom|Bottom|2" }, Rows(ds, "Sections"));
            Assert.Equal("2", dlm.GetValueColumn("Sections", "Bottom"));
        }

        [Fact]
        public void DataElementListShowsItsRowsOrTheBatchContinuousChoice()
        {
            var db = EquipmentDb();
            // Puts class 2, C-1's Continuous class, in ContinuousEquipmentList before 102 is
            // tried.
            TestDb.Run(db.Paths.FullPathEquipment, "INSERT INTO EquipmentDropDown VALUES (2, 'ContinuousEquipmentList');");
            var dop = new DataOperation(22, 7, 1, db.Paths);
            DataElement names = dop.AddColumnElement(new Key("string", 22, 0, 200004, 100043), null);
            names.RowIndex = 0; names.Value = "Feed";
            names.RowIndex = 1; names.Value = "";
            names.RowIndex = 2; names.Value = "Drain";
            // The mode element in the equipment-with-internal-ID group holds 100, R-1, a Batch
            // class reactor.
            DataElement mode = dop.AddDataElement(new Key("string", 22, 0, (int)DataGroupType.DGT_ListEquipmentWithInternalID, 100044));
            mode.Value = "100";
            string namesField = "InternalList:Element:" + names.Key.EncodedKeySegmentType;
            string modeField = "InternalList:Element:" + mode.Key.EncodedKeySegmentType;
            DLM dlm = Manager(db);

            // The empty row 1 is left out of the name list, and the other rows keep their order.
            Assert.Equal(new[] { " | | ", "Feed|Feed|Feed", "Drain|Drain|Drain" }, Rows(dlm.GetDynamicListFromDataElement(dop, namesField, false), namesField));
            // For batch equipment, both the batch and the continuous choice are offered.
            Assert.Equal(new[] { " | | ", "batch charge|batch charge|Batch", "continuous flow|continuous flow|Continuous" },
                Rows(dlm.GetDynamicListFromDataElement(dop, modeField, false), modeField));
            // The value of continuous equipment leaves only the blank row.
            mode.Value = "102";
            Assert.Equal(new[] { " | | " }, Rows(dlm.GetDynamicListFromDataElement(dop, modeField, true), modeField));
        }

        [Fact]
        public void LookupsMapBetweenValueDisplayAndRootNames()
        {
            var db = EquipmentDb();
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO TblLaborCategory VALUES (3, 'Op');");
            DLM dlm = Manager(db);
            dlm.GetList("EquipmentID:MeasureEquipment", null);
            dlm.GetList("InternalID:LaborID", null);

            // Display to value: the display name with its 2000 L suffix maps to 100.
            Assert.Equal("100", dlm.GetValueColumn("EquipmentID:MeasureEquipment", "R-1 (2000 L)"));
            // An unknown display name gives the blank row's value, a single space.
            Assert.Equal(" ", dlm.GetValueColumn("EquipmentID:MeasureEquipment", "R-9"));
            Assert.Equal("R-1 (2000 L)", dlm.GetDisplayNameColumn("EquipmentID:MeasureEquipment", "100"));
            // The missing-integer marker maps to the blank row's display name, a space.
            Assert.Equal(" ", dlm.GetDisplayNameColumn("EquipmentID:MeasureEquipment", DLM.MISSING_INT_AS_STRING));
            // A value that matches no row, here one with a quote, gives null rather than the blank
            // row.
            Assert.Null(dlm.GetDisplayNameColumn("EquipmentID:MeasureEquipment", "9'9"));
            // The root name of 100 is R-1, without the suffix.
            Assert.Equal("R-1", dlm.GetRootNameColumn("EquipmentID:MeasureEquipment", "100", true));
            // A longer name gives a wider list; the short labor list keeps its minimum of 60 (+30).
            Assert.Equal(90, dlm.GetListWidth("InternalID:LaborID"));
            Assert.True(dlm.GetListWidth("EquipmentID:MeasureEquipment") > 90);
            // A list never built gives the 30 alone.
            Assert.Equal(30, dlm.GetListWidth("NotBuilt"));
        }

        private class Dialog : IDynamicListManagerUpdate
        {
            /// <summary>
            /// Names of the lists the manager told this dialog to update, in order.
            /// </summary>
            public readonly List<string> Updated = new List<string>();

            public void UpdateDynamicLists(string sListName)
            {
                Updated.Add(sListName);
            }
        }

        [Fact]
        public void MaterialDialogNotificationRebuildsItsListsForRegisteredDialogs()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathMaterial, "INSERT INTO ActualMaterialCommon VALUES (1, 'Water', 1, 'Liquid1');");
            DLM dlm = Manager(db);
            dlm.GetList("MaterialID:PureComponent", null);
            // The lookup and width are read before the change so there is cached state for the
            // notification to rebuild.
            dlm.GetValueColumn("MaterialID:PureComponent", "Water");
            int width = dlm.GetListWidth("MaterialID:PureComponent");
            var dialog = new Dialog();
            DLM.RegisterForUpdates(dialog);
            try
            {
                TestDb.Run(db.Paths.FullPathMaterial, "INSERT INTO ActualMaterialCommon VALUES (2, 'Tetrahydrofuran and methanol', 1, 'Liquid1');");
                dlm.SourceDataListUpdateNotification("BelneLia.BatchPlus.ResourceDialogs.PureComponentDlg", null);

                // The dialog hears of the pure-component list once and of no other list.
                Assert.Equal(new[] { "MaterialID:PureComponent" }, dialog.Updated);
                Assert.Equal("2", dlm.GetValueColumn("MaterialID:PureComponent", "Tetrahydrofuran and methanol"));
                Assert.True(dlm.GetListWidth("MaterialID:PureComponent") > width);
            }
            finally
            {
                // Registration is static, so it is undone even when an assert fails.
                DLM.UnregisterForUpdates(dialog);
            }
        }

        [Fact]
        public void CommentsTypeUpdatedReloadsTheCommentList()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO TblCommentLibrary VALUES (1, 'General');");
            DLM dlm = Manager(db);
            dlm.GetList("InternalID:CommentTypeID", null);
            Assert.Equal("1", dlm.GetValueColumn("InternalID:CommentTypeID", "General"));

            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO TblCommentLibrary VALUES (2, 'Safety');");
            // CommentsTypeUpdated is static and the list is asked for again after it; the new
            // Safety row then shows in the lookup.
            DLM.CommentsTypeUpdated();
            dlm.GetList("InternalID:CommentTypeID", null);

            Assert.Equal("2", dlm.GetValueColumn("InternalID:CommentTypeID", "Safety"));
        }
    }
}
