/*
 * Runs the emission manager against a throwaway test database. MakeDb seeds the equipment classes
 * and a unit set. MakeOperation builds an operation whose two source fields mix batch, inventory,
 * continuous and unknown equipment. MakeModelPages builds paged model input fields. Each test
 * builds a fresh database and operation, calls one EmissionManager method, then reads the columns
 * and pages back by moving RowIndex and PageIndex, so later asserts set those cursors again before
 * reading. Most expected values follow from the seeded rows: only equipment 10 and 11 belong to
 * the batch reactor class, so only they can be emission sources.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace BackEnd.Tests
{
    public class EmissionTests
    {
        /// <summary>
        /// Operation type ID used for every Key and DataOperation built here. The vapor emission
        /// model rows seeded in the second test are filtered by it, so the row for 23 never shows
        /// up in the results.
        /// </summary>
        private const int Op = 22;

        /// <summary>
        /// Equipment 10 and 11 are batch reactors, 20 an inventory location, 30 a continuous dryer.
        /// </summary>
        private static TestDb MakeDb()
        {
            var db = new TestDb();
            // Only class 1 is both a reactor and 'Batch'. Class 2 has no kind and class 3 is
            // 'Continuous', which is why equipment 20 and 30 never count as emission sources
            // below.
            TestDb.Run(db.Paths.FullPathEquipment,
                "INSERT INTO EquipmentClass VALUES (1, 'Reactor', 'Batch'), (2, 'Inventory Location', NULL), (3, 'Dryer', 'Continuous');" +
                "INSERT INTO ActualEquipmentCommon VALUES (10, 'R-1', 1, 1), (11, 'R-2', 1, 1), (20, 'T-1', 2, 1), (30, 'D-1', 3, 1);");
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);");
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Step (StepID, PlantID, InputUOMSetID) VALUES (1, 1, 1);");
            return db;
        }

        /// <summary>
        /// An operation with two emission-source fields: a grid column (200004/100019) holding
        /// 10, 20, 30, 99 and 11, and a single value (200005/100005) holding 11; the emission
        /// model pages (200026), the control-path grid (200117) and the model setting 100301.
        /// </summary>
        private static DataOperation MakeOperation(TestDb db, out DataElement grid, out DataElement single)
        {
            DataOperation dop = new DataOperation(Op, 1, 1, db.Paths);
            grid = dop.AddColumnElement(new Key("long", Op, 0, 200004, 100019), null);
            grid.Name = "Vessels";
            // 99 matches no ActualEquipmentCommon row, and 11 also goes into the single field.
            // This lets the tests check that unknown, non-batch and duplicate ids are all dropped.
            foreach (long id in new[] { 10L, 20L, 30L, 99L, 11L })
            {
                grid.Add();
                // SetValue writes at the current RowIndex, so the cursor is moved to the row Add
                // just appended.
                grid.RowIndex = grid.Count - 1;
                grid.SetValue(id);
            }
            single = dop.AddDataElement(new Key("long", Op, 0, 200005, 100005));
            single.Name = "Condenser";
            single.SetValue(11L);

            DataElement controller = dop.AddPageController(new Key("long", Op, 0, 200026, 100094), 5);
            dop.AddColumnElement(new Key("long", Op, 0, 200026, 100107), controller);
            dop.AddDataElement(new Key("string", Op, 0, 200026, 100301));
            DataElement paths = dop.AddColumnElement(new Key("long", Op, 0, 200117, 100019), null);
            dop.AddColumnElement(new Key("long", Op, 0, 200117, 100299), paths);
            // The 200124 grid has a type column with two string columns attached to it as their
            // parent, the same way the control-path column is attached to its equipment column
            // above.
            DataElement commentType = dop.AddColumnElement(new Key("long", Op, 0, 200124, 100314), null);
            dop.AddColumnElement(new Key("string", Op, 0, 200124, 100011), commentType);
            dop.AddColumnElement(new Key("string", Op, 0, 200124, 100313), commentType);
            // The dialog opens the operation with its defaults before the emission set-up.
            DefaultValuesManager.GetDefaultValuesManager(db.Paths).LoadDefaultValues(dop, db.Paths);
            return dop;
        }

        /// <summary>
        /// Reads every row of a column by moving its RowIndex. Afterwards the cursor sits on the
        /// last row, or is unchanged when the column is empty.
        /// </summary>
        private static long?[] Column(DataElement de)
        {
            var values = new List<long?>();
            for (int i = 0; i < de.Count; i++)
            {
                de.RowIndex = i;
                values.Add(de.GetValueLong());
            }
            return values.ToArray();
        }

        [Fact]
        public void SourcesAreTheKnownBatchEquipmentFields()
        {
            var db = MakeDb();
            DataElement grid, single;
            DataOperation dop = MakeOperation(db, out grid, out single);
            EmissionManager em = EmissionManager.GetEmissionManager(db.Paths);

            // Of the five grid ids only 10 and 11 qualify: 20 is an inventory location, 30 is
            // continuous and 99 is unknown. Both fields still count as sources even though they
            // share 11.
            List<DataElement> sources = em.GetEmissionSourceDataElements(dop);
            Assert.Equal(2, sources.Count);
            Assert.Contains(grid, sources);
            Assert.Contains(single, sources);

            // GetEmissionSources reads the operation the last public call was given.
            em.GetDefaultEmissionControlPathDefaults(dop, db.Paths);
            Dictionary<long?, string> byEquipment = em.GetEmissionSources();
            Assert.Equal(new long?[] { 10, 11 }, byEquipment.Keys.OrderBy(k => k).ToArray());
            Assert.Equal("Vessels", byEquipment[10]);
            // 11 is in both fields: the first field found names it.
            Assert.Equal("Vessels", byEquipment[11]);
        }

        [Fact]
        public void DefaultControlPathsAndModelsAreWrittenForEachSource()
        {
            var db = MakeDb();
            // Default control paths exist for 10 and 30, but 30 is continuous. Models are seeded
            // per field: two for the grid field (100019), one for the single field (100005), and
            // one for operation 23 that must be ignored.
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO [PREFER-DefaultECP] VALUES (10, 5), (30, 8);" +
                "INSERT INTO [PREFER-VaporEmissionModels] VALUES (22, 100019, 3), (22, 100019, 31), (22, 100005, 7), (23, 100005, 9);");
            DataElement grid, single;
            DataOperation dop = MakeOperation(db, out grid, out single);
            EmissionManager em = EmissionManager.GetEmissionManager(db.Paths);

            Assert.True(em.SetDefaultEmissionControlPathAndModelValues(dop, db.Paths));

            // Control paths: only source 10 has a default (30 is continuous, 11 has none).
            DataElement pathEquipment = dop.DataElements[new Key("long", Op, 0, 200117, 100019).EncodedKey];
            DataElement path = dop.DataElements[new Key("long", Op, 0, 200117, 100299).EncodedKey];
            Assert.Equal(new long?[] { 10 }, Column(pathEquipment));
            path.RowIndex = 0;
            Assert.Equal(5L, path.GetValueLong());
            Assert.True(path.IsDefaultValue);

            // Model pages: one per default model of each source row, by the row's field.
            DataElement controller = dop.DataElements[new Key("long", Op, 0, 200026, 100094).EncodedKey];
            DataElement model = dop.DataElements[new Key("long", Op, 0, 200026, 100107).EncodedKey];
            // Pages follow the source rows in order. Grid row 10 gets models 3 and 31, grid row 11
            // gets 3 and 31, and the single field's 11 gets 7, giving five pages.
            Assert.Equal(new long?[] { 10, 10, 11, 11, 11 }, Column(controller));
            var models = new List<long?>();
            for (int page = 0; page < controller.PageManager.PageCount; page++)
            {
                controller.PageManager.PageIndex = page;
                models.Add(model.GetValueLong());
            }
            Assert.Equal(new long?[] { 3, 31, 3, 31, 7 }, models.ToArray());
            // The model column holds one value per page, so its count matches the five pages.
            Assert.Equal(5, model.Count);

            // "No Calculation" leaves the models alone.
            DataOperation none = MakeOperation(db, out grid, out single);
            none.DataElements[new Key("string", Op, 0, 200026, 100301).EncodedKey].Value = "No Calculation";
            em.SetDefaultEmissionControlPathAndModelValues(none, db.Paths);
            // The controller is looked up by its key in the new operation, because the controller
            // variable belongs to dop.
            Assert.Equal(0, none.DataElements[controller.Key.EncodedKey].PageManager.PageCount);
        }

        [Fact]
        public void ControlPathDefaultsListEverySource()
        {
            var db = MakeDb();
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-DefaultECP] VALUES (10, 5);");
            DataElement grid, single;
            DataOperation dop = MakeOperation(db, out grid, out single);

            long[][] defaults = EmissionManager.GetEmissionManager(db.Paths).GetDefaultEmissionControlPathDefaults(dop, db.Paths);

            // One entry per distinct batch source. Source 10 carries its default path 5 after the
            // equipment id; source 11 has no default, so its entry holds only the id.
            Assert.Equal(2, defaults.Length);
            Assert.Equal(new long[] { 10, 5 }, defaults.Single(d => d[0] == 10));
            Assert.Equal(new long[] { 11 }, defaults.Single(d => d[0] == 11));
        }

        /// <summary>
        /// The model pages of an operation with every emission input field: the non-ideal grids
        /// (Henry's components 100310, activity coefficients 100311/100308, user Henry's constants
        /// 100309/100306 with unit) as paged columns, every other field one value per page.
        /// </summary>
        private static DataOperation MakeModelPages(TestDb db, params long[] models)
        {
            DataOperation dop = new DataOperation(Op, 1, 1, db.Paths);
            DataElement controller = dop.AddPageController(new Key("long", Op, 0, 200026, 100094), 3);
            DataElement model = dop.AddColumnElement(new Key("long", Op, 0, 200026, 100107), controller);
            foreach (int id in new[] { 100310, 100311, 100309 })
            {
                dop.AddPagedElement(new Key("long", Op, 0, 200026, id), controller, true);
            }
            dop.AddPagedElement(new Key("double", Op, 0, 200026, 100308), controller, true);
            // The constant column gets a unit element from the HenrysConstantList list. The test
            // reads it back under the key type "uom" with the same field id.
            dop.AddUnitElement(dop.AddPagedElement(new Key("double", Op, 0, 200026, 100306), controller, true), "HenrysConstantList");
            foreach (int id in new[] { 100305, 100307, 100282, 100422 })
            {
                dop.AddPagedElement(new Key("string", Op, 0, 200026, id), controller, false);
            }
            foreach (int id in new[] { 100298, 100041, 100343 })
            {
                dop.AddPagedElement(new Key("long", Op, 0, 200026, id), controller, false);
            }
            dop.AddPagedElement(new Key("double", Op, 0, 200026, 100420), controller, false);
            dop.AddPagedElement(new Key("double", Op, 0, 200026, 100098), controller, false);
            dop.AddPagedElement(new Key("double", Op, 0, 200026, 100344), controller, false);
            foreach (int id in new[] { 100341, 100103, 100419, 100359, 100342, 100136, 100152, 100358, 100004 })
            {
                dop.AddUnitElement(dop.AddPagedElement(new Key("double", Op, 0, 200026, id), controller, false), "AmountList");
            }
            // Each model id becomes one page. A page is appended, a controller row is added and
            // set to source 10, then that page is selected so the model value is written on it.
            for (int page = 0; page < models.Length; page++)
            {
                controller.PageAppend();
                controller.Add();
                controller.RowIndex = page;
                controller.SetValue(10L);
                controller.PageManager.PageIndex = page;
                model.SetValue(models[page]);
            }
            return dop;
        }

        /// <summary>
        /// Looks up a field of the model group (200026) by its value type and id. Unit elements are
        /// reached with the type "uom".
        /// </summary>
        private static DataElement Element(DataOperation dop, string type, int id)
        {
            return dop.DataElements[new Key(type, Op, 0, 200026, id).EncodedKey];
        }

        [Fact]
        public void NonIdealParametersAreCopiedToTheOtherNonIdealPages()
        {
            var db = MakeDb();
            // With models 35, 3 and 40, page 0 is the page the values are copied from, page 2 is a
            // target, and page 1 (ideal) is checked to stay untouched.
            DataOperation dop = MakeModelPages(db, 35, 3, 40);
            PageManager pages = Element(dop, "long", 100094).PageManager;
            pages.PageIndex = 0;
            DataElement useAspen = Element(dop, "string", 100305);
            useAspen.Value = "Yes";
            // The user and loaded flags are set next to the values so the asserts can check that
            // the flag is copied with the value, as useAspen.IsUserValue is on page 2.
            useAspen.IsUserValue = true;
            DataElement propertyModel = Element(dop, "long", 100298);
            propertyModel.SetValue(4L);
            propertyModel.IsLoadedValue = true;
            DataElement henrys = Element(dop, "long", 100310);
            foreach (long material in new[] { 101L, 102L })
            {
                // Subtracting 101 maps materials 101 and 102 to rows 0 and 1.
                henrys.RowIndex = (int)material - 101;
                henrys.SetValue(material);
                henrys.IsUserValue = true;
            }
            DataElement gammaComponent = Element(dop, "long", 100311);
            DataElement gamma = Element(dop, "double", 100308);
            gammaComponent.RowIndex = 0;
            gammaComponent.SetValue(101L);
            gammaComponent.IsUserValue = true;
            gamma.RowIndex = 0;
            gamma.SetValue(1.5);
            DataElement constantComponent = Element(dop, "long", 100309);
            DataElement constant = Element(dop, "double", 100306);
            DataElement constantUnit = Element(dop, "uom", 100306);
            // The chained assignment puts all three cursors on row 0, so component, constant and
            // unit line up on one row.
            constantComponent.RowIndex = constant.RowIndex = constantUnit.RowIndex = 0;
            constantComponent.SetValue(102L);
            constantComponent.IsUserValue = true;
            constant.SetValue(2.5);
            constantUnit.Value = "atm";

            Assert.True(EmissionManager.GetEmissionManager(db.Paths).CopyNonIdealParamtersInDop(dop));

            // The copy leaves the selected page where it was before the call.
            Assert.Equal(0, pages.PageIndex);
            pages.PageIndex = 2;
            Assert.Equal("Yes", useAspen.Value);
            Assert.True(useAspen.IsUserValue);
            Assert.Equal(4L, propertyModel.GetValueLong());
            henrys.RowIndex = 1;
            Assert.Equal(102L, henrys.GetValueLong());
            gammaComponent.RowIndex = gamma.RowIndex = 0;
            Assert.Equal(101L, gammaComponent.GetValueLong());
            Assert.Equal(1.5, gamma.GetValueDouble());
            constantComponent.RowIndex = constant.RowIndex = constantUnit.RowIndex = 0;
            Assert.Equal(102L, constantComponent.GetValueLong());
            Assert.Equal(2.5, constant.GetValueDouble());
            Assert.Equal("atm", constantUnit.Value);
            // Page 1 has an ideal model (3): nothing is copied there.
            pages.PageIndex = 1;
            Assert.Null(useAspen.Value);
            henrys.RowIndex = 1;
            Assert.Null(henrys.Value);
        }

        [Fact]
        public void StatusListsEnableTheFieldsOfTheCurrentModel()
        {
            var db = MakeDb();
            // Two pages with models 2 and 32. Page 1 is selected so the status lists follow model
            // 32.
            DataOperation dop = MakeModelPages(db, 2, 32);
            EmissionManager em = EmissionManager.GetEmissionManager(db.Paths);
            // A second project's manager must not change the first one's fields.
            EmissionManager.GetEmissionManager(MakeDb().Paths);
            Element(dop, "long", 100094).PageManager.PageIndex = 1;
            // Both dictionaries are filled by GetStatusLists, keyed by each element's Key.
            var enabled = new SortedDictionary<Key, DataElement>();
            var disabled = new SortedDictionary<Key, DataElement>();

            em.GetStatusLists(dop, enabled, disabled);

            // Model 32: the non-ideal group, additional volume, approach and emission temperature.
            Assert.Contains(disabled.Keys, k => k.DataElementTypeID == 100342);
            Assert.Equal(15, enabled.Count);
            Assert.Equal(19, disabled.Count);
            // Unit elements appear in the lists under their own "uom" keys, separate from their
            // value fields.
            Assert.Contains(enabled.Keys, k => k.DataElementTypeID == 100358 && k.Type == "uom");
            Assert.Contains(enabled.Keys, k => k.DataElementTypeID == 100306 && k.Type == "uom");
            Assert.Contains(enabled.Keys, k => k.DataElementTypeID == 100341 && k.Type == "double");
            Assert.Contains(enabled.Keys, k => k.DataElementTypeID == 100152 && k.Type == "uom");
            // Assert.Same checks that the lists hold the operation's own element objects, not
            // copies.
            Assert.Same(Element(dop, "double", 100358), enabled.Single(e => e.Key.DataElementTypeID == 100358 && e.Key.Type == "double").Value);
        }
    }
}
