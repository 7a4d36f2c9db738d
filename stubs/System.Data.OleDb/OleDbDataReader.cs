// Stands in for the Jet OLE DB provider's OleDbDataReader, on SQLite: reads the rows of a
// command. The typed getters accept any integer width for an integer column (SQLite gives Int64
// where Jet gives Int32) but never turn a non-number into a number.
using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Forward-only rows of a command's result.
    /// </summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;
        private readonly SqliteCommand command;
        private readonly OleDbConnection closeWith;

        internal OleDbDataReader(SqliteDataReader inner, SqliteCommand command, OleDbConnection closeWith)
        {
            this.inner = inner;
            this.command = command;
            this.closeWith = closeWith;
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public override bool HasRows
        {
            get { return inner.HasRows; }
        }

        public override bool IsClosed
        {
            get { return inner.IsClosed; }
        }

        public override int RecordsAffected
        {
            get { return inner.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override void Close()
        {
            if (!inner.IsClosed)
            {
                inner.Close();
                command.Dispose();
                if (closeWith != null)
                {
                    closeWith.Close();
                }
            }
        }

        public override bool Read()
        {
            try
            {
                return inner.Read();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public override bool NextResult()
        {
            try
            {
                return inner.NextResult();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public override string GetName(int ordinal)
        {
            return inner.GetName(ordinal);
        }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < inner.FieldCount; i++)
            {
                if (string.Equals(inner.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            throw new IndexOutOfRangeException(name);
        }

        public override string GetDataTypeName(int ordinal)
        {
            return inner.GetDataTypeName(ordinal);
        }

        public override Type GetFieldType(int ordinal)
        {
            return inner.GetFieldType(ordinal);
        }

        public override DataTable GetSchemaTable()
        {
            return inner.GetSchemaTable();
        }

        public override object GetValue(int ordinal)
        {
            return inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, inner.FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = inner.GetValue(i);
            }
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return inner.IsDBNull(ordinal);
        }

        public override string GetString(int ordinal)
        {
            return (string)GetValue(ordinal);
        }

        public override bool GetBoolean(int ordinal)
        {
            object value = GetValue(ordinal);
            // Any integer counts as a Boolean here, true when it is not zero; System.Data.OleDb's
            // GetBoolean does no conversion and throws InvalidCastException for a value that is
            // not already a bool.
            return value is bool ? (bool)value : Integer(value) != 0;
        }

        public override byte GetByte(int ordinal)
        {
            return checked((byte)Integer(GetValue(ordinal)));
        }

        public override short GetInt16(int ordinal)
        {
            return checked((short)Integer(GetValue(ordinal)));
        }

        public override int GetInt32(int ordinal)
        {
            return checked((int)Integer(GetValue(ordinal)));
        }

        public override long GetInt64(int ordinal)
        {
            return Integer(GetValue(ordinal));
        }

        public override double GetDouble(int ordinal)
        {
            object value = GetValue(ordinal);
            // An integer reads as a double here, while the library's GetDouble takes only a double
            // value and throws for any other.
            return value is double || value is float || value is decimal ? Convert.ToDouble(value) : Integer(value);
        }

        public override float GetFloat(int ordinal)
        {
            return (float)GetDouble(ordinal);
        }

        public override decimal GetDecimal(int ordinal)
        {
            object value = GetValue(ordinal);
            // Any other number goes through GetDouble and then to decimal; the library's
            // GetDecimal takes only a decimal value.
            return value is decimal ? (decimal)value : Convert.ToDecimal(GetDouble(ordinal));
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return inner.GetDateTime(ordinal);
        }

        public override Guid GetGuid(int ordinal)
        {
            return inner.GetGuid(ordinal);
        }

        public override char GetChar(int ordinal)
        {
            return inner.GetChar(ordinal);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>An integer value of any width; anything else is the wrong type.</summary>
        private static long Integer(object value)
        {
            if (value is long || value is int || value is short || value is byte || value is sbyte
                || value is ushort || value is uint)
            {
                return Convert.ToInt64(value);
            }
            if (value is bool)
            {
                // A bool reads as 1 or 0 through every integer getter, which the library's
                // getters, doing no conversion, reject with InvalidCastException.
                return (bool)value ? 1 : 0;
            }
            throw new InvalidCastException("The value " + (value is DBNull ? "DBNull" : value.GetType().Name)
                + " is not an integer.");
        }
    }
}
