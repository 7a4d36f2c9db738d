/*
 * Checks which rows MaterialDynamicList and EquipmentDynamicList keep from seeded databases. Each
 * test seeds a fresh TestDb with SQL through TestDb.Run, builds a list from its Paths and a
 * comma-separated filter text, and compares the list's keys or values with the rows the filter
 * should keep.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;
using Xunit;

namespace BackEnd.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Materials carry a type number in the third column and a phase text in the fourth;
        /// material 7 has a CellType row and material 8 has none, which the cell filter tells
        /// apart.
        /// </summary>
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
            // Keys come back sorted by name, Nitrogen before Water, and the filter text matches
            // regardless of case, as Mixture below shows.
            Assert.Equal(new[] { "Nitrogen", "Water" }, new MaterialDynamicList(db.Paths, "purecomponent").Materials.Keys);
            Assert.Equal(new[] { "Brine" }, new MaterialDynamicList(db.Paths, "Mixture").Materials.Keys);
            // Only a phase material whose ID is a cell of the step is kept.
            Assert.Equal(new[] { "Solvent phase" }, new MaterialDynamicList(db.Paths, "cell").Materials.Keys);
            Assert.Equal(new[] { "Brine", "Nitrogen", "Solvent phase", "Water" },
                new MaterialDynamicList(db.Paths, "purecomponent,mixture,cell").Materials.Keys);
            // A phase prefix narrows pure components by the fourth column; Brine is Liquid1 too
            // but of type 2, so liquidpurecomponent keeps Water alone.
            Assert.Equal(new[] { "Nitrogen" }, new MaterialDynamicList(db.Paths, "gaspurecomponent").Materials.Keys);
            Assert.Equal(new[] { "Water" }, new MaterialDynamicList(db.Paths, "liquidpurecomponent").Materials.Keys);
            Assert.Equal("11", new MaterialDynamicList(db.Paths, "utility").Materials["Steam"]);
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
                "INSERT INTO ActualEquipmentCommon VALUES (100, 'R-1', 1, 10), (101, 'C-1', 2, 10), (102, 'INV', 3, 10), (103, 'T-9', 50, 10), (104, 'R-2', 1, 20);");
            return db;
        }

        [Fact]
        public void CategoryEquipmentComesFromTheSavedQuery()
        {
            var db = EquipmentDb();
            // R-1 and C-1 are kept because classes 1 and 2 share the ReactorList entry, and T-9
            // through custom class 50; INV is on InventoryLocationList and R-2 lies in plant 20,
            // not plant 10 of step 1. Only the set of IDs is compared.
            var units = new EquipmentDynamicList(1, db.Paths, "Reactor,Tank").EquipmentUnits;
            Assert.Equal(new[] { "100", "101", "103" }, new SortedSet<string>(units.Values));
        }
    }
}
