using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;
using Xunit;

namespace BackEnd.Tests
{
    public class ListTests
    {
        [Fact]
        public void ProjectLibrariesMapNamesToIDs()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO TblCommentLibrary VALUES (2, 'Safety'), (1, 'General');" +
                "INSERT INTO StreamCategoryTable VALUES (5, 'Waste');" +
                "INSERT INTO TblLaborCategory VALUES (3, 'Operator');" +
                "INSERT INTO TblRangeLibrary VALUES (4, 'Normal'), (6, NULL);");
            TestDb.Run(db.Paths.FullPathMaterial, "INSERT INTO ReactionDataSetTable VALUES (9, 'Kinetics');");

            Assert.Equal(new[] { "General", "Safety" }, new CommentDynamicList(db.Paths).Comments.Keys);
            Assert.Equal("2", new CommentDynamicList(db.Paths).Comments["Safety"]);
            Assert.Equal("5", new StreamCategoryDynamicList(db.Paths).StreamCategories["Waste"]);
            Assert.Equal("3", new LaborDynamicList(db.Paths).Labors["Operator"]);
            Assert.Equal("9", new ReactionDynamicList(db.Paths).RxnDataSets["Kinetics"]);
            var ranges = new RangeDynamicList(db.Paths).Ranges;
            Assert.Equal("4", Assert.Single(ranges).Value);
        }

        private static TestDb MaterialDb()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathMaterial,
                "INSERT INTO ActualMaterialCommon VALUES (1, 'Water', 1, 'Liquid1'), (2, 'Nitrogen', 1, 'Gas'), (3, 'Brine', 2, 'Liquid1')," +
                " (7, 'Solvent phase', 3, NULL), (8, 'Unused phase', 3, NULL);" +
                "INSERT INTO Utility VALUES (11, 'Steam', 150.5, 'C', NULL);");
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO CellType VALUES (7, 'Liquid1'), (NULL, 'Gas');");
            return db;
        }

        [Fact]
        public void MaterialsAreFilteredByTypeCellPhaseAndUtility()
        {
            var db = MaterialDb();
            Assert.Equal(new[] { "Nitrogen", "Water" }, new MaterialDynamicList(db.Paths, "purecomponent").Materials.Keys);
            Assert.Equal(new[] { "Brine" }, new MaterialDynamicList(db.Paths, "Mixture").Materials.Keys);
            // Only a phase material whose ID is a cell of the step is kept.
            Assert.Equal(new[] { "Solvent phase" }, new MaterialDynamicList(db.Paths, "cell").Materials.Keys);
            Assert.Equal(new[] { "Brine", "Nitrogen", "Solvent phase", "Water" },
                new MaterialDynamicList(db.Paths, "purecomponent,mixture,cell").Materials.Keys);
            Assert.Equal(new[] { "Nitrogen" }, new MaterialDynamicList(db.Paths, "gaspurecomponent").Materials.Keys);
            Assert.Equal(new[] { "Water" }, new MaterialDynamicList(db.Paths, "liquidpurecomponent").Materials.Keys);
            Assert.Equal("11", new MaterialDynamicList(db.Paths, "utility").Materials["Steam"]);
        }

        [Fact]
        public void UtilityTemperatureIsKeyedByUtilityID()
        {
            var db = MaterialDb();
            Assert.Equal(150.5.ToString() + ";C", new UtilityTemperatureInProject(db.Paths).UtilityTemperature["11"]);
        }

        private static TestDb EquipmentDb()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase, "INSERT INTO Step (StepID, PlantID) VALUES (1, 10), (2, 20);");
            TestDb.Run(db.Paths.FullPathEquipment,
                "INSERT INTO EquipmentClass VALUES (1, 'Reactor', 'Batch'), (2, 'Column', 'Continuous'), (3, 'Store', 'Batch');" +
                "INSERT INTO CustomEquipmentClass VALUES (50, 'Tank', 'Batch');" +
                "INSERT INTO EquipmentDropDown VALUES (1, 'ReactorList'), (2, 'ReactorList'), (3, 'InventoryLocationList');" +
                "INSERT INTO CustomEquipmentDropDown VALUES (50, 'TankList');" +
                "INSERT INTO ActualEquipmentCommon VALUES (100, 'R-1', 1, 10), (101, 'C-1', 2, 10), (102, 'INV', 3, 10), (103, 'T-9', 50, 10), (104, 'R-2', 1, 20);" +
                "INSERT INTO ActualEquipmentProperty VALUES (100, 1, 2000, 'L', NULL), (100, 65, NULL, NULL, 'SS316'), (100, 88, NULL, NULL, 'Glass');");
            return db;
        }

        [Fact]
        public void MeasureEquipmentListsBatchEquipmentOfTheStepsPlant()
        {
            var db = EquipmentDb();
            var units = new EquipmentDynamicList(1, db.Paths, "MeasureEquipment").EquipmentUnits;
            Assert.Equal(new Dictionary<string, string>
            {
                { "R-1;" + 2000.0 + ";L;Glass;SS316", "100" },
                { "T-9;;;;", "103" },
            }, units);
        }

        [Fact]
        public void CategoryEquipmentComesFromTheSavedQuery()
        {
            var db = EquipmentDb();
            var units = new EquipmentDynamicList(1, db.Paths, "Reactor,Tank").EquipmentUnits;
            Assert.Equal(new[] { "100", "101", "103" }, new SortedSet<string>(units.Values));
        }
    }
}
