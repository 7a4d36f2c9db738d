// Stands in for the Jet OLE DB provider's OleDbCommand, on SQLite: Text runs the statement (after
// JetSql's small rewrite of the Jet dialect), TableDirect reads every row of the named table,
// StoredProcedure runs the saved query of that name from the table SavedQueries of the file.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// A statement, table or saved query to run on an OleDbConnection.
    /// </summary>
    public sealed class OleDbCommand : DbCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();
        private string commandText = string.Empty;

        public OleDbCommand()
        {
            CommandType = CommandType.Text;
            CommandTimeout = 30;
            UpdatedRowSource = UpdateRowSource.None;
        }

        public OleDbCommand(string cmdText)
            : this()
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
            : this(cmdText)
        {
            Connection = connection;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? string.Empty; }
        }

        /// <summary>
        /// The timeout is stored but never handed to the SQLite command, unlike the real
        /// OleDbCommand, which passes it to the provider.
        /// </summary>
        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public new OleDbConnection Connection { get; set; }

        public new OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// This defaults to false here, while the real OleDbCommand defaults to true.
        /// </summary>
        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OleDbConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand command = Prepare(out OleDbConnection connection);
            try
            {
                SqliteDataReader reader = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                return new OleDbDataReader(reader, command,
                    (behavior & CommandBehavior.CloseConnection) != 0 ? connection : null);
            }
            catch (SqliteException e)
            {
                command.Dispose();
                throw new OleDbException(e.Message, e);
            }
        }

        public override int ExecuteNonQuery()
        {
            return Execute(command => command.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Execute(command => command.ExecuteScalar());
        }

        private T Execute<T>(Func<SqliteCommand, T> run)
        {
            using (SqliteCommand command = Prepare(out OleDbConnection connection))
            {
                try
                {
                    return run(command);
                }
                catch (SqliteException e)
                {
                    throw new OleDbException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Cancel does nothing in this stub, while the real OleDbCommand asks the provider to stop
        /// a running command.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// Prepare does nothing here and does not need an open connection, while the real
        /// OleDbCommand prepares the statement at the provider and throws when the connection is
        /// closed.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OleDbParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// Builds the SQLite command: the SQL for the command type, with the parameters bound in
        /// order to the placeholders.
        /// </summary>
        private SqliteCommand Prepare(out OleDbConnection connection)
        {
            connection = Connection;
            if (connection == null || connection.Inner == null)
            {
                throw new InvalidOperationException("The command needs an open connection.");
            }
            string sql;
            int placeholders = 0;
            switch (CommandType)
            {
                case CommandType.TableDirect:
                    sql = "SELECT * FROM [" + commandText.Trim().Trim('[', ']') + "]";
                    break;
                case CommandType.StoredProcedure:
                    sql = JetSql.Translate(SavedQuery(connection.Inner, commandText.Trim().Trim('[', ']')), out placeholders);
                    break;
                default:
                    sql = JetSql.Translate(commandText, out placeholders);
                    break;
            }
            if (parameters.Count < placeholders)
            {
                throw new OleDbException("No value given for one or more required parameters.", null);
            }
            SqliteCommand command = connection.Inner.CreateCommand();
            command.CommandText = sql;
            // There is no check that a command on a connection with a pending transaction has its
            // Transaction set, which the real OleDbCommand enforces by throwing
            // InvalidOperationException.
            command.Transaction = DbTransaction as SqliteTransaction;
            for (int i = 0; i < parameters.Count; i++)
            {
                object value = parameters[i].Value;
                if (value == null)
                {
                    value = DBNull.Value;
                }
                else if (value is Enum)
                {
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
                }
                command.Parameters.Add(new SqliteParameter(JetSql.PlaceholderName(i), value));
            }
            return command;
        }

        private static string SavedQuery(SqliteConnection connection, string name)
        {
            using (SqliteCommand lookup = connection.CreateCommand())
            {
                lookup.CommandText = "SELECT SqlText FROM SavedQueries WHERE Name = @name";
                lookup.Parameters.Add(new SqliteParameter("@name", name));
                object sql;
                try
                {
                    sql = lookup.ExecuteScalar();
                }
                catch (SqliteException e)
                {
                    throw new OleDbException(e.Message, e);
                }
                if (!(sql is string))
                {
                    throw new OleDbException("The saved query '" + name + "' does not exist.", null);
                }
                return (string)sql;
            }
        }
    }
}
