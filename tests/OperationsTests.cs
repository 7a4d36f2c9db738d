/*
 * Seeds two rows into the test step database's Operation table and checks that GetAllOperations,
 * reached through the OperationsDataManager singleton, returns each OperationID mapped to its
 * BatchPlusLabel and nothing more.
 */
using System.Collections.Generic;
using BelneLia.BatchPlus.DataAccessLayer;
using Xunit;

namespace BackEnd.Tests
{
    public class OperationsTests
    {
        [Fact]
        public void AllOperationsOfAStepFileAreListedByLabel()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathStepDatabase,
                "INSERT INTO Operation (OperationID, OperationTypeID, BatchPlusLabel) VALUES (5, 22, 'Charge 1'), (9, 18, 'Dry');");
            Dictionary<int, string> operations = OperationsDataManager.GetOperationsDataManagerSingleton().GetAllOperations(db.Paths.FullPathStepDatabase);
            Assert.Equal(new Dictionary<int, string> { { 5, "Charge 1" }, { 9, "Dry" } }, operations);
        }
    }
}
