/*
 * Builds Jet 4.0 OLE DB connection strings by appending the database path to a fixed provider
 * prefix, with a read-only variant that adds Mode=Read. The Create methods return connections that
 * are not yet open, so callers open and close them.
 */
using System.Data.OleDb;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// Builds the OLE DB connection strings and unopened connections for the project's Jet databases.
    /// </summary>
    public static class SQLCommandAdapter
    {
        private const string Provider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        public static string GenerateConnectionString(string dbPath)
        {
            return Provider + dbPath;
        }

        public static string GenerateReadOnlyConnectionString(string dbPath)
        {
            // The path is appended as given, with no quoting: "p.mdb" gives "...Data
            // Source=p.mdb;Mode=Read".
            return Provider + dbPath + ";Mode=Read";
        }

        public static OleDbConnection CreateConnection(string dbPath)
        {
            return new OleDbConnection(GenerateConnectionString(dbPath));
        }

        public static OleDbConnection CreateReadOnlyConnection(string dbPath)
        {
            return new OleDbConnection(GenerateReadOnlyConnectionString(dbPath));
        }
    }
}
