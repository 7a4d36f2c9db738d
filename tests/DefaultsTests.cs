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
            var db = new TestDb();
            // Map row 200260001031 takes preference 101; map row 426120006591 takes 103 as its secondary.
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO [PREFER-OperationDefaults] VALUES (101, 2.5, 'L/min'), (103, 7, 'kg/h'), (999, 1, 'x');");
            DefaultValueMapManager map = DefaultValueMapManager.GetDefaultValueMapManager(db.Paths);

            DefaultValue leakRate = map.GetDefault(new Key("double", 20, 0, 200026, 100103));
            Assert.Equal(2.5, leakRate.Value);
            Assert.Equal("L/min", leakRate.UOM);
            Assert.Equal(7, map.GetDefault(new Key("double", 42, 0, 200612, 100659)).SecondaryValue);
            // Drying defaults come from the embedded internal defaults.
            Assert.Equal(0, map.GetDefault(new Key("double", 18, 0, 200158, 100228)).Value);
            Assert.Null(map.GetDefault(new Key("double", 20, 0, 200026, 100104)));
        }
    }
}
