//+===========================================================================
// FILE DESCRIPTION:  TypeEquipment
//                    a class of equipment of the equipment database.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// One equipment class: its name and whether its equipment works batch-wise or continuously.
    /// </summary>
    public class TypeEquipment
    {
        public TypeEquipment(string equipmentClassName, TypeEquipmentProcess processType)
        {
            EquipmentClassName = equipmentClassName;
            ProcessType = processType;
        }

        public string EquipmentClassName { get; private set; }

        public TypeEquipmentProcess ProcessType { get; private set; }
    }
}
