/*
 * Reads the whole TblLaborCategory table of the project database in its constructor. It exposes a
 * dictionary from labor grade name to its integer ID as text, ordered by
 * SortHelper.StringComparer.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public class LaborDynamicList
    {
        private SortedDictionary<string, string> sdLabors = new SortedDictionary<string, string>(SortHelper.StringComparer);

        public LaborDynamicList(ABPDProjectNamesLocations abpdpnl)
        {
            string connectionString = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathProject);

            OleDbConnection cn = new OleDbConnection();

            cn.ConnectionString = connectionString;
            // TableDirect opens the table by name, without a SQL statement.
            OleDbCommand query = new OleDbCommand("TblLaborCategory", cn);
            query.CommandType = CommandType.TableDirect;
            cn.Open();

            OleDbDataReader oleDbReader = query.ExecuteReader();
            int iLaborGradeOrdinal = oleDbReader.GetOrdinal("LaborGrade");
            int iLaborGradeIDOrdinal = oleDbReader.GetOrdinal("LaborGradeID");
            while (oleDbReader.Read())
            {
                // Each row needs a non-null LaborGrade and an Int32 LaborGradeID. A name already
                // present under the comparer makes Add throw.
                string name = oleDbReader.GetString(iLaborGradeOrdinal);
                int id = oleDbReader.GetInt32(iLaborGradeIDOrdinal);
                sdLabors.Add(name, id.ToString());
            }
            oleDbReader.Close();
            cn.Close();
        }

        public SortedDictionary<string, string> Labors
        {
            get
            {
                return sdLabors;
            }
        }
    }
}
