using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace BelneLia.BatchPlus.ABPDTableDescriptors
{
    /// <summary>
    /// Base of the typed tables of StepDataSet and ProjectDataSet: a DataTable with a helper that
    /// declares its columns.
    /// </summary>
    public abstract class DescriptorTable : DataTable
    {
        protected DescriptorTable(string tableName)
            : base(tableName)
        {
        }

        /// <summary>
        /// Adds a column of the given type.
        /// </summary>
        protected DataColumn AddColumn(string columnName, Type dataType)
        {
            return Columns.Add(columnName, dataType);
        }

        /// <summary>
        /// Adds an ID column that numbers new rows itself, counting up from the highest ID present.
        /// </summary>
        protected DataColumn AddIDColumn(string columnName)
        {
            DataColumn column = Columns.Add(columnName, typeof(int));
            column.AutoIncrement = true;
            column.AutoIncrementSeed = 1;
            column.AutoIncrementStep = 1;
            column.AllowDBNull = false;
            return column;
        }
    }

    /// <summary>
    /// A typed table whose rows are of type TRow: typed indexer, count and enumeration. Because
    /// GetRowType returns TRow, DataTable.Select and GetChildRows give TRow[] arrays.
    /// </summary>
    public abstract class DescriptorTable<TRow> : DescriptorTable, IEnumerable<TRow>
        where TRow : DataRow
    {
        protected DescriptorTable(string tableName)
            : base(tableName)
        {
        }

        /// <summary>
        /// The row at the given position.
        /// </summary>
        public TRow this[int index]
        {
            get { return (TRow)Rows[index]; }
        }

        /// <summary>
        /// Number of rows in the table.
        /// </summary>
        public int Count
        {
            get { return Rows.Count; }
        }

        public IEnumerator<TRow> GetEnumerator()
        {
            foreach (DataRow row in Rows)
            {
                yield return (TRow)row;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override Type GetRowType()
        {
            return typeof(TRow);
        }
    }

    /// <summary>
    /// Base of the typed rows: typed access to a column that throws StrongTypingException on
    /// DBNull, as the designer's rows do.
    /// </summary>
    public abstract class DescriptorRow : DataRow
    {
        protected DescriptorRow(DataRowBuilder builder)
            : base(builder)
        {
        }

        /// <summary>
        /// The value of the column, or StrongTypingException when it is DBNull.
        /// </summary>
        protected T GetValue<T>(string columnName)
        {
            object value = this[columnName];
            if (value == DBNull.Value)
            {
                throw new StrongTypingException("The value for column '" + columnName + "' in table '"
                    + Table.TableName + "' is DBNull.", null);
            }
            return (T)value;
        }

        protected void SetValue(string columnName, object value)
        {
            this[columnName] = value;
        }
    }

    /// <summary>
    /// Base of the table adapters: one database table read and written through an OleDb data
    /// adapter whose statements take their values as positional ? parameters.
    /// </summary>
    public abstract class DescriptorTableAdapter
    {
        private readonly string sourceTable;
        private readonly string[] keyColumns;
        private OleDbConnection connection;

        /// <param name="sourceTable">The table as written in SQL, e.g. [PREFER-Models].</param>
        /// <param name="keyColumns">Columns that identify a row for UPDATE and DELETE.</param>
        protected DescriptorTableAdapter(string sourceTable, params string[] keyColumns)
        {
            this.sourceTable = sourceTable;
            this.keyColumns = keyColumns;
            ClearBeforeFill = true;
        }

        /// <summary>
        /// The connection that Fill and Update use; its connection string is set by the caller.
        /// </summary>
        public OleDbConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = new OleDbConnection();
                }
                return connection;
            }
            set { connection = value; }
        }

        /// <summary>
        /// Whether Fill empties the table first (default true).
        /// </summary>
        public bool ClearBeforeFill { get; set; }

        /// <summary>
        /// Fills the table with the rows of the source table, selecting the table's columns; where,
        /// if given, is a condition with ? placeholders for the values.
        /// </summary>
        protected int FillTable(DataTable table, string where, params object[] values)
        {
            string select = "SELECT " + ColumnList(table) + " FROM " + sourceTable;
            if (where != null)
            {
                select += " WHERE " + where;
            }
            return FillWithQuery(table, select, values);
        }

        /// <summary>
        /// Fills the table with the result of the given query.
        /// </summary>
        protected int FillWithQuery(DataTable table, string select, params object[] values)
        {
            OleDbCommand command = new OleDbCommand(select, Connection);
            foreach (object value in values)
            {
                command.Parameters.AddWithValue("?", value);
            }
            if (ClearBeforeFill)
            {
                table.Clear();
            }
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
            {
                return adapter.Fill(table);
            }
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table back: INSERT writes every
        /// column, the ID columns included, so that the IDs given in memory (and copied into child
        /// rows) are the ones stored; UPDATE and DELETE find the row by the original key values.
        /// </summary>
        protected int UpdateTable(DataTable table)
        {
            OleDbConnection cn = Connection;
            List<string> setColumns = new List<string>();
            foreach (DataColumn column in table.Columns)
            {
                if (Array.IndexOf(keyColumns, column.ColumnName) < 0)
                {
                    setColumns.Add(column.ColumnName);
                }
            }

            OleDbCommand insert = new OleDbCommand("INSERT INTO " + sourceTable + " (" + ColumnList(table)
                + ") VALUES (" + Placeholders(table.Columns.Count) + ")", cn);
            foreach (DataColumn column in table.Columns)
            {
                insert.Parameters.Add(Parameter(column, DataRowVersion.Current));
            }

            string keyCondition = string.Join(" AND ", Array.ConvertAll(keyColumns, k => k + " = ?"));
            OleDbCommand update = new OleDbCommand("UPDATE " + sourceTable + " SET "
                + string.Join(", ", setColumns.ConvertAll(c => c + " = ?")) + " WHERE " + keyCondition, cn);
            foreach (string name in setColumns)
            {
                update.Parameters.Add(Parameter(table.Columns[name], DataRowVersion.Current));
            }
            foreach (string key in keyColumns)
            {
                update.Parameters.Add(Parameter(table.Columns[key], DataRowVersion.Original));
            }

            OleDbCommand delete = new OleDbCommand("DELETE FROM " + sourceTable + " WHERE " + keyCondition, cn);
            foreach (string key in keyColumns)
            {
                delete.Parameters.Add(Parameter(table.Columns[key], DataRowVersion.Original));
            }

            using (OleDbDataAdapter adapter = new OleDbDataAdapter())
            {
                adapter.InsertCommand = insert;
                adapter.UpdateCommand = update;
                adapter.DeleteCommand = delete;
                return adapter.Update(table);
            }
        }

        private static string ColumnList(DataTable table)
        {
            StringBuilder list = new StringBuilder();
            foreach (DataColumn column in table.Columns)
            {
                if (list.Length > 0)
                {
                    list.Append(", ");
                }
                list.Append(column.ColumnName);
            }
            return list.ToString();
        }

        private static string Placeholders(int count)
        {
            string[] marks = new string[count];
            for (int i = 0; i < count; i++)
            {
                marks[i] = "?";
            }
            return string.Join(", ", marks);
        }

        private static OleDbParameter Parameter(DataColumn column, DataRowVersion version)
        {
            string name = (version == DataRowVersion.Original ? "Original_" : "") + column.ColumnName;
            return new OleDbParameter { ParameterName = name, SourceColumn = column.ColumnName, SourceVersion = version };
        }
    }
    /// <summary>
    /// A table adapter whose Fill reads every row of its table.
    /// </summary>
    public abstract class DescriptorTableAdapter<TTable> : DescriptorTableAdapter
        where TTable : DataTable
    {
        protected DescriptorTableAdapter(string sourceTable, params string[] keyColumns)
            : base(sourceTable, keyColumns)
        {
        }

        public int Fill(TTable dataTable)
        {
            return FillTable(dataTable, null);
        }
    }

    /// <summary>
    /// A table adapter that also writes its table's changes back.
    /// </summary>
    public abstract class UpdatingTableAdapter<TTable> : DescriptorTableAdapter<TTable>
        where TTable : DataTable
    {
        protected UpdatingTableAdapter(string sourceTable, params string[] keyColumns)
            : base(sourceTable, keyColumns)
        {
        }

        public int Update(TTable dataTable)
        {
            return UpdateTable(dataTable);
        }
    }
}
