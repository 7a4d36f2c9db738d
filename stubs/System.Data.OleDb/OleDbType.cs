// Stands in for the Jet OLE DB provider's OleDbType, on SQLite: the declared type of a parameter.
// SQLite binds by the value's own type, so the stand-in only records it.
namespace System.Data.OleDb
{
    /// <summary>
    /// Parameter types of the Jet column types (Long = Integer, Text = VarWChar, Memo = LongVarWChar,
    /// Yes/No = Boolean, Date/Time = Date).
    /// </summary>
    public enum OleDbType
    {
        SmallInt = 2,
        Integer = 3,
        Single = 4,
        Double = 5,
        Currency = 6,
        Date = 7,
        Boolean = 11,
        UnsignedTinyInt = 17,
        BigInt = 20,
        WChar = 130,
        Numeric = 131,
        VarWChar = 202,
        LongVarWChar = 203
    }
}
