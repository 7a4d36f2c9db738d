/*
 * Checks the default-value code against small databases that each test builds with TestDb and
 * fills through TestDb.Run before asking anything. DefaultValueMapManager is tested on joining its
 * embedded map with the project's PREFER-OperationDefaults rows, including secondary values and
 * rereading after those rows change. DefaultValuesManager is tested on the elements of a
 * DataOperation: LoadDefaultValues fills them, while GetDefaultValue, GetDefaultValueForUOMElement
 * and the other getters answer for one element or key, drawing on unit sets, step, material and
 * utility rows and preferences. NewProject and AddCommentGrid build the parts several tests share.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace BackEnd.Tests
{
    public class DefaultsTests
    {
        [Fact]
        public void DefaultValueMapJoinsTheEmbeddedMapWithThePreferences()
        {
            // Preference 999 matches none of the keys asked for below, so the asserts depend only
            // on rows 101 and 103.
            var db = new TestDb();
            // Map row 200260001031 takes preference 101; map row 426120006591 takes 103 as its secondary.
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min'), (103, 7, 'kg/h'), (999, 1, 'x');");
            DefaultValueMapManager map = DefaultValueMapManager.GetDefaultValueMapManager(db.Paths);

            // The primary value and unit of this key come from preference 101: 2.5 and L/min.
            DefaultValue leakRate = map.GetDefault(new Key("double", 20, 0, 200026, 100103));
            Assert.Equal(2.5, leakRate.Value);
            Assert.Equal("L/min", leakRate.UOM);
            Assert.Equal(7, map.GetDefault(new Key("double", 42, 0, 200612, 100659)).SecondaryValue);
            // Drying defaults come from the embedded internal defaults.
            Assert.Equal("Dry", map.GetDefault(new Key("string", 18, 0, 200158, 100231)).UOM);
            // A key that differs only in its last number has no map row, and GetDefault gives null
            // for it.
            Assert.Null(map.GetDefault(new Key("double", 20, 0, 200026, 100104)));
        }

        /// <summary>
        /// A project whose preferred unit set is 1 and whose step uses unit set 2.
        /// </summary>
        private static TestDb NewProject(string projectRows, string stepRows)
        {
            var db = new TestDb();
            // Preferred unit set 1 is stored in the project, and projectRows are appended in the
            // same batch, so an empty string adds nothing.
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);" + projectRows);
            // The step's unit set 2 is the one LoadDefaultValues takes the temperature unit K
            // from; the 3 in ActivityCoefficientModel matches what GetDefaultValue gives for the
            // model element in GetDefaultValueGivesTheMapValueAndTheEmissionValuesOfTheStep.
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Step (StepID, InputUOMSetID, ActivityCoefficientModel) VALUES (1, 2, 3);" + stepRows);
            return db;
        }

        /// <summary>
        /// The comment grid every operation has: comment type, comment and time stamp.
        /// </summary>
        private static DataElement[] AddCommentGrid(DataOperation dop)
        {
            // The type column is added with a null parent and the comment and time-stamp columns
            // with it as parent; the keys use dop.OperationID, so the grid belongs to whichever
            // operation is passed in.
            DataElement type = dop.AddColumnElement(new Key("long", dop.OperationID, 0, 200124, 100314), null);
            DataElement comment = dop.AddColumnElement(new Key("string", dop.OperationID, 0, 200124, 100011), type);
            DataElement stamp = dop.AddColumnElement(new Key("string", dop.OperationID, 0, 200124, 100313), type);
            return new[] { type, comment, stamp };
        }

        [Fact]
        public void LoadDefaultValuesFillsUnitsMapDefaultsModelTypeAndCommentRows()
        {
            TestDb db = NewProject(
                "INSERT INTO TblUOMSetDetail VALUES (1, 'Temperature', 'F'), (2, 'Temperature', 'K'), (2, 'Amount', 'kg');" +
                "INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min');" +
                "INSERT INTO TblCommentLibrary VALUES (2, 'Safety'), (4, 'Cleaning');",
                "INSERT INTO Operation (OperationID, OperationTypeID, ModelTypeID) VALUES (7, 20, 5);");
            var dop = new DataOperation(20, 7, 1, db.Paths);
            DataElement temperatureUnit = dop.AddUnitElement(dop.AddDataElement(new Key("double", 20, 0, 200004, 100098)), "TemperatureList");
            DataElement leakRate = dop.AddDataElement(new Key("double", 20, 0, 200026, 100103));
            DataElement leakRateUnit = dop.AddUnitElement(leakRate, "AmountList");
            DataElement modelType = dop.AddDataElement(new Key("long", 20, 0, 200509, 100107));
            DataElement[] comments = AddCommentGrid(dop);

            DefaultValuesManager.GetDefaultValuesManager(db.Paths).LoadDefaultValues(dop, db.Paths);

            // K is the temperature unit of set 2, the step's set, not the F of the project's
            // preferred set 1.
            Assert.Equal("K", temperatureUnit.Value);
            // Values are written into elements as text, so preference 101's 2.5 reads back as
            // "2.5".
            Assert.Equal("2.5", leakRate.Value);
            // The map unit L/min is used even though unit set 2 has kg for Amount, the list this
            // unit element names.
            Assert.Equal("L/min", leakRateUnit.Value);
            // 5 is the ModelTypeID of the Operation row in the step database, and the element is
            // marked as a loaded value.
            Assert.Equal("5", modelType.Value);
            Assert.True(modelType.IsLoadedValue);
            // Each of the two comment-library rows gives one grid row; row 1 is the second, type
            // 4, with an empty comment, read after both columns are moved to it.
            Assert.Equal(2, comments[0].Count);
            comments[0].RowIndex = 1;
            comments[1].RowIndex = 1;
            Assert.Equal("4", comments[0].Value);
            Assert.Equal("", comments[1].Value);
        }

        [Fact]
        public void LoadDefaultValuesGivesADryingOperationTheDefaultsOfItsBasis()
        {
            TestDb db = NewProject("INSERT INTO [PREFER-OperationDefaults] VALUES (104, 60, 'C'), (105, 0.2, 'm/s'), (106, 0.4, 'm/s');", "");
            var dop = new DataOperation(18, 7, 1, db.Paths);
            DataElement basis = dop.AddDataElement(new Key("string", 18, 0, 200158, 100231));
            DataElement saturationTemperature = dop.AddDataElement(new Key("double", 18, 0, 200158, 100228));
            DataElement surfaceFlowRate = dop.AddDataElement(new Key("double", 18, 0, 200158, 100229));
            AddCommentGrid(dop);

            DefaultValuesManager.GetDefaultValuesManager(db.Paths).LoadDefaultValues(dop, db.Paths);

            // The embedded defaults give a dry basis, which takes the secondary preferences.
            Assert.Equal("Dry", basis.Value);
            // 60 is preference 104, the dry, secondary preference of the saturation temperature;
            // its wet one, 109, is absent from this project.
            Assert.Equal("60", saturationTemperature.Value);
            // 0.4 is preference 106, the dry choice; 105's 0.2 is the wet one, as
            // DryingDefaultsFollowTheBasisAndTheModelType shows.
            Assert.Equal("0.4", surfaceFlowRate.Value);
        }

        [Fact]
        public void GetDefaultValueGivesTheMapValueAndTheEmissionValuesOfTheStep()
        {
            TestDb db = NewProject("INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min');",
                "INSERT INTO StepActivityCoefficients VALUES (11, 1.5), (12, 0.8);");
            var dop = new DataOperation(20, 7, 1, db.Paths);
            DataElement leakRate = dop.AddDataElement(new Key("double", 20, 0, 200026, 100103));
            DataElement material = dop.AddColumnElement(new Key("long", 20, 0, 200026, 100311), null);
            DataElement coefficient = dop.AddColumnElement(new Key("double", 20, 0, 200026, 100308), material);
            DataElement model = dop.AddDataElement(new Key("long", 20, 0, 200026, 100298));
            DataElement speciesModel = dop.AddDataElement(new Key("string", 20, 0, 200026, 100305));
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            // The map value of preference 101, given back as text.
            Assert.Equal("2.5", dvm.GetDefaultValue(leakRate, dop, db.Paths));
            // Row 1 of the material column is the second StepActivityCoefficients row, so its
            // material is 12; the coefficient column, still at row 0, reads the first row's 1.5.
            material.RowIndex = 1;
            Assert.Equal("12", dvm.GetDefaultValue(material, dop, db.Paths));
            Assert.Equal("1.5", dvm.GetDefaultValue(coefficient, dop, db.Paths));
            // 3 is the ActivityCoefficientModel that NewProject writes into the step row.
            Assert.Equal("3", dvm.GetDefaultValue(model, dop, db.Paths));
            Assert.Equal("Yes", dvm.GetDefaultValue(speciesModel, dop, db.Paths));
            // Row 2 is past the two coefficient rows, so there is no default and null comes back.
            coefficient.RowIndex = 2;
            Assert.Null(dvm.GetDefaultValue(coefficient, dop, db.Paths));
        }

        [Fact]
        public void DryingDefaultsFollowTheBasisAndTheModelType()
        {
            // 104 and 109 are the dry and wet saturation temperatures, 105 and 106 the wet and dry
            // surface flow rates, and 108 and 107 the basis numbers for model types 73 and 14.
            TestDb db = NewProject("INSERT INTO [PREFER-OperationDefaults] VALUES (1, 99, NULL), (104, 38.5, 'C'), (105, 0.2, 'm/s'), (106, 0.4, 'm/s'), (107, 5, NULL), (108, 9, NULL), (109, 35, 'C');", "");
            var dop = new DataOperation(72, 7, 1, db.Paths);
            DataElement basis = dop.AddDataElement(new Key("string", 72, 0, 200158, 100231));
            DataElement surfaceFlowRate = dop.AddDataElement(new Key("double", 72, 0, 200158, 100229));
            DataElement saturationTemperature = dop.AddDataElement(new Key("double", 72, 0, 200158, 100228));
            DataElement modelType = dop.AddDataElement(new Key("long", 72, 0, 200509, 100107));
            DataElement dryBasisNumber = dop.AddDataElement(new Key("double", 72, 0, 200158, 100048));
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            // Before the basis has any value, the surface flow rate gets -1, neither of its
            // preferences.
            Assert.Equal("-1", dvm.GetDefaultValue(surfaceFlowRate, dop, db.Paths));
            basis.Value = "Dry";
            Assert.Equal("0.4", dvm.GetDefaultValue(surfaceFlowRate, dop, db.Paths));
            // A lowercase "wet" basis selects the wet preference 105.
            basis.Value = "wet";
            Assert.Equal("0.2", dvm.GetDefaultValue(surfaceFlowRate, dop, db.Paths));
            // With the wet basis, the saturation temperature takes 109's 35, not 104's 38.5.
            Assert.Equal("35", dvm.GetDefaultValue(saturationTemperature, dop, db.Paths));
            // Model type 73 gives preference 108's 9 for the basis number, and model type 14 gives
            // 107's 5.
            modelType.SetValue(73L);
            Assert.Equal("9", dvm.GetDefaultValue(dryBasisNumber, dop, db.Paths));
            modelType.SetValue(14L);
            Assert.Equal("5", dvm.GetDefaultValue(dryBasisNumber, dop, db.Paths));
        }

        [Fact]
        public void UtilityFlowTakesTheSecondaryDefaultForAGasUtility()
        {
            TestDb db = NewProject("INSERT INTO [PREFER-OperationDefaults] VALUES (102, 10, 'kg/h'), (103, 20, 'm3/h');", "");
            // Utility 9 (Steam) points to material 5, whose phase is Gas; utility 10 points to
            // material 6, a Liquid.
            TestDb.Run(db.Paths.FullPathMaterial,
                "INSERT INTO ActualMaterialCommon VALUES (5, 'Steam', 1, 'Gas'), (6, 'Water', 1, 'Liquid');" +
                "INSERT INTO Utility VALUES (9, 'Steam', 150, 'C', 5), (10, 'Cooling water', 10, 'C', 6);");
            var dop = new DataOperation(42, 7, 1, db.Paths);
            DataElement utility = dop.AddDataElement(new Key("long", 42, 0, 200612, 100660));
            DataElement flow = dop.AddDataElement(new Key("double", 42, 0, 200612, 100659));
            DataElement flowUnit = dop.AddUnitElement(flow, "FlowRateList");
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            utility.SetValue(9L);
            // For the gas utility, both the flow value and its unit come from the secondary
            // preference 103.
            Assert.Equal("20", dvm.GetDefaultValue(flow, dop, db.Paths));
            Assert.Equal("m3/h", dvm.GetDefaultValue(flowUnit, dop, db.Paths));
            utility.SetValue(10L);
            // For the liquid utility they come from the primary preference 102.
            Assert.Equal("10", dvm.GetDefaultValue(flow, dop, db.Paths));
            Assert.Equal("kg/h", dvm.GetDefaultValue(flowUnit, dop, db.Paths));

            // Without a secondary preference, a gas utility keeps the primary value and its unit.
            db = NewProject("INSERT INTO [PREFER-OperationDefaults] VALUES (102, 10, 'kg/h');", "");
            TestDb.Run(db.Paths.FullPathMaterial,
                "INSERT INTO ActualMaterialCommon VALUES (5, 'Steam', 1, 'Gas');" +
                "INSERT INTO Utility VALUES (9, 'Steam', 150, 'C', 5);");
            dop = new DataOperation(42, 7, 1, db.Paths);
            dop.AddDataElement(new Key("long", 42, 0, 200612, 100660)).SetValue(9L);
            flow = dop.AddDataElement(new Key("double", 42, 0, 200612, 100659));
            flowUnit = dop.AddUnitElement(flow, "FlowRateList");
            dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);
            Assert.Equal("10", dvm.GetDefaultValue(flow, dop, db.Paths));
            Assert.Equal("kg/h", dvm.GetDefaultValue(flowUnit, dop, db.Paths));
        }

        [Fact]
        public void GetDefaultValueForUOMElementPrefersTheMapUnitToTheUnitSet()
        {
            TestDb db = NewProject(
                "INSERT INTO TblUOMSetDetail VALUES (1, 'Temperature', 'F'), (2, 'Temperature', 'K'), (2, 'Amount', 'kg');" +
                "INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min');", "");
            var dop = new DataOperation(20, 7, 1, db.Paths);
            DataElement temperature = dop.AddDataElement(new Key("double", 20, 0, 200004, 100098));
            DataElement temperatureUnit = dop.AddUnitElement(temperature, "TemperatureList");
            DataElement leakRateUnit = dop.AddUnitElement(dop.AddDataElement(new Key("double", 20, 0, 200026, 100103)), "AmountList");
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            // The temperature has no map default, so its unit comes from the set passed in, 2,
            // where Temperature is K.
            Assert.Equal("K", dvm.GetDefaultValueForUOMElement(2, temperatureUnit, db.Paths));
            // The leak-rate unit takes the map's L/min over set 2's kg.
            Assert.Equal("L/min", dvm.GetDefaultValueForUOMElement(2, leakRateUnit, db.Paths));
            // Asked for a value element rather than a unit element, the method gives null.
            Assert.Null(dvm.GetDefaultValueForUOMElement(2, temperature, db.Paths));
        }

        [Fact]
        public void ADataDialogLaunchRereadsThePreferredUnits()
        {
            TestDb db = NewProject("INSERT INTO TblUOMSetDetail VALUES (1, 'Flow Rate', 'L/min'), (2, 'Flow Rate', 'kg/h');", "");
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);
            // The unit comes from the project's preferred set 1 (L/min, not set 2's kg); a measure
            // with no row in the set gives an empty string.
            Assert.Equal("L/min", dvm.GetDefaultUOM(TypeUnitOfMeasure.FLOW_RATE));
            Assert.Equal("", dvm.GetDefaultUOM(TypeUnitOfMeasure.Density));
            // Both flow-rate rows now say m3/h, yet the next read still gives L/min: the units are
            // held until NeedUpdateProjectDBSet is set.
            TestDb.Run(db.Paths.FullPathProject, "UPDATE TblUOMSetDetail SET Unit = 'm3/h';");

            Assert.Equal("L/min", dvm.GetDefaultUOM(TypeUnitOfMeasure.FLOW_RATE));
            dvm.NeedUpdateProjectDBSet = true;
            Assert.Equal("m3/h", dvm.GetDefaultUOM(TypeUnitOfMeasure.FLOW_RATE));
        }

        [Fact]
        public void GetDefaultEmissionModelsForEquipmentSelectsByTheDatabaseField()
        {
            TestDb db = NewProject("INSERT INTO [PREFER-VaporEmissionModels] VALUES (22, 100196, 3), (22, 100196, 5), (22, 100829, 9), (23, 100196, 4), (22, 100041, 7);", "");
            // Row (23, 100196, 4) has another first value than this operation's 22, and row (22,
            // 100829, 9) is not read for the transformed key, which leaves 3 and 5.
            var dop = new DataOperation(22, 7, 1, db.Paths);
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            // 100829 is stored in database field 100196; 100041 has no transformation and is its own field.
            Assert.Equal(new List<int> { 3, 5 }, dvm.GetDefaultEmissionModelsForEquipment(db.Paths, dop, new Key("double", 22, 0, 200004, 100829)));
            Assert.Equal(new List<int> { 7 }, dvm.GetDefaultEmissionModelsForEquipment(db.Paths, dop, new Key("long", 22, 0, 200004, 100041)));
        }

        [Fact]
        public void ActivityCoefficientNumberAndComponentAvailablePhaseComeFromTheStepAndThePreferences()
        {
            TestDb db = NewProject("INSERT INTO [PREFER-PhysicalPropertyModels] VALUES ('Vapor Pressure', 'Antoine'), ('Component Available Phase', 'Liquid only');",
                "INSERT INTO StepActivityCoefficients VALUES (11, 1.5), (12, 0.8);");
            // A second project with one coefficient row and another phase preference, used to show
            // that answers follow the paths passed in.
            TestDb other = NewProject("INSERT INTO [PREFER-PhysicalPropertyModels] VALUES ('Component Available Phase', 'All phases');",
                "INSERT INTO StepActivityCoefficients VALUES (11, 1.5);");
            DefaultValuesManager dvm = DefaultValuesManager.GetDefaultValuesManager(db.Paths);

            // 2 counts the step's two StepActivityCoefficients rows.
            Assert.Equal(2, dvm.GetActivityCoefficientNumber(db.Paths));
            // Of the two PhysicalPropertyModels preferences, only the Component Available Phase
            // row is used here.
            Assert.Equal("Liquid only", dvm.GetDefaultCompAvailablePhase(db.Paths));
            // The data manager is shared: each call reads the databases it is given.
            DefaultValuesManager otherDvm = DefaultValuesManager.GetDefaultValuesManager(other.Paths);
            Assert.Equal(1, otherDvm.GetActivityCoefficientNumber(other.Paths));
            Assert.Equal("All phases", otherDvm.GetDefaultCompAvailablePhase(other.Paths));
            // Asking about the other project first leaves the answer for this one unchanged.
            Assert.Equal(2, dvm.GetActivityCoefficientNumber(db.Paths));
        }

        [Fact]
        public void DefaultValueUpdatedRereadsThePreferences()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathProject, "INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min'), (104, 60, 'C'), (109, 35, 'C');");
            DefaultValueMapManager map = DefaultValueMapManager.GetDefaultValueMapManager(db.Paths);
            // Before the change, 60 from preference 104 is the saturation temperature's secondary
            // value.
            Assert.Equal(60, map.GetDefault(new Key("double", 18, 0, 200158, 100228)).SecondaryValue);
            TestDb.Run(db.Paths.FullPathProject, "UPDATE [PREFER-OperationDefaults] SET CurrentDefaultValue = 3.5 WHERE OPDefaultID = 101; DELETE FROM [PREFER-OperationDefaults] WHERE OPDefaultID = 104;");

            // DefaultValueUpdated is static and takes only the paths; the asserts below use the
            // map object fetched before it, so that same object sees the new rows.
            DefaultValueMapManager.DefaultValueUpdated(db.Paths);

            // 3.5 is the updated value of preference 101.
            Assert.Equal(3.5, map.GetDefault(new Key("double", 20, 0, 200026, 100103)).Value);
            // The saturation temperature keeps its wet preference and loses the dry one that was removed.
            DefaultValue saturationTemperature = map.GetDefault(new Key("double", 18, 0, 200158, 100228));
            Assert.Equal(35, saturationTemperature.Value);
            Assert.Null(saturationTemperature.SecondaryValue);
        }
    }
}
