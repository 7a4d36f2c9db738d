// Stands in for the Jet OLE DB provider's OleDbConnection, on SQLite (Mono.Data.Sqlite):
// "Data Source=" names the SQLite file; Mode=Read (or Mode=1) opens it read-only; the rest is ignored.
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// A connection to one database file.
    /// </summary>
    public sealed class OleDbConnection : DbConnection
    {
        private string connectionString = string.Empty;

        static OleDbConnection()
        {
            // Functions are attached to each SQLite connection when it opens.
            SqliteFunction.RegisterFunction(typeof(JetSql.FirstFunction));
        }

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>The open SQLite connection, or null while closed.</summary>
        internal SqliteConnection Inner { get; private set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            // Provider is neither required nor read in this stub, while the real OleDbConnection
            // rejects a connection string that names no Provider.
            set { connectionString = value ?? string.Empty; }
        }

        public override string Database
        {
            get { return string.Empty; }
        }

        public override string DataSource
        {
            get { return Setting("Data Source") ?? string.Empty; }
        }

        public override string ServerVersion
        {
            // This is a fixed text that is given even while the connection is closed, unlike the
            // real OleDbConnection, which reports the provider's version and throws when the
            // connection is closed.
            get { return "SQLite"; }
        }

        public override ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        public override void Open()
        {
            if (Inner != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            string path = Setting("Data Source");
            if (string.IsNullOrEmpty(path))
            {
                throw new OleDbException("No Data Source given in the connection string.", null);
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }
            if (!File.Exists(path))
            {
                throw new OleDbException("Could not find file '" + path + "'.", null);
            }
            // Jet's adModeRead is 1 (bit mask 3 selects read/write); Mode=Read is its text form.
            string mode = (Setting("Mode") ?? string.Empty).Trim();
            int modeValue;
            bool readOnly = int.TryParse(mode, out modeValue) ? (modeValue & 3) == 1
                : string.Equals(mode, "Read", StringComparison.OrdinalIgnoreCase);
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            builder.ReadOnly = readOnly;
            SqliteConnection inner = new SqliteConnection(builder.ConnectionString);
            try
            {
                inner.Open();
            }
            catch (SqliteException e)
            {
                inner.Dispose();
                throw new OleDbException(e.Message, e);
            }
            Inner = inner;
        }

        public override void Close()
        {
            if (Inner != null)
            {
                Inner.Dispose();
                Inner = null;
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Jet pools its connections; here each connection owns its file handle, so there is
        /// nothing to release.
        /// </summary>
        public static void ReleaseObjectPool()
        {
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (Inner == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            // isolationLevel is ignored here, while the real OleDbConnection passes it on to the
            // provider.
            return Inner.BeginTransaction();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(string.Empty, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        private string Setting(string name)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            object value;
            return builder.TryGetValue(name, out value) ? Convert.ToString(value) : null;
        }
    }
}
