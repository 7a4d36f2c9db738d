/*
 * Builds tooltip text for a scheme node's data element and applies it to a Windows Forms control.
 * One shared TooltipManager is created on the first request. Its constructor sets up the tooltip
 * data store and a transformation manager that maps UI keys to database IDs. ConstructToolTip
 * resolves a display name through that mapping and appends help text from the operations
 * properties manager. It then lists numbered errors and warnings when the element's row is in
 * range. TooltipKey holds four integer IDs, with the group index clamped to zero or above.
 */
using System;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;


namespace BelneLia.BatchPlus.ApplicationABPD
{
    public class TooltipManager
    {
        TooltipDataManager dataManager;

        /// <summary>
        /// The single instance: only the project locations passed on the first call to
        /// GetTooltipManager are used, and later arguments are ignored.
        /// </summary>
        static TooltipManager TTM = null;
        TransformationManager tm;

        private TooltipManager(ABPDProjectNamesLocations abpdpnl)
        {
            TooltipDataManager.ConstructTooltipDataManager(abpdpnl);
            dataManager = TooltipDataManager.GetTooltipDataManager();
            tm = new TransformationManager();
        }

        public static TooltipManager GetTooltipManager(ABPDProjectNamesLocations abpdpnl)
        {
            if (TTM == null)
            {
                TTM = new TooltipManager(abpdpnl);
            }

            return TTM;
        }

        public string ConstructToolTip(SchemeNode sn, Object oCtrl)
        {
            DataElement de = sn.DataElement;
            // With no data element or no control, the node's existing text is returned unchanged
            // and no control is updated.
            if (de == null || oCtrl == null)
            {
                return sn.ToolTipText; 
            }
            string name = "";
            // Technical requirement elements take their name from the associated value's key
            // instead of their own, though the help text below still uses de.Key.
            if (de.Type == TypeValues.TECHNICALREQUIREMENT)
                name = GetTooltipString(de.AssociatedValue.Key, ":");
            else
                name = GetTooltipString(de.Key, ":");

            // Assigning rather than appending replaces earlier text, so repeated calls do not pile
            // up old messages.
            sn.ToolTipText = "Name: "+ name + "\nHelp: " 
                + OperationsPropertiesManager.GetOperationsPropertiesManagerSingleton().GetDataElementHelpText(de.Key.EncodedKey);

            int count = 0;
            // Messages are listed only when Count exceeds RowIndex: Count 3 with RowIndex 2 shows
            // them, but RowIndex 3 does not.
            if (de.Count > de.RowIndex)
            {
                if (de.ErrorMessages_Count() > 0)
                {
                    sn.ToolTipText += "\n" + "(" + de.ErrorMessages_Count() + ") Errors:";
                    foreach (DataElementError ec in de.ErrorMessages_Messages())
                    {
                        count++;
                        sn.ToolTipText += "\n" + "    #" + count + ". " + ec.Message;
                    }
                }

                // Numbering restarts so warnings count from #1, separately from the errors.
                count = 0;
                if (de.WarningMessages_Count() > 0)
                {
                    sn.ToolTipText += "\n" + "(" + de.WarningMessages_Count() + ") Warnings:";
                    foreach (DataElementWarning ew in de.WarningMessages_Messages())
                    {
                        count++;
                        sn.ToolTipText += "\n" + "    #" + count + ". " + ew.Message;
                    }
                }
            }
            // now apply to control
            if (sn.ToolTip != null)
            {
                // oCtrl must be a Control here, or the cast throws InvalidCastException.
                sn.ToolTip.SetToolTip((System.Windows.Forms.Control)oCtrl, sn.ToolTipText);
            }

            return sn.ToolTipText;
        }
        
        private string GetTooltipString(Key kUI, string divideCharacter)
        {
           

            // The UI key is mapped to its database ID, and both keys plus the separator go to the
            // data manager to build the name.
            Key kID = tm.GetDatabaseID(kUI);
            

            return dataManager.GetTooltipString(kUI, kID, divideCharacter);
        }
    }

    struct TooltipKey
    {
        /// <summary>
        /// OperationTypeID, GroupTypeID, GroupIndex, FieldTypeID
        /// </summary>
        private int _operationTypeID;
        private int _groupTypeID;
        private int _groupIndex;
        private int _fieldTypeID;

        public int OperationTypeID
        {
            get
            {
                return _operationTypeID;
            }
            set
            {
                _operationTypeID = value;
            }
        }
        public int GroupTypeID
        {
            get
            {
                return _groupTypeID;
            }
            set
            {
                _groupTypeID = value;
            }
        }
        public int GroupIndex
        {
            get
            {
                return _groupIndex;
            }
            set
            {
                // Negative values are stored as 0, so setting -2 gives 0.
                if (value < 0)
                {
                    _groupIndex = 0;
                }
                else
                {
                    _groupIndex = value;
                }
            }
        }
        public int FieldTypeID
        {
            get
            {
                return _fieldTypeID;
            }
            set
            {
                _fieldTypeID =value;
            }
        }
    }
}
