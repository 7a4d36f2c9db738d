/*
 * Checks how OperationsDataManager.LoadDataValues fills a DataOperation from rows seeded into the
 * step database: TblGroupData groups per operation instance, TblFieldData values per field,
 * TblRangeData ranges and OperationConditionalLogicParameter timing rows. Each test seeds a fresh
 * TestDb, registers the elements it will read on a DataOperation, calls LoadDataValues, then reads
 * values back after setting RowIndex or PageManager.PageIndex, because grid and paged elements
 * expose one row or page at a time. Builders such as Charge and Polymer keep the element layout
 * beside the Assert helpers that hold the expected values. Two further tests cover the manager's
 * selection queries and its pivot between layer-wise and component-wise compositions.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Types;
using BelneLia.BatchPlus.Utility;
using Xunit;

namespace BackEnd.Tests
{
    public class LoadTests
    {
        // Operation type 12 (charge pages in sequence numbers 300-399), instance 7.
        private const int Op = 12;
        /// <summary>
        /// Instance is the OperationID of the Operation row; StepWithOperation also seeds operation
        /// 8 of the same type, whose timing row must not appear in the loaded data.
        /// </summary>
        private const int Instance = 7;

        /// <summary>The elements of the test operation, built as its dialog builds them.</summary>
        internal class Charge
        {
            public DataOperation Dop;
            public DataElement Mass, MassUnit, Name, Count, Grid, Amount, AmountUnit, Pages, PageAmount, PageAmountUnit, CommentGrid, Comment, CommentType,
                CondGrid, Layer, Delay, DelayUnit;

            /// <summary>
            /// Each Key gives a value type, the operation type, a group number that matches the
            /// third column of a TblGroupData row, and a field number that matches a TblFieldData
            /// FieldTypeID. Unit, column and paged elements take the element they belong to, so the
            /// owner is always registered first.
            /// </summary>
            public Charge(TestDb db)
            {
                Dop = new DataOperation(Op, Instance, 1, db.Paths);
                Mass = Dop.AddDataElement(new Key("double", Op, 0, 200003, 100101));
                MassUnit = Dop.AddUnitElement(Mass, "MassList");
                Name = Dop.AddDataElement(new Key("string", Op, 0, 200003, 100102));
                Count = Dop.AddDataElement(new Key("long", Op, 0, 200003, 100103));
                // Grid: the lead column holds the grid's rows; its columns hold the values.
                Grid = Dop.AddColumnElement(new Key("long", Op, 0, 200003, 100104), null);
                // Passing Grid makes Amount a column of that grid; AmountUnit follows Amount row
                // by row, which is why the tests set both RowIndex values before reading.
                Amount = Dop.AddColumnElement(new Key("double", Op, 0, 200003, 100105), Grid);
                AmountUnit = Dop.AddUnitElement(Amount, "MassList");
                // PageAmount and its unit are paged by Pages, so what they return depends on
                // Pages.PageManager.PageIndex.
                Pages = Dop.AddPageController(new Key("long", Op, 0, 200076, 100110), 5);
                PageAmount = Dop.AddPagedElement(new Key("double", Op, 0, 200076, 100111), Pages, false);
                PageAmountUnit = Dop.AddUnitElement(PageAmount, "MassList");
                // Comments: one row per comment type of the library, numbered by the dialog.
                CommentGrid = Dop.AddColumnElement(new Key("long", Op, 0, 200124, 100312), null);
                Comment = Dop.AddColumnElement(new Key("string", Op, 0, 200124, 100313), CommentGrid);
                CommentType = Dop.AddColumnElement(new Key("long", Op, 0, 200124, 100314), Comment);
                // Conditional timing: layer number and delay per row.
                CondGrid = Dop.AddColumnElement(new Key("long", Op, 0, 200500, 100822), null);
                Layer = Dop.AddColumnElement(new Key("long", Op, 0, 200500, 100823), CondGrid);
                Delay = Dop.AddColumnElement(new Key("double", Op, 0, 200500, 100145), CondGrid);
                DelayUnit = Dop.AddUnitElement(Delay, "TimeList");
                // Two comment rows for types 54 and 55 exist before any load, so CommentGrid has
                // rows 0 and 1; the stored comment of group type 55 lands in row 1 while row 0
                // stays empty.
                foreach (long type in new long[] { 54, 55 })
                {
                    CommentGrid.Add();
                    // The new row is made current before SetValue so the type is written into it;
                    // Count - 1 is 0 on the first pass and 1 on the second.
                    CommentType.RowIndex = CommentGrid.Count - 1;
                    CommentType.SetValue(type);
                }
            }
        }

        /// <summary>
        /// Seeds step 1 with input unit set 1, whose Mass unit is kg, marks unit set 1 as
        /// preferred, and adds two operations of type 12: instance 7 under test and operation 8
        /// beside it.
        /// </summary>
        internal static TestDb StepWithOperation()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (" + Instance + ", " + Op + "), (8, " + Op + ");");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO TblUOMSetDetail VALUES (1, 'Mass', 'kg'); INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);");
            return db;
        }

        [Fact]
        public void StoredValuesComeBackIntoTheOperation()
        {
            var db = StepWithOperation();
            // Comment text is stored in its compressed form, so the seeded StringValue is the
            // Compress output and the test expects the plain text back after loading.
            string comment = Compression.Compress("mix slowly");
            // Group 1 holds the single values and three Amount rows, SubGroupIndex 1 to 3 becoming
            // rows 0 to 2; groups 2 and 3 are charge pages with sequence 300 and 301, each with a
            // page number and an amount; group 4 is the comment of type 55. The range row gives
            // Mass range type 5 from 1 g to 9 g.
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO TblGroupData VALUES (1, 7, 200003, NULL, NULL), (2, 7, 200076, NULL, 300), (3, 7, 200076, NULL, 301), (4, 7, 200124, NULL, 55);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, SubGroupIndex, LongValue, DoubleValue, StringValue, UOM) VALUES " +
                "(1, 1, 100101, NULL, NULL, 2.5, NULL, 'g'), (2, 1, 100102, NULL, NULL, NULL, 'Water', NULL), (3, 1, 100103, NULL, 42, NULL, NULL, NULL)," +
                "(4, 1, 100105, 1, NULL, 1.5, NULL, 'lb'), (5, 1, 100105, 2, NULL, 2.5, NULL, 'lb'), (6, 1, 100105, 3, NULL, 3.5, NULL, 'lb')," +
                "(7, 2, 100110, NULL, 1, NULL, NULL, NULL), (8, 2, 100111, NULL, NULL, 10, NULL, 't'), (9, 3, 100110, NULL, 2, NULL, NULL, NULL), (10, 3, 100111, NULL, NULL, 20, NULL, 't')," +
                "(11, 4, 100313, NULL, NULL, NULL, '" + comment + "', NULL);" +
                "INSERT INTO TblRangeData (RangeID, GroupID, FieldTypeID, RangeTypeID, RangeCategory, Low, LowUOM, LowWidth, High, HighUOM, HighWidth) VALUES (1, 1, 100101, 5, 1, 1, 'g', 1, 9, 'g', 1);" +
                "INSERT INTO OperationConditionalLogicParameter VALUES (1, 7, 'Starts-After', 1, 30, 'min'), (2, 7, 'Starts-After', 2, 45, 'min'), (3, 8, 'Starts-After', 9, 5, 's');");
            var op = new Charge(db);

            // The manager comes from GetOperationsDataManagerSingleton and is handed db.Paths on
            // each load, so every test reads its own freshly seeded database.
            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(op.Dop, db.Paths);

            // A value found in the database is flagged IsLoadedValue and not IsDefaultValue, and
            // the unit element carries its own flag.
            Assert.True(op.Mass.IsLoadedValue && op.MassUnit.IsLoadedValue && !op.Mass.IsDefaultValue);
            AssertValues(op);
            // Page 1, sequence 301, has its own stored amount, so its paged element is flagged
            // loaded as well.
            op.Pages.PageManager.PageIndex = 1;
            Assert.True(op.PageAmount.IsLoadedValue);
            // Row 0 belongs to comment type 54, for which no group is stored, so its value stays
            // null.
            op.Comment.RowIndex = 0;
            Assert.Null(op.Comment.Value);
        }

        /// <summary>The values the tests store for the test operation, as they come back.</summary>
        internal static void AssertValues(Charge op)
        {
            Assert.Equal(2.5, op.Mass.GetValueDouble());
            Assert.Equal("g", op.MassUnit.Value);
            Assert.Equal("Water", op.Name.Value);
            Assert.Equal(42, op.Count.GetValueLong());
            // Three stored SubGroupIndex rows give three grid rows, read as 1.5, 2.5 and 3.5 for i
            // = 0, 1, 2.
            Assert.Equal(3, op.Amount.Count);
            for (int i = 0; i < 3; i++)
            {
                op.Amount.RowIndex = i;
                op.AmountUnit.RowIndex = i;
                Assert.Equal(1.5 + i, op.Amount.GetValueDouble());
                Assert.Equal("lb", op.AmountUnit.Value);
            }
            // Each stored charge page group becomes one page; page p holds page number p + 1 and
            // amount 10 * (p + 1), so page 1 reads 2 and 20 t.
            Assert.Equal(2, op.Pages.PageManager.PageCount);
            for (int p = 0; p < 2; p++)
            {
                op.Pages.PageManager.PageIndex = p;
                op.Pages.RowIndex = p;
                Assert.Equal(p + 1, op.Pages.GetValueLong());
                Assert.Equal(10.0 * (p + 1), op.PageAmount.GetValueDouble());
                Assert.Equal("t", op.PageAmountUnit.Value);
            }
            // Ranges is keyed by the RangeTypeID of the TblRangeData row, here 5.
            BPRange range = op.Mass.Ranges[5];
            Assert.Equal(1, range.LowValue);
            Assert.Equal(9, range.HighValue);
            Assert.Equal("g", range.HighUOM);
            op.Comment.RowIndex = 1;
            Assert.Equal("mix slowly", op.Comment.Value);
            AssertTiming(op);
        }

        internal static void AssertTiming(Charge op)
        {
            // Only the two Starts-After rows of operation 7 become grid rows, so row i reads layer
            // i + 1 and delay 30 + 15 * i, e.g. row 1 is layer 2, 45 min; the row with layer 9 for
            // operation 8 is not loaded.
            Assert.Equal(2, op.Layer.Count);
            for (int i = 0; i < 2; i++)
            {
                op.Layer.RowIndex = op.Delay.RowIndex = op.DelayUnit.RowIndex = i;
                Assert.Equal(i + 1, op.Layer.GetValueLong());
                Assert.Equal(30 + 15 * i, op.Delay.GetValueDouble());
                Assert.Equal("min", op.DelayUnit.Value);
            }
        }

        [Fact]
        public void AnElementWithoutAStoredRowGetsItsDefault()
        {
            var db = StepWithOperation();
            // The grid is stored with its middle row blank, row 3 before row 1.
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO TblGroupData VALUES (1, 7, 200003, NULL, NULL), (2, 7, 200076, NULL, 300);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, SubGroupIndex, LongValue, DoubleValue, UOM) VALUES (7, 2, 100110, NULL, 1, NULL, NULL)," +
                "(1, 1, 100105, 3, NULL, 9, 'L'), (2, 1, 100104, 3, 33, NULL, NULL), (3, 1, 100104, 1, 11, NULL, NULL), (4, 1, 100105, 1, NULL, 5, 'L');");
            var op = new Charge(db);

            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(op.Dop, db.Paths);

            var rows = new List<string>();
            // Grid.Count is 3 because the highest stored SubGroupIndex is 3, though only rows 1
            // and 3 are stored, and those were inserted with row 3 first.
            for (int i = 0; i < op.Grid.Count; i++)
            {
                op.Grid.RowIndex = op.Amount.RowIndex = op.AmountUnit.RowIndex = i;
                rows.Add(op.Grid.Value + " " + op.Amount.Value + " " + op.AmountUnit.Value);
            }
            // Row 1 has no stored fields, so all three elements read as empty text and the joined
            // row is just the two separating spaces.
            Assert.Equal(new[] { "11 5 L", "  ", "33 9 L" }, rows);

            // Page 0 has its page number stored but no amount or unit, so PageAmountUnit falls
            // back to kg, the Mass unit of the step's input unit set, and is flagged default
            // rather than loaded while the controller itself is loaded.
            op.Pages.PageManager.PageIndex = 0;
            Assert.Equal("kg", op.PageAmountUnit.Value);
            Assert.True(op.PageAmountUnit.IsDefaultValue);
            Assert.False(op.PageAmountUnit.IsLoadedValue);
            Assert.True(op.Pages.IsLoadedValue);
        }

        [Fact]
        public void ASelectionValuePicksTheModelElementOfAStoredField()
        {
            // Operation 22 stores amount 100196 once; the text of 100197 says which field it is.
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (3, 22);" +
                "INSERT INTO TblGroupData VALUES (1, 3, 200004, NULL, NULL);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue, StringValue, LongValue) VALUES " +
                "(1, 1, 100197, NULL, 'Vessel Amount', NULL), (2, 1, 100196, 12.5, NULL, NULL), (3, 1, 100198, NULL, NULL, 4);");
            var dop = new DataOperation(22, 3, 1, db.Paths);
            dop.AddDataElement(new Key("string", 22, 0, 200004, 100197));
            DataElement component = dop.AddDataElement(new Key("double", 22, 0, 200004, 100829));
            DataElement vessel = dop.AddDataElement(new Key("double", 22, 0, 200004, 100830));
            dop.AddDataElement(new Key("long", 22, 0, 200004, 100198));
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            // Only field 100196 is stored; the text Vessel Amount in field 100197 sends its value
            // to the vessel element 100830, and the component element 100829 is left null.
            odm.LoadDataValues(dop, db.Paths);

            Assert.Equal(12.5, vessel.GetValueDouble());
            Assert.Null(component.Value);
            // The selection queries answer from the loaded rows, and "absent" for a key with none.
            Assert.Equal("Vessel Amount", odm.GetSelectionFieldValueString(3, new Key(3, 22, 0, 200004, 100197)));
            // The integer query returns the LongValue 4 stored for field 100198; field 100199 has
            // no row, so the queries below answer null and false.
            Assert.Equal(4, odm.GetSelectionFieldValueInteger(3, new Key(2, 22, 0, 200004, 100198)));
            Assert.True(odm.DoesFieldExist(3, new Key(1, 22, 0, 200004, 100196)));
            Assert.Null(odm.GetSelectionFieldValueString(3, new Key(3, 22, 0, 200004, 100199)));
            Assert.Null(odm.GetSelectionFieldValueInteger(3, new Key(2, 22, 0, 200004, 100199)));
            Assert.False(odm.DoesFieldExist(3, new Key(1, 22, 0, 200004, 100199)));
        }

        [Fact]
        public void EmissionControlPathRowsLandOnTheirGridRows()
        {
            // Group 200117 keeps its grid rows in sequence numbers 200 and up: row = sequence - 200.
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 22);" +
                "INSERT INTO TblGroupData VALUES (1, 9, 200117, NULL, 202), (2, 9, 200117, NULL, 201);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue) VALUES (1, 1, 100105, 2.5), (2, 2, 100105, 1.5);");
            var dop = new DataOperation(22, 9, 1, db.Paths);
            DataElement grid = dop.AddColumnElement(new Key("long", 22, 0, 200117, 100104), null);
            DataElement amount = dop.AddColumnElement(new Key("double", 22, 0, 200117, 100105), grid);

            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(dop, db.Paths);

            // Sequences 202 and 201 map to rows 2 and 1 whatever their insertion order, so amount
            // has three rows and row 0 holds no stored value.
            Assert.Equal(3, amount.Count);
            amount.RowIndex = 1;
            Assert.Equal(1.5, amount.GetValueDouble());
            amount.RowIndex = 2;
            Assert.Equal(2.5, amount.GetValueDouble());
        }

        [Fact]
        public void LayerCompositionPivotsToComponentsAndBack()
        {
            // Layer A holds materials 5 and 7 with amounts 2 and 1; layer B holds material 5 with
            // amount 3.
            var a = new LayerData { LayerName = "A" };
            a.MaterialIDs.AddRange(new long[] { 5, 7 });
            a.MaterialAmounts.AddRange(new[] { 2.0, 1.0 });
            var b = new LayerData { LayerName = "B" };
            b.MaterialIDs.Add(5);
            b.MaterialAmounts.Add(3.0);
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();

            // The pivot is keyed by material ID and then by layer name; the IDs come out as 5, 7
            // even though B was passed before A.
            var byComponent = odm.TransformLayerCompositionToComponentWiseComposition(new List<LayerData> { b, a });
            Assert.Equal(new long[] { 5, 7 }, byComponent.Keys);
            Assert.Equal(3.0, byComponent[5]["B"]);
            Assert.Equal(1.0, byComponent[7]["A"]);
            // Pivoting back yields the layers in name order A, B, each with its material IDs
            // ascending and the amounts aligned to them, so A reads 5, 7 with 2.0, 1.0.
            List<LayerData> layers = odm.TransformComponentWiseCompositionToLayerComposition(byComponent);
            Assert.Equal(new[] { "A", "B" }, layers.ConvertAll(l => l.LayerName));
            Assert.Equal(new long[] { 5, 7 }, layers[0].MaterialIDs);
            Assert.Equal(new[] { 2.0, 1.0 }, layers[0].MaterialAmounts);
            // An empty layer list gives null, not an empty dictionary.
            Assert.Null(odm.TransformLayerCompositionToComponentWiseComposition(new List<LayerData>()));
        }

        [Fact]
        public void MultipleTransferGroupsLoadAsGridRowsBesideSingleValues()
        {
            // Operation 45 keeps grid row r of group 200158 in a group of its own, GroupIndex 300026 + r.
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 45);" +
                "INSERT INTO TblGroupData VALUES (1, 9, 200158, NULL, NULL), (2, 9, 200158, 300026, NULL), (3, 9, 200158, 300027, NULL);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue) VALUES (1, 1, 100101, 5), (2, 2, 100105, 1.5), (3, 3, 100105, 2.5);");
            DataElement single, grid, amount;
            DataOperation dop = MultipleTransfer(db, out single, out grid, out amount);

            // Group 1 has no GroupIndex and supplies the single value; groups with GroupIndex
            // 300026 and 300027 become grid rows 0 and 1.
            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(dop, db.Paths);

            AssertMultipleTransfer(single, amount);
        }

        /// <summary>
        /// Registers a single value and a grid column under the same group number 200158, so one
        /// load has to tell the plain group apart from the indexed grid-row groups.
        /// </summary>
        internal static DataOperation MultipleTransfer(TestDb db, out DataElement single, out DataElement grid, out DataElement amount)
        {
            var dop = new DataOperation(45, 9, 1, db.Paths);
            single = dop.AddDataElement(new Key("double", 45, 0, 200158, 100101));
            grid = dop.AddColumnElement(new Key("long", 45, 0, 200158, 100104), null);
            amount = dop.AddColumnElement(new Key("double", 45, 0, 200158, 100105), grid);
            return dop;
        }

        internal static void AssertMultipleTransfer(DataElement single, DataElement amount)
        {
            // The single value is 5, and the two grid rows follow GroupIndex order: 1.5 for 300026
            // and 2.5 for 300027.
            Assert.Equal(5, single.GetValueDouble());
            Assert.Equal(2, amount.Count);
            amount.RowIndex = 0;
            Assert.Equal(1.5, amount.GetValueDouble());
            amount.RowIndex = 1;
            Assert.Equal(2.5, amount.GetValueDouble());
        }
        internal static TestDb PolymerLayerStep()
        {
            // Operation 90 stores one group per layer (sequence 500 + layer): name, materials and amounts.
            var db = new TestDb();
            // Layer L1, sequence 500, holds materials 5 and 7 with amounts 2 and 1 at
            // SubGroupIndex 1 and 2; layer L2, sequence 501, holds material 5 with amount 3.
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 90);" +
                "INSERT INTO TblGroupData VALUES (1, 9, 200096, NULL, 500), (2, 9, 200096, NULL, 501);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, SubGroupIndex, LongValue, DoubleValue, StringValue) VALUES " +
                "(1, 1, 100043, NULL, NULL, NULL, 'L1'), (2, 1, 100041, 1, 5, NULL, NULL), (3, 1, 100235, 1, NULL, 2, NULL), (4, 1, 100041, 2, 7, NULL, NULL), (5, 1, 100235, 2, NULL, 1, NULL)," +
                "(6, 2, 100043, NULL, NULL, NULL, 'L2'), (7, 2, 100041, 1, 5, NULL, NULL), (8, 2, 100235, 1, NULL, 3, NULL);");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);");
            return db;
        }

        /// <summary>The polymer layer grids: layer names, and one page per component with its layers.</summary>
        internal class Polymer
        {
            public DataOperation Dop;
            public DataElement Separation, Layers, Component, Layer, Amount;

            /// <summary>
            /// Layers lists the layer names as a grid column, while Component pages the stored
            /// layers by material, each page holding the layer name and amount of that material in
            /// Layer and Amount.
            /// </summary>
            public Polymer(TestDb db)
            {
                Dop = new DataOperation(90, 9, 1, db.Paths);
                Separation = Dop.AddDataElement(new Key("string", 90, 0, 200515, 100998));
                Layers = Dop.AddColumnElement(new Key("string", 90, 0, 200096, 100788), null);
                Component = Dop.AddPageController(new Key("long", 90, 0, 200096, 100925), 10);
                Layer = Dop.AddPagedElement(new Key("string", 90, 0, 200096, 100785), Component, true);
                Amount = Dop.AddPagedElement(new Key("double", 90, 0, 200096, 100989), Component, true);
                foreach (DataElement de in new[] { Component, Layer, Amount })
                {
                    // Component, Layer and Amount are each tied to the Separation element with the
                    // predicate value Percent Separation; no group 200515 is seeded, and the pages
                    // are still expected to load.
                    de.SetPredicate(Separation, "Percent Separation");
                }
            }

            public void AssertLayers()
            {
                Assert.Equal(2, Layers.Count);
                Layers.RowIndex = 1;
                Assert.Equal("L2", Layers.Value);
                // Material 5 is in both layers, material 7 in L1 only.
                Assert.Equal(2, Component.PageManager.PageCount);
                // Page 0 is material 5, present in both layers, so its row 1 reads L2 with amount
                // 3; page 1 is material 7, present only in L1, so its row 0 reads L1 with amount
                // 1.
                Component.PageManager.PageIndex = Component.RowIndex = 0;
                Assert.Equal(5, Component.GetValueLong());
                Layer.RowIndex = Amount.RowIndex = 1;
                Assert.Equal("L2", Layer.Value);
                Assert.Equal(3, Amount.GetValueDouble());
                Component.PageManager.PageIndex = Component.RowIndex = 1;
                Assert.Equal(7, Component.GetValueLong());
                Layer.RowIndex = Amount.RowIndex = 0;
                Assert.Equal("L1", Layer.Value);
                Assert.Equal(1, Amount.GetValueDouble());
            }
        }

        [Fact]
        public void PolymerLayersLoadAsOnePagePerComponent()
        {
            var db = PolymerLayerStep();
            var op = new Polymer(db);

            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(op.Dop, db.Paths);

            op.AssertLayers();
        }

        [Fact]
        public void AnAmountBasisLayerWithoutAmountsIsSkippedForEachOfItsRows()
        {
            // Layer L1 has a layer amount (amount basis) and two materials but no material amounts.
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 90);" +
                "INSERT INTO TblGroupData VALUES (1, 9, 200096, NULL, 500), (2, 9, 200155, NULL, NULL);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, SubGroupIndex, LongValue, DoubleValue, StringValue, UOM) VALUES " +
                "(1, 1, 100043, NULL, NULL, NULL, 'L1', NULL), (2, 1, 100004, NULL, NULL, 4, NULL, 'kg'), (3, 1, 100041, 1, 5, NULL, NULL, NULL)," +
                "(4, 1, 100041, 2, 7, NULL, NULL, NULL), (5, 2, 100099, NULL, NULL, NULL, 'done', NULL);");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);");
            var dop = new DataOperation(90, 9, 1, db.Paths);
            DataElement basis = dop.AddColumnElement(new Key("string", 90, 0, 200096, 100788), null);
            dop.AddColumnElement(new Key("string", 90, 0, 200096, 100789), basis);
            DataElement component = dop.AddPageController(new Key("long", 90, 0, 200096, 100926), 10);
            dop.AddPagedElement(new Key("double", 90, 0, 200096, 100990), component, true);
            // This element lives in group 200155, stored after the layer group, so its value shows
            // the load carries on past the skipped layer.
            DataElement last = dop.AddDataElement(new Key("string", 90, 0, 200155, 100937));

            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(dop, db.Paths);

            // L1 has a layer amount but no material amounts, so no component page is built for
            // either of its two materials, while the later group still loads its text done.
            Assert.Equal(0, component.PageManager.PageCount);
            Assert.Equal("done", last.Value);
        }

        [Fact]
        public void ABlendMaterialGroupWithoutFieldRowsLoads()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (3, 10);" +
                "INSERT INTO TblGroupData VALUES (1, 3, 200001, NULL, NULL), (2, 3, 200003, NULL, NULL);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue) VALUES (1, 2, 100101, 2.5);");
            var dop = new DataOperation(10, 3, 1, db.Paths);
            DataElement temp = dop.AddDataElement(new Key("double", 10, 0, 200003, 100101));

            // Group 200001 has a TblGroupData row but no TblFieldData rows; the load still reaches
            // group 200003 and fills 2.5.
            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(dop, db.Paths);

            Assert.Equal(2.5, temp.GetValueDouble());
        }

        [Fact]
        public void EmissionGroupsLoadAsOnePagePerEquipment()
        {
            // Each equipment of the emission control group (200026) has a group of its own; pages go
            // by ascending equipment ID.
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Step (StepID, InputUOMSetID) VALUES (1, 1);" +
                "INSERT INTO Operation (OperationID, OperationTypeID) VALUES (9, 22);" +
                "INSERT INTO TblGroupData VALUES (1, 9, 200026, NULL, 1), (2, 9, 200026, NULL, 1);" +
                "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, LongValue, DoubleValue) VALUES " +
                "(1, 1, 100094, 40, NULL), (2, 1, 100107, 3, NULL), (3, 1, 100101, NULL, 1.5), (4, 2, 100094, 12, NULL), (5, 2, 100107, 4, NULL), (6, 2, 100101, NULL, 2.5);");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);");
            var dop = new DataOperation(22, 9, 1, db.Paths);
            DataElement equipment = dop.AddPageController(new Key("long", 22, 0, 200026, 100094), 5);
            DataElement model = dop.AddColumnElement(new Key("long", 22, 0, 200026, 100107), null);
            DataElement rate = dop.AddPagedElement(new Key("double", 22, 0, 200026, 100101), equipment, false);

            OperationsDataManager.GetOperationsDataManagerSingleton().LoadDataValues(dop, db.Paths);

            // Both groups share sequence 1, so pages come from the equipment IDs: page 0 is
            // equipment 12 with model 4 and rate 2.5, page 1 is equipment 40 with model 3 and rate
            // 1.5. The model column follows the same order as the pages.
            Assert.Equal(2, equipment.PageManager.PageCount);
            for (int p = 0; p < 2; p++)
            {
                equipment.PageManager.PageIndex = equipment.RowIndex = model.RowIndex = p;
                Assert.Equal(p == 0 ? 12 : 40, equipment.GetValueLong());
                Assert.Equal(p == 0 ? 4 : 3, model.GetValueLong());
                Assert.Equal(p == 0 ? 2.5 : 1.5, rate.GetValueDouble());
            }
        }
    }
}
