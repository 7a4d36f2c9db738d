using System;
using System.Data.OleDb;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// Small helpers shared by the readers of the project's databases.
    /// </summary>
    public static class SQLHelper
    {
        public static string CreateSelectSQL(string tableName, string[] columnNames)
        {
            return "SELECT " + string.Join(", ", columnNames) + " FROM " + tableName;
        }

        /// <summary>Sets value from the column unless the column holds DBNull.</summary>
        public static void GetValue<T>(OleDbDataReader reader, int ordinal, ref T value)
        {
            if (!reader.IsDBNull(ordinal))
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                value = (T)Convert.ChangeType(reader.GetValue(ordinal), type);
            }
        }

        /// <summary>Closes the reader, when there is one, and then the connection.</summary>
        public static void Close(OleDbConnection con, OleDbDataReader reader)
        {
            if (reader != null)
            {
                reader.Close();
            }
            con.Close();
        }
    }
}
