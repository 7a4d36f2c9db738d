using BelneLia.BatchPlus.Operations.Configuration;
namespace BelneLia.BatchPlus.DataAccessLayer
{
    public class EmissionObject
    {
        public EmissionObject() { }

        public int nPageIndex
        {
            get;
            set;
        }

        public long EquipmentID
        {
            get;
            set;
        }
        //to avoid that a MTM Multiple Equipment is stored in different sheets.
        public long ModelTypeID
        {
            get;
            set;
        }
    }

}
