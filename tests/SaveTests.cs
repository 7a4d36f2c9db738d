/*
 * Round-trip tests for saving operation values to the step database through the
 * OperationsDataManager singleton. Entered fills a LoadTests.Charge operation the way a user
 * would, with scalar values, a range, grid rows, pages, conditional rows and a comment. Tests then
 * either load the saved data into a newly built operation and check it with the LoadTests helpers,
 * or count and read rows directly with Scalar. Other tests build operations of other types by hand
 * to check single save rules: checkbox values, comment rows, field mappings, model type and failed
 * writes.
 */
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Types;
using Mono.Data.Sqlite;
using Xunit;

namespace BackEnd.Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Every value these tests enter goes through here, so each element carries the
        /// user-entered flag alongside its value.
        /// </summary>
        private static void UserValue(DataElement de, string value)
        {
            de.Value = value;
            de.IsUserValue = true;
        }

        /// <summary>The test operation with values entered as a user enters them.</summary>
        private static LoadTests.Charge Entered(TestDb db)
        {
            var op = new LoadTests.Charge(db);
            UserValue(op.Mass, "2.5");
            UserValue(op.MassUnit, "g");
            // One range on Mass, keyed by its RangeNameID 5, running from 1 g to 9 g.
            op.Mass.Ranges.Add(5, new BPRange(0, 0, 100101) { RangeNameID = 5, RangeFormat = 1, LowValue = 1, HighValue = 9, LowUOM = "g", HighUOM = "g" });
            UserValue(op.Name, "Water");
            UserValue(op.Count, "42");
            for (int i = 0; i < 3; i++)
            {
                // Grid.Add appends a row and both columns move to it, so rows 0 to 2 hold 1.5, 2.5
                // and 3.5 lb. The invariant culture keeps a decimal point in the text whatever the
                // machine's culture is.
                op.Grid.Add();
                op.Amount.RowIndex = i;
                op.AmountUnit.RowIndex = i;
                UserValue(op.Amount, (1.5 + i).ToString(System.Globalization.CultureInfo.InvariantCulture));
                UserValue(op.AmountUnit, "lb");
            }
            for (int p = 0; p < 2; p++)
            {
                // Each pass appends a page and a row, then points both the row index and the page
                // index at p. Page 0 ends up with page value 1 and amount 10 t, and page 1 with
                // value 2 and amount 20 t.
                op.Pages.PageAppend();
                op.Pages.Add();
                op.Pages.RowIndex = p;
                op.Pages.PageManager.PageIndex = p;
                UserValue(op.Pages, (p + 1).ToString());
                UserValue(op.PageAmount, (10 * (p + 1)).ToString());
                UserValue(op.PageAmountUnit, "t");
            }
            for (int i = 0; i < 2; i++)
            {
                op.CondGrid.Add();
                // All three columns move to row i together: row 0 gets layer 1 with a 30 min
                // delay, and row 1 gets layer 2 with 45 min.
                op.Layer.RowIndex = op.Delay.RowIndex = op.DelayUnit.RowIndex = i;
                UserValue(op.Layer, (i + 1).ToString());
                UserValue(op.Delay, (30 + 15 * i).ToString());
                UserValue(op.DelayUnit, "min");
            }
            // A comment on the second comment type only.
            op.Comment.RowIndex = 1;
            UserValue(op.Comment, "mix slowly");
            // CommentType's current row is left at 0 while Comment sits on row 1, so the two
            // current rows differ when the operation is saved.
            op.CommentType.RowIndex = 0;
            return op;
        }

        private static long Scalar(TestDb db, string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + db.Paths.FullPathStepDatabase))
            {
                cn.Open();
                using (var cmd = new SqliteCommand(sql, cn))
                {
                    object o = cmd.ExecuteScalar();
                    // A NULL column comes back as DBNull and maps to -1 so it can be asserted. A
                    // query that returns no rows gives null, which Convert.ToInt64 turns into 0.
                    return o is System.DBNull ? -1 : System.Convert.ToInt64(o);
                }
            }
        }

        [Fact]
        public void SavedValuesLoadBackIntoAFreshOperation()
        {
            var db = LoadTests.StepWithOperation();
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            Assert.True(odm.SaveDataValues(Entered(db).Dop, db.Paths));
            var op = new LoadTests.Charge(db);
            // The load goes into a newly built Charge, not the one that was saved, so AssertValues
            // checks what came back from the database.
            odm.LoadDataValues(op.Dop, db.Paths);

            LoadTests.AssertValues(op);
        }

        [Fact]
        public void SavingAgainReplacesTheRowsAndLeavesOtherOperationsAlone()
        {
            var db = LoadTests.StepWithOperation();
            // Operation 8 of the same step file has a group, a field and a range of its own.
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO TblGroupData VALUES (1, 8, 200003, NULL, NULL);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue) VALUES (1, 1, 100101, 7.5);" +
                "INSERT INTO TblRangeData (RangeID, GroupID, FieldTypeID, RangeTypeID, RangeCategory, Low) VALUES (1, 1, 100101, 5, 1, 1);" +
                "INSERT INTO OperationConditionalLogicParameter VALUES (1, 8, 'Starts-After', 9, 5, 's');");
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            DataOperation dop = Entered(db).Dop;
            odm.SaveDataValues(dop, db.Paths);
            // Counts after the first save are the baseline. Saving the same operation again must
            // give the same counts, which shows the second save replaced operation 7's rows rather
            // than adding to them.
            long groups = Scalar(db, "SELECT COUNT(*) FROM TblGroupData WHERE OperationID = 7");
            long fields = Scalar(db, "SELECT COUNT(*) FROM TblFieldData f JOIN TblGroupData g ON f.GroupID = g.GroupID WHERE g.OperationID = 7");
            long ranges = Scalar(db, "SELECT COUNT(*) FROM TblRangeData");
            long timings = Scalar(db, "SELECT COUNT(*) FROM OperationConditionalLogicParameter");
            odm.SaveDataValues(dop, db.Paths);

            Assert.Equal(groups, Scalar(db, "SELECT COUNT(*) FROM TblGroupData WHERE OperationID = 7"));
            Assert.Equal(fields, Scalar(db, "SELECT COUNT(*) FROM TblFieldData f JOIN TblGroupData g ON f.GroupID = g.GroupID WHERE g.OperationID = 7"));
            Assert.Equal(ranges, Scalar(db, "SELECT COUNT(*) FROM TblRangeData"));
            Assert.Equal(timings, Scalar(db, "SELECT COUNT(*) FROM OperationConditionalLogicParameter"));
            // No field row may be left pointing at a group that went away when the groups were
            // replaced.
            Assert.Equal(0, Scalar(db, "SELECT COUNT(*) FROM TblFieldData WHERE GroupID NOT IN (SELECT GroupID FROM TblGroupData)"));
            // Operation 8 seeded one range and one timing row that are still present, so totals of
            // 2 and 3 leave operation 7 with one range and two timing rows. That matches the
            // single range and two CondGrid rows Entered adds. More fields than groups shows
            // groups hold several fields.
            Assert.True(groups > 0 && fields > groups && ranges == 2 && timings == 3);
            // Operation 8's seeded rows survive both saves with their original IDs.
            Assert.Equal(1, Scalar(db, "SELECT COUNT(*) FROM TblGroupData WHERE OperationID = 8 AND GroupID = 1"));
            Assert.Equal(1, Scalar(db, "SELECT COUNT(*) FROM TblFieldData WHERE FieldID = 1 AND GroupID = 1 AND DoubleValue = 7.5"));
            Assert.Equal(1, Scalar(db, "SELECT COUNT(*) FROM TblRangeData WHERE RangeID = 1 AND GroupID = 1"));
            Assert.Equal(1, Scalar(db, "SELECT COUNT(*) FROM OperationConditionalLogicParameter WHERE ID = 1 AND CurrentOperationID = 8"));
        }

        [Fact]
        public void TheModelTypeReachesTheOperationRow()
        {
            var db = LoadTests.StepWithOperation();
            LoadTests.Charge op = Entered(db);
            // This key carries operation type 12 although the operation is type 22. Its value 73
            // is expected in the ModelTypeID column of operation 7's own Operation row.
            UserValue(op.Dop.AddDataElement(new Key("long", 12, 0, 200509, 100107)), "73");

            OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(op.Dop, db.Paths);

            Assert.Equal(73, Scalar(db, "SELECT ModelTypeID FROM Operation WHERE OperationID = 7"));
            // Operation 8 is untouched, so its ModelTypeID stays NULL, which Scalar reports as -1.
            Assert.Equal(-1, Scalar(db, "SELECT ModelTypeID FROM Operation WHERE OperationID = 8"));
        }
        [Fact]
        public void ACoatingTypeIsStoredUnderItsDatabaseFieldAndKeepsItsKey()
        {
            var db = LoadTests.StepWithOperation();
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 74);");
            var dop = new DataOperation(74, 9, 1, db.Paths);
            DataElement template = dop.AddDataElement(new Key("string", 74, 0, 200128, 100999));
            UserValue(template, "Pan");

            OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(dop, db.Paths);

            // The value is stored under field type 100051, not under the model's 100999.
            Assert.Equal(100051, Scalar(db, "SELECT FieldTypeID FROM TblFieldData WHERE StringValue = 'Pan'"));
            // Saving does not rewrite the model: the element keeps its key and stays in
            // DataElements under the original segment-type encoding.
            Assert.Equal(100999, template.Key.DataElementTypeID);
            Assert.Same(template, dop.DataElements[new Key("string", 74, 0, 200128, 100999).EncodedKeySegmentType]);
        }
        [Fact]
        public void PolymerLayersSaveBackAsOneGroupPerLayer()
        {
            var db = LoadTests.PolymerLayerStep();
            var op = new LoadTests.Polymer(db);
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();
            // Starts from what PolymerLayerStep put in the database, so the save writes back
            // loaded data with only Separation set by hand.
            odm.LoadDataValues(op.Dop, db.Paths);
            UserValue(op.Separation, "Percent Separation");

            Assert.True(odm.SaveDataValues(op.Dop, db.Paths));
            var loaded = new LoadTests.Polymer(db);
            odm.LoadDataValues(loaded.Dop, db.Paths);

            loaded.AssertLayers();
        }
        [Fact]
        public void PolymerLayerNamesWithoutACompositionSaveBack()
        {
            var db = LoadTests.PolymerLayerStep();
            var op = new LoadTests.Polymer(db);
            UserValue(op.Separation, "Percent Separation");
            // Two layer names are entered with no component data under them.
            foreach (string name in new[] { "L1", "L2" })
            {
                op.Layers.Add();
                op.Layers.RowIndex = op.Layers.Count - 1;
                UserValue(op.Layers, name);
            }
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            Assert.True(odm.SaveDataValues(op.Dop, db.Paths));
            var loaded = new LoadTests.Polymer(db);
            odm.LoadDataValues(loaded.Dop, db.Paths);

            Assert.Equal(2, loaded.Layers.Count);
            loaded.Layers.RowIndex = 1;
            Assert.Equal("L2", loaded.Layers.Value);
            // No component pages come back, since none were entered.
            Assert.Equal(0, loaded.Component.PageManager.PageCount);
        }
        [Fact]
        public void MultipleTransferRowsSaveBackAsGroupsOfTheirOwn()
        {
            var db = LoadTests.StepWithOperation();
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 45);");
            DataElement single, grid, amount;
            DataOperation dop = LoadTests.MultipleTransfer(db, out single, out grid, out amount);
            // The single field gets 5, and two grid rows get 1.5 and 2.5.
            UserValue(single, "5");
            for (int i = 0; i < 2; i++)
            {
                grid.Add();
                amount.RowIndex = i;
                UserValue(amount, (1.5 + i).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            Assert.True(odm.SaveDataValues(dop, db.Paths));
            dop = LoadTests.MultipleTransfer(db, out single, out grid, out amount);
            odm.LoadDataValues(dop, db.Paths);

            LoadTests.AssertMultipleTransfer(single, amount);
            // Each of the two grid rows is stored as a group of its own, one for each GroupIndex
            // value asserted here.
            Assert.Equal(2, Scalar(db, "SELECT COUNT(*) FROM TblGroupData WHERE OperationID = 9 AND GroupIndex IN (300026, 300027)"));
        }
        [Fact]
        public void AnUncheckedCheckBoxSavedUnderItsKeyStoresNoValue()
        {
            var db = LoadTests.StepWithOperation();
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 74);");
            var dop = new DataOperation(74, 9, 1, db.Paths);
            // The unchecked box is expected to store no row at all, and the checked one a single
            // row under its field type.
            UserValue(dop.AddDataElement(new Key("string", 74, 0, 200108, 100500)), "{CheckBoxFalse}");
            UserValue(dop.AddDataElement(new Key("string", 74, 0, 200108, 100501)), "{CheckBoxTrue}");

            Assert.True(OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(dop, db.Paths));

            Assert.Equal(1, Scalar(db, "SELECT COUNT(*) FROM TblFieldData"));
            Assert.Equal(100501, Scalar(db, "SELECT FieldTypeID FROM TblFieldData"));
        }
        [Fact]
        public void ACommentWhoseTypeHoldsNoValueSaves()
        {
            var db = LoadTests.StepWithOperation();
            LoadTests.Charge op = Entered(db);
            // A third comment row gets text, but CommentType holds nothing for that row, and the
            // save must still succeed.
            op.CommentGrid.Add();
            op.Comment.RowIndex = 2;
            UserValue(op.Comment, "stir");

            Assert.True(OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(op.Dop, db.Paths));

            // Two rows of this field type are expected, which fits the two comment texts entered.
            Assert.Equal(2, Scalar(db, "SELECT COUNT(*) FROM TblFieldData WHERE FieldTypeID = 100313"));
        }
        [Fact]
        public void AWriteThatFailsAgainOnItsRetryReportsFailure()
        {
            var db = LoadTests.StepWithOperation();
            // The trigger aborts every insert into TblFieldData, so a retry fails the same way as
            // the first attempt.
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "CREATE TRIGGER NoFields BEFORE INSERT ON TblFieldData BEGIN SELECT RAISE(ABORT, 'disk full'); END;");

            // SaveDataValues must report the failure by returning false; an exception would fail
            // the test instead.
            Assert.False(OperationsDataManager.GetOperationsDataManagerSingleton().SaveDataValues(Entered(db).Dop, db.Paths));
        }
        [Fact]
        public void ALoadedOperationSavesBackUnchanged()
        {
            var db = LoadTests.StepWithOperation();
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();
            odm.SaveDataValues(Entered(db).Dop, db.Paths);
            var op = new LoadTests.Charge(db);
            odm.LoadDataValues(op.Dop, db.Paths);

            // This operation's values came only from loading, and saving it must keep every value
            // through a further reload. The reload should show 2.5, three amount rows ending in
            // 3.5 (1.5 + 2), two pages, the comment on row 1 and the timing rows.
            Assert.True(odm.SaveDataValues(op.Dop, db.Paths));
            op = new LoadTests.Charge(db);
            odm.LoadDataValues(op.Dop, db.Paths);

            Assert.Equal(2.5, op.Mass.GetValueDouble());
            Assert.Equal(3, op.Amount.Count);
            op.Amount.RowIndex = 2;
            Assert.Equal(3.5, op.Amount.GetValueDouble());
            Assert.Equal(2, op.Pages.PageManager.PageCount);
            op.Comment.RowIndex = 1;
            Assert.Equal("mix slowly", op.Comment.Value);
            LoadTests.AssertTiming(op);
        }
    }
}
