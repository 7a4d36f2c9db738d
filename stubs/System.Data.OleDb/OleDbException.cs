// Stands in for the Jet OLE DB provider's OleDbException, on SQLite: thrown for every error that
// the database (or opening its file) reports.
using System.Data.Common;

namespace System.Data.OleDb
{
    /// <summary>
    /// An error reported by the database.
    /// </summary>
    [Serializable]
    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
