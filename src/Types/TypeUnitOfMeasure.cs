//+===========================================================================
// FILE DESCRIPTION:  TypeUnitOfMeasure
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Unit of measure types. A member's name is the UOMType text of the unit tables
    /// (TblUOMSetDetail), except FLOW_RATE, which is "Flow Rate" there.
    /// </summary>
    public enum TypeUnitOfMeasure
    {
        Amount,
        FLOW_RATE,
        Density
    }
}
