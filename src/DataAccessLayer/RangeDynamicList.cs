/*
 * Reads TblRangeLibrary from the project database when constructed. It keeps a dictionary from
 * each range description to its RangeTypeID as text, ordered by SortHelper.StringComparer.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Utility;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    public class RangeDynamicList
    {
        private SortedDictionary<string, string> sdRanges = new SortedDictionary<string, string>(SortHelper.StringComparer);

        public RangeDynamicList(ABPDProjectNamesLocations abpdpnl)
        {
            string connectionString = SQLCommandAdapter.GenerateConnectionString(abpdpnl.FullPathProject);

            OleDbConnection cn = new OleDbConnection();

            cn.ConnectionString = connectionString;
            OleDbCommand query = new OleDbCommand("TblRangeLibrary", cn);
            query.CommandType = CommandType.TableDirect;
            cn.Open();

            OleDbDataReader oleDbReader = query.ExecuteReader();
            int iRangeDescOrdinal = oleDbReader.GetOrdinal("Description");
            int iRangeIDOrdinal = oleDbReader.GetOrdinal("RangeTypeID");
            while (oleDbReader.Read())
            {
                // Rows without a description are skipped and never listed. RangeTypeID is read as
                // Int32 with no null check, and a repeated description makes Add throw.
                if (!oleDbReader.IsDBNull(iRangeDescOrdinal))
                {
                    string name = oleDbReader.GetString(iRangeDescOrdinal);
                    int id = oleDbReader.GetInt32(iRangeIDOrdinal);
                    sdRanges.Add(name, id.ToString());
                }
            }
            oleDbReader.Close();
            cn.Close();
        }

        public SortedDictionary<string, string> Ranges
        {
            get
            {
                // Returns the dictionary built by the constructor; later reads do not query the
                // table again.
                return sdRanges;
            }
        }
    }
}
