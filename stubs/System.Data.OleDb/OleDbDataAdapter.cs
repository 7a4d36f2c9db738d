// Stands in for the Jet OLE DB provider's OleDbDataAdapter, on SQLite: Fill and Update are the
// ones of DbDataAdapter, run through the OleDbCommands it is given.
using System.Data.Common;

namespace System.Data.OleDb
{
    /// <summary>
    /// Fills DataTables from a select command and writes their changes back.
    /// </summary>
    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter()
        {
        }

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
