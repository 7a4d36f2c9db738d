/*
 * Gives each test its own set of project databases in a new temporary folder, named with a GUID so
 * separate instances do not share files. The constructor fills each path in Paths by running the
 * matching schema script from the Schema folder next to the test binaries. Tests then seed rows
 * with Run, which opens a fresh SQLite connection for every call.
 */
using System;
using System.IO;
using BelneLia.BatchPlus.Operations.Configuration;
using Mono.Data.Sqlite;

namespace BackEnd.Tests
{
    /// <summary>
    /// A project's databases in a temporary folder, made from src/Schema and seeded by the test.
    /// </summary>
    public class TestDb
    {
        public readonly ABPDProjectNamesLocations Paths = new ABPDProjectNamesLocations();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));

        public TestDb()
        {
            Directory.CreateDirectory(folder);
            Paths.FullPathProject = Create("Project");
            Paths.FullPathStepDatabase = Create("Step");
            Paths.FullPathMaterial = Create("Material");
            Paths.FullPathEquipment = Create("Equipment");
            Paths.FullPathLanguageDatabase = Create("Language");
            Paths.FullPathOperationInstructions = Create("OperatingInstructions");
        }

        private string Create(string name)
        {
            string file = Path.Combine(folder, name + ".mdb");
            string schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", name + ".sql");
            // Opening a connection to a file that does not exist creates it, so running the schema
            // script is what makes the database. The .mdb files are SQLite databases.
            Run(file, File.ReadAllText(schema));
            return file;
        }

        /// <summary>Runs SQL on one of the databases, e.g. Run(db.Paths.FullPathProject, "INSERT ...").</summary>
        public static void Run(string file, string sql)
        {
            using (var cn = new SqliteConnection("Data Source=" + file))
            {
                cn.Open();
                using (var cmd = new SqliteCommand(sql, cn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
